/*
 * Decrypts an embedded resource once into m_RegAlgo and builds m_SerializerAlgo once from the
 * assembly through QueryRules and DeleteRules, both kept as shared static state. Each call then
 * reads a 32-bit index from m_RegAlgo at offset g and reports whether m_SerializerAlgo holds 128
 * at that index. Failed reads are swallowed, so the method returns a bool rather than throwing.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Nodes;
using devDept.Geometry;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Project.RawModel;
using System;
using System.Linq;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Core;
using System.Xml.Schema;
using System.IO;
using Obdanix.MetaPiping.Project;
using System.Reflection;
using devDept.Eyeshot.Entities;
using Obdanix.Aster.Profiles;
using Obdanix.Reporting;
using Obdanix.Aster.Core;
using Obdanix.Aster.Bom;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obdanix.States
{
    internal partial class AttrAlgo
    {


        /// <summary>
        /// Returns true only when the byte of m_SerializerAlgo chosen by the four bytes at offset g
        /// of m_RegAlgo equals 128. If g leaves fewer than four bytes to read, index stays 0 and
        /// element 0 is checked instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool PrepareRules(int g)
        {
            // An empty m_RegAlgo means nothing has been decrypted yet, so the resource is read and
            // decrypted only on the first call.
            if (m_RegAlgo.Length == 0)
            {
                var reader = new BinaryReader(typeof(AttrAlgo).Assembly.GetManifestResourceStream("3552e567-2f6f-41fc-a63f-31c54e532323"));
                reader.BaseStream.Position = 0;
                byte[] encryptedRules = reader.ReadBytes((int)reader.BaseStream.Length);

                // Placeholder key material.
                byte[] attrAlgoRule_1 = new byte[32];
                // Sixteen bytes are used as the IV passed to the decryptor together with the
                // 32-byte key.
                byte[] attrAlgoRule_77 = new byte[16];

                byte[] tokenRule = typeof(AttrAlgo).Assembly.GetName().GetPublicKeyToken();
                // Only the first eight token bytes are copied, into the odd IV positions; a null
                // or empty token leaves the IV unchanged.
                if (tokenRule != null && tokenRule.Length > 0)
                {
                    attrAlgoRule_77[1] = tokenRule[0];
                    attrAlgoRule_77[3] = tokenRule[1];
                    attrAlgoRule_77[5] = tokenRule[2];
                    attrAlgoRule_77[7] = tokenRule[3];
                    attrAlgoRule_77[9] = tokenRule[4];
                    attrAlgoRule_77[11] = tokenRule[5];
                    attrAlgoRule_77[13] = tokenRule[6];
                    attrAlgoRule_77[15] = tokenRule[7];
                }

                System.Security.Cryptography.SymmetricAlgorithm tf = AwakeRules();
                // CBC mode is set before CreateDecryptor so the transform uses it.
                tf.Mode = System.Security.Cryptography.CipherMode.CBC;

                System.Security.Cryptography.ICryptoTransform tg = tf.CreateDecryptor(attrAlgoRule_1, attrAlgoRule_77);
                using (var ms = new System.IO.MemoryStream())
                {
                    using (var cs = new System.Security.Cryptography.CryptoStream(ms, tg, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        cs.Write(encryptedRules, 0, encryptedRules.Length);
                        // FlushFinalBlock processes the last block and its padding before ToArray
                        // reads the output; without it the final plaintext block would be missing.
                        cs.FlushFinalBlock();
                        m_RegAlgo = ms.ToArray();
                    }
                }

                reader.Close();
            }

            if (m_SerializerAlgo.Length == 0)
            {
                // Built only once, from the text QueryRules returns for this assembly.
                m_SerializerAlgo = DeleteRules(QueryRules(typeof(AttrAlgo).Assembly).ToString());
            }

            int index = 0;
            byte[] reg1;
            try
            {
                reg1 = new byte[4];

                // For g = 4, bytes 4 to 7 become reg1[0..3]; on a little-endian machine the bytes
                // 02 01 00 00 give index 258.
                for (int i = 0; i < 4; i++)
                {

                    if (i == 0)
                    {
                        reg1[0] = m_RegAlgo[g];
                    }
                    else if (i == 1)
                    {
                        reg1[1] = m_RegAlgo[g + i];
                    }
                    else if (i == 2)
                    {
                        reg1[2] = m_RegAlgo[g + i];
                    }
                    else if (i == 3)
                    {
                        reg1[3] = m_RegAlgo[g + 3];
                    }

                }
                index = BitConverter.ToInt32(reg1, 0);
                
            }
            catch { }

            // An index outside m_SerializerAlgo throws here and is caught, which leads to false.
            try
            {
                if (m_SerializerAlgo[index] == 128)
                {
                    return true;
                }
            }
            catch { }

            // Also reached when the selected byte is anything other than 128.
            return false;
        }
    }
}
