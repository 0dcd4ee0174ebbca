/*
 * Recovers text stored in an embedded manifest resource. The first lookup loads the resource into
 * the shared m_CustomerValue table, using a key and IV built from the assembly's public key token,
 * an optional CBC decryption, and a word-by-word XOR with a keystream. Later lookups read
 * length-prefixed UTF-16 records from that table by byte offset. The keystream depends only on the
 * key and the word index, never on the data, so the same pass both encodes and decodes.
 */
namespace Obdanix.MetaPiping.Pcf.Resolver
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;

    internal partial class DatabaseValue
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string HiddenString(int s)
        {
            // The table is loaded once, by the first call that finds it empty, and s is passed
            // along to decide whether the CBC stage runs.
            if (m_CustomerValue.Length == 0)
            {
                LoadValues(s);
            }

            try
            {
                // A record is a 4-byte little-endian byte count followed by that many bytes; e.g.
                // s = 0 with a count of 10 yields five UTF-16 characters from bytes 4 to 13.
                int length = BitConverter.ToInt32(m_CustomerValue, s);
                byte[] array = new byte[length];
                // Bytes are copied only when ConnectInfo returns false; otherwise the zero-filled
                // array is decoded, giving NUL characters of the same count.
                if (!ConnectInfo())
                {
                    byte[] rgbSource = m_CustomerValue;
                    int num = s + 4;
                    Buffer.BlockCopy(rgbSource, num, array, 0, length);
                }
                return Encoding.Unicode.GetString(array, 0, array.Length);
            }
            catch
            {
            }
            // Any failure, such as an offset or count running past the table, ends here with an
            // empty result.
            return "";
        }

        private static void LoadValues(int s)
        {
            Assembly assembly = typeof(DatabaseValue).Assembly;
            Stream stream = assembly.GetManifestResourceStream("6516b10b-6d17-43ad-8468-2a25647cb437");
            // Without its resource the table stays empty.
            if (stream == null)
                return;
            BinaryReader reader = new BinaryReader(stream);
            reader.BaseStream.Position = 0L;
            byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

            // Key and IV start all zero. The token's eight bytes fill the odd IV positions, and
            // the loop below copies the IV into the key's first 16 bytes, leaving the last 16
            // zero; without a token both stay zero.
            byte[] key = new byte[32];
            byte[] iv = new byte[16];

            byte[] token = assembly.GetName().GetPublicKeyToken();
            if (token != null && token.Length > 0)
            {
                for (int i = 0; i < 8; i++)
                {
                    iv[i * 2 + 1] = token[i];
                }
            }

            for (int i = 0; i < iv.Length; i++)
            {
                key[i] = (byte)(key[i] ^ iv[i]);
            }

            // Only s == -1 runs the CBC stage, whose output replaces data as input to the word
            // pass.
            if (s == -1)
            {
                SymmetricAlgorithm algorithm = ChangeMerchant();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                crypto.Write(data, 0, data.Length);
                crypto.FlushFinalBlock();
                m_CustomerValue = output.ToArray();
                output.Close();
                crypto.Close();
                reader.Close();
                data = m_CustomerValue;
            }

            // Data is handled as little-endian 32-bit words plus a final partial word; e.g. 10
            // bytes give remainder 2 and three words, the last at offset 8.
            int remainder = data.Length % 4;
            int words = data.Length / 4;
            byte[] result = new byte[data.Length];
            int keyWords = key.Length / 4;
            uint state = 0u;
            if (remainder > 0)
            {
                words++;
            }

            for (int index = 0; index < words; index++)
            {
                int offset = index * 4;
                // keyWords is 8, so the key words repeat every eight data words.
                uint keyWord = ReadWord(key, (index % keyWords) * 4);
                bool partial = index == words - 1 && remainder > 0;
                uint dataWord = 0u;

                // The state accumulates every key word so far and is mixed before each XOR.
                state += keyWord;
                if (partial)
                {
                    // Trailing bytes are read backward from the end, which still packs them
                    // little-endian: for 10 bytes, dataWord = data[9] << 8 | data[8].
                    for (int i = 0; i < remainder; i++)
                    {
                        if (i > 0)
                        {
                            dataWord <<= 8;
                        }
                        dataWord |= data[data.Length - (1 + i)];
                    }
                }
                else
                {
                    dataWord = ReadWord(data, offset);
                }

                state = MixKey(state);
                uint value = state ^ dataWord;

                // A partial word writes only its remainder low bytes, so the result keeps the
                // input's length.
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

            m_CustomerValue = result;
        }

        /// <summary>
        /// The caller must leave four readable bytes from offset.
        /// </summary>
        private static uint ReadWord(byte[] buffer, int offset)
        {
            return (uint)buffer[offset + 3] << 24 | (uint)buffer[offset + 2] << 16 | (uint)buffer[offset + 1] << 8 | buffer[offset];
        }

        /// <summary>
        /// The derived constants come from fixed literals on every call, so they never vary. All
        /// arithmetic wraps at 32 bits, and the shift-XOR-add chain is added to the input rather
        /// than replacing it.
        /// </summary>
        private static uint MixKey(uint value)
        {
            uint rotated = 962082115u;
            uint factor = 1229360139u;
            uint divisor = 1782176515u;

            rotated = rotated << 4 | rotated >> 28;
            // The cast keeps only the low 32 bits of the 64-bit XOR.
            uint shifted = (uint)(rotated ^ 18446744072421836055ul);

            uint swapped = (factor << 4 | factor >> 28) ^ rotated;
            uint evenBits = swapped & 1431655765u;
            swapped &= 2863311530u;
            factor = swapped >> 1 | evenBits << 1;

            uint step = (uint)(5124d / divisor + divisor);
            uint addend = (uint)(8.93996076e+08 + rotated) / step + 893996076u;

            uint mixed = value;
            mixed ^= mixed << 13;
            mixed += shifted;
            mixed ^= mixed << 11;
            mixed += factor;
            mixed ^= mixed >> 17;
            mixed += addend;
            mixed = ((shifted << 11) + rotated ^ factor) + mixed;

            return value + mixed;
        }
    }
}
