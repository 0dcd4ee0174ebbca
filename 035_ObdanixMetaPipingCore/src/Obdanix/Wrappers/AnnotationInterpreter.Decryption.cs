using System;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Obdanix.Wrappers
{
    partial class AnnotationInterpreter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PostIssuer(string text)
        {
            // The text is expected to be Base64 of UTF-16 (Encoding.Unicode) bytes. Invalid Base64
            // throws FormatException.
            Byte[] ObjectAsBytes = Convert.FromBase64String(text);
            return Encoding.Unicode.GetString(ObjectAsBytes, 0, ObjectAsBytes.Length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static uint CallIssuer(uint value)
        {
            // The argument is ignored. The result is always the length of the literal, so it is
            // the same for every input.
            return (uint)"{11111-22222-10009-11112}".Length;
        }
        /// <summary>
        /// Returns the file path an assembly was loaded from, trying three routes in turn. Returns
        /// an empty string if none of them names an existing file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeIssuer(object assembly)
        {
            try
            {
                // Location is empty for assemblies loaded from a byte array, so File.Exists fails
                // and the next route is tried.
                if (File.Exists(((Assembly)assembly).Location))
                    return ((Assembly)assembly).Location;
            }
            catch { }
            try
            {
                if (File.Exists(((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "")))
                    return ((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "");
            }
            catch { }
            try
            {
                // Reads Location through reflection so that objects which are not Assembly but
                // expose a Location property are also accepted.
                if (File.Exists(assembly.GetType().GetProperty("Location").GetValue(assembly, null).ToString()))
                    return assembly.GetType().GetProperty("Location").GetValue(assembly, null).ToString();
            }
            catch { }
            // Failures in every route are swallowed, so callers must handle the empty result
            // rather than an exception.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SearchIssuer(string path)
        {
            // Reads the whole file into memory.
            byte[] oFileBytes;
            using (FileStream oFile = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int oFileBytesIndex = 0;
                long fileLength = oFile.Length;
                // The length is cast to int, so files over int.MaxValue bytes overflow this count.
                int remaining = (int)fileLength;
                oFileBytes = new byte[remaining];
                // Stream.Read may return fewer bytes than asked for, so it is called in a loop
                // until the buffer is full.
                while (remaining > 0)
                {
                    int ReadCount = oFile.Read(oFileBytes, oFileBytesIndex, remaining);
                    oFileBytesIndex += ReadCount;
                    remaining -= ReadCount;
                }
            }
            return oFileBytes;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] CloneIssuer(byte[] data)
        {
            // Decrypts by writing ciphertext through a decrypting CryptoStream into memory. The
            // caller must pass data produced with the same algorithm, key and IV.
            MemoryStream oEncClearBytes = new MemoryStream();
            SymmetricAlgorithm sa = LoginIssuer();
            sa.Key = new byte[32];
            sa.IV = new byte[16];
            CryptoStream oCrClearStream = new CryptoStream(oEncClearBytes, sa.CreateDecryptor(), CryptoStreamMode.Write);
            oCrClearStream.Write(data, 0, data.Length);
            // Close flushes the final block and removes padding. A padding mismatch throws
            // CryptographicException at this point.
            oCrClearStream.Close();
            var oClearBytes = oEncClearBytes.ToArray();
            return oClearBytes;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] CompareIssuer() { return null; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] GetIssuer() { return null; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] ComputeIssuer() { return null; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] ValidateIssuer() { return null; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] CollectIssuer() 
        {
            const string t = "{11111-22222-30001-00001}";
            if (t.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] NewIssuer() 
        {
            const string t = "{11111-22222-30001-00002}";
            if (t.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] DeleteIssuer() 
        {
            const string t = "{11111-22222-40001-00001}";
            if (t.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] AssetIssuer() 
        {
            const string t = "{11111-22222-40001-00002}";
            if (t.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] CalculateIssuer() 
        {
            const string t = "{11111-22222-50001-00001}";
            if (t.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] InstantiateIssuer() 
        {
            const string t = "{11111-22222-50001-00002}";
            if (t.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] ChangeIssuer() 
        {
            const string t = "{11111-22222-60001-00001}";
            if (t.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] VerifyIssuer() 
        {
            const string t = "{11111-22222-60001-00002}";
            if (t.Length > 0)
            {
                return new byte[] { 1, 2 };
            }
            return new byte[] { 1, 2 };
        }

        /// <summary>
        /// Encrypts UTF-16 text and returns Base64. The IV comes from CheckIssuer applied to
        /// ivSource, so it must return exactly the algorithm's block size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PublishIssuer(string clearText, string ivSource)
        {
            byte[] BytesToBeEncrypted = Encoding.Unicode.GetBytes(clearText);
            byte[] ClearBytes = BytesToBeEncrypted;
            byte[] bb = new byte[32];
            // CheckIssuer is expected to return 16 bytes. Any other length makes the IV setter
            // throw.
            byte[] ss = CheckIssuer(Encoding.Unicode.GetBytes(ivSource));
            MemoryStream EncryptedBytes = new MemoryStream();
            SymmetricAlgorithm SA = LoginIssuer();
            SA.Key = bb;
            SA.IV = ss;
            CryptoStream EncStream = new CryptoStream(EncryptedBytes, SA.CreateEncryptor(), CryptoStreamMode.Write);
            EncStream.Write(ClearBytes, 0, ClearBytes.Length);
            // Close writes the padded final block. Reading EncryptedBytes before this would give
            // truncated output.
            EncStream.Close();
            string ThisString = Convert.ToBase64String(EncryptedBytes.ToArray());
            return ThisString;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AnnotationInterpreter()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TestMock()
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EnableMock()
        {
            return false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DisableMock()
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SortMock()
        {
            return false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CountMock()
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PublishMock()
        {
            return false;
        }
        internal class PredicatePoolStatus : System.Attribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [PredicatePoolStatus(typeof(ComparatorFacadeWrapper<Object>[]))]
            public PredicatePoolStatus(object value)
            {
                // Both constructors only call Initialize, which has an empty body.
                Resolver.SingletonInterpreter.Initialize();
            }
            internal class ComparatorFacadeWrapper<T>
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public ComparatorFacadeWrapper()
                {
                    Resolver.SingletonInterpreter.Initialize();
                }
                
                internal static bool AwakeRepository()
                {
                    return true;
                }
                
                internal static bool InterruptRepository()
                {
                    return false;
                }
            }
        }
    }
}
