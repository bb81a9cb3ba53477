/*
 * Converts an AutoCAD drawing database into a folder of files for web viewing. CadConvert is the
 * command-line entry and writes beside the drawing; MiriLinCommand.GLDEUpload calls the static
 * Convert with its own output path. Convert empties the output folder, reads config.json from the
 * plugin folder, resets the shared Tools.CommonVariables state and creates the drawing's .db file.
 * It then runs the font and block converters in a fixed order and assembles root.json from what
 * they collected. Any exception is logged and becomes a false result plus an error log, so callers
 * only need the return value.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CadModelLib.CadModel.Font;
using CadModelLib.CadModel.resultModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace accoreconsole
{
    /// <summary>
    /// 转换命令：把当前图纸转换为网页浏览所需的文件
    /// </summary>
    public class ConvertCommand
    {
        /// <summary>
        /// Converts the active drawing into a folder named after it, beside the drawing.
        /// </summary>
        [CommandMethod("CADCONVERT")]
        public void CadConvert()
        {
            Document document = Tools.GetDocument();
            string dwgPath = document.Name;
            // Example: C:\work\Plan.dwg converts into C:\work\Plan. The result is not checked,
            // because a failure already leaves errorLog.error in that folder.
            Convert(document.Database, dwgPath, Path.Combine(Path.GetDirectoryName(dwgPath), Path.GetFileNameWithoutExtension(dwgPath)));
        }

        /// <summary>
        /// Writes ids\, blocks\, fonts\, Paper_&lt;layout&gt;\, &lt;drawing&gt;.db, root.json and
        /// jsonData.json into outPath. A failure writes errorLog.error with code 2 and returns false.
        /// </summary>
        public static bool Convert(Database database, string dwgPath, string outPath)
        {
            // config.json, log4net.config and the log folder are all looked up beside the
            // converter assembly, not beside the drawing.
            string pluginPath = FileHelp.AssemblyDirectory;
            string dwgFileName = Path.GetFileNameWithoutExtension(dwgPath);
            try
            {
                // 清空上次的输出：实体文件名为 GUID，旧文件会混入本次结果
                if (Directory.Exists(outPath))
                {
                    Directory.Delete(outPath, true);
                }
                // The folder has to exist before the log, the database and the subfolders are
                // created inside it.
                Directory.CreateDirectory(outPath);
                // The ?? fallback covers only a null result from GetConfigModel, which then gives
                // default settings. An exception while reading falls to the catch below.
                Config config = ConfigTools.GetConfigModel(Path.Combine(pluginPath, "config.json")) ?? new Config();
                // Each drawing logs to its own file. Example: Plan.log in the plugin's log folder.
                LogHelper.InitLog4netConfigPathAndFileName(Path.Combine(pluginPath, "log4net.config"), "accoreconsole", dwgFileName + ".log", Path.Combine(pluginPath, "log"));

                Tools.CommonVariables.dwgFileName = dwgFileName;
                // The three output subfolders are kept in shared state so every converter writes
                // its entity, block and font files into this run's folder.
                Tools.CommonVariables.EntityInfo = Directory.CreateDirectory(Path.Combine(outPath, "ids"));
                Tools.CommonVariables.blockInfo = Directory.CreateDirectory(Path.Combine(outPath, "blocks"));
                Tools.CommonVariables.FontInfo = Directory.CreateDirectory(Path.Combine(outPath, "fonts"));
                Tools.CommonVariables.cadIsPaper = config.drawing == 1 ? 1 : 0;
                Tools.CommonVariables.cadisCesiumDB = config.EngineType == 1;
                Tools.CommonVariables.cadIsWriteDB = config.writetype != 0;
                Tools.CommonVariables.INSUNITSValue = Tools.GetINSUNITS((int)database.Insunits);
                // The collections are replaced rather than kept, because static fields would
                // otherwise still hold the previous drawing's ids, colours, fonts, viewports and
                // layouts.
                Tools.CommonVariables.RevitIds = new List<string>();
                Tools.CommonVariables.ColorIndexDic = new Dictionary<int, int>();
                Tools.CommonVariables.ColorIndex = 0;
                Tools.CommonVariables.TextStyleDic = new Dictionary<string, TextStyleMap>();
                Tools.CommonVariables.wordLits = new Dictionary<string, string>();
                Tools.CommonVariables.ViewPort = new Dictionary<string, ViewPort>();
                Tools.CommonVariables.PaperSpaceNames = new List<string>();
                Tools.CommonVariables.jsonData = new Dictionary<string, object>();
                Tools.CommonVariables.IsNull = false;

                // The database file exists before any converter runs, named after the drawing.
                // Example: Plan.db.
                GenerateCadSqlDB.NewTable(Path.Combine(outPath, dwgFileName + ".db"));

                // 顺序：字体映射、图层、块定义、模型空间、图纸空间、轴网，最后导出字体
                GenerateFont generateFont = new GenerateFont();
                // Runs first so the text-style mapping exists before any text asks GetFontName for
                // its font.
                generateFont.GetFontInitialization(database);
                GenerateBlockReference generateBlockReference = new GenerateBlockReference();
                // Layers are read before any entity is converted, because GetEntity adds each
                // handle to its layer's Handles list.
                generateBlockReference.GeylayerTable(database);
                generateBlockReference.GetBlockTableRecord(database);
                generateBlockReference.GetModelSpace(database);
                generateBlockReference.GetPaperSace(database);
                generateBlockReference.GetLayerAxialGrid(database);

                // Everything here reads state the converters above filled, so it must come after
                // them. ColorList inverts ColorIndexDic into index to RGB. Example: {16711680: 1}
                // becomes {1: 16711680}. InsertFileName lists the block JSON files the converters
                // wrote.
                root root = new root()
                {
                    Ver = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    ViewPort = Tools.CommonVariables.ViewPort,
                    Block = generateBlockReference.BlockNameHandle.Keys.ToList(),
                    BlockNum = generateBlockReference.BlockNameHandle.Count,
                    Font = generateFont.GeRootFont(),
                    FontStyle = generateFont.GetRootFontStyle(),
                    ColorList = Tools.CommonVariables.ColorIndexDic.ToDictionary(x => x.Value, x => x.Key),
                    InsertFileName = Tools.CommonVariables.blockInfo.GetFiles("*.json").Select(x => x.Name).ToList(),
                    LTSCALE = database.Ltscale,
                    LwDefault = Tools.CommonVariables.lwDefault,
                    FILLMODE = database.Fillmode ? 1 : 0,
                    RviteHandle = generateBlockReference.HandletoRviteByObj,
                    HandleRvite = generateBlockReference.RvitetoHandleByObj,
                    CurrentUserCoordinateSystem = Tools.GetCurrentUcsFromSideDatabase(database).ToArray(),
                    LayoutHandle = generateBlockReference.LayoutHandle,
                    BlockNameHandle = generateBlockReference.BlockNameHandle,
                    INSUNITS = Tools.CommonVariables.INSUNITSValue,
                    PaperSpaceNames = Tools.CommonVariables.PaperSpaceNames,
                    DimtextHeight = database.Dimtxt,
                };
                // Set after the initializer because it counts the list the initializer just built.
                root.InsertNum = root.InsertFileName.Count;
                // The layer list is filed under the drawing's name. root has to create LayerOut
                // itself, since it is only added to here.
                root.LayerOut.Add(dwgFileName, new LayerOut() { layer = generateBlockReference.Layers });
                // root.json and jsonData.json are written last; their presence means every step
                // before them succeeded.
                FileHelp.FileWriteLine(JsonConvert.SerializeObject(root), Path.Combine(outPath, "root.json"));
                FileHelp.FileWriteLine(JsonConvert.SerializeObject(Tools.CommonVariables.jsonData), Path.Combine(outPath, "jsonData.json"));
                return true;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error("Convert " + dwgPath, ex);
                // Code 2 marks a conversion failure in the output folder's errorLog.error.
                // GLDEUpload stops on the false result.
                LogHelper.WriteErrorLog(outPath, ex.ToString(), 2);
                return false;
            }
        }
    }
}
