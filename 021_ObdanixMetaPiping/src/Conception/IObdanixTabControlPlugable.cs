/*
 * A tab provider contract. GetTabCount gives the tab count and the ribbon tab name, FillItem fills
 * each tab's image and frame by index, and SelectTab reports a page being opened or closed.
 */
using System;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Conception
{
    public interface IObdanixTabControlPlugable
    {
        int GetTabCount(out string aRibbonTabName);

        void FillItem(int TabIndex, Image TabItemImage, Frame TabContent, Action<bool> OnChangeTabItemVisibility);

        void SelectTab(Page aTabPage, bool aTabOpen);
    }
}
