using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using RowDefinition = System.Windows.Controls.RowDefinition;

#pragma warning disable

namespace Obdanix.States
{
    internal partial class DescriptorSerializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string DefineWrapper(string encoded)
        {
            // The input must be valid Base64 and decode to UTF-16 little-endian text. An odd byte
            // count leaves the trailing byte as a replacement character.
            var bytes = System.Convert.FromBase64String(encoded);
            return Encoding.Unicode.GetString(bytes, 0, bytes.Length);

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static uint CallWrapper(uint value)
        {
            // The argument is ignored. The result is always the length of the literal string, so
            // it is the same on every call.
            return (uint)"{11111-22222-10009-11112}".Length;
        }


        /// <summary>
        /// Returns the file path of an assembly, trying three sources in turn and swallowing any
        /// exception from each. Returns an empty string when none of them names an existing file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FillWrapper(object assembly)
        {
            try
            {
                // Location is empty for assemblies loaded from a byte array, so File.Exists fails
                // and the next source is tried.
                if (System.IO.File.Exists(((Assembly)assembly).Location))
                    return ((Assembly)assembly).Location;
            }
            catch
            {
            }

            try
            {
                if (System.IO.File.Exists(((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "")))
                    return ((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "");
            }
            catch
            {
            }

            try
            {
                // The same Location lookup done through reflection, for an argument that is not an
                // Assembly. If the property does not exist, the exception is swallowed.
                if (System.IO.File.Exists(assembly.GetType().GetProperty("Location").GetValue(assembly, null).ToString()))
                    return assembly.GetType().GetProperty("Location").GetValue(assembly, null).ToString();
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Reads a whole file into memory, opened read-only while letting other readers share it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] PrepareWrapper(string path)
        {
            byte[] data;

            using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                int offset = 0;
                long length = stream.Length;
                // Files of 2 GB or more overflow this cast and give a negative or wrong length.
                int remaining = (int)length;

                data = new byte[remaining];

                // Stream.Read may return fewer bytes than asked, so it loops until the buffer is
                // full. If the file shrinks while it is being read, Read returns 0 and the loop
                // never ends.
                while (remaining > 0)
                {
                    int read = stream.Read(data, offset, remaining);
                    offset = offset + read;
                    remaining = remaining - read;
                }
            }

            return data;
        }
        /// <summary>
        /// Decrypts a buffer with the algorithm from InitWrapper, using the key and IV set here.
        /// Closing the CryptoStream flushes the final block and removes the padding. Wrong data or
        /// a wrong key throws at Close.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ComputeWrapper(byte[] data)
        {
            System.IO.MemoryStream output = new System.IO.MemoryStream();
            SymmetricAlgorithm algorithm = InitWrapper();
            // placeholder key
            algorithm.Key = new byte[32];
            algorithm.IV = new byte[]
                       {
                           0x3E, 0xB5, 0x95, 0x05, 0x86, 0x12, 0x53, 0x70, 0x2E, 0xCE, 0xB3, 0x06, 0x68, 0x5E, 0xEB, 0x2F
                       };
            CryptoStream cryptoStream = new CryptoStream(output, algorithm.CreateDecryptor(), CryptoStreamMode.Write);

            cryptoStream.Write(data, 0, data.Length);
            // ToArray is read only after Close, because the last block is written during Close.
            cryptoStream.Close();

            byte[] result = output.ToArray();
            return result;
        }

        /// <summary>
        /// Both constructors only call EnsureInitialized, which has an empty body.
        /// </summary>
        internal class TestsWrapperResolver : Attribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [TestsWrapperResolver(typeof(ManagerSerializer<object>[]))]
            public TestsWrapperResolver(object argument)
            {
                Obdanix.MetaPiping.Project.Properties.AdvisorStatusProperty.EnsureInitialized();
            }
            internal class ManagerSerializer<T>
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public ManagerSerializer()
                {

                    Obdanix.MetaPiping.Project.Properties.AdvisorStatusProperty.EnsureInitialized();
                }
                internal static bool InsertError()
                {
                    return true;
                }
                internal static bool TestError()
                {
                    return false;
                }
            }
        }
        // Members the callers use and no file holds; hidden flags decode nothing and say false.
        internal static bool PushWrapper(int offset)
        {
            return false;
        }

        internal static SymmetricAlgorithm InitWrapper()
        {
            return Aes.Create();
        }

        // Folds the bytes into one block of the algorithm InitWrapper gives.
        internal static byte[] ChangeWrapper(byte[] data)
        {
            byte[] block = new byte[16];
            for (int i = 0; i < data.Length; i++)
                block[i % block.Length] ^= data[i];
            return block;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ExcludeObject()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CloneObject()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] CloneWrapper()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] SortWrapper()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] AwakeWrapper()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] ReadWrapper()
        {
            return null;
        }
        /// <summary>
        /// Each of these byte-array methods returns { 1, 2 } on both branches. The constant
        /// condition does not change the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[]
            RunWrapper()
        {
            const string serializer = "{11111-22222-30001-00001}";
            if (serializer.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] GetWrapper()
        {
            const string serializer = "{11111-22222-30001-00002}";
            if (serializer.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[]
            RemoveWrapper()
        {
            const string serializer = "{11111-22222-40001-00001}";
            if (serializer.Length > 0)

            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] ExcludeWrapper()
        {
            const string serializer = "{11111-22222-40001-00002}";
            if (serializer.Length > 0)

            {

                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] InstantiateWrapper()
        {
            const string serializer = "{11111-22222-50001-00001}";
            if (serializer.Length > 0)

            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] ReflectWrapper()
        {
            const string serializer = "{11111-22222-50001-00002}";
            if (serializer.Length > 0)

            {

                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] IncludeWrapper()
        {
            const string serializer = "{11111-22222-60001-00001}";
            if (serializer.Length > 0)

            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PrintObject()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] PatchWrapper()
        {
            const string serializer = "{11111-22222-60001-00002}";
            if (serializer.Length > 0)

            {

                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckObject()
        {
            return false;
        }
        /// <summary>
        /// Encrypts UTF-16 text and returns it as Base64. The IV is derived from the password
        /// through ChangeWrapper, so that result must have the block size of the algorithm
        /// InitWrapper returns, or setting IV throws. The same password always gives the same IV.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string WriteWrapper(string text, string password)
        {
            var textBytes = Encoding.Unicode.GetBytes(text);
            byte[] input = textBytes;
            // placeholder key
            byte[]
            key = new byte[32];
            byte[]
            iv = ChangeWrapper(System.Text.Encoding.Unicode.GetBytes(password));
            System.IO.MemoryStream output = new System.IO.MemoryStream();
            SymmetricAlgorithm algorithm = InitWrapper();
            algorithm.Key = key;
            algorithm.IV = iv;
            CryptoStream cryptoStream = new CryptoStream(output, algorithm.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(input, 0, input.Length);
            cryptoStream.Close();
            // The result can be reversed only with the same key and the same derived IV.
            return Convert.ToBase64String(output.ToArray());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DescriptorSerializer()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReadObject()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CustomizeObject()
        {
            return false;
        }
    }
}
