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
            return default;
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
            return default;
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
            return default;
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
            return default;
        }
    }
}
