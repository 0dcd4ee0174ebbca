/*
 * Decrypts an embedded resource once into a cached byte table, then reports whether the four-byte
 * offset stored at position m points to an entry equal to 128 in a second cached array built from
 * the assembly. Both caches count as unloaded while their length is zero, so only the first call
 * loads them. A failed table read leaves the offset at zero, and a failed lookup returns false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Obdanix.PipeStress.MetaPiping.Messages
{
    internal partial class ClassIssuerMessage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FindAlgo(int m)
        {
            if (m_RegistryProduct.Length == 0)
            {
                Assembly assembly = typeof(ClassIssuerMessage).Assembly;
                BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream("867495dc-7e56-4a3a-bf56-eb6554635a01"));
                reader.BaseStream.Position = 0L;
                byte[] encrypted = reader.ReadBytes((int)reader.BaseStream.Length);

                // placeholder
                byte[] key = new byte[32];
                // placeholder
                byte[] iv = new byte[16];

                // The IV's odd positions take the eight public key token bytes, so token[0] goes
                // to iv[1] and token[7] to iv[15]; the even positions stay zero, and an unsigned
                // assembly leaves the whole IV unchanged.
                byte[] token = assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length > 0)
                {
                    iv[1] = token[0];
                    iv[3] = token[1];
                    iv[5] = token[2];
                    iv[7] = token[3];
                    iv[9] = token[4];
                    iv[11] = token[5];
                    iv[13] = token[6];
                    iv[15] = token[7];
                }

                SymmetricAlgorithm algorithm = PostAlgo();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(encrypted, 0, encrypted.Length);
                // Writes the final block before ToArray reads the output; without this call the
                // table would be missing its last block.
                cryptoStream.FlushFinalBlock();
                m_RegistryProduct = output.ToArray();
                output.Close();
                cryptoStream.Close();
                reader.Close();
            }

            if (_SingletonProduct.Length == 0)
            {
                _SingletonProduct = FillAlgo(StartAlgo(typeof(ClassIssuerMessage).Assembly).ToString());
            }

            // m is a byte index: bytes 05 00 00 00 at m to m+3 give offset 5 on a little-endian
            // machine, since BitConverter uses the platform's byte order.
            int offset = 0;
            try
            {
                byte[] buffer = new byte[4];
                buffer[0] = m_RegistryProduct[m];
                buffer[1] = m_RegistryProduct[m + 1];
                buffer[2] = m_RegistryProduct[m + 2];
                buffer[3] = m_RegistryProduct[m + 3];
                offset = BitConverter.ToInt32(buffer, 0);
            }
            catch
            {
            }

            try
            {
                // An offset past either end of the array throws, is caught, and falls through to
                // false.
                if (_SingletonProduct[offset] == 128)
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
