using Microsoft.Win32;
using Obdanix.Services;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text;

namespace Obdanix.MetaPiping.Me101.Collections
{
    internal partial class AuthenticationManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string CalculateInterpreter(string input)
        {
            // Expects Base64 text whose bytes are UTF-16LE. A malformed Base64 string throws
            // FormatException. An odd byte count leaves a trailing byte that decodes to a
            // replacement character.
            byte[] byteArray = System.Convert.FromBase64String(input);
            return Encoding.Unicode.GetString(byteArray, 0, byteArray.Length);
        }

        /// <summary>
        /// Ignores its argument. The result is always the length of the fixed string, 24.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static uint CalcInterpreter(uint input)
        {
            string str = "{11111-22222-10009-11112}";
            return (uint)str.Length;
        }

        /// <summary>
        /// Tries three ways to find the on-disk path of a loaded assembly, in turn. Each step
        /// swallows its own exceptions, so a failure falls through to the next one. Returns an
        /// empty string when none of them names an existing file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DefineInterpreter(object value)
        {
            try
            {
                // Location is empty for an assembly loaded from a byte array, so File.Exists fails
                // and the next step runs.
                if (File.Exists(((Assembly)value).Location))
                {
                    return ((Assembly)value).Location;
                }
            }
            catch { }

            try
            {
                if (File.Exists((((Assembly)value).GetName().CodeBase).ToString().Replace("file:///", "")))
                {
                    return (((Assembly)value).GetName().CodeBase).ToString().Replace("file:///", "");
                }
            }
            catch { }

            try
            {
                // Reads "Location" through reflection so that any object exposing such a property
                // works, not only an Assembly.
                if (File.Exists(value.GetType().GetProperty("Location").GetValue(value, null).ToString()))
                {
                    return value.GetType().GetProperty("Location").GetValue(value, null).ToString();
                }
            }
            catch { }

            return "";
        }

        /// <summary>
        /// Reads a whole file into memory. Other readers may share it while it is open, but writers
        /// may not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static byte[] VisitInterpreter(string file)
        {
            byte[] array;
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int start = 0;

                long lTotalBufferSize = fs.Length;
                // The cast truncates files of 2 GB or more, so the buffer would come out the wrong
                // size.
                int iTotalBufferSize = (int)lTotalBufferSize;

                array = new byte[iTotalBufferSize];

                // Read may return fewer bytes than asked for, so the loop goes on until every byte
                // has arrived. If the file shrinks after Length is read, Read returns 0 and the
                // loop never ends.
                while (iTotalBufferSize > 0)
                {
                    int read = fs.Read(array, start, iTotalBufferSize);
                    start += read;
                    iTotalBufferSize -= read;
                }
            }

            return array;
        }

        /// <summary>
        /// Runs the input through the decryptor of the algorithm from SortInterpreter and returns
        /// the plain bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static byte[] WriteInterpreter(byte[] input)
        {
            MemoryStream msTmp = new MemoryStream();
            SymmetricAlgorithm sa = SortInterpreter();
            // 32-byte key placeholder
            sa.Key = new byte[32];
            // 16-byte IV placeholder
            sa.IV = new byte[16];
            CryptoStream csTmp = new CryptoStream(msTmp, sa.CreateDecryptor(), CryptoStreamMode.Write);
            csTmp.Write(input, 0, input.Length);
            // Close flushes the final block and checks the padding. Bad padding throws
            // CryptographicException here, not at Write.
            csTmp.Close();
            byte[] retval = msTmp.ToArray();
            return retval;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] SelectInterpreter()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] PrintInterpreter()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] ReflectInterpreter()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] AwakeInterpreter()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] UpdateInterpreter()
        {
            string value = "{11111-22222-30001-00001}";
            if (value.Length > 0)
            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] CollectInterpreter()
        {
            string value = "{11111-22222-30001-00002}";
            if (value.Length > 0)
            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] ManageInterpreter()
        {
            string value = "{11111-22222-40001-00001}";
            if (value.Length > 0)
            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] CallInterpreter()
        {
            string value = "{11111-22222-40001-00002}";
            if (value.Length > 0)
            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] SetInterpreter()
        {
            string value = "{11111-22222-50001-00001}";
            if (value.Length > 0)
            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] NewInterpreter()
        {
            string value = "{11111-22222-50001-00002}";
            if (value.Length > 0)
            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] DisableInterpreter()
        {
            string value = "{11111-22222-60001-00001}";
            if (value.Length > 0)
            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] PublishInterpreter()
        {
            string value = "{11111-22222-60001-00002}";
            if (value.Length > 0)
            {
                return new byte[] { 1, 2 };
            }

            return new byte[] { 1, 2 };
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of plainText and returns the result as Base64. The IV comes
        /// from hashing the UTF-16 bytes of value through ResolveInterpreter, so equal inputs
        /// always give equal output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string CountInterpreter(string plainText, string value)
        {
            byte[] txt = Encoding.Unicode.GetBytes(plainText);
            byte[] bytesText = txt;
            // 32-byte key placeholder
            byte[] bytesKey = new byte[32];
            // The IV must match the algorithm's block size, or the assignment below throws.
            byte[] bytesIV = ResolveInterpreter(Encoding.Unicode.GetBytes(value));
            MemoryStream msTmp = new MemoryStream();
            SymmetricAlgorithm sa = SortInterpreter();
            sa.Key = bytesKey;
            sa.IV = bytesIV;
            CryptoStream csTmp = new CryptoStream(msTmp, sa.CreateEncryptor(), CryptoStreamMode.Write);
            csTmp.Write(bytesText, 0, bytesText.Length);
            csTmp.Close();
            return Convert.ToBase64String(msTmp.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidatePool()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartPool()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PrintPool()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ChangePool()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StopPool()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CancelPool()
        {
            return false;
        }

        /// <summary>
        /// Attribute type whose constructor takes an object, so it can carry a type argument when
        /// applied.
        /// </summary>
        internal class DefinitionManager : Attribute
        {
            internal class FacadeAdapterMock<T>
            {
#pragma warning disable IDE1006 // Naming Styles
                [MethodImpl(MethodImplOptions.NoInlining)]
                public FacadeAdapterMock()
                {
                    PublisherExpressionService.Initialize();
                }
#pragma warning restore IDE1006 // Naming Styles

                internal static bool CreateTests()
                {
                    return true;
                }

                internal static bool AddTests()
                {
                    return false;
                }
            }

            /// <summary>
            /// Applies the attribute to its own constructor, with an array of a nested generic type
            /// as the argument.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            [AuthenticationManager.DefinitionManager(typeof(AuthenticationManager.DefinitionManager.FacadeAdapterMock<object>[]))]
#pragma warning disable IDE1006 // Naming Styles
            public DefinitionManager(object input)
            {
                PublisherExpressionService.Initialize();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AuthenticationManager()
#pragma warning restore IDE1006 // Naming Styles
        {
        }
    }
}
