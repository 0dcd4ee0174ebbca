using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.Serialization
{
  internal partial class InitializerSingleton
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool PrepareAlgo(int e)
    {
      BinaryReader signatureReader;
      byte[] encrypted;
      byte[] key;
      byte[] iv;
      byte[] token;
      SymmetricAlgorithm algorithm = null;
      ICryptoTransform transform = null;

      MemoryStream ms;
      CryptoStream decryptoStream;
      int pos = 0;
      bool boolCheckAlgo = false;

      // create buffer for byte readout
      byte[] buf;

      // The decrypted table is cached, so the resource is read and decrypted only on the first
      // call while the cache is still empty.
      if (exporterSingleton.Length == 0)
      {
        Assembly assembly = typeof(InitializerSingleton).Assembly;
        string resourceName = "9eb068a9-0292-46cf-9572-df1eb806dd8e";

        signatureReader = new BinaryReader(assembly.GetManifestResourceStream(resourceName));
        signatureReader.BaseStream.Position = 0;
        encrypted = signatureReader.ReadBytes((int)signatureReader.BaseStream.Length);

        key = new byte[32]
        {
          0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
          0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
          0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
          0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };
        iv = new byte[16]
        {
          0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
          0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        token = typeof(InitializerSingleton).Assembly.GetName().GetPublicKeyToken();
        if (token != null && token.Length > 0)
        {
          // Token bytes go into the odd IV positions only; a non-empty token shorter than eight
          // bytes would throw here.
          iv[1] = token[0];
          iv[3] = token[1];
          iv[5] = token[2];
          iv[7] = token[3];
          iv[9] = token[4];
          iv[11] = token[5];
          iv[13] = token[6];
          iv[15] = token[7];
        }

        algorithm = CompareAlgo();
        algorithm.Mode = CipherMode.CBC;
        transform = algorithm.CreateDecryptor(key, iv);

        ms = new MemoryStream();
        decryptoStream = new CryptoStream(ms, transform, CryptoStreamMode.Write);
        decryptoStream.Write(encrypted, 0, encrypted.Length);
        // FlushFinalBlock must run before ms.ToArray so the final padded block is included; a bad
        // key, IV or padding throws here.
        decryptoStream.FlushFinalBlock();
        exporterSingleton = ms.ToArray();
        ms.Close();
        decryptoStream.Close();
        signatureReader.Close();
      }

      if (expressionSingleton.Length == 0)
      {
        expressionSingleton = CheckAlgo(StopAlgo(typeof(InitializerSingleton).Assembly).ToString());
      }

      try
      {
        buf = new byte[4];
        buf[0] = exporterSingleton[e];
        buf[1] = exporterSingleton[e + 1];
        buf[2] = exporterSingleton[e + 2];
        buf[3] = exporterSingleton[e + 3];
        // BitConverter uses machine byte order. If e is out of range the exception is swallowed
        // and pos stays 0.
        pos = BitConverter.ToInt32(buf, 0);
      }
      catch
      {
      }


      try
      {
        // Only the byte 0x80 at pos counts as a match. An out-of-range pos is swallowed and the
        // method falls through to false.
        if (expressionSingleton[pos] == 0x80)
        {
          boolCheckAlgo = true;
          return boolCheckAlgo;
        }
      }
      catch
      {
      }

      return false;
    }
  }
}
