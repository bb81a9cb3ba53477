/*
 * Registers the plugin with AutoCAD as an extension application. On load it sets the plugin folder
 * and logging, then builds a ribbon tab with one button per configured menu entry. GLDEUpload
 * converts the active drawing into a folder under the configured TransCode path through
 * accoreconsole.ConvertCommand.Convert. It then writes a software description JSON into that
 * folder and zips the folder into the configured Cache path. Initialize has to run first, because
 * both commands read AppConfig.AppPath, which it sets.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using MiriLin.Common;
using MiriLin.Model;
using System;
using System.IO;
using System.Reflection;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace MiriLin.ProgramEntry
{
    /// <summary>
    /// 插件入口：加载时建功能区，按钮执行 GLDEUpload 与 GLDEAbout
    /// </summary>
    public class MiriLinCommand : IExtensionApplication
    {
        public void Initialize()
        {
            // CodeBase is a file URI, and Uri.LocalPath turns it into a plain path. Its directory
            // is the plugin folder. The log4net config and every relative RunSetUp path are
            // resolved against it.
            AppConfig.AppPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            Log4NetHelper.InitLog4netConfigPathAndFileName(Path.Combine(AppConfig.AppPath, "log4net.config"), "MiriLin", "MiriLin.log", Path.Combine(AppConfig.AppPath, AppConfig.RunSetUp["FileLogPath"]));
            // The tab and its panel are both named MiriLin, and every configured button goes onto
            // that one panel.
            RibbonPanelSource panelSource = ComponentManager.Ribbon.AddTab("MiriLin", "MiriLin", true).AddPanal("MiriLin");
            foreach (CADMenuModel menu in AppConfig.CADMenuConfig)
            {
                panelSource.Items.Add(new RibbonButton()
                {
                    Id = menu.Code,
                    Name = menu.Name,
                    Text = menu.Text,
                    ShowText = true,
                    ToolTip = menu.ToolTip,
                    CommandParameter = menu.Command + " ",
                    CommandHandler = new RibbonCommandHandler()
                });
            }
        }

        public void Terminate()
        {
        }

        /// <summary>
        /// 导出：转换当前图纸到 TransCode\&lt;图纸名&gt;，写 convertInfo.json，打包到 Cache\&lt;图纸名&gt;.zip
        /// </summary>
        [CommandMethod("GLDEUpload")]
        public void GLDEUpload()
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            string dwgName = Path.GetFileNameWithoutExtension(document.Name);
            // Example: for a drawing C:\work\Plan.dwg, dwgName is Plan and outPath is
            // <AppPath>\<TransCodePath>\Plan. Convert deletes and rebuilds this folder on each
            // run.
            string outPath = Path.Combine(AppConfig.AppPath, AppConfig.RunSetUp["TransCodePath"]) + "\\" + dwgName;
            try
            {
                // A failed conversion has already written its errorLog.error into outPath.
                if (!accoreconsole.ConvertCommand.Convert(document.Database, document.Name, outPath))
                {
                    return;
                }
                FileInfo dwgFile = new FileInfo(document.Name);
                // The size falls back to 0 when document.Name is not a file on disk, such as a
                // drawing that was never saved. outPath gets a trailing separator here because the
                // JSON file name is appended to it.
                AppCommon.WriteSoftwareJson("AutoCAD", document.Name, Application.Version.ToString(), outPath + "\\", dwgFile.Exists ? dwgFile.Length : 0);
                string cachePath = Path.Combine(AppConfig.AppPath, AppConfig.RunSetUp["CachePath"]);
                // CreateDirectory does nothing if the cache folder already exists, so repeated
                // uploads need no check.
                Directory.CreateDirectory(cachePath);
                string zipPath = Path.Combine(cachePath, dwgName + ".zip");
                // The zip is named after the drawing. Example: Plan gives
                // <AppPath>\<CachePath>\Plan.zip, which is echoed to the command line on success.
                AppCommon.CreateZipFile(outPath, zipPath);
                document.Editor.WriteMessage("\n" + zipPath);
            }
            catch (System.Exception ex)
            {
                Log4NetHelper.Error("GLDEUpload", ex);
                // Failures after the conversion write their error log into the same output folder
                // with code 2, the same code Convert writes for its own failures.
                Log4NetHelper.WriteErrorLog(outPath, ex.ToString(), 2);
            }
        }

        [CommandMethod("GLDEAbout")]
        public void GLDEAbout()
        {
            // Prints the version string under the "version" key of AppConfig.VersionInfo.
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + AppConfig.VersionInfo["version"]);
        }
    }
}
