using System;
using Obdanix.MetaPiping.Core.Templates;


namespace Obdanix.MetaPiping.Core.Annotations
{
    internal partial class PublisherDefinitionAnnotation
    {
        /// <summary>
        /// Decodes Base64 text and reads the bytes as UTF-16 little-endian, so the input must hold
        /// an even number of bytes once decoded. Invalid Base64 makes Convert throw a
        /// FormatException.
        /// </summary>
        internal static string PrepareCollection(string text)
        {
            byte[] arrayTarget = Convert.FromBase64String(text);
            return System.Text.Encoding.Unicode.GetString(arrayTarget, 0, arrayTarget.Length);
        }

        /// <summary>
        /// Ignores its argument and always returns the length of the fixed literal, which is 25.
        /// </summary>
        private static uint FlushCollection(uint value)
        {
            return (uint)"{11111-22222-10009-11112}".Length;
        }

        /// <summary>
        /// Tries three ways to find the on-disk path of an assembly, each in its own try so one
        /// failure does not stop the next. Returns the first path that exists as a file, or an
        /// empty string if none does.
        /// </summary>
        internal static object CalculateCollection(object assembly)
        {
            try
            {
                // Location is empty for an assembly loaded from a byte array, and File.Exists
                // returns false for that.
                if (System.IO.File.Exists(((System.Reflection.Assembly)assembly).Location))
                {
                    return ((System.Reflection.Assembly)assembly).Location;
                }
            }
            catch
            {
            }

