/*
 * Holds a SifName and SifValue string pair, both settable after construction.
 */
namespace Obdanix.MetaPiping.Pages
{
    public class SifData
    {
        public string SifName { get; set; }
        public string SifValue { get; set; }

        public SifData(string aSifName, string aSifValue)
        {
            SifName = aSifName;
            SifValue = aSifValue;
        }
    }
}
