/*
 * Decrypts an embedded manifest resource into m_RegistryStruct and builds _ProductStruct from a
 * string derived from the assembly, each only while that array is empty. It then reads a four-byte
 * index at offset e from the decrypted data and reports whether _ProductStruct holds 128 at that
 * index. Once both arrays are filled, later calls only do this lookup.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Obdanix.MetaPiping.Selection.Filters
{
    internal partial class QueueStruct
    {
        private const string EncryptedResourceName = "eda42adc-8733-4b81-9e32-409a17ca315b";

        private static readonly byte[] KeyPlaceholder = new byte[32];

        private static readonly byte[] IvPlaceholder = new byte[16];

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveStruct(int e)
        {
            if (m_RegistryStruct.Length == 0)
            {
                Assembly assembly = typeof(QueueStruct).Assembly;
                BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream(EncryptedResourceName));
                reader.BaseStream.Position = 0L;
                byte[] encrypted = reader.ReadBytes((int)reader.BaseStream.Length);

                byte[] key = KeyPlaceholder;
                // The IV is cloned so the token bytes written below change only this call's copy,
                // not the shared static array.
                byte[] iv = (byte[])IvPlaceholder.Clone();

                byte[] token = assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length > 0)
                {
                    // Token bytes fill the odd IV positions 1, 3, …, 15 (i=7 writes iv[15]), while
                    // even positions keep their values; a token shorter than 8 bytes throws here.
                    for (int i = 0; i < 8; i++)
                    {
                        iv[2 * i + 1] = token[i];
                    }
                }

                SymmetricAlgorithm algorithm = PrintStruct();
                // The algorithm from PrintStruct is set to CBC before the decryptor is created, so
                // the mode applies to it.
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(encrypted, 0, encrypted.Length);
                // FlushFinalBlock processes the last block and its padding before output is read.
                cryptoStream.FlushFinalBlock();
                m_RegistryStruct = output.ToArray();
                output.Close();
                cryptoStream.Close();
                reader.Close();
            }

            if (_ProductStruct.Length == 0)
            {
                _ProductStruct = ListStruct(PatchStruct(typeof(QueueStruct).Assembly).ToString());
            }

            // If any of bytes e to e+3 is out of range, the exception is swallowed and index stays
            // 0.
            int index = 0;
            try
            {
                byte[] bytes = new byte[4];
                bytes[0] = m_RegistryStruct[e];
                bytes[1] = m_RegistryStruct[e + 1];
                bytes[2] = m_RegistryStruct[e + 2];
                bytes[3] = m_RegistryStruct[e + 3];
                // BitConverter uses machine byte order, so on little-endian hardware bytes 01 00
                // 00 00 give 1.
                index = BitConverter.ToInt32(bytes, 0);
            }
            catch
            {
            }

            try
            {
                // An out-of-range index is caught here too, and the method falls through to return
                // false.
                if (_ProductStruct[index] == 128)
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
