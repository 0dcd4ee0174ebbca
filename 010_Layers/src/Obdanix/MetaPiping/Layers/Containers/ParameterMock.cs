/*
 * Decides a true or false result from an offset into an embedded resource. The resource is
 * decrypted once and cached in roleMock, and a second table, _PrototypeMock, is built once from
 * the assembly. ReflectMock then reads a four-byte integer at the given offset of the first table
 * and tests whether the second table holds 128 at that position. Both caches are filled on the
 * first call that finds them empty.
 */
using System.Reflection;
using System.Security.Cryptography;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Layers.Containers
{
    internal partial class ParameterMock
    {
        /// <summary>
        /// License mock method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReflectMock(int m)
        {
            if (roleMock.Length == 0)
            {
                Assembly assembly = typeof(ParameterMock).Assembly;
                BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream("4afd5ddc-fee1-4e43-868b-421b76a7484a"));
                reader.BaseStream.Position = 0L;
                byte[] encrypted = reader.ReadBytes((int)reader.BaseStream.Length);
                byte[] keyMock = new byte[32];
                byte[] patternMock = new byte[16];
                byte[] token = assembly.GetName().GetPublicKeyToken();
                // When the assembly has a public key token, its first eight bytes fill the odd
                // positions of the IV; the even positions keep their allocated value.
                if (token != null && token.Length > 0)
                {
                    patternMock[1] = token[0];
                    patternMock[3] = token[1];
                    patternMock[5] = token[2];
                    patternMock[7] = token[3];
                    patternMock[9] = token[4];
                    patternMock[11] = token[5];
                    patternMock[13] = token[6];
                    patternMock[15] = token[7];
                }
                SymmetricAlgorithm algorithm = VisitMock();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform transform = algorithm.CreateDecryptor(keyMock, patternMock);
                MemoryStream output = new MemoryStream();
                CryptoStream crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
                crypto.Write(encrypted, 0, encrypted.Length);
                // FlushFinalBlock processes the last block and its padding before output is read,
                // so roleMock holds the whole decrypted resource.
                crypto.FlushFinalBlock();
                roleMock = output.ToArray();
                output.Close();
                crypto.Close();
                reader.Close();
            }
            if (_PrototypeMock.Length == 0)
            {
                _PrototypeMock = CloneMock(StartMock(typeof(ParameterMock).Assembly).ToString());
            }
            int v = 0;
            try
            {
                // Reads four bytes starting at offset m, in the platform's byte order. If m is out
                // of range, the exception is swallowed and v stays 0, so index 0 is tested
                // instead.
                byte[] roleBytes = new byte[4]; roleBytes[0] = roleMock[0 + m]; roleBytes[1] = roleMock[1 + m]; roleBytes[2] = roleMock[2 + m]; roleBytes[3] = roleMock[3 + m]; v = BitConverter.ToInt32(roleBytes, 0);
            }
            catch
            {
            }
            // Any failure indexing _PrototypeMock, such as a negative or too large v, falls
            // through to return false.
            try
            {
                if (_PrototypeMock[v] == 128)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
