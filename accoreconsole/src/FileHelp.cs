/*
 * Static file helpers: overwrite a file with UTF-8 text or JSON, write export text in the default
 * encoding, append lines, write raw bytes, and append timestamped entries to a per-day log beside
 * the assembly. Each write opens and closes its own stream, so no handle or state is kept between
 * calls; LogWrite builds its folder from AssemblyDirectory.
 */
using CadModelLib.CadModel;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace accoreconsole
{
    public class FileHelp
    {
        /// <summary>
        /// 写一行
        /// </summary>
        /// <param name="wordsLine"></param>
        /// <param name="fileName"></param>
        public static void FileWriteLine(string wordsLine, string fileName)
        {
            // FileMode.Create overwrites any existing file, and the text is written as-is with no
            // trailing newline despite the method name.
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                // UTF8Encoding(false) suppresses the byte-order mark; closing the writer flushes
                // its buffer into the stream, so no text is lost when the stream closes.
                StreamWriter sw = new StreamWriter(fs, new UTF8Encoding(false), 65535);
                sw.Write(wordsLine);
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// 导出专用写文件
        /// </summary>
        /// <param name="content"></param>
        /// <param name="fileName"></param>
        public static void FileWriteLineByExport(string content, string fileName)
        {
            // 使用using确保资源正确释放
            using (FileStream fileStream = new FileStream(
                fileName,
                FileMode.Create,
                FileAccess.Write,
                FileShare.None))
            {
                // Encoding.Default depends on the runtime and machine, unlike the UTF-8 used by
                // the other writers here; FileShare.None keeps other handles out while writing.
                using (StreamWriter streamWriter = new StreamWriter(
                    fileStream,
                    Encoding.Default, // 明确指定编码（解决中文乱码）
                    65536)) // 增大缓冲区提高写入性能
                {
                    streamWriter.Write(content);
                }
            }
        }

        /// <summary>
        /// 增量追加写入单行到文件
        /// </summary>
        /// <param name="wordsLine"></param>
        /// <param name="fileName"></param>
        public static void AppendLineToFile(string wordsLine, string fileName)
        {
            // Append mode creates the file if missing and starts at its end; FileShare.Read lets
            // other readers open the file meanwhile.
            using (var fs = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.Read))
            {
                using (var writer = new StreamWriter(fs, Encoding.UTF8, 4096))
                {
                    // WriteLine adds the line terminator, so each call adds exactly one line.
                    writer.WriteLine(wordsLine);
                }
            }
        }


        /// <summary>
        /// 写入json
        /// </summary>
        /// <param name="f"></param>
        public static void FileWriteLine(FileContent f)
        {
            // The content is JSON-serialized first, then written through the overwriting string
            // overload to filePath.
            FileWriteLine(JsonConvert.SerializeObject(f.content), f.filePath);
        }

        /// <summary>
        /// 写一个二进制文件用BinaryWriter 
        /// </summary>
        /// <param name="obj">二进制对象</param>
        /// <param name="fileName">文件路径</param>
        public static void FileWriteLineByBinaryWriter(Byte[] obj, String fileName)
        {
            // Write(byte[]) emits the bytes alone with no length prefix, and Close also closes the
            // FileStream.
            BinaryWriter binWriter = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite));
            binWriter.Write(obj);
            binWriter.Close();
        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI, so escapes such as %20 become spaces after
                // UnescapeDataString, and GetDirectoryName then drops the file name to leave the
                // folder.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                string path = Uri.UnescapeDataString(uri.Path);//文件名
                return Path.GetDirectoryName(path);//路径位置
            }
        }

        public static void LogWrite(string strLog)
        {
            // One folder per month, named yyyyMM, under the assembly folder, with one file per day
            // of month; e.g. day 7 writes rizhi07.log.
            string subPath = AssemblyDirectory + "\\" + DateTime.Now.ToString("yyyyMM");
            string logFile = "rizhi" + DateTime.Now.ToString("dd") + ".log";
            logFile = subPath + "\\" + logFile;
            if (!Directory.Exists(subPath))
            {
                Directory.CreateDirectory(subPath);
            }
            FileStream wFileStream;
            // Appends when the file exists, creates it otherwise; each entry is the timestamp, a
            // separator and line break, then the message.
            if (File.Exists(logFile))
            {
                wFileStream = new FileStream(logFile, FileMode.Append, FileAccess.Write);
            }
            else
            {
                wFileStream = new FileStream(logFile, FileMode.Create, FileAccess.Write);
            }
            StreamWriter mStreamWriter = new StreamWriter(wFileStream);
            mStreamWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + "   ---   \r\n" + strLog);
            mStreamWriter.Close();
            wFileStream.Close();
        }
    }
}
