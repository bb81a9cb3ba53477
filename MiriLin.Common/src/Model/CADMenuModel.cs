/*
 * Holds one ribbon button's settings. MiriLinCommand.Initialize reads each entry of
 * AppConfig.CADMenuConfig and copies its Code, Name, Text, ToolTip and Command into a
 * RibbonButton.
 */
namespace MiriLin.Model
{
    /// <summary>
    /// 功能区按钮配置
    /// </summary>
    public class CADMenuModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string ClassRoute { get; set; }
        public string IconPath { get; set; }
        public string Command { get; set; }
    }
}
