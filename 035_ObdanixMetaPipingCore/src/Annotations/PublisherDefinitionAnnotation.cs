/*
 * Decrypts an embedded resource once with the algorithm from ResetCollection in CBC mode and
 * caches the plaintext in regAttr, and builds m_ParamAttr once from CalculateCollection and
 * ForgotCollection. Each call then reads four bytes at offset a as an Int32 index and returns true
 * only when m_ParamAttr holds 128 there, MoveList is true and QueryList is false; any exception
 * gives false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.MetaPiping.Core.Annotations
{
    internal partial class PublisherDefinitionAnnotation
    {
        #region Methods
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool DeleteCollection(int a)
        {
            bool m = false;
            int l = 0;

            // An empty regAttr means nothing is cached yet, so decryption runs only until it first
            // yields bytes.
            if (regAttr.Length == 0)
            {
                Assembly assembly = typeof(PublisherDefinitionAnnotation).Assembly;
                BinaryReader b = new BinaryReader(assembly.GetManifestResourceStream("a0b5a2ee-5e09-4333-8f85-575df8b392e8"));
                b.BaseStream.Position = 0L;
                byte[] c = b.ReadBytes((int)b.BaseStream.Length);

                // Key and IV bytes are placeholders.
                byte[] d = new byte[32];
                byte[] e = new byte[16];

                // The token's eight bytes fill IV positions 1, 3, …, 15; with no token the IV is
                // left unchanged.
                byte[] f = assembly.GetName().GetPublicKeyToken();
                if (f != null && f.Length > 0)
                {
                    e[1] = f[0];
                    e[3] = f[1];
                    e[5] = f[2];
                    e[7] = f[3];
                    e[9] = f[4];
                    e[11] = f[5];
                    e[13] = f[6];
                    e[15] = f[7];
                }

                SymmetricAlgorithm h = ResetCollection();
                h.Mode = CipherMode.CBC;
                ICryptoTransform i = h.CreateDecryptor(d, e);
                MemoryStream j = new MemoryStream();
                CryptoStream k = new CryptoStream(j, i, CryptoStreamMode.Write);
                k.Write(c, 0, c.Length);
                // Without FlushFinalBlock the last padded block would be missing from j.
                k.FlushFinalBlock();
                regAttr = j.ToArray();
                j.Close();
                k.Close();
                b.Close();
            }

            if (m_ParamAttr.Length == 0)
            {
                object collection = CalculateCollection(typeof(PublisherDefinitionAnnotation).Assembly);
                m_ParamAttr = ForgotCollection(collection.ToString());
            }

            try
            {
                // If any read falls outside regAttr, l stays 0. With bytes 05 01 00 00 on a
                // little-endian machine, l is 261 when MoveList is true, else 5.
                byte[] n = new byte[4];
                n[0] = regAttr[a];
                if (MoveList())
                {
                    n[1] = regAttr[a + 1];
                }
                n[2] = regAttr[a + 2];
                n[3] = regAttr[a + 3];
                l = BitConverter.ToInt32(n, 0);
            }
            catch
            {
            }

            try
            {
                // An out-of-range l throws and ends in the final false.
                if (m_ParamAttr[l] == 128)
                {
                    if (MoveList() && !QueryList())
                    {
                        m = true;
                    }
                    return m;
                }
            }
            catch
            {
            }
            return false;
        }
        #endregion
    }
}
