using System;
using System.Data;
using System.Reflection;
using Obdanix.PostProcessing.Pools;
using Obdanix.Helper;

using Obdanix.PostProcessing.Database;

using Obdanix.MetaPiping.Core;
using System.Runtime.CompilerServices;



namespace Obdanix.PostProcessing.Instances
{
	partial class AuthenticationPolicyInstance
	{
		/// <summary>
		/// Decodes Base64 text whose bytes are UTF-16LE, the same encoding PrintReg uses before
		/// encrypting, so input must be valid Base64 or FormatException is thrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string CompareReg(string encoded)
		{
			byte[] bytes = Convert.FromBase64String(encoded);
			return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		public AuthenticationPolicyInstance()
		{
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		private static uint SearchReg(uint value)
		{
			// The argument is ignored; the result is always the length of the literal, so every
			// call returns the same value.
			return Convert.ToUInt32("{11111-22222-10009-11112}".Length);
		}



		/// <summary>
		/// Marker attribute whose constructor and nested type constructor only touch
		/// PropertyClassEntry, which runs that class's static constructor before anything else.
		/// </summary>
		internal class ExceptionWrapperPolicy : Attribute
		{

			[MethodImpl(MethodImplOptions.NoInlining)]
			[ExceptionWrapperPolicy(typeof(IdentifierInterpreter<object>[]))]
			public ExceptionWrapperPolicy(object e)
			{
				PropertyClassEntry.Initialize();
			}
			internal class IdentifierInterpreter<T>
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				public IdentifierInterpreter()
				{
					PropertyClassEntry.Initialize();
				}

				internal static bool ValidatePredicate()
				{
					return true;
				}

				internal static bool CreatePredicate()
				{
					return false;
				}
			}
		}


		/// <summary>
		/// Tries three ways to find the file behind an assembly-like object and returns the first
		/// path that exists on disk, or an empty string when none does.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ValidateReg(object assembly)
		{
		

			// Each attempt has its own catch so a failure here, such as a non-Assembly argument or
			// a dynamic assembly, still lets the next attempt run.
			try
			{
				if (System.IO.File.Exists(((Assembly)assembly).Location))
				{
					return ((Assembly)assembly).Location;
				}
			}

			catch { }

			try
			{
				// CodeBase is a URI; stripping the scheme prefix turns it into a plain local path
				// that File.Exists can check.
				if (System.IO.File.Exists(((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "")))
				{
					return ((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "");
				}
			}

			catch { }

			try
			{
				// Read through reflection so any object exposing a Location property works, not
				// only Assembly.
				if (System.IO.File.Exists(assembly.GetType().GetProperty("Location").GetValue(assembly, null).ToString()))
				{
					return assembly.GetType().GetProperty("Location").GetValue(assembly, null).ToString();
				}
			}

			catch { }


			return "";
		}

		/// <summary>
		/// Reads a whole file into memory; opened with FileShare.Read so other readers are not
		/// blocked while it is open.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static byte[] CalculateReg(string path)
		{
			byte[] buffer;

			using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
			{
				int offset = 0;
				long length = stream.Length;
				// Convert.ToInt32 throws OverflowException for files of 2 GB or more, since a byte
				// array is indexed by int.
				int remaining = Convert.ToInt32(length);
				buffer = new Byte[remaining];

				// Stream.Read may return fewer bytes than asked for, so reading loops until the
				// expected count has arrived.
				while (remaining > 0)
				{
					int read = stream.Read(buffer, offset, remaining);
					offset += read; remaining -= read;
				}
			}



			return buffer;
		}


		/// <summary>
		/// Decrypts data with the algorithm from InsertReg and returns the plain bytes; it must use
		/// the same key and IV as the side that encrypted the data.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static byte[] RemoveReg(byte[] data)
		{
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			System.Security.Cryptography.SymmetricAlgorithm algorithm = InsertReg();
			algorithm.Key = new byte[32];
			algorithm.IV = new byte[] { 0x21, 0x5D, 0xD9, 0x07, 0x43, 0x7E, 0x62, 0xFC, 0x0B, 0x6D, 0x09, 0xBF, 0x4C, 0x87, 0x47, 0x04, };
			System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(output, algorithm.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
			cryptoStream.Write(data, 0, data.Length);
			// Closing the CryptoStream flushes the final block and removes padding; reading output
			// before this would lose the tail.
			cryptoStream.Close();


			byte[] result = output.ToArray();
			return result;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] ResetReg()
		{
			return null;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] ReadReg()
		{
			return null;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] PushReg()
		{
			return null;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] InvokeReg()
		{
			return null;
		}


		/// <summary>
		/// Each of these marker methods returns the same two-byte array { 1, 2 } on both branches,
		/// whatever the marker string holds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] ForgotReg()
		{
			String marker = "{11111-22222-30001-00001}";

			if (marker.Length > 0)
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
			else
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] InstantiateReg()
		{
			String marker = "{11111-22222-30001-00002}";

			if (marker.Length > 0)
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
			else
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] FillReg()
		{
			String marker = "{11111-22222-40001-00001}";

			if (marker.Length > 0)
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
			else
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] ExcludeReg()
		{
			String marker = "{11111-22222-40001-00002}";

			if (marker.Length > 0)
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
			else
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] InitReg()
		{
			String marker = "{11111-22222-50001-00001}";

			if (marker.Length > 0)
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
			else
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] StartReg()
		{
			String marker = "{11111-22222-50001-00002}";

			if (marker.Length > 0)
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
			else
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] VisitReg()
		{
			String marker = "{11111-22222-60001-00001}";

			if (marker.Length > 0)
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
			else
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] DeleteReg()
		{
			String marker = "{11111-22222-60001-00002}";

			if (marker.Length > 0)
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
			else
			{
				byte[] bytes = new byte[2];
				bytes[0] = Convert.ToByte(1);
				bytes[1] = Convert.ToByte(2);
				return bytes;
			}
		}


		/// <summary>
		/// Encrypts UTF-16LE text and returns it as Base64; the IV is derived from ivSource through
		/// PatchReg, so the same ivSource must be used to decrypt.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string PrintReg(string text, string ivSource)
		{
			byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes(text);
			Byte[] input = plainBytes;

			Byte[] key = new byte[32];

			// PatchReg must produce exactly as many bytes as the algorithm's block size, or the IV
			// setter throws.
			Byte[] iv = PatchReg(System.Text.Encoding.Unicode.GetBytes(ivSource));
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			System.Security.Cryptography.SymmetricAlgorithm algorithm = InsertReg();
			algorithm.Key = key;
			algorithm.IV = iv;
			System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(output, algorithm.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
			cryptoStream.Write(input, 0, input.Length);
			// Close before ToArray so the padded final block is written into output.
			cryptoStream.Close();

			return Convert.ToBase64String(output.ToArray());
		}



		/// <summary>
		/// These constant predicates always return the value shown and read no state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool LogoutSchema()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ConnectSchema()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AssetSchema()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool OrderSchema()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool PublishSchema()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool CallSchema()
		{
			return false;
		}
	}
}
