using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.MetaPiping.Me101.Collections
{
    internal partial class AuthenticationManager
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ListInterpreter(int StackPush)
        {
            // The decoded data is cached for the process, so the resource is read and decoded only
            // while the cache is still empty.
            if (_RequestManager.Length == 0)
            {
                BinaryReader reader = new BinaryReader(typeof(AuthenticationManager).Assembly.GetManifestResourceStream("7b2aa234-d936-4012-a2c2-1951a67b89b0"));
                reader.BaseStream.Position = 0L;
                byte[] arrayData = reader.ReadBytes((int)reader.BaseStream.Length);

                byte[] byteKey = new byte[32];
                byte[] viArray = new byte[16];

                byte[] tokenArray = typeof(AuthenticationManager).Assembly.GetName().GetPublicKeyToken();
                if (tokenArray != null && tokenArray.Length > 0)
                {
                    // Only the odd positions of the IV take token bytes and the even ones stay
                    // zero. A token shorter than 8 bytes would throw here.
                    for (int i = 0; i < 8; i++)
                    {
                        viArray[i * 2 + 1] = tokenArray[i];
                    }
                }

                // The key starts as all zeros, so after this loop its first 16 bytes equal the IV
                // and the last 16 keep their initial value. Re-signing the assembly changes both
                // the key and the IV.
                for (int i = 0; i < viArray.Length; i++)
                {
                    byteKey[i] = (byte)(byteKey[i] ^ viArray[i]);
                }

                // Only a call with offset -1 applies the CBC decryption before unscrambling. Any
                // other first call unscrambles the raw resource bytes directly.
                if (StackPush == -1)
                {
                    SymmetricAlgorithm algorithm = SortInterpreter();
                    algorithm.Mode = CipherMode.CBC;
                    ICryptoTransform transformKey = algorithm.CreateDecryptor(byteKey, viArray);
                    MemoryStream spStream = new MemoryStream();
                    CryptoStream cst = new CryptoStream(spStream, transformKey, CryptoStreamMode.Write);
                    cst.Write(arrayData, 0, arrayData.Length);
                    cst.FlushFinalBlock();
                    _RequestManager = spStream.ToArray();
                    spStream.Close();
                    cst.Close();
                    reader.Close();
                    arrayData = _RequestManager;
                }

                _RequestManager = Unscramble(arrayData, byteKey);
            }

            // Each entry is a 4-byte little-endian length followed by that many UTF-16 bytes. This
            // read sits outside the try, so an offset past the data throws instead of returning
            // empty.
            int length = BitConverter.ToInt32(_RequestManager, StackPush);
            try
            {
                byte[] bytehc = new byte[length];
                Array.Copy(_RequestManager, StackPush + 4, bytehc, 0, length);
                string result = Encoding.Unicode.GetString(bytehc, 0, bytehc.Length);
                return result;
            }
            catch
            {
                return "";
            }
        }

        private static byte[] Unscramble(byte[] arrayData, byte[] byteKey)
        {
            int remainder = arrayData.Length % 4;
            int blockCount = arrayData.Length / 4;
            byte[] result = new byte[arrayData.Length];
            int keyWords = byteKey.Length / 4;
            uint state = 0u;

            if (remainder > 0)
            {
                blockCount++;
            }

            // The state carries over from block to block, so every block depends on all earlier
            // ones and the data must be processed in order from the start.
            for (int block = 0; block < blockCount; block++)
            {
                // With a 32-byte key there are 8 key words, used in a cycle. For example, block 9
                // uses the key bytes at offset (9 % 8) * 4 = 4.
                int keyOffset = (block % keyWords) * 4;
                int offset = block * 4;
                uint keyWord = (uint)byteKey[keyOffset + 3] << 24 | (uint)byteKey[keyOffset + 2] << 16 | (uint)byteKey[keyOffset + 1] << 8 | byteKey[keyOffset];
                bool partial = block == blockCount - 1 && remainder > 0;
                uint word = 0u;

                state += keyWord;
                if (partial)
                {
                    // The trailing bytes are taken from the end of the array backwards, so the
                    // last input byte lands in the low byte of the word.
                    for (int j = 0; j < remainder; j++)
                    {
                        if (j > 0)
                        {
                            word <<= 8;
                        }
                        word |= arrayData[arrayData.Length - (1 + j)];
                    }
                }
                else
                {
                    word = (uint)arrayData[offset + 3] << 24 | (uint)arrayData[offset + 2] << 16 | (uint)arrayData[offset + 1] << 8 | arrayData[offset];
                }

                state = MixState(state);
                uint value = state ^ word;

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
                        result[offset + j] = (byte)((value & mask) >> shift);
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

            return result;
        }

        private static uint MixState(uint value)
        {
            // These constants never depend on the input, so the derived values are the same on
            // every call and only the incoming value varies the result.
            uint first = 122806505u;
            uint third = 1050628027u;
            uint fourth = 766280307u;

            first = first << 4 | first >> 28;
            uint second = first ^ 3007251735u;

            uint folded = (third << 4 | third >> 28) ^ first;
            uint evenBits = folded & 1431655765u;
            folded &= 2863311530u;
            third = folded >> 1 | evenBits << 1;

            // The division is done in floating point and then truncated to uint.
            uint divisor = (uint)(5124d / fourth + fourth);
            fourth = (uint)(8.93996076e+08 + first) / divisor + 893996076u;

            uint mixed = value;
            mixed ^= mixed << 13;
            mixed += second;
            mixed ^= mixed << 11;
            mixed += third;
            mixed ^= mixed >> 17;
            mixed += fourth;
            mixed = (((second << 11) + first) ^ third) + mixed;

            return value + mixed;
        }
    }
}
