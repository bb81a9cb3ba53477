using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadModelLib.CadModel;
using CadModelLib.CadModel.Block;
using CadModelLib.CadModel.Entity;
using CadModelLib.CadModel.GreeningAndLandscape;
using CadModelLib.CadModel.LayerTable;
using CadModelLib.CadModel.resultModel;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Tools;
using static accoreconsole.Tools;
using Autodesk.AutoCAD.Colors;
using Color = Autodesk.AutoCAD.Colors.Color;
using CadModelLib.CadModel.Common;
using System.IO;

namespace accoreconsole
{
    public partial class GenerateBlockReference
    {


        private static readonly ConcurrentDictionary<int, int> _threadSafeColorIndexDic = new ConcurrentDictionary<int, int>();
        private static readonly object _colorIndexLock = new object();

        #region 临时
        // 内部类定义

        private class AxisGroup
        {
            /// <summary>
            /// The trimmed label text that every entity in the group shares. It also becomes the
            /// key of the group's entry in AxisGridData.Axes.
            /// </summary>
            public string AxisId { get; set; }
            /// <summary>
            /// Label entities that carry this axis text: DBText (including AttributeDefinition,
            /// which derives from DBText), MText, or a block reference with attributes.
            /// </summary>
            public List<Autodesk.AutoCAD.DatabaseServices.Entity> TextList { get; set; }
            /// <summary>
            /// For each label, the circle whose rim lies nearest to the label position, added once
            /// each. This list can hold circles rebuilt from block definitions, and those are not
            /// in the database.
            /// </summary>
            public List<Circle> CircleList { get; set; }
            /// <summary>
            /// Lines with at least one endpoint within 1 drawing unit of a group circle's rim.
            /// After merging, connecting lines may be placed ahead of the original pieces.
            /// </summary>
            public List<Line> AxisLineList { get; set; }
            /// <summary>
            /// Labels that are block references. They count with the circles toward the minimum of
            /// two markers that a group needs.
            /// </summary>
            public List<BlockReference> BlockList { get; set; }

            /// <summary>
            /// All four lists start empty, so the grouping code can call Add and AddRange without
            /// checking for null.
            /// </summary>
            public AxisGroup()
            {
                TextList = new List<Autodesk.AutoCAD.DatabaseServices.Entity>();
                CircleList = new List<Circle>();
                AxisLineList = new List<Line>();
                BlockList = new List<BlockReference>();
            }
        }
        /// <summary>
        /// Serialized as the "AxialGrid" entry. Keys are axis labels.
        /// </summary>
        public class AxisGridData
        {
            /// <summary>
            /// Keyed by axis label. After BuildOptimizedAxisGridData, only horizontal axes appear
            /// here, each carrying its crossings with the vertical axes.
            /// </summary>
            public Dictionary<string, AxisInfo> Axes { get; set; }

            public AxisGridData()
            {
                Axes = new Dictionary<string, AxisInfo>();
            }
        }
        /// <summary>
        /// Only Handle and Intersections are serialized. AxisId and Segments serve the intersection
        /// pass.
        /// </summary>
        public class AxisInfo
        {
            /// <summary>
            /// Handle strings of the labels, circles and lines of the axis, in that order. Objects
            /// whose handle value is 0 are left out.
            /// </summary>
            public List<string> Handle { get; set; }
            [JsonIgnore]
            public string AxisId { get; set; }

            /// <summary>
            /// Keyed by the label of a vertical axis. It is filled only for horizontal axes, in
            /// PrecomputeIntersections.
            /// </summary>
            public Dictionary<string, IntersectionPoint> Intersections { get; set; }

            [JsonIgnore]
            public List<AxisSegment> Segments { get; set; }

            public AxisInfo()
            {
                Handle = new List<string>();
                Intersections = new Dictionary<string, IntersectionPoint>();
                Segments = new List<AxisSegment>();
            }
        }
        /// <summary>
        /// One crossing of a horizontal axis with a vertical axis. Handle is the vertical axis's
        /// own list instance, and Point is rounded to 2 decimals.
        /// </summary>
        public class IntersectionPoint
        {
            public List<string> Handle { get; set; }
            public Point Point { get; set; }
        }
        /// <summary>
        /// Handle is kept even when its value is 0, so segments from merged lines carry the handle
        /// string of a Line that is not in the database.
        /// </summary>
        public class AxisSegment
        {
            public Point3d Start { get; set; }
            public Point3d End { get; set; }
            public string Handle { get; set; }
        }

