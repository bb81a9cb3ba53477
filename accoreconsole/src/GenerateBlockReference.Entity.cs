/*
 * Sends each AutoCAD entity to a converter by its type and files the result in the right
 * CadEntityList, whether of a layout or of a block definition. GetEntity serves model and paper
 * space; it also records each handle per layer, per layout and against its REVIT id.
 * AddBlockEntity serves block definitions, and AddCadEntity is the type switch both share. Texts
 * get their font data from SetFontAttributes and pass their characters to UpdateFontUniqueChars,
 * so the font export knows which glyphs are used. Dimensions, leaders, multileaders and multilines
 * are exploded into a block keyed by their handle, and MText and hatches may add blocks to
 * tempBlockList too.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Geometry;
using CadModelLib.CadModel.Block;
using CadModelLib.CadModel.Common;
using CadModelLib.CadModel.Entity;
using System.Collections.Generic;
using static accoreconsole.Tools;

namespace accoreconsole
{
    public partial class GenerateBlockReference
    {
        /// <summary>
        /// 图元转换（模型空间、图纸空间）
        /// Converts one entity of model space (layout "") or of a paper layout into cadEntityList.
        /// Blocks made on the way (MText, hatches, exploded entities) go into tempBlockList. The
        /// handle is recorded in its layer, in LayoutHandle and in the REVIT id maps.
        /// </summary>
        private void GetEntity(Entity ent, ref CadEntityList cadEntityList, ref int cadEntityNumber, string layout)
        {
            // Sort is the entity's draw order. The counter moves only when an entity is converted.
            // Example: Line, unsupported type, Circle get sorts 0 and 1, and the skipped one takes
            // no number.
            var extraAttributes = new ExtraAttributes()
            {
                Handle = ent.Handle.ToString(),
                ColorIndex = AddEntity.GetCadColor(ent),
                Sort = cadEntityNumber
            };
            // The block count before conversion, so that only blocks this entity adds are counted.
            // Example: 5 before and an MText adding its block gives 6, so the tally grows by 1.
            int blockNumber = tempBlockList.Count;
            if (!AddCadEntity(ent, extraAttributes, cadEntityList, layout))
            {
                // An unsupported entity is only logged. It gets no sort number and no layer,
                // layout or REVIT record.
                LogHelper.Debug("暂不支持该图元类型:" + ent.GetType().ToString());
                return;
            }
            // Blocks added to tempBlockList are counted, so the caller writes them out.
            tempsectionCadBlocksNumber += tempBlockList.Count - blockNumber;
            cadEntityNumber++;

            string handle = ent.Handle.ToString();
            // A handle is recorded only when the layer is known and its Handles list was created;
            // otherwise it is skipped without error.
            if (Layers.TryGetValue(ent.Layer, out var layer) && layer.Handles != null)
            {
                layer.Handles.Add(handle);
            }
            // Model space comes in with an empty layout name and is filed under "Model".
            string layoutName = string.IsNullOrEmpty(layout) ? "Model" : layout;
            if (!_LayoutHandle.ContainsKey(layoutName))
            {
                _LayoutHandle.Add(layoutName, new List<string>());
            }
            _LayoutHandle[layoutName].Add(handle);

            // An entity with no REVIT id gets no entry in either map.
            string REVITID = AddEntity.GetREVITID(ent);
            if (!string.IsNullOrEmpty(REVITID))
            {
                // One handle can hold several ids, each kept once.
                if (!_HandletoRviteByObj.ContainsKey(handle))
                {
                    _HandletoRviteByObj.Add(handle, new List<string>());
                }
                if (!_HandletoRviteByObj[handle].Contains(REVITID))
                {
                    _HandletoRviteByObj[handle].Add(REVITID);
                }
                // The id-to-handle map keeps the first handle seen. Example: id A on handles 1F
                // and then 20 maps to 1F.
                if (!_RvitetoHandleByObj.ContainsKey(REVITID))
                {
                    _RvitetoHandleByObj.Add(REVITID, handle);
                }
            }
        }

        /// <summary>
        /// 块定义内的图元
        /// Converts one entity of a block definition into tempBlockList[blockName].
        /// </summary>
        private void AddBlockEntity(Entity ent, string blockHandle, string blockName)
        {
            // An attribute definition shows in a reference through its attribute reference,
            // unless it is constant.
            if (ent is AttributeDefinition attributeDefinition && !attributeDefinition.Constant)
            {
                return;
            }
            // A block entry is created on its first convertible or skipped entity, so a definition
            // holding only non-constant attribute definitions never gets one.
            if (!tempBlockList.ContainsKey(blockName))
            {
                tempBlockList.Add(blockName, new CadBlock() { Name = blockName, Entities = new CadEntityList() });
            }
            // IsInsertBlock marks the entity as part of a block definition, which line weight
            // resolution takes into account.
            var extraAttributes = new ExtraAttributes()
            {
                Handle = ent.Handle.ToString(),
                IsInsertBlock = true,
                ColorIndex = AddEntity.GetCadColor(ent),
                Sort = tempsectionCadBlocksNumber
            };
            // An unsupported entity in a block is dropped without a log, unlike in GetEntity, and
            // does not advance the counter.
            if (AddCadEntity(ent, extraAttributes, tempBlockList[blockName].Entities, ""))
            {
                tempsectionCadBlocksNumber++;
            }
        }

        /// <summary>
        /// [构件属性] 属性与模型树入库
        /// Queues the entity's property rows and its tree row (under its layer) for the database.
        /// </summary>
        private void AddCadPropertyModelDB(Entity ent, int parameter, string handle, string revitId)
        {
            // No rows are queued when config writetype is 0.
            if (CommonVariables.cadIsWriteDB != true)
            {
                return;
            }
            string layerName = ent.Layer;
            // Each property row is keyed by the entity handle and also carries the layer name.
            // REVITID is added only when present.
            listByCadModel_property.Add(GenerateCadSqlDB.addCADmodel_propertyModel(handle, "Handle", handle, layerName));
            listByCadModel_property.Add(GenerateCadSqlDB.addCADmodel_propertyModel(handle, "Layer", layerName, layerName));
            listByCadModel_property.Add(GenerateCadSqlDB.addCADmodel_propertyModel(handle, "Type", ent.GetType().Name, layerName));
            // This is the raw colour index (for example 256 for ByLayer), not the resolved colour
            // that GetCadColor gives the geometry.
            listByCadModel_property.Add(GenerateCadSqlDB.addCADmodel_propertyModel(handle, "Color", ent.ColorIndex.ToString(), layerName));
            if (!string.IsNullOrEmpty(revitId))
            {
                listByCadModel_property.Add(GenerateCadSqlDB.addCADmodel_propertyModel(handle, "REVITID", revitId, layerName));
            }
            // The tree row places the entity under its layer's handle.
            listByCadModel_tree.Add(GenerateCadSqlDB.addCADmodel_treeModel(handle, ent.LayerId.Handle.ToString(), layerName));
        }

        /// <summary>
        /// 按类型转换图元
        /// The per-type dispatch to the converters. Returns false for a type it does not take.
        /// </summary>
        private bool AddCadEntity(Entity ent, ExtraAttributes extraAttributes, CadEntityList cadEntityList, string layout)
        {
            // The first matching branch wins. AttributeReference and a constant
            // AttributeDefinition both derive from DBText, so they reach the DBText branch. Arc
            // and Circle share CadEntityByArcs; Polyline and Polyline2d share
            // CadEntityByPolylines.
            if (ent is Line line)
            {
                cadEntityList.CadEntityByLine.Add(AddEntity.CadEntityByLine(line, extraAttributes));
            }
            else if (ent is Arc arc)
            {
                cadEntityList.CadEntityByArcs.Add(AddEntity.CadEntityByArc(arc, extraAttributes));
            }
            else if (ent is Circle circle)
            {
                cadEntityList.CadEntityByArcs.Add(AddEntity.CadEntityByCircle(circle, extraAttributes));
            }
            else if (ent is Ellipse ellipse)
            {
                cadEntityList.CadEntityByEllipses.Add(AddEntity.CadEntityByEllipse(ellipse, extraAttributes));
            }
            else if (ent is Polyline polyline)
            {
                cadEntityList.CadEntityByPolylines.Add(AddEntity.CadEntityByPolyline(polyline, extraAttributes));
            }
            else if (ent is Polyline2d polyline2d)
            {
                cadEntityList.CadEntityByPolylines.Add(AddEntity.CadEntityByPolyline2d(polyline2d, extraAttributes));
            }
            else if (ent is Polyline3d polyline3d)
            {
                cadEntityList.CadEntityByPolyline3ds.Add(AddEntity.CadEntityByPolyline3d(polyline3d, extraAttributes));
            }
            else if (ent is Spline spline)
            {
                cadEntityList.CadEntityBySpline.Add(AddEntity.CadEntityBySpline(spline, extraAttributes));
            }
            else if (ent is Solid solid)
            {
                cadEntityList.CadEntityBySolids.Add(AddEntity.CadEntityBySolid(solid, extraAttributes));
            }
            else if (ent is Solid3d || ent is Face)
            {
                // CadEntityByFace meshes a 3D solid into triangles.
                cadEntityList.CadEntityBySolids.Add(AddEntity.CadEntityByFace(ent, extraAttributes));
            }
            else if (ent is DBText dbText)
            {
                // Font data must be set before conversion, because CadEntityTextByDBText reads
                // FontStyleName and IsTTF from extraAttributes.
                SetFontAttributes(dbText, extraAttributes);
                var cadEntityByText = AddEntity.CadEntityTextByDBText(dbText, extraAttributes);
                cadEntityList.CadEntityByTexts.Add(cadEntityByText);
                // The characters are taken from the converted text, after GetSpecialChar has
                // processed TextString.
                Tools.UpdateFontUniqueChars(cadEntityByText.Text, extraAttributes.FontFileName, extraAttributes.BigFontFileName);
            }
            else if (ent is MText mText)
            {
                SetFontAttributes(mText, extraAttributes);
                // CadEntityTextbyMText2 returns a reference and stores the MText's lines as a
                // block in tempBlockList.
                cadEntityList.CadEntityByBlockReferences.Add(AddEntity.CadEntityTextbyMText2(mText, extraAttributes, ref tempBlockList));
                // The lookup expects that block under the MText's handle string; any other key
                // would throw here.
                foreach (var cadEntityByText in tempBlockList[mText.Handle.ToString()].Entities.CadEntityByTexts)
                {
                    Tools.UpdateFontUniqueChars(cadEntityByText.Text, extraAttributes.FontFileName, extraAttributes.BigFontFileName);
                }
            }
            else if (ent is Hatch)
            {
                // A hatch may add entities to the current list and blocks to tempBlockList as well
                // as its own hatch record.
                cadEntityList.CadEntityByHatches.Add(AddEntity.CadEntityByHatch(ent, extraAttributes, ref cadEntityList, ref tempBlockList));
            }
            else if (ent is BlockReference blockReference)
            {
                cadEntityList.CadEntityByBlockReferences.Add(CadEntityByBlockReference(blockReference, extraAttributes));
            }
            else if (ent is Dimension || ent is Leader || ent is MLeader || ent is Mline)
            {
                // These types go through explosion; see CadEntityByExplode.
                cadEntityList.CadEntityByBlockReferences.Add(CadEntityByExplode(ent, extraAttributes));
            }
            else if (ent is Viewport viewport)
            {
                // Viewport 1 is the layout's own sheet, not a view into model space; a viewport
                // that is off shows nothing.
                if (viewport.Number == 1 || !viewport.On)
                {
                    return false;
                }
                // Viewports are grouped per layout, and model-space viewports go under "Model".
                string layoutName = string.IsNullOrEmpty(layout) ? "Model" : layout;
                if (!cadEntityList.LayOutsByViewPort.ContainsKey(layoutName))
                {
                    cadEntityList.LayOutsByViewPort.Add(layoutName, new List<CadEntityByViewPort>());
                }
                cadEntityList.LayOutsByViewPort[layoutName].Add(CadEntityByViewPort(viewport));
            }
            else
            {
                // The caller decides what a false result means: GetEntity logs it, while
                // AddBlockEntity and CadEntityByExplode drop the entity.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the style key and font files of a text from TextStyleDic (Tools.GetFontName).
        /// </summary>
        private static void SetFontAttributes(Entity ent, ExtraAttributes extraAttributes)
        {
            // Locals are needed because properties of extraAttributes cannot be passed by ref.
            bool IsTTF = false;
            string FontFileName = string.Empty;
            string BigFontFileName = string.Empty;
            extraAttributes.FontStyleName = Tools.GetFontName(ent, ref IsTTF, ref FontFileName, ref BigFontFileName);
            extraAttributes.IsTTF = IsTTF;
            extraAttributes.FontFileName = FontFileName;
            extraAttributes.BigFontFileName = BigFontFileName;
        }

        /// <summary>
        /// 块参照转换为CAD实体
        /// The transform maps the block definition's entities into place. Visible attributes
        /// travel as texts, and an XCLIP boundary as SpatialFilterBound.
        /// </summary>
        private static CadEntityByBlockReference CadEntityByBlockReference(BlockReference ent, ExtraAttributes extraAttributes)
        {
            var REVITID = AddEntity.GetREVITID(ent);
            if (!CommonVariables.RevitIds.Contains(REVITID))
            {
                CommonVariables.RevitIds.Add(REVITID);
            }

            // Only visible attributes are kept: one whose Visible is false or whose Invisible flag
            // is set is skipped. Each kept attribute is converted like a single-line text, with
            // its own colour and font.
            var attributeReferences = new List<CadEntityByText>();
            foreach (ObjectId attId in ent.AttributeCollection)
            {
                AttributeReference attRef = attId.GetObject(OpenMode.ForRead) as AttributeReference;
                if (attRef == null || !attRef.Visible || attRef.Invisible)
                {
                    continue;
                }
                var attributes = new ExtraAttributes()
                {
                    IsInsertBlock = extraAttributes.IsInsertBlock,
                    ColorIndex = AddEntity.GetCadColor(attRef),
                    Sort = extraAttributes.Sort
                };
                SetFontAttributes(attRef, attributes);
                var cadEntityByText = AddEntity.CadEntityTextByDBText(attRef, attributes);
                // Tag carries the attribute's tag name alongside its text.
                cadEntityByText.Tag = attRef.Tag;
                attributeReferences.Add(cadEntityByText);
                Tools.UpdateFontUniqueChars(cadEntityByText.Text, attributes.FontFileName, attributes.BigFontFileName);
            }

            SpatialFilterBound spatialFilterBound = null;
            // A clip boundary is exported only when a spatial filter exists and is enabled.
            // Inverted is stored as 1 or 0.
            SpatialFilter spatialFilter = AddEntity.GetSpatialFilter(ent);
            if (spatialFilter != null && spatialFilter.Definition.Enabled)
            {
                spatialFilterBound = new SpatialFilterBound()
                {
                    Inverted = spatialFilter.Inverted ? 1 : 0
                };
                foreach (Point2d point in spatialFilter.Definition.GetPoints())
                {
                    // Boundary points are 2D and get z = 0.
                    spatialFilterBound.ClipBoundaryPoint.Add(new Point(point.X, point.Y, 0, CommonVariables.ReservedDigits));
                }
            }

            // BlockTransform is the reference's 4x4 matrix as 16 values.
            return new CadEntityByBlockReference()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                BlockHandle = ent.BlockTableRecord.Handle.ToString(),
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "INSERT",
                IsInsertBlock = extraAttributes.IsInsertBlock,
                Visible = ent.Visible,
                AutoDelete = ent.AutoDelete,
                Position = new Point(ent.Position.X, ent.Position.Y, ent.Position.Z, CommonVariables.ReservedDigits),
                Rotation = ent.Rotation,
                Scale = new Point(ent.ScaleFactors.X, ent.ScaleFactors.Y, ent.ScaleFactors.Z),
                REVITID = REVITID,
                Name = ent.Name,
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z),
                Color = extraAttributes.ColorIndex,
                AttributeReferences = attributeReferences,
                SpatialFilterBound = spatialFilterBound,
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = Tools.GetLineType(ent),
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort,
                BlockTransform = ent.BlockTransform.ToArray()
            };
        }

        /// <summary>
        /// 标注、引线、多线：炸开为块
        /// Types with no converter of their own become a block of their exploded pieces, keyed by
        /// the entity's handle, and a reference to it, as CadEntityTextbyMText2 does for MText.
        /// </summary>
        private CadEntityByBlockReference CadEntityByExplode(Entity ent, ExtraAttributes extraAttributes)
        {
            // The exploded pieces are converted into a fresh list that becomes the new block's
            // contents.
            var cadEntityList = new CadEntityList();
            DBObjectCollection subEntites = new DBObjectCollection();
            // Explode returns new objects that are not in the database.
            ent.Explode(subEntites);
            foreach (DBObject subObject in subEntites)
            {
                // The using block disposes each piece once it is converted.
                using (subObject)
                {
                    // Non-entity objects from the explosion are skipped.
                    if (!(subObject is Entity subEnt))
                    {
                        continue;
                    }
                    // The pieces are not in the database and have no handle of their own; they
                    // carry the exploded entity's handle. An MText piece is taken as its single
                    // line texts, since a block of its own would be keyed by that empty handle.
                    var pieces = new List<Entity>();
                    if (subEnt is MText subMText)
                    {
                        var dBTexts = new List<DBText>();
                        // Example: an MText piece of three lines becomes three DBTexts, each
                        // converted on its own.
                        AddEntity.GetMTextToDBText(subMText, ref dBTexts);
                        pieces.AddRange(dBTexts);
                    }
                    else
                    {
                        pieces.Add(subEnt);
                    }
                    foreach (var piece in pieces)
                    {
                        var attributes = new ExtraAttributes()
                        {
                            Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                            IsInsertBlock = extraAttributes.IsInsertBlock,
                            ColorIndex = AddEntity.GetCadColor(piece),
                            Sort = extraAttributes.Sort
                        };
                        // Pieces are converted with an empty layout. A piece of a type
                        // AddCadEntity does not take is dropped without a log. A piece that is
                        // itself of an exploded type is exploded again, and its block is also
                        // keyed by the empty handle.
                        AddCadEntity(piece, attributes, cadEntityList, "");
                        // Only the DBTexts made from an MText are disposed here; the piece itself
                        // is disposed by the using block.
                        if (piece != subEnt)
                        {
                            piece.Dispose();
                        }
                    }
                }
            }

            // If a block with this handle already exists, the first one is kept and this run's
            // list is discarded.
            if (!tempBlockList.ContainsKey(ent.Handle.ToString()))
            {
                tempBlockList.Add(ent.Handle.ToString(), new CadBlock() { Name = ent.Handle.ToString(), Entities = cadEntityList });
            }

            var REVITID = AddEntity.GetREVITID(ent);
            if (!CommonVariables.RevitIds.Contains(REVITID))
            {
                CommonVariables.RevitIds.Add(REVITID);
            }
            // The pieces come out in world coordinates, so the reference has the identity
            // transform.
            return new CadEntityByBlockReference()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                BlockHandle = ent.Handle.ToString(),
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "INSERT",
                IsInsertBlock = extraAttributes.IsInsertBlock,
                Visible = ent.Visible,
                Position = new Point(0, 0, 0),
                Rotation = 0,
                Scale = new Point(1, 1, 1),
                REVITID = REVITID,
                Name = ent.Handle.ToString(),//块名称默认为句柄
                Normal = new Point(0, 0, 1),
                Color = extraAttributes.ColorIndex,
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = Tools.GetLineType(ent),
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort,
                BlockTransform = Matrix3d.Identity.ToArray()
            };
        }

        /// <summary>
        /// 视口转换
        /// ViewWidth is the model-space width the viewport shows: its view height times its own
        /// width-to-height ratio.
        /// </summary>
        private static CadEntityByViewPort CadEntityByViewPort(Viewport ent)
        {
            // Example: Width 200, Height 100 and ViewHeight 50 give ViewWidth 100. Height 0 gives
            // 0 instead of a division by zero.
            return new CadEntityByViewPort()
            {
                Id = ent.Handle.ToString(),
                Layer = ent.Layer,
                CenterPoint = new Point(ent.CenterPoint.X, ent.CenterPoint.Y, ent.CenterPoint.Z, CommonVariables.ReservedDigits),
                Width = ent.Width,
                Height = ent.Height,
                ViewTarget = new Point(ent.ViewTarget.X, ent.ViewTarget.Y, ent.ViewTarget.Z, CommonVariables.ReservedDigits),
                ViewCenter = new Point(ent.ViewCenter.X, ent.ViewCenter.Y, 0, CommonVariables.ReservedDigits),
                ViewHeight = ent.ViewHeight,
                ViewWidth = ent.Height == 0 ? 0 : ent.ViewHeight * ent.Width / ent.Height,
                ViewDirection = new Point(ent.ViewDirection.X, ent.ViewDirection.Y, ent.ViewDirection.Z),
                TwistAngle = ent.TwistAngle,
                CustomScale = ent.CustomScale
            };
        }
    }
}
