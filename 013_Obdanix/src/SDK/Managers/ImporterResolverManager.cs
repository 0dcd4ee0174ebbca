/*
 * Gathers helpers for loading assemblies and handling data. They resolve an assembly's file path
 * through several fallbacks, read a whole file into memory, and decrypt or encrypt bytes through
 * the symmetric algorithm that AwakeRecord supplies. Many of the other members return fixed
 * values. Static constructors across the program call its ForgotRecord, and WorkerIteratorQueue
 * builds resource names from its HiddenString and InstantiateRecord.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.SDK.Managers
{
    internal partial class ImporterResolverManager
    {
        /// <summary>
        /// Tries three sources in turn and returns the first path that exists as a file, or "" when
        /// none does. Each try has its own catch, so a failed cast or a throwing property just
        /// moves on to the next. An assembly loaded from a byte array has an empty Location, so it
        /// falls through to the CodeBase step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DeleteRecord(object aAssembly)
        {
            try
            {
                bool flag = File.Exists(((Assembly)aAssembly).Location);
                if (flag)
                {
                    return ((Assembly)aAssembly).Location;
                }
            }
            catch
            {
            }
            try
            {
                bool flag3 = File.Exists(((Assembly)aAssembly).GetName().CodeBase.ToString().Replace("file:///", ""));
                if (flag3)
                {
                    return ((Assembly)aAssembly).GetName().CodeBase.ToString().Replace("file:///", "");
                }
            }
            catch
            {
            }
            try
            {
                // Reads a public Location property by reflection on the object's runtime type, so
                // this step works for any object that has one, not only an Assembly.
                bool flag5 = File.Exists(aAssembly.GetType().GetProperty("Location").GetValue(aAssembly, null).ToString());
                if (flag5)
                {
                    return aAssembly.GetType().GetProperty("Location").GetValue(aAssembly, null).ToString();
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Opens with FileShare.Read, so other readers may open the file meanwhile but writers are
        /// refused, and loops because Read may return fewer bytes than asked. The length is cast to
        /// int, so a file longer than int.MaxValue bytes does not fit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] FillRecord(string aPath)
        {
            byte[] result;
            using (FileStream fileStream = new FileStream(aPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int num = 0;
                long length = fileStream.Length;
                int num2 = (int)length;
                byte[] array = new byte[num2];
                while (num2 > 0)
                {
                    int num3 = fileStream.Read(array, num, num2);
                    num += num3;
                    num2 -= num3;
                }
                result = array;
            }
            return result;
        }

        /// <summary>
        /// Decrypts by writing the input through a decrypting CryptoStream into memory. Close
        /// writes out the final block, so ToArray has to come after it, and a wrong key or damaged
        /// data typically surfaces as a CryptographicException from Close.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] InvokeRecord(byte[] aData)
        {
            MemoryStream memoryStream = new MemoryStream();
            SymmetricAlgorithm symmetricAlgorithm = AwakeRecord();
            // placeholder key
            symmetricAlgorithm.Key = new byte[32];
            // placeholder initialisation vector
            symmetricAlgorithm.IV = new byte[16];
            CryptoStream cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(aData, 0, aData.Length);
            cryptoStream.Close();
            byte[] array = memoryStream.ToArray();
            return array;
        }

        /// <summary>
        /// This and the five methods below return null and read no state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] ViewRecord()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] ConcatRecord()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] CalcRecord()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] CompareRecord()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] ListRecord()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] NewRecord()
        {
            return null;
        }

        /// <summary>
        /// Both branches build the same new two-byte array {1, 2}, so the result never depends on
        /// aHex and each call returns a fresh array the caller may change; the five methods below
        /// follow the same pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] CountRecord()
        {
            string aHex = "{11111-22222-40001-00001}";
            bool flag = aHex.Length > 0;
            byte[] result;
            if (flag)
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            else
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] CreateRecord()
        {
            string aHex = "{11111-22222-40001-00002}";
            bool flag = aHex.Length > 0;
            byte[] result;
            if (flag)
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            else
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] GetRecord()
        {
            string aHex = "{11111-22222-50001-00001}";
            bool flag = aHex.Length > 0;
            byte[] result;
            if (flag)
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            else
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] CheckRecord()
        {
            string aHex = "{11111-22222-50001-00002}";
            bool flag = aHex.Length > 0;
            byte[] result;
            if (flag)
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            else
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] TestRecord()
        {
            string aHex = "{11111-22222-60001-00001}";
            bool flag = aHex.Length > 0;
            byte[] result;
            if (flag)
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            else
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] InterruptRecord()
        {
            string aHex = "{11111-22222-60001-00002}";
            bool flag = aHex.Length > 0;
            byte[] result;
            if (flag)
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            else
            {
                result = new byte[]
                {
                1,
                2
                };
            }
            return result;
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of aValue and returns Base64, with the IV taken from
        /// InstantiateRecord applied to aKey's UTF-16 bytes. Setting IV throws unless its length
        /// equals the algorithm's block size, so this works only when InstantiateRecord returns
        /// that many bytes. Base64 turns every 3 bytes into 4 characters, so 16 bytes of output
        /// become 24 characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string VisitRecord(string aValue, string aKey)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(aValue);
            byte[] destinationArray = bytes;
            // placeholder key
            byte[] array = new byte[32];
            byte[] array2 = InstantiateRecord(Encoding.Unicode.GetBytes(aKey));
            MemoryStream memoryStream = new MemoryStream();
            SymmetricAlgorithm symmetricAlgorithm = AwakeRecord();
            symmetricAlgorithm.Key = array;
            symmetricAlgorithm.IV = array2;
            CryptoStream cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(destinationArray, 0, destinationArray.Length);
            cryptoStream.Close();
            return Convert.ToBase64String(memoryStream.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImporterResolverManager()
        {
        }

        /// <summary>
        /// Fixed results: InterruptPrinter, DeletePrinter and ValidatePrinter return true, and the
        /// other three return false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InterruptPrinter()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RatePrinter()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DeletePrinter()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ManagePrinter()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidatePrinter()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ExcludePrinter()
        {
            return false;
        }

        internal static bool VerifySingleton()
        {
            return true;
        }

        internal static bool CancelSingleton()
        {
            return false;
        }

        /// <summary>
        /// A nested attribute whose own constructor carries MappingInfo, passing typeof an array of
        /// the closed generic PoolInfo&lt;object&gt;; the constructor does not use aInstance.
        /// </summary>
        internal class MappingInfo : Attribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [MappingInfo(typeof(MappingInfo.PoolInfo<object>[]))]
            public MappingInfo(object aInstance)
            {
            }

            /// <summary>
            /// Runs ForgotRecord the first time MappingInfo is used, including when reflection
            /// creates an instance of the attribute.
            /// </summary>
            static MappingInfo()
            {
                ForgotRecord();
            }

            internal class PoolInfo<T>
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public PoolInfo()
                {
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool PostTest()
                {
                    return true;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool InitTest()
                {
                    return true;
                }

                /// <summary>
                /// Each closed type such as PoolInfo&lt;object&gt; or PoolInfo&lt;int&gt; has its
                /// own static constructor, so ForgotRecord runs once for each type argument used.
                /// </summary>
                static PoolInfo()
                {
                    ForgotRecord();
                }
            }
        }
    }
}
