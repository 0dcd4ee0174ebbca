/*
 * Decodes a Base64 string and reads the resulting bytes as UTF-16 little-endian text.
 */
using System;

namespace Obdanix.Queues
{
    internal partial class ProductComposerQueue
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResolveComparator(string e)
        {
            // Malformed Base64 throws FormatException.
            var bytes = Convert.FromBase64String(e);
            // Each character takes two bytes, so eight decoded bytes yield four characters.
            return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }
    }
}
