/*
 * Decides whether an entry at a given offset is granted, using a byte table decrypted with AES
 * from an embedded resource and a second table built from the assembly. ChangeDispatcher fills
 * both static tables lazily, reads a four-byte index from the first table at the offset and looks
 * it up in the second. A value of 128 there hands the answer to UpdateBroadcaster, and the small
 * helpers supply the cipher, the second table and that final check.
 */
using System;
using System.Linq;
using Telerik.Windows.Diagrams.Core;
using System.Security.Cryptography;
using System.IO;

namespace Obdanix.Exporters
{
    internal partial class CollectionFieldExporter
    {
        /// <summary>
        /// NoInlining stops the JIT from folding this check into its callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ChangeDispatcher(int offset)
        {
            // Decryption runs only while the table is empty, so a successful result is cached for
            // later calls, while an empty plaintext makes it run again.
            if (_AnnotationDispatcher.Length == 0)
            {
                Stream resourceStream = typeof(CollectionFieldExporter).Assembly.GetManifestResourceStream("0d0e88ed-687d-4c28-a7b0-ebe5775b476a");
                // Without its resource the table stays empty, so no entry is granted.
                if (resourceStream == null)
                    return false;
                BinaryReader binaryReader = new BinaryReader(resourceStream);
                // Rewinding ensures ReadBytes takes the whole resource, and the int cast limits it
                // to int.MaxValue bytes.
                binaryReader.BaseStream.Position = 0L;
                byte[] encryptedData = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);

                // Key material placeholder.
                byte[] key = new byte[32];
                byte[] iv = new byte[16];

                // The token's eight bytes fill IV positions 1, 3 through 15, and an assembly with
                // no public key token leaves the IV as allocated.
                byte[] publicKeyToken = typeof(CollectionFieldExporter).Assembly.GetName().GetPublicKeyToken();
                if (publicKeyToken != null && publicKeyToken.Length > 0)
                {
                    iv[1] = publicKeyToken[0];
                    iv[3] = publicKeyToken[1];
                    iv[5] = publicKeyToken[2];
                    iv[7] = publicKeyToken[3];
                    iv[9] = publicKeyToken[4];
                    iv[11] = publicKeyToken[5];
                    iv[13] = publicKeyToken[6];
                    iv[15] = publicKeyToken[7];
                }

                SymmetricAlgorithm algorithm = FillDispatcher();
                algorithm.Mode = CipherMode.CBC;
                // Aes.Create defaults to PKCS7 padding, so a mismatched key, IV or damaged data
                // makes FlushFinalBlock throw, and nothing here catches it.
                ICryptoTransform transform = algorithm.CreateDecryptor(key, iv);
                MemoryStream outputStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(outputStream, transform, CryptoStreamMode.Write);
                cryptoStream.Write(encryptedData, 0, encryptedData.Length);
                cryptoStream.FlushFinalBlock();
                _AnnotationDispatcher = outputStream.ToArray();
                outputStream.Close();
                cryptoStream.Close();
                binaryReader.Close();
            }

            // DestroyDispatcher's body returns an empty array, so this table stays empty and is
            // rebuilt on every call.
            if (m_FacadeDispatcher.Length == 0)
            {
                m_FacadeDispatcher = DestroyDispatcher(CalcDispatcher(typeof(CollectionFieldExporter).Assembly).ToString());
            }

            int assemblyToken = 0;

            // A negative offset or one within three bytes of the end throws, the exception is
            // swallowed and the index stays 0. BitConverter follows machine byte order, so on
            // little-endian hardware bytes 05 00 00 00 give 5.
            try
            {
                assemblyToken = BitConverter.ToInt32(new byte[4] { _AnnotationDispatcher[offset + 0], _AnnotationDispatcher[offset + 1], _AnnotationDispatcher[offset + 2], _AnnotationDispatcher[offset + 3] }, 0);
            }
            catch
            {
            }

            try
            {
                // An index outside the second table throws and falls through to false, and only a
                // byte of exactly 128 reaches the final check.
                if (m_FacadeDispatcher[assemblyToken] == 128)
                {
                    if (UpdateBroadcaster())
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }
    
        // Members the flag reader uses and no file holds: the tables start empty and nothing here
        // decodes them (the resource is not in the project); the hidden flags say false.
        private static byte[] _AnnotationDispatcher = new byte[0];
        private static byte[] m_FacadeDispatcher = new byte[0];

        private static SymmetricAlgorithm FillDispatcher()
        {
            return Aes.Create();
        }

        private static object CalcDispatcher(System.Reflection.Assembly assembly)
        {
            return "";
        }

        private static byte[] DestroyDispatcher(string text)
        {
            return new byte[0];
        }

        /// <summary>
        /// Because this returns false, ChangeDispatcher returns false on every path.
        /// </summary>
        private static bool UpdateBroadcaster()
        {
            return false;
        }
    }
}
