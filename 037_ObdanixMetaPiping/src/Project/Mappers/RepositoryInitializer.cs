/*
 * Returns strings from a byte table that is read once from an embedded assembly resource and
 * turned into length-prefixed UTF-16 text. HiddenString fills the table on first use through
 * LoadConfiguration, then reads a length at the given offset and decodes the bytes that follow it.
 * LoadConfiguration builds a key and IV from the assembly's public key token and runs an AES-CBC
 * stage only when passed -1. It then XORs each four-byte block with a running state that MixState
 * advances. The table is one static field shared by all calls and replaced whole by each load.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.MetaPiping.Project.Mappers
{
    partial class RepositoryInitializer
    {
        // Members the table reader uses and no file holds: the table starts empty and nothing here
        // decodes it (its resource is not in the project), so every entry reads as "".
        private static byte[] m_ConfigurationInitializer = new byte[0];

        /// <summary>
        /// Returns a new AES instance; the caller sets the mode and supplies the key and IV.
        /// </summary>
        private static SymmetricAlgorithm ReadWriter()
        {
            return Aes.Create();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string HiddenString(int m)
        {
            // The load runs only while the table is empty, so if the resource is missing, every
            // call tries the load again.
            if (m_ConfigurationInitializer.Length == 0)
            {
                LoadConfiguration(m);
            }

            try
            {
                // Each entry is a four-byte length in the machine's byte order, followed by that
                // many bytes; for example, a length of 10 at offset m covers bytes m+4 to m+13,
                // which decode to five characters.
                int length = BitConverter.ToInt32(m_ConfigurationInitializer, m);
                var AssemblyConfiguration = new byte[length];
                Array.Copy(m_ConfigurationInitializer, m + 4, AssemblyConfiguration, 0, length);
                return Encoding.Unicode.GetString(AssemblyConfiguration, 0, AssemblyConfiguration.Length);
            }
            catch
            {
                // An offset or length outside the table, including any call on an empty table,
                // ends here with an empty string.
                return "";
            }
        }

        private static void LoadConfiguration(int m)
        {
            var stream = typeof(RepositoryInitializer).Assembly.GetManifestResourceStream("fc13631b-dec1-44f7-bc87-332b153d0b69");
            // Without its resource the table stays empty.
            if (stream == null)
                return;
            var reader = new BinaryReader(stream);
            reader.BaseStream.Position = 0L;
            var data = reader.ReadBytes((int)reader.BaseStream.Length);

            // Key material placeholders.
            var key = new byte[32];
            var iv = new byte[16];

            // The eight token bytes fill the odd IV positions, and the even positions keep their
            // initial value.
            var token = typeof(RepositoryInitializer).Assembly.GetName().GetPublicKeyToken();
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

            // The loop covers only the first 16 key bytes, so the IV affects them and the last 16
            // bytes keep their initial value.
            for (int i = 0; i < iv.Length; i++)
            {
                key[i] = (byte)(key[i] ^ iv[i]);
            }

            // Only -1 runs the AES stage; any other argument sends the raw resource bytes straight
            // to the block pass below.
            if (m == -1)
            {
                var algorithm = ReadWriter();
                algorithm.Mode = CipherMode.CBC;
                var decryptor = algorithm.CreateDecryptor(key, iv);
                var memory = new MemoryStream();
                var crypto = new CryptoStream(memory, decryptor, CryptoStreamMode.Write);
                crypto.Write(data, 0, data.Length);
                // FlushFinalBlock processes the last block and strips its padding before the
                // result is read.
                crypto.FlushFinalBlock();
                m_ConfigurationInitializer = memory.ToArray();
                memory.Close();
                crypto.Close();
                reader.Close();
                data = m_ConfigurationInitializer;
            }

            // For example, 10 bytes give two full blocks and a remainder of 2, so blockCount
            // becomes 3.
            int remainder = data.Length % 4;
            int blockCount = data.Length / 4;
            var output = new byte[data.Length];
            int keyBlocks = key.Length / 4;
            uint state = 0u;
            if (remainder > 0)
            {
                blockCount++;
            }

            for (int block = 0; block < blockCount; block++)
            {
                int offset = block * 4;
                // keyBlocks is 8, so the key words repeat every eight blocks.
                int keyOffset = (block % keyBlocks) * 4;
                uint keyWord = (uint)key[keyOffset + 3] << 24 | (uint)key[keyOffset + 2] << 16 | (uint)key[keyOffset + 1] << 8 | key[keyOffset];

                if (block == blockCount - 1 && remainder > 0)
                {
                    uint dataWord = 0u;
                    state += keyWord;
                    for (int i = 0; i < remainder; i++)
                    {
                        if (i > 0)
                        {
                            dataWord <<= 8;
                        }
                        // Bytes are read from the end backwards; with a remainder of 2, the last
                        // byte ends up in bits 8–15 and the one before it in bits 0–7, the same
                        // order the write loop below uses.
                        dataWord |= data[data.Length - (1 + i)];
                    }
                    state = MixState(state);

                    uint value = state ^ dataWord;
                    uint mask = 255u;
                    int shift = 0;
                    for (int i = 0; i < remainder; i++)
                    {
                        if (i > 0)
                        {
                            mask <<= 8;
                            shift += 8;
                        }
                        output[offset + i] = (byte)((value & mask) >> shift);
                    }
                }
                else
                {
                    state += keyWord;
                    // Full blocks are read as little-endian words and written back in that same
                    // order.
                    uint dataWord = (uint)data[offset + 3] << 24 | (uint)data[offset + 2] << 16 | (uint)data[offset + 1] << 8 | data[offset];
                    state = MixState(state);

                    uint value = state ^ dataWord;
                    output[offset] = (byte)(value & 255u);
                    output[offset + 1] = (byte)((value & 65280u) >> 8);
                    output[offset + 2] = (byte)((value & 16711680u) >> 16);
                    output[offset + 3] = (byte)((value & 4278190080u) >> 24);
                }
            }

            m_ConfigurationInitializer = output;
        }

        /// <summary>
        /// The mix values are computed only from constants, so they are the same on every call, and
        /// the result depends only on the seed.
        /// </summary>
        private static uint MixState(uint seed)
        {
            uint rotated = 122806505u << 4 | 122806505u >> 28;
            uint mixA = (uint)(rotated ^ 18446744072421836055ul);
            uint swapped = (1050628027u << 4 | 1050628027u >> 28) ^ rotated;
            uint mixB = (swapped & 2863311530u) >> 1 | (swapped & 1431655765u) << 1;
            uint divisor = (uint)(5124d / 766280307u + 766280307u);
            uint mixC = (uint)(8.93996076e+08 + rotated) / divisor + 893996076u;

            uint hash = seed;
            hash ^= hash << 13;
            hash += mixA;
            hash ^= hash << 11;
            hash += mixB;
            hash ^= hash >> 17;
            hash += mixC;
            hash = ((mixA << 11) + rotated ^ mixB) + hash;
            return seed + hash;
        }
    }
}
