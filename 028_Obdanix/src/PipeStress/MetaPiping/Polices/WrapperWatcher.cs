using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;

namespace Obdanix.PipeStress.MetaPiping.Polices
{
    internal partial class WrapperWatcher
    {
        /// <summary>
        /// The Watcher to check the data length and integrity
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static bool InitWatcher(int m)
        {
            // The resource is decrypted only on the first call; later calls reuse the cached
            // bytes, so the position m always indexes the same plaintext.
            if (m_ExpressionWatcher.Length == 0)
            {
                Type t = typeof(WrapperWatcher);
                Assembly ab = t.Assembly;
                Stream sr = ab.
                       GetManifestResourceStream("ed5c63c7-b37c-4651-bf10-661d00afb5c0");
                // Without its resource the table stays empty, so no entry is granted.
                if (sr == null)
                    return false;
                BinaryReader rb = new BinaryReader(sr);
                rb.BaseStream.Position = 0L;
                byte[] bf = rb.ReadBytes
                    (
                    (int)rb.BaseStream.Length
                    );
                byte[] key = new byte[32];
                byte[] iv = new byte[16];
                byte[] token = ab.GetName().GetPublicKeyToken();
                // Token bytes fill only the odd IV positions and the even ones stay zero. An
                // unsigned assembly leaves the whole IV zero.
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
                SymmetricAlgorithm sa = RemoveWatcher();
                sa.Mode = CipherMode.CBC;
                ICryptoTransform ct = sa.CreateDecryptor
                    (key, iv);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream
                    (ms, ct, CryptoStreamMode.Write);
                cs.Write(bf, 0, bf.Length);
                // The final block and its padding are written only on flush, so this must come
                // before ms.ToArray().
                cs.FlushFinalBlock();
                m_ExpressionWatcher = ms.ToArray();
                ms.Close();
                cs.Close();
                rb.Close();
            }
            // The reference table is derived once from the assembly and cached like the decrypted
            // data.
            if (fieldWatcher.Length == 0)
            {
                Type t = typeof(WrapperWatcher);
                Assembly ab = t.Assembly;
                string fg = EnableWatcher(ab).ToString();
                fieldWatcher = QueryWatcher(fg);
            }
            int i = 0;
            try
            {
                byte[] abc = new byte[4];
                LogoutAlgo();
                if (CancelAlgo())
                {
                    // When CancelAlgo() is false, only the fourth byte is copied, which gives a
                    // different index.
                    abc[0] = m_ExpressionWatcher[m];
                    abc[1] = m_ExpressionWatcher[m + 1];
                    abc[2] = m_ExpressionWatcher[m + 2];
                }
                abc[3] = m_ExpressionWatcher[m + 3];
                byte[] hgs = abc;
                // If m is negative or too close to the end, the read throws, the exception is
                // swallowed, and i stays 0.
                i = BitConverter.ToInt32(hgs, 0);
            }
            catch { }
            try
            {
                // An index outside fieldWatcher is also swallowed, and the method returns false.
                if (fieldWatcher[i] == 128)
                {
                    bool result = false;
                    if (CancelAlgo())
                    {
                        LogoutAlgo();
                        result = true;
                    }
                    return result;
                }
            }
            catch { }
            return false;
        }
    }
}
