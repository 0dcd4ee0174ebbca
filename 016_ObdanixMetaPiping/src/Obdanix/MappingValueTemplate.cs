// Hidden-string table of the .fre editor part and the obfuscator's start-up hook, with the called
// signatures only. The table's data is not in the project and is not decoded: a string returns "".
namespace Obdanix.Templates
{
    internal static class MappingValueTemplate
    {
        internal static string HiddenString(int id) => "";
    }
}

namespace Obdanix.Lists
{
    /// <summary>
    /// Start-up hook of the obfuscator that the settings class calls; there is nothing to prepare.
    /// </summary>
    internal static class PoolValueList
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
