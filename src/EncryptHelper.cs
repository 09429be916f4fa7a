using System;
using System.Security.Cryptography;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// AES-256 (CBC, PKCS7) of UTF-8 text with a fixed key and IV; the cipher text is Base64.
    /// This is the encoding of encrypted saves, so the key and IV must never change.
    /// </summary>
    public static class EncryptHelper
    {
        static readonly byte[] key = Encoding.UTF8.GetBytes("EncoreSaverMgrAesKey_0123456789!");
        static readonly byte[] iv = Encoding.UTF8.GetBytes("EncoreSaverMgrIV");

        public static string AESEncrypt(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] bytes = Encoding.UTF8.GetBytes(plain ?? string.Empty);
                return Convert.ToBase64String(aes.EncryptCbc(bytes, iv, PaddingMode.PKCS7));
            }
        }

        public static string AESDecrypt(string cipher)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] bytes = Convert.FromBase64String(cipher ?? string.Empty);
                return Encoding.UTF8.GetString(aes.DecryptCbc(bytes, iv, PaddingMode.PKCS7));
            }
        }
    }
}
