using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.Queues
{
    internal partial class ProductComposerQueue
    {
        // Members the table reader uses and no file holds: the table starts empty and nothing here
        // decodes it (the hidden-data rule of the build); the gate says false.
        private static byte[] productWriter = new byte[0];

        private static SymmetricAlgorithm ReadComparator()
        {
            return Aes.Create();
        }

        private static bool FlushSingleton()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static String OrderComparator(int e)
        {
            // The decoded table is cached in productWriter, so the resource is read and decoded
            // only on the first call while the table is still empty.
            if (productWriter.Length == 0)
            {
                Stream resourceStream = typeof(ProductComposerQueue).Assembly.GetManifestResourceStream("8f8dd316-0733-49d9-a034-761e546a48db");
                BinaryReader resourceReader = new BinaryReader(resourceStream);
                resourceReader.BaseStream.Position = 0L;
                byte[] data = resourceReader.ReadBytes((int)resourceReader.BaseStream.Length);

                byte[] key = new byte[32];
                byte[] iv = new byte[16];

                byte[] publicKeyToken = typeof(ProductComposerQueue).Assembly.GetName().GetPublicKeyToken();
                // An assembly with no public key token leaves both iv and key all zero.
                if (publicKeyToken != null && publicKeyToken.Length > 0)
                {
                    iv[1] = publicKeyToken[0];
                    iv[3] = publicKeyToken[1];
                    iv[5] = publicKeyToken[2];
                    iv[7] = publicKeyToken[3];
                    iv[9] = publicKeyToken[4];
                    iv[11] = publicKeyToken[5];
                    iv[13] = publicKeyToken[6];
                    iv[15] = publicKeyToken[7];
                }

                // Only the first 16 of the 32 key bytes are touched, so the odd bytes below 16
                // carry the token and every other byte stays zero.
                for (int i = 0; i < iv.Length; i++)
                {
                    key[i] = (byte)(key[i] ^ iv[i]);
                }

                // Decryption runs only when e is -1. Any other value on the first call unscrambles
                // the raw resource bytes directly.
                if (e == -1)
                {
                    SymmetricAlgorithm algorithm = ReadComparator();
                    algorithm.Mode = CipherMode.CBC;
                    ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                    MemoryStream output = new MemoryStream();
                    CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                    cryptoStream.Write(data, 0, data.Length);
                    cryptoStream.FlushFinalBlock();
                    productWriter = output.ToArray();
                    output.Close();
                    cryptoStream.Close();
                    resourceReader.Close();
                    data = productWriter;
                }

                // A length that is not a multiple of 4 gets one extra partial block. For 10 bytes
                // that means 2 full blocks plus a 2-byte tail, so blockCount is 3.
                int remainder = data.Length % 4;
                int blockCount = data.Length / 4;
                byte[] decoded = new byte[data.Length];
                int keyWordCount = key.Length / 4;
                uint state = 0u;

                if (remainder > 0)
                {
                    blockCount++;
                }

                for (int block = 0; block < blockCount; block++)
                {
                    // Key words cycle every 8 blocks, because 32 key bytes make 8 words.
                    int keyIndex = block % keyWordCount;
                    int offset = block * 4;
                    uint keyOffset = (uint)(keyIndex * 4);
                    uint keyWord = (uint)key[keyOffset + 3u] << 24 | (uint)key[keyOffset + 2u] << 16 | (uint)key[keyOffset + 1u] << 8 | key[keyOffset];
                    bool partial = block == blockCount - 1 && remainder > 0;
                    uint dataWord = 0u;

                    // state carries over from block to block, so the blocks must be processed in
                    // order. Each output word depends on every earlier key word.
                    state += keyWord;
                    if (partial)
                    {
                        for (int j = 0; j < remainder; j++)
                        {
                            if (j > 0)
                            {
                                dataWord <<= 8;
                            }
                            // The tail bytes are read from the end of data backwards, so the last
                            // byte lands in the highest position used.
                            dataWord |= data[data.Length - (1 + j)];
                        }
                    }
                    else
                    {
                        uint dataOffset = (uint)offset;
                        dataWord = (uint)data[dataOffset + 3u] << 24 | (uint)data[dataOffset + 2u] << 16 | (uint)data[dataOffset + 1u] << 8 | data[dataOffset];
                    }

                    // These constants are the same on every pass, so a, b, c and d come out
                    // identical for each block. Only previous varies.
                    uint previous = state;
                    uint a = 310866574u;
                    uint c = 1409874733u;
                    uint d = 1051663527u;
                    a = a << 4 | a >> 28;
                    uint b = (uint)(a ^ 18446744072421836055ul);
                    uint rotated = (c << 4 | c >> 28) ^ a;
                    uint evenBits = rotated & 1431655765u;
                    rotated &= 2863311530u;
                    c = rotated >> 1 | evenBits << 1;
                    if (d == 0d)
                    {
                        d--;
                    }
                    uint divisor = (uint)(5124d / d + d);
                    if (divisor == 0u)
                    {
                        divisor--;
                    }
                    d = (uint)(8.93996076e+08 + a) / divisor + 893996076u;

                    uint mixed = previous;
                    mixed ^= mixed << 13;
                    mixed += b;
                    mixed ^= mixed << 11;
                    mixed += c;
                    mixed ^= mixed >> 17;
                    mixed += d;
                    mixed = ((b << 11) + a ^ c) + mixed;
                    state = previous + mixed;

                    uint plain = state ^ dataWord;
                    if (partial)
                    {
                        uint mask = 255u;
                        int shift = 0;
                        for (int j = 0; j < remainder; j++)
                        {
                            if (j > 0)
                            {
                                mask <<= 8;
                                shift += 8;
                            }
                            // The tail is written low byte first into the same positions it
                            // covers.
                            decoded[offset + j] = (byte)((plain & mask) >> shift);
                        }
                    }
                    else
                    {
                        decoded[offset] = (byte)(plain & 255u);
                        decoded[offset + 1] = (byte)((plain & 65280u) >> 8);
                        decoded[offset + 2] = (byte)((plain & 16711680u) >> 16);
                        decoded[offset + 3] = (byte)((plain & 4278190080u) >> 24);
                    }
                }

                productWriter = decoded;
            }

            // Each entry is a 4-byte little-endian length followed by that many UTF-16 bytes,
            // starting at e + 4.
            int length = BitConverter.ToInt32(productWriter, e);
            string result;
            try
            {
                byte[] textBytes = new byte[length];
                // When this check fails, textBytes stays zeroed and the result is length / 2 NUL
                // characters.
                if (FlushSingleton())
                {
                    Array.Copy(productWriter, e + 4, textBytes, 0, length);
                }
                result = Encoding.Unicode.GetString(textBytes, 0, textBytes.Length);
            }
            catch
            {
                // A negative length, or an offset or length past the end of the table, ends here
                // and returns an empty string.
                return "";
            }
            return result;
        }
    }
}
