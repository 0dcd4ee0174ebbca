using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.Treeview.Wrappers
{
    internal partial class FacadeRule
    {
        private const string TableResourceName = "849b0874-e635-43b5-ab47-003a25217d5d";

        [MethodImpl(MethodImplOptions.NoInlining)]
		internal static string RunBase(int e)
		{
			// The table loads on the first call. The argument doubles as the load mode, so only a
			// first call with -1 takes the CBC decryption path.
			if (FacadeRule._TagRule.Length == 0)
			{
				FacadeRule.LoadTable(e);
			}
            byte[] table = FacadeRule._TagRule;
            int offset = e;
			// A little-endian Int32 byte count sits at the offset, and the UTF-16 text follows it.
			// Example: a length of 6 means 3 characters, read from offset+4 to offset+9.
			int length = BitConverter.ToInt32(table, offset);
			byte[] buffer;
			try
			{
				buffer = new byte[length];
				FacadeRule.FillBridge();
				if (FacadeRule.SortBridge())
				{
					Array.Copy(FacadeRule._TagRule, offset + 4, buffer, 0, length);
				}
				return Encoding.Unicode.GetString(buffer, 0, buffer.Length);
			}
			catch
			{
				return "";
			}
		}

		private static void LoadTable(int e)
		{
			Assembly assembly = typeof(FacadeRule).Assembly;
			BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream(TableResourceName));
			reader.BaseStream.Position = 0L;
			byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

			byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_32_BYTES_LONG_00");
			byte[] iv = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");

			byte[] token = assembly.GetName().GetPublicKeyToken();
			if (token != null && token.Length > 0)
			{
				// This assumes an 8-byte token. Token bytes overwrite the odd IV positions 1, 3,
				// …, 15.
				for (int i = 0; i < 8; i++)
				{
					iv[i * 2 + 1] = token[i];
				}
			}

			// Only the first 16 key bytes, the IV's length, are mixed with the IV. Bytes 16 to 31
			// stay as given.
			for (int i = 0; i < iv.Length; i++)
			{
				key[i] = (byte)(key[i] ^ iv[i]);
			}

			if (e == -1)
			{
				SymmetricAlgorithm algorithm = FacadeRule.PopBase();
				algorithm.Mode = CipherMode.CBC;
				ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
				MemoryStream output = new MemoryStream();
				CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
				crypto.Write(data, 0, data.Length);
				crypto.FlushFinalBlock();
				FacadeRule._TagRule = output.ToArray();
				output.Close();
				crypto.Close();
				reader.Close();
				data = FacadeRule._TagRule;
			}

			// Unmasking always runs, either on the CBC output or on the raw resource.
			FacadeRule._TagRule = FacadeRule.Unmask(data, key);
		}

		private static byte[] Unmask(byte[] data, byte[] key)
		{
			// Data is processed as little-endian 4-byte words with the key words cycled. The
			// running state carries each word into the next, so blocks must be handled in order.
			// Example: 10 bytes gives 3 blocks with a 2-byte tail.
			int tail = data.Length % 4;
			int blockCount = data.Length / 4;
			byte[] result = new byte[data.Length];
			int keyWords = key.Length / 4;
			uint state = 0u;
			if (tail > 0)
			{
				blockCount++;
			}

			for (int block = 0; block < blockCount; block++)
			{
				int keyOffset = block % keyWords * 4;
				int offset = block * 4;
				uint keyWord = FacadeRule.ReadWord(key, keyOffset);
				bool partial = block == blockCount - 1 && tail > 0;
				uint dataWord = 0u;

				state += keyWord;
				if (partial)
				{
					for (int i = 0; i < tail; i++)
					{
						if (i > 0)
						{
							dataWord <<= 8;
						}
						// Tail bytes are read backwards from the end of the data, then written
						// forward from the block offset.
						dataWord |= data[data.Length - (1 + i)];
					}
				}
				else
				{
					dataWord = FacadeRule.ReadWord(data, offset);
				}

				state += FacadeRule.MixWord(state);
				uint plain = state ^ dataWord;

				if (partial)
				{
					uint mask = 255u;
					int shift = 0;
					for (int i = 0; i < tail; i++)
					{
						if (i > 0)
						{
							mask <<= 8;
							shift += 8;
						}
						result[offset + i] = (byte)((plain & mask) >> shift);
					}
				}
				else
				{
					result[offset] = (byte)(plain & 255u);
					result[offset + 1] = (byte)((plain & 65280u) >> 8);
					result[offset + 2] = (byte)((plain & 16711680u) >> 16);
					result[offset + 3] = (byte)((plain & 4278190080u) >> 24);
				}
			}
			return result;
		}

		private static uint ReadWord(byte[] bytes, int index)
		{
			return (uint)bytes[index + 3] << 24 | (uint)bytes[index + 2] << 16 | (uint)bytes[index + 1] << 8 | bytes[index];
		}

		private static uint MixWord(uint value)
		{
			unchecked
			{
				// These values depend only on constants. Only the value passed in varies the
				// result.
				uint rotated = 1551638232u << 4 | 1551638232u >> 28;
				uint first = (uint)(rotated ^ 18446744072421836055ul);
				uint seed = 356623018u;
				uint swapped = (seed << 4 | seed >> 28) ^ rotated;
				uint second = (swapped & 2863311530u) >> 1 | (swapped & 1431655765u) << 1;
				uint divisor = (uint)(5124d / 1477807429u + 1477807429u);
				uint third = (uint)(8.93996076e+08 + rotated) / divisor + 893996076u;

				uint result = value;
				result ^= result << 13;
				result += first;
				result ^= result << 11;
				result += second;
				result ^= result >> 17;
				result += third;
				return (((first << 11) + rotated) ^ second) + result;
			}
		}
	}
}
