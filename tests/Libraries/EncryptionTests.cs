/*
 * Checks that text encrypted by the server-side service is decrypted back unchanged by the
 * client-side service. The JSON includes non-ASCII Polish letters to check that they survive the
 * round trip.
 */
using TorteRel.Parser.Client.Services;
using TorteRel.Parser.Server.Services;
using Xunit;

namespace BranoNo.Tests.Libraries
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            string json = "{\"FtpSftpUrl\":\"127.0.0.1\",\"FtpSftpUserName\":\"łódź\"}";
            string cipher = new TorteRelParserServerService().Encrypt(json);

            Assert.NotEqual(json, cipher);
            Assert.Equal(json, new TorteRelParserClientService().Decrypt(cipher));
        }
    }
}
