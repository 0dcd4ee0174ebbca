/*
 * Decrypts an embedded manifest resource once and caches it in m_RuleManager, and builds
 * _ProductManager once from the assembly. Each call then reads a four-byte index from the
 * decrypted bytes at offset and looks that index up in _ProductManager. The result is true only
 * when that entry equals 128 and CancelPool returns false.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Obdanix.MetaPiping.Me101.Collections
{
    partial class AuthenticationManager
    {
        /// <summary>
        /// Cross-checking the program and license registration
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool CompareInterpreter(int offset)
        {
            int index = 0;
            bool isValid = false;
            byte[] indexBytes = new byte[4];
            byte[] iv = new byte[16];
            byte[] key = null;
            byte[] encrypted = null;
            byte[] token = null;
            BinaryReader reader = null;
            SymmetricAlgorithm algorithm = null;
            ICryptoTransform decryptor = null;
            MemoryStream output = null;
            CryptoStream cryptoStream = null;

            // Decryption runs only while the cache is empty, so later calls reuse m_RuleManager.
            if (m_RuleManager.Length == 0)
            {
                reader = new BinaryReader(typeof(AuthenticationManager).Assembly.GetManifestResourceStream("54674885-ebb5-44f9-91dd-e25a8cbe87b8"));
                reader.BaseStream.Position = 0L;
                encrypted = reader.ReadBytes((int)reader.BaseStream.Length);

                // Placeholder key; the IV above is a placeholder as well
                key = new byte[32];

                token = typeof(AuthenticationManager).Assembly.GetName().GetPublicKeyToken();
                // A public key token has eight bytes; they go to the odd IV positions 1 to 15, and
                // an unsigned assembly leaves the IV all zero.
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

                algorithm = SortInterpreter();
                algorithm.Mode = CipherMode.CBC;
                decryptor = algorithm.CreateDecryptor(key, iv);
                output = new MemoryStream();
                cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(encrypted, 0, encrypted.Length);
                // FlushFinalBlock processes the last block and strips padding; without it ToArray
                // would miss the final bytes.
                cryptoStream.FlushFinalBlock();
                m_RuleManager = output.ToArray();
                output.Close();
                cryptoStream.Close();
                reader.Close();
            }

            if (_ProductManager.Length == 0)
            {
                _ProductManager = VisitInterpreter(DefineInterpreter(typeof(AuthenticationManager).Assembly).ToString());
            }

            index = 0;

            try
            {
                // Bytes 1 and 3 are copied only when StopPool returns true and otherwise stay
                // zero. For example, with bytes 05 01 00 00 in little-endian order the index is
                // 261, or 5 if byte 1 is skipped. An offset out of range is caught and leaves
                // index at 0.
                indexBytes[0] = (m_RuleManager[offset]);
                if (StopPool())
                    indexBytes[1] = (m_RuleManager[offset + 1]);
                indexBytes[2] = (m_RuleManager[offset + 2]);
                if (StopPool())
                    indexBytes[3] = (m_RuleManager[offset + 3]);
                index = BitConverter.ToInt32(indexBytes, 0);
            }
            catch
            {
            }
            try
            {
                // An index outside _ProductManager throws and is caught, so the result stays
                // false.
                if (_ProductManager[index] == 128)
                {
                    if (!CancelPool())
                    {
                        isValid = true;
                    }
                }
            }
            catch
            {
            }

            return 
                isValid;
        }


    }
}
