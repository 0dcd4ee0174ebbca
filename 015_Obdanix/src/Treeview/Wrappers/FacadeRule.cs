/*
 * Looks up a yes/no flag for an integer offset. On first use, NewBase reads an embedded resource,
 * decrypts it with AES in CBC mode and caches the result in _ProductRule. It then reads four bytes
 * at the offset as an int and uses that int to index wrapperRule. The flag is true only when that
 * byte is 0x80.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Reflection;

namespace Obdanix.Treeview.Wrappers
{
    internal partial class FacadeRule
    {
		// Members the table readers use and no file holds: the tables start empty and nothing
		// here decodes them (the hidden-data rule of the build); the gates say false.
		private static byte[] _TagRule = new byte[0];
		private static byte[] _ProductRule = new byte[0];
		private static byte[] wrapperRule = new byte[0];

		private static SymmetricAlgorithm PopBase()
		{
			return Aes.Create();
		}

		private static void FillBridge()
		{
		}

		private static bool SortBridge()
		{
			return false;
		}

		private static string OrderBase(Assembly e)
		{
			return "";
		}

		private static byte[] SearchBase(string e)
		{
			return new byte[0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool NewBase(int e)
		{
			BinaryReader ReaderBase;
			byte[] TupleBase, _StackItems, _Warn, SortBase;
			SymmetricAlgorithm _TracePath;
			ICryptoTransform _ExtraData;
			MemoryStream _ValidationRules;
			CryptoStream _InvalidCode;
			int SignBase;

			bool _LogFile = false;

			byte[] ReverseBase;

			// The decrypted table is cached, so only calls that find it empty read and decrypt the
			// resource. No try guards this block, so a missing resource or failed decryption
			// throws out of NewBase.
			if (_ProductRule.Length == 0)
			{
				ReaderBase = new BinaryReader(typeof(FacadeRule).Assembly.GetManifestResourceStream("9b3ac37c-3693-4711-ba42-346acf1a4808"));
				ReaderBase.BaseStream.Position = 0L;
				TupleBase = ReaderBase.ReadBytes((int)ReaderBase.BaseStream.Length);

				_StackItems = new byte[32];
				_Warn = new byte[16];

				// The IV spreads the eight token bytes over odd positions 1 to 15, and the even
				// positions stay zero. For example, token byte 2 lands at IV[5]. A null or empty
				// token leaves the IV untouched.
				SortBase = typeof(FacadeRule).Assembly.GetName().GetPublicKeyToken();
				if (SortBase != null && SortBase.Length > 0)
				{
					_Warn[1] = SortBase[0];
					_Warn[3] = SortBase[1];
					_Warn[5] = SortBase[2];
					_Warn[7] = SortBase[3];
					_Warn[9] = SortBase[4];
					_Warn[11] = SortBase[5];
					_Warn[13] = SortBase[6];
					_Warn[15] = SortBase[7];
				}

				_TracePath = PopBase();
				_TracePath.Mode = CipherMode.CBC;
				_ExtraData = _TracePath.CreateDecryptor(_StackItems, _Warn);
				_ValidationRules = new MemoryStream();
				// A Write-mode CryptoStream decrypts into the memory stream, and FlushFinalBlock
				// handles the last block before ToArray.
				_InvalidCode = new CryptoStream(_ValidationRules, _ExtraData, CryptoStreamMode.Write);
				_InvalidCode.Write(TupleBase, 0, TupleBase.Length);
				_InvalidCode.FlushFinalBlock();
				_ProductRule = _ValidationRules.ToArray();
				_ValidationRules.Close();
				_InvalidCode.Close();
				ReaderBase.Close();
			}

			if (wrapperRule.Length == 0)
				wrapperRule = SearchBase(OrderBase(typeof(FacadeRule).Assembly).ToString());

			// If the read below fails, SignBase keeps 0 and index 0 is checked.
			SignBase = 0;

			try
			{
				ReverseBase = new byte[4];

				// The offset e must lie in 0 to Length-4. For example, e=8 reads bytes 8 to 11,
				// and BitConverter uses machine byte order.
				ReverseBase[0] = _ProductRule[e + 0];
				ReverseBase[1] = _ProductRule[e + 1];
				ReverseBase[2] = _ProductRule[e + 2];
				ReverseBase[3] = _ProductRule[e + 3];

				SignBase = BitConverter.ToInt32(ReverseBase, 0);


			}
			catch { }

			// An index outside wrapperRule is caught and leaves the result false.
			try
			{
				 if (	     wrapperRule[SignBase] == 0x80 ) 
						         _LogFile = true;
			}
			catch { }
			return _LogFile;
		}
	}
}
