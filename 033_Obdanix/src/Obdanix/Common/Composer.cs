#region References
using System;
using System.Text;
#endregion

namespace Obdanix.Common
{
    internal partial class Composer
    {
        /// <summary>
        /// Start-up hook that the licence runtime's static constructors call; its table is not in
        /// the project, so there is nothing to prepare.
        /// </summary>
        internal static void InitConsumer()
        {
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string MoveConsumer(string encoded)
        {
            // Throws FormatException on invalid Base64 and ArgumentNullException on null; empty
            // input yields an empty string.
            byte[] by = Convert.FromBase64String(encoded);
            // Decodes as UTF-16 little-endian, two bytes per character.
            return Encoding.Unicode.GetString(by, 0, by.Length);
        }
    }
}
