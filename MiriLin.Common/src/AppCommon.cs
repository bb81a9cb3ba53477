/*
 * Prepares export output: writes a convertInfo JSON record describing the input file, packs a
 * folder tree into a zip archive, and copies or deletes folder trees. CreateZipFile walks the
 * source tree through the recursive Compress, naming each entry by its path below the source
 * folder's parent. Failures inside the try blocks of Compress and CopyFolder are logged through
 * Log4NetHelper rather than thrown, while WriteSoftwareJson and DeleteDirectory let IO exceptions
 * reach the caller.
 */
using System;
using System.Linq;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;

namespace MiriLin.Common
{
    public class AppCommon
    {
        /// <summary>
        /// The suffix is the text after the last dot, so "plan.v2.dwg" gives "dwg" and a name with
        /// no dot gives the whole name. OutputDirectory is joined by plain concatenation, so it
        /// must end in a separator: "C:\out\" yields "C:\out\convertInfo.json".
        /// </summary>
        public static void WriteSoftwareJson(string software, string inputFile, string version_str, string OutputDirectory, double filesize) {
            string suffix = inputFile.Split('.').ToList().Last();
            convertInfo convertInfo = new convertInfo();
            convertInfo.suffix = suffix;
            convertInfo.software = software;
            convertInfo.version = version_str;
            convertInfo.size = filesize;
            convertInfo.plugin = 1;
            // The plugin version comes from AppConfig.VersionInfo, so that key must exist or the
            // indexer throws.
            convertInfo.pluginVersion = AppConfig.VersionInfo["version"];
            string jsonfile = OutputDirectory + "convertInfo.json";
            if (!Directory.Exists(OutputDirectory))
            {
                Directory.CreateDirectory(OutputDirectory);
            }
            if (File.Exists(jsonfile))
            {
                File.Delete(jsonfile);
            }
            string content = JsonConvert.SerializeObject(convertInfo);
            StreamWriter sw = new StreamWriter(File.Create(jsonfile));
            sw.Write(content);
            sw.Dispose();
        }
        public static void CreateZipFile(string Source, string TartgetFile)
        {
            using (ZipOutputStream s = new ZipOutputStream(File.Create(TartgetFile)))
            {
                // Level 6 lies in the 0 to 9 range, trading speed against size; Finish writes the
                // archive's central directory, which readers need to open it.
                s.SetLevel(6);
                Compress(Source, s, Source);
                s.Finish();
                s.Close();
            }

        }
        private static void Compress(string source, ZipOutputStream s, string staticFile)
        {

            foreach (String file in Directory.GetFileSystemEntries(source))
            {
                if (Directory.Exists(file))
                {
                    Compress(file, s, staticFile);
                }
                else {
                    using (FileStream fs = File.OpenRead(file))
                    {
                        try {
                            byte[] buffer = new byte[4096];
                            // Entry names drop everything up to the root's last backslash, so they
                            // keep the root folder's own name: with root "C:\out\model", the file
                            // "C:\out\model\a\b.dwg" is stored as "model\a\b.dwg".
                            ZipEntry entry = new ZipEntry(file.Substring(staticFile.LastIndexOf("\\") + 1));
                            entry.DateTime = DateTime.Now;
                            s.PutNextEntry(entry);

                            int sourceBytes;
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                for (int i = 0; i < buffer.Length; i++)
                                {
                                    buffer[i]++;
                                }
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception exception)
                        {
                            // A failure on one file is logged and the loop moves on to the next
                            // entry, so the archive may lack that entry or hold only part of it.
                            Log4NetHelper.Error(string.Format("Message: {0}", exception));
                        }
                        catch (Exception exception)
                        {
                            Log4NetHelper.Error(string.Format("Message: {0}", exception));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the files first and then recurses into subfolders, creating each destination
        /// folder as needed. File.Copy runs without overwrite, so an existing target throws; the
        /// catch logs it and skips the rest of that folder level, while the calling level goes on
        /// with its next folder.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            try
            {
                if (!Directory.Exists(destFolder)) Directory.CreateDirectory(destFolder);
                string[] files = Directory.GetFiles(sourceFolder);
                foreach (string file in files)
                {
                    string name = Path.GetFileName(file);
                    string dest = Path.Combine(destFolder, name);
                    File.Copy(file, dest);
                }
                string[] folders = Directory.GetDirectories(sourceFolder);
                foreach (string folder in folders)
                {
                    string[] nameArr = folder.Split('\\');
                    string name = nameArr[nameArr.Length - 1];
                    string dest = Path.Combine(destFolder, name);
                    CopyFolder(folder, dest);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception exception)
            {
                Log4NetHelper.Error(string.Format("Message: {0}", exception));
            }
            catch (Exception exception)
            {
                Log4NetHelper.Error(string.Format("Message: {0}", exception));
            }
        }
        public static void DeleteDirectory(string targetDir)
        {
            if (!Directory.Exists(targetDir))
                return;
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                // Clearing the attributes lets read-only files be deleted.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }
            // Children are removed first, so the non-recursive delete finds the folder empty.
            Directory.Delete(targetDir, false);
        }
    }
    /// <summary>
    /// Newtonsoft serializes these public fields under their own names, so the JSON keys are
    /// exactly suffix, software, version, size, plugin and pluginVersion.
    /// </summary>
    public class convertInfo
    {
        public string suffix;
        public string software;
        public string version;
        public double size;
        public int plugin;
        public string pluginVersion;
    }
}
