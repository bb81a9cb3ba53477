/*
 * Static helpers for a drawing-processing console. They read system variables and the active UCS
 * from a side database. They locate font files in the assembly's Fonts folder, the AutoCAD install
 * folder from the registry, and the Windows font folders, and read a TrueType family name straight
 * from the file's name table. They also provide plane-geometry helpers, unit factors and string
 * utilities. Text helpers share state through the dictionaries under CommonVariables:
 * GetFontName(Entity) reads TextStyleDic, which must already hold a "simsun.ttf" entry, and
 * UpdateFontUniqueChars accumulates each font's distinct characters in wordLits.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadModelLib.CadModel.Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace accoreconsole
{
    public partial class Tools
    {
	    public static Document GetDocument()
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        }

        /// <summary>
        /// Forwards to GetSystemVariableFromSideDatabase, so the same case-insensitive name switch
        /// and Xrecord fallback apply.
        /// </summary>
        public static object GetAppSystemVariable(Database sideDb, string name)
        {
            return Tools.GetSystemVariableFromSideDatabase(sideDb, name);
        }

        /// <summary>
        /// Builds the transform from the drawing's "*Active*" UCS record, using that record's
        /// origin, X axis and Y axis. Returns Matrix3d.Identity when the record is absent.
        /// </summary>
        public static Matrix3d GetCurrentUcsFromSideDatabase(Database sideDb)
        {
            // The transaction only reads, but it is committed on both paths so it ends normally
            // before the result is returned.
            using (Transaction transaction = sideDb.TransactionManager.StartTransaction())
            {
                UcsTable ucsTable = (UcsTable)transaction.GetObject(sideDb.UcsTableId, OpenMode.ForRead);
                if (ucsTable.Has("*Active*"))
                {
                    UcsTableRecord ucsTableRecord = (UcsTableRecord)transaction.GetObject(ucsTable["*Active*"], OpenMode.ForRead);
                    Vector3d xAxis = ucsTableRecord.XAxis;
                    Vector3d yAxis = ucsTableRecord.YAxis;
                    Vector3d vector = xAxis.CrossProduct(yAxis);
                    // Maps the world frame onto the UCS frame; Z comes from X × Y, so the result
                    // stays right-handed. For example, a UCS with origin (10,0,0) and world axes
                    // gives a pure translation of 10 along X.
                    Matrix3d result = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, ucsTableRecord.Origin, xAxis, yAxis, vector);
					transaction.Commit();
					return result;
                }
				transaction.Commit();
            }
            // With no "*Active*" record the drawing is treated as being in world coordinates.
            return Matrix3d.Identity;
        }

        /// <summary>
        /// The listed names match regardless of case. ORTHOMODE comes back as int 1 or 0 and
        /// CELWEIGHT as an int; the other values come back boxed in their property type. Any other
        /// name falls through to the named objects dictionary, looked up with the name exactly as
        /// passed.
        /// </summary>
        public static object GetSystemVariableFromSideDatabase(Database sideDb, string varName)
        {
            string upperName = varName.ToUpper();
            if (upperName != null)
            {
                switch (upperName)
                {
                    case "MIRRTEXT":
                        return sideDb.Mirrtext;
                    case "ANGBASE":
                        return sideDb.Angbase;
                    case "ANGDIR":
                        return sideDb.Angdir;
                    case "INSUNITS":
                        return sideDb.Insunits;
                    case "LUNITS":
                        return sideDb.Lunits;
                    case "LUPREC":
                        return sideDb.Luprec;
                    case "AUNITS":
                        return sideDb.Aunits;
                    case "AUPREC":
                        return sideDb.Auprec;
                    case "ORTHOMODE":
                        return sideDb.Orthomode ? 1 : 0;
                    case "PDMODE":
                        return sideDb.Pdmode;
                    case "PDSIZE":
                        return sideDb.Pdsize;
                    case "CECOLOR":
                        return sideDb.Cecolor;
                    case "CELTYPE":
                        return sideDb.Celtype;
                    case "CELWEIGHT":
                        return (int)sideDb.Celweight;
                    case "LTSCALE":
                        return sideDb.Ltscale;
                    case "FILLMODE":
                        return sideDb.Fillmode;
                    case "DIMTXT":
                        return sideDb.Dimtxt;
                    case "DIMSCALE":
                        return sideDb.Dimscale;
                }
            }
			// Fallback for custom variables stored as Xrecords: only the first typed value of the
			// record's data is returned.
			using (Transaction transaction = sideDb.TransactionManager.StartTransaction())
			{
				DBDictionary dbdictionary = (DBDictionary)transaction.GetObject(sideDb.NamedObjectsDictionaryId, OpenMode.ForRead);
				if (dbdictionary.Contains(varName))
				{
					Xrecord xrecord = transaction.GetObject(dbdictionary.GetAt(varName), OpenMode.ForRead) as Xrecord;
					if (xrecord != null)
					{
						ResultBuffer data = xrecord.Data;
						// An Xrecord with no data or an empty buffer gives null, the same as a
						// name that isn't found.
						if (data != null && data.AsArray().Length != 0)
						{
							return data.AsArray()[0].Value;
						}
					}
				}
				transaction.Commit();
			}
            return null;
            
        }

        /// <summary>
        /// The style name comes from DBText or MText; other entity types keep it empty and take the
        /// fallback. An unknown style uses the "simsun.ttf" entry, whose indexer throws
        /// KeyNotFoundException if that key is absent. The return value is the key actually used,
        /// so the fallback returns "simsun.ttf".
        /// </summary>
        internal static string GetFontName(Entity ent, ref bool IsTTF, ref string FontFileName, ref string BigFontFileName)
        {
            string styleName = string.Empty;
            if (ent is DBText)
            {
                styleName = ((DBText)ent).TextStyleName;
            }
            if (ent is MText)
            {
                styleName = ((MText)ent).TextStyleName;
            }
            if (CommonVariables.TextStyleDic.ContainsKey(styleName))
            {
                IsTTF = CommonVariables.TextStyleDic[styleName].IsTTF;
                FontFileName = CommonVariables.TextStyleDic[styleName].FontFileName;
                BigFontFileName = CommonVariables.TextStyleDic[styleName].BigFontFileName;
            }
            else
            {
                styleName = "simsun.ttf";
                IsTTF = CommonVariables.TextStyleDic[styleName].IsTTF;
                FontFileName = CommonVariables.TextStyleDic[styleName].FontFileName;
                BigFontFileName = CommonVariables.TextStyleDic[styleName].BigFontFileName;
            }
            return styleName;
        }



        /// <summary>
        /// Reduces the argument to its file name and then tries three places in order: the Fonts
        /// folder beside this assembly, the Fonts folder under the AutoCAD location, and the
        /// current user's shell Fonts folder. It returns the first existing full path, or an empty
        /// string. The registry reads assume their keys exist.
        /// </summary>
        public static string GetAutoCadFontLoaction(string file)
        {
            string result = string.Empty;
            // CodeBase is a file URI, so it goes through Uri.LocalPath to become a plain directory
            // path.
            string assemblyDir = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            file = Path.GetFileName(file);
            FileInfo fileInfo = new FileInfo(assemblyDir + "\\Fonts\\" + file);
            if (fileInfo.Exists)
            {
                result = fileInfo.FullName;
            }
            if (string.IsNullOrEmpty(result))
            {
                fileInfo = new FileInfo(GetAutoCadLoaction() + "\\Fonts\\" + file);
                if (fileInfo.Exists)
                {
                    result = fileInfo.FullName;
                }
            }
            if (string.IsNullOrEmpty(result))
            {
                fileInfo = new FileInfo(System.IO.Path.Combine(Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders").GetValue("Fonts") as string, file));
                if (fileInfo.Exists)
                {
                    result = fileInfo.FullName;
                }
            }
            return result;
        }

        /// <summary>
        /// Same search as GetAutoCadFontLoaction, but the argument is used as given rather than cut
        /// to its file name. When nothing matches, it returns a FileInfo for simsun.ttf in the
        /// assembly's Fonts folder, which callers should still check with Exists.
        /// </summary>
        public static FileInfo GetAutoCadFontFileInfo(string file)
        {
            string result = string.Empty;
            string assemblyDir = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            FileInfo fileInfo = new FileInfo(assemblyDir + "\\Fonts\\" + file);
            if (fileInfo.Exists)
            {
                result = fileInfo.FullName;
            }
            if (string.IsNullOrEmpty(result))
            {
                fileInfo = new FileInfo(GetAutoCadLoaction() + "\\Fonts\\" + file);
                if (fileInfo.Exists)
                {
                    result = fileInfo.FullName;
                }
            }
            if (string.IsNullOrEmpty(result))
            {
                fileInfo = new FileInfo(System.IO.Path.Combine(Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders").GetValue("Fonts") as string, file));
                if (fileInfo.Exists)
                {
                    result = fileInfo.FullName;
                }
            }
            if (string.IsNullOrEmpty(result))
		    {
                result = assemblyDir + "\\Fonts\\simsun.ttf";
                fileInfo = new FileInfo(result);
		    }
            return fileInfo;
        }

        /// <summary>
        /// Reads AcadLocation under the HKLM key named by GetAutoCADKeyName. GetRegistryKey returns
        /// null for a missing key, and the GetValue calls here would then throw.
        /// </summary>
        private static string GetAutoCadLoaction()
        {
            RegistryKey registryKey = GetRegistryKey(GetAutoCADKeyName());
            registryKey.GetValue("ProductName").ToString();
            return registryKey.GetValue("AcadLocation").ToString();
        }

        /// <summary>
        /// Follows CurVer twice under HKCU Software\Autodesk\AutoCAD, first to the release subkey
        /// and then to the product subkey. It cuts the hive name and its backslash off the product
        /// key's full Name. The result is a path relative to the hive, which GetRegistryKey can
        /// reopen under HKEY_LOCAL_MACHINE.
        /// </summary>
        public static string GetAutoCADKeyName()
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey registryKey = currentUser.OpenSubKey("Software\\Autodesk\\AutoCAD");
            string release = registryKey.GetValue("CurVer").ToString();
            if (release == null)
            {
                return "";
            }
            RegistryKey releaseKey = registryKey.OpenSubKey(release);
            string product = releaseKey.GetValue("CurVer").ToString();
            RegistryKey productKey = releaseKey.OpenSubKey(product);
            return productKey.Name.Substring(currentUser.Name.Length + 1);
        }

        /// <summary>
        /// Picks the 64-bit registry view on a 64-bit OS, so a 32-bit process still sees 64-bit
        /// keys. An empty path returns the base HKLM key itself, and a missing subkey gives null.
        /// </summary>
        public static RegistryKey GetRegistryKey(string keyPath)
        {
            RegistryKey registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            RegistryKey result;
            if (!string.IsNullOrEmpty(keyPath))
            {
                result = registryKey.OpenSubKey(keyPath);
            }
            else
            {
                result = registryKey;
            }
            return result;
        }

        public static string UnicodeToString(uint code)
        {
            string escaped = string.Format("{0}{1}", "\\u", code.ToString("X4").Substring(code.ToString("X4").Length - 4, 4));
            string result = "";
            string rest = escaped;
            for (int i = 0; i <= escaped.Length / 6 - 1; i++)
            {
                string hex = rest.Substring(0, 6).Substring(2);
                rest = rest.Substring(6);
                byte[] bytes = new byte[2];
                // Encoding.Unicode is little-endian UTF-16, so the low byte goes in bytes[0] and
                // the high byte in bytes[1].
                bytes[1] = byte.Parse(int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                bytes[0] = byte.Parse(int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                result += Encoding.Unicode.GetString(bytes);
            }
            return result;
        }

        public static string UnicodeToString(string srcText)
        {
            string result = "";
            string rest = srcText;
            for (int i = 0; i <= srcText.Length / 6 - 1; i++)
            {
                string hex = rest.Substring(0, 6).Substring(2);
                rest = rest.Substring(6);
                byte[] bytes = new byte[2];
                bytes[1] = byte.Parse(int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                bytes[0] = byte.Parse(int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                result += Encoding.Unicode.GetString(bytes);
            }
            return result;
        }

        public static string StringToUnicode(string s)
        {
            char[] chars = s.ToCharArray();
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                byte[] bytes = Encoding.Unicode.GetBytes(chars[i].ToString());
                stringBuilder.Append(string.Format("\\u{0:X2}{1:X2}", bytes[1], bytes[0]));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Example: 180 degrees gives π radians; RadToAng below is the exact inverse.
        /// </summary>
        public static double AngToRad(double angle)
        {
            return angle * Math.PI / 180.0;
        }

        public static double RadToAng(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        /// <summary>
        /// Intersection of the two infinite lines through the given points, in the XY plane only; Z
        /// is ignored. Bit 1 of slopeMask marks the first line as not vertical, bit 2 the second.
        /// </summary>
        public static Point GetIntersection(Point3d lineFirstStar, Point3d lineFirstEnd, Point3d lineSecondStar, Point3d lineSecondEnd)
        {
            double firstSlope = 0.0;
            double secondSlope = 0.0;
            int slopeMask = 0;
            // The line counts as vertical only when the X values are exactly equal; there is no
            // tolerance.
            if (lineFirstStar.X != lineFirstEnd.X)
            {
                firstSlope = (lineFirstEnd.Y - lineFirstStar.Y) / (lineFirstEnd.X - lineFirstStar.X);
                slopeMask |= 1;
            }
            if (lineSecondStar.X != lineSecondEnd.X)
            {
                secondSlope = (lineSecondEnd.Y - lineSecondStar.Y) / (lineSecondEnd.X - lineSecondStar.X);
                slopeMask |= 2;
            }
            switch (slopeMask)
            {
                // Both lines vertical: (0,0) is returned, which looks the same as a real crossing
                // at the origin.
                case 0:
                    {
                        return new Point(0.0, 0.0);
                    }
                // Only the second line is vertical, so x is its X and y comes from the first line,
                // y = firstSlope·(x − x1) + y1. Example: first line (0,0)–(2,2) and the vertical x
                // = 1 give (1,1).
                case 1:
                    {
                        double x = lineSecondStar.X;
                        double y = (lineFirstStar.X - x) * -firstSlope + lineFirstStar.Y;
                        return new Point(x, y);
                    }
                // Mirror of the case above: the first line is vertical and y is taken from the
                // second line's equation.
                case 2:
                    {
                        double x = lineFirstStar.X;
                        double y = (lineSecondStar.X - x) * -secondSlope + lineSecondStar.Y;
                        return new Point(x, y);
                    }
                case 3:
                    {
                        // Equal slopes mean parallel or coincident lines, which have no single
                        // crossing, so (0,0) is returned.
                        if (firstSlope == secondSlope)
                        {
                            return new Point(0.0, 0.0);
                        }
                        // Solves firstSlope·(x − x1) + y1 = secondSlope·(x − x2) + y2 for x. Example:
                        // lines through (0,0),(1,1) and (0,2),(2,0) give firstSlope 1, secondSlope −1,
                        // x = 2 / 2 = 1, y = 1.
                        double x = (firstSlope * lineFirstStar.X - secondSlope * lineSecondStar.X - lineFirstStar.Y + lineSecondStar.Y) / (firstSlope - secondSlope);
                        double y = firstSlope * x - firstSlope * lineFirstStar.X + lineFirstStar.Y;
                        return new Point(x, y);
                    }
                default:
                    {
                        return new Point(0.0, 0.0);
                    }
            }
        }

        /// <summary>
        /// Shifts segment preVp→vp sideways by offset and writes the shifted end points with Z 0.
        /// angle is the direction of the vector from vp back to preVp, in [0, 2π). It is built per
        /// quadrant because Math.Atan alone covers only (−π/2, π/2). The shift runs along angle +
        /// π/2, which is to the right of travel from preVp to vp when offset is positive. Example:
        /// preVp (0,0), vp (10,0), offset 2 gives (0,−2) and (10,−2).
        /// </summary>
        public static void GetVerticalParallelLinePoint(Point3d preVp, Point3d vp, double offset, ref Point3d lineStar, ref Point3d lineEnd)
        {
            double angle = 0.0;
            // Vertical segment: from vp, preVp lies straight up (π/2) or straight down (3π/2).
            // Coincident points also take 3π/2.
            if (preVp.X == vp.X)
            {
                if (preVp.Y > vp.Y)
                {
                    angle = 1.5707963267948966;
                }
                else
                {
                    angle = 4.71238898038469;
                }
            }
            else
            {
                // Horizontal segment: preVp to the right of vp gives 0, to the left gives π.
                if (preVp.Y == vp.Y)
                {
                    if (preVp.X > vp.X)
                    {
                        angle = 0.0;
                    }
                    else
                    {
                        angle = Math.PI;
                    }
                }
                else
                {
                    double atan = Math.Atan((vp.Y - preVp.Y) / (vp.X - preVp.X));
                    // Math.Atan returns the slope angle in (−π/2, π/2). Adding π moves it into the
                    // second or third quadrant when preVp lies left of vp, and adding 2π moves a
                    // negative angle into the fourth quadrant. Example: preVp (0,1), vp (1,0)
                    // gives atan −π/4 + π = 3π/4, the direction of (−1,1).
                    if (preVp.X < vp.X && preVp.Y > vp.Y)
                    {
                        angle = atan + Math.PI;
                    }
                    else
                    {
                        if (preVp.X < vp.X && preVp.Y < vp.Y)
                        {
                            angle = atan + Math.PI;
                        }
                        else
                        {
                            if (preVp.X > vp.X && preVp.Y < vp.Y)
                            {
                                angle = atan + 6.283185307179586;
                            }
                            else
                            {
                                angle = atan;
                            }
                        }
                    }
                }
            }
            // Both ends move by the same vector, so the result is parallel to the input and has
            // the same length; the input Z values are dropped.
            lineStar = new Point3d(Math.Cos(angle + 1.5707963267948966) * offset + preVp.X, Math.Sin(angle + 1.5707963267948966) * offset + preVp.Y, 0.0);
            lineEnd = new Point3d(Math.Cos(angle + 1.5707963267948966) * offset + vp.X, Math.Sin(angle + 1.5707963267948966) * offset + vp.Y, 0.0);
        }

        /// <summary>
        /// Maps a font family name to a .ttf file name, not a full path. It searches the Windows
        /// Fonts folder first and then the Fonts folder beside this assembly. It returns an empty
        /// string when neither matches or when anything throws, such as a missing windir variable;
        /// the error is logged.
        /// </summary>
        public static string GetFontFileName(string fontname)
        {


            try
            {
                string windowsFontsDir = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("windir"), "Fonts");
                string found = SearchFontInDirectory(windowsFontsDir, fontname);
                

                string filepath = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                string fontpath = System.IO.Path.Combine(filepath, "Fonts");

                if (!string.IsNullOrEmpty(found))
                {
                    return found;
                }
                else
                {
                    return SearchFontInDirectory(fontpath, fontname);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Error while searching for font: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Scans only top-level *.ttf files, parsing each one with GetFontName(string). It returns
        /// the first match, compared without regard to case, in enumeration order. A missing
        /// directory gives an empty string.
        /// </summary>
        private static string SearchFontInDirectory(string directoryPath, string fontname)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);
            string result;
            if (!directoryInfo.Exists)
            {
                result = "";
            }
            else
            {
                foreach (FileInfo fileInfo in directoryInfo.GetFiles("*.ttf", SearchOption.TopDirectoryOnly))
                {
                    if (fileInfo.Exists && fontname.Equals(GetFontName(fileInfo.FullName), StringComparison.OrdinalIgnoreCase))
                    {
                        return fileInfo.Name;
                    }
                }
                result = "";
            }
            return result;
        }

       

        /// <summary>
        /// Loads the file through GDI+ PrivateFontCollection and returns its first family name.
        /// Files not ending in .ttf, and any load error, give an empty string.
        /// </summary>
        private static string GetFontNameold(string fontFileName)
        {
            try
            {
                using (PrivateFontCollection privateFontCollection = new PrivateFontCollection())
                {
                    if (fontFileName.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase))
                    {
                        privateFontCollection.AddFontFile(fontFileName);
                    }
                    if (privateFontCollection.Families.Length != 0)
                    {
                        return privateFontCollection.Families[0].Name;
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// Reads the sfnt header directly. The file stores big-endian values, while BinaryReader
        /// reads little-endian, so every number is byte-swapped. It finds the "name" table in the
        /// 16-byte table directory records, then walks the 12-byte name records. It returns the
        /// first Unicode or Windows record that holds a family name (ID 1) or full name (ID 4).
        /// Language is not checked, so a localized name can come back. Any read error gives an
        /// empty string.
        /// </summary>
        public static string GetFontName(string fontPath)
        {
            try
            {
                using (FileStream fileStream = File.OpenRead(fontPath))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fileStream))
                    {
                      
                        // 跳过版本号，定位到表数量
                        fileStream.Seek(4, SeekOrigin.Begin);
                        // 1. 读取表数量
                        ushort tableCount = SwapUInt16(binaryReader.ReadUInt16());
                        // 2. 跳过搜索范围、入口选择器和范围偏移，共 2+2+2=6
                        fileStream.Seek(6, SeekOrigin.Current);
                        // Zero means "not found": offset 0 falls inside the file header, so no
                        // real table can start there.
                        uint nameTableOffset = 0;
                        for (int i = 0; i < tableCount; i++)
                        {
                            string tableTag = new string(binaryReader.ReadChars(4));
                            uint tableChecksum = SwapUInt32(binaryReader.ReadUInt32());
                            uint tableOffset = SwapUInt32(binaryReader.ReadUInt32());
                            uint tableLength = SwapUInt32(binaryReader.ReadUInt32());
                            if (tableTag == "name")
                            {
                                nameTableOffset = tableOffset;
                                break;
                            }
                        }
                        if (nameTableOffset == 0)
                        {
                            return "";
                        }
                        // 定位到字体名称数据
                        fileStream.Seek(nameTableOffset, SeekOrigin.Begin);
                        //jump format
                        ushort nameTableFormat = SwapUInt16(binaryReader.ReadUInt16());
                        // 读取姓名记录的数量和偏移量
                        ushort nameCount = SwapUInt16(binaryReader.ReadUInt16());
                        ushort nameStorageOffset = SwapUInt16(binaryReader.ReadUInt16());
                        // Name strings are stored at an offset relative to the start of the name
                        // table, not the start of the file.
                        long nameStorageStartOffset = nameTableOffset + nameStorageOffset;
                        // 遍历姓名记录表，查找包含字体名称的记录
                        for (int i = 0; i < nameCount; i++)
                        {
                            // 读取姓名记录
                            ushort platformID = SwapUInt16(binaryReader.ReadUInt16());
                            ushort platformSpecificID = SwapUInt16(binaryReader.ReadUInt16());
                            ushort languageID = SwapUInt16(binaryReader.ReadUInt16());
                            ushort nameID = SwapUInt16(binaryReader.ReadUInt16());
                            ushort stringLength = SwapUInt16(binaryReader.ReadUInt16());
                            ushort stringOffset = SwapUInt16(binaryReader.ReadUInt16());
                            // 检查是否是 Unicode 编码的字体家族名称或完整名称
                            if ((nameID == 1 || nameID == 4) && (platformID == 0 || platformID == 3))
                            {
                                // 读取字体名称字符串
                                long oldOffset = fileStream.Position;
                                // The string starts at the storage base plus the record's own
                                // offset, and stringLength counts bytes, not characters.
                                fileStream.Seek(nameStorageStartOffset + stringOffset, SeekOrigin.Begin);
                                byte[] nameBytes = binaryReader.ReadBytes(stringLength);
                                fileStream.Seek(oldOffset, SeekOrigin.Begin);
                                // 解码字符串
                                string fontName = Encoding.BigEndianUnicode.GetString(nameBytes).Trim('\0');
                                return fontName;
                            }
                        }
                    }
                }
            }
            catch
            {
                return "";
            }

            return "";
        }

        /// <summary>
        /// Exchanges the two bytes: file bytes 00 0C read as 0x0C00 and swap to 0x000C, which is
        /// 12.
        /// </summary>
        private static ushort SwapUInt16(ushort val)
        {
            return (ushort)(((val & 0xFF) << 8) | ((val >> 8) & 0xFF));
        }

        /// <summary>
        /// Reverses all four bytes, for example 0x11223344 becomes 0x44332211.
        /// </summary>
        private static uint SwapUInt32(uint val)
        {
            return ((val & 0x000000FF) << 24) | ((val & 0x0000FF00) << 8) | ((val & 0x00FF0000) >> 8) | ((val & 0xFF000000) >> 24);
        }

        /// <summary>
        /// Looks for a value named exactly "&lt;fontName&gt; (TrueType)" in the machine's Windows
        /// NT Fonts key and returns its data. The comparison is case-sensitive, and an empty string
        /// means no value matched.
        /// </summary>
        public static string GetFontFileNameByFontName(string fontName)
        {
            using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Fonts", false);
            string[] valueNames = registryKey.GetValueNames();
            int i = 0;
            while (i < valueNames.Length)
            {
                string valueName = valueNames[i];
                string result;
                if (valueName == fontName + " (TrueType)")
                {
                    result = registryKey.GetValue(valueName).ToString();
                }
                else
                {
                    i++;
                    continue;
                }
                return result;
            }
            return "";
        }

        /// <summary>
        /// Splits target around regex matches while keeping order. When isIncludeMatch is true,
        /// each match is kept as its own item. Empty gaps, at the start or between adjacent
        /// matches, are not added. Example: "a1b22" with \d+ gives ["a","1","b","22"], or ["a","b"]
        /// without the matches.
        /// </summary>
        public static string[] SplitStr(string target, Regex regex, bool isIncludeMatch = true)
        {
            List<string> list = new List<string>();
            MatchCollection matchCollection = regex.Matches(target);
            int pieceStart = 0;
            foreach (Match match in matchCollection)
            {
                if (match.Index != pieceStart)
                {
                    list.Add(target.Substring(pieceStart, match.Index - pieceStart));
                }
                pieceStart = match.Index + match.Length;
                if (isIncludeMatch)
                {
                    list.Add(match.Value);
                }
            }
            if (target.Length > pieceStart)
            {
                list.Add(target.Substring(pieceStart));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns, in degrees within [−180, 180], the direction from last to first turned 90°
        /// clockwise. Each quadrant branch measures the angle from the ±X axis with Acos and shifts
        /// it into that range. Example: first (0,1), last (0,0) gives Acos(0) = 90 and a result of
        /// 0. Coincident points give 0/0 and therefore NaN.
        /// </summary>
        public static double CalculateCenterAngle(Point3d first, Point3d last)
        {
            double xAngle = 0.0;
            double result = 0.0;
            double dx = first.X - last.X;
            double distance = Math.Sqrt(dx * dx + (first.Y - last.Y) * (first.Y - last.Y));
            if (first.X >= last.X && first.Y >= last.Y)
            {
                xAngle = Math.Acos(dx / distance) * 180.0 / Math.PI;
                result = -90.0 + xAngle;
            }
            else
            {
                if (first.X >= last.X && first.Y <= last.Y)
                {
                    xAngle = Math.Acos(dx / distance) * 180.0 / Math.PI;
                    result = -(xAngle + 90.0);
                }
                else
                {
                    if (first.X <= last.X && first.Y < last.Y)
                    {
                        xAngle = Math.Acos(-dx / distance) * 180.0 / Math.PI;
                        result = xAngle + 90.0;
                    }
                    else
                    {
                        if (first.X <= last.X && first.Y >= last.Y)
                        {
                            xAngle = Math.Acos(-dx / distance) * 180.0 / Math.PI;
                            result = 90.0 - xAngle;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The sign of the Z cross product of (lnSt − Aip) and (lnEt − Aip) tells whether lnSt→lnEt
        /// turns counterclockwise around Aip. A positive value gives 0 and zero or negative gives
        /// 1. The two are swapped only when CalculateCenterAngle(lnEt, Aip) is not below 180: that
        /// is, lnEt directly below Aip (exactly 180) or on Aip (NaN).
        /// </summary>
        public static int GetArcDirection(Point3d lnSt, Point3d lnEt, Point3d Aip)
        {
            double startX = lnSt.X;
            double startY = lnSt.Y;
            double endX = lnEt.X;
            double endY = lnEt.Y;
            double aipX = Aip.X;
            double aipY = Aip.Y;
            int result;
            if ((startX - aipX) * (endY - aipY) - (startY - aipY) * (endX - aipX) > 0.0)
            {
                if (Tools.CalculateCenterAngle(lnEt, Aip) < 180.0)
                {
                    result = 0;
                }
                else
                {
                    result = 1;
                }
            }
            else
            {
                if (Tools.CalculateCenterAngle(lnEt, Aip) < 180.0)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Truncates toward zero to steps of 1/precision; the default keeps four decimals.
        /// Examples: 1.23456 gives 1.2345, and −1.23456 gives −1.2345.
        /// </summary>
        public static double KeepDecimals(double value, int precision = 10000)
        {
            return Math.Truncate(value * precision) / precision;
        }

        public static double GetLineWeightValue(Entity ent, bool isBlock, double BlockLineWeight)
        {
            return 1.0;
        }

        public static int GetLineType(Entity ent)
        {
            return 1;
        }

        /// <summary>
        /// Uses the standard INSUNITS codes. For inches, feet, centimetres, metres and kilometres
        /// the factor is millimetres per drawing unit, for example code 1 gives 25.4. Unitless (0),
        /// millimetres (4) and unknown codes give 1.
        /// </summary>
        public static double GetINSUNITS(int INSUNITS)
        {
            double result = 0.0;
            switch (INSUNITS)
            {
                case 0:
                case 4:
                    result = 1.0;
                    break;
                case 1:
                    result = 25.4;
                    break;
                case 2:
                    result = 304.8;
                    break;
                case 3:
                    result = 6.2137E-07;
                    break;
                case 5:
                    result = 10.0;
                    break;
                case 6:
                    result = 1000.0;
                    break;
                case 7:
                    result = 1000000.0;
                    break;
                default:
                    result = 1.0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Length of the box diagonal; the differences are squared, so their sign doesn't matter.
        /// Example: min (0,0,0) and max (3,4,0) give 5.
        /// </summary>
        public static double GetMaxDistance(Box boundingBox)
        {
            double dx = boundingBox.Min.X - boundingBox.Max.X;
            double dy = boundingBox.Min.Y - boundingBox.Max.Y;
            double dz = boundingBox.Min.Z - boundingBox.Max.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// Keeps one string of distinct characters per font key. New text is appended and
        /// deduplicated against what is already stored, in first-seen order. Example: stored "ab"
        /// plus "bca" gives "abc".
        /// </summary>
        private static void AddOrUpdateUniqueChars(Dictionary<string, string> dict, string fontFileName,string textString)
        {
            if (!dict.ContainsKey(fontFileName))
            {
                dict.Add(fontFileName, RemoveDuplicateChars(textString));
            }
            else
            {
                dict[fontFileName] = RemoveDuplicateChars(dict[fontFileName] + textString);
            }
        }

        /// <summary>
        /// The text is recorded under the main font and, when a big font is named, under it too, so
        /// both entries hold every character the text uses.
        /// </summary>
        public static void UpdateFontUniqueChars(string textString, string FontFileName, string BigFontFileName=null)
        {
            AddOrUpdateUniqueChars(Tools.CommonVariables.wordLits, FontFileName, textString);
 
            // Check if BigFontFileName is not null before adding
            if (!string.IsNullOrEmpty(BigFontFileName))
            {
                AddOrUpdateUniqueChars(Tools.CommonVariables.wordLits, BigFontFileName, textString);
            }
        }



        /// <summary>
        /// Works on UTF-16 chars and keeps the first occurrence of each in original order. Null,
        /// empty and one-character strings come back unchanged. Example: "abca" gives "abc".
        /// </summary>
        public static string RemoveDuplicateChars(string input)
        {
            if (string.IsNullOrEmpty(input) || input.Length <= 1)
            {
                return input;
            }
            HashSet<char> seenChars = new HashSet<char>();
            StringBuilder resultSb = new StringBuilder(input.Length);

            foreach (char c in input)
            {
                if (seenChars.Add(c))
                {
                    resultSb.Append(c);
                }
            }
            return resultSb.ToString();
        }




        // 移除字符串中的所有重复字符
        public static string RemoveAllDuplicates(string input)
        {
            // Gives the same output as RemoveDuplicateChars; only the bookkeeping differs for
            // strings shorter than 32 chars.
            if (string.IsNullOrEmpty(input) || input.Length <= 1)
            {
                return input;
            }

            // 如果输入字符串长度小于32，使用标记数组优化
            if (input.Length < 32)
            {
                StringBuilder result = new StringBuilder();
                // Codes below 256 are tracked in the flag array by char value. Higher codes are
                // checked by searching the result built so far.
                bool[] seen = new bool[256]; // 标记 ASCII 字符是否出现

                foreach (char c in input)
                {
                    // 检查字符是否是 ASCII 范围
                    if (c < 256)
                    {
                        if (!seen[c])
                        {
                            seen[c] = true;
                            result.Append(c);
                        }
                    }
                    else if (!result.ToString().Contains(c.ToString())) // 使用字符串包含来处理非 ASCII 字符
                    {
                        result.Append(c);
                    }
                }

                return result.ToString();
            }

            // 如果字符串长度较大时，使用 HashSet 进行去重
            return RemoveDuplicateChars(input);
        }


        // 移除重复字符并按类型去重
        public static string RemoveDuplicatesByType(string input)
        {
            // Digits, CJK ideographs (U+4E00–U+9FFF, tested before IsLetter), other letters and
            // the rest each get their own set. Every char lands in exactly one set, so the output
            // matches RemoveDuplicateChars. Example: "a1a1中" gives "a1中".
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            HashSet<char> seenDigits = new HashSet<char>();
            HashSet<char> seenLetters = new HashSet<char>();
            HashSet<char> seenChinese = new HashSet<char>();
            HashSet<char> seenOther = new HashSet<char>();

            StringBuilder resultSb = new StringBuilder();

            foreach (char c in input)
            {
                if (char.IsDigit(c))
                {
                    if (seenDigits.Add(c))
                    {
                        resultSb.Append(c);
                    }
                }
                else if (c >= '\u4E00' && c <= '\u9FFF') // 判断是否是汉字
                {
                    if (seenChinese.Add(c))
                    {
                        resultSb.Append(c);
                    }
                }
                else if (char.IsLetter(c))
                {
                    if (seenLetters.Add(c))
                    {
                        resultSb.Append(c);
                    }
                }
                else
                {
                    if (seenOther.Add(c))
                    {
                        resultSb.Append(c);
                    }
                }
            }

            return resultSb.ToString();
        }


    }
}
