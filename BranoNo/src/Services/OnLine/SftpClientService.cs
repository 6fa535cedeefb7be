/*
 * Offers the same listing, search and download operations as the FTP service, but over SFTP with
 * SSH.NET, connecting to the configured host on port 22 with the Parametry credentials. Each SFTP
 * call creates its own SftpClient, connects and disconnects. Server keys are checked against a
 * per-app known-hosts file that trusts the first key seen for a host. Listing produces
 * 'timestamp;fullname' lines, and IsFileInFtp searches exactly that two-field shape, while
 * GetFileList still sends an FTP NLST request through FtpWebRequest with the caller's
 * FtpUrlAndLogin.
 */
using BranoNo.Configuration;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BranoNo.Services.OnLine
{
    public class SftpClientService : IFtpOrSftpClientService
    {
        /// <summary>
        /// Reads the host and credentials from the same Parametry FTP settings the FTP service
        /// uses, freshly on each call.
        /// </summary>
        private SftpUrlAndLogin SetSftpUrlAndLogin()
        {
            SftpUrlAndLogin sftpUrlAndLogin = new SftpUrlAndLogin()
            {
                sftpurl = Parametry.FtpUrl,
                sftpUserName = Parametry.FtpUserName,
                sftpPassWord = Parametry.FtpUserPassword,
            };
            return sftpUrlAndLogin;
        }
        public string[] GetFileList(FtpUrlAndLogin ftpUrlAndLogin)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            System.Net.WebResponse response = null;
            StreamReader reader = null;
            try
            {
                System.Net.FtpWebRequest reqFTP = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(new Uri(ftpUrlAndLogin.url));
                reqFTP.UseBinary = true;
                reqFTP.Method = "NLST";
                reqFTP.Credentials = new System.Net.NetworkCredential(ftpUrlAndLogin.ftpUserName, ftpUrlAndLogin.ftpPassWord);
                reqFTP.KeepAlive = false;
                reqFTP.UsePassive = false;

                response = reqFTP.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                string line = reader.ReadLine();
                while (line != null)
                {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }
                if (result.Length == 0)
                {
                    return new string[] { };
                }
                result.Remove(result.ToString().LastIndexOf('\n'), 1);
                return result.ToString().Split('\n');
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// Matches lines with exactly two ';' fields whose second field contains searchFileName as
        /// a substring, so 'a.txt' matches a full path such as '/in/a.txt'; when several lines
        /// match, the last one is returned.
        /// </summary>
        public (bool, string) IsFileInFtp(string[] filesInFtp, string searchFileName)
        {
            bool isFileInFtp = false;
            string returnLine = string.Empty;
            if ((filesInFtp != null) && filesInFtp.Count() > 0)
            {
                foreach (var line in filesInFtp)
                {
                    string[] lineFields = line.Split(";");
                    if ((lineFields != null) && (lineFields.Length == 2))
                    {
                        int fileNameIndex = lineFields.Length;
                        if (lineFields[fileNameIndex - 1].Contains(searchFileName))
                        {
                            //Filename found in FTP
                            isFileInFtp = true;
                            returnLine = line;
                        }
                    }
                }
            }
            return (isFileInFtp, returnLine);
        }

        public string[] GetFilesListWithPropertiesFromFtp()
        {
            List<string> ftpFilesList = new List<string>();
            var ftpInfo = SetSftpUrlAndLogin();
            // The URL setting is used directly as the host name, and the port is fixed at 22.
            SftpClient client = new SftpClient(ftpInfo.sftpurl, 22, ftpInfo.sftpUserName, ftpInfo.sftpPassWord);
            // The handler sets CanTrust from the known-hosts check; with CanTrust false, Connect
            // throws instead of opening the session.
            client.HostKeyReceived += (sender, e) => e.CanTrust = IsKnownHostKey(ftpInfo.sftpurl, e.FingerPrintSHA256);
            client.Connect();
            // A null directory setting is replaced by an empty path.
            var filesList = client.ListDirectory(Parametry.FtpDirectory??"").ToList();
            client.Disconnect();
            string line = string.Empty;
            foreach (SftpFile file in filesList)
            {
                // Directories, including '.' and '..', are left out; each file becomes its UTC
                // last write time in FtpSynchDateTimeFormat, then ';', then its full remote path.
                if (!file.IsDirectory)
                {
                    ftpFilesList.Add(
                        file.LastWriteTimeUtc.ToString(Parametry.FtpSynchDateTimeFormat)
                        + ";" + file.FullName);
                }
            }
            string[] ftpFiles = ftpFilesList.ToArray();
            return ftpFiles;
        }

        /// <summary>
        /// Builds the remote path as Parametry.FtpDirectory + '/' + fileNameOnFtp; a null directory
        /// concatenates as empty text, giving '/a.txt' for 'a.txt'.
        /// </summary>
        public void DownloadFileFromFtp(string fileNameOnFtp, string fileFullNameDestination)
        {
            try
            {
                var ftpInfo = SetSftpUrlAndLogin();
                SftpClient client = new SftpClient(ftpInfo.sftpurl, 22, ftpInfo.sftpUserName, ftpInfo.sftpPassWord);
                client.HostKeyReceived += (sender, e) => e.CanTrust = IsKnownHostKey(ftpInfo.sftpurl, e.FingerPrintSHA256);
                client.Connect();

                // File.Create overwrites any existing destination, and the using block closes the
                // file before the client disconnects.
                using (Stream fileStream = File.Create(fileFullNameDestination))
                {
                    client.DownloadFile((Parametry.FtpDirectory + "/" + fileNameOnFtp), fileStream);
                }
                client.Disconnect();

            }
            catch (System.Net.WebException)
            {
                // Both handlers rethrow the original exception unchanged.
                throw;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// The server's host key is remembered at the first connection to a host; later connections
        /// to that host are trusted only with the same key.
        /// </summary>
        private static bool IsKnownHostKey(string host, string fingerPrint)
        {
            // Known hosts are kept in one file under the app's data directory, one 'host
            // fingerprint' line per host.
            string knownHostsFileName = $"/data/data/{ParametryGlobal.PackageName}/sftp_known_hosts";
            // A missing file counts as no known hosts, so the first connection to any host stores
            // its key.
            string[] knownHosts = File.Exists(knownHostsFileName) ? File.ReadAllLines(knownHostsFileName) : new string[] { };
            // Matching on the host plus a space keeps 'sftp.a' from matching a line stored for
            // 'sftp.ab'.
            string knownHost = knownHosts.FirstOrDefault(line => line.StartsWith(host + " "));
            if (knownHost != null)
            {
                // The whole line must equal host, a space and this SHA-256 fingerprint; a
                // different key returns false, and the stored line is left as it is.
                return knownHost == host + " " + fingerPrint;
            }
            // For an unknown host, the line is appended (AppendAllLines creates the file if
            // needed) and the key is trusted.
            File.AppendAllLines(knownHostsFileName, new[] { host + " " + fingerPrint });
            return true;
        }
    }
    /// <summary>
    /// Holder for the SFTP host and credentials built by SetSftpUrlAndLogin.
    /// </summary>
    public class SftpUrlAndLogin
    {
        public string sftpurl { get; set; }
        public string sftpUserName { get; set; }
        public string sftpPassWord { get; set; }
    }
}
