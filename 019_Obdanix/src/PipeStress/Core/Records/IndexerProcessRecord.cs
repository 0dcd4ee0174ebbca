using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
namespace Obdanix.PipeStress.Core.Records
{
    internal partial class IndexerProcessRecord
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean ListListener(int e)
        {
            Boolean m_ModelManager = default;
            // The table is decrypted only while the cached array is empty, so later calls reuse
            // the bytes already in memory.
            if (customerListener.Length == 0)
            {
                BinaryReader reader = new BinaryReader(typeof(IndexerProcessRecord).Assembly.GetManifestResourceStream("962ec3d6-dda9-4aae-bb7e-e08d8c7dc4ad"));
                reader.BaseStream.Position = 0L;
                byte[] encrypted = reader.ReadBytes((int)reader.BaseStream.Length);
                // placeholder key and IV
                byte[] key = new byte[32];
                byte[] iv = new byte[16];
                byte[] token = typeof(IndexerProcessRecord).Assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length > 0)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        // Public key tokens are 8 bytes, so they fill the odd IV slots 1, 3, …,
                        // 15; the even slots stay zero. An unsigned assembly leaves the IV all
                        // zero.
                        iv[i * 2 + 1] = token[i];
                    }
                }
                SymmetricAlgorithm algorithm = CallListener();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                crypto.Write(encrypted, 0, encrypted.Length);
                // Flushing writes the final padded block; reading the output before this would
                // drop the last bytes.
                crypto.FlushFinalBlock();
                customerListener = output.ToArray();
                output.Close();
                crypto.Close();
                reader.Close();
            }
            if (m_ModelListener.Length == 0)
            {
                m_ModelListener = AssetListener(RateListener(typeof(IndexerProcessRecord).Assembly).ToString());
            }
            // If the index read fails, this stays 0 and entry 0 is the one checked.
            int ActionInfo = 0;
            try
            {
                byte[] click;
                click = new byte[4];
                bool skipFirst = NewAttribute();
                do
                {
                    // When the first call reports true, byte 0 is left unread on the first pass
                    // and stays zero unless the loop runs again.
                    if (!skipFirst)
                    {
                        click[0] = customerListener[e];
                    }
                    skipFirst = false;
                    click[1] = customerListener[e + 1];
                    click[2] = customerListener[e + 2];
                    click[3] = customerListener[e + 3];
                }
                while (NewAttribute());
                byte[] colors = click;
                int functionality = 0;
                // Bytes are read in machine order, which is little-endian on Windows, so 05 01 00
                // 00 gives 261.
                Int32 result = BitConverter.ToInt32(colors, functionality);
                ActionInfo = result;
            }
            catch
            {
            }
            try
            {
                // Only a flag value of exactly 128 can return true; an out-of-range index falls
                // through to false.
                if (m_ModelListener[ActionInfo] == 128)
                {
                    if (MoveAttribute())
                    {
                        m_ModelManager = true;
                    }
                    return m_ModelManager;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
