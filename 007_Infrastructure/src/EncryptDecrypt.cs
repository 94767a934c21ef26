/*
 * Encrypts and decrypts bytes with AES, deriving both key and IV from a string through SHA-256.
 * The same string therefore always gives the same key and IV, which is what lets Decrypt reverse
 * Encrypt. The Mono pair wraps this for text: UTF-8 then Base64 on the way out, and the reverse on
 * the way back.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Infrastructure
{
    /// <summary>
    /// 加密解密（AES，密钥由名称经 SHA256 得出）
    /// </summary>
    public static class EncryptDecrypt
    {
        /// <summary>
        /// 加密数据
        /// </summary>
        public static byte[] Encrypt(string key, byte[] data)
        {
            using (Aes aes = CreateAes(key))
            {
                // With the default CBC mode and PKCS7 padding, output length rounds up to the next
                // multiple of 16: 5 input bytes give 16, and 16 give 32.
                return Transform(aes.CreateEncryptor(), data);
            }
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        public static byte[] Decrypt(string key, byte[] data)
        {
            using (Aes aes = CreateAes(key))
            {
                return Transform(aes.CreateDecryptor(), data);
            }
        }

        /// <summary>
        /// 加密发给服务器的名称，结果为 Base64
        /// </summary>
        public static string EncryptMono(string name, string value)
        {
            // A null value is encrypted as the empty string.
            return Convert.ToBase64String(Encrypt(name, Encoding.UTF8.GetBytes(value ?? "")));
        }

        /// <summary>
        /// 解密 EncryptMono 的结果
        /// </summary>
        public static string DecryptMono(string name, string value)
        {
            // Throws FormatException when value is not valid Base64.
            return Encoding.UTF8.GetString(Decrypt(name, Convert.FromBase64String(value)));
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                // The 32-byte hash is used whole as a 256-bit key.
                aes.Key = hash;
                aes.IV = new byte[16];
                // The IV is the last 16 bytes of the same hash, bytes 16 to 31.
                Array.Copy(hash, 16, aes.IV, 0, 16);
            }
            return aes;
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            // The transform is disposed together with the stream.
            using (transform)
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block into ms, so ToArray
                // must come after this block ends.
                using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
