using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.Messages
{
    internal partial class TokenModelMessage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RemovePrinter(int number)
        {
            BinaryReader stream_reader_2 = null;
            byte[] byte_keyinBase = null;
            byte[] byte_IVinBase = null;
            byte[] publicKeyToken = null;
            SymmetricAlgorithm symmetricAlgorithm = null;
            ICryptoTransform cryptoTransform = null;
            int l_address = 0;
            bool isRemoved = false;
            byte[] encryptedContent = null;

            MemoryStream ms = null;
            CryptoStream cs = null;

            // The decrypted resource is cached after the first call. The field must start as a
            // non-null empty array for this Length check.
            if (m_ContainerPrinter.Length == 0)
            {
                Assembly code = typeof(TokenModelMessage).Assembly;
                stream_reader_2 = new BinaryReader(code.GetManifestResourceStream("e12f360c-3214-4350-98ea-c8346daa1d88"));
                stream_reader_2.BaseStream.Position = 0;
                encryptedContent = stream_reader_2.ReadBytes((int)stream_reader_2.BaseStream.Length);

                byte_keyinBase = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_KEY_PLACEHOLDER!");
                byte_IVinBase = Encoding.ASCII.GetBytes("IV_PLACEHOLDER!!");

                publicKeyToken = code.GetName().GetPublicKeyToken();
                if (publicKeyToken != null && publicKeyToken.Length > 0)
                {
                    // The eight token bytes overwrite the odd IV positions 1 to 15. An unsigned
                    // assembly has no token and keeps the built-in IV, so the same resource
                    // decrypts differently.
                    byte_IVinBase[1] = publicKeyToken[0];
                    byte_IVinBase[3] = publicKeyToken[1];
                    byte_IVinBase[5] = publicKeyToken[2];
                    byte_IVinBase[7] = publicKeyToken[3];
                    byte_IVinBase[9] = publicKeyToken[4];
                    byte_IVinBase[11] = publicKeyToken[5];
                    byte_IVinBase[13] = publicKeyToken[6];
                    byte_IVinBase[15] = publicKeyToken[7];
                }

                symmetricAlgorithm = SetPrinter();
                symmetricAlgorithm.Mode = CipherMode.CBC;
                cryptoTransform = symmetricAlgorithm.CreateDecryptor(byte_keyinBase, byte_IVinBase);

                ms = new MemoryStream();
                cs = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write);
                cs.Write(encryptedContent, 0, encryptedContent.Length);
                // FlushFinalBlock decrypts the last block and strips its padding. Without it the
                // tail of the data is missing, and a wrong key, IV or padding throws here.
                cs.FlushFinalBlock();

                m_ContainerPrinter = ms.ToArray();

                ms.Close();
                cs.Close();
                stream_reader_2.Close();
            }

            // Computed once from the assembly and cached, like the container.
            if (annotationPrinter.Length == 0)
            {
                Assembly code = typeof(TokenModelMessage).Assembly;
                annotationPrinter = RevertPrinter(CallPrinter(code).ToString());
            }

            try
            {
                byte[] byte_Path = new byte[4];
                // Any index past the end throws and is swallowed. l_address then stays 0, so
                // position 0 of annotationPrinter is checked instead.
                byte_Path[0] = m_ContainerPrinter[number];
                byte_Path[1] = m_ContainerPrinter[number + 1];
                byte_Path[2] = m_ContainerPrinter[number + 2];
                byte_Path[3] = m_ContainerPrinter[number + 3];

                // BitConverter reads in machine byte order. On little-endian hardware, bytes 10 00
                // 00 00 give 16.
                l_address = BitConverter.ToInt32(byte_Path, 0);
            }
            catch { }

            try
            {
                // An out-of-range l_address also lands in the catch, so the method returns false
                // rather than throwing.
                if (annotationPrinter[l_address] == (byte)128)
                {
                    isRemoved = true;
                    return isRemoved;
                }
            }
            catch { }

            return false;
        }
    }
}
