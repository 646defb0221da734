/*
 * Encrypts and decrypts strings with AES, using a key string held by the instance and an IV of 16
 * zero bytes. Ciphertext is exchanged as Base64. Aes.Create defaults to CBC mode with PKCS7
 * padding, so output length is the UTF-8 input length rounded up to the next 16-byte block.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Api.Utils
{
    public class CryptoSecurity
    {
        private readonly string key = string.Empty;
        public CryptoSecurity()
        {
            // Setting aes.Key throws unless the key string encodes to 16, 24 or 32 UTF-8 bytes.
            key = "PLACEHOLDER_32_BYTE_AES_KEY_0000";
        }

        public string EncryptString(string plainInput)
        {
            byte[] iv = new byte[16];
            byte[] array;

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer also disposes the CryptoStream, which writes the
                        // final padded block into ms. Reading ms any earlier would miss that
                        // block.
                        using (StreamWriter sw = new StreamWriter(cs))
                            sw.Write(plainInput);

                        // MemoryStream.ToArray still works after the stream is closed. For
                        // example, "hello" is 5 bytes, which pads to 16, giving 24 Base64
                        // characters.
                        array = ms.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(array);
        }

        public string DecryptString(string cipherText)
        {
            byte[] iv = new byte[16];
            // Malformed Base64 throws FormatException here. A wrong key or a damaged ciphertext
            // typically throws CryptographicException while reading.
            byte[] buffer = Convert.FromBase64String(cipherText);

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (MemoryStream ms = new MemoryStream(buffer))
                {
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader sr = new StreamReader(cs))
                            return sr.ReadToEnd();
                    }
                }
            }
        }
    }
}
