/*
 * Decrypts an embedded resource once into a cached byte table, builds a second cached table from a
 * value taken from the assembly, and then reports whether a four-byte index read from the first
 * table points at an entry equal to 128 in the second. Both tables live in static fields, so later
 * calls skip the setup work.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Obdanix.Metapiping.Analysis.Annotations
{
	internal partial class PrinterPage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetIssuer(int b)
		{
			int index = 0;
			// An empty table means it has not been loaded yet, so the resource is read and
			// decrypted only on the first call.
			if (_AttrPage.Length == 0)
			{
				Assembly assembly = typeof(PrinterPage).Assembly;
				BinaryReader binaryReader = new BinaryReader(assembly.GetManifestResourceStream("4b5e3013-90d4-482f-8b88-10be5fc68a0f"));
				binaryReader.BaseStream.Position = 0L;
				byte[] data = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
				byte[] key = new byte[32];
				byte[] iv = new byte[16];
				byte[] token = assembly.GetName().GetPublicKeyToken();
				// The token's bytes fill only the odd IV positions; without a token the IV keeps
				// its initial bytes.
				if (token != null && token.Length > 0)
				{
					iv[1] = token[0];
					iv[3] = token[1];
					iv[5] = token[2];
					iv[7] = token[3];
					iv[9] = token[4];
					iv[11] = token[5];
					iv[13] = token[6];
					iv[15] = token[7];
				}
				SymmetricAlgorithm symmetricAlgorithm = ConnectIssuer();
				symmetricAlgorithm.Mode = CipherMode.CBC;
				ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateDecryptor(key, iv);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
				cryptoStream.Write(data, 0, data.Length);
				cryptoStream.FlushFinalBlock();
				_AttrPage = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				binaryReader.Close();
			}
			if (_ContextPage.Length == 0)
			{
				_ContextPage = InsertIssuer(NewIssuer(typeof(PrinterPage).Assembly).ToString());
			}
			try
			{
				// Reads bytes b through b+3 as an Int32 in machine byte order; if any of those
				// offsets is out of range, index stays 0.
				byte[] buffer = new byte[4];
				buffer[0] = _AttrPage[b];
				buffer[1] = _AttrPage[b + 1];
				buffer[2] = _AttrPage[b + 2];
				buffer[3] = _AttrPage[b + 3];
				index = BitConverter.ToInt32(buffer, 0);
			}
			catch
			{
			}
			// A failed lookup is swallowed as well, so any error ends in false.
			try
			{
				if (_ContextPage[index] == 128)
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}
	}
}
