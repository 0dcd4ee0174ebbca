/*
 * Turns an embedded manifest resource into a cached byte table on first use, then returns UTF-16
 * strings read from that table by offset. While the table is empty, the whole resource is read, a
 * 16-byte IV is built from the assembly's public key token and folded into a 32-byte key, the data
 * goes through a CBC decryptor when m is -1, and the bytes are XORed word by word with a
 * keystream. The result is stored in _InterceptorProduct for later calls. Each lookup reads a
 * 4-byte length at offset m and the string bytes right after it.
 */
namespace Obdanix.PipeStress.MetaPiping.Messages
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;

    internal partial class ClassIssuerMessage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string RemoveAlgo(int m)
        {
            // The table is built only while _InterceptorProduct is empty; once it is filled, calls
            // go straight to the lookup at the end.
            if (_InterceptorProduct.Length == 0)
            {
                var reader = new BinaryReader(typeof(ClassIssuerMessage).Assembly.GetManifestResourceStream("a5e6dd45-1da8-49cd-b4a8-31549493e127"));
                reader.BaseStream.Position = 0L;
                // Reads the entire stream from position 0; the int cast limits resources to
                // int-sized lengths.
                var data = reader.ReadBytes((int)reader.BaseStream.Length);

                // Placeholder key and IV.
                var key = new byte[32];
                var iv = new byte[16];

                var token = typeof(ClassIssuerMessage).Assembly.GetName().GetPublicKeyToken();
                // A token exists only for a strong-named assembly; without one the IV keeps its
                // initial bytes.
                if (token != null && token.Length > 0)
                {
                    // The eight token bytes go to the odd IV indexes 1, 3, up to 15, and the even
                    // indexes keep their initial value.
                    iv[1] = token[0];
                    iv[3] = token[1];
                    iv[5] = token[2];
                    iv[7] = token[3];
                    iv[9] = token[4];
                    iv[11] = token[5];
                    iv[13] = token[6];
                    iv[15] = token[7];
                }

                // Only the first 16 key bytes are combined with the IV; bytes 16 to 31 are not
                // touched here.
                for (var i = 0; i < iv.Length; i++)
                {
                    key[i] = (byte)(key[i] ^ iv[i]);
                }

                if (m == -1)
                {
                    var algorithm = PostAlgo();
                    algorithm.Mode = CipherMode.CBC;
                    var transform = algorithm.CreateDecryptor(key, iv);
                    var output = new MemoryStream();
                    var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                    cryptoStream.Write(data, 0, data.Length);
                    // FlushFinalBlock processes the last block; without it the decryptor would
                    // hold back the final bytes.
                    cryptoStream.FlushFinalBlock();
                    _InterceptorProduct = output.ToArray();
                    output.Close();
                    cryptoStream.Close();
                    reader.Close();
                    data = _InterceptorProduct;
                }

                // Data is handled as little-endian 32-bit words, and a partial last word counts as
                // one extra block. For example, 10 bytes give remainder 2 and blockCount 3, and
                // the last block covers bytes 8 and 9.
                var remainder = data.Length % 4;
                var blockCount = data.Length / 4;
                var result = new byte[data.Length];
                var keyWords = key.Length / 4;
                var state = 0u;
                if (remainder > 0)
                {
                    blockCount++;
                }

                for (var block = 0; block < blockCount; block++)
                {
                    var offset = block * 4;
                    // The 32-byte key holds eight words, so key words repeat every eight blocks.
                    var keyOffset = (block % keyWords) * 4;
                    var keyWord = (uint)key[keyOffset + 3] << 24 | (uint)key[keyOffset + 2] << 16 | (uint)key[keyOffset + 1] << 8 | key[keyOffset];
                    var mask = 255u;
                    var shift = 0;
                    var isTail = block == blockCount - 1 && remainder > 0;
                    uint dataWord;

                    // state carries over between blocks, so each block's keystream depends on
                    // every earlier block and blocks must be processed in order.
                    state += keyWord;
                    if (isTail)
                    {
                        dataWord = 0u;
                        for (var i = 0; i < remainder; i++)
                        {
                            if (i > 0)
                            {
                                dataWord <<= 8;
                            }

                            // Tail bytes are read backwards from the end, which puts byte
                            // data.Length-remainder in the low byte, the same order used for full
                            // words.
                            dataWord |= data[data.Length - (1 + i)];
                        }
                    }
                    else
                    {
                        dataWord = (uint)data[offset + 3] << 24 | (uint)data[offset + 2] << 16 | (uint)data[offset + 1] << 8 | data[offset];
                    }

                    // a, b, c and d come only from constants and are the same in every block, so
                    // the mix depends only on seed.
                    var seed = state;
                    var mixed = seed;
                    var a = 505852138u;
                    var c = 653551760u;
                    var d = 1158119543u;
                    a = a << 4 | a >> 28;
                    var b = (uint)(a ^ 18446744072421836055ul);
                    var e = (c << 4 | c >> 28) ^ a;
                    c = (e & 2863311530u) >> 1 | (e & 1431655765u) << 1;
                    var divisor = (uint)(5124d / d + d);
                    // A zero divisor is stepped down to uint.MaxValue so the division below never
                    // divides by zero.
                    if (divisor == 0u)
                    {
                        divisor--;
                    }

                    d = (uint)(8.93996076e+08 + a) / divisor + 893996076u;
                    mixed ^= mixed << 13;
                    mixed += b;
                    mixed ^= mixed << 11;
                    mixed += c;
                    mixed ^= mixed >> 17;
                    mixed += d;
                    mixed = ((b << 11) + a ^ c) + mixed;
                    state = seed + mixed;

                    var value = state ^ dataWord;
                    if (isTail)
                    {
                        for (var i = 0; i < remainder; i++)
                        {
                            if (i > 0)
                            {
                                mask <<= 8;
                                shift += 8;
                            }

                            // Only the tail's real bytes are written; mask and shift move up one
                            // byte per index.
                            result[offset + i] = (byte)((value & mask) >> shift);
                        }
                    }
                    else
                    {
                        result[offset] = (byte)(value & 255u);
                        result[offset + 1] = (byte)((value & 65280u) >> 8);
                        result[offset + 2] = (byte)((value & 16711680u) >> 16);
                        result[offset + 3] = (byte)((value & 4278190080u) >> 24);
                    }
                }

                _InterceptorProduct = result;
            }

            // The length prefix is read outside the try, so an out-of-range m throws here instead
            // of returning empty.
            var length = BitConverter.ToInt32(_InterceptorProduct, m);
            try
            {
                var bytes = new byte[length];
                // If RateCreator returns false, bytes stays zero-filled and the result is length/2
                // NUL characters.
                if (RateCreator())
                {
                    Array.Copy(_InterceptorProduct, m + 4, bytes, 0, length);
                }

                // Encoding.Unicode is UTF-16 little-endian, so the prefix counts bytes: a prefix
                // of 6 yields 3 characters.
                return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            catch
            {
                // A negative length, or a range past the end of the table, throws inside the try
                // and becomes an empty string.
                return string.Empty;
            }
        }
    }
}
