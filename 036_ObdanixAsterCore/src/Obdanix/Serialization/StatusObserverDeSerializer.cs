using System;
using System.IO;
using System.Security.Cryptography;

namespace Obdanix.Serialization
{
    internal partial class StatusObserverDeSerializer
    {

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool CalculateComparator(int offset)
        {
            // The decrypted resource is cached in _StubRules, so decryption runs only on the first
            // call while the array is empty.
            if (_StubRules.Length == 0)
            {
                using (BinaryReader binaryReader = new BinaryReader(typeof(StatusObserverDeSerializer).Assembly.GetManifestResourceStream("ab3a8a45-509f-4716-9edc-b97be827f80c")))
                {
                    binaryReader.BaseStream.Position = 0L;
                    byte[] data = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);

                    // Placeholder key material.
                    byte[] key = new byte[32];
                    byte[] iv = new byte[16];

                    byte[] token = typeof(StatusObserverDeSerializer).Assembly.GetName().GetPublicKeyToken();
                    // An unsigned assembly returns an empty token, so the IV keeps its initial
                    // bytes and no token is mixed in.
                    if (token != null && token.Length > 0)
                    {
                        // The eight token bytes go to the odd IV positions; the even positions
                        // keep their initial bytes.
                        iv[1] = token[0];
                        iv[3] = token[1];
                        iv[5] = token[2];
                        iv[7] = token[3];
                        iv[9] = token[4];
                        iv[11] = token[5];
                        iv[13] = token[6];
                        iv[15] = token[7];
                    }

                    SymmetricAlgorithm algorithm = ManageComparator();
                    algorithm.Mode = CipherMode.CBC;
                    ICryptoTransform cryptoTransform = algorithm.CreateDecryptor(key, iv);
                    MemoryStream memoryStream = new MemoryStream();
                    CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
                    cryptoStream.Write(data, 0, data.Length);
                    // FlushFinalBlock decrypts the last block and strips padding; without it,
                    // ToArray would return truncated data.
                    cryptoStream.FlushFinalBlock();
                    _StubRules = memoryStream.ToArray();
                    memoryStream.Close();
                    cryptoStream.Close();
                }
            }

            if (configRules.Length == 0)
            {
                configRules = ViewComparator(ConcatComparator(typeof(StatusObserverDeSerializer).Assembly).ToString());
            }

            int index = 0;
            // An offset whose four bytes fall outside _StubRules throws, is swallowed, and leaves
            // index at 0.
            try
            {
                byte[] b = new byte[4];
                if (ConcatStatus())
                {
                    b[0] = _StubRules[offset];
                    b[1] = _StubRules[offset + 1];
                }
                b[2] = _StubRules[offset + 2];
                b[3] = _StubRules[offset + 3];

                // When ConcatStatus is false only the upper two bytes are set, so bytes 00 00 01
                // 00 give 65536.
                index = BitConverter.ToInt32(b, 0);
            }
            catch
            {
            }

            // An index outside configRules is swallowed and the method returns false.
            try
            {
                bool flag3 = configRules[index] == 128;
                if (flag3)
                {
                    return !RevertStatus();
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
