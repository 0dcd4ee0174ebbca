/*
 * Answers a yes/no query for an integer offset. SetMerchant decrypts an embedded resource into
 * stateValue once, reads a four-byte integer from it at the offset, and tests whether the byte at
 * that index in _SingletonValue equals 128. Both tables are static and are built only while they
 * are still empty, so later calls reuse stateValue. Out-of-range reads are caught rather than
 * thrown.
 */
using System;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Pcf.Resolver;

#pragma warning disable
internal partial class DatabaseValue
{
    [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SetMerchant(int s)
        {
            System.IO.BinaryReader br;
            byte[] key;
            byte[] keyOrIV;
            byte[] cipherText;
            byte[] token;
            int len = 0;
            System.Security.Cryptography.SymmetricAlgorithm descriptor;
            System.Security.Cryptography.ICryptoTransform decryptor;
            System.IO.MemoryStream mstream;
            System.Security.Cryptography.CryptoStream stream;

            var resource = typeof(DatabaseValue).Assembly.GetManifestResourceStream("3eb3c7ac-6ded-4f19-be91-6d2e49b9dbd9");
            // Without its resource the table stays empty, so no entry is granted.
            if (stateValue.Length == 0 && resource != null)
            {
                br = new System.IO.BinaryReader(resource);
                br.BaseStream.Position = 0;
                cipherText = br.ReadBytes((int)br.BaseStream.Length);

                key = new byte[32];
                keyOrIV = new byte[16];

                // Only the first eight token bytes are used, one at each odd IV position; an
                // unsigned assembly gives an empty token and the IV keeps its initial bytes.
                token = typeof(DatabaseValue).Assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length > 0)
                {
                    keyOrIV[1] = token[0];
                    keyOrIV[3] = token[1];
                    keyOrIV[5] = token[2];
                    keyOrIV[7] = token[3];
                    keyOrIV[9] = token[4];
                    keyOrIV[11] = token[5];
                    keyOrIV[13] = token[6];
                    keyOrIV[15] = token[7];
                }

                descriptor = ChangeMerchant();
                descriptor.Mode = System.Security.Cryptography.CipherMode.CBC;

                // Passing a 32-byte key makes this AES-256.
                decryptor = descriptor.CreateDecryptor(key, keyOrIV);
                mstream = new System.IO.MemoryStream();
                stream = new System.Security.Cryptography.CryptoStream(mstream, decryptor, System.Security.Cryptography.CryptoStreamMode.Write);
                stream.Write(cipherText, 0, cipherText.Length);
                // This processes the final block and removes the padding before ToArray; without
                // it the decrypted tail would be missing. A wrong key or IV throws here, and
                // nothing in this method catches that.
                stream.FlushFinalBlock();

                stateValue = mstream.ToArray();

                mstream.Close();
                stream.Close();
                br.Close();
            }

            // AssetMerchant returns an empty array, so this condition holds and the table is
            // rebuilt on every call.
            if (_SingletonValue.Length == 0)
            {
                _SingletonValue = AssetMerchant(PrepareMerchant(typeof(DatabaseValue).Assembly).ToString());
            }

            try
            {
                // The bytes are read in the machine's byte order; on a little-endian machine, 0x10
                // 0x00 0x00 0x00 at s gives len = 16.
                var num = new byte[4];
                num[0] = stateValue[s];
                num[1] = stateValue[s + 1];
                num[2] = stateValue[s + 2];
                num[3] = stateValue[s + 3];
                len = BitConverter.ToInt32(num, 0);
            }
            catch
            {
            }

            // If s is negative or within three bytes of the end, len stays 0, so index 0 is tested
            // instead.
            try
            {
                if (_SingletonValue[len] == 128)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

    // Members the table readers use and no file holds: the tables start empty and nothing here
    // decodes them (their resources are not in the project); the hidden flags say false.
    private static byte[] stateValue = new byte[0];
    private static byte[] m_CustomerValue = new byte[0];
    private static byte[] _SingletonValue = new byte[0];

    private static System.Security.Cryptography.SymmetricAlgorithm ChangeMerchant()
    {
        return System.Security.Cryptography.Aes.Create();
    }

    private static bool ConnectInfo()
    {
        return false;
    }

    private static object PrepareMerchant(System.Reflection.Assembly assembly)
    {
        return "";
    }

    private static byte[] AssetMerchant(string text)
    {
        return new byte[0];
    }
}
