/*
 * Converts between text and Base64 cipher text, reads and decrypts files, and finds the file
 * behind an assembly. VisitReponse turns Base64 into UTF-16 text, and RegisterDecorator goes the
 * other way: it encodes UTF-16, encrypts with the algorithm from RunReponse and an IV made by
 * RateReponse, then Base64-encodes. ViewReponse finds a path, SetupDecorator reads that file whole
 * and CountDecorator decrypts the bytes, so these three can be chained in that order. Static
 * readonly string fields hold named texts, and the nested attribute types call
 * ValDatabaseConfig.EnsureInitialized when they are built.
 */
using System;
using Obdanix.MetaPiping.Project;
using devDept.Geometry;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Obdanix.MetaPiping.Draw;
using System.IO;
using System.Windows.Controls;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Obdanix.MetaPiping.Selection;

namespace Obdanix.MetaPiping.Conception.Configurations
{
    internal partial class ParamsDatabaseConfig
    {
        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string VisitReponse(string encoded)
        {
            // FromBase64String throws FormatException on text that is not valid Base64;
            // Encoding.Unicode is UTF-16 little-endian, so two bytes make one character, e.g. 8
            // decoded bytes give a 4-character string.
            var bytes = System.Convert.FromBase64String(encoded);
            return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The argument is ignored; the result is the character count of the literal, 25 for
        /// "{11111-22222-10009-11112}" (5+5+5+5 digits, 3 dashes, 2 braces).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static uint ConcatReponse(uint value)
        {
            return (uint)"{11111-22222-10009-11112}".Length;
        }

        /// <summary>
        /// Tries three ways of finding a path that File.Exists confirms, stopping at the first hit.
        /// Each try has its own catch, so a failed cast, a null CodeBase or a missing property only
        /// moves on to the next try. The empty string comes back when none of them names an
        /// existing file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ViewReponse(object assembly)
        {
            try
            {
                if (File.Exists(((Assembly)assembly).Location))
                {
                    return ((Assembly)assembly).Location;
                }
            }
            catch { }
            try
            {
                if (File.Exists(((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "")))
                {
                    return ((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "");
                }
            }
            catch { }
            try
            {
                // Covers objects that are not an Assembly but have a readable Location property,
                // read through reflection.
                if (File.Exists(assembly.GetType().GetProperty("Location").GetValue(assembly).ToString()))
                {
                    return assembly.GetType().GetProperty("Location").GetValue(assembly).ToString();
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Reads the whole file into one array, with the size taken from the stream length. The
        /// cast to int limits files to int.MaxValue bytes. FileShare.Read lets other readers keep
        /// the file open at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static byte[] SetupDecorator(string path)
        {
            byte[] data;
            using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                var offset = 0;
                int remaining = (int)stream.Length;
                data = new byte[remaining];
                // Stream.Read may return fewer bytes than asked for, so the loop advances offset
                // and shrinks remaining until the array is full.
                while (remaining > 0)
                {
                    int read = stream.Read(data, offset, remaining);
                    offset += read;
                    remaining -= read;
                }
            }

            return data;
        }

        /// <summary>
        /// Decrypts by writing the cipher bytes through a decrypting CryptoStream into a
        /// MemoryStream. The key and IV sizes, 32 and 16 bytes, must suit the algorithm or the
        /// setters throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static byte[] CountDecorator(byte[] data)
        {
            var memory = new System.IO.MemoryStream();
            var algorithm = RunReponse();
            algorithm.Key = new byte[32];
            algorithm.IV = new byte[16];
            var crypto = new System.Security.Cryptography.CryptoStream(memory, algorithm.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            crypto.Write(data, 0, data.Length);
            // Close flushes the final block and strips its padding, so calling ToArray before it
            // would lose the last block. MemoryStream.ToArray still works after the stream is
            // closed.
            crypto.Close();
            byte[] result = memory.ToArray();

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] SortDecorator()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] CollectDecorator()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] PublishDecorator()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] LoginDecorator()
        {
            return null;
        }

        /// <summary>
        /// Each call builds a new two-byte array, so callers may change the result without
        /// affecting later calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] InitDecorator()
        {
            var bytes = new byte[2]
            {
                0x01,
                0x02
            };

            return bytes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] PushDecorator()
        {
            {
                byte[] bytes = new byte[2];
                bytes[0] = 0x01;
                bytes[1] = 0x02;

                return bytes;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] ResolveDecorator()
        {
            {
                // The literal is non-empty, so the first branch is the one taken. Both branches
                // give a fresh array holding 0x01, 0x02, as do the five methods below that follow
                // the same shape.
                string marker = "{11111-22222-40001-00001}";
                if (marker.Length > 0)
                {
                    var bytes = new byte[2]
                {
                    0x01,
                    0x02
                };

                    return bytes;
                }
                else
                {
                    return new byte[2]
                        {
                    0x01,
                    0x02
                        };
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] CallDecorator()
        {
            {
                string marker = "{11111-22222-40001-00002}";
                if (marker.Length > 0)
                {
                    var bytes = new byte[2]
                {
                    0x01,
                    0x02
                };

                    return bytes;
                }
                else
                {
                    return new byte[2]
                        {
                    0x01,
                    0x02
                        };
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] DestroyDecorator()
        {
            {
                string marker = "{11111-22222-50001-00001}";
                if (marker.Length > 0)
                {
                    var bytes = new byte[2]
                {
                    0x01,
                    0x02
                };

                    return bytes;
                }
                else
                {
                    return new byte[2]
                        {
                    0x01,
                    0x02
                        };
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] FindDecorator()
        {
            {
                string marker = "{11111-22222-50001-00002}";
                if (marker.Length > 0)
                {
                    var bytes = new byte[2]
                {
                    0x01,
                    0x02
                };

                    return bytes;
                }
                else
                {
                    return new byte[2]
                        {
                    0x01,
                    0x02
                        };
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] DisableDecorator()
        {
            {
                string marker = "{11111-22222-60001-00001}";
                if (marker.Length > 0)
                {
                    var bytes = new byte[2]
                {
                    0x01,
                    0x02
                };

                    return bytes;
                }
                else
                {
                    return new byte[2]
                        {
                    0x01,
                    0x02
                        };
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] InsertDecorator()
        {
            {
                string marker = "{11111-22222-60001-00002}";
                if (marker.Length > 0)
                {
                    var bytes = new byte[2]
                {
                    0x01,
                    0x02
                };

                    return bytes;
                }
                else
                {
                    return new byte[2]
                        {
                    0x01,
                    0x02
                        };
                }
            }
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of text and returns them as Base64, the reverse of
        /// CountDecorator followed by VisitReponse. For example, "ab" is 4 bytes; with PKCS7
        /// padding, the SymmetricAlgorithm default, and a 16-byte block matching the IV length,
        /// this gives 16 cipher bytes, which Base64 writes as 24 characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string RegisterDecorator(string text, string ivSource)
        {
            var plainBytes = System.Text.Encoding.Unicode.GetBytes(text);
            var input = plainBytes;
            var key = new byte[32];
            // The IV is derived from the UTF-16 bytes of ivSource, so the same ivSource always
            // gives the same IV. Its length has to match the algorithm's block size for the IV
            // setter to accept it.
            var iv = RateReponse(System.Text.Encoding.Unicode.GetBytes(ivSource));
            using (var memory = new System.IO.MemoryStream())
            {
                var algorithm = RunReponse();
                algorithm.Key = key;
                algorithm.IV = iv;
                // The CryptoStream must be closed before memory is read, so that the padded final
                // block is written.
                var crypto = new System.Security.Cryptography.CryptoStream(memory, algorithm.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
                crypto.Write(input, 0, input.Length);
                crypto.Close();
                return System.Convert.ToBase64String(memory.ToArray());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParamsDatabaseConfig()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DeleteProduct()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SetProduct()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ExcludeProduct()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CloneProduct()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PrintProduct()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckProduct()
        {
            return false;
        }


        // The hidden-string table, its cipher and its caches are not in the project: the string
        // method has the called signature only and gives the empty string (nothing is decoded).
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string HiddenString(int id)
        {
            return "";
        }

        static SymmetricAlgorithm RunReponse() { return null; }

        internal static byte[] RateReponse(byte[] data) { return null; }

        static byte[] getterDecorator = new byte[0];

        static byte[] methodDecorator = new byte[0];

        // Hidden strings the pages read by name; their text is not in the project.
        internal static readonly string Beam_Section = "";
        internal static readonly string Consistent = "";
        internal static readonly string DefaultUnitsConfig = "";
        internal static readonly string EnableRngBlkEdge = "";
        internal static readonly string PreventOpacity = "";
        internal static readonly string ScriptStarting = "";
        internal static readonly string SomeLightSettingsConfig = "";
        internal static readonly string argument_range = "";
        internal static readonly string database = "";
        internal static readonly string defaultDecSize2 = "";
        internal static readonly string directionUp = "";
        internal static readonly string eggPointsRectangular = "";
        internal static readonly string eggPointsSpherical = "";
        internal static readonly string error = "";
        internal static readonly string evariableSpringRate = "";
        internal static readonly string fileCaptionsLabel = "";
        internal static readonly string localname = "";
        internal static readonly string lowerWindowWidth = "";
        internal static readonly string message = "";
        internal static readonly string no1stOpacity = "";
        internal static readonly string normalSettingsConfig = "";
        internal static readonly string number = "";
        internal static readonly string someDarksettings = "";
        internal static readonly string subdomainunit = "";

        #endregion

        /// <summary>
        /// An attribute whose constructor ignores its argument and only runs
        /// ValDatabaseConfig.EnsureInitialized. It carries itself, with a Type argument naming an
        /// array of its own nested generic class, which is legal because attribute arguments may be
        /// types.
        /// </summary>
        internal class ResolverVisitorStatus : Attribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [ParamsDatabaseConfig.ResolverVisitorStatus(typeof(ParamsDatabaseConfig.ResolverVisitorStatus.GlobalReaderSerializer<object>[]))]
            public ResolverVisitorStatus(object value)
            {
                ValDatabaseConfig.EnsureInitialized();
            }

            /// <summary>
            /// Constructing any closed form of this class also runs
            /// ValDatabaseConfig.EnsureInitialized first. The two static methods return fixed
            /// values.
            /// </summary>
            internal class GlobalReaderSerializer<T>
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public GlobalReaderSerializer()
                {
                    ValDatabaseConfig.EnsureInitialized();
                }

                internal static bool CustomizeMock()
                {
                    return true;
                }

                internal static bool ConcatMock()
                {
                    return false;
                }
            }
        }
    }
}
