using Obdanix.MetaStructure.Core.Dispatcher;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.MetaStructure.Core.States
{
  internal partial class IdentifierValueState
  {
        /// <summary>
        /// NoInlining keeps each member here a real call that the JIT will not fold into its
        /// callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string InterruptInvocation(string b)
        {
            // Throws FormatException on text that is not Base64. UTF-16LE takes two bytes per
            // character, so "QQBCAA==" gives 41 00 42 00, which is "AB".
            byte[] array = Convert.FromBase64String(b);
            return Encoding.Unicode.GetString(array, 0, array.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static uint PatchInvocation(uint b)
        {
            // Ignores b and returns the length of the literal, which is always 25.
            return (uint)"{11111-22222-10009-11112}".Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ChangeInvocation(object b)
    {
      // Tries three lookups in turn. Any exception, such as b not being an Assembly, falls through
      // to the next one. The result is an empty string when none of them names an existing file.
      try
      {
        if (System.IO.File.Exists(((Assembly)b).Location))
        {
          return ((Assembly)b).Location;
        }
      }
      catch
      {
      }
      try
      {
        if (File.Exists(((Assembly)b).GetName().CodeBase.ToString().Replace("file:///", "")))
        {
          return ((Assembly)b).GetName().CodeBase.ToString().Replace("file:///", "");
        }
      }
      catch
      {
      }
      try
      {
        // Reads Location through reflection, so any object with that property works, not only an
        // Assembly.
        if (System.IO.File.Exists(b.GetType().GetProperty("Location").GetValue(b, new object[0]).ToString()))
        {
          return b.GetType().GetProperty("Location").GetValue(b, new object[0]).ToString();
        }
      }
      catch
      {
      }

      return ("");
    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ResetInvocation(string b)
        {
            byte[] array;
            using (FileStream fileStream = new FileStream(b, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int num = 0;
                long length = fileStream.Length;
                // The file's length must fit in an int.
                int num2 = (int)length;
                array = new byte[num2];
                // Read may return fewer bytes than asked for, so the loop keeps going until the
                // buffer is full.
                while (num2 > 0)
                {
                    int num3 = fileStream.Read(array, num, num2);
                    num += num3;
                    num2 -= num3;
                }
            }
            return array;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ForgotInvocation(byte[] b)
        {
            MemoryStream memoryStream = new MemoryStream();

            SymmetricAlgorithm symmetricAlgorithm = FindInvocation();
            // Placeholder key material.
            symmetricAlgorithm.Key = new byte[32];
            // Key and IV lengths must suit the algorithm that FindInvocation returns.
            symmetricAlgorithm.IV = new byte[16];

            CryptoStream cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(b, 0, b.Length);
            // Close writes and checks the final padded block. ToArray still works on the closed
            // MemoryStream.
            cryptoStream.Close();

            byte[] result = memoryStream.ToArray();
            return result;
        }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private byte[] ReadInvocation()
    {
      return null;
    }

        [MethodImpl(MethodImplOptions.NoInlining)]
    private byte[] FillInvocation()
    {
      return null;
    }

        [MethodImpl(MethodImplOptions.NoInlining)]
    private byte[] AddInvocation()
    {
      return null;
    }

        [MethodImpl(MethodImplOptions.NoInlining)]
    private byte[] FlushInvocation()
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private byte[] InstantiateInvocation()
    {
      // Both branches give { 1, 2 }, so the marker string never changes the result.
      var marker = "{11111-22222-30001-00001}"; return marker.Length > 0 ? new byte[] { 1, 2 } : new byte[] { 1, 2 };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private byte[] ExcludeInvocation()
    {
      var marker = "{11111-22222-30001-00002}"; return marker.Length > 0 ? new byte[] { 1, 2 } : new byte[] { 1, 2 };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal byte[] AwakeInvocation()
    {
      var marker = "{11111-22222-40001-00001}"; return marker.Length > 0 ? new byte[] { 1, 2 } : new byte[] { 1, 2 };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal byte[] AssetInvocation()
    {
      var marker = "{11111-22222-40001-00002}"; return marker.Length > 0 ? new byte[] { 1, 2 } : new byte[] { 1, 2 };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal byte[] DestroyInvocation()
    {
      var marker = "{11111-22222-50001-00001}"; return marker.Length > 0 ? new byte[] { 1, 2 } : new byte[] { 1, 2 };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal byte[] CollectInvocation()
    {
      var marker = "{11111-22222-50001-00002}"; return marker.Length > 0 ? new byte[] { 1, 2 } : new byte[] { 1, 2 };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal byte[] ConnectInvocation()
    {
      var marker = "{11111-22222-60001-00001}"; return marker.Length > 0 ? new byte[] { 1, 2 } : new byte[] { 1, 2 };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal byte[] ResolveInvocation()
    {
      var marker = "{11111-22222-60001-00002}"; return marker.Length > 0 ? new byte[] { 1, 2 } : new byte[] { 1, 2 };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IdentifierValueState()
    {
    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ViewInvocation(string b, string e)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(b);
            byte[] array = bytes;
            // Placeholder key material.
            byte[] key = new byte[32];
            // The IV comes from e, so the same text with a different e gives different output.
            byte[] iV = DisableInvocation(Encoding.Unicode.GetBytes(e));
            MemoryStream memoryStream = new MemoryStream();
            SymmetricAlgorithm symmetricAlgorithm = FindInvocation();
            symmetricAlgorithm.Key = key;
            symmetricAlgorithm.IV = iV;
            CryptoStream cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(array, 0, array.Length);
            // Closing first writes the final padded block. Without it, the Base64 output would be
            // missing its tail.
            cryptoStream.Close();

            return Convert.ToBase64String(memoryStream.ToArray());
        }

        /// <summary>
        /// These return fixed values: true here, false from PatchCandidate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InstantiateCandidate()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PatchCandidate()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CallCandidate()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RunCandidate()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CollectCandidate()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool UpdateCandidate()
        {
            return false;
        }

        internal class HelperMethod : System.Attribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [HelperMethod(typeof(DescriptorPoolFilter<object>[]))]
            public HelperMethod(object b)
            {
                // Any use of this attribute's constructor runs RepositoryAlgoDispatcher's type
                // initializer first.
                RepositoryAlgoDispatcher.EnsureInitialized();
            }

            internal class DescriptorPoolFilter<T>
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public DescriptorPoolFilter()
                {
                    RepositoryAlgoDispatcher.EnsureInitialized();
                }

                internal static bool EnableStruct()
                {
                    return true;
                }

                internal static bool ReflectStruct()
                {
                    return false;
                }
            }
        }
    }
}
