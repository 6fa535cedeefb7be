/*
 * Decrypts a Base64 license string with Triple DES and returns the UTF-8 plaintext. GetDecrypt
 * forwards to Decrypt, which derives the key from the hash property, decodes the input and runs a
 * single final-block decryption, passing any exception on to the caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MelviNex.Models
{
    [Obsolete]
    internal class GenerateLicenseHelper
    {
        private string hash { get; set; } = "YOUR_LICENSE_DECRYPTION_KEY";

        public string GetDecrypt(string license)
        {
            try
            {
                return Decrypt(license);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string Decrypt(string cipher)
        {
            try
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    using (var tripleDES = new TripleDESCryptoServiceProvider())
                    {
                        // MD5 yields 16 bytes, which Triple DES accepts as a two-part key, so any
                        // text held in hash maps to a valid key length.
                        tripleDES.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(hash));
                        // ECB takes no IV, so each 8-byte block is decrypted on its own with the
                        // same key.
                        tripleDES.Mode = CipherMode.ECB;
                        tripleDES.Padding = PaddingMode.PKCS7;
                        using (ICryptoTransform transform = tripleDES.CreateDecryptor())
                        {
                            // Input that is not valid Base64 fails here, before decryption; a
                            // wrong key or damaged data usually fails inside TransformFinalBlock
                            // on the PKCS7 padding check.
                            byte[] textBytes = Convert.FromBase64String(cipher);
                            byte[] bytes = transform.TransformFinalBlock(textBytes, 0, textBytes.Length);

                            return Encoding.UTF8.GetString(bytes);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
