using System;
using System.Security;
using System.Security.Cryptography;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;
using Obdanix.Schemes;
using Obdanix.Aster.MetaPiping.Database;

using Obdanix.Aster.MetaPiping.Importers;



namespace Obdanix.Aster.MetaPiping.Polices
{
    internal partial class CandidateIdentifier
    {
        /// <summary>
        /// Decodes Base64 text whose bytes are UTF-16LE, two bytes per character. Malformed Base64
        /// throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static string SelectAnnotation(string m)
        {
            byte[] q = System.Convert.FromBase64String(m);
            string u = System.Text.Encoding.Unicode.GetString(q, 0, q.Length);
            return u;
        }
        /// <summary>
        /// Ignores its argument and always returns the length of the literal, which is 25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static uint PrepareAnnotation(uint m)
        {
            return (uint)"{11111-22222-10009-11112}".Length;
        }

        /// <summary>
        /// Tries three ways to find the file behind an assembly and returns the first path that
        /// exists on disk. Returns an empty string when none does; each attempt swallows its own
        /// exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object DefineAnnotation(object m)
        {
            try
            {
                // Location is empty for assemblies loaded from a byte array, so File.Exists fails
                // here and the next attempt runs.
                if (System.IO.File.Exists(((System.Reflection.Assembly)m).Location))
                    return ((System.Reflection.Assembly)m).Location;
            }
            catch { }

            try
            {
                if (System.IO.File.Exists(((System.Reflection.Assembly)m).GetName().CodeBase.ToString().Replace("file:///", "")))
                    return ((System.Reflection.Assembly)m).GetName().CodeBase.ToString().Replace("file:///", "");
            }
            catch { }

            try
            {
                // Reads Location through reflection, so this also works when m is not typed as
                // Assembly, as long as it has such a property.
                if (System.IO.File.Exists(m.GetType().GetProperty("Location").GetValue(m, null).ToString()))
                    return m.GetType().GetProperty("Location").GetValue(m, null).ToString();
            }
            catch { }

            return "";
        }

        /// <summary>
        /// Reads a whole file into memory. Other readers may share it, but writers cannot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static byte[] SortAnnotation(string m)
        {
            byte[] q;
            using (System.IO.FileStream r = new System.IO.FileStream(m, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                int t = 0;
                // The cast limits files to int.MaxValue bytes; a longer length overflows the cast.
                int remaining = (int)r.Length;
                q = new byte[remaining];
                // Stream.Read may return fewer bytes than asked, so the loop repeats until the
                // buffer is full. If the file shrinks while being read, Read returns 0 and the
                // loop never ends.
                while (remaining > 0)
                {
                    int w = r.Read(q, t, remaining);
                    t += w;
                    remaining -= w;
                }
            }
            return q;
        }
        /// <summary>
        /// Decrypts a whole buffer with the algorithm from ReflectAnnotation. The 32-byte key and
        /// 16-byte IV set here must match the sizes that algorithm accepts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static byte[] ReadAnnotation(byte[] m)
        {
            System.IO.MemoryStream z = new System.IO.MemoryStream();
            SymmetricAlgorithm aa = ReflectAnnotation();
            aa.Key = new byte[32];
            aa.IV = new byte[16];
            System.Security.Cryptography.CryptoStream ab = new System.Security.Cryptography.CryptoStream(z, aa.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            ab.Write(m, 0, m.Length);
            // Close flushes the final block and removes the padding. Reading the MemoryStream
            // before this would miss the last block.
            ab.Close();
            byte[] ac = z.ToArray();
            return ac;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private byte[] AwakeAnnotation()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private byte[] NewAnnotation()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private byte[] CollectAnnotation()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private byte[] CompareAnnotation()
        {
            return null;
        }

        /// <summary>
        /// Always returns the same two bytes; the constant check has the same result on both
        /// branches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private byte[] ManageAnnotation()
        {
            const string r = "{11111-22222-30001-00001}";
            if (r.Length > 0)
                return new byte[] { 1, 2 };
            else
                return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private byte[] DestroyAnnotation()
        {
            const string r = "{11111-22222-30001-00002}";
            if (r.Length > 0)
                return new byte[] { 1, 2 };
            else
                return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal byte[] ResolveAnnotation()
        {
            const string r = "{11111-22222-40001-00001}";
            if (r.Length > 0)
                return new byte[] { 1, 2 };
            else
                return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal byte[] LogoutAnnotation()
        {
            const string r = "{11111-22222-40001-00002}";
            if (r.Length > 0)
                return new byte[] { 1, 2 };
            else
                return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal byte[] InterruptAnnotation()
        {
            const string r = "{11111-22222-50001-00001}";
            if (r.Length > 0)
                return new byte[] { 1, 2 };
            else
                return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal byte[] ListAnnotation()
        {
            const string r = "{11111-22222-50001-00002}";
            if (r.Length > 0)
                return new byte[] { 1, 2 };
            else
                return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal byte[] DisableAnnotation()
        {
            const string r = "{11111-22222-60001-00001}";
            if (r.Length > 0)
                return new byte[] { 1, 2 };
            else
                return new byte[] { 1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal byte[] LoginAnnotation()
        {
            const string r = "{11111-22222-60001-00002}";
            if (r.Length > 0)
                return new byte[] { 1, 2 };
            else
                return new byte[] { 1, 2 };
        }

        /// <summary>
        /// Encrypts the UTF-16LE bytes of m and returns the result as Base64. The IV comes from
        /// RateAnnotation applied to n, so the same m and n always give the same output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static string GetAnnotation(string m, string n)
        {

            byte[] q = System.Text.Encoding.Unicode.GetBytes(m);
            byte[] r = q;
            byte[] s = new byte[32];
            byte[] t = RateAnnotation(System.Text.Encoding.Unicode.GetBytes(n));
            System.IO.MemoryStream u = new System.IO.MemoryStream();
            System.Security.Cryptography.SymmetricAlgorithm v = ReflectAnnotation();
            v.Key = s;
            // Setting IV throws CryptographicException unless RateAnnotation returns exactly the
            // algorithm's block size in bytes.
            v.IV = t;
            System.Security.Cryptography.CryptoStream w = new System.Security.Cryptography.CryptoStream(u, v.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            w.Write(r, 0, r.Length);
            // Closing before ToArray flushes the padded final block into u.
            w.Close();
            return System.Convert.ToBase64String(u.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool WriteMethod()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool EnableMethod()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool CheckMethod()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool MapMethod()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool CalcMethod()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool InterruptMethod()
        {
            return false;
        }

        /// <summary>
        /// Attribute whose constructor only runs EnsureInitialized. It marks itself with an array
        /// type of its nested generic class.
        /// </summary>
        internal class GlobalIdentifier : System.Attribute
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [GlobalIdentifier(typeof(ConsumerIdentifier<object>[]))]
            public GlobalIdentifier(object m) { ObjectExporterSchema.EnsureInitialized(); }

            /// <summary>
            /// Both constructors call EnsureInitialized, so creating any instance runs that hook
            /// first.
            /// </summary>
            internal class ConsumerIdentifier<T>
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                public ConsumerIdentifier() { ObjectExporterSchema.EnsureInitialized(); }

                internal static bool InsertMethod()
                {
                    return true;
                }

                internal static bool DisableMethod()
                {
                    return false;
                }
            }
        }




    }
}
