using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LantaVia.Utils
{
    public static class FileEncryptor
    {
        /// <summary>
        /// The salt is random, as long as ck's UTF-8 bytes. DecryptFile must be given the same ck
        /// to read the same number of header bytes.
        /// </summary>
        public static void EncryptFile(string filePath, string password, string ck)
        {
            // A fresh random salt per file, so no two files share a key and IV
            byte[] salt = RandomNumberGenerator.GetBytes(Encoding.UTF8.GetBytes(ck).Length);

            // Derive the key using PBKDF2
            using (Aes aes = Aes.Create())
            {
                // Key and IV both come from one PBKDF2 stream (32 then 16 bytes) over this file's
                // salt.
                Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(password, salt, 10000);
                aes.Key = keyDerivation.GetBytes(32); // 256 bits
                aes.IV = keyDerivation.GetBytes(16); // 128 bits

                // Read the file and encrypt its contents
                using (FileStream inputFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                using (FileStream outputFileStream = new FileStream(filePath + ".enc", FileMode.Create, FileAccess.Write))
                {
                    // Write the salt to the output file
                    outputFileStream.Write(salt, 0, salt.Length);

                    // Encrypt the file contents
                    using (CryptoStream cryptoStream = new CryptoStream(outputFileStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Disposing the CryptoStream writes the final padded block. It must close
                        // before the rename below or the output is truncated.
                        inputFileStream.CopyTo(cryptoStream);
                    }
                }

                // Replace the original file with the encrypted file
                File.Delete(filePath);
                // The original is deleted before the move, so a failed move leaves only the .enc
                // file.
                File.Move(filePath + ".enc", filePath);
            }
        }

        public static void DecryptFile(string filePath, string password, string ck)
        {
            // Convert the salt to a byte array
            byte[] salt = Encoding.UTF8.GetBytes(ck);

            // Read the salt from the input file
            using (FileStream inputFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // This overwrites the ck-derived salt with the file header. Its length comes from
                // ck, not from the file.
                inputFileStream.Read(salt, 0, salt.Length);

                // Derive the key using PBKDF2
                using (Aes aes = Aes.Create())
                {
                    Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(password, salt, 10000);
                    aes.Key = keyDerivation.GetBytes(32); // 256 bits
                    aes.IV = keyDerivation.GetBytes(16); // 128 bits

                    // Decrypt the file contents
                    using (CryptoStream cryptoStream = new CryptoStream(inputFileStream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (FileStream outputFileStream = new FileStream(filePath + ".dec", FileMode.Create, FileAccess.Write))
                    {
                        // A wrong password or salt normally fails with a padding error here,
                        // before the original is deleted.
                        cryptoStream.CopyTo(outputFileStream);
                    }
                }

                // Replace the original file with the decrypted file
                File.Delete(filePath);
                File.Move(filePath + ".dec", filePath);
            }
        }
    }
}
