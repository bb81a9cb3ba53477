// Stand-in for AutoCAD's ribbon (Autodesk.Windows): plain objects, since WPF does not run here.
// The ribbon is a list of tabs, a tab a list of panels, a panel's source a list of items. A
// host "clicks" a button by calling button.CommandHandler.Execute(button).
using System.Collections.Generic;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public bool IsActive { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public object ToolTip { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        public object CommandParameter { get; set; }
        public ICommand CommandHandler { get; set; }
    }
}
