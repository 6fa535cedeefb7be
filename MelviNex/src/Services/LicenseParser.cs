/*
 * Turns an encrypted license string into a LicenseObject. The text is Base64-decoded and decrypted
 * with Triple DES in ECB mode with PKCS7 padding; the key is the MD5 hash of the UTF-8 bytes of a
 * configured secret string. The resulting UTF-8 text is deserialized from JSON. Failures never
 * leave TryDecodeLicense: they are logged when a logger was given and reported as a null result.
 */
using MelviNex.Interface;
using MelviNex.Models;
using System;
using System.Security.Cryptography;
using System.Text;

namespace MelviNex.Services
{
    public class LicenseParser : ILicenseParser
    {
        private readonly IExceptionLogger _logger;
        private string _hash { get; set; }
       

        /// <summary>
        /// Uses a built-in key string, while the other constructor lets callers supply one and
        /// rejects blank values.
        /// </summary>
        public LicenseParser( IExceptionLogger logger = null)
        {
            _logger = logger;
            _hash = "<LICENSE_DECRYPTION_KEY>";
        }

        public LicenseParser(string hash, IExceptionLogger logger = null)
        {
            if (string.IsNullOrWhiteSpace(hash))
            {
                throw new ArgumentException(InternalMessageEnum.ValueCannotBeNullOrWhitespace.ToString(), nameof(hash));
            }
            _logger = logger;
            _hash = hash;
        }

        public LicenseObject CheckLicense(string cipherLicense)
        {
            // Behaves exactly like TryDecodeLicense, so callers must check the result for null.
            return TryDecodeLicense(cipherLicense);
        }

        public LicenseObject TryDecodeLicense(string cipherLicense)
        {
            LicenseObject license = null;
            try
            {
                license = SerializeJson<LicenseObject>.DeserializeJsonData(Decrypt(cipherLicense));
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
            }

            return license;
        }

        private string Decrypt(string cipher)
        {
            try
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    using (var tripleDes = new TripleDESCryptoServiceProvider())
                    {
                        // MD5 yields 16 bytes, which Triple DES accepts as a two-part key.
                        tripleDes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(_hash));
                        tripleDes.Mode = CipherMode.ECB;
                        tripleDes.Padding = PaddingMode.PKCS7;

                        using (ICryptoTransform decryptorCryptoTransform = tripleDes.CreateDecryptor())
                        {
                            // Invalid Base64 throws FormatException, and a wrong key or corrupt
                            // data usually fails the padding check with CryptographicException.
                            // Both propagate to TryDecodeLicense.
                            var cipherText = Convert.FromBase64String(cipher);
                            var text = decryptorCryptoTransform.TransformFinalBlock(cipherText, 0, cipherText.Length);


                            return Encoding.UTF8.GetString(text);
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
