/*
 * Holds static settings shared across the plugin: the version string that WriteSoftwareJson
 * records, relative folder names for logs, cache and transcoding output, and the ribbon button
 * definitions.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using MiriLin.Model;
using System.Collections.Generic;

namespace MiriLin.Common
{
    public class AppConfig
    {
        /// <summary>
        /// WriteSoftwareJson reads the "version" key, so renaming it breaks that call.
        /// </summary>
        public static Dictionary<string, string> VersionInfo = new Dictionary<string, string>
        {
            {"version","v5.0.0622.0" }
        };
        public static Dictionary<string, string> RunSetUp = new Dictionary<string, string>
        {
            {"FileLogPath","FileLog"},
            {"CachePath","Cache"},
            {"TransCodePath","TransCode"},
        };
        public static string AppPath = "";

        public static CADMenuModel RevitMenuMod = null;
        /// <summary>
        /// Each entry names a command string and the class route that holds it; both entries share
        /// one class route and differ in code, icon and command.
        /// </summary>
        public static List<CADMenuModel> CADMenuConfig = new List<CADMenuModel> {

            new CADMenuModel(){Code = "UploadApp",Name= "내보내기",Text = "내보내기",ToolTip="내보내기",ClassRoute="MiriLin.ProgramEntry.MiriLinCommand",IconPath="Content/icon/signout.ico", Command = "GLDEUpload"},
            new CADMenuModel(){Code = "AboutApp",Name= "정보",Text = "정보",ToolTip="정보",ClassRoute="MiriLin.ProgramEntry.MiriLinCommand",IconPath="Content/icon/about.ico", Command = "GLDEAbout"},
        };


        public static Dictionary<string, string> FilePosition = new Dictionary<string, string>
        {
            {"root","RevitHaiZuHui" },
            {"upthumbnail","UpBIMThumbnail"},
            {"rfafile","RFAFile"},
            {"uprfafile","UPRFAFile"},
            {"bimlistimage","BIMListImage"}
        };
    }
}
