/*
 * Decodes a Base64 string into bytes, then reads those bytes as UTF-16 little-endian text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace MetaPiping.Database
{
    internal partial class Specification
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string AssetField(string e)
        {
            // Malformed Base64 throws FormatException.
            var t = Convert.FromBase64String(e);
            return Encoding.Unicode.GetString(t, 0, t.Length);
        }
    }
}
