/*
 * Holds the converter's per-drawing state as static fields of the nested Tools.CommonVariables
 * class, so converters share it without passing it around. ConvertCommand.Convert sets the output
 * directories and config flags and resets every collection before any converter runs. This keeps
 * data from the previous drawing in the same session out of the new output. Two conversions
 * running together would share and overwrite this state.
 */
using CadModelLib.CadModel.Font;
using CadModelLib.CadModel.resultModel;
using System.Collections.Generic;
using System.IO;

namespace accoreconsole
{
    public partial class Tools
    {
        /// <summary>
        /// The converter's shared state for one drawing. GetFontName reads its TextStyleDic and
        /// UpdateFontUniqueChars adds to its wordLits, so every caller sees the same font data.
        /// </summary>
        public class CommonVariables
        {
            /// <summary>
            /// Convert sets this to the drawing's file name without its extension.
            /// </summary>
            public static string dwgFileName = string.Empty;
            /// <summary>
            /// 实体、块、字体输出目录
            /// </summary>
            public static DirectoryInfo EntityInfo;
            public static DirectoryInfo blockInfo;
            public static DirectoryInfo FontInfo;

            /// <summary>
            /// Each converter adds an entity's REVIT id here once; duplicates are checked before
            /// adding.
            /// </summary>
            public static List<string> RevitIds = new List<string>();
            public static string gidPrefixInfo = string.Empty;
            /// <summary>
            /// K:RGB值，V:颜色索引
            /// </summary>
            public static Dictionary<int, int> ColorIndexDic = new Dictionary<int, int>();
            /// <summary>
            /// Convert resets this to 0 together with ColorIndexDic.
            /// </summary>
            public static int ColorIndex;
            public static Dictionary<string, string> HztxtSpecialSymbols = new Dictionary<string, string>();
            /// <summary>
            /// Passed as the fourth Point argument for positions, alignment points and clip points,
            /// but not for normals, directions or scales.
            /// </summary>
            public static int ReservedDigits = 4;
            /// <summary>
            /// K:文字样式名，V:字体文件
            /// </summary>
            public static Dictionary<string, TextStyleMap> TextStyleDic = new Dictionary<string, TextStyleMap>();
            /// <summary>
            /// K:字体文件名，V:该字体用到的字符
            /// </summary>
            public static Dictionary<string, string> wordLits = new Dictionary<string, string>();
            public static Dictionary<string, ViewPort> ViewPort = new Dictionary<string, ViewPort>();
            public static List<string> PaperSpaceNames = new List<string>();
            /// <summary>
            /// Serialized as a whole into jsonData.json at the end of Convert.
            /// </summary>
            public static Dictionary<string, object> jsonData = new Dictionary<string, object>();

            public static int EnableViewportFilter;
            /// <summary>
            /// Convert sets this from Tools.GetINSUNITS of the drawing's INSUNITS, and it is
            /// written to root.json as INSUNITS.
            /// </summary>
            public static double INSUNITSValue = 1.0;
            public static bool IsNull;
            public static int cadIsLinkDrawing;
            /// <summary>
            /// Convert sets this to false only when config writetype is 0. AddCadPropertyModelDB
            /// then queues no property or tree rows.
            /// </summary>
            public static bool cadIsWriteDB = true;
            /// <summary>
            /// True when config EngineType is 1.
            /// </summary>
            public static bool cadisCesiumDB;
            /// <summary>
            /// 1 when config drawing is 1, otherwise 0.
            /// </summary>
            public static int cadIsPaper;
            /// <summary>
            /// 默认线宽（毫米）
            /// </summary>
            public static double lwDefault = 0.25;
        }
    }
}
