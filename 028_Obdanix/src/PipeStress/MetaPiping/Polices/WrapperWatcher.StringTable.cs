/*
 * Decodes an embedded resource into a cached byte table once, then returns UTF-16 strings stored
 * in it as a 4-byte length followed by the string's bytes. On the first call, while the static
 * helperWatcher array is empty, the resource is read whole. When the argument is -1 it is also run
 * through a CBC decryptor obtained from RemoveWatcher. It is then XORed word by word with a
 * keystream built from a key derived from the assembly's public key token. Later calls skip all of
 * this and read straight from helperWatcher at offset m.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;


namespace Obdanix.PipeStress.MetaPiping.Polices
{

	internal partial class WrapperWatcher
    {
        /// <summary>
        /// Returns the string whose record starts at byte offset m of the decoded table; an m of -1
        /// also selects the CBC step during the one-time decode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string NewWatcher(int m)
        {
            // An empty cache triggers the one-time decode; any non-empty table is reused as it
            // stands.
            if (helperWatcher.Length == 0)
            {
                BinaryReader reader = new BinaryReader(typeof(WrapperWatcher).Assembly.GetManifestResourceStream("78186ca4-8c65-4f6b-89dd-2d3518590f1a"));
                reader.BaseStream.Position = 0L;
                byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

                byte[] key = new byte[32];
                byte[] iv = new byte[16];

                // With a token, its first eight bytes fill the odd IV slots; without one the IV
                // keeps its freshly allocated contents.
                byte[] token = typeof(WrapperWatcher).Assembly.GetName().GetPublicKeyToken();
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

                // Only the first 16 of the 32 key bytes are touched, so they take the IV's values
                // while the last 16 keep their initial value.
                for (int i = 0; i < iv.Length; i++)
                {
                    key[i] = (byte)(key[i] ^ iv[i]);
                }

                // The decrypted bytes replace data, so the keystream pass below runs on them
                // instead of on the raw resource.
                if (m == -1)
                {
                    SymmetricAlgorithm algorithm = RemoveWatcher();
                    algorithm.Mode = CipherMode.CBC;
                    ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                    MemoryStream output = new MemoryStream();
                    CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                    crypto.Write(data, 0, data.Length);
                    crypto.FlushFinalBlock();
                    helperWatcher = output.ToArray();
                    output.Close();
                    crypto.Close();
                    reader.Close();
                    data = helperWatcher;
                }

                // Data is handled as little-endian 32-bit words, and a trailing 1 to 3 bytes form
                // one extra partial block; 10 bytes give blocks 3 and rest 2, with the last block
                // covering bytes 8 and 9.
                int rest = data.Length % 4;
                int blocks = data.Length / 4;
                byte[] result = new byte[data.Length];
                int keyBlocks = key.Length / 4;
                uint state = 0u;
                uint keyWord = 0u;
                uint word = 0u;

                if (rest > 0)
                {
                    blocks++;
                }

                for (int block = 0; block < blocks; block++)
                {
                    // Key words cycle through the eight words of the 32-byte key, so block 9 uses
                    // key word 1.
                    int keyIndex = block % keyBlocks;
                    int offset = block * 4;
                    uint keyOffset = (uint)(keyIndex * 4);
                    keyWord = (uint)key[keyOffset + 3u] << 24 | (uint)key[keyOffset + 2u] << 16 | (uint)key[keyOffset + 1u] << 8 | key[keyOffset];
                    uint mask = 255u;
                    int shift = 0;
                    bool partial = block == blocks - 1 && rest > 0;

                    // The partial word is packed so data's last byte lands highest, matching the
                    // full words' order: for rest 2 at offset 8, word is data[9] << 8 | data[8].
                    if (partial)
                    {
                        word = 0u;
                        state += keyWord;
                        for (int k = 0; k < rest; k++)
                        {
                            if (k > 0)
                            {
                                word <<= 8;
                            }
                            word |= data[data.Length - (1 + k)];
                        }
                    }
                    else
                    {
                        state += keyWord;
                        uint dataOffset = (uint)offset;
                        word = (uint)data[dataOffset + 3u] << 24 | (uint)data[dataOffset + 2u] << 16 | (uint)data[dataOffset + 1u] << 8 | data[dataOffset];
                    }

                    // The seeds restart from the same constants every block, so seedA to seedD
                    // come out identical each time and only state changes the mixed value.
                    uint previous = state;
                    uint mixed = state;
                    uint seedA = 122806505u;
                    uint seedB = 1050628027u;
                    uint seedC = 766280307u;
                    seedA = seedA << 4 | seedA >> 28;
                    uint seedD = (uint)(seedA ^ 18446744072421836055ul);
                    uint swapped = (seedB << 4 | seedB >> 28) ^ seedA;
                    uint evenBits = swapped & 1431655765u;
                    swapped &= 2863311530u;
                    seedB = swapped >> 1 | evenBits << 1;
                    uint divisor = (uint)(5124d / seedC + seedC);
                    // A zero divisor wraps to uint.MaxValue, which keeps the division below
                    // defined.
                    if (divisor == 0u)
                    {
                        divisor--;
                    }
                    seedC = (uint)(8.93996076e+08 + seedA) / divisor + 893996076u;
                    mixed ^= mixed << 13;
                    mixed += seedD;
                    mixed ^= mixed << 11;
                    mixed += seedB;
                    mixed ^= mixed >> 17;
                    mixed += seedC;
                    mixed = ((seedD << 11) + seedA ^ seedB) + mixed;
                    // state carries forward, so each block's keystream depends on every earlier
                    // key word and blocks must be processed in order.
                    state = previous + mixed;

                    if (partial)
                    {
                        // Only the low rest bytes of value are written, lowest byte first.
                        uint value = state ^ word;
                        for (int k = 0; k < rest; k++)
                        {
                            if (k > 0)
                            {
                                mask <<= 8;
                                shift += 8;
                            }
                            result[offset + k] = (byte)((value & mask) >> shift);
                        }
                    }
                    else
                    {
                        uint value = state ^ word;
                        result[offset] = (byte)(value & 255u);
                        result[offset + 1] = (byte)((value & 65280u) >> 8);
                        result[offset + 2] = (byte)((value & 16711680u) >> 16);
                        result[offset + 3] = (byte)((value & 4278190080u) >> 24);
                    }
                }

                // Replaces the cache, including any CBC output stored above, with the fully
                // decoded table.
                helperWatcher = result;
            }

            // The record's length in bytes is read in machine byte order, outside the try, so a
            // bad offset throws to the caller.
            int length = BitConverter.ToInt32(helperWatcher, m);

        	try
            {
                byte[] d = new byte[length];

                // When CalculateAlgo returns false, d keeps its allocated contents and decodes to
                // length/2 NUL characters instead of the stored text.
                if (CalculateAlgo())
                {
                    Array.Copy(helperWatcher, m + 4, d, 0, length);
                }

                // The bytes are read as UTF-16 little-endian, two per character.
                return System.Text.Encoding.Unicode.GetString(d, 0, d.Length);
            }
            catch (Exception)
            {
            }
            
            // Reached when allocation or copying throws, for example on a negative length or a
            // record running past the end of the table.
            return String.Empty;
        }
    }
}