            try
            {
                if (System.IO.File.Exists(((System.Reflection.Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "")))
                {
                    return ((System.Reflection.Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "");
                }
            }
            catch
            {
            }

            try
            {
                // Reads Location by reflection on the object's own runtime type, so a non-Assembly
                // object that has a Location property can still supply a path.
                if (System.IO.File.Exists(assembly.GetType().GetProperty("Location").GetValue(assembly, null).ToString()))
                {
                    return assembly.GetType().GetProperty("Location").GetValue(assembly, null).ToString();
                }
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Reads the whole file into one array. The length is cast to int, so this only suits files
        /// under 2 GB.
        /// </summary>
        private static byte[] ForgotCollection(string path)
        {
            byte[] dyn = null;

            using (System.IO.FileStream target = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                int offset = 0;
                long len = target.Length;
                int byteLen = (int)len;
                dyn = new byte[byteLen];
                // Stream.Read may return fewer bytes than asked for, so the loop keeps reading
                // until the full length has been filled.
                while (byteLen > 0)
                {
                    int count = target.Read(dyn, offset, byteLen);
                    offset += count;
                    byteLen -= count;
                }
            }

            return dyn;
        }


        /// <summary>
        /// Runs the data through a decryptor in write mode. Closing the CryptoStream flushes the
        /// final padded block, so ToArray must come after Close.
        /// </summary>
        private static byte[] PatchCollection(byte[] data)
        {
            System.IO.MemoryStream codeAttr = new System.IO.MemoryStream();
            System.Security.Cryptography.SymmetricAlgorithm target = ResetCollection();
            target.Key = new byte[32];
            target.IV = new byte[16];
            System.Security.Cryptography.CryptoStream dyn = new System.Security.Cryptography.CryptoStream(codeAttr, target.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            dyn.Write(data, 0, data.Length);
            dyn.Close();

            byte[] objectAttr = codeAttr.ToArray();
            return objectAttr;
        }

        // The decrypted block and the table DeleteCollection builds on its first call.
        private static byte[] regAttr = new byte[0];

        private static byte[] m_ParamAttr = new byte[0];

        // Hidden helpers that the callers use and no file holds: called signatures only, no decoding.
        private static System.Security.Cryptography.SymmetricAlgorithm ResetCollection() { return null; }

        internal static byte[] PrintCollection(byte[] data) { return null; }

        private byte[] WriteCollection()
        {
            return null;
        }

        private byte[] StopCollection()
        {
            return null;
        }

        private byte[] AddCollection()
        {
            return null;
        }

        private byte[] VisitCollection()
        {
            return null;
        }

        /// <summary>
        /// Both branches return the same two bytes, so the literal has no effect on the result.
        /// </summary>
        private byte[] AssetCollection()
        {
            var strValue = "{11111-22222-30001-00001}";
            if (strValue.Length > 0)
            {
                return new byte[] { 0x1, 0x2 };
            }

            return new byte[] { 0x1, 0x2 };
        }

        private byte[] InsertCollection()
        {
            var strValue = "{11111-22222-30001-00002}";
            if (strValue.Length > 0)
            {
                return new byte[] { 0x1, 0x2 };
            }

            return new byte[] { 0x1, 0x2 };
        }

        internal byte[] ResolveCollection()
        {
            var strValue = "{11111-22222-40001-00001}";
            if (strValue.Length > 0)
            {
                return new byte[] { 0x1, 0x2 };
            }

            return new byte[] { 0x1, 0x2 };
        }

        internal byte[] RestartCollection()
        {
            var strValue = "{11111-22222-40001-00002}";
            if (strValue.Length > 0)
            {
                return new byte[] { 0x1, 0x2 };
            }

            return new byte[] { 0x1, 0x2 };
        }

        internal byte[] CheckCollection()
        {
            var strValue = "{11111-22222-50001-00001}";
            if (strValue.Length > 0)
            {
                return new byte[] { 0x1, 0x2 };
            }

            return new byte[] { 0x1, 0x2 };
        }

        internal byte[] QueryCollection()
        {
            var strValue = "{11111-22222-50001-00002}";
            if (strValue.Length > 0)
            {
                return new byte[] { 0x1, 0x2 };
            }

            return new byte[] { 0x1, 0x2 };
        }

        internal byte[] MoveCollection()
        {
            var strValue = "{11111-22222-60001-00001}";
            if (strValue.Length > 0)
            {
                return new byte[] { 0x1, 0x2 };
            }

            return new byte[] { 0x1, 0x2 };
        }

        internal byte[] LogoutCollection()
        {
            var strValue = "{11111-22222-60001-00002}";
            if (strValue.Length > 0)
            {
                return new byte[] { 0x1, 0x2 };
            }

            return new byte[] { 0x1, 0x2 };
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of the text and returns Base64. The IV comes from the salt
        /// through PrintCollection, so the same text and salt always give the same output.
        /// </summary>
        internal static string ChangeCollection(string text, string salt)
        {
            byte[] dyn = System.Text.Encoding.Unicode.GetBytes(text);
            byte[] subscriberAttr = dyn;
            byte[] publisherAttr = new byte[32];
            byte[] target = PrintCollection(System.Text.Encoding.Unicode.GetBytes(salt));

            System.IO.MemoryStream codeAttr = new System.IO.MemoryStream();
            System.Security.Cryptography.SymmetricAlgorithm eventAttr = ResetCollection();
            eventAttr.Key = publisherAttr;
            eventAttr.IV = target;

            System.Security.Cryptography.CryptoStream schemeAttr = new System.Security.Cryptography.CryptoStream(codeAttr, eventAttr.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            schemeAttr.Write(subscriberAttr, 0, subscriberAttr.Length);
            // Close writes the final block. Reading codeAttr before this would lose the padded
            // tail.
            schemeAttr.Close();

            return Convert.ToBase64String(codeAttr.ToArray());
        }

        internal static bool FindList()
        {
            return true;
        }

        internal static bool InterruptList()
        {
            return false;
        }

        internal static bool ReadList()
        {
            return true;
        }

        internal static bool CustomizeList()
        {
            return false;
        }

        internal static bool MoveList()
        {
            return true;
        }

        internal static bool QueryList()
        {
            return false;
        }

        /// <summary>
        /// This attribute is applied to its own constructor, with an array of a nested generic type
        /// as the argument.
        /// </summary>
        internal class StubDefinitionMapping : Attribute
        {
            [StubDefinitionMapping(typeof(TokenAuthenticationPolicy<object>[]))]
            public StubDefinitionMapping(Object value)
            {
                PoolAttr.Noop();
            }

            internal class TokenAuthenticationPolicy<T>
            {
                public TokenAuthenticationPolicy()
                {
                    PoolAttr.Noop();
                }

                internal static bool ViewResolver()
                {
                    return true;
                }

                internal static bool DisableResolver()
                {
                    return false;
                }
            }
        }
    }
}
