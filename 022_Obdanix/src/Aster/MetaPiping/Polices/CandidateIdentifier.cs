/*
 * Produces strings from an embedded resource blob, looked up by byte offset. On the first call,
 * while m_RepositoryIdentifier is still empty, the method reads the whole resource and derives a
 * key and IV partly from the assembly's public key token. It may run the bytes through a CBC
 * decryptor from ReflectAnnotation, then XORs them with a word-by-word keystream and caches the
 * result in m_RepositoryIdentifier. Every call then reads a length-prefixed UTF-16 record at
 * offset m from that cached buffer.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.Aster.MetaPiping.Polices
{

    partial class CandidateIdentifier
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal String PushAnnotation(int m)
        {
            // The whole derivation runs only while the cached buffer is empty; once it is filled,
            // calls go straight to the record lookup.
            if (m_RepositoryIdentifier.Length == 0)
            {
                string Key = "5f07f844-cbf6-4911-aafe-5f97aea520a8";
                var assembly2 = typeof(CandidateIdentifier).Assembly;

                var stream = assembly2.GetManifestResourceStream(Key);
                BinaryReader br = new BinaryReader(stream);

                br.BaseStream.Position = 0;
                // Reads the entire resource from position zero into Ci, which is the input to both
                // the optional cipher step and the keystream step.
                byte[] Ci = br.ReadBytes((int)br.BaseStream.Length);

                // Placeholder key material.
                byte[] cipherKey = new byte[32]
                {
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                };
                // Placeholder initialization vector.
                byte[] vector = new byte[16]
                {
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                };

                var assembly1 = typeof(CandidateIdentifier).Assembly;
                var assembly2name = assembly1.GetName();
                var pulicKeyToken = assembly2name.GetPublicKeyToken();

                // When the assembly has a public key token, its first eight bytes go into the odd
                // IV positions 1, 3, ..., 15, so the derived key and IV depend on the signing key.
                if (pulicKeyToken != null && pulicKeyToken.Length > 0)
                {
                    vector[1] = pulicKeyToken[0];
                    vector[3] = pulicKeyToken[1];
                    vector[5] = pulicKeyToken[2];
                    vector[7] = pulicKeyToken[3];
                    vector[9] = pulicKeyToken[4];
                    vector[11] = pulicKeyToken[5];
                    vector[13] = pulicKeyToken[6];
                    vector[15] = pulicKeyToken[7];
                }

                // The loop runs over the 16 IV bytes, so only cipherKey[0..15] are mixed with the
                // IV; bytes 16..31 stay as declared.
                for (int s = 0; s < vector.Length; s++)
                {
                    cipherKey[s] = (byte)(cipherKey[s] ^ vector[s]);
                }

                // Only a call with m == -1 applies the symmetric cipher; for any other value the
                // raw resource bytes go straight to the keystream step below.
                if (m == -1)
                {
                    SymmetricAlgorithm symmetricAlgorithm = ReflectAnnotation();
                    symmetricAlgorithm.Mode = CipherMode.CBC;

                    ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateDecryptor(cipherKey, vector);

                    MemoryStream memoryStream = new MemoryStream();
                    CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
                    cryptoStream.Write(Ci, 0, Ci.Length);
                    cryptoStream.FlushFinalBlock();
                    m_RepositoryIdentifier = memoryStream.ToArray();

                    memoryStream.Close();
                    cryptoStream.Close();
                    br.Close();

                    // The cipher output replaces Ci so that the keystream step works on the
                    // decrypted bytes.
                    Ci = m_RepositoryIdentifier;
                }

                // Data is processed as 4-byte little-endian words, and a trailing remainder gets
                // one extra partial block. For 10 bytes, num2 = 2 and blockCount = 2 + 1 = 3, so
                // bytes 0–7 form full words and bytes 8–9 a partial one.
                int num2 = Ci.Length % 4;
                int blockCount = Ci.Length / 4;
                byte[] output = new byte[Ci.Length];
                int keyBlocks = cipherKey.Length / 4;
                uint state = 0u;
                uint keyWord = 0u;
                uint dataWord = 0u;

                if (num2 > 0)
                {
                    blockCount++;
                }

                for (int i = 0; i < blockCount; i++)
                {
                    // Key words cycle through the eight 4-byte groups of cipherKey, so block 8
                    // reuses the key word of block 0.
                    int keyOffset = (i % keyBlocks) * 4;
                    int num4 = i * 4;

                    keyWord = (uint)cipherKey[keyOffset + 3] << 24 | (uint)cipherKey[keyOffset + 2] << 16 | (uint)cipherKey[keyOffset + 1] << 8 | cipherKey[keyOffset];

                    bool partialBlock = i == blockCount - 1 && num2 > 0;

                    if (partialBlock)
                    {
                        dataWord = 0u;
                        state += keyWord;
                        // Builds the partial word from the last bytes read backwards, so the byte
                        // at num4 lands in the low byte, matching the little-endian layout of full
                        // words.
                        for (int k = 0; k < num2; k++)
                        {
                            if (k > 0)
                            {
                                dataWord <<= 8;
                            }
                            dataWord |= Ci[Ci.Length - (1 + k)];
                        }
                    }
                    else
                    {
                        state += keyWord;
                        dataWord = (uint)Ci[num4 + 3] << 24 | (uint)Ci[num4 + 2] << 16 | (uint)Ci[num4 + 1] << 8 | Ci[num4];
                    }

                    // None of the constants below depend on i or state, so rotated, xorMask,
                    // multiplier and divisor have the same values in every iteration; only seed
                    // varies.
                    uint seed = state;
                    uint rotated = 962082115u;
                    uint multiplier = 1229360139u;
                    uint divisor = 1782176515u;
                    rotated = rotated << 4 | rotated >> 28;
                    uint xorMask = (uint)(rotated ^ 18446744072421836055ul);
                    uint swapped = (multiplier << 4 | multiplier >> 28) ^ rotated;
                    uint evenBits = swapped & 1431655765u;
                    swapped &= 2863311530u;
                    multiplier = swapped >> 1 | evenBits << 1;
                    uint quotient = (uint)(5124d / divisor + divisor);
                    // If quotient were zero, decrementing wraps it to uint.MaxValue, so the
                    // division on the next line cannot divide by zero.
                    if (quotient == 0u)
                    {
                        quotient--;
                    }
                    divisor = (uint)(8.93996076e+08 + rotated) / quotient + 893996076u;
                    uint mixed = seed;
                    // Shift-XOR-add mixing of the running state; the new state also feeds the next
                    // block, so blocks must be processed in order.
                    mixed ^= mixed << 13;
                    mixed += xorMask;
                    mixed ^= mixed << 11;
                    mixed += multiplier;
                    mixed ^= mixed >> 17;
                    mixed += divisor;
                    mixed = ((xorMask << 11) + rotated ^ multiplier) + mixed;
                    state = seed + (uint)(double)mixed;

                    // The keystream never depends on the data, so applying this same XOR step to
                    // the output would restore the input.
                    uint result = state ^ dataWord;

                    if (partialBlock)
                    {
                        uint mask = 255u;
                        int shift = 0;
                        // Writes back only the num2 real bytes, lowest first, so the output keeps
                        // exactly the input length.
                        for (int n = 0; n < num2; n++)
                        {
                            if (n > 0)
                            {
                                mask <<= 8;
                                shift += 8;
                            }
                            output[num4 + n] = (byte)((result & mask) >> shift);
                        }
                    }
                    else
                    {
                        output[num4] = (byte)(result & 255u);
                        output[num4 + 1] = (byte)((result & 65280u) >> 8);
                        output[num4 + 2] = (byte)((result & 16711680u) >> 16);
                        output[num4 + 3] = (byte)((result & 4278190080u) >> 24);
                    }
                }

                m_RepositoryIdentifier = output;
            }

            // A record is a 4-byte length in the machine's byte order, followed by that many bytes
            // of UTF-16 text. For m = 0 and a prefix of 6, bytes 4..9 are copied and decoded as
            // three characters.
            int length = BitConverter.ToInt32(m_RepositoryIdentifier, m);

            try
            {
                byte[] MutableChars = new byte[length];
                Array.Copy(m_RepositoryIdentifier, m + 4, MutableChars, 0, length);
                return Encoding.Unicode.GetString(MutableChars, 0, MutableChars.Length);
            }
            catch
            {
                // Any failure while copying or decoding, such as a length running past the end of
                // the buffer, returns an empty string instead of throwing.
                return "";
            }
        }
    }


}
