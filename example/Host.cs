// The host's part that AutoCAD plays for the plug-ins, and no more: the registry values and fonts
// an installed AutoCAD has, opening a drawing as the active document, loading the plug-ins as
// NETLOAD does, running commands by name, clicking ribbon buttons and running what they queue.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Example
{
    public static class Host
    {
        private const string DejaVu = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        /// <summary>
        /// Writes the registry values the plug-ins read and puts a free TrueType font into the Fonts
        /// folder beside the plug-in under each name given.
        /// </summary>
        public static void Install(string pluginDir, params string[] fontNames)
        {
            string fonts = Directory.CreateDirectory(Path.Combine(pluginDir, "Fonts")).FullName;
            foreach (string name in fontNames)
            {
                File.Copy(DejaVu, Path.Combine(fonts, name), true);
            }
            using (RegistryKey acad = Registry.CurrentUser.CreateSubKey("Software\\Autodesk\\AutoCAD"))
            {
                acad.SetValue("CurVer", "R24.0");
                using (RegistryKey release = acad.CreateSubKey("R24.0"))
                {
                    release.SetValue("CurVer", "ACAD-7101:409");
                    release.CreateSubKey("ACAD-7101:409").Close();
                }
            }
            using (RegistryKey product = Registry.LocalMachine.CreateSubKey("Software\\Autodesk\\AutoCAD\\R24.0\\ACAD-7101:409"))
            {
                product.SetValue("ProductName", "AutoCAD");
                product.SetValue("AcadLocation", pluginDir);
            }
            using (RegistryKey shell = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders"))
            {
                shell.SetValue("Fonts", fonts);
            }
        }

        public static Document Open(Database database, string path)
        {
            Application.DocumentManager.MdiActiveDocument = new Document(database, path);
            return Application.DocumentManager.MdiActiveDocument;
        }

        private static Assembly[] PlugIns => new[] { typeof(accoreconsole.ConvertCommand).Assembly, typeof(MiriLin.Common.AppConfig).Assembly };

        /// <summary>As NETLOAD: each IExtensionApplication of the plug-ins is created and initialized.</summary>
        public static void Load()
        {
            foreach (Type type in PlugIns.SelectMany(a => a.GetTypes()).Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract))
            {
                ((IExtensionApplication)Activator.CreateInstance(type)).Initialize();
            }
        }

        /// <summary>Runs the command whose CommandMethod has this name (case ignored).</summary>
        public static void Run(string command)
        {
            MethodInfo method = PlugIns.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods())
                .First(m => m.GetCustomAttributes<CommandMethodAttribute>().Any(c => string.Equals(c.GlobalName, command, StringComparison.OrdinalIgnoreCase)));
            method.Invoke(Activator.CreateInstance(method.DeclaringType), null);
        }

        /// <summary>Clicks the ribbon button with this id, then runs the commands it queued.</summary>
        public static void Click(string buttonId)
        {
            RibbonButton button = ComponentManager.Ribbon.Tabs.SelectMany(t => t.Panels).SelectMany(p => p.Source.Items).OfType<RibbonButton>().First(b => b.Id == buttonId);
            button.CommandHandler.Execute(button);
            Document document = Application.DocumentManager.MdiActiveDocument;
            while (document.PendingStrings.Count > 0)
            {
                Run(document.PendingStrings.Dequeue().Trim());
            }
        }
    }
}