        /// <summary>
        /// A snapshot taken in the first pass over the block table, so that the second pass can
        /// reopen each record by its id with its handle and name already read.
        /// </summary>
        private class BlockRecordInfo
        {
            public ObjectId BtrId { get; set; }
            public string Handle { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Centre and radius are rounded to 2 decimals when recorded.
        /// </summary>
        public class RadiusDimensionInfo
        {
            /// <summary>
            /// Handle of the arc, circle or two-vertex bulged polyline that the centre and radius
            /// were taken from.
            /// </summary>
            public string Handle { get; set; }
            public Point3d Center { get; set; }
            public double Radius { get; set; }
        }

        #endregion

        /// <summary>
        /// Serialized whole to a GUID-named JSON file under CommonVariables.blockInfo and then
        /// cleared whenever tempsectionCadBlocksNumber is above zero. The dictionary and its
        /// counter are always reset together.
        /// </summary>
        private Dictionary<string, CadBlock> tempBlockList = new Dictionary<string, CadBlock>();
        /// <summary>
        /// Trees from the "绿化与景观" layer are added in GetModelSpace and never removed here, so every
        /// write of greeningAndLandscape.json includes all trees collected so far on this instance.
        /// </summary>
        LandscapeCollection landscapeCollection = new LandscapeCollection();

        /// <summary>
        /// 用于缓存待入库的数据
        /// </summary>
        List<string> listByCadModel_property = new List<string>();
        /// <summary>
        /// Like listByCadModel_property, this list is handed to
        /// GenerateMultithreading.ThreadGeneratingDB at the end of GetModelSpace and then cleared,
        /// but only when it holds at least one statement.
        /// </summary>
        List<string> listByCadModel_tree = new List<string>();

        /// <summary>
        ///  Key:布局名称：value：Handle 集合
        /// </summary>
        private Dictionary<string, List<string>> _LayoutHandle = new Dictionary<string, List<string>>();
        /// <summary>
        /// 块名反查Handle
        /// </summary>
        private Dictionary<string, List<string>> _BlockNameHandle = new Dictionary<string, List<string>>();
        List<string> BlockNameList = new List<string>();
        /// <summary>
        /// [ID:Revit-element-id]]
        /// K:Handle,V:Rvite-element-id
        /// </summary>
        private Dictionary<string, List<string>> _HandletoRviteByObj = new Dictionary<string, List<string>>();
        /// <summary>
        /// [ID:Revit-element-id]]
        /// K: Rvite-element-id, V:Handle
        /// </summary>
        private Dictionary<string, string> _RvitetoHandleByObj = new Dictionary<string, string>();

        /// <summary>
        /// Keyed by layer name. An entry is added only the first time a name is seen, so an
        /// existing entry keeps its colour index and line weight.
        /// </summary>
        Dictionary<string, layerBolck> layers = new Dictionary<string, layerBolck>();

        /// <summary>
        /// These properties expose the backing dictionaries themselves. Assigning one replaces the
        /// field, so later processing fills the assigned dictionary.
        /// </summary>
        public Dictionary<string, List<string>> LayoutHandle { get => _LayoutHandle; set => _LayoutHandle = value; }
        public Dictionary<string, List<string>> BlockNameHandle { get => _BlockNameHandle; set => _BlockNameHandle = value; }
        public Dictionary<string, List<string>> HandletoRviteByObj { get => _HandletoRviteByObj; set => _HandletoRviteByObj = value; }
        public Dictionary<string, string> RvitetoHandleByObj { get => _RvitetoHandleByObj; set => _RvitetoHandleByObj = value; }
        public Dictionary<string, layerBolck> Layers { get => layers; set => layers = value; }
        /// <summary>
        /// Layer visibility flags used only by block-definition processing. SaveAndClearTempBlocks
        /// sets the field to null, so the next GetBlockTableRecord call reads the layer table
        /// again.
        /// </summary>
        private Dictionary<string, layerBolck> _cachedLayers;

        /// <summary>
        /// 是否视口可显示图元出现？
        /// </summary>
        private bool EntityAllisNoViewport = true;
        /// <summary>
        /// Counts pending entries in tempBlockList. Each flush point checks that it is above zero,
        /// then writes the JSON and resets both the count and the list.
        /// </summary>
        private int tempsectionCadBlocksNumber;
        /// <summary>
        /// A per-layout flag that GetPaperSace sets to false at the start of each layout and to
        /// true when the layout holds a visible, supported non-viewport entity.
        /// </summary>
        private bool EntityisNoViewport;
        /// <summary>
        /// 获取 图层
        /// </summary>
        public void GetLayerTable(Database acCurDb)
        {

            // Only reads happen inside this transaction, so it is disposed without a Commit call.
            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                LayerTable layerTable = (LayerTable)trans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead);
                // All statements for the root row and for every layer are collected first and
                // handed over in one call after the loop.
                List<string> sqlStatements = new List<string>();
                // The root row for the drawing has glid "1" under parent "0" at level 0. Each
                // layer becomes a level-1 child of "1", keyed by its layer handle.
                if (CommonVariables.cadIsWriteDB == true)
                {
                    sqlStatements.Add(BuildTreeInsertStatement("1", "0", 0, CommonVariables.dwgFileName, "0", "", CommonVariables.dwgFileName));
                }
                List<LayerInfoDto> layerInfos = new List<LayerInfoDto>();
                foreach (ObjectId layerId in layerTable)
                {
                    using (LayerTableRecord layerRecord = (LayerTableRecord)layerId.GetObject(OpenMode.ForRead))
                    {
                        // Casting LineWeight to short keeps the raw enum number, for example -3
                        // for the default or 25 for 0.25 mm, which ProcessLayerPropertiesBatch
                        // later converts.
                        layerInfos.Add(new LayerInfoDto()
                        {
                            Name = layerRecord.Name,
                            LineWeight = (short)layerRecord.LineWeight,
                            IsFrozen = layerRecord.IsFrozen,
                            IsOff = layerRecord.IsOff,
                            Color = layerRecord.Color,
                            Handle = layerId.Handle.ToString()
                        });
                        if (CommonVariables.cadIsWriteDB == true)
                        {
                            // Semicolons in layer names are replaced before escaping, so the
                            // stored name never holds the character each statement ends with.
                            sqlStatements.Add(BuildTreeInsertStatement(layerId.Handle.ToString(), "1", 1, layerRecord.Name.Replace(";", @"\u003B"), "0", "", CommonVariables.dwgFileName));
                        }
                    }
                }
                // Layers already present in Layers keep their existing entry. Only new names are
                // added.
                ProcessLayerPropertiesBatch(layerInfos);
                // When cadIsWriteDB is not true, nothing is added to the list, so no statements
                // are sent.
                if (sqlStatements.Count > 0)
                {
                    GenerateMultithreading.ThreadGeneratingDB(sqlStatements);
                }
            }
        }
        /// <summary>
        /// Every string value is escaped and quoted, while level goes in unquoted as an integer.
        /// The Cesium table has no modelName column. A value like A'B is written as 'A''B'.
        /// </summary>
        private string BuildTreeInsertStatement(string glid, string pGlid, int level, string name, string externalId, string groupname,string modelName)
        {
            glid = EscapeSqlValue(glid);
            pGlid = EscapeSqlValue(pGlid);
            name = EscapeSqlValue(name);
            externalId = EscapeSqlValue(externalId);
            groupname = EscapeSqlValue(groupname);
            modelName = EscapeSqlValue(modelName);
            // The Cesium flag selects the model_tree table with six columns. Otherwise
            // CadModel_tree also receives the drawing name.
            if (CommonVariables.cadisCesiumDB)
            {
                // For example, glid "2A", pGlid "1", level 1, name "Wall", externalId "0" and an
                // empty groupname give values('2A','1',1,'Wall','0','');.
                return string.Format("insert into model_tree(glid,pGlid,level,name,externalId,groupname) values('{0}','{1}',{2},'{3}','{4}','{5}');",
                    glid, pGlid, level, name, externalId, groupname);
            }
            return string.Format("insert into CadModel_tree(glid,pGlid,level,name,externalId,groupname,modelName) values('{0}','{1}',{2},'{3}','{4}','{5}','{6}');",
                glid, pGlid, level, name, externalId, groupname,modelName);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Each single quote is doubled. Null stays null, and string.Format writes it as an
            // empty string, giving ''.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 批量处理图层属性
        /// </summary>
        private void ProcessLayerPropertiesBatch(List<LayerInfoDto> layerInfos)
        {

            // Duplicate names within one batch are also safe: the first occurrence is added and
            // the rest fail the ContainsKey test.
            foreach (var layerInfo in layerInfos)
            {
                if (!Layers.ContainsKey(layerInfo.Name))
                {
                    Color color = layerInfo.Color;
                    // This packs RGB into one integer. R 255, G 128, B 0 gives 16744448.
                    int rgb = color.ColorValue.R * 65536 + color.ColorValue.G * 256 + color.ColorValue.B;
                    // The index comes from the shared CommonVariables counter, so layers in
                    // different drawings that have the same RGB get the same index.
                    int ColorIndex = GetOrCreateColorIndex(rgb);
                    // -3 is the default line weight and maps to lwDefault. Any other value is
                    // scaled by 0.01, so 25 becomes 0.25.
                    var lineWeight = layerInfo.LineWeight == (short)LineWeight.ByLineWeightDefault ? CommonVariables.lwDefault : layerInfo.LineWeight * 0.01;
                    Layers.Add(layerInfo.Name, new layerBolck()
                    {
                        IsFrozen = layerInfo.IsFrozen,
                        IsOff = layerInfo.IsOff,
                        Color = ColorIndex,
                        LineWeight = lineWeight,
                        Handles = new List<string>()
                    });
                }
            }
        }

        /// <summary>
        /// 获取或创建颜色索引
        /// </summary>
        private int GetOrCreateColorIndex(int rgb)
        {
            // For example, with the counter at 5, the first request for 16744448 stores 5 and
            // moves the counter to 6. A second request for 16744448 returns 5 and leaves the
            // counter at 6.
            int ColorIndex;
            // The first time a colour is seen it takes the current counter, which is then
            // advanced. Repeated colours reuse their index, so equal RGB always maps to one index.
            if (CommonVariables.ColorIndexDic.ContainsKey(rgb))
            {
                ColorIndex = CommonVariables.ColorIndexDic[rgb];
            }
            else
            {
                ColorIndex = CommonVariables.ColorIndex;
                CommonVariables.ColorIndexDic.Add(rgb, ColorIndex);
                CommonVariables.ColorIndex = CommonVariables.ColorIndex + 1;
            }
            return ColorIndex;
        }

        /// <summary>
        /// 优化后的块定义获取方法
        /// </summary>
        public void GetBlockTableRecord(Database database)
        {
            // One transaction covers the layer lookup and both passes over the block table. The
            // temp block flush happens after the transaction is disposed.
            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                // 预加载图层信息（减少后续查询）
                var layerInfos = GetLayerInfos(trans, database);

                // The block table also holds the model-space and paper-space records, so their
                // entities are walked as block definitions here too, unless the PathName rule
                // skips them.
                using (BlockTable blockTable = trans.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    ProcessBlockDefinitions(blockTable, trans, layerInfos);
                }
            }

            // 批量保存临时块数据
            if (tempsectionCadBlocksNumber > 0)
            {
                // _cachedLayers is cleared only inside SaveAndClearTempBlocks. When no block data
                // was gathered, the cache stays in place for the next call.
                SaveAndClearTempBlocks();
            }
        }

        /// <summary>
        /// 获取图层信息（优化版本）
        /// </summary>
        private Dictionary<string, layerBolck> GetLayerInfos(Transaction trans, Database database)
        {
            // 如果已经加载过，直接返回
            if (_cachedLayers != null)
            {
                // The same dictionary instance is returned until SaveAndClearTempBlocks resets the
                // field.
                return _cachedLayers;
            }

            var layerInfos = new Dictionary<string, layerBolck>();

            using (var layerTable = (LayerTable)trans.GetObject(database.LayerTableId, OpenMode.ForRead))
            {
                foreach (var layerId in layerTable)
                {
                    using (var layerRecord = (LayerTableRecord)trans.GetObject(layerId, OpenMode.ForRead))
                    {
                        // The indexer assignment overwrites rather than throws. Only the two
                        // visibility flags are set, because ShouldProcessEntity reads nothing
                        // else.
                        layerInfos[layerRecord.Name] = new layerBolck
                        {
                            IsFrozen = layerRecord.IsFrozen,
                            IsOff = layerRecord.IsOff
                        };
                    }
                }
            }

            _cachedLayers = layerInfos;
            return layerInfos;
        }


