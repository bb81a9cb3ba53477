using System.Collections.Generic;
using System.Text;
using System.IO;

namespace MiriLin.Common
{
    public class TextHelp
    {
        /// <summary>
        /// 从txt文件读取字符串
        /// </summary>
        /// <param name="txtpath"></param>
        /// <returns></returns>
        public static string OpenTxtToString(string txtpath, string strcode = null)
        {
            // Returns null, not an empty string, for an empty path or a missing file.
            if (string.IsNullOrEmpty(txtpath))
            {
                return null;
            }
            if (!File.Exists(txtpath))
            {
                return null;
            }
            // Without strcode the system ANSI code page is used. An unknown encoding name makes
            // GetEncoding throw.
            Encoding code = Encoding.Default;
            if(!string.IsNullOrEmpty(strcode))
            {
                code = Encoding.GetEncoding(strcode);
            }
            string txt = string.Empty;
            using (StreamReader sr = new StreamReader(txtpath, code))
            {
                txt = sr.ReadToEnd();
            }
            return txt;
        }

        /// <summary>
        /// 从txt文件读取行
        /// </summary>
        /// <param name="txtpath"></param>
        /// <returns></returns>
        public static List<string> OpenTxtToList(string txtpath)
        {
            List<string> list = new List<string>();
            // Returns an empty list for an empty path or a missing file.
            if (string.IsNullOrEmpty(txtpath))
            {
                return list;
            }
            if (!File.Exists(txtpath))
            {
                return list;
            }
            using (StreamReader sr = new StreamReader(txtpath, Encoding.Default))
            {
                int line = 0;
                // Peek returns -1 at end of file but 0 for a U+0000 character, so reading also
                // stops at a line starting with one.
                while (sr.Peek() > 0)
                {
                    line++;
                    string read = sr.ReadLine();
                    list.Add(read);
                }
            }
            return list;
        }
        /// <summary>
        /// 写行到txt
        /// </summary>
        /// <param name="txtpath"></param>
        /// <param name="list"></param>
        public static void WriterText(string txtpath, string[] list, bool isEnd = true)
        {
            // With isEnd false the file is truncated, so the new text replaces the old.
            using (FileStream fs = new FileStream(txtpath, isEnd ? FileMode.OpenOrCreate : FileMode.Create))
            {
                if (isEnd)
                {
                    fs.Position = fs.Length;
                }
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    foreach (string str in list)
                    {
                        sw.WriteLine(str);
                    }
                }
            }
        }

        /// <summary>
        /// 写字符串到txt
        /// </summary>
        /// <param name="txtpath"></param>
        public static void WriterText(string txtpath, string str, bool isEnd = true)
        {
            // Same rules as the list overload: appends by default, and with isEnd false the new
            // text replaces the old.
            using (FileStream fs = new FileStream(txtpath, isEnd ? FileMode.OpenOrCreate : FileMode.Create))
            {
                if (isEnd)
                {
                    fs.Position = fs.Length;
                }
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    sw.Write(str);
                }
            }
        }

        /// <summary>
        /// 写行到log
        /// </summary>
        /// <param name="list"></param>
        public static void WriteLog(List<string> list)
        {
            // The path is relative to the process's current directory. log.txt is truncated, so
            // it holds only these lines.
            using (FileStream fs = new FileStream(Path.Combine(System.IO.Directory.GetCurrentDirectory(), "log.txt"), FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    foreach (string str in list)
                    {
                        sw.WriteLine(str);
                    }
                }
            }
        }
    }
}
