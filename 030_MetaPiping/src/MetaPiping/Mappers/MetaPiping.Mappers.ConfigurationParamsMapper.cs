using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace MetaPiping.Mappers
{
	internal partial class ConfigurationParamsMapper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ConcatMapper(int e)
		{
			// The table is built once and cached; the first call that finds it empty builds it,
			// whatever e is.
			if (_Interceptor.Length == 0)
			{
				BinaryReader binaryReader = new BinaryReader(typeof(ConfigurationParamsMapper).Assembly.GetManifestResourceStream("bc56f82c-c410-4544-9d26-ef860100de73"));
				binaryReader.BaseStream.Position = 0L;
				byte[] bytes = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);

				byte[] key = new byte[32];
				byte[] iv = new byte[16];

				byte[] token = typeof(ConfigurationParamsMapper).Assembly.GetName().GetPublicKeyToken();
				// Only odd IV positions take token bytes, and the token must have at least eight.
				// With no token the IV stays all zero.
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
				// Only the first 16 of the 32 key bytes are mixed with the IV; the rest keep their
				// zero start.
				for (int i = 0; i < iv.Length; i++)
				{
					key[i] = (byte)(key[i] ^ iv[i]);
				}

				// The CBC pass runs only when the first call passes -1; any other first value
				// sends the raw resource bytes straight to the word pass.
				if (e == -1)
				{
					SymmetricAlgorithm symAlg = CreateMapper();
					symAlg.Mode = CipherMode.CBC;
					ICryptoTransform decryptor = symAlg.CreateDecryptor(key, iv);
					MemoryStream memoryStream = new MemoryStream();
					CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write);
					cryptoStream.Write(bytes, 0, bytes.Length);
					cryptoStream.FlushFinalBlock();
					_Interceptor = memoryStream.ToArray();
					memoryStream.Close();
					cryptoStream.Close();
					binaryReader.Close();
					bytes = _Interceptor;
				}

				int remainder = bytes.Length % 4;
				int blockCount = bytes.Length / 4;
				byte[] array = new byte[bytes.Length];
				int keyWordCount = key.Length / 4;
				uint state = 0u;
				uint keyWord = 0u;
				uint dataWord = 0u;
				// A short tail counts as one more block. For 10 bytes that gives two full words
				// plus one of 2 bytes.
				if (remainder > 0)
				{
					blockCount++;
				}
				for (int block = 0; block < blockCount; block++)
				{
					int keyIndex = block % keyWordCount;
					int offset = block * 4;
					uint keyOffset = (uint)(keyIndex * 4);
					keyWord = (uint)key[keyOffset + 3u] << 24 | (uint)key[keyOffset + 2u] << 16 | (uint)key[keyOffset + 1u] << 8 | key[keyOffset];
					uint mask = 255u;
					int shift = 0;
					bool partialBlock = block == blockCount - 1 && remainder > 0;

					if (partialBlock)
					{
						dataWord = 0u;
						state += keyWord;
						for (int j = 0; j < remainder; j++)
						{
							if (j > 0)
							{
								dataWord <<= 8;
							}
							// Tail bytes are read from the end of the buffer backwards, unlike the
							// little-endian full words.
							dataWord |= bytes[bytes.Length - (1 + j)];
						}
					}
					else
					{
						state += keyWord;
						uint dataOffset = (uint)offset;
						dataWord = (uint)bytes[dataOffset + 3u] << 24 | (uint)bytes[dataOffset + 2u] << 16 | (uint)bytes[dataOffset + 1u] << 8 | bytes[dataOffset];
					}

					uint previous = state;
					uint a = 122806505u;
					uint b;
					uint w = state;
					uint c = 1050628027u;
					uint d = 766280307u;
					a = a << 4 | a >> 28;
					b = (uint)(a ^ 18446744072421836055ul);
					uint high = (c << 4 | c >> 28) ^ a;
					uint low = high & 1431655765u;
					high &= 2863311530u;
					c = high >> 1 | low << 1;
					uint divisor = (uint)(5124d / d + d);
					if (divisor == 0u)
					{
						divisor--;
					}
					d = (uint)(8.93996076e+08 + a) / divisor + 893996076u;
					w ^= w << 13;
					w += b;
					w ^= w << 11;
					w += c;
					w ^= w >> 17;
					w += d;
					w = ((b << 11) + a ^ c) + w;
					// State carries across blocks, so each word depends on every earlier key word.
					state = previous + w;

					if (partialBlock)
					{
						uint value = state ^ dataWord;
						for (int j = 0; j < remainder; j++)
						{
							if (j > 0)
							{
								mask <<= 8;
								shift += 8;
							}
							array[offset + j] = (byte)((value & mask) >> shift);
						}
					}
					else
					{
						uint value = state ^ dataWord;
						array[offset] = (byte)(value & 255u);
						array[offset + 1] = (byte)((value & 65280u) >> 8);
						array[offset + 2] = (byte)((value & 16711680u) >> 16);
						array[offset + 3] = (byte)((value & 4278190080u) >> 24);
					}
				}
				_Interceptor = array;
			}

			// Each entry is a 4-byte little-endian length followed by that many UTF-16 bytes. An
			// offset out of range throws here, outside the try.
			int number = BitConverter.ToInt32(_Interceptor, e);
			try
			{
				byte[] bytes2 = new byte[number];
				Array.Copy(_Interceptor, e + 4, bytes2, 0, number);
				return Encoding.Unicode.GetString(bytes2, 0, bytes2.Length);
			}
			catch
			{
			}
			// A bad or negative length lands here as an empty string.
			return "";
		}
	}
}
