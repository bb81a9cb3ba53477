/*
 * Extension methods that build the ribbon: AddTab adds a titled tab to a RibbonControl, and
 * AddPanal adds a panel to a tab and returns its source, which holds the panel's items.
 */
using Autodesk.Windows;

namespace MiriLin.Common
{
    public static class RibbonTools
    {
        public static RibbonTab AddTab(this RibbonControl ribbonControl, string title, string id, bool isactive)
        {
            RibbonTab rt = new RibbonTab();
            rt.Title = title;
            rt.Id = id;
            ribbonControl.Tabs.Add(rt);
            rt.IsActive = isactive;
            return rt;
        }

        public static RibbonPanelSource AddPanal(this RibbonTab ribbonTab, string title)
        {
            RibbonPanelSource rps = new RibbonPanelSource();
            rps.Title = title;
            // The title doubles as Id and Name, so two panels with one title share an Id.
            rps.Id = title;
            rps.Name = title;
            RibbonPanel rp = new RibbonPanel();
            rp.Source = rps;
            ribbonTab.Panels.Add(rp);
            return rps;
        }
    }
}
