/*
 * Wraps one static log4net logger behind static Error, Debug, Info, Warn and Fatal methods, and
 * separately writes a JSON error record into an output folder. InitLog4netConfigPathAndFileName
 * must run first: it loads the XML config, finds the rolling file appender and points it at a
 * dated subfolder. Every logging method checks the on/off flag and the level and swallows any
 * exception, so calls made before setup, or after setup failed, write nothing.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace MiriLin.Common
{
    public class Log4NetHelper
    {
        /// <summary>
        /// Null until setup succeeds and reset to null when setup throws; the logging methods
        /// dereference it without a null check and rely on their catch blocks.
        /// </summary>
        private static ILog log;
        private static bool Islog = true;
        /// <summary>
        /// Sets up the logger only once. Later calls only switch logging on or off. Returns false
        /// if setup threw; the next call then sets up again. The config must define a
        /// RollingFileAppender named "LogFileAppender". Otherwise fileAppender stays null and
        /// setup fails.
        /// </summary>
        public static bool InitLog4netConfigPathAndFileName(string log4netConfigPath, string fileName, string logFileName, string logFilePathBase, bool isLog = true)
        {
            try
            {
                Islog = isLog;
                if (Islog && log == null)
                {
                    log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                    // ConfigureAndWatch keeps watching the config file and reloads it when it
                    // changes.
                    XmlConfigurator.ConfigureAndWatch(new FileInfo(log4netConfigPath));
                    log4net.Appender.IAppender[] appenders = log.Logger.Repository.GetAppenders();

                    RollingFileAppender fileAppender = null;

                    foreach (log4net.Appender.IAppender a in appenders)
                    {
                        // If several appenders share this name the last one found wins; one with
                        // this name but another type leaves fileAppender null.
                        if (a.Name == "LogFileAppender")
                        {
                            fileAppender = a as RollingFileAppender;
                        }
                    }

                    // The final path is the base, then the current date as yyyy-MM-dd, then the
                    // optional fileName folder, then logFileName. With base "D:\logs", fileName
                    // "job1" and logFileName "run.log" it is "D:\logs\<yyyy-MM-dd>\job1\run.log";
                    // an empty fileName drops the job1 level, and an empty base keeps the config's
                    // File value as the root.
                    if (!string.IsNullOrEmpty(logFilePathBase))
                    {
                        fileAppender.File = logFilePathBase;
                    }

                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileAppender.File = Path.Combine(fileAppender.File, DateTime.Now.ToString("yyyy-MM-dd"), logFileName);
                    }
                    else
                    {
                        fileAppender.File = Path.Combine(fileAppender.File, DateTime.Now.ToString("yyyy-MM-dd"), fileName, logFileName);
                    }
                    fileAppender.Encoding = Encoding.UTF8;
                    // ActivateOptions applies the new File and Encoding; without it the appender
                    // keeps writing where the config pointed.
                    fileAppender.ActivateOptions();
                }
                return true;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception exception)
            {
                // The logger was already assigned before the failure, so this message may still
                // reach it; log is then cleared so the next call sets up again.
                Log4NetHelper.Error(string.Format("Message: {0}", exception));
                log = null;
            }
            catch (Exception exception)
            {
                Log4NetHelper.Error(string.Format("Message: {0}", exception));
                log = null;
            }
            return false;
        }

        /// <summary>
        /// Shape of the JSON record WriteErrorLog writes: the numeric code as a string, a fixed
        /// message for that code, and the caller's detail text.
        /// </summary>
        public class ErrorModel
        {
            public string code { get; set; }
            public string msg { get; set; }
            public string exmsg { get; set; }
        }
        /// <summary>
        /// Like every level method below, this writes only when Islog is true and the level is
        /// enabled; a null logger throws inside the try and is silently ignored.
        /// </summary>
        public static void Error(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsErrorEnabled)
                    log.Error(mess, exce);
            }
            catch (Exception)
            {
            }
        }
        public static void Error(string mess)
        {
            try
            {
                if (Islog && log.IsErrorEnabled)
                    log.Error(mess);
            }
            catch (Exception)
            {
            }
        }

        public static void Debug(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsDebugEnabled)
                    log.Debug(mess, exce);
            }
            catch (Exception)
            {
            }
        }
        public static void Debug(string mess)
        {
            try
            {
                if (Islog && log.IsDebugEnabled)
                    log.Debug(mess);
            }
            catch (Exception)
            {
            }
        }
        public static void Info(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsInfoEnabled)
                    log.Info(mess, exce);
            }
            catch (Exception)
            {
            }
        }
        public static void Info(string mess)
        {
            try
            {
                if (Islog && log.IsInfoEnabled)
                    log.Info(mess);
            }
            catch (Exception)
            {
            }
        }
        public static void Warn(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsWarnEnabled)
                    log.Warn(mess, exce);
            }
            catch (Exception)
            {
            }
        }
        public static void Warn(string mess)
        {
            try
            {
                if (Islog && log.IsWarnEnabled)
                    log.Warn(mess);
            }
            catch (Exception)
            {
            }
        }
        public static void Fatal(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsFatalEnabled)
                    log.Fatal(mess, exce);
            }
            catch (Exception)
            {
            }
        }
        public static void Fatal(string mess)
        {
            try
            {
                if (Islog && log.IsFatalEnabled)
                    log.Fatal(mess);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Each call appends one JSON object with no separator or newline, so a file written
        /// several times holds back-to-back objects rather than one JSON document. Codes 1 and 2
        /// get a fixed message; any other code leaves msg null, which Newtonsoft writes as null.
        /// </summary>
        public static void WriteErrorLog(string outPath, string strLog, int errorCode = 1)
        {
            try
            {
                // Trailing backslashes are trimmed before joining, so "C:\out\" and "C:\out" both
                // give "C:\out\errorLog.error".
                string filename = outPath.TrimEnd('\\') + "\\errorLog.error";
                FileStream fs;
                if (File.Exists(filename))
                {
                    fs = new FileStream(filename, FileMode.Append, FileAccess.Write);
                }
                else {
                    fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                }
                StreamWriter sw = new StreamWriter(fs);

                ErrorModel emod = new ErrorModel();
                emod.code = errorCode.ToString();
                if (errorCode == 1) {
                    emod.msg = "인증에 실패했습니다";
                }
                else if (errorCode == 2) {
                    emod.msg = "모델 파일 데이터 추출 중 예외가 발생했습니다";
                }
                emod.exmsg = strLog;
                sw.Write(JsonConvert.SerializeObject(emod));

                // Closing the writer flushes the buffered JSON to the file.
                sw.Close();
                fs.Close();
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

    }
}
