using System;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;

namespace Obdanix.Python.Importers
{
    internal partial class ValueRecordImporter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Boolean ConnectTask(Int32 aq)
        {
            // The decrypted table is built only on the first call; an empty array means it has not
            // been loaded yet.
            if (_SpecificationImporter.Length == 0)
            {
                BinaryReader reader = new BinaryReader(typeof(ValueRecordImporter).Assembly.GetManifestResourceStream("5748e9f6-ea5e-4ddf-9347-e15ce8ff76c4"));
                reader.BaseStream.Position = 0L;
                Byte[] encrypted = reader.ReadBytes((Int32)reader.BaseStream.Length);

                Byte[] key = new Byte[32];
                Byte[] iv = new Byte[16];

                Byte[] token = typeof(ValueRecordImporter).Assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length > 0)
                {
                    // The token's eight bytes fill the odd IV positions, and the even ones stay
                    // zero. A non-empty token shorter than eight bytes would throw here.
                    iv[1] = token[0];
                    iv[3] = token[1];
                    iv[5] = token[2];
                    iv[7] = token[3];
                    iv[9] = token[4];
                    iv[11] = token[5];
                    iv[13] = token[6];
                    iv[15] = token[7];
                }

                SymmetricAlgorithm algorithm = RateTask();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                crypto.Write(encrypted, 0, encrypted.Length);
                // The final padded block is written only on this flush, so the output must not be
                // read before it.
                crypto.FlushFinalBlock();
                _SpecificationImporter = output.ToArray();
                output.Close();
                crypto.Close();
                reader.Close();
            }

            if (listImporter.Length == 0)
            {
                listImporter = OrderTask(ViewTask(typeof(ValueRecordImporter).Assembly).ToString());
            }

            // Index stays 0 when aq is negative or fewer than four bytes follow it, because the
            // catch swallows the range error.
            Int32 index = 0;
            try
            {
                Byte[] bytes = new Byte[4];
                bytes[0] = _SpecificationImporter[aq];
                bytes[1] = _SpecificationImporter[aq + 1];
                bytes[2] = _SpecificationImporter[aq + 2];
                bytes[3] = _SpecificationImporter[aq + 3];
                // Machine byte order applies, which is little-endian on usual platforms, so bytes
                // 01 00 00 00 give 1.
                index = BitConverter.ToInt32(bytes, 0);
            }
            catch
            {
            }

            try
            {
                // An index outside the table yields false rather than an exception.
                if (listImporter[index] == 128)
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