        /// <summary>
        /// 处理块定义（优化版本）
        /// </summary>
        private void ProcessBlockDefinitions(BlockTable blockTable, Transaction trans, Dictionary<string, layerBolck> layerInfos)
        {
            // 1. 预构建有效块记录列表
            var validBlockRecords = new List<BlockRecordInfo>();
            // The first pass only records id, handle and name. Failures are caught per record, so
            // one bad record does not stop the collection of the others.
            foreach (ObjectId btrId in blockTable)
            {
                try
                {
                    using (var entBlockTableRec = trans.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord)
                    {
                        // Block records with a PathName are skipped only when cadIsLinkDrawing is
                        // 1. A record that fails to open is logged and left out.
                        if (!string.IsNullOrEmpty(entBlockTableRec.PathName) && CommonVariables.cadIsLinkDrawing == 1)
                            continue;
                        validBlockRecords.Add(new BlockRecordInfo
                        {
                            BtrId = btrId,
                            Handle = entBlockTableRec.Handle.ToString(),
                            Name = entBlockTableRec.Name,
                        });
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelper.Error($"获取块记录失败: {ex.Message}");
                }
            }

            // 2. 处理每个块定义
            foreach (var blockInfo in validBlockRecords)
            {
                // Each record is opened again in the same transaction. An exception thrown inside
                // ProcessSingleBlockDefinition is not caught at this level.
                using (var blockRecord = trans.GetObject(blockInfo.BtrId, OpenMode.ForRead) as BlockTableRecord)
                {
                    ProcessSingleBlockDefinition(blockRecord, blockInfo.Handle, blockInfo.Name, trans, layerInfos);
                }
            }
        }

        /// <summary>
        /// 处理单个块定义（优化版本）
        /// </summary>
        private void ProcessSingleBlockDefinition(
            BlockTableRecord blockRecord,
            string blockHandle,
            string blockName,
            Transaction trans,
            Dictionary<string, layerBolck> layerInfos)
        {
            // A fresh list for each definition. It receives the handle of every entity that passes
            // ShouldProcessEntity.
            var blockNameHandle = new List<string>();

            // 确保字典中存在该块名
            try
            {
                // Returning here skips every entity of the block. The dictionary keeps whatever
                // entry it already had.
                if (!_BlockNameHandle.ContainsKey(blockName))
                {
                    _BlockNameHandle.Add(blockName, new List<string>());
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error($"添加块名到字典失败: {ex.Message}");
                return;
            }

            // 处理块内的每个实体
            ProcessBlockEntities(blockRecord, blockHandle, blockName, layerInfos, blockNameHandle);

            // 更新块名处理信息
            if (_BlockNameHandle.ContainsKey(blockName))
            {
                // The handle list for this pass replaces any earlier list stored under the same
                // block name.
                _BlockNameHandle[blockName] = blockNameHandle;
            }
        }

        /// <summary>
        /// 处理块定义中的实体
        /// </summary>
        private void ProcessBlockEntities(
            BlockTableRecord blockRecord,
            string blockHandle,
            string blockName,
            Dictionary<string, layerBolck> layerInfos,
            List<string> blockNameHandle)
        {
            // 创建实体ID副本避免迭代时的修改问题
            var entityIds = new List<ObjectId>();
            // The ids are copied first, so the loop below works on a fixed list.
            foreach (ObjectId entityId in blockRecord)
            {
                // Copying the ids first keeps the iteration over the record separate from the work
                // done on each entity below.
                entityIds.Add(entityId);
            }

            // 处理副本中的实体
            foreach (var entityId in entityIds)
            {
                // Declared outside the try so that the finally block can still reach it when
                // GetObject or any later step throws.
                Entity ent = null;
                try
                {
                    // 打开实体（不指定事务）
                    ent = entityId.GetObject(OpenMode.ForRead, false, false) as Entity;

                    // 验证实体有效性和图层可见性
                    if (!ShouldProcessEntity(ent, layerInfos))
                        continue;

                    // The handle is recorded before AddBlockEntity runs, so it stays in the list
                    // even when AddBlockEntity throws.
                    blockNameHandle.Add(ent.Handle.ToString());
                    // 处理实体
                    AddBlockEntity(ent, blockHandle, blockName);

                }
                catch (Autodesk.AutoCAD.BoundaryRepresentation.Exception ex)
                {
                    LogHelper.Error($"边界表示异常处理实体 {entityId}: {ex.Message}");
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    LogHelper.Error($"AutoCAD运行时异常处理实体 {entityId}: {ex.Message}");
                }
                catch (System.Exception ex)
                {
                    LogHelper.Error($"通用异常处理实体 {entityId}: {ex.Message}");
                }
                finally
                {
                    // Every entity opened here is disposed, even when processing throws.
                    ent?.Dispose();
                }
            }
        }

        /// <summary>
        /// 判断是否应该处理实体
        /// </summary>
        private bool ShouldProcessEntity(Entity entity, Dictionary<string, layerBolck> layerInfos)
        {
            // A null result covers ids that do not open as an Entity. Invisible entities are
            // rejected before any layer lookup.
            if (entity == null || !entity.Visible)
                return false;

            // 检查图层可见性
            if (layerInfos.TryGetValue(entity.Layer, out layerBolck layerInfo))
            {
                if (layerInfo.IsOff || layerInfo.IsFrozen)
                    return false;
            }

            // 检查实体类型支持
            if (!IsSupportedEntityType(entity))
            {
                LogHelper.Debug($"暂不支持该图元类型: {entity.GetType().ToString()}");
                return false;
            }
            //块引用验证
            if (entity is BlockReference blockReference && double.IsNaN(blockReference.Rotation))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检查实体类型是否支持
        /// </summary>
        private bool IsSupportedEntityType(Entity entity)
        {
            // This list differs from the model-space one: it has no Solid3d and no Face, so those
            // types inside block definitions are logged as unsupported and skipped.
            return entity is Polyline ||
                   entity is Polyline2d ||
                   entity is Polyline3d ||
                   entity is Solid ||
                   entity is DBText ||
                   entity is MText ||
                   entity is Line ||
                   entity is Arc ||
                   entity is Spline ||
                   entity is Circle ||
                   entity is Ellipse ||
                   entity is Dimension ||
                   entity is Hatch ||
                   entity is MLeader ||
                   entity is Leader ||
                   entity is Mline ||
                   entity is BlockReference;
        }

        /// <summary>
        /// 保存并清空临时块数据
        /// </summary>
        private void SaveAndClearTempBlocks()
        {
            try
            {
                // A new GUID for each flush keeps successive block files from sharing a name.
                string guid = Guid.NewGuid().ToString();
                // The JSON is built as a finished string before Clear, so clearing the list cannot
                // change what is written. On failure, the list and counter stay as they were.
                string jsonContent = JsonConvert.SerializeObject(tempBlockList);
                // Path.Combine adds the directory separator, unlike the "//" joins used for the
                // same folder in GetModelSpace and GetPaperSace.
                string filePath = Path.Combine(CommonVariables.blockInfo.FullName, $"{guid}.json");

                // 异步保存
                GenerateMultithreading.ThreadGeneratingJsonFile(new CadModelLib.CadModel.FileContent
                {
                    content = jsonContent,
                    filePath = filePath
                });

                tempBlockList.Clear();
                tempsectionCadBlocksNumber = 0;

                // 清除图层缓存（节省内存）
                _cachedLayers = null;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error($"保存临时块数据失败: {ex.Message}");
            }
        }

        /// <summary>
        /// Forwards to GetLayerTable with no other work.
        /// </summary>
        public void GeylayerTable(Database acCurDb)
        {
            GetLayerTable(acCurDb);
        }
        //获取轴网
        public void GetLayerAxialGrid(Database database)
        {
            // Only groups that pass every test are collected here. They are turned into JSON after
            // the transaction is committed.
            var axisGroups = new List<AxisGroup>();

            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                // Only model space is searched, so axis labels and lines placed inside paper
                // layouts are not found.
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                // 第一步：收集所有轴网类图层上的实体
                var axisEntities = new List<Autodesk.AutoCAD.DatabaseServices.Entity>();
                // This holds both database circles and circles rebuilt from block definitions. The
                // rebuilt ones have handle value 0.
                var circles = new List<Circle>();
                var lines = new List<Line>();

                foreach (ObjectId entId in btr)
                {
                    var ent = trans.GetObject(entId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                    // Any layer whose name contains "轴网-轴号" anywhere qualifies. Entities on other
                    // layers never take part in axis detection.
                    if (ent != null && ent.Visible && ent.Layer.IndexOf("轴网-轴号") > -1)
                    {
                        // 根据实际情况添加轴网实体类型
                        if (ent is DBText || ent is MText || ent is AttributeDefinition )
                        {
                            // AttributeDefinition derives from DBText, so its TextString is read
                            // by the DBText branch of the grouping step below.
                            axisEntities.Add(ent);
                        }
                        else if (ent is Circle circle)
                        {
                            circles.Add(circle);
                        }
                        else if (ent is Line line)
                        {
                            lines.Add(line);
                        }
                        else if (ent is BlockReference blockRef)
                        {
                            // A block reference with attributes acts as a label. Circles inside
                            // its definition are collected even when it has no attributes.
                            if (blockRef.AttributeCollection.Count > 0)
                            {
                                axisEntities.Add(ent);
                            }
                          // Only circles placed directly in the definition are taken. Nested block
                          // references inside the definition are not opened.
                          BlockTableRecord blockDef = trans.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                          if (blockDef != null)
                          {
                              foreach (ObjectId objId in blockDef)
                              {
                                  Circle definitionCircle = trans.GetObject(objId, OpenMode.ForRead) as Circle;

                                  if (definitionCircle != null)
                                  {
                                      // 变换圆心到块引用的坐标系
                                      var transformedCircle = new Circle();
                                      // BlockTransform carries the insertion point, rotation and
                                      // scale, so the centre lands where the circle appears in
                                      // model space.
                                      transformedCircle.Center = definitionCircle.Center.TransformBy(blockRef.BlockTransform);
                                      // The radius is scaled by the X factor only. A definition
                                      // radius of 400 with an X scale of 1.5 gives 600.
                                      transformedCircle.Radius = definitionCircle.Radius *blockRef.ScaleFactors.X;
                                      // The rebuilt circle takes the block's layer, so it passes
                                      // the same layer rule as the entities it represents.
                                      transformedCircle.Layer=blockRef.Layer;
                                      circles.Add(transformedCircle);
                                  }
                              }
                          }
                        }
                    }
                }

                // 第二步：按轴号分组
                var axisGroupsByName = new Dictionary<string, List<Autodesk.AutoCAD.DatabaseServices.Entity>>();

                foreach (var entity in axisEntities)
                {
                    // Starts empty, so an entity that yields no text is dropped by the emptiness
                    // check further down.
                    string axisId = "";
                    if (entity is DBText text)
                        axisId = text.TextString?.Trim();
                    else if (entity is MText mtext)
                        axisId = mtext.Text?.Trim();
                    else if (entity is BlockReference blockRef)
                    {
                        // An attribute tagged A with text wins; otherwise the first attribute with
                        // text is kept.
                        foreach (ObjectId attId in blockRef.AttributeCollection)
                        {
                            AttributeReference attRef = trans.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                            // For example, attributes X="3" then A="C": X sets "3" because the
                            // label is still empty, then A sets "C" and stops the loop, so the
                            // label is "C". Tags are compared case-sensitively.
                            if (attRef != null && (attRef.Tag == "A" || string.IsNullOrEmpty(axisId)))
                            {
                                // 优先使用 tag 为 A 的属性，或者取第一个属性
                                axisId = attRef.TextString?.Trim();
                                if (attRef.Tag == "A" && !string.IsNullOrEmpty(axisId))
                                    break;
                            }
                        }
                    }
                    
                    // Entities whose label is empty or whitespace are dropped. Identical labels,
                    // such as the two ends of one axis, share one group.
                    if (!string.IsNullOrEmpty(axisId))
                    {
                        if (!axisGroupsByName.ContainsKey(axisId))
                        {
                            axisGroupsByName[axisId] = new List<Autodesk.AutoCAD.DatabaseServices.Entity>();
                        }
                        // Entities are grouped by exact text after trimming, so "A" and "a" form
                        // separate groups.
                        axisGroupsByName[axisId].Add(entity);
                    }
                }

                // 第三步：构建轴网组信息
                foreach (var kvp in axisGroupsByName)
                {
                    var group = new AxisGroup
                    {
                        AxisId = kvp.Key
                    };

                    // Every label in the group is kept, including block labels, which are also
                    // added to BlockList below.
                    group.TextList.AddRange(kvp.Value);

                    // 关联圆圈（通过位置和距离检测）
                    foreach (var entity in kvp.Value)
                    {
                        // Only DBText, MText and BlockReference reach this loop, so one of the
                        // three branches always replaces the origin default.
                        Point3d pos = Point3d.Origin;
                        if (entity is DBText dbtext)
                            pos = dbtext.Position;
                        else if (entity is MText mtext)
                            pos = mtext.Location;
                        else if (entity is BlockReference blockRef)
                            pos = blockRef.Position;
                        var blockEntity = entity as BlockReference;
                        if (blockEntity!=null)
                        {
                            group.BlockList.Add(blockEntity);
                        }

                        // 查找距离最近的圆圈
                        var nearestCircle = circles.Select(c => new {
                            Circle = c,
                            Delta = Math.Abs(c.Center.DistanceTo(pos) - c.Radius)
                        }).OrderBy(x => x.Delta).FirstOrDefault();

                        // No distance limit applies. When any circle exists, each label picks one,
                        // however far away it is, and a circle shared by two labels is added once.
                        if (nearestCircle != null && !group.CircleList.Contains(nearestCircle.Circle))
                        {
                            group.CircleList.Add(nearestCircle.Circle);
                        }
                    }

                    // 轴号文字与圆圈/块均不少于两个
                    int totalCircleBlock = group.CircleList.Count + group.BlockList.Count;
                    // An axis needs at least two labels and two circles or blocks. A block label
                    // that also matched a circle counts once in each list.
                    if (group.TextList.Count >= 2 && totalCircleBlock >= 2)
                    {
                        // 查找与此轴网关联的轴线
                        foreach (var line in lines)
                        {
                            // 检查线是否与此组的圆圈相交
                            Circle startCircle = null;
                            Circle endCircle = null;
                            
                            // 查找起点相关圆圈
                            foreach (var circle in group.CircleList)
                            {
                                // Only the first circle in list order that lies within tolerance
                                // is taken for each end.
                                double distToStart = Math.Abs(circle.Center.DistanceTo(line.StartPoint) - circle.Radius);
                                // The tolerance of 1.0 drawing unit is measured from the rim. With
                                // centre (0,0) and r 400, an endpoint at (0,-400.8) is off by 0.8
                                // and matches.
                                if (distToStart <= 1.0) // 容差范围
                                {
                                    startCircle = circle;
                                    break;
                                }
                            }
                            
                            // 查找终点相关圆圈
                            foreach (var circle in group.CircleList)
                            {
                                double distToEnd = Math.Abs(circle.Center.DistanceTo(line.EndPoint) - circle.Radius);
                                if (distToEnd <= 1.0) // 容差范围
                                {
                                    endCircle = circle;
                                    break;
                                }
                            }
                            
                            // 如果任一端点在圆圈上，则认为这条线属于此轴线
                            if (startCircle != null || endCircle != null)
                            {
                                group.AxisLineList.Add(line);
                            }
                        }
                        // Merging runs only on lines already attached to this group, so pieces
                        // that touch no circle cannot join a merged line.
                        if (group.AxisLineList.Count > 0)
                        {
                            // The merge tolerance is the same 1 drawing unit used for the rim
                            // test.
                            var mergedLines = MergeConnectedLines(group.AxisLineList,1);
                            // A connecting line has its two ends on two different circles of this
                            // group, which typically means it spans the full axis between its end
                            // markers.
                            var connectingLines = new List<Line>();
                            foreach (var line in mergedLines)
                            {
                                Circle startCircle = null;
                                Circle endCircle = null;
                                
                                // 查找起点相关圆圈
                                foreach (var circle in group.CircleList)
                                {
                                    double distToStart = Math.Abs(circle.Center.DistanceTo(line.StartPoint) - circle.Radius);
                                    if (distToStart <= 1.0) // 容差范围
                                    {
                                        startCircle = circle;
                                        break;
                                    }
                                }
                                
                                // 查找终点相关圆圈
                                foreach (var circle in group.CircleList)
                                {
                                    double distToEnd = Math.Abs(circle.Center.DistanceTo(line.EndPoint) - circle.Radius);
                                    if (distToEnd <= 1.0) // 容差范围
                                    {
                                        endCircle = circle;
                                        break;
                                    }
                                }
                                
                                // 如果线段的起点和终点都在两个不同的圆圈上，则这是连接线
                                if (startCircle != null && endCircle != null)
                                {
                                    // Circles rebuilt from label blocks all have handle 0, so the
                                    // two ends are told apart by reference.
                                    if (startCircle != endCircle)
                                    {
                                        connectingLines.Add(line);
                                    }
                                }
                            }
                            // Connecting lines go first and the original lines follow, so the list
                            // then holds merged and unmerged lines side by side.
                            if (connectingLines.Count>0)
                            {
                                // The original pieces are kept after the connecting lines, so
                                // intersections can still be found on a piece when the merged line
                                // misses.
                                var oldLines = new List<Line>(group.AxisLineList);
                                group.AxisLineList = connectingLines;
                                group.AxisLineList.AddRange(oldLines);
                            }
                           
                        }

                        // Groups with no associated line are dropped and never reach the JSON.
                        if (group.AxisLineList.Count > 0 )
                        {
                            // Each surviving group has at least one line, so every axis passed on
                            // has at least one segment.
                            axisGroups.Add(group);
                        }
                    }
                }

                // Committing closes the transaction before serialization. The code after this
                // point reads only values already copied into the groups.
                trans.Commit();
            }
            try
            {
                // 生成优化的数据结构 如果axisGroups存在
                if (axisGroups.Count > 0)
                {
                    // The result holds only horizontal axes with their crossings, as rebuilt in
                    // BuildOptimizedAxisGridData.
                    var optimizedData = BuildOptimizedAxisGridData(axisGroups);
                    // The first call that finds axes wins. Later calls leave an existing
                    // "AxialGrid" entry untouched.
                    if (!CommonVariables.jsonData.ContainsKey("AxialGrid"))
                        CommonVariables.jsonData["AxialGrid"] = optimizedData;
                }
               
            }
            catch (System.Exception ex)
            {
                // Errors while building or storing the JSON are logged, and the method returns
                // normally.
                LogHelper.Error("GetLayerAxialGrid Error: " + ex.ToString());
            }
        }
        private AxisGridData BuildOptimizedAxisGridData(List<AxisGroup> axisGroups)
        {
            // A working structure that keeps Segments and AxisId for the intersection pass. It is
            // discarded once the serializable copy is built.
            var optimizedData = new AxisGridData();

            // 第一步：构建轴线数据
            foreach (var group in axisGroups)
            {
                // One AxisInfo per group. Groups have unique AxisId values because they were built
                // from dictionary keys.
                var axisInfo = new AxisInfo
                {
                    AxisId = group.AxisId                     
                };

                // 处理相关实体的Handle
                foreach (var entity in group.TextList)
                {
                    // Circles built from block definitions and lines produced by merging are not
                    // in the database and have Handle value 0. They are left out of the handle
                    // list here.
                    if (entity.Handle.Value != 0)
                        axisInfo.Handle.Add(entity.Handle.ToString());
                }

                // Circles rebuilt from block definitions have handle value 0 and are skipped here,
                // while the label blocks themselves are kept through TextList.
                foreach (var circle in group.CircleList)
                {
                    if (circle.Handle.Value != 0)
                        axisInfo.Handle.Add(circle.Handle.ToString());
                }
                foreach (var line in group.AxisLineList)
                {
                    if (line.Handle.Value!=0)
                        axisInfo.Handle.Add(line.Handle.ToString());
                }

                // 构建轴线段数据
                foreach (var line in group.AxisLineList)
                {
                    // Coordinates are rounded to 2 decimals, so 1234.5678 becomes 1234.57.
                    // Intersections are computed from these rounded values.
                    axisInfo.Segments.Add(new AxisSegment
                    {
                        Start = new Point3d(
                            Math.Round(line.StartPoint.X, 2),
                            Math.Round(line.StartPoint.Y, 2),
                            Math.Round(line.StartPoint.Z, 2)),
                        End = new Point3d(
                            Math.Round(line.EndPoint.X, 2),
                            Math.Round(line.EndPoint.Y, 2),
                            Math.Round(line.EndPoint.Z, 2)),
                        Handle = line.Handle.ToString()
                    });
                }
                // AxisId values come from the keys of a dictionary, so this Add cannot hit a
                // duplicate.
                optimizedData.Axes.Add(group.AxisId, axisInfo);
            }

            // 第二步：预计算相交点
            var intersections = PrecomputeIntersections(optimizedData.Axes);

            // The rebuilt entries carry only Handle and Intersections. AxisId and Segments are
            // JsonIgnore'd, so these two are all that reach the "AxialGrid" JSON.
            var optimizedDatas = new AxisGridData();
            // Because intersections holds only horizontal axes, vertical axes vanish from the
            // output keys, as the existing comment on the rebuild notes.
            foreach (var item in intersections)
            {
                var axisInfo = new AxisInfo()
                {
                    Handle = item.Value.Handle,
                    Intersections = item.Value.Intersections,                   
                };
                optimizedDatas.Axes.Add(item.Key, axisInfo);
            }

            return optimizedDatas;
        }


        /// <summary>
        /// 确定轴网方向
        /// </summary>
        private string DetermineAxisDirection(AxisGroup group)
        {
            // Same rule as the AxisInfo overload, but it sums raw Line endpoints without rounding.
            if (group.AxisLineList.Count == 0) return "Unknown";

            Vector3d totalVector = new Vector3d();
            foreach (var line in group.AxisLineList)
            {
                // Each line adds its own direction, so the result weighs longer lines more.
                totalVector += line.EndPoint - line.StartPoint;
            }
            // 判断主方向
            return Math.Abs(totalVector.X) > Math.Abs(totalVector.Y) ? "H" : "V";
        }

        /// <summary>
        /// 预计算所有轴线的相交点
        /// </summary>
        private List<KeyValuePair<string, AxisInfo>> PrecomputeIntersections(Dictionary<string, AxisInfo> axialGrid)
        {
            // Axes with no segments come back as "Unknown" and join neither list, so they get no
            // intersections. Only X and Y are compared, and a tie goes to "V".
            var horizontalAxes = axialGrid.Where(kvp => DetermineAxisDirection(kvp.Value) == "H").ToList();
            var verticalAxes = axialGrid.Where(kvp => DetermineAxisDirection(kvp.Value) == "V").ToList();

            // Every horizontal axis is paired with every vertical axis, so the work grows with
            // their product times the segment pairs in FindIntersection.
            foreach (var horizontalAxis in horizontalAxes)
            {
                foreach (var verticalAxis in verticalAxes)
                {
                    // Both axes here have segments, so the midpoint fallback in FindIntersection
                    // always yields a point and each horizontal axis gets an entry for every
                    // vertical axis.
                    var intersection = FindIntersection(horizontalAxis.Value, verticalAxis.Value);
                    if (intersection != null)
                    {
                        //优化轴线去重
                        if (horizontalAxis.Value.Intersections.ContainsKey(verticalAxis.Key))
                            continue;
                        // Handle is the vertical axis's own list instance, so both places hold the
                        // same handles.
                        horizontalAxis.Value.Intersections[verticalAxis.Key] = new IntersectionPoint()
                        {
                            Handle = verticalAxis.Value.Handle,
                            Point = new Point(Math.Round(intersection.Value.X, 2), Math.Round(intersection.Value.Y, 2), Math.Round(intersection.Value.Z, 2))
                        };
                    }
                }
            }
            // Only the horizontal axes are returned. Vertical axes survive only as keys and handle
            // lists inside each horizontal axis's Intersections.
            return horizontalAxes;
        }

        /// <summary>
        /// 确定轴网方向（新版本）
        /// </summary>
        private string DetermineAxisDirection(AxisInfo axisInfo)
        {
            // For example, a single segment (0,0)-(1000,10) sums to X 1000 and Y 10, so the axis
            // is "H". A segment (500,0)-(500,800) gives X 0 and Y 800, so it is "V".
            if (axisInfo.Segments.Count == 0) return "Unknown";

            Vector3d totalVector = new Vector3d();
            foreach (var segment in axisInfo.Segments)
            {
                totalVector += segment.End - segment.Start;
            }
            // 判断主方向
            return Math.Abs(totalVector.X) > Math.Abs(totalVector.Y) ? "H" : "V";
        }

        /// <summary>
        /// 查找两条轴线的相交点
        /// </summary>
        private Point3d? FindIntersection(AxisInfo hAxis, AxisInfo vAxis)
        {
            // 使用第一条轴线的段和第二条轴线的段来查找交点
            foreach (var hSegment in hAxis.Segments)
            {
                // The first crossing found in segment order is returned, so with several valid
                // crossings the earliest horizontal segment decides.
                foreach (var vSegment in vAxis.Segments)
                {
                    var intersection = FindLineIntersection(
                        hSegment.Start, hSegment.End,
                        vSegment.Start, vSegment.End);

                    if (intersection.HasValue)
                    {
                        return intersection.Value;
                    }
                }
            }

            // 如果没有精确交点，尝试用轴线的起点中心线交点
            if (hAxis.Segments.Count > 0 && vAxis.Segments.Count > 0)
            {
                // The fallback uses only the first segment of each axis, which after merging is a
                // connecting line when one was found.
                var hSeg = hAxis.Segments.First();
                var vSeg = vAxis.Segments.First();

                // 计算轴线的几何中心线交点
                var hCenter = new Point3d((hSeg.Start.X + hSeg.End.X) / 2, (hSeg.Start.Y + hSeg.End.Y) / 2, 0);
                var vCenter = new Point3d((vSeg.Start.X + vSeg.End.X) / 2, (vSeg.Start.Y + vSeg.End.Y) / 2, 0);

                // X comes from the vertical axis midpoint and Y from the horizontal one. A
                // horizontal segment (0,100)-(1000,100) and a vertical segment (500,0)-(500,800)
                // give (500,100).
                return new Point3d(
                    Math.Round(vCenter.X,2),
                    Math.Round(hCenter.Y,2),
                    0);
            }

            return null;
        }



        /// <summary>
        /// 计算两条线段的交点
        /// </summary>
        private Point3d? FindLineIntersection(Point3d p1, Point3d p2, Point3d p3, Point3d p4)
        {
            // This is the 2D cross product of the two direction vectors. Z is ignored throughout,
            // and the result always has Z = 0.
            double denom = (p1.X - p2.X) * (p3.Y - p4.Y) - (p1.Y - p2.Y) * (p3.X - p4.X);

            if (Math.Abs(denom) < 1e-10) // 平行或重合
                return null;

            // t is the position along p1→p2 and u the position along p3→p4. Values from 0 to 1 lie
            // within the segments.
            double t = ((p1.X - p3.X) * (p3.Y - p4.Y) - (p1.Y - p3.Y) * (p3.X - p4.X)) / denom;
            double u = -((p1.X - p2.X) * (p1.Y - p3.Y) - (p1.Y - p2.Y) * (p1.X - p3.X)) / denom;

            // The bounds are inclusive, so segments that only touch at an endpoint still
            // intersect. For example, (0,0)-(10,0) against (5,-5)-(5,5) gives denom 100, t 0.5 and
            // u 0.5, so the result is (5,0).
            if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
            {
                // The point is rounded here, and PrecomputeIntersections rounds it again to the
                // same 2 decimals, which leaves it unchanged.
                return new Point3d(
                    Math.Round(p1.X + t * (p2.X - p1.X),2),
                    Math.Round(p1.Y + t * (p2.Y - p1.Y),2),
                    0);
            }

            return null;
        }


        public void GetModelSpace(Database database)
        {
            // Passed by ref to GetEntity together with cadEntityNumber. When the count is above
            // zero at the end, the list is written as one JSON file.
            CadEntityList cadEntityList = new CadEntityList();
            int cadEntityNumber = 0;
            // Counts visible model-space entities of a supported type. When it stays 0,
            // CommonVariables.IsNull is set.
            int cadModlItemNumber = 0;
            // 半径标注信息：圆弧/圆/可转换弧
            List<RadiusDimensionInfo> radiusDimensionInfos = new List<RadiusDimensionInfo>();
            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);

                // Only model space is read here. Paper layouts are handled by GetPaperSace.
                using (BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                {
                    // Add throws on a repeated key, so this method runs once per instance.
                    // ConfigureLayoutViewport also adds "Model" to the shared ViewPort map with
                    // Add.
                    _LayoutHandle.Add("Model", new List<string>());
                    // 只在模型空间和指定布局时配置Viewport

                    ConfigureLayoutViewport("Model", database);


                    // Despite its name, this builds the '#'-joined handle list that is passed to
                    // addCADmodel_spaceModel for "Model".
                    StringBuilder builderSQL = new StringBuilder();
                    foreach (ObjectId entId in btr)
                    {
                        // The entity is opened through its id with erased objects excluded, and
                        // disposed at the end of each iteration, including on continue.
                        using (Autodesk.AutoCAD.DatabaseServices.Entity objCadModel = (Autodesk.AutoCAD.DatabaseServices.Entity)entId.GetObject(OpenMode.ForRead, false, false))
                        {
                            LayerTableRecord entLayerTableRecord = objCadModel.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;

                            if (objCadModel.Visible == false || entLayerTableRecord.IsOff == true || entLayerTableRecord.IsFrozen == true)
                                continue;
                            #region 图元显示过滤
                            // The filter applies only when enabled and when a "Model" viewport
                            // with a bounding box has been stored. ConfigureLayoutViewport above
                            // stores that box.
                            if (CommonVariables.EnableViewportFilter == 1 && // 启用视口过滤
                                CommonVariables.ViewPort.TryGetValue("Model", out var viewInfo) &&
                                viewInfo.BoundingBox != null)
                            {
                                try
                                {
                                    // 获取实体边界框
                                    var entExtents = objCadModel.GeometricExtents;
                                    // Only X and Y are used, so entities are kept or dropped by
                                    // their plan extents regardless of Z.
                                    var entBox = new Box(
                                        entExtents.MinPoint.X,
                                        entExtents.MinPoint.Y,
                                        entExtents.MaxPoint.X,
                                        entExtents.MaxPoint.Y);

                                    // 检查实体是否与视图范围相交
                                    if (!viewInfo.BoundingBox.IntersectsWith(entBox))
                                    {
                                        continue; // 跳过不在视图范围内的实体
                                    }
                                }
                                catch
                                {
                                    // 处理无效边界的实体（如文字），保留
                                }
                            }
                            #endregion

                            if (objCadModel.Visible == true && !entLayerTableRecord.IsOff && !entLayerTableRecord.IsFrozen)
                            {
                                // Solid3d is in both type lists, so it is recorded here and also
                                // handled by GetEntity below.
                                if (objCadModel is Autodesk.AutoCAD.DatabaseServices.Solid3d ||
                               objCadModel is Autodesk.AutoCAD.DatabaseServices.Body ||
                               objCadModel is Autodesk.AutoCAD.DatabaseServices.PolygonMesh ||
                               objCadModel is Autodesk.AutoCAD.DatabaseServices.PolyFaceMesh ||
                               objCadModel is Autodesk.AutoCAD.DatabaseServices.Surface ||
                               objCadModel is Autodesk.AutoCAD.DatabaseServices.Region)
                                {
                                    // Modelling types such as Body, Region or Surface appear only
                                    // in this list, so they are recorded here but never reach
                                    // GetEntity or the handle list.
                                    AddCadPropertyModelDB(objCadModel, 0, objCadModel.Handle.ToString(), AddEntity.GetREVITID(objCadModel));
                                }
                                if (objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline2d ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline3d ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Solid ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Solid3d ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Face ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.DBText ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.MText ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Line ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Arc ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Spline ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Circle ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Ellipse ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Dimension ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Hatch ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.MLeader ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Leader ||
                              objCadModel is Autodesk.AutoCAD.DatabaseServices.Mline ||
                                objCadModel is Autodesk.AutoCAD.DatabaseServices.BlockReference
                              )
                                {
                                    // The count is taken before the empty-block skip. A drawing
                                    // whose only supported entities are empty block references
                                    // still counts as not empty.
                                    cadModlItemNumber++;
                                    try
                                    {
                                        // The continue below leaves the try and moves on to the
                                        // next model-space entity. The using block still disposes
                                        // the current one.
                                        if (objCadModel is BlockReference objcadBlock)
                                        {
                                            BlockTableRecord btrEntity = trans.GetObject(objcadBlock.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                            bool hasEntities = false;
                                            foreach (var btrEntityId in btrEntity)
                                            {
                                                hasEntities = true;
                                                break;
                                            }
                                            // References to block definitions with no entities are
                                            // skipped entirely. They get no handle, no JSON and no
                                            // radius entry.
                                            if (btrEntity == null || hasEntities==false)
                                            {
                                                continue;
                                            }
                                        }
                                        #region 绿化
                                        // The layer name is compared after trimming and must match
                                        // exactly. Trees are recorded here and still go through
                                        // GetEntity below.
                                        if (objCadModel.Layer.Trim() == "绿化与景观" && objCadModel is BlockReference landscape)
                                        {
                                            // Tree records take the block name as the tree type,
                                            // along with insertion position and scale factors, all
                                            // read straight from the reference.
                                            Tree tree = new Tree();
                                            tree.Handle = landscape.Handle.ToString();
                                            tree.TreeType = landscape.Name;
                                            tree.Postion = new Point(landscape.Position.ToArray());
                                            tree.Scale = new Point(landscape.ScaleFactors.ToArray());
                                            landscapeCollection.Tree.Add(tree);
                                        }
                                        #endregion

                                        #region 尺寸标注半径/获取模型中所有圆弧/圆/可转换弧
                                        // 处理普通圆弧
                                        if (objCadModel is Arc arc)
                                        {
                                            // Centre and radius are rounded to 2 decimals, so a
                                            // radius of 1234.5678 is stored as 1234.57.
                                            radiusDimensionInfos.Add(new RadiusDimensionInfo
                                            {
                                                Handle = arc.Handle.ToString(),
                                                Center = new Point3d(
                                                    Math.Round(arc.Center.X,2),
                                                    Math.Round(arc.Center.Y, 2),
                                                    Math.Round(arc.Center.Z, 2)
                                                ),
                                                Radius = Math.Round(arc.Radius, 2)
                                            });

                                        }
                                        // 处理圆
                                        else if (objCadModel is Circle circle)
                                        {
                                            radiusDimensionInfos.Add(new RadiusDimensionInfo
                                            {
                                                Handle = circle.Handle.ToString(),
                                                Center = new Point3d(
                                                    Math.Round(circle.Center.X, 2),
                                                    Math.Round(circle.Center.Y, 2),
                                                    Math.Round(circle.Center.Z, 2)
                                                ),
                                                Radius = Math.Round(circle.Radius, 2)
                                            });

                                        }
                                        // 处理可以转换为圆弧的特殊多段线（2个顶点且有凸度）
                                        else if (objCadModel is Polyline polyline && polyline.NumberOfVertices == 2 && Math.Abs(polyline.GetBulgeAt(0)) > 0.0001)
                                        {
                                            // 只处理有明确凸度的两点多段线
                                            try
                                            {                     
                                                // The bulge is the tangent of a quarter of the
                                                // included angle. Vertices (0,0) and (10,0) with
                                                // bulge 1 form a semicircle with centre (5,0) and
                                                // radius 5. A failed conversion drops only the
                                                // radius record.
                                                var convertedArc = polyline.GetArcSegmentAt(0);
                                                radiusDimensionInfos.Add(new RadiusDimensionInfo
                                                {
                                                    Handle = polyline.Handle.ToString(),
                                                    Center = new Point3d(
                                                        Math.Round(convertedArc.Center.X, 2),
                                                        Math.Round(convertedArc.Center.Y, 2),
                                                        Math.Round(convertedArc.Center.Z, 2)
                                                    ),
                                                    Radius = Math.Round(convertedArc.Radius, 2)
                                                });
                                            }
                                            catch
                                            {
                                                // 如果转换失败，忽略
                                            }
                                        }
                                        #endregion


                                        LogHelper.Debug("图元:" + objCadModel.Handle.ToString());
                                        // Handles are joined with '#'. The trailing '#' is removed
                                        // before the space record is built, so "1A#2B#" becomes
                                        // "1A#2B".
                                        builderSQL.Append($"{objCadModel.Handle.ToString()}#");
                                        // An empty layout name marks model-space entities.
                                        // GetPaperSace passes the layout name instead.
                                        GetEntity(objCadModel, ref cadEntityList, ref cadEntityNumber,"");
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // The handle was already appended before GetEntity ran, so
                                        // an entity that fails here still appears in the space
                                        // record.
                                        LogHelper.Error("ModelSpace:" + objCadModel.Handle.ToString() + " :" + ex.ToString());
                                    }
                                }
                                else
                                {
                                    LogHelper.Debug("暂不支持该图元类型:" + objCadModel.GetType().ToString());
                                }
                            }
                        }
                    }
                    if (builderSQL.Length > 0)
                    {

                        // This runs only when at least one handle was appended, so Length - 1 is
                        // never negative.
                        builderSQL.Remove(builderSQL.Length - 1, 1);
                        // The statement is handed over only when addCADmodel_spaceModel returns a
                        // non-empty string.
                        string spaceSql = GenerateCadSqlDB.addCADmodel_spaceModel("Model", builderSQL.ToString());
                        if (!string.IsNullOrEmpty(spaceSql))
                        {
                            GenerateMultithreading.ThreadGeneratingDB(new List<string> { spaceSql });
                        }
                    }

                    // Anything gathered in the two statement lists by this point is handed over in
                    // one call each, and the lists are cleared so the next call starts empty.
                    if (listByCadModel_property.Count > 0)
                    {
                        GenerateMultithreading.ThreadGeneratingDB(listByCadModel_property);
                        listByCadModel_property.Clear();
                    }
                    if (listByCadModel_tree.Count > 0)
                    {
                        GenerateMultithreading.ThreadGeneratingDB(listByCadModel_tree);
                        listByCadModel_tree.Clear();
                    }
                }
            }
            // IsNull is set only when model space holds no visible entity of a supported type.
            if (cadModlItemNumber == 0)
            {
                // The flag is only ever set to true here, never reset, so a later drawing
                // processed in the same run cannot clear it.
                CommonVariables.IsNull = true;
            }
            // All model-space entity data is written to one file per call, named by a new GUID
            // under the entity folder.
            if (cadEntityNumber > 0)
            {
                // The GUID file name lets repeated flushes write separate files without
                // collisions.
                string guid = Guid.NewGuid().ToString();
                GenerateMultithreading.ThreadGeneratingJsonFile(new CadModelLib.CadModel.FileContent()
                {
                    content = JsonConvert.SerializeObject(cadEntityList),
                    filePath = CommonVariables.EntityInfo.FullName + "//" + guid + ".json"
                });
                cadEntityList = new CadEntityList();
                cadEntityNumber = 0;
            }
            // Block data gathered while reading model-space entities is flushed here, leaving
            // tempBlockList empty for GetPaperSace.
            if (tempsectionCadBlocksNumber > 0)
            {
                string guid = Guid.NewGuid().ToString();
                GenerateMultithreading.ThreadGeneratingJsonFile(new CadModelLib.CadModel.FileContent()
                {
                    content = JsonConvert.SerializeObject(tempBlockList),
                    filePath = CommonVariables.blockInfo.FullName + "//" + guid + ".json"
                });
                tempBlockList.Clear();
                tempsectionCadBlocksNumber = 0;
            }

            // Each write goes to the same fixed path, so the file is overwritten with the growing
            // collection rather than appended to.
            if (landscapeCollection.Tree.Count > 0)
            {
                // The tree list lives in an instance field, so trees accumulate over calls. Each
                // write goes to the same fixed file in the parent of the entity folder.
                landscapeCollection.INSUNITS = CommonVariables.INSUNITSValue;
                GenerateMultithreading.ThreadGeneratingJsonFile(new CadModelLib.CadModel.FileContent()
                {
                    content = JsonConvert.SerializeObject(landscapeCollection),
                    filePath = CommonVariables.EntityInfo.Parent.FullName + "\\greeningAndLandscape.json"
                });
            }
            //放到第一批
            if (!CommonVariables.jsonData.ContainsKey("RadiusDimensionInfos"))
            {
                // The first call wins. An empty list is still stored, so the key is present even
                // when the drawing has no arcs or circles.
                CommonVariables.jsonData["RadiusDimensionInfos"] = radiusDimensionInfos;
            }
        }



        public void GetPaperSace(Database database) {
            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                LayoutManager.Current.GetLayoutId(LayoutManager.Current.CurrentLayout);
                // The layout dictionary also lists the model layout. It is skipped through the
                // ModelType test below.
                foreach (DBDictionaryEntry entry in (DBDictionary)trans.GetObject(database.LayoutDictionaryId,
                     OpenMode.ForRead))
                {
                    // Reset for each layout. It becomes true only when the layout holds a visible
                    // supported entity other than a viewport.
                    EntityisNoViewport = false;
                    // These are fresh for each layout, so each paper layout writes its own entity
                    // file.
                    CadEntityList cadEntityList = new CadEntityList();
                    int cadEntityNumber = 0;
                    int cadModlItemNumber = 0;
                    Layout layout = (Layout)trans.GetObject(entry.Value, OpenMode.ForRead);
                    LogHelper.Debug(layout.LayoutName);
                    // Only paper layouts pass. The model layout's entities are handled in
                    // GetModelSpace.
                    if (layout.ModelType == false)
                    {
                        BlockTableRecord btrLayout = (BlockTableRecord)trans.GetObject(layout.BlockTableRecordId,
                          OpenMode.ForRead);
                        // Stays true unless a visible, supported entity or a viewport is found,
                        // which keeps layouts with nothing to show out of every output.
                        bool isLayoutEmpty = true;//默认为True
                        // The first pass only decides whether the layout has anything visible and
                        // supported. Viewports count for this.
                        foreach (ObjectId entId in btrLayout)
                        {
                            using (Autodesk.AutoCAD.DatabaseServices.Entity objCadModel = (Autodesk.AutoCAD.DatabaseServices.Entity)entId.GetObject(OpenMode.ForRead, false, false))
                            {
                                LayerTableRecord entLayerTableRecord = (LayerTableRecord)objCadModel.LayerId.GetObject(OpenMode.ForRead);
                                if (objCadModel.Visible == true && entLayerTableRecord.IsOff == false && entLayerTableRecord.IsFrozen == false)
                                {
                                    if (objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline2d ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline3d ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Solid ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Solid3d ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Face ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.DBText ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.MText ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Line ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Arc ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Spline ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Circle ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Ellipse ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Dimension ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Hatch ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.MLeader ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Leader ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.Mline ||
                                  objCadModel is Autodesk.AutoCAD.DatabaseServices.BlockReference ||
                                       objCadModel is Autodesk.AutoCAD.DatabaseServices.Viewport)
                                    {
                                        isLayoutEmpty = false;
                                        if (!(objCadModel is Autodesk.AutoCAD.DatabaseServices.Viewport))
                                        {
                                            // EntityAllisNoViewport is only ever set to false
                                            // here. After any layout holds a non-viewport entity,
                                            // it stays false for this instance.
                                            EntityisNoViewport = true;
                                            EntityAllisNoViewport = false;
                                        }
                                    }
                                }

                            }
                        }
                        // Layouts with nothing visible and supported are skipped, so they get no
                        // viewport entry, no space record and no JSON.
                        if (isLayoutEmpty == true)
                        {
                            continue;
                        }
                        // ViewPort.Add throws on a repeated layout name. Layouts already listed in
                        // PaperSpaceNames are therefore not configured again.
                        if (!CommonVariables.PaperSpaceNames.Contains(layout.LayoutName))
                        {
                            // ConfigureLayoutViewport makes this layout current before reading the
                            // active view, so the stored box belongs to this layout.
                            ConfigureLayoutViewport(layout.LayoutName, database);
                        }

                        // Holds this layout's '#'-joined handles, including viewport handles, for
                        // its space record.
                        StringBuilder builderSQL = new StringBuilder();
                        foreach (ObjectId entId in btrLayout)
                        {
                            using (Autodesk.AutoCAD.DatabaseServices.Entity objCadModel = (Autodesk.AutoCAD.DatabaseServices.Entity)entId.GetObject(OpenMode.ForRead, false, false))
                            {
                                LayerTableRecord entLayerTableRecord = (LayerTableRecord)objCadModel.LayerId.GetObject(OpenMode.ForRead);
                                if (objCadModel.Visible == true && entLayerTableRecord.IsOff == false && entLayerTableRecord.IsFrozen == false)
                                {

                                    // Unlike model space, viewports are included here, so their
                                    // handles are recorded and passed to GetEntity.
                                    if (objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline2d ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Polyline3d ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Solid ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Solid3d ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Face ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.DBText ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.MText ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Line ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Arc ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Spline ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Circle ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Ellipse ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Dimension ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Hatch ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.MLeader ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Leader ||
                                   objCadModel is Autodesk.AutoCAD.DatabaseServices.Mline ||
                                     objCadModel is Autodesk.AutoCAD.DatabaseServices.BlockReference ||
                                     objCadModel is Autodesk.AutoCAD.DatabaseServices.Viewport
                                   )
                                    {
                                        cadModlItemNumber++;
                                        try
                                        {
                                            // The handle is appended before GetEntity runs, so an
                                            // entity that throws still appears in the layout's
                                            // space record.
                                            builderSQL.Append($"{objCadModel.Handle.ToString()}#");
                                            LogHelper.Debug("图元:" + objCadModel.Handle.ToString());
                                            GetEntity(objCadModel, ref cadEntityList, ref cadEntityNumber, layout.LayoutName);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            LogHelper.Error("\n[: " + layout.LayoutName + ":" + objCadModel.Handle.ToString() + " ——" + ex.ToString());
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.Debug("暂不支持该图元类型:" + objCadModel.GetType().ToString());
                                    }
                                }
                            }

                            // This runs once per entity, so the name is added on the first entity
                            // and the later checks find it already present.
                            if (!CommonVariables.PaperSpaceNames.Contains(layout.LayoutName))
                            {
                                CommonVariables.PaperSpaceNames.Add(layout.LayoutName);
                            }
                        }
                        if (builderSQL.Length > 0)
                        {
                            // The trailing '#' is removed, as in GetModelSpace, so "3F#40#"
                            // becomes "3F#40".
                            builderSQL.Remove(builderSQL.Length - 1, 1);                           
                            string spaceSql = GenerateCadSqlDB.addCADmodel_spaceModel(layout.LayoutName, builderSQL.ToString());
                            if (!string.IsNullOrEmpty(spaceSql))
                            {
                                GenerateMultithreading.ThreadGeneratingDB(new List<string>() { spaceSql });
                            }
                        }

                        if (cadEntityNumber > 0)
                        {
                            // The folder name comes from the entity folder, with "ids" replaced by
                            // "Paper_" plus the layout name. For example, "...\ids" becomes
                            // "...\Paper_Layout1".
                            DirectoryInfo EntityInfo = new DirectoryInfo(CommonVariables.EntityInfo.FullName.Replace("ids", "Paper_" + layout.LayoutName));
                            if (!EntityInfo.Exists)
                            {
                                // The folder is created on first use, so each layout with entity
                                // data gets its own directory.
                                EntityInfo.Create();
                            }
                            string guid = Guid.NewGuid().ToString();
                            GenerateMultithreading.ThreadGeneratingJsonFile(new CadModelLib.CadModel.FileContent()
                            {
                                content = JsonConvert.SerializeObject(cadEntityList),
                                filePath = EntityInfo.FullName + "//" + guid + ".json"
                            });
                            cadEntityList = new CadEntityList();
                            cadEntityNumber = 0;
                        }
                        // Block data gathered while reading this layout is flushed per layout, so
                        // the next layout starts with an empty list.
                        if (tempsectionCadBlocksNumber > 0)
                        {
                            string guid = Guid.NewGuid().ToString();
                            GenerateMultithreading.ThreadGeneratingJsonFile(new CadModelLib.CadModel.FileContent()
                            {
                                content = JsonConvert.SerializeObject(tempBlockList),
                                filePath = CommonVariables.blockInfo.FullName + "//" + guid + ".json"
                            });
                            tempBlockList.Clear();
                            tempsectionCadBlocksNumber = 0;
                        }
                    }
                }
                // Returning from inside the using block still disposes the transaction, which
                // holds only reads.
                return;
            }
            
        }

        /// <summary>
        /// [构件属性](处理视口)
        /// 配置单个 Viewport 的显示属性
        /// </summary>
        /// <param name="LayoutName">布局名</param>
        /// <param name="database">数据库</param>
        private void ConfigureLayoutViewport(String LayoutName,  Database database = null)
        {
            #region 修复模型空间无法获取视口的问题
            // The layout is made current before the active view is read below.
            using (Transaction trans = Tools.GetDocument().TransactionManager.StartTransaction())
            {
                // Switching the current layout is done through the document's transaction,
                // separate from the database transactions used elsewhere in this class.
                LayoutManager layouts = LayoutManager.Current;
                if (layouts.CurrentLayout != LayoutName)
                {
                    layouts.CurrentLayout = LayoutName; // 强制切换后台
                }
                trans.Commit();
            }
            #endregion
            // 存储模型空间的边界范围
            Point3d ExtMax = database.Extmax;
            Point3d ExtMin = database.Extmin;
            var ExtBox = new Box(new Point(ExtMin.X, ExtMin.Y, ExtMin.Z), new Point(ExtMax.X, ExtMax.Y, ExtMax.Z));
            // 读取数据库中的当前活动视图
            ViewTableRecord activeView = null;
            if (database != null)
            {
                activeView = GetActiveViewFromDatabase(database);
            }
            Box boundingBox;
            Point CenterPoint;
            double currentViewWidth;
            double currentViewHeight;
            // Without an "*Active" viewport record, the drawing extents serve as the view box.
            if (activeView == null)
            {
                // 如果无法获取当前视图，则使用数据库边界作为默认值
                boundingBox = ExtBox;
                CenterPoint = ExtBox.Center;
                // For example, ExtMin (0,0) and ExtMax (200,100) give a width of 200 and a height
                // of 100.
                currentViewWidth = ExtBox.Max.X - ExtBox.Min.X;
                currentViewHeight = ExtBox.Max.Y - ExtBox.Min.Y;
            }
            else
            {
                Autodesk.AutoCAD.Geometry.Point2d centerPoint = activeView.CenterPoint;      // 视图中心点
                double viewWidth = activeView.Width;                                // 视图宽度
                double viewHeight = activeView.Height;                              // 视图高度
                var viewTarget = activeView.Target;                                 // 视图目标点
                var viewDirection = activeView.ViewDirection;                       // 视图方向向量
                // The box is centred on target plus centre point. Target (0,0), centre
                // (5000,3000), width 10000 and height 6000 give the box (0,0)-(10000,6000).
                var cameraPosition = new Autodesk.AutoCAD.Geometry.Point3d(viewTarget.X + centerPoint.X, viewTarget.Y + centerPoint.Y, viewTarget.Z);
                // 构建绝对边界
                double halfWidth = viewWidth / 2.0;
                double halfHeight = viewHeight / 2.0;
                // The four edges come from the shifted centre and half the view size in each
                // direction.
                double left = cameraPosition.X - halfWidth;
                double right = cameraPosition.X + halfWidth;
                double bottom = cameraPosition.Y - halfHeight;
                double top = cameraPosition.Y + halfHeight;
                boundingBox = new Box(left, bottom, right, top);
                CenterPoint = boundingBox.Center;
                currentViewWidth = right - left;
                currentViewHeight = top - bottom;
            }

            // One entry per layout name. The Model entry is what the viewport filter in
            // GetModelSpace reads.
            CommonVariables.ViewPort.Add(LayoutName, new ViewPort()
            {
                BoundingBox = boundingBox,
                ExtBox = ExtBox,
                CenterPoint = CenterPoint,
                Width = currentViewWidth,
                Height = currentViewHeight
            });
        }

        /// <summary>
        /// 从数据库获取当前活动视图
        /// </summary>
        /// <param name="database">数据库对象</param>
        /// <returns>当前活动视图</returns>
        private ViewTableRecord GetActiveViewFromDatabase(Database database)
        {
            ViewTableRecord activeView = null;

            // 检查是否存在*Active视口记录
            using (var trans = database.TransactionManager.StartTransaction())
            {
                // Every viewport table record is opened in turn until one named "*Active" is
                // found.
                foreach (ObjectId vpId in ((ViewportTable)trans.GetObject(database.ViewportTableId, OpenMode.ForRead)))
                {
                    ViewportTableRecord vp = (ViewportTableRecord)trans.GetObject(vpId, OpenMode.ForRead);
                    if (vp.Name.Equals("*Active", StringComparison.OrdinalIgnoreCase))
                    {
                        // The values are copied into a new record outside the database so they
                        // stay usable after this transaction ends. Null is returned when no record
                        // is named "*Active", compared case-insensitively.
                        activeView = new ViewTableRecord();
                        // Only centre, target, direction, width and height are copied, since
                        // ConfigureLayoutViewport reads nothing else.
                        activeView.CenterPoint = vp.CenterPoint;
                        activeView.Target = vp.Target;
                        activeView.ViewDirection = vp.ViewDirection;
                        activeView.Width = vp.Width;
                        activeView.Height = vp.Height;
                        // Each opened record is disposed on both paths, whether or not it matched.
                        vp.Dispose(); // 释放视口记录对象
                        break;  // 找到即退出循环
                    }
                    vp.Dispose(); // 释放视口记录对象
                }
                // The transaction only read records, so committing leaves the database unchanged.
                trans.Commit();
            }
            return activeView;
        }

        /// <summary>
        /// Each type gets a fixed weight, and text, splines and polylines also scale with their
        /// size. DBText "A12" gives 703, a 4-vertex Polyline gives 570 and a Spline with 6 control
        /// points gives 930. Types not listed give 0.
        /// </summary>
        private int GetEntityParameter(Autodesk.AutoCAD.DatabaseServices.Entity ent)
        {
            // Starts at 0, so the "+=" branches give the same result as plain assignment.
            var parameter = 0;
            if (ent is Line)
            {
                parameter = 510;
            }
            else if (ent is DBText)
            {
                parameter = 700 + (ent as DBText).TextString.Length;
            }
            else if (ent is MText)
            {
                parameter = 700 + (ent as MText).Text.Length;
            }
            else if (ent is Arc)
            {
                parameter = 500;
            }
            else if (ent is Spline)
            {
                parameter = 750 + (ent as Spline).NumControlPoints * 30;
            }
            else if (ent is Circle)
            {
                parameter = 500;
            }
            else if (ent is Ellipse)
            {
                parameter = 600;
            }
            else if (ent is Polyline)
            {
                parameter = 450 + (ent as Polyline).NumberOfVertices * 30;
            }
            else if (ent is Polyline2d ||
                     ent is Polyline3d ||
                     ent is Hatch)
            {
                // Polyline2d, Polyline3d and Hatch get a flat 500, whatever their vertex or loop
                // count.
                parameter += 500;
            }
            else if (ent is BlockReference ||
                     ent is Mline ||
                     ent is ArcDimension ||
                     ent is AlignedDimension ||
                     ent is RotatedDimension ||
                     ent is DiametricDimension ||
                     ent is RadialDimension ||
                     ent is RadialDimensionLarge ||
                     ent is OrdinateDimension ||
                     ent is LineAngularDimension2 ||
                     ent is MLeader)
            {
                // Block references, multilines, the listed dimension types and MLeader share a
                // flat 550.
                parameter += 550;
            }
            else if (ent is Solid)
            {
                parameter = 450;
            }
            return parameter;
        }
        /// <summary>
        /// Greedy merge. Each line not yet used, taken in list order, starts a group. The inner
        /// scan repeats until a full pass adds nothing, so a line passed over early can still join
        /// once a later line extends the merged result. A line that joins nothing comes back as the
        /// same object. Every merged result is a new Line outside the database, so its Handle value
        /// is 0.
        /// </summary>
        private List<Line> MergeConnectedLines(List<Line> lines, double tolerance)
        {
            var mergedLines = new List<Line>();
            // Lines are marked here as soon as they join a group, so no line is used in two merged
            // results.
            HashSet<Line> processed = new HashSet<Line>();

            for (int i = 0; i < lines.Count; i++)
            {
                // Each unprocessed line starts a new group in list order, so the result has one
                // entry per group.
                if (!processed.Contains(lines[i]))
                {
                    // 开始新线段合并
                    var mergedLine = lines[i];
                    var linesToMerge = new List<Line> { mergedLine };
                    processed.Add(mergedLine);

                    bool merged;
                    do
                    {
                        merged = false;
                        for (int j = 0; j < lines.Count; j++)
                        {
                            if (!processed.Contains(lines[j]))
                            {
                                var candidate = lines[j];

                                // 检查是否共线且首尾相连
                                if (AreLinesCollinear(mergedLine, candidate, tolerance) &&
                                    AreLinesConnected(mergedLine, candidate, tolerance))
                                {
                                    linesToMerge.Add(candidate);
                                    processed.Add(candidate);
                                    // Later candidates are tested against the grown line, so a
                                    // piece that reaches only the new far end can still join.
                                    mergedLine = MergeTwoLines(mergedLine, candidate);
                                    merged = true;
                                }
                            }
                        }
                    } while (merged);

                    mergedLines.Add(mergedLine);
                }
            }

            return mergedLines;
        }

        private bool AreLinesCollinear(Line line1, Line line2, double tolerance)
        {
            // 检查两线段方向向量是否接近共线
            Vector3d dir1 = line1.EndPoint - line1.StartPoint;
            Vector3d dir2 = line2.EndPoint - line2.StartPoint;

            // After normalizing, the dot product depends only on direction, not on length or
            // position.
            dir1 = dir1.GetNormal();
            dir2 = dir2.GetNormal();

            // 若方向相同或相反
            return Math.Abs(dir1.DotProduct(dir2)) > 0.999;
        }

        private bool AreLinesConnected(Line line1, Line line2, double tolerance)
        {
            // The comparison is strict. With tolerance 1, endpoints exactly 1.0 apart do not count
            // as connected, but endpoints 0.99 apart do.
            return line1.StartPoint.DistanceTo(line2.StartPoint) < tolerance ||
                   line1.StartPoint.DistanceTo(line2.EndPoint) < tolerance ||
                   line1.EndPoint.DistanceTo(line2.StartPoint) < tolerance ||
                   line1.EndPoint.DistanceTo(line2.EndPoint) < tolerance;
        }

        private Line MergeTwoLines(Line line1, Line line2)
        {
            // 合并两线段为一条线
            var pts = new[] { line1.StartPoint, line1.EndPoint, line2.StartPoint, line2.EndPoint };
            // Starts at 0 so the first pair with any separation replaces the defaults.
            double maxDist = 0;
            Point3d p1 = line1.StartPoint, p2 = line1.EndPoint;

            for (int i = 0; i < pts.Length; i++)
            {
                for (int j = i + 1; j < pts.Length; j++)
                {
                    double d = pts[i].DistanceTo(pts[j]);
                    // The comparison is strict, so when two pairs tie for the largest distance the
                    // first pair found is kept.
                    if (d > maxDist)
                    {
                        maxDist = d;
                        p1 = pts[i];
                        p2 = pts[j];
                    }
                }
            }
            // The result spans the two points farthest apart among the four endpoints. The pieces
            // (0,0)-(100,0) and (100.5,0)-(200,0) give (0,0)-(200,0).
            return new Line(p1, p2);
        }
    }
}
