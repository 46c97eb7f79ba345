/*
 * Decrypts base64-encoded ciphertext with AES in CBC mode with PKCS7 padding and returns the
 * plaintext as a string.
 */
using System;
using System.Security.Cryptography;
using static System.Net.Mime.MediaTypeNames;

namespace LantaVia.DownloadingSytem
{
    public class TextDecryptor
    {

        public TextDecryptor()
        {

        }


        /// <summary>
        /// The key must be 16, 24 or 32 bytes and the decoded IV 16 bytes. Malformed base64 throws
        /// FormatException, and a wrong key or bad padding usually throws CryptographicException.
        /// </summary>
        public string DecryptText(byte[] key, string ivBase64, string encryptedTextBase64)
        {
            byte[] iv = Convert.FromBase64String(ivBase64);
            byte[] encryptedText = Convert.FromBase64String(encryptedTextBase64);

            
            // Decrypt the text using AES
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (var decryptor = aes.CreateDecryptor())
                {
                    using (var ms = new System.IO.MemoryStream(encryptedText))
                    {
                        using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            // StreamReader decodes the bytes as UTF-8 unless a byte-order mark
                            // indicates another encoding.
                            using (var reader = new System.IO.StreamReader(cs))
                            {
                               return  reader.ReadToEnd();
                               
                            }
                        }
                    }
                }
            }


        }

    }
}
