using System;

namespace Obdanix.Helper.Identifiers
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;

    internal partial class Parameter
    {
        /// <summary>
        /// Decodes a base 64 string that holds UTF-16 text.
        /// </summary>
        /// <param name="encoded">A base 64 string.</param>
        /// <returns>The decoded text.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PrintMerchant(string encoded)
        {
            // Convert.FromBase64String throws ArgumentNullException on null and FormatException on
            // malformed input; neither is caught, so callers see both.
            var value = Convert.FromBase64String(encoded);
            // Encoding.Unicode is little-endian UTF-16, so each two bytes make one char.
            return Encoding.Unicode.GetString(value, 0, value.Length);
        }
    }
}
