/*
 * Keeps license strings in files inside a folder under ConfigDirectory._LicenseDirectory, using
 * two layouts. SaveLicenseForCustomerAndProject writes one license per numbered file named
 * customer-project.N.txt, while SaveLicense appends lines to a single file with the configured
 * name. Each public method first makes sure the folder exists and builds paths by joining the
 * directory, folder and name with ConfigDirectory._PathSeparate. The save methods decrypt licenses
 * with a default LicenseParser to compare customer, project, device and module. RetrieveLicenses
 * reads the first line of each matching per-project file, and RetrieveAllLicenses reads every line
 * of the first file found in the folder. Most I/O errors are logged when a logger was given and
 * then rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MelviNex.Interface;
using MelviNex.Models;

namespace MelviNex.Services
{
    public class FileLicenseStorage : ILicenseStorage
    {
        private readonly IExceptionLogger _logger;
        private string _licenseFolderName;
        private readonly string _licenseFileName;

        /// <summary>
        /// Only stores the names; no folder is created until a method runs.
        /// </summary>
        public FileLicenseStorage(string licenseFolderName = "LicStore", string licenseFileName = "FentevoLicenses.lif", IExceptionLogger logger = null)
        {
            _logger = logger;
            _licenseFolderName = licenseFolderName;
            _licenseFileName = licenseFileName;
        }

        public bool SaveLicenseForCustomerAndProject(string inputlicense)
        {
            string licenseForCustomerAndProject = null;
            int numbering = 0;
            List<string> licensesForCustomerAndProject = null;
            LicenseParser licenseParser = new LicenseParser();
            string licenseDirectory = ConfigDirectory._LicenseDirectory;
            string path = "";
            try
            {
                // Null or empty input skips all work and returns false. Whitespace-only input
                // reaches the parser.
                if (!(string.IsNullOrEmpty(inputlicense)))
                {
                    // The name returned by createLicenseFolder is stored back, so later paths use
                    // it.
                    _licenseFolderName = createLicenseFolder(licenseDirectory);
                    // CheckLicense returns null when the string cannot be decrypted or parsed. In
                    // that case the property reads below throw NullReferenceException, which
                    // reaches the caller.
                    LicenseObject licenseInfo = licenseParser.CheckLicense(inputlicense);
                    path = createPathFolder(licenseDirectory, _licenseFolderName);
                    // Candidate files are those whose full path contains the text
                    // customer-project.
                    licensesForCustomerAndProject = getLicensesPathFiles(path, licenseInfo.CustomerName, licenseInfo.ProjectName);
                    if (licensesForCustomerAndProject == null || licensesForCustomerAndProject.Count() == 0)
                    {
                        // For example, customer Alpha and project Beta with no matching files
                        // produce Alpha-Beta.1.txt.
                        numbering = 1;
                        path = createPathFile(licenseDirectory, _licenseFolderName,
                                              concatLicenseFileName(numbering.ToString(), licenseInfo.CustomerName,
                                                  licenseInfo.ProjectName));
                        saveLicenseIntoFile(inputlicense, path);
                    }
                    else
                    {
                        // Only the first line of each candidate file is decrypted. If its device
                        // and module equal those of the new license, that file is overwritten with
                        // the new license and the method returns at once.
                        foreach (string licensePathFile in licensesForCustomerAndProject)
                        {
                            if (File.Exists(licensePathFile))
                            {
                                licenseForCustomerAndProject = getLicenseForCustomerAndProject(licensePathFile);
                                if (!(string.IsNullOrEmpty(licenseForCustomerAndProject)))
                                {
                                    LicenseObject licenseInfoFromFile =
                                        licenseParser.CheckLicense(licenseForCustomerAndProject);
                                    if (licenseInfo.DeviceId == licenseInfoFromFile.DeviceId
                                        && licenseInfoFromFile.ModuleCode == licenseInfo.ModuleCode)
                                    {
                                        saveLicenseIntoFile(inputlicense, licensePathFile);
                                        return true;
                                    }
                                }
                            }
                        }

                        // With no match, the number is one more than the count of matching files,
                        // so three existing Alpha-Beta files give Alpha-Beta.4.txt. If a file with
                        // that name already exists, File.CreateText overwrites it.
                        numbering = licensesForCustomerAndProject.Count() + 1;
                        path = createPathFile(licenseDirectory, _licenseFolderName,
                                              concatLicenseFileName(numbering.ToString(), licenseInfo.CustomerName,
                                                  licenseInfo.ProjectName));
                        saveLicenseIntoFile(inputlicense, path);
                    }

                    return true;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return false;
        }

        public bool SaveLicense(string inputlicense)
        {
            string licenseFilePath = null;
            LicenseParser licenseParser = new LicenseParser();
            string licenseDirectory = ConfigDirectory._LicenseDirectory;
            string path = "";
            try
            {
                if (!(string.IsNullOrEmpty(inputlicense)))
                {
                    _licenseFolderName = createLicenseFolder(licenseDirectory);
                    LicenseObject licenseInfo = licenseParser.CheckLicense(inputlicense);
                    path = createPathFolder(licenseDirectory, _licenseFolderName);
                    // Only the first file found in the folder is inspected, whatever its name,
                    // while the write below always targets the configured file name.
                    licenseFilePath = getLicensesPathFiles(path).FirstOrDefault();

                    path = createPathFile(licenseDirectory, _licenseFolderName, _licenseFileName);
                    // With no file in the folder yet, the license becomes the only line of a newly
                    // created file.
                    if (string.IsNullOrEmpty(licenseFilePath))
                    {
                        saveLicenseIntoFile(inputlicense, path);
                    }
                    else
                    {
                        if (File.Exists(licenseFilePath))
                        {
                            // Every nonblank line is decrypted and compared, and a full match on
                            // customer, project, device and module returns false with the file
                            // unchanged. A line that fails to decrypt yields null, and the
                            // comparison then throws.
                            foreach (string licenseFileToCheck in getLicensesList(licenseFilePath))
                            {
                                if (!(string.IsNullOrEmpty(licenseFileToCheck)))
                                {
                                    LicenseObject licenseInfoFromFile =
                                        licenseParser.CheckLicense(licenseFileToCheck);
                                    if (licenseInfo.CustomerName == licenseInfoFromFile.CustomerName &&
                                        licenseInfo.ProjectName == licenseInfoFromFile.ProjectName &&
                                        licenseInfo.DeviceId == licenseInfoFromFile.DeviceId &&
                                        licenseInfoFromFile.ModuleCode == licenseInfo.ModuleCode)
                                    { 
                                        return false;
                                    }
                                }
                            }
                        }

                        // With no duplicate found, the license is appended as a new line to the
                        // configured file.
                        saveLicenseIntoFileRowAfterRow(inputlicense, path);
                    }


                    return true;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return false;
        }

        /// <summary>
        /// Returns the first line of each file whose path contains customer-project and skips files
        /// whose first line is null or empty. Nothing is decrypted here.
        /// </summary>
        public List<string> RetrieveLicenses(string customerName, string projectName)
        {
            List<string> licensesForCustomerAndProject = new List<string>();
            List<string> licensesPathFiles = null;
            try
            {
                string licenseDirectory = ConfigDirectory._LicenseDirectory;
                _licenseFolderName = createLicenseFolder(licenseDirectory);
                licenseDirectory = createPathFolder(licenseDirectory, _licenseFolderName);
                licensesPathFiles = getLicensesPathFiles(licenseDirectory, customerName, projectName);
                if (licensesPathFiles != null || licensesPathFiles.Count() != 0)
                {
                    foreach (var licensePathFile in licensesPathFiles)
                    {
                        if (File.Exists(licensePathFile))
                        {
                            string customerProjectTmp = getLicenseForCustomerAndProject(licensePathFile);
                            if (!(String.IsNullOrEmpty(customerProjectTmp)))
                            {
                                licensesForCustomerAndProject.Add(customerProjectTmp);
                            }

                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }

            return licensesForCustomerAndProject;
        }

        public List<string> RetrieveAllLicenses()
        {
            List<string> allLicenses =
                new List<string>();
            string licenseFilePath = null;
            try
            {
                string licenseDirectory = ConfigDirectory._LicenseDirectory;
                _licenseFolderName = createLicenseFolder(licenseDirectory);
                licenseDirectory = createPathFolder(licenseDirectory, _licenseFolderName);
                licenseFilePath = getLicensesPathFiles(licenseDirectory).FirstOrDefault();

                // File.Exists returns false for a null path, so an empty folder yields an empty
                // list instead of an exception.
                if (File.Exists(licenseFilePath))
                {
                    allLicenses = getLicensesList(licenseFilePath);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return allLicenses;
        }

        /// <summary>
        /// Appends the license plus a newline, creating the file if it is absent.
        /// </summary>
        private void saveLicenseIntoFileRowAfterRow(string license, string path)
        {
            try
            {
                File.AppendAllText(path, license + Environment.NewLine);
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }
        }

        /// <summary>
        /// File.CreateText truncates an existing file, so afterwards the file holds only this
        /// license and a line terminator.
        /// </summary>
        private void saveLicenseIntoFile(string license, string path)
        {
            try
            {
                using (StreamWriter sw = File.CreateText(path))
                {
                    sw.WriteLine(license);
                }
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }
        }

        /// <summary>
        /// Reads every line, blank ones included; the callers skip blank lines themselves.
        /// </summary>
        private List<string> getLicensesList(string file)
        {
            List<string> licenseFromFile = new List<string>();
            try
            {
                using (StreamReader sr = File.OpenText(@file))
                {
                    string s = "";
                    while ((s = sr.ReadLine()) != null)
                    {
                        licenseFromFile.Add(s);
                    }
                }
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }
            return licenseFromFile;
        }

        /// <summary>
        /// Reads only the first line, which is null for an empty file.
        /// </summary>
        public string getLicenseForCustomerAndProject(string file)
        {
            string licenseFromFile = null;
            try
            {
                using (StreamReader sr = File.OpenText(@file))
                {
                    licenseFromFile = sr.ReadLine();
                }
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

            return licenseFromFile;
        }

        /// <summary>
        /// Unless both a customer and a project name are given, every file in the folder is
        /// returned. With both, only paths containing customer-project are returned.
        /// </summary>
        private List<string> getLicensesPathFiles(string path, string customerName = null, string projectName = null)
        {
            List<string> licensesPathFiles = new List<string>();
            string customerAndProject = "";
            try
            {
                licensesPathFiles = Directory.GetFiles(path).ToList();
                if (!(string.IsNullOrEmpty(customerName)) && !(string.IsNullOrEmpty(projectName)))
                {
                    customerAndProject = customerName + "-" + projectName;
                    licensesPathFiles = licensesPathFiles.Where(x => x.Contains(customerAndProject)).ToList();
                }
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

            return licensesPathFiles;
        }

        private string createPathFile(string path, string LicenseFolder, string fileName)
        {
            // Joins the parts with ConfigDirectory._PathSeparate instead of Path.Combine, so the
            // separator comes from configuration.
            return path + ConfigDirectory._PathSeparate + LicenseFolder + ConfigDirectory._PathSeparate + fileName;
        }

        private string createPathFolder(string path, string LicenseFolder)
        {
            return path + ConfigDirectory._PathSeparate + LicenseFolder;
        }

        /// <summary>
        /// Creates the folder under path if it is missing and returns the last segment of the
        /// created directory. When the folder already exists, the stored name is returned
        /// unchanged.
        /// </summary>
        private string createLicenseFolder(string path)
        {
            try
            {
                if (!Directory.Exists(Path.Combine(path, _licenseFolderName)))
                {
                    return Directory.CreateDirectory(Path.Combine(path, _licenseFolderName)).Name;
                }
                return _licenseFolderName;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds customer-project.numbering.txt; for example, Alpha, Beta and 2 give
        /// Alpha-Beta.2.txt.
        /// </summary>
        private string concatLicenseFileName(string numbering, string customerName, string projectName)
        {
            StringBuilder licenseFileName = new StringBuilder();
            string separator = "-";
            string dotSeparator = ".";
            string txt = "txt";
            licenseFileName.Append(customerName);
            licenseFileName.Append(separator);
            licenseFileName.Append(projectName);
            licenseFileName.Append(dotSeparator);
            licenseFileName.Append(numbering);
            licenseFileName.Append(dotSeparator);
            licenseFileName.Append(txt);
            return licenseFileName.ToString();
        }
    }
}
