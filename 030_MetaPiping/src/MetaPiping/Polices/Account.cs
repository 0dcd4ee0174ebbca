/*
 * Decodes a Base64 string and reads the resulting bytes as UTF-16 little-endian text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace MetaPiping.Polices
{
    internal partial class Account
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string FillTask(string e)
        {
            // Input that is not valid Base64 throws a FormatException here.
            byte[] data = Convert.FromBase64String(e);
            return Encoding.Unicode.GetString(data, 0, data.Length);
        }
    }
}
