/*
 * Turns Base64 text back into a string with Triple DES. Each Decrypt call derives the key afresh:
 * the UTF-8 bytes of _hash are hashed with MD5, and the 16-byte digest serves as a two-key Triple
 * DES key in ECB mode with PKCS7 padding. Input must be Base64 of data encrypted with the same key
 * string, mode and padding, and bad Base64 throws FormatException. A wrong key usually fails the
 * padding check with a CryptographicException, but it can also give garbled text, since the bytes
 * are read as UTF-8 without validation.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TorteRel.Parser.Client.Services
{
    public class TorteRelParserClientService
    {
        #region Properties
        private string _hash { get; set; }

        #endregion

        #region Constructors
        public TorteRelParserClientService()
        {
            _hash = "<ENCRYPTION_KEY>";
        }
        #endregion

        #region Decrypt
        /// <summary>
        /// Decrypt a string made by TorteRelParserServerService.Encrypt with the same key.
        /// </summary>
        /// <param name="cipher">Encrypted string</param>
        /// <returns>Decrypted string</returns>
        public string Decrypt(string cipher)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                using (TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider())
                {
                    tripleDESCryptoServiceProvider.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(_hash));
                    tripleDESCryptoServiceProvider.Mode = CipherMode.ECB;
                    tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform cTransform = tripleDESCryptoServiceProvider.CreateDecryptor())
                    {
                        byte[] toDecryptArray = Convert.FromBase64String(cipher);
                        return Encoding.UTF8.GetString(cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length));
                    }
                }
            }
        }
        #endregion
    }
}
