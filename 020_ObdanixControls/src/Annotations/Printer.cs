/*
 * Decodes a Base64 string into text by reading the decoded bytes as UTF-16 little-endian
 * characters.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

namespace Obdanix.Controls.Annotations
{
    internal partial class Printer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PopExpression(string m)
        {
            // Malformed Base64 throws FormatException before any text is produced.
            byte[] b = Convert.FromBase64String(m);
            return Encoding.Unicode.GetString(b, 0, b.Length);
        }
    }
}
