/*
 * Wraps one static log4net logger: InitLog4netConfigPathAndFileName must run first to load the XML
 * configuration, redirect the appender named LogFileAppender to a dated folder and switch it to
 * UTF-8. The ten level methods then share the static log and Islog fields, writing only when
 * logging is on and the level is enabled, and never letting an exception escape. WriteErrorLog
 * works without log4net and appends a JSON status record to errorLog.error in a given folder.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace accoreconsole
{
    public class LogHelper
    {
        /// <summary>
        /// Defaults to true, so a level method called before setup reaches the null log; the
        /// resulting exception is swallowed and nothing is logged.
        /// </summary>
        private static bool Islog = true;

        /// <summary>
        /// Non-null means setup already succeeded; later setup calls then leave the logger and its
        /// paths unchanged and only update Islog.
        /// </summary>
        private static ILog log;

        /// <summary>        
        /// 初始化日志文件，文件放在log/年月日/fileName/logFileName.log文件夹下，如logFilePathBase为空则默认在程序所在文件夹下的log文件夹下        
        /// </summary>            
        /// <param name="log4netConfigPath">log4net配置文件路径，如为空则默认程序当前路径下</param> 
        /// <param name="fileName">初始化文件大分类名称，如为空则默认放在log根目录下</param> 
        /// <param name="logFileName">初始化子日志文件名称，如为空则默认读配置文件里的子日志文件名称</param>     
        /// <param name="logFilePathBase">存放日志的根目录下，如为空则默认指定程序当前路径下</param>     
        /// <returns>如初始化日志文件时出现异常则返回false，初始化日志文件成功则返回true</returns>        
        public static bool InitLog4netConfigPathAndFileName(string log4netConfigPath, string fileName, string logFileName, string logFilePathBase, bool isLog = true)
        {
            try
            {
                // Updated on every call, even when the logger already exists, so a later call with
                // isLog false turns all level methods off.
                Islog = isLog;
                if (Islog)
                {
                    if (log == null)
                    {
                        // log is assigned before configuring; if anything below throws, the catch
                        // clears it so that the next call sets up again.
                        log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

                        // Loads the XML configuration from the given path and keeps watching that
                        // file for changes.
                        XmlConfigurator.ConfigureAndWatch(new FileInfo(log4netConfigPath));  //建议使用次方法加载log配置文件，功能类似于过时的log.Configure()方法
                        var appenders = ((log4net.Core.ILoggerWrapper)log).Logger.Repository.GetAppenders();
                        RollingFileAppender rollingFileAppender = null;
                        // The appender is matched by the name LogFileAppender; if none matches,
                        // rollingFileAppender stays null, the next property access throws, and the
                        // catch returns false.
                        foreach (var appender in appenders)
                        {
                            if (appender.Name == "LogFileAppender")
                                rollingFileAppender = appender as RollingFileAppender;
                        }
                        // Without a base path, the File value from the configuration stays the
                        // root for the dated folders.
                        if (!string.IsNullOrEmpty(logFilePathBase))
                        {
                            rollingFileAppender.File = logFilePathBase;
                        }
                        // Builds root\yyyy-MM-dd\[fileName\]logFileName from the current date;
                        // e.g. root D:\logs, fileName cad and logFileName run.log give
                        // D:\logs\<date>\cad\run.log.
                        if (string.IsNullOrEmpty(fileName))
                        {
                            rollingFileAppender.File = Path.Combine(rollingFileAppender.File, DateTime.Now.ToString("yyyy-MM-dd"), logFileName);
                        }
                        else
                        {
                            rollingFileAppender.File = Path.Combine(rollingFileAppender.File, DateTime.Now.ToString("yyyy-MM-dd"), fileName, logFileName);    //根据log4net配置文件里的logFileName动态调整日志文件所在路径，当前日志将写在程序所在文件夹下logs文件夹下以时间yyyyMMdd分类的子文件夹。
                        }
                        rollingFileAppender.Encoding = Encoding.UTF8;
                        // ActivateOptions makes the appender reopen with the new File and
                        // Encoding; the assignments alone do not take effect.
                        rollingFileAppender.ActivateOptions();

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                log = null;
                return false;
            }
        }


        /// <summary>
        /// Every level method checks Islog before touching log, so with logging off a null logger
        /// is never reached, then asks log4net whether the level is enabled; any exception,
        /// including one from an unset logger, is discarded so logging cannot fail the caller.
        /// </summary>
        public static void Error(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsErrorEnabled)
                    log.Error(mess, exce);
            }
            catch (Exception ex)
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
            catch (Exception ex)
            { }
        }

        public static void Debug(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsDebugEnabled)
                    log.Debug(mess, exce);
            }
            catch (Exception ex)
            { }
        }

        public static void Debug(string mess)
        {
            try
            {
                if (Islog && log.IsDebugEnabled)
                    log.Debug(mess);
            }
            catch (Exception ex)
            { }
        }

        public static void Info(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsInfoEnabled)
                    log.Info(mess, exce);
            }
            catch (Exception ex)
            { }
        }

        public static void Info(string mess)
        {
            try
            {
                if (Islog && log.IsInfoEnabled)
                    log.Info(mess);
            }
            catch (Exception ex)
            { }
        }

        public static void Warn(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsWarnEnabled)
                    log.Warn(mess, exce);
            }
            catch (Exception ex)
            { }
        }

        public static void Warn(string mess)
        {
            try
            {
                if (Islog && log.IsWarnEnabled)
                    log.Warn(mess);
            }
            catch (Exception ex)
            { }
        }

        public static void Fatal(string mess, Exception exce)
        {
            try
            {
                if (Islog && log.IsFatalEnabled)
                    log.Fatal(mess, exce);
            }
            catch (Exception ex)
            { }
        }

        public static void Fatal(string mess)
        {
            try
            {
                if (Islog && log.IsFatalEnabled)
                    log.Fatal(mess);
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Shape of one status record; Json.NET serializes the properties under these same names,
        /// code, msg and exmsg.
        /// </summary>
        public class ErrorModel
        {
            public string code { get; set; }
            public string msg { get; set; }
            public string exmsg { get; set; }
        }

        /// <summary>
        /// 在指定目录中生成处理状态文件
        /// </summary>
        /// <param name="outPath"></param>
        /// <param name="strLog"></param>
        public static void WriteErrorLog(string outPath, string strLog, int errorCode = 1)
        {

            try
            {
                // Trailing backslashes are trimmed so outPath with or without one yields
                // outPath\errorLog.error.
                string strPath = outPath.TrimEnd('\\') + "\\errorLog.error";
                FileStream wFileStream;
                // An existing file is appended to; each call writes one JSON object with no
                // separator, so repeated calls leave objects back to back in the file.
                if (File.Exists(strPath))
                {
                    wFileStream = new FileStream(strPath, FileMode.Append, FileAccess.Write);
                }
                else
                {
                    wFileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                }
                StreamWriter mStreamWriter = new StreamWriter(wFileStream);
                ErrorModel errorModel = new ErrorModel();
                errorModel.code = errorCode.ToString();
                // Codes 1 and 2 get fixed messages; any other code leaves msg null, which Json.NET
                // writes as null by default.
                if (errorCode == 1)
                {
                    errorModel.msg = "授权认证未通过";
                }
                else if (errorCode == 2)
                {
                    errorModel.msg = "模型文件提取数据程序异常";
                }
                errorModel.exmsg = strLog;
                mStreamWriter.Write(JsonConvert.SerializeObject(errorModel));
                mStreamWriter.Close();
                wFileStream.Close();
            }
            catch (Exception ex)
            { }
            finally
            { }

        }
    }
}
