/*
 * Builds, for the loaded drawing, a map from each AutoCAD text style to the font files it needs,
 * and turns those fonts into typeface JSON files in the FontInfo folder. GetFontInitialization
 * reads the style table into the shared Tools.CommonVariables.TextStyleDic, falling back to
 * simsun.ttf when a TrueType name can't be resolved or an SHX file is missing. GetFontExport (or
 * GeRootFont) then gives each style a list of export keys, each the dwgFileName followed by a font
 * file name. It also converts every distinct font: TrueType outlines go through GetContours,
 * GetPath and GetCommands, and SHX shapes are read by ShxTextReader. Where a font has an entry in
 * wordLits, the collected characters drive SHX glyph selection; TrueType export needs the entry
 * but writes every glyph the font maps. GetRootFontStyle reads the style lists that export fills,
 * so the calls must run in the order initialization, export, style query.
 */
using Autodesk.AutoCAD.DatabaseServices;
using CadModelLib.CadModel.Common;
using CadModelLib.CadModel.Font;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Typography.OpenFont;
using Point = CadModelLib.CadModel.Common.Point;

namespace accoreconsole
{
    /// <summary>
    /// An instance carries _DicFonts and _DicFontStyles from GetFontExport to GetRootFontStyle,
    /// while style and character data live in the shared Tools.CommonVariables and outlast the
    /// instance.
    /// </summary>
    public class GenerateFont
    {
        /// <summary>
        /// 获取字体映射
        /// </summary>
        /// <param name="database"></param>
        public void GetFontInitialization(Database database)
        {
            // Any exception while reading the table is logged and swallowed, so TextStyleDic may
            // hold only the styles read before the failure.
            try
            {
                // The transaction is only used to open objects for reading, so it is disposed
                // without Commit.
                using (var trans = database.TransactionManager.StartTransaction())
                {
                    using (TextStyleTable textStyleTable = (TextStyleTable)trans.GetObject(database.TextStyleTableId,
                        OpenMode.ForRead))
                    {
                        foreach (ObjectId item in textStyleTable)
                        {
                            var model = (TextStyleTableRecord)trans.GetObject(item, OpenMode.ForRead);
                            bool IsTTF = false;
                            string FontFileName = string.Empty;
                            string BigFontFileName = string.Empty;
                            // A non-empty TypeFace marks a TrueType style; otherwise the style's
                            // FileName is treated as a shape font.
                            if (!string.IsNullOrEmpty(model.Font.TypeFace))
                            {
                                IsTTF = true;
                                FontFileName = GetTTFFontFileName(model);
                            }
                            else
                            {
                                // The SHX helper can still set IsTTF to true when it has to fall
                                // back to simsun.ttf, so the flag reflects the font actually
                                // chosen.
                                FontFileName = GetSHXFontFileName(model, out IsTTF, out BigFontFileName);
                            }

                            // TextStyleDic is shared and keyed by style name, so the first entry
                            // for a name wins and entries from earlier calls are kept rather than
                            // refreshed.
                            if (!Tools.CommonVariables.TextStyleDic.ContainsKey(model.Name))
                            {
                                CadModelLib.CadModel.Font.TextStyleMap textStyleMap = new CadModelLib.CadModel.Font.TextStyleMap()
                                {
                                    StyleName = model.Name,
                                    FontFileName = FontFileName,
                                    IsTTF = IsTTF,
                                    BigFontFileName = BigFontFileName,
                                    XScale = model.XScale,
                                };

                                Tools.CommonVariables.TextStyleDic.Add(model.Name, textStyleMap);
                            }
                        }

                        // Adds a synthetic style named "simsun.ttf" so that the fallback font
                        // always has a style entry; GetRootFontStyle looks up
                        // _DicFontStyles["simsun.ttf"] for styles without their own list.
                        if (!Tools.CommonVariables.TextStyleDic.ContainsKey("simsun.ttf"))
                        {
                            CadModelLib.CadModel.Font.TextStyleMap textStyleMap = new CadModelLib.CadModel.Font.TextStyleMap()
                            {
                                StyleName = "simsun.ttf",
                                FontFileName = "simsun.ttf",
                                IsTTF = true,
                                XScale = 1,
                            };
                            Tools.CommonVariables.TextStyleDic.Add("simsun.ttf", textStyleMap);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Prefers the record's own FileName in lower case; when that is null or empty it resolves
        /// the face name through Tools.GetFontFileName. An unresolved name, or any face whose name
        /// contains "宋体", maps to "simsun.ttf".
        /// </summary>
        private string GetTTFFontFileName(TextStyleTableRecord model)
        {
            string FontFileName;
            // The null-conditional keeps a null FileName as null so the IsNullOrEmpty check routes
            // it to the face-name lookup.
            FontFileName = model.FileName?.ToLower();

            if (string.IsNullOrEmpty(FontFileName))
            {
                FontFileName = Tools.GetFontFileName(model.Font.TypeFace);
            }

            if (!string.IsNullOrEmpty(FontFileName))
            {
                if (!model.Font.TypeFace.Contains("宋体"))
                    return FontFileName;
            }

            return "simsun.ttf";
        }
        /// <summary>
        /// Lower-cases the file name and appends ".shx" when missing, e.g. "TXT" becomes "txt.shx"
        /// while "Gbcbig.SHX" becomes "gbcbig.shx". If the main font or a named big font is absent
        /// from the AutoCAD font location, the whole style falls back to simsun.ttf with isTTF set
        /// and no big font.
        /// </summary>
        private string GetSHXFontFileName(TextStyleTableRecord model, out bool isTTF, out string BigFontFileName)
        {
            isTTF = false;
            BigFontFileName = string.Empty;
            string FontFileName;
            FontFileName = model.FileName.ToLower().EndsWith(".shx") ? model.FileName.ToLower() : model.FileName.ToLower() + ".shx";
            // Existence is checked against the path Tools.GetAutoCadFontLoaction builds for the
            // bare file name, not against the style's original path.
            if (!File.Exists(Tools.GetAutoCadFontLoaction(FontFileName)))
            {
                isTTF = true;
                return "simsun.ttf";
            }
            else
            {
                // 超大字体处理  bigFont 
                if (!string.IsNullOrEmpty(model.BigFontFileName))
                {
                    // The big font goes through the same ".shx" normalisation as the main font
                    // before its own existence check.
                    BigFontFileName = model.BigFontFileName.ToLower().EndsWith(".shx") ? model.BigFontFileName.ToLower() : model.BigFontFileName.ToLower() + ".shx";
                    if (!File.Exists(Tools.GetAutoCadFontLoaction(BigFontFileName)))
                    {
                        // Clearing BigFontFileName here keeps the out value consistent with the
                        // simsun.ttf fallback, which needs no big font.
                        BigFontFileName = string.Empty;
                        isTTF = true;
                        return "simsun.ttf";
                    }
                }
            }
            return FontFileName;
        }
        /// <summary>
        /// Maps an export key (dwgFileName + font file name) to the typeface file names generated
        /// for it, without the ".json" suffix.
        /// </summary>
        Dictionary<string, List<string>> _DicFonts = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps a style name to the export keys it draws with; ShxAndTTFFontExport may later
        /// repoint entries to the simsun key when a TrueType conversion yields nothing.
        /// </summary>
        Dictionary<string, List<string>> _DicFontStyles = new Dictionary<string, List<string>>();
        /// <summary>
        /// Walks every style in TextStyleDic, works out its export keys, collects the distinct font
        /// files into allExportFonts, and finally converts them all in one ShxAndTTFFontExport call
        /// that fills _DicFonts. Styles already in _DicFontStyles keep their earlier list, and
        /// _DicFonts keeps growing across calls on the same instance.
        /// </summary>
        internal Dictionary<string, List<string>> GetFontExport()
        {
            // 收集所有需要导出的字体文件
            HashSet<string> allExportFonts = new HashSet<string>();

            // 预先获取所有字体文件信息，避免重复调用GetAutoCadFontFileInfo
            Dictionary<string, bool> fontFileExistsCache = new Dictionary<string, bool>();

            // An exception part way through the style loop is logged, and the export below still
            // runs with the fonts collected so far.
            try
            {
                foreach (var item in Tools.CommonVariables.TextStyleDic)
                {
                    List<string> filenames = new List<string>();

                    if (item.Value.IsTTF)
                    {
                        // 优化TTF字体文件名处理
                        string fontFileName = GetOptimizedFontFileName(item.Value.FontFileName, ".ttf", "simsun.ttf");
                        bool fontExists = GetFontFileExistsWithCache(fontFileExistsCache, fontFileName);

                        // A missing TrueType file is replaced by simsun.ttf in both the style's
                        // key list and the set of fonts to convert.
                        string fontPath = fontExists ? fontFileName : "simsun.ttf";
                        string exportFilename = Tools.CommonVariables.dwgFileName + fontPath;

                        // filenames is created fresh for each style, so this check only guards
                        // against duplicates within one style's list.
                        if (!filenames.Contains(exportFilename))
                        {
                            filenames.Add(exportFilename);
                        }
                        allExportFonts.Add(fontPath);
                    }
                    else
                    {
                        // 优化SHX字体文件名处理
                        var shxFontFileName = GetOptimizedShxFileName(item.Value.FontFileName);
                        // The cache shares one disk lookup per distinct name across all styles in
                        // this call.
                        var shxFontExists = GetFontFileExistsWithCache(fontFileExistsCache, shxFontFileName);

                        if (shxFontExists)
                        {
                            string path = Tools.CommonVariables.dwgFileName + shxFontFileName;
                            filenames.Add(path);
                            allExportFonts.Add(shxFontFileName);
                        }
                        else
                        {
                            // A missing main SHX font is replaced by the simsun key and simsun.ttf
                            // is queued for conversion.
                            filenames.Add(Tools.CommonVariables.dwgFileName + "simsun.ttf");
                            allExportFonts.Add("simsun.ttf");
                        }

                        // 处理大字体文件
                        if (!string.IsNullOrEmpty(item.Value.BigFontFileName))
                        {
                            var bigFontFileName = GetOptimizedShxFileName(item.Value.BigFontFileName);
                            var bigFontExists = GetFontFileExistsWithCache(fontFileExistsCache, bigFontFileName);

                            // The big font is kept only when both it and the main SHX font exist;
                            // e.g. "txt.shx" present but "gbcbig.shx" absent replaces the style's
                            // list with the single simsun key.
                            if (bigFontExists && shxFontExists)
                            {
                                string path = Tools.CommonVariables.dwgFileName + bigFontFileName;
                                filenames.Add(path);
                                allExportFonts.Add(bigFontFileName);
                            }
                            else
                            {
                                // Replacing the list drops the main SHX key from this style,
                                // although that font stays in allExportFonts if it was added
                                // above.
                                filenames = new List<string> { Tools.CommonVariables.dwgFileName + "simsun.ttf" };
                            }
                        }
                    }

                    // Only styles not already present are recorded, so a second call does not
                    // overwrite lists set by an earlier export.
                    if (!_DicFontStyles.ContainsKey(item.Key))
                    {
                        _DicFontStyles.Add(item.Key, filenames);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log message carries the method name as a prefix so the failure can be told
                // apart from GetFontInitialization's.
                LogHelper.Error("GetFontExport" + ex.ToString());
            }

            // 统一处理所有字体文件导出
            ShxAndTTFFontExport(allExportFonts.ToList());
            // Returns the instance field, so the result includes fonts converted by earlier calls.
            return _DicFonts;
        }

        // 优化的字体文件名处理
        private string GetOptimizedFontFileName(string fileName, string extension, string defaultFont)
        {
            // An empty name returns the supplied default unchanged; otherwise the name is
            // lower-cased and the extension appended only when missing, e.g. "TXT.SHX" stays
            // "txt.shx" and "romans" becomes "romans.shx".
            if (string.IsNullOrEmpty(fileName))
            {
                return defaultFont;
            }

            if (!fileName.ToLower().EndsWith(extension))
            {
                return fileName.ToLower() + extension;
            }

            return fileName.ToLower();
        }

        // 优化的SHX字体文件名处理
        private string GetOptimizedShxFileName(string fileName)
        {
            // An empty SHX name becomes "simsun.ttf"; because that name has no "shx" in it,
            // ShxAndTTFFontExport later converts it as TrueType.
            if (string.IsNullOrEmpty(fileName))
            {
                return "simsun.ttf";
            }

            // 处理路径情况
            if (Path.IsPathRooted(fileName.Replace("/", "\\")))
            {
                // For a rooted path only the last segment is kept, after forward slashes are
                // turned into backslashes; e.g. "C:/fonts/TXT" gives "txt.shx".
                var parts = fileName.Replace("/", "\\").Split('\\');
                var nameWithExt = parts[parts.Length - 1];
                return GetOptimizedFontFileName(nameWithExt, ".shx", "");
            }
            else
            {
                return GetOptimizedFontFileName(fileName, ".shx", "");
            }
        }

        // 带缓存的字体文件存在性检查
        private bool GetFontFileExistsWithCache(Dictionary<string, bool> cache, string fileName)
        {
            // The cache lives only for one GetFontExport call, so files added to the font folder
            // later are seen by the next call.
            if (cache.TryGetValue(fileName, out bool exists))
            {
                return exists;
            }

            // Existence is taken from the FileInfo that Tools.GetAutoCadFontFileInfo returns for
            // the bare name.
            var fileInfo = Tools.GetAutoCadFontFileInfo(fileName);
            bool result = fileInfo.Exists;
            cache[fileName] = result;
            return result;
        }
        /// <summary>
        /// First builds a merged character list for simsun.ttf, then a reverse map from export key
        /// to the styles using it, then converts each font. SHX results are always stored, even
        /// when empty, while a TrueType font that yields no files is not stored and every style
        /// that referenced it is repointed to the simsun key.
        /// </summary>
        private void ShxAndTTFFontExport(List<string> exportFontList)
        {
            // 增加系统字体的字符忽略缓存
            StringBuilder wordlist = new StringBuilder();
            // wordLits holds, per font file name, the characters collected for that font;
            // concatenating all values lets the fallback font cover every character used with any
            // font.
            foreach (var item in Tools.CommonVariables.wordLits)
            {
                wordlist.Append(item.Value);
            }
            string templist = Tools.RemoveDuplicateChars(wordlist.ToString());
            // The merged, de-duplicated string overwrites any previous simsun.ttf entry, which was
            // itself part of the merge, so nothing collected for simsun is lost.
            Tools.CommonVariables.wordLits["simsun.ttf"] = templist;
            // 优化字体样式查找，避免嵌套循环和重复的ContainsKey调用
            var fontToStylesMap = new Dictionary<string, List<string>>();
            foreach (var styleEntry in _DicFontStyles)
            {
                foreach (var filename in styleEntry.Value)
                {
                    if (!fontToStylesMap.ContainsKey(filename))
                    {
                        fontToStylesMap[filename] = new List<string>();
                    }
                    fontToStylesMap[filename].Add(styleEntry.Key);
                }
            }

            // 批量处理字体文件
            foreach (var fontFileName in exportFontList)
            {
                // The key matches the format used in _DicFontStyles, so lookups in fontToStylesMap
                // line up with the style lists.
                string fontKey = Tools.CommonVariables.dwgFileName + fontFileName;

                // The format is chosen by whether the name contains "shx" anywhere, not by its
                // extension.
                if (fontFileName.Contains("shx"))
                {
                    var strlist = GetShxContent(fontFileName) ?? new List<string>();
                    // A failed or empty SHX conversion still stores an empty list, so every SHX
                    // font gets an entry in _DicFonts.
                    _DicFonts[fontKey] = strlist.Count > 0 ? strlist : new List<string>();
                }
                else
                {
                    var strlist = GetTTFContent(fontFileName);
                    if (strlist != null && strlist.Count > 0)
                    {
                        _DicFonts[fontKey] = strlist;
                    }
                    else
                    {
                        // 使用预构建的映射表进行快速查找
                        if (fontToStylesMap.TryGetValue(fontKey, out var styles))
                        {
                            // One list instance is shared by all repointed styles; changing it
                            // through one style changes it for all of them.
                            var fallbackList = new List<string> { Tools.CommonVariables.dwgFileName + "simsun.ttf" };
                            foreach (var styleKey in styles)
                            {
                                _DicFontStyles[styleKey] = fallbackList;
                            }
                        }
                    }
                }
            }
        }

        //TTF字体转换SVG/JSON
        internal List<string> GetTTFContent(string fontName)
        {
            // Returns null when the font has no wordLits entry, the file is missing or parsing
            // throws; otherwise it writes the typeface JSON and returns its file names. Once the
            // wordLits entry exists, every code point the font maps is exported, not only the
            // collected characters.
            try 
            {    
                if (!Tools.CommonVariables.wordLits.ContainsKey(fontName))
                {
                    return null;
                }
                List<string> list = new List<string>();
                FileInfo fileInfo = Tools.GetAutoCadFontFileInfo(fontName);
                string fontPath = fileInfo.FullName;
                if (!fileInfo.Exists)
                {
                    return null;
                }
                // malgun.ttf is loaded once per call to supply Hangul glyphs the main font lacks;
                // it is null when that file is not found.
                Typography.OpenFont.Typeface hangulTypeface = GetTTFTypeface("malgun.ttf");
                using (FileStream fs = new FileStream(fontPath, FileMode.Open, FileAccess.Read))
                {
                    Typography.OpenFont.OpenFontReader openFontReader = new Typography.OpenFont.OpenFontReader();
                    //加载字体.ttf字体
                    Typography.OpenFont.Typeface typeface = openFontReader.Read(fs);
                    if (typeface != null && Tools.CommonVariables.wordLits.ContainsKey(fontName))
                    {
                        List<Point> listpoints = new List<Point>();
                        List<Point> bpoints = new List<Point>();
                        List<int> hightlist = new List<int>();
                        List<uint> uniCodeList = new List<uint>();  //Unicode编码
                        // CollectUnicode lists the code points the font maps; Distinct removes
                        // repeats before the glyph loop.
                        typeface.CollectUnicode(uniCodeList);
                        uniCodeList = uniCodeList.Distinct().ToList();
                        Dictionary<string, TTFGlyph> ttfGlyphs = new Dictionary<string, TTFGlyph>();
                        //判断 字体字形的单位大小
                        double scale = typeface.UnitsPerEm > 0 ? 100000d / (typeface.UnitsPerEm * 72) : 100000d / (2048 * 72);
                        foreach (var item in uniCodeList)
                        {
                            int unicode = (int)item;
                            string uniCodeValue = string.Concat(char.ConvertFromUtf32(unicode).Select(c => "\\u" + ((int)c).ToString("X4")));//Unicode编码, as a surrogate pair above the basic plane
                            var isHangul = (unicode >= 0xAC00 && unicode <= 0xD7AF) || // 韩文音节范围
                            (unicode >= 0x1100 && unicode <= 0x11FF) || // 韩文Jamo范围
                            (unicode >= 0x3130 && unicode <= 0x318F); // 韩文兼容Jamo范围
                            //查找字符 ,字体中是否存在
                            ushort glyphIndex = typeface.GetGlyphIndex(unicode);
                            ushort glyphwidth = typeface.GetAdvanceWidthFromGlyphIndex(glyphIndex);
                            Typography.OpenFont.Glyph glyph = typeface.GetGlyph(glyphIndex);
                            // Glyph index 0 is the TrueType missing-glyph slot, so for a Hangul
                            // code point without its own glyph the index, advance width and
                            // outline are all taken from malgun.ttf instead.
                            if (glyphIndex == 0 && isHangul)
                            {
                                glyphIndex = hangulTypeface.GetGlyphIndex(unicode);
                                glyphwidth = hangulTypeface.GetAdvanceWidthFromGlyphIndex(glyphIndex);
                                glyph = hangulTypeface.GetGlyph(glyphIndex);
                            }
                            // Code points that still map to index 0 produce no entry at all.
                            if (glyph != null && glyphIndex > 0)
                            {
                                // The scaled glyph bounds are collected so the font's overall
                                // bounding box can be built after the loop.
                                Box box = new Box(glyph.MinX * scale, glyph.MinY * scale, glyph.MaxX * scale, glyph.MaxY * scale);
                                bpoints.Add(box.Max);
                                bpoints.Add(box.Min);
                                hightlist.Add((int)Math.Round((double)glyph.Bounds.YMax - (double)glyph.Bounds.YMin));
                                var endpoints = glyph.EndPoints;
                                // The last contour end index plus one is the glyph's point count;
                                // glyphs without contours, such as a space, take the else branch
                                // and keep only their advance width.
                                int endpoint = endpoints.Count() > 0 ? endpoints[endpoints.Count() - 1] + 1 : 0;
                                var glyphPoints = glyph.GlyphPoints;
                                List<object> runepaths = new List<object>();
                                if (endpoints.Count() > 0 && endpoint > 0)
                                {
                                    TTFGlyph dTTFGlyph = new TTFGlyph()
                                    {
                                        glyphIndex = glyphIndex,
                                        AdvanceWidth = glyphwidth,
                                        scale = scale,
                                        ha = glyphwidth * scale,
                                        x_min = Math.Round(glyph.MinX * scale, MidpointRounding.AwayFromZero),
                                        x_max = Math.Round(glyph.MaxX * scale, MidpointRounding.AwayFromZero),
                                        o = ""
                                    };
                                    List<GlyphPointFList> glyphPointFLists = GetContours(glyphPoints, endpoints);
                                    // Among the contours, the one whose nearest point lies closest
                                    // to the origin decides IsClockwise; MinDistance 0 means no
                                    // contour has been measured yet.
                                    double MinDistance = 0;
                                    if (glyphPointFLists.Count > 0)
                                    {
                                        foreach (GlyphPointFList glyphPointF in glyphPointFLists)
                                        {
                                            double Distance = 0;
                                            var isClockwise = CalculateClockDirection(glyphPointF.glyphPointList, ref Distance);
                                            if (MinDistance > Distance || MinDistance == 0)
                                            {
                                                MinDistance = Distance;
                                                dTTFGlyph.IsClockwise = isClockwise;
                                            }
                                        }
                                    }

                                    // Each command becomes its lower-case letter followed by
                                    // scaled, rounded coordinates: end point first, then x1,y1 and
                                    // x2,y2 control points. E.g. a Q with x=100, y=0, x1=50, y1=50
                                    // at scale 0.5 gives "q 50 0 25 25 "; AwayFromZero turns 12.5
                                    // into 13.
                                    foreach (var command in GetPath(glyphPointFLists).commands)
                                    {
                                        if (command.type.ToLower() == "c")
                                        {
                                            // Cubic commands are written with the letter "b" in
                                            // the output string.
                                            command.type = "b";
                                        }
                                        dTTFGlyph.o = dTTFGlyph.o + command.type.ToLower() + " ";
                                        if (command.x != null && command.y != null)
                                        {
                                            dTTFGlyph.o = dTTFGlyph.o + Math.Round(command.x.Value * scale, MidpointRounding.AwayFromZero).ToString() + " " + Math.Round(command.y.Value * scale, MidpointRounding.AwayFromZero).ToString() + " ";
                                        }
                                        /*a_x_1,a_y_1*/
                                        if (command.x1 != null && command.y1 != null)
                                        {
                                            dTTFGlyph.o = dTTFGlyph.o + Math.Round(command.x1.Value * scale, MidpointRounding.AwayFromZero).ToString() + " " + Math.Round(command.y1.Value * scale, MidpointRounding.AwayFromZero).ToString() + " ";
                                        }
                                        /*a_x_2,a_y_2*/
                                        if (command.x2 != null && command.y2 != null)
                                        {
                                            dTTFGlyph.o = dTTFGlyph.o + Math.Round(command.x2.Value * scale, MidpointRounding.AwayFromZero).ToString() + " " + Math.Round(command.y2.Value * scale, MidpointRounding.AwayFromZero).ToString() + " ";
                                        }
                                    }
                                    // The first glyph stored under a key wins; later code points
                                    // producing the same key are dropped.
                                    if (!ttfGlyphs.ContainsKey(uniCodeValue))
                                    {
                                        ttfGlyphs.Add(uniCodeValue, dTTFGlyph);
                                    }
                                }
                                else if (!ttfGlyphs.ContainsKey(uniCodeValue))
                                {
                                    TTFGlyph dTTFGlyph = new TTFGlyph()
                                    {
                                        glyphIndex = glyphIndex,
                                        AdvanceWidth = glyphwidth,
                                        scale = scale,
                                        ha = Math.Round(glyphwidth * scale),
                                        o = ""
                                    };
                                    ttfGlyphs.Add(uniCodeValue, dTTFGlyph);
                                }
                            }
                        }
                        // Reduces all glyph corners to one box through ShxTextReader.GetBox, then
                        // again on that box's two corners below.
                        Box boxCode = new ShxTextReader().GetBox(bpoints);
                        listpoints.Add(boxCode.Max);
                        listpoints.Add(boxCode.Min);
                        int counter = 0;
                        // Unicode has fewer than 2,000,000 code points, so every glyph falls in
                        // group 0 and a single file is written per TrueType font.
                        int groupSize = 2000000; // 依赖 单纯考虑到字体文件大小问题，能两不误写到 ctrf文件头部
                        // counter is captured by the lambda and advanced as GroupBy enumerates
                        // once in the foreach; enumerating groups a second time would continue
                        // counting from where it stopped.
                        var groups = ttfGlyphs.GroupBy(x => counter++ / groupSize);
                        int idx = 0;
                        Box outbox = new ShxTextReader().GetBox(listpoints);
                        foreach (var group in groups)
                        {
                            // underlineThickness adds the scaled ascender to the font's raw
                            // thickness, while underlinePosition stays in raw font units;
                            // resolution is a fixed 1080.
                            var data = new
                            {
                                glyphs = group.ToDictionary(x => x.Key, x => x.Value),
                                familyName = typeface.Name.ToLower(),
                                ascender = Math.Round(typeface.Ascender * scale),
                                descender = Math.Round(typeface.Descender * scale),
                                underlinePosition = typeface.UnderlinePosition,
                                underlineThickness = typeface.UnderlineThickness + Math.Round(typeface.Ascender * scale),
                                boundingBox = new
                                {
                                    yMin = (int)outbox.Min.Y,
                                    xMin = (int)outbox.Min.X,
                                    yMax = (int)outbox.Max.Y,
                                    xMax = (int)outbox.Max.X
                                },
                                resolution = 1080,
                            };
                            string jsonStr = JsonConvert.SerializeObject(data);
                            var dbcConverStr = ToDBC(jsonStr.Replace("\\\\u", "\\u"));
                            // The returned name omits ".json", while the file written is e.g.
                            // "arial.ttf0.typeface.json" in the FontInfo folder.
                            list.Add(fontName + idx.ToString() + ".typeface");
                            FileHelp.FileWriteLine(dbcConverStr.Replace("\\\\u", "\\u"), Tools.CommonVariables.FontInfo.FullName + "\\" + fontName + idx.ToString() + ".typeface.json");
                            idx++;
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                // A null return makes ShxAndTTFFontExport repoint every style using this font to
                // the simsun key.
                LogHelper.Error(Tools.CommonVariables.dwgFileName + ":TTF字体解析失败,字体为:" + fontName + ",错误原因为:" + ex.ToString() + ex.TargetSite.Name);
                return null;
            }
        }
        /// <summary>
        /// Opens the file found by Tools.GetAutoCadFontFileInfo and parses it with OpenFontReader;
        /// a missing file or any exception returns null, and exceptions are logged.
        /// </summary>
        internal Typeface GetTTFTypeface(string fontName)
        {
            try
            {
                FileInfo fileInfo = Tools.GetAutoCadFontFileInfo(fontName);
                string fontPath = fileInfo.FullName;
                if (!fileInfo.Exists)
                {
                    return null;
                }
                using (FileStream fs = new FileStream(fontPath, FileMode.Open, FileAccess.Read))
                {
                    Typography.OpenFont.OpenFontReader openFontReader = new Typography.OpenFont.OpenFontReader();
                    //加载字体.ttf字体
                    return openFontReader.Read(fs);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(Tools.CommonVariables.dwgFileName + ":TTF字体解析失败,字体为:" + fontName + ",错误原因为:" + ex.ToString() + ex.TargetSite.Name);
                return null;
            }
        }
        /// <summary>
        /// Only the glyph index lookup and GetGlyph decide the result: for a character the font
        /// lacks the index is 0, so the result is whatever GetGlyph returns for index 0. A null
        /// typeface returns null.
        /// </summary>
        internal Typography.OpenFont.Glyph GetTTFGlyph(Typeface typeface, int unicode)
        {
            if (typeface != null)
            {
                List<Point> listpoints = new List<Point>();
                List<Point> bpoints = new List<Point>();
                List<int> hightlist = new List<int>();
                List<uint> uniCodeList = new List<uint>();  //Unicode编码
                typeface.CollectUnicode(uniCodeList);
                uniCodeList = uniCodeList.Distinct().ToList();
                Dictionary<string, TTFGlyph> ttfGlyphs = new Dictionary<string, TTFGlyph>();
                //判断 字体字形的单位大小
                double scale = typeface.UnitsPerEm > 0 ? 100000d / (typeface.UnitsPerEm * 72) : 100000d / (2048 * 72);

                string uniCodeValue = "\\u" + unicode.ToString("X4").Substring((unicode.ToString("X4").Length - 4), 4);//Unicode编码 
                                                                                                                      //查找字符 ,字体中是否存在
                ushort glyphIndex = typeface.GetGlyphIndex(unicode);
                ushort glyphwidth = typeface.GetAdvanceWidthFromGlyphIndex(glyphIndex);
                Typography.OpenFont.Glyph glyph = typeface.GetGlyph(glyphIndex);
                if (glyph != null)
                {
                    return glyph;
                }
            }
            return null;
        }
        #region 图块处理方法
        /// <summary>
        /// 计算顺时针还是逆时针
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public bool CalculateClockDirection(List<GlyphPointF> points,ref double distance)
        {
            // Sums -0.5·(y₂+y₁)·(x₂−x₁) over every edge, including the closing edge back to the
            // first point, giving the signed area, positive for counter-clockwise with y pointing
            // up. E.g. square (0,0),(1,0),(1,1),(0,1) gives 1, so it returns false; zero area
            // returns true.
            double total = 0.0;
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                if (i == points.Count - 1)
                {
                    total += -0.5 * (points[0].Y + p.Y) * (points[0].X - p.X);
                }
                else
                {
                    total += -0.5 * (points[i + 1].Y + p.Y) * (points[i + 1].X - p.X);
                }
                //计算每个点到原点的距离，记录到最小的一个点
                GlyphPointF zeroPoint = new GlyphPointF(0.0f, 0.0f, false);
                var pointDistance = Math.Sqrt(Math.Abs(p.X - zeroPoint.X) * Math.Abs(p.X - zeroPoint.X) + Math.Abs(p.Y - zeroPoint.Y) * Math.Abs(p.Y - zeroPoint.Y));
                if (pointDistance < distance || distance == 0)
                {
                    distance = pointDistance;
                }
                   
            }
            if(total > 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses the trapezoid sum (x₁−x₀)·(y₁+y₀) including the closing edge; a non-negative total
        /// means clockwise with y pointing up. E.g. square (0,0),(1,0),(1,1),(0,1) sums to −2,
        /// returning false. An empty list throws at the closing edge.
        /// </summary>
        public bool CalculateIsClockwise(List<GlyphPointF> points)
        {
            int i;
            int nCount = points.Count;

            double dArea = 0.0f;
            for (i = 1; i < nCount; i++)
            {
                var p0 = points[i - 1];
                var p1 = points[i];
                dArea += (p1.X - p0.X) * (p1.Y + p0.Y);
            }

            GlyphPointF lastPoint = points[nCount - 1];
            GlyphPointF firstPoint = points[0];
            dArea += (firstPoint.X - lastPoint.X) * (firstPoint.Y + lastPoint.Y);
            return dArea >= 0;
        }

        /// <summary>
        /// Splits the flat point array into contours, closing one at each index listed in
        /// endpoints, inclusive. E.g. 8 points with endpoints [3,7] give contours 0–3 and 4–7.
        /// Points after the last end index are not returned, and empty endpoints give no contours.
        /// </summary>
        public List<GlyphPointFList> GetContours(GlyphPointF[] points, ushort[] endpoints)
        {
            List<GlyphPointFList> glyphPoints = new List<GlyphPointFList>();
            List<GlyphPointF> glyphPointFs = new List<GlyphPointF>();
            for (int i = 0; i < points.Count(); i++)
            {
                GlyphPointF point = points[i];
                glyphPointFs.Add(point);
                if (endpoints.Length > 0)
                {
                    var endpointCount = endpoints.Where(p => p == i).Count();
                    if (endpointCount > 0)
                    {
                        glyphPoints.Add(new GlyphPointFList()
                        {
                            glyphPointList = glyphPointFs
                        });
                        glyphPointFs = new List<GlyphPointF>();
                    }
                }
            }
            return glyphPoints;
        }
        /// <summary>
        /// 转换成SVGPath
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public List<TTFCommandsModel> GetCommands(List<GlyphPointF> points)
        {
            // Converts one closed TrueType contour of on- and off-curve points into M, L, Q and Z
            // commands; the list must not be empty. The start is the last point if on-curve, else
            // the first if on-curve, else their midpoint, the implied on-curve point between two
            // off-curve points.
            List<TTFCommandsModel> pathCommands = new List<TTFCommandsModel>();
            GlyphPointF curPoint = points[points.Count - 1];
            GlyphPointF nextPoint = points[0];
            if (curPoint.onCurve)
            {
                pathCommands.Add(new TTFCommandsModel()
                {
                    type = "M",
                    x = curPoint.X,
                    y = curPoint.Y
                });
            }
            else if (nextPoint.onCurve)
            {
                pathCommands.Add(new TTFCommandsModel()
                {
                    type = "M",
                    x = nextPoint.X,
                    y = nextPoint.Y
                });
            }
            else
            {
                var center = new { x = (curPoint.X + nextPoint.X) * 0.5f, y = (curPoint.Y + nextPoint.Y) * 0.5f };
                pathCommands.Add(new TTFCommandsModel()
                {
                    type = "M",
                    x = center.x,
                    y = center.y,
                });
            }

            // Walks from points[0] round to the last point, with nextPoint wrapping to points[0].
            // E.g. A(on), B(off), C(off), D(on) gives M D, L A, Q to mid(B,C) with control B, Q to
            // D with control C, L D, Z.
            for (int i = 0; i < points.Count; i++)
            {
                curPoint = nextPoint;
                nextPoint = points[(i + 1) % points.Count];
                if (curPoint.onCurve)
                {
                    pathCommands.Add(new TTFCommandsModel()
                    {
                        type = "L",
                        x = curPoint.X,
                        y = curPoint.Y
                    });
                }
                else
                {
                    if (!nextPoint.onCurve)
                    {
                        // Two off-curve points in a row imply an on-curve point at their midpoint,
                        // which becomes the end of this quadratic segment.
                        var center = new { x = (curPoint.X + nextPoint.X) * 0.5f, y = (curPoint.Y + nextPoint.Y) * 0.5f };
                        pathCommands.Add(new TTFCommandsModel()
                        {
                            type = "Q",
                            x = center.x,
                            y = center.y,
                            x1 = curPoint.X,
                            y1 = curPoint.Y,
                        });
                    }
                    else
                    {
                        pathCommands.Add(new TTFCommandsModel()
                        {
                            type = "Q",
                            x = nextPoint.X,
                            y = nextPoint.Y,
                            x1 = curPoint.X,
                            y1 = curPoint.Y
                        });
                    }
                }
            }
            pathCommands.Add(new TTFCommandsModel()
            {
                type = "Z"
            });
            return pathCommands;
        }
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        public TTFPathModel GetPath(List<GlyphPointFList> points)
        {
            // Concatenates the commands of every non-empty contour into one path; the fill and
            // stroke values are set here but the caller reads only commands.
            TTFPathModel svgPath = new TTFPathModel();
            svgPath.fill = "black";
            svgPath.stroke = null;
            svgPath.strokeWidth = "1";
            svgPath.commands = new List<TTFCommandsModel>();
            foreach (GlyphPointFList glyphPointF in points)
            {
                if (glyphPointF.glyphPointList.Count > 0)
                {
                    svgPath.commands.AddRange(GetCommands(glyphPointF.glyphPointList));
                }
            }
            return svgPath;
        }
        public string ToSBC(string input)
        {
            // Maps ASCII to full-width forms: space (32) becomes U+3000 (12288) and every other
            // char below 127 is shifted up by 65248, e.g. 'A' (65) becomes 65313, the full-width
            // A.
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 32)
                {
                    c[i] = (char)12288;
                    continue;
                }
                if (c[i] < 127)
                    c[i] = (char)(c[i] + 65248);
            }
            return new string(c);
        }
        public string ToDBC(string input)
        {
            // Reverses ToSBC for the printable range: U+3000 becomes a space and 65281–65374 shift
            // down by 65248 to 33–126, e.g. 65313 back to 'A'. All other characters pass through.
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }
        #endregion
        #region SHX格式处理
        private List<string> GetShxContent(string fontName)
        {
            // Returns null when the font has no wordLits entry, the file is missing or parsing
            // throws. Otherwise it keeps only the codes whose character was collected, builds an
            // outline string per glyph, writes JSON files of up to 2000 glyphs each, and returns
            // their names.
            try
            {
                if (!Tools.CommonVariables.wordLits.ContainsKey(fontName))
                {
                    return null;
                }
                else
                {
                    List<string> list = new List<string>();
                    ShxTextReader shxTextReader = new ShxTextReader();
                    var res = new Dictionary<string, object>();
                    var ctrfis = new List<Point>();
                    FileInfo fileInfo = Tools.GetAutoCadFontFileInfo(fontName);
                    string fontPath = fileInfo.FullName;
                    if (!fileInfo.Exists)
                    {
                        return null;
                    }
                    // 读取字体文件
                    shxTextReader.Read(fontPath);
                    // 里面包含的是全部字体信息
                    List<int> codes = shxTextReader.GetList().ToList();
                    Dictionary<string, glyphs> Glyphs = new Dictionary<string, glyphs>();
                    string o = string.Empty;
                    double scall = 1;
                    List<Point> listpoints = new List<Point>();
                    // A local copy of the collected characters; CJK and Hangul characters are
                    // removed from it once met, so a later code giving the same character fails
                    // the Contains test and is skipped.
                    string shxword = Tools.CommonVariables.wordLits[fontName];
                    List<int> fh = new List<int>();
                    List<double> ha = new List<double>();
                    foreach (var code in codes)
                    {
                        string uniCodeValue = shxTextReader.GetCodeValue(code);
                        var character = Tools.UnicodeToString(uniCodeValue);

                        // The class covers the basic CJK ideograph block and the three Hangul
                        // ranges; non-matching characters stay in shxword and may match again,
                        // with duplicate keys then dropped when glyphs are stored.
                        var isCjk = Regex.IsMatch(Tools.UnicodeToString(character), @"[\u4E00-\u9FA5\uAC00-\uD7AF\u1100-\u11FF\u3130-\u318F]");
                        if (!shxword.Contains(character))
                        {
                            if (isCjk)
                            {
                                shxword = shxword.Replace(character, "");
                            }
                            continue;
                        }
                        if (isCjk)
                        {
                            shxword = shxword.Replace(character, "");
                        }
                        var result = shxTextReader.ReadCode(code);
                        listpoints.Add(result.Box.Max);
                        listpoints.Add(result.Box.Min);
                        glyphs glyphs = new glyphs();
                        glyphs.x_max = 0;
                        glyphs.x_min = 0;
                        // Advance width is the rounded box width plus 2 when that width exceeds 3,
                        // else 3; e.g. width 7.4 rounds to 7 and gives 9, width 2 gives 3.
                        glyphs.ha = Math.Round(result.Box.Max.X - result.Box.Min.X) > 3 ? (int)(Math.Round(result.Box.Max.X - result.Box.Min.X) * scall) + 2 : 3;
                        glyphs.fh = (int)(Math.Round(result.Box.Max.Y - result.Box.Min.Y) * scall);
                        int pcount = 0;
                        StringBuilder sbString = new StringBuilder();
                        int nullfh = 0;
                        // Arc pairs become "a cx cy r start end aclockwise rotation"; line pairs
                        // become "m x y" when WriteDown is false (pen up) and "l x y" when it is
                        // true.
                        foreach (var pair in result.Pairs)
                        {
                            var ellPoint = pair.Value.EllipseCurve;
                            if (ellPoint != null)
                            {
                                if (pcount == 0)
                                {
                                    double yMax = ellPoint.Center.Y;
                                    double yMin = ellPoint.Center.Y;
                                    pcount++;
                                }
                                sbString.AppendFormat("a {0} {1} {2} {3} {4} {5} {6} ", ellPoint.Center.X * scall, ellPoint.Center.Y * scall, ellPoint.Radius * scall, ellPoint.Startangle, ellPoint.Endangle, ellPoint.Aclockwise, ellPoint.Arotation);
                            }
                            else
                            {
                                var Line = pair.Value.Line;
                                // Only a Line that compares unequal to the (-1,-1,-1) point is
                                // written.
                                if (Line != new Point(-1, -1, -1))
                                {
                                    if (pcount == 0)
                                    {
                                        double yMax = Line.Y;
                                        double yMin = Line.Y;
                                        pcount++;
                                    }
                                    if (!pair.Value.WriteDown)
                                    {
                                        if ((int)(Line.X * scall) != 0)
                                        {
                                            double xMax = Line.X;
                                        }
                                        if ((int)(Line.Y * scall) != 0)
                                        {
                                            // nullfh keeps the largest non-zero truncated Y among
                                            // pen-up moves, used below as a height when the box
                                            // height is not positive.
                                            nullfh = (int)(Line.Y * scall) > nullfh ? (int)(Line.Y * scall) : nullfh;
                                        }
                                        sbString.AppendFormat("m {0} {1} ", Line.X * scall, Line.Y * scall);
                                    }
                                    else
                                    {
                                        sbString.AppendFormat("l {0} {1} ", Line.X * scall, Line.Y * scall);
                                    }
                                }
                            }
                        }
                        if (glyphs.ha >= 3)
                        {
                            ha.Add(glyphs.ha);
                        }
                        //特殊问题字体处理
                        if (glyphs.fh <= 0)
                        {
                            glyphs.fh = nullfh;
                        }
                        fh.Add(glyphs.fh);
                        glyphs.o = sbString.ToString();
                        if (!Glyphs.ContainsKey(uniCodeValue))
                        {
                            Glyphs.Add(uniCodeValue, glyphs);
                        }
                    }
                    //字符 " "处理
                    if (Glyphs.ContainsKey("\\u0020"))
                    {
                        // The space glyph's advance becomes 80% of the mean width, e.g. widths 10,
                        // 20, 30 give 16; the space itself is in ha, so the count is never zero
                        // here.
                        Glyphs["\\u0020"].ha = (ha.Sum() / ha.Count) * 0.8;
                    }
                    Box box = shxTextReader.GetBox(listpoints);
                    ctrfis.Add(box.Max);
                    ctrfis.Add(box.Min);
                    int counter = 0;
                    // Glyphs are split into files of 2000, e.g. 4500 glyphs give files 0, 1 and 2
                    // holding 2000, 2000 and 500.
                    int groupSize = 2000;
                    var groups = Glyphs.GroupBy(x => counter++ / groupSize);
                    int idx = 0;
                    foreach (var group in groups)
                    {
                        // ascender, underlinePosition, descender, lineHeight and
                        // underlineThickness are constants written for every SHX font rather than
                        // values read from it.
                        res = new Dictionary<string, object>
                        {
                            { "glyphs", group.ToDictionary(x => x.Key, x => x.Value) },
                            { "ascender", 1189 },// int
                            { "underlinePosition", -100 } //int
                        };
                        // Every group gets the bounding box of all selected glyphs, not of its own
                        // glyphs.
                        Box box1 = shxTextReader.GetBox(ctrfis);
                        res.Add("boundingBox", new boundingBox()
                        {
                            yMin = (int)box1.Min.Y,
                            xMin = (int)box1.Min.X,
                            yMax = (int)box1.Max.Y,
                            xMax = (int)box1.Max.X
                        });
                        // Integer average of the glyph heights, e.g. 9, 10 and 12 give 31/3 = 10;
                        // when no glyph matched, no group exists and this line never runs, so an
                        // empty list is returned.
                        res.Add("resolution", fh.Sum() / fh.Count);
                        res.Add("descender", -334);
                        res.Add("familyName", fontName);
                        res.Add("lineHeight", 1522);
                        res.Add("underlineThickness", 35);
                        res.Add("up", shxTextReader.Up);
                        res.Add("down", shxTextReader.Down);
                        string jsonstr = JsonConvert.SerializeObject(res);
                        list.Add(fontName + idx.ToString() + ".typeface");
                        FileHelp.FileWriteLine(jsonstr.Replace("\\\\u", "\\u"), Tools.CommonVariables.FontInfo.FullName + "\\" + fontName + idx.ToString() + ".typeface.json");
                        idx++;
                    }
                    return list;
                }
            }
            catch (Exception ex)
            {
                // A null return is stored by ShxAndTTFFontExport as an empty list for this font.
                LogHelper.Error("字体解析GetShxContent()" + ex.ToString());
                return null;
            }
        }
        #endregion
        /// <summary>
        /// 返回该图元字体文件
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<string>> GeRootFont()
        {
            // The result is GetFontExport's map from export key to typeface file names; every key
            // the loop checks is already in the dictionary, so it adds nothing.
            var dicFonts = GetFontExport();//fontID[<文本显示页数>]
            if (dicFonts.Count > 0)
            {
                foreach (var item in dicFonts)
                {
                    if (!dicFonts.ContainsKey(item.Key))
                    {
                        dicFonts.Add(item.Key, item.Value);
                    }
                }
            }
            return dicFonts;
        }
        public Dictionary<string, TextStyleModel> GetRootFontStyle()
        {
            // Builds one model per style, keyed as in TextStyleDic, with the width factor from
            // XScale and the export keys from _DicFontStyles, or the list under "simsun.ttf" when
            // the style has none. It must run after GetFontExport, which fills those lists.
            Dictionary<string, TextStyleModel> DicFontStyles = new Dictionary<string, TextStyleModel>();
            foreach (var item in Tools.CommonVariables.TextStyleDic)
            {
                DicFontStyles.Add(item.Key, new TextStyleModel()
                {
                    Name = item.Value.StyleName,
                    Filenames = _DicFontStyles.ContainsKey(item.Value.StyleName) ? _DicFontStyles[item.Value.StyleName] : _DicFontStyles["simsun.ttf"],
                    WidthFactor = item.Value.XScale,
                });
            }
            return DicFontStyles;
        }



    }
}
