using System.Collections.Generic;

namespace Obdanix.Registry
{
    /// <summary>
    /// The page shown in the main frame, by name, and the last page shown under each ribbon tab.
    /// </summary>
    public class PageRegistry
    {
        private readonly Dictionary<string, string> pageNameByTabName = new Dictionary<string, string>();

        /// <summary>
        /// The name of the page shown now, or null.
        /// </summary>
        public string CurrentPageName { get; set; }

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
