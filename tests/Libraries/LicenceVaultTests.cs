/*
 * Runs BasicLicenseVault against a local HTTP server that answers every request with 403. It uses
 * a fixed device number and a fresh temp directory, then checks that invalid licence text and a
 * refused remote fetch are reported, and that a vault file holding garbage lists nothing and is
 * deleted by SanitizeVault and ClearVault. A second test checks that FileLicenseStorage creates
 * its LicStore folder under the configured directory.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MelviNex.Interface;
using MelviNex.Models;
using MelviNex.Services;
using Xunit;

namespace BranoNo.Tests.Libraries
{
    public class LicenceVaultTests
    {
        private class Device : IMachineNumber
        {
            public string DevID() => "0123456789";
        }

        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public async Task VaultRefusesWhatIsNoLicenceAndARefusingServer()
        {
            // Binding to port 0 lets the OS pick a free port, which is released again so
            // HttpListener can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // A background loop answers each request with 403 until the server stops.
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    context.Response.StatusCode = 403;
                    context.Response.Close();
                }
            });

            string dir = TempDir();
            // The vault file lives at dir/Licenses/jretail.lic, as built on the next line.
            BasicLicenseVault.Init(new Device(), "Jretail", "customer-key", "jretail.lic", dir, "Licenses", $"http://127.0.0.1:{port}/api");
            string vaultFile = Path.Combine(dir, "Licenses", "jretail.lic");

            Assert.True(BasicLicenseVault.InitiatedSuccessfully);
            Assert.Equal(InternalMessageEnum.InvalidLicenseString, BasicLicenseVault.TryAddLicenseStringToVault("to nie jest licencja"));
            Assert.Equal(InternalMessageEnum.GeneralErrorOccured, await BasicLicenseVault.ReadRemoteLicensesToVault());
            // Neither failed call leaves a vault file behind.
            Assert.False(File.Exists(vaultFile));

            // A line that is not a licence gives empty module and licence lists.
            File.WriteAllLines(vaultFile, new[] { "to nie jest licencja" });
            Assert.Empty(BasicLicenseVault.ListActiveModules());
            Assert.Empty(BasicLicenseVault.ListAllLicenses());
            BasicLicenseVault.SanitizeVault();
            Assert.False(File.Exists(vaultFile));

            File.WriteAllLines(vaultFile, new[] { "x" });
            BasicLicenseVault.ClearVault();
            Assert.False(File.Exists(vaultFile));
            // Stopping clears IsListening, which ends the background loop.
            server.Stop();
        }

        [Fact]
        public void FileLicenseStorageWorksOnThisMachinesPaths()
        {
            // The static directory is set before the storage is created, and RetrieveAllLicenses
            // is expected to create LicStore inside it.
            ConfigDirectory._LicenseDirectory = TempDir();

            Assert.Empty(new FileLicenseStorage().RetrieveAllLicenses());
            Assert.True(Directory.Exists(Path.Combine(ConfigDirectory._LicenseDirectory, "LicStore")));
        }
    }
}
