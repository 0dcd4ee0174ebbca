using System.Security.Cryptography;

namespace Obdanix.Helper
{
    /// <summary>
    /// Classe regroupant des fonctions de sécurité, cryptogarpie, etc.
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// Encryptage RijndaelManaged utilisant les systèmes Windows de stockage de données secures
        /// </summary>
        /// <param name="clearData">Données non cryptées</param>
        /// <param name="Key">Clé d'encryptage</param>
        /// <param name="IV">Vecteur d'initialisation</param>
        /// <returns>Données cryptées</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            using (var rijndael = new RijndaelManaged { Key = Key, IV = IV })
                return Transform(clearData, rijndael.CreateEncryptor());
        }

        /// <summary>
        /// Encryptage RijndaelManaged (AES 128) avec mot de passe 
        /// </summary>
        /// <param name="clearText"> Chaine encodée en base64 des données non cryptées</param>
        /// <param name="Password"> Mot de passe non crypté</param>
        /// <returns>Chaine encodée en base64 des données cryptées</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Encrypt(string clearText, string Password)
        {
            using (var rijndael = CreateFromPassword(Password))
                return System.Convert.ToBase64String(Transform(System.Convert.FromBase64String(clearText), rijndael.CreateEncryptor()));
        }

        /// <summary>
        /// Décryptage RijndaelManaged utilisant les systèmes Windows de stockage de données secures
        /// </summary>
        /// <param name="cipherData">Données cryptées</param>
        /// <param name="Key">Clé d'encryptage</param>
        /// <param name="IV">Vecteur d'initialisation</param>
        /// <returns>Données non cryptées</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            using (var rijndael = new RijndaelManaged { Key = Key, IV = IV })
                return Transform(cipherData, rijndael.CreateDecryptor());
        }

        /// <summary>
        /// Décryptage RijndaelManaged avec mot de passe
        /// </summary>
        /// <param name="cipherText">Chaine encodée en base64 des données cryptées</param>
        /// <param name="Password">Mot de passe en clair</param>
        /// <returns>Chaine encodéein base64 des données non cryptées</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Decrypt(string cipherText, string Password)
        {
            using (var rijndael = CreateFromPassword(Password))
                return System.Convert.ToBase64String(Transform(System.Convert.FromBase64String(cipherText), rijndael.CreateDecryptor()));
        }

        /// <summary>
        /// Clé et vecteur AES 128 dérivés du mot de passe (PBKDF2).
        /// </summary>
        private static RijndaelManaged CreateFromPassword(string aPassword)
        {
            using (var derive = new Rfc2898DeriveBytes(aPassword, System.Text.Encoding.ASCII.GetBytes("Obdanix.Helper"), 1000))
                return new RijndaelManaged { KeySize = 128, Key = derive.GetBytes(16), IV = derive.GetBytes(16) };
        }

        private static byte[] Transform(byte[] aData, ICryptoTransform aTransform)
        {
            using (aTransform)
            using (var output = new System.IO.MemoryStream())
            {
                using (var stream = new CryptoStream(output, aTransform, CryptoStreamMode.Write))
                    stream.Write(aData, 0, aData.Length);
                return output.ToArray();
            }
        }
    }
}
