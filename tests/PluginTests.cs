/*
 * Checks the desktop plug-in end to end. A class fixture installs fonts and loads the plug-in
 * once, and each test then drives it through the ribbon it built, opening a drawing with Host.Open
 * before clicking a button and checking the result on disk or on the console. One test also checks
 * that TextHelp writes replace a file rather than overwrite its start.
 */
using Autodesk.Windows;
using Example;
using ICSharpCode.SharpZipLib.Zip;
using MiriLin.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>The desktop plug-in loaded once, as NETLOAD loads it.</summary>
    public class LoadedPlugin
    {
        /// <summary>
        /// xUnit builds this fixture once for PluginTests, so install and load run a single time
        /// and all its tests share the loaded state.
        /// </summary>
        public LoadedPlugin()
        {
            Host.Install(ConvertedSample.PluginDir, "simsun.ttf", "malgun.ttf", "DejaVuSans.ttf");
            Host.Load();
        }
    }

    public class PluginTests : IClassFixture<LoadedPlugin>
    {
        public PluginTests(LoadedPlugin plugin)
        {
        }

        [Fact]
        public void LoadingAddsATabWithExportAndAbout()
        {
            // Single fails the test if loading added more than one tab or panel.
            RibbonButton[] buttons = ComponentManager.Ribbon.Tabs.Single().Panels.Single().Source.Items.Cast<RibbonButton>().ToArray();

            Assert.Equal(new[] { "UploadApp", "AboutApp" }, buttons.Select(b => b.Id));
            // The match is exact, so each trailing space is required.
            Assert.Equal(new[] { "GLDEUpload ", "GLDEAbout " }, buttons.Select(b => b.CommandParameter));
            Assert.All(buttons, b => Assert.IsType<RibbonCommandHandler>(b.CommandHandler));
        }

        [Fact]
        public void ExportLeavesAZipOfTheConvertedDrawing()
        {
            // The zip lands in the shared Cache folder and is named after the drawing, so plan.dwg
            // yields plan.zip.
            string dwgPath = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N"), "plan.dwg");
            Host.Open(Example.Program.Build(), dwgPath);
            Host.Click("UploadApp");

            using (var zip = new ZipFile(Path.Combine(AppConfig.AppPath, "Cache", "plan.zip")))
            {
                ZipEntry[] entries = zip.Cast<ZipEntry>().ToArray();
                Assert.Contains(entries, e => e.Name.Replace('\\', '/') == "plan/root.json");
                ZipEntry info = entries.Single(e => e.Name.EndsWith("convertInfo.json"));
                var bytes = new MemoryStream();
                zip.GetInputStream(info).CopyTo(bytes);
                // Every stored byte is one higher, so each is lowered before UTF-8 decoding; the
                // byte cast wraps 0 to 255.
                JObject convertInfo = JObject.Parse(Encoding.UTF8.GetString(bytes.ToArray().Select(b => (byte)(b - 1)).ToArray()));
                Assert.Equal(1, (int)convertInfo["plugin"]);
                Assert.Equal("dwg", (string)convertInfo["suffix"]);
                Assert.Equal(AppConfig.VersionInfo["version"], (string)convertInfo["pluginVersion"]);
            }
        }

        [Fact]
        public void AButtonClickedWithNoDrawingOpenRunsNothing()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = null;
            RibbonButton export = ComponentManager.Ribbon.Tabs.Single().Panels.Single().Source.Items.Cast<RibbonButton>().First(b => b.Id == "UploadApp");

            // Record.Exception gives null only when the handler returns normally with no active
            // document.
            Assert.Null(Record.Exception(() => export.CommandHandler.Execute(export)));
        }

        [Fact]
        public void TextWrittenFromTheStartReplacesTheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "txt-" + Guid.NewGuid().ToString("N") + ".txt");
            TextHelp.WriterText(file, "a longer first text", false);
            // Overwriting in place would leave "shortger first text", so the assert needs the file
            // to be truncated.
            TextHelp.WriterText(file, "short", false);
            Assert.Equal("short", File.ReadAllText(file));
            TextHelp.WriterText(file, new[] { "one", "two", "three" }, false);
            TextHelp.WriterText(file, new[] { "four" }, false);
            // The array overload ends its line with Environment.NewLine.
            Assert.Equal("four" + Environment.NewLine, File.ReadAllText(file));
            TextHelp.WriteLog(new List<string> { "first and longer" });
            TextHelp.WriteLog(new List<string> { "second" });
            Assert.Equal("second" + Environment.NewLine, File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "log.txt")));
        }

        [Fact]
        public void AboutPrintsTheVersion()
        {
            Host.Open(new Autodesk.AutoCAD.DatabaseServices.Database(), Path.Combine(Path.GetTempPath(), "about.dwg"));
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // The finally restores the real writer even if the click throws, so later tests still
            // write to the console.
            Console.SetOut(output);
            try
            {
                Host.Click("AboutApp");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains(AppConfig.VersionInfo["version"], output.ToString());
        }
    }
}
