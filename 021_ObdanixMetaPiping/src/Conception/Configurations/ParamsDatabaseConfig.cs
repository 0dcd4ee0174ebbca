using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.MetaPiping.Conception.Configurations
{
    internal partial class ParamsDatabaseConfig
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool InvokeReponse(int e)
        {
            // The decrypted table is cached, so the resource is read and decrypted only on the
            // first call that finds it empty.
            if (getterDecorator.Length == 0)
            {
                Assembly assembly = typeof(ParamsDatabaseConfig).Assembly;
                Stream stream = assembly.GetManifestResourceStream("97e8f9dc-fcf6-4fdd-be8f-193f114dbd33");
                // Without its resource the table stays empty, so no entry is granted.
                if (stream == null)
                    return false;
                BinaryReader reader = new BinaryReader(stream);
                reader.BaseStream.Position = 0L;
                byte[] encrypted = reader.ReadBytes((int)reader.BaseStream.Length);

                // Key material is a placeholder.
                byte[] key = new byte[32];
                byte[] iv = new byte[16];

                byte[] token = assembly.GetName().GetPublicKeyToken();
                // An unsigned assembly has no token, so the IV stays all zero.
                if (token != null && token.Length > 0)
                {
                    // The eight token bytes fill only the odd IV positions 1 to 15; the even
                    // positions stay zero.
                    iv[1] = token[0];
                    iv[3] = token[1];
                    iv[5] = token[2];
                    iv[7] = token[3];
                    iv[9] = token[4];
                    iv[11] = token[5];
                    iv[13] = token[6];
                    iv[15] = token[7];
                }

                SymmetricAlgorithm algorithm = RunReponse();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(encrypted, 0, encrypted.Length);
                // The last padded block is only written out here, so it must run before
                // output.ToArray().
                cryptoStream.FlushFinalBlock();
                getterDecorator = output.ToArray();
                output.Close();
                cryptoStream.Close();
                reader.Close();
            }

            if (methodDecorator.Length == 0)
            {
                methodDecorator = SetupDecorator(ViewReponse(typeof(ParamsDatabaseConfig).Assembly).ToString());
            }

            int index = 0;
            try
            {
                // e is a byte offset, not an element index; e = 8 reads bytes 8 to 11. An
                // out-of-range offset leaves index at 0.
                index = BitConverter.ToInt32(getterDecorator, e);
            }
            catch
            {
            }

            try
            {
                // An index outside methodDecorator counts as not flagged rather than throwing.
                if (methodDecorator[index] == 128)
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
