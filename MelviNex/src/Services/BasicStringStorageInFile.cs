/*
 * Keeps license strings as the lines of one text file, appending on save and reading the whole
 * file back as a list. Saving drops blank entries and duplicates only within the batch being
 * saved, so repeated saves can leave the same line in the file several times.
 * CleanDuplicatesInStorageFile removes those by reading everything, deleting the file and writing
 * the distinct lines back. File errors are logged when a logger was given and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelviNex.Interface;

namespace MelviNex.Services
{
    public class BasicStringStorageInFile : IBasicLicenseStorage
    {
        private readonly IExceptionLogger _logger;
        private string _licenseFolderFullPath;
        private string _licenseFileName;

        /// <summary>
        /// Computed once in the constructor from the folder and the file name; every read, write
        /// and delete uses it.
        /// </summary>
        public string LicenseFilePath { get; }

        /// <param name="licenseFileName">default FentevoLicenses.lif</param>
        public BasicStringStorageInFile(string licenseFolderFullPath, string licenseFileName = "FentevoLicenses.lif", 
                                        IExceptionLogger logger = null)
        {
            _licenseFileName = licenseFileName;
            // The directory is created during construction if it is missing, so merely building a
            // store changes the file system.
            if (!Directory.Exists(licenseFolderFullPath))
            {
                Directory.CreateDirectory(licenseFolderFullPath);
            }


            _licenseFolderFullPath = licenseFolderFullPath;
            if (string.IsNullOrWhiteSpace(licenseFolderFullPath))
            {
                throw new ArgumentException(InternalMessageEnum.ValueCannotBeNullOrWhitespace.ToString(), nameof(licenseFolderFullPath));
            }

            _logger = logger;

            _licenseFileName = licenseFileName;

            try
            {
                // Any exception from Path.Combine, such as one caused by a null file name, is
                // replaced by an AggregateException carrying LicenseFilePathCreationFailed.
                LicenseFilePath = Path.Combine(_licenseFolderFullPath, _licenseFileName);
            }
            catch
            {
                throw new AggregateException(InternalMessageEnum.LicenseFilePathCreationFailed.ToString());
            }
            
        }

        /// <summary>
        /// Builds the store and appends the given list at once. The list must be non-null and
        /// non-empty; a list of only blank strings passes that check, writes no lines, and still
        /// leaves an empty file.
        /// </summary>
        public BasicStringStorageInFile(List<string> licenseList, string licenseFolderFullPath,
                                        string licenseFileName = "FentevoLicenses.lif", IExceptionLogger logger = null)
                                        : this(licenseFolderFullPath, licenseFileName, logger)
        {
            if (licenseList == null)
            {
                throw new ArgumentNullException(nameof(licenseList));
            }
            if (licenseList.Count == 0)
            {
                throw new ArgumentException(InternalMessageEnum.ValueCannotBeEmptyCollection.ToString(), nameof(licenseList));
            }

            SaveList(licenseList);
        }


        public bool SaveSingle(string license)
        {
            if (string.IsNullOrWhiteSpace(license))
            {
                // Whitespace-only input also throws ArgumentNullException, with no parameter name.
                throw new ArgumentNullException();
            }

            List<string> stringList = new List<string> { license };

            return SaveList(stringList);
        }

        public bool SaveList(List<string> licenseList)
        {
            if (licenseList == null)
            {
                throw new ArgumentNullException();
            }
            // Only duplicates inside this batch are dropped; lines already in the file are not
            // compared against it.
            licenseList = RemoveEmptyAndDuplicateEntries(licenseList);


            try
            {
                // AppendAllLines creates the file if needed and ends each entry with a newline.
                File.AppendAllLines(LicenseFilePath, licenseList);
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }
            return true;
        }

        public List<string> RetrieveAll()
        {
            // A missing file counts as an empty store, not as an error.
            if (!File.Exists(LicenseFilePath))
            { 
                return new List<string>();
            }

            try
            {
                return File.ReadAllLines(LicenseFilePath).ToList();
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

        }

        /// <summary>
        /// Returns false when there is no file and true after a successful delete; a failed delete
        /// is rethrown.
        /// </summary>
        public bool DeleteStorageFile()
        {
            bool deletionResult;
            if (File.Exists(LicenseFilePath))
            {
                try
                {
                    File.Delete(LicenseFilePath);
                    deletionResult = true;
                }
                catch (Exception exception)
                {
                    _logger?.SaveExceptionToFile(exception);
                    throw;
                }
            }
            else
            { 
                return false;
            }

            return deletionResult;
        }

        /// <summary>
        /// For example, a file holding A, A, a blank line and B is rewritten as A and B, and that
        /// two-item list is returned.
        /// </summary>
        public List<string> CleanDuplicatesInStorageFile()
        {
            var list = RetrieveAll();
            list = RemoveEmptyAndDuplicateEntries(list);
            DeleteStorageFile();
            SaveList(list);

            return list;
        }

        private List<string> RemoveEmptyAndDuplicateEntries(List<string> licenses)
        {
            // The ToList snapshot lets blank entries be removed from the caller's own list without
            // modifying it while it is being enumerated. Distinct then keeps the first occurrence
            // of each remaining string in order, using case-sensitive comparison.
            foreach (var l in licenses.Where(string.IsNullOrWhiteSpace).ToList())
            {
                licenses.Remove(l);
            }

            return licenses.Distinct().ToList();
        }
    }
}
