/*
 * Talks to an FTP server through FtpWebRequest, using the URL and credentials held in Parametry.
 * It lists a directory either as bare names or as detailed lines reshaped into semicolon-separated
 * fields, searches such a list for a file name, and downloads one file to a local path. The
 * detailed list from GetFilesListWithPropertiesFromFtp has the shape IsFileInFtp expects, since
 * that search splits each line on ';' and treats the last field as the name. Each request opens
 * and closes its own connection, and the class keeps no state between calls.
 */
using BranoNo.Configuration;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace BranoNo.Services.OnLine
{
    public class FtpClientService: IFtpOrSftpClientService
    {
        /// <summary>
        /// Builds a fresh login object from the current Parametry values on every call, so changes
        /// to those settings apply to the next request.
        /// </summary>
        private FtpUrlAndLogin SetFtpUrlAndLogin()
        {
            FtpUrlAndLogin ftpUrlAndLogin = new FtpUrlAndLogin()
            {
                url = Parametry.FtpUrl,
                ftpUserName = Parametry.FtpUserName,
                ftpPassWord = Parametry.FtpUserPassword,
            };
            return ftpUrlAndLogin;
        }

        public string[] GetFileList(FtpUrlAndLogin ftpUrlAndLogin)
        {
            StringBuilder result = new StringBuilder();
            WebResponse response = null;
            StreamReader reader = null;
            try
            {
                FtpWebRequest reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(ftpUrlAndLogin.url));
                reqFTP.UseBinary = true;
                // NLST returns only names, one per line, with no sizes or dates; KeepAlive false
                // closes the control connection after this request, and UsePassive false selects
                // active mode.
                reqFTP.Method = "NLST";
                reqFTP.Credentials = new NetworkCredential(ftpUrlAndLogin.ftpUserName, ftpUrlAndLogin.ftpPassWord);
                reqFTP.KeepAlive = false;
                reqFTP.UsePassive = false;

                response = reqFTP.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                // Each line gets a trailing newline, and the last one is removed below so Split
                // yields no empty trailing entry: 'a','b' become 'a\nb\n', then 'a\nb', then
                // ['a','b'].
                string line = reader.ReadLine();
                while (line != null)
                {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }
                // An empty listing must return here, because LastIndexOf would give -1 and
                // Remove(-1, 1) would throw.
                if (result.Length == 0)
                {
                    return new string[] { };
                }
                result.Remove(result.ToString().LastIndexOf('\n'), 1);
                return result.ToString().Split('\n');
            }
            finally
            {
                // Runs on success and on exceptions, closing the reader before the response;
                // exceptions from the request still reach the caller.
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
        /// Scans a detailed listing for a line whose last ';'-separated field equals searchFileName
        /// exactly, with case-sensitive comparison; null or empty input returns (false, "").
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
                    // Lines with five or fewer fields, such as a two-field 'total 8' header, are
                    // skipped.
                    if ((lineFields!=null) && (lineFields.Length>5))
                        {
                        int fileNameIndex = lineFields.Length;
                        if (lineFields[fileNameIndex - 1]==searchFileName)
                        {
                            //Filename found in FTP
                            isFileInFtp= true;
                            // Takes the four fields before the name, with i going from 5 down to
                            // 2: for '-rw-r--r--;1;u;g;1234;Jan;01;12:00;a.txt' (9 fields) this
                            // gives '1234;Jan;01;12:00;a.txt', i.e. size, month, day and time
                            // followed by the name.
                            for (int i = 5; i > 1; i--)
                            {
                                returnLine = returnLine + lineFields[fileNameIndex - i] + ";";
                            }
                            returnLine = returnLine + lineFields[fileNameIndex - 1];
                        }
                    }
                }
            }
            return (isFileInFtp, returnLine);
        }

        /// <summary>
        /// Requests a LIST directory-details listing; the layout of each line is whatever the
        /// server sends.
        /// </summary>
        public string[] GetFilesListWithPropertiesFromFtp()
        {
            FtpUrlAndLogin ftpUrlAndLogin = SetFtpUrlAndLogin();
            FtpWebRequest reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(ftpUrlAndLogin.url));
            reqFTP.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            reqFTP.Credentials = new NetworkCredential(
                ftpUrlAndLogin.ftpUserName,
                ftpUrlAndLogin.ftpPassWord);
            // FtpWebRequest.Timeout is in milliseconds.
            reqFTP.Timeout = Parametry.FtpSynchTimeout;
            FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
            Stream responseStream = response.GetResponseStream();
            StreamReader reader = new StreamReader(responseStream);
            string names = reader.ReadToEnd();
            string responseDescription = "Directory List Complete, status " + response.StatusDescription;
            reader.Close();
            response.Close();
            // Splitting on spaces and rejoining with ';' turns each run of spaces into one ';'
            // while the \r\n breaks stay inside tokens, so '-rw-r--r--  1 u g 12 Jan 01 12:00
            // a.txt\r\n' becomes '-rw-r--r--;1;u;g;12;Jan;01;12:00;a.txt\r\n' and the next split
            // gives one field line per entry.
            names = String.Join(';', names.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            string[] filesList = names.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            return filesList;
        }

        /// <summary>
        /// Downloads fileNameOnFtp from the configured URL directory into fileFullNameDestination;
        /// FileMode.Create replaces any existing file.
        /// </summary>
        public void DownloadFileFromFtp(string fileNameOnFtp, string fileFullNameDestination)
        {
            try
            {
                FtpUrlAndLogin ftpUrlAndLogin = SetFtpUrlAndLogin();
                string fileLocation = ftpUrlAndLogin.url + "/" + fileNameOnFtp;
                Uri uri=new Uri(fileLocation);
                // A URL whose scheme is not ftp returns without sending a request and without
                // creating the destination file.
                if (uri.Scheme != Uri.UriSchemeFtp)
                {
                    return;
                }
                FtpWebRequest reqFTP = (FtpWebRequest)WebRequest.Create(
                    ftpUrlAndLogin.url + "/" + fileNameOnFtp);
                reqFTP.UseBinary = true;
                reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                reqFTP.Credentials = new NetworkCredential(
                    ftpUrlAndLogin.ftpUserName,
                    ftpUrlAndLogin.ftpPassWord);
                reqFTP.Timeout = Parametry.FtpSynchTimeout;
                reqFTP.KeepAlive = false;
                reqFTP.UsePassive = true;
                using FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                using Stream responseStream = response.GetResponseStream();
                using FileStream writeStream = new FileStream(fileFullNameDestination, FileMode.Create);
                // Copies in 2048-byte chunks until Read returns 0 at end of stream; each write
                // uses bytesRead because the last chunk is usually shorter than the buffer.
                int bufferLength = 2048;
                Byte[] buffer = new Byte[bufferLength];
                int bytesRead = responseStream.Read(buffer, 0, bufferLength);
                while (bytesRead > 0)
                {
                    writeStream.Write(buffer, 0, bytesRead);
                    bytesRead = responseStream.Read(buffer, 0, bufferLength);
                }

                writeStream.Close();
                responseStream.Close();
                response.Close();
            }
            catch (System.Net.WebException)
            {
                // Both handlers rethrow the original exception unchanged, so callers see the same
                // type and stack trace.
                throw;
            }
            catch (Exception)
            {
                throw;
            }            
        }
    }
    /// <summary>
    /// Holder for the FTP URL and credentials, built by SetFtpUrlAndLogin and passed in by callers
    /// of GetFileList.
    /// </summary>
    public class FtpUrlAndLogin
    {
        public string url { get; set; }
        public string ftpUserName { get; set; }
        public string ftpPassWord { get; set; }
    }
}
