/*
 * Decrypts an embedded manifest resource once into the static m_Mapper table, lazily fills _Field
 * from this assembly, and then answers a lookup for offset e. Four bytes of m_Mapper at that
 * offset give an index into _Field, and the method returns true only when that entry equals 128.
 * Both tables are static caches filled on the first call that finds them empty.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Obdanix.Common
{

internal partial class Composer
{
private const string EncryptedResourceName = "20be3cef-fdce-4c56-95b5-8644a11eaf74";

private static readonly byte[] ResourceKey = new byte[32];

private static readonly byte[] ResourceIv = new byte[16];

[MethodImpl(MethodImplOptions.NoInlining)]
internal static bool LogoutConsumer(int e)
{
    if (m_Mapper.Length == 0)
    {
        Assembly assembly = typeof(Composer).Assembly;
        BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream(EncryptedResourceName));
        reader.BaseStream.Position = 0L;
        byte[] encrypted = reader.ReadBytes((int)reader.BaseStream.Length);

        // Cloning leaves the static arrays unchanged when the IV is patched below.
        byte[] key = (byte[])ResourceKey.Clone();
        byte[] iv = (byte[])ResourceIv.Clone();

        byte[] token = typeof(Composer).Assembly.GetName().GetPublicKeyToken();
        if (token != null && token.Length > 0)
        {
            // Token bytes fill odd IV positions 1, 3, …, 15 (i=7 writes iv[15]); without a token
            // the IV stays as is.
            for (int i = 0; i < 8; i++)
            {
                iv[i * 2 + 1] = token[i];
            }
        }

        SymmetricAlgorithm algorithm = WriteConsumer();
        algorithm.Mode = CipherMode.CBC;
        ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);

        MemoryStream output = new MemoryStream();
        CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
        crypto.Write(encrypted, 0, encrypted.Length);
        // Flushing the final block writes the last block to output before ToArray reads it.
        crypto.FlushFinalBlock();
        m_Mapper = output.ToArray();
        output.Close();
        crypto.Close();
        reader.Close();
    }

    if (_Field.Length == 0)
    {
        _Field = RunConsumer(RemoveConsumer(typeof(Composer).Assembly).ToString());
    }

    int index = 0;
    try
    {
        // Bytes 05 00 00 00 give index 5 on little-endian hardware; an offset past the end throws,
        // is swallowed, and index stays 0.
        byte[] bytes = new byte[4];
        bytes[0] = m_Mapper[e];
        bytes[1] = m_Mapper[e + 1];
        bytes[2] = m_Mapper[e + 2];
        bytes[3] = m_Mapper[e + 3];
        index = BitConverter.ToInt32(bytes, 0);
    }
    catch
    {
    }

    try
    {
        // An out-of-range index is also swallowed and falls through to false.
        if (_Field[index] == 128)
        {
            return true;
        }
    }
    catch
    {
    }
    return false;
}
}

}
