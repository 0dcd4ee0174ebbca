using System.Collections.Generic;
using System.Windows.Controls;

namespace Obdanix.Registry
{
    /// <summary>
    /// The pages shown in the main frame, by name, and the last page shown under each ribbon tab.
    /// </summary>
    public class PageRegistry
    {
        private readonly Dictionary<string, Page> pages = new Dictionary<string, Page>();

        private readonly Dictionary<string, string> pageNameByTabName = new Dictionary<string, string>();

        /// <summary>
        /// The name of the page shown now, or null.
        /// </summary>
        public string CurrentPageName { get; set; }

        /// <summary>
        /// Remembers a page under its name.
        /// </summary>
        public void RegisterPage(string aPageName, Page aPage)
        {
            pages[aPageName] = aPage;
        }

        /// <summary>
        /// The page of that name, or null.
        /// </summary>
        public Page GetPage(string aPageName)
        {
            pages.TryGetValue(aPageName, out Page page);
            return page;
        }

        /// <summary>
        /// The name of the last page shown under the tab, or null.
        /// </summary>
        public string GetPageNameByTabName(string aRibbonTabName)
        {
            pageNameByTabName.TryGetValue(aRibbonTabName ?? "", out string pageName);
            return pageName;
        }

        /// <summary>
        /// Remembers the page shown under the tab.
        /// </summary>
        public void SetPageNameByTabName(string aRibbonTabName, string aPageName)
        {
            pageNameByTabName[aRibbonTabName ?? ""] = aPageName;
        }
    }
}
