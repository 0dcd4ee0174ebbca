using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.Factories
{
    /// <summary>
    /// Provides functionality for reading the strings stored in the assembly's embedded data resource.
    /// </summary>
    /// <remarks>The factory extracts and decodes the embedded resource once, caches the result, and reads
    /// string values from it by offset. This class is intended for internal use within the namespace.</remarks>
    internal partial class CallbackOrderFactory
    {
        /// <summary>
        /// Retrieves the string value associated with the specified callback order tag from the current assembly's
        /// embedded resource.
        /// </summary>
        /// <remarks>This method is intended for internal use and relies on specific embedded resources and
        /// encryption keys in the current assembly. It may not succeed if the expected resource is missing or if the
        /// assembly has been modified.</remarks>
        /// <param name="e">The callback order tag identifying which value to retrieve. This tag is the offset of the
        /// value in the decoded resource data.</param>
        /// <returns>The string value corresponding to the specified callback order tag. Returns an empty string if the value
        /// cannot be retrieved.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string OrderTag(int e)
        {
            /* If it has already performed these steps, skip it */
            if (_InitializerProducer.Length == 0)
            {
                Assembly assembly = typeof(CallbackOrderFactory).Assembly;
                BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream("15eba246-f300-459f-a626-d60992343532"));
                reader.BaseStream.Position = 0L;
                byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

                byte[] key = new byte[32];
                byte[] iv = new byte[16];

                byte[] token = typeof(CallbackOrderFactory).Assembly.GetName().GetPublicKeyToken();
                // The eight token bytes fill the odd IV positions and the even ones stay as
                // allocated. With no token, the IV is left untouched.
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

                /* Apply an XOR to the key */
                for (int i = 0; i < iv.Length; i++)
                {
                    key[i] = (byte)(key[i] ^ iv[i]);
                }

                // The block-cipher pass runs only when e is -1. For any other offset the raw
                // resource bytes go straight into the word-mixing pass below.
                if (e == -1)
                {
                    SymmetricAlgorithm algorithm = MoveTag();
                    algorithm.Mode = CipherMode.CBC;
                    ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                    MemoryStream output = new MemoryStream();
                    CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                    crypto.Write(data, 0, data.Length);
                    crypto.FlushFinalBlock();
                    _InitializerProducer = output.ToArray();
                    output.Close();
                    crypto.Close();
                    reader.Close();
                    data = _InitializerProducer;
                }

                int remainder = data.Length % 4;
                int blockCount = data.Length / 4;
                byte[] result = new byte[data.Length];
                int keyWords = key.Length / 4;
                uint state = 0u;
                uint dataWord = 0u;

                // Round up so the leftover bytes get a block of their own. For example, 10 bytes
                // gives remainder 2 and 3 blocks.
                if (remainder > 0)
                {
                    blockCount++;
                }

                unchecked
                {
                    for (int block = 0; block < blockCount; block++)
                    {
                        // The key words cycle every 8 blocks, so keyOffset ranges from 0 to 28.
                        int keyOffset = (block % keyWords) * 4;
                        int offset = block * 4;
                        uint keyWord = (uint)key[keyOffset + 3] << 24 | (uint)key[keyOffset + 2] << 16 | (uint)key[keyOffset + 1] << 8 | key[keyOffset];
                        bool partial = block == blockCount - 1 && remainder > 0;

                        if (partial)
                        {
                            dataWord = 0u;
                            state += keyWord;
                            for (int i = 0; i < remainder; i++)
                            {
                                if (i > 0)
                                {
                                    dataWord <<= 8;
                                }
                                // The trailing bytes are read from the end backwards, which gives
                                // the same little-endian order as a full word. For 2 leftover
                                // bytes the word is (data[len-1] << 8) | data[len-2].
                                dataWord |= data[data.Length - (1 + i)];
                            }
                        }
                        else
                        {
                            state += keyWord;
                            dataWord = (uint)data[offset + 3] << 24 | (uint)data[offset + 2] << 16 | (uint)data[offset + 1] << 8 | data[offset];
                        }

                        // Only seed changes between blocks, so the keystream depends only on the
                        // key and the block index, never on the data. Each state is derived from
                        // the previous one, so blocks must be processed in order from the first.
                        uint seed = state;
                        uint rotated = 122806505u;
                        rotated = rotated << 4 | rotated >> 28;
                        uint first = (uint)(rotated ^ 18446744072421836055ul);
                        uint second = 1050628027u;
                        second = (second << 4 | second >> 28) ^ rotated;
                        uint low = second & 1431655765u;
                        second &= 2863311530u;
                        second = second >> 1 | low << 1;
                        uint third = 766280307u;
                        uint divisor = (uint)(5124d / third + third);
                        // Decrementing a zero unsigned divisor wraps it to uint.MaxValue, so the
                        // division below can never divide by zero.
                        if (divisor == 0u)
                        {
                            divisor--;
                        }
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

                        uint value = state ^ dataWord;
                        if (partial)
                        {
                            uint mask = 255u;
                            int shift = 0;
                            for (int i = 0; i < remainder; i++)
                            {
                                if (i > 0)
                                {
                                    mask <<= 8;
                                    shift += 8;
                                }
                                // Only the leftover bytes are written, low byte first, so the
                                // result keeps the input's length.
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
                }

                // The mixed bytes replace any cached decryptor output, so later calls read this
                // final form.
                _InitializerProducer = result;
            }

            // Each entry starts with a 4-byte length in bytes, followed by the text.
            int length = BitConverter.ToInt32(_InitializerProducer, e);

            try
            {
                // Length counts UTF-16 bytes, so a length of 10 yields 5 characters. A negative
                // length or one past the end throws here and returns an empty string.
                byte[] buffer = new byte[length];
                /* Will retrieve the CallbackOrder value from the decoded data */
                Array.Copy(_InitializerProducer, e + 4, buffer, 0, length);
                return Encoding.Unicode.GetString(buffer, 0, buffer.Length);
            }
            catch
            {
                return string.Empty; /* Something went wrong! */
            }
        }
    }
}
