/*
 * Encrypts text with Triple DES and returns Base64, deriving the cipher key on each call from the
 * MD5 hash of the stored key string, so the same key string and input always give the same output.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TorteRel.Parser.Server.Services
{
    public class TorteRelParserServerService
    {
        #region Properties
        private string _hash { get; set; }

        #endregion

        #region Constructors
        public TorteRelParserServerService()
        {
            // The parameterless constructor falls back to this built-in key string.
            _hash = "<ENCRYPTION_KEY>";
        }

        public TorteRelParserServerService(string hash)
        {
            _hash = hash;
        }
        #endregion

        #region Encrypt
        /// <summary>
        /// Encrypt a string.
        /// </summary>
        /// <param name="plainText">String to be encrypted</param>
        /// <returns>Encrypted string</returns>
        public string Encrypt(string plainText)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                using (TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider())
                {
                    // MD5 yields 16 bytes, which Triple DES accepts as a two-part key.
                    tripleDESCryptoServiceProvider.Key =  md5.ComputeHash(Encoding.UTF8.GetBytes(_hash));
                    tripleDESCryptoServiceProvider.Mode = CipherMode.ECB;
                    // ECB needs no IV, and PKCS7 pads to 8-byte blocks, so a 5-byte input becomes
                    // 8 bytes and then 12 Base64 characters.
                    tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform cTransform = tripleDESCryptoServiceProvider.CreateEncryptor())
                    {
                        byte[] toEncryptArray = Encoding.UTF8.GetBytes(plainText);
                        return Convert.ToBase64String(cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length));
                    }
                }
            }
        }
        #endregion    
    }
}
