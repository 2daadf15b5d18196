using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QuavoTo
{
    /// <summary>
    /// 端末に保存するファイルの暗号化
    /// 鍵はアプリのマスターキーとファイルごとの鍵から作る。鍵が空のファイルは平文のまま扱う
    /// </summary>
    public static class Crypt
    {
        public enum CRYPT_TYPE
        {
            AES_256,
        }

        private const int IV_SIZE = 16;

        public static string MasterKey
        {
            get { return "QuavoTo-8f3c1a6e2d94b07c5e1f3a28"; }
        }

        /// <summary>
        /// 暗号化する。先頭にIVを付ける
        /// </summary>
        public static byte[] EncryptAES(byte[] data, string masterKey, string key, CRYPT_TYPE type)
        {
            if (string.IsNullOrEmpty(key))
            {
                return data;
            }

            using (Aes aes = CreateAES(masterKey, key, type))
            {
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, IV_SIZE);
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        byte[] encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);
                        ms.Write(encrypted, 0, encrypted.Length);
                    }
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// EncryptAESで暗号化したデータを戻す
        /// </summary>
        public static byte[] DecryptAES(byte[] data, string masterKey, string key, CRYPT_TYPE type)
        {
            if (string.IsNullOrEmpty(key))
            {
                return data;
            }

            using (Aes aes = CreateAES(masterKey, key, type))
            {
                byte[] iv = new byte[IV_SIZE];
                System.Array.Copy(data, iv, IV_SIZE);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, IV_SIZE, data.Length - IV_SIZE);
                }
            }
        }

        private static Aes CreateAES(string masterKey, string key, CRYPT_TYPE type)
        {
            Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(masterKey + key));
            }
            return aes;
        }
    }
}
