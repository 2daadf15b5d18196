using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QuavoTo
{
    /// <summary>
    /// ファイル・パス・ハッシュのユーティリティ
    /// </summary>
    public static class FileUtil
    {
        public static string CombinePath(params string[] paths)
        {
            return Path.Combine(paths);
        }

        public static string GetDirectoryPath(string path)
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// ファイルパスの親ディレクトリがなければ作る
        /// </summary>
        public static void CreateDirectoryIfNotExist(string path)
        {
            string dirPath = GetDirectoryPath(path);
            if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
        }

        /// <summary>
        /// ファイルあるいはディレクトリ（中身ごと）を消す
        /// </summary>
        public static void Delete(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 文字列（UTF-8）のMD5
        /// </summary>
        public static byte[] GetHash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        /// <summary>
        /// 文字列（UTF-8）のMD5を16進数で返す
        /// </summary>
        public static string GetHashString(string text)
        {
            return ToHexString(GetHash(text));
        }

        /// <summary>
        /// バイト列のMD5を16進数で返す
        /// </summary>
        public static string CalcMd5(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create())
            {
                return ToHexString(md5.ComputeHash(bytes));
            }
        }

        /// <summary>
        /// UTF-8のBOMを除いて文字列にする
        /// </summary>
        public static string GetTextWithoutBOM(byte[] bytes)
        {
            int offset = 0;
            if (bytes.Length >= 3 && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF)
            {
                offset = 3;
            }
            return Encoding.UTF8.GetString(bytes, offset, bytes.Length - offset);
        }

        private static string ToHexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
