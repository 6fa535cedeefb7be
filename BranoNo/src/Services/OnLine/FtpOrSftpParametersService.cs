/*
 * Stores and loads a settings object of type T as encrypted JSON. SaveToFile serializes with
 * Newtonsoft.Json, encrypts with the server parser and writes the text, while ReadFromFile and
 * ReadFromQRCodeString decrypt with the client parser and deserialize. ReadFromFile therefore
 * expects file content written as SaveToFile writes it. A missing file or a null or empty string
 * yields default(T), which is null for reference types, rather than an exception.
 */
using TorteRel.Parser.Client.Services;
using TorteRel.Parser.Server.Services;
using Newtonsoft.Json;
using System.IO;

namespace BranoNo.Services.OnLine
{
    public static class FtpOrSftpParametersService<T>
    {
        public static void SaveToFile(T parameters, string fileName)
        {
            var jsonToEncrypt = JsonConvert.SerializeObject(parameters);
            var parameterParser = new TorteRelParserServerService();
            var encrypted = parameterParser.Encrypt(jsonToEncrypt);
            File.WriteAllText(fileName, encrypted);
        }
        public static T ReadFromFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                string fileContent = File.ReadAllText(fileName);
                var parameterParser = new TorteRelParserClientService();
                var decrypted = parameterParser.Decrypt(fileContent);
                var parameters = JsonConvert.DeserializeObject<T>(decrypted);
                return parameters;
            }
            else
            {
                return default(T);
            }
        }

        public static T ReadFromQRCodeString(string str)
        {
            if(!string.IsNullOrEmpty(str))
            {
                var parameterParser = new TorteRelParserClientService();
                var decrypted = parameterParser.Decrypt(str);
                var parameters = JsonConvert.DeserializeObject<T>(decrypted);
                return parameters;
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Returns default(T) whether or not the file existed, so the result does not show which
        /// case occurred.
        /// </summary>
        public static T DeleteConfigFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
                return default(T);
            }
            else
            {
                return default(T);
            }
        }
    }
}
