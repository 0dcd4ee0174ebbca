/*
 * Decodes a blob stored as a manifest resource once, caches it in _MessageMethod, and then returns
 * UTF-16 strings kept in it as length-prefixed records found by offset b. On first use it builds a
 * key and IV from the assembly's public key token. When b is -1 it also decrypts the data with a
 * CBC cipher from FindInvocation. It then runs a word-wise keystream XOR pass over the data. Later
 * calls only read records from the cached buffer, so whichever call runs first decides whether the
 * cipher step ran.
 */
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
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string CallInvocation(int b)
        {
            // An empty cache starts the one-time decode; after it, calls go straight to the record
            // read.
            if (_MessageMethod.Length == 0)
            {
                Assembly assembly = typeof(IdentifierValueState).Assembly;
                BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream("4f3877bf-2a0e-4c1d-9a53-4ea7335f930c"));
                reader.BaseStream.Position = 0L;
                byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

                // Key placeholder.
                byte[] key = new byte[32];
                // Initialization vector placeholder.
                byte[] iv = new byte[16];

                // The eight token bytes fill IV positions 1, 3, …, 15, and the even positions stay
                // zero. A null or empty token leaves the IV as it is.
                byte[] token = assembly.GetName().GetPublicKeyToken();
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

                // The loop stops at iv.Length, so only the first 16 of the key's 32 bytes are
                // XORed with the IV, and bytes 16 to 31 are unchanged.
                for (int n = 0; n < iv.Length; n++)
                {
                    key[n] = (byte)(key[n] ^ iv[n]);
                }

                // Only b == -1 runs the cipher step, and its output replaces data for the XOR pass
                // below.
                if (b == -1)
                {
                    SymmetricAlgorithm algorithm = FindInvocation();
                    algorithm.Mode = CipherMode.CBC;
                    ICryptoTransform transform = algorithm.CreateDecryptor(key, iv);
                    MemoryStream memoryStream = new MemoryStream();
                    CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
                    cryptoStream.Write(data, 0, data.Length);
                    // FlushFinalBlock handles the last block and strips padding before the output
                    // is taken from memoryStream.
                    cryptoStream.FlushFinalBlock();
                    _MessageMethod = memoryStream.ToArray();
                    memoryStream.Close();
                    cryptoStream.Close();
                    reader.Close();
                    data = _MessageMethod;
                }

                // For example, 10 bytes give blockCount 2 and remainder 2, so blockCount becomes 3
                // and the third block covers the last 2 bytes.
                int remainder = data.Length % 4;
                int blockCount = data.Length / 4;
                byte[] decoded = new byte[data.Length];
                int keyWords = key.Length / 4;
                uint state = 0u;
                uint keyWord = 0u;
                uint dataWord = 0u;
                if (remainder > 0)
                {
                    blockCount++;
                }

                for (int block = 0; block < blockCount; block++)
                {
                    // keyWords is 8, so key words repeat every 8 blocks. Each word is read
                    // little-endian from four key bytes.
                    int keyIndex = block % keyWords;
                    int offset = block * 4;
                    uint keyOffset = (uint)(keyIndex * 4);
                    keyWord = (uint)key[keyOffset + 3u] << 24 | (uint)key[keyOffset + 2u] << 16 | (uint)key[keyOffset + 1u] << 8 | key[keyOffset];
                    uint mask = 255u;
                    int shift = 0;
                    bool partial = block == blockCount - 1 && remainder > 0;

                    // The tail is gathered backwards. With remainder 2, dataWord is data[len-1] <<
                    // 8 | data[len-2], so its low byte comes from the earlier of the two.
                    if (partial)
                    {
                        dataWord = 0u;
                        state += keyWord;
                        for (int tail = 0; tail < remainder; tail++)
                        {
                            if (tail > 0)
                            {
                                dataWord <<= 8;
                            }
                            dataWord |= data[data.Length - (1 + tail)];
                        }
                    }
                    else
                    {
                        // state adds keyWord in both branches before mixing, so each block's
                        // keystream depends on every block before it.
                        state += keyWord;
                        uint dataOffset = (uint)offset;
                        dataWord = (uint)data[dataOffset + 3u] << 24 | (uint)data[dataOffset + 2u] << 16 | (uint)data[dataOffset + 1u] << 8 | data[dataOffset];
                    }

                    // The constants below come out the same on every block, and only seed changes.
                    // mixed combines seed with them through xorshift-style steps.
                    uint seed = state;
                    uint rotated = 1493218839u;
                    rotated = rotated << 4 | rotated >> 28;
                    uint first = (uint)(rotated ^ 18446744072421836055ul);
                    uint second = 583251105u;
                    uint swapped = (second << 4 | second >> 28) ^ rotated;
                    uint lowBits = swapped & 1431655765u;
                    swapped &= 2863311530u;
                    second = swapped >> 1 | lowBits << 1;
                    uint third = 1923573631u;
                    uint divisor = (uint)(5124d / third + third);
                    third = (uint)(8.93996076e+08 + rotated) / divisor + 893996076u;
                    uint mixed = seed;
                    mixed ^= mixed << 13;
                    mixed += first;
                    mixed ^= mixed << 11;
                    mixed += second;
                    mixed ^= mixed >> 17;
                    mixed += third;
                    mixed = ((first << 11) + rotated ^ second) + mixed;
                    state = seed + mixed;

                    // value is the data word XORed with the new state, which also carries into the
                    // next block.
                    uint value = state ^ dataWord;
                    if (partial)
                    {
                        // Tail bytes go forward from offset, one byte lane at a time, low byte
                        // first. With remainder 2, offset is len-2, so each byte returns to the
                        // position it was read from.
                        for (int position = 0; position < remainder; position++)
                        {
                            if (position > 0)
                            {
                                mask <<= 8;
                                shift += 8;
                            }
                            decoded[offset + position] = (byte)((value & mask) >> shift);
                        }
                    }
                    else
                    {
                        decoded[offset] = (byte)(value & 255u);
                        decoded[offset + 1] = (byte)((value & 65280u) >> 8);
                        decoded[offset + 2] = (byte)((value & 16711680u) >> 16);
                        decoded[offset + 3] = (byte)((value & 4278190080u) >> 24);
                    }
                }

                _MessageMethod = decoded;
            }

            // A record is a 4-byte length read by BitConverter at b, followed by that many bytes
            // of UTF-16 text. This read sits outside the try, so a bad offset throws to the
            // caller.
            int length = BitConverter.ToInt32(_MessageMethod, b);
            try
            {
                byte[] buffer = new byte[length];
                // When InstantiateCandidate returns false, the buffer stays zeroed and decodes to
                // length/2 NUL characters.
                if (InstantiateCandidate())
                {
                    Array.Copy(_MessageMethod, b + 4, buffer, 0, length);
                }
                return Encoding.Unicode.GetString(buffer, 0, buffer.Length);
            }
            catch
            {
                // Any exception inside the try, such as a negative length or a copy past the end,
                // returns an empty string.
                return "";
            }
        }
    }
}
