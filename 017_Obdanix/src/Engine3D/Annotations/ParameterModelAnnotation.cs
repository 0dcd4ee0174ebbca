using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Obdanix.Engine3D.Annotations
{
    internal partial class ParameterModelAnnotation
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool NewProduct(int e)
        {
            int num;
            byte[] key;
            byte[] iv;
            byte[] buffer5;
            SymmetricAlgorithm industrial;
            ICryptoTransform transformer;
            MemoryStream stream;
            CryptoStream stream2;
            byte[] internalBuffer;
            BinaryReader reader;
            byte[] bytes;

            // Runs only while the table is empty, so the resource is decrypted once and later
            // calls reuse the cached bytes.
            if (m_VisitorToken.Length == 0)
            {
                reader = new BinaryReader(typeof(ParameterModelAnnotation).Assembly.GetManifestResourceStream("c5cd2963-a05c-4b2b-8979-05d81e3b90ef"));
                reader.BaseStream.Position = 0L;
                internalBuffer = reader.ReadBytes((int)reader.BaseStream.Length);

                // placeholder
                key = new byte[32];
                // placeholder
                iv = new byte[16];

                // Public key token bytes go into the odd IV positions; an unsigned assembly leaves
                // the IV all zero.
                buffer5 = typeof(ParameterModelAnnotation).Assembly.GetName().GetPublicKeyToken();
                if (buffer5 != null && buffer5.Length > 0)
                {
                    iv[1] = buffer5[0];
                    iv[3] = buffer5[1];
                    iv[5] = buffer5[2];
                    iv[7] = buffer5[3];
                    iv[9] = buffer5[4];
                    iv[11] = buffer5[5];
                    iv[13] = buffer5[6];
                    iv[15] = buffer5[7];
                }

                industrial = InsertProduct();
                industrial.Mode = CipherMode.CBC;
                transformer = industrial.CreateDecryptor(key, iv);
                stream = new MemoryStream();
                stream2 = new CryptoStream(stream, transformer, CryptoStreamMode.Write);
                stream2.Write(internalBuffer, 0, internalBuffer.Length);
                // Needed to process the last block and strip padding; without it the tail of the
                // table is lost or padding fails.
                stream2.FlushFinalBlock();
                m_VisitorToken = stream.ToArray();
                stream.Close();
                stream2.Close();
                reader.Close();
            }

            if (m_StrategyToken.Length == 0)
            {
                // Built lazily like the first table, only when still empty.
                m_StrategyToken = CancelProduct(InvokeProduct(typeof(ParameterModelAnnotation).Assembly).ToString());
            }

            num = 0;
            // An offset out of range is swallowed and leaves num at 0, so index 0 is checked
            // instead.
            try
            {
                bytes = new byte[4];
                bytes[0] = m_VisitorToken[e];
                bytes[1] = m_VisitorToken[e + 1];
                bytes[2] = m_VisitorToken[e + 2];
                bytes[3] = m_VisitorToken[e + 3];
                // BitConverter uses machine byte order, little-endian on .NET Framework: bytes 05
                // 00 00 00 give index 5.
                num = BitConverter.ToInt32(bytes, 0);
            }
            catch
            {
            }

            try
            {
                // Only an entry equal to 0x80 counts as flagged; any other value or an
                // out-of-range index returns false.
                if (m_StrategyToken[num] == 0x80)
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
