/*
 * Exposes one process-wide, static set of operations over a single license file. Init checks its
 * arguments and builds three objects: a file store under the program directory combined with the
 * license subdirectory, a client for the license web service, and a validator that parses the
 * stored lines against the device identifier. Every other method reads the static fields that Init
 * sets, so Init must run first; before that the fields are null and calls throw
 * NullReferenceException. Remote licenses go from LicenseService.GetLicenses into the file store,
 * which appends them and then rewrites the file without duplicates. Listing, pruning and adding
 * local licenses go through the validator, which works over that same store.
 */
using MelviNex.Interface;
using MelviNex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MelviNex.Services
{
    /// <summary>
    /// Class containing simple api to manage the licenses in local store. This is intendted for standard use cases.
    /// </summary>
    public static class BasicLicenseVault
    {
        private static LicenseService _licenseService;
        private static LicenseStorageValidator _licenseStorageValidator;
        private static BasicStringStorageInFile _licenseStoreInFile;
        private static string _projectName;
        private static string _customerApiKey;
        private static IExceptionLogger _logger;
        private static IMachineNumber _serialNumberProvider;
        private static string _licenseSubdirectory;
        private static string _programMainDirectoryPath;
        /// <summary>
        /// Set only at the end of Init, after every check and construction has passed. If Init
        /// throws on a first call this stays false, but fields assigned before the throw keep their
        /// new values.
        /// </summary>
        public static bool InitiatedSuccessfully { get; private set; }
        /// <summary>
        /// Kept so that UpdateWebApiAddress can rebuild the service client. LicenseService copies
        /// the address when it is constructed, so changing this field alone would not redirect
        /// requests.
        /// </summary>
        private static string _licenseWebServiceAddress { get; set; }
        
        public static void Init(IMachineNumber serialNumberProvider,
            string projectName, string customerApiKey, string licenseFileName, string programMainDirectoryPath, string licenseSubdirectory = "",
                                 string webServiceAdress = "http://licenses.example/GenerateLicenseWebAPI/api", IExceptionLogger logger = null)
        {
            string programMainDirectoryPath1;
            if (!string.IsNullOrWhiteSpace(programMainDirectoryPath))
            {
                programMainDirectoryPath1 = programMainDirectoryPath;
            }
            else
            {
                throw new ArgumentException(InternalMessageEnum.ValueCannotBeNullOrWhitespace.ToString(), nameof(programMainDirectoryPath));
            }
            _programMainDirectoryPath = programMainDirectoryPath1;

            _licenseSubdirectory = licenseSubdirectory;

            // With the default empty subdirectory, Path.Combine yields the main directory itself,
            // so the license file sits directly under programMainDirectoryPath. A rooted
            // subdirectory would replace the main path entirely.
            string licenseSubdirectoryToCombine = Path.Combine(programMainDirectoryPath, licenseSubdirectory);
            if (serialNumberProvider == null)
            {
                throw new ArgumentNullException(nameof(serialNumberProvider));
            }

            // DevID is called here only to reject a provider that yields a blank identifier. It is
            // not cached; later uses, such as GetLicensedDeviceId, query the provider again.
            if (string.IsNullOrWhiteSpace(serialNumberProvider.DevID()))
            {
                throw new ArgumentException(InternalMessageEnum.DevIdReturnsEmptyString.ToString());
            }

            _serialNumberProvider = serialNumberProvider;

            _logger = logger;

            BasicStringStorageInFile licenseStoreInFile;
            if (!string.IsNullOrWhiteSpace(licenseFileName))
            {
                // Constructing the store creates the license directory if it is missing. Init
                // therefore touches the file system before projectName and the web address have
                // been checked.
                licenseStoreInFile = new BasicStringStorageInFile(licenseSubdirectoryToCombine, licenseFileName, _logger);
            }
            else
            {
                throw new ArgumentException(InternalMessageEnum.ValueCannotBeNullOrWhitespace.ToString(), nameof(licenseFileName));
            }
            _licenseStoreInFile = licenseStoreInFile;

            // The customer API key is stored without validation, so a blank key is accepted here.
            // Only UpdateCustomerApiKey rejects blank values.
            _customerApiKey = customerApiKey;

            string projectName1;
            if (!string.IsNullOrWhiteSpace(projectName))
            {
                projectName1 = projectName;
            }
            else
            {
                throw new ArgumentException(InternalMessageEnum.ValueCannotBeNullOrWhitespace.ToString(), nameof(projectName));
            }
            _projectName = projectName1;

            string webServiceAddress1;
            if (!string.IsNullOrWhiteSpace(webServiceAdress))
            {
                webServiceAddress1 = webServiceAdress;
            }
            else
            {
                throw new ArgumentException(InternalMessageEnum.ValueCannotBeNullOrWhitespace.ToString(), nameof(webServiceAdress));
            }
            _licenseWebServiceAddress = webServiceAddress1;

            


            _licenseService = new LicenseService(_licenseWebServiceAddress, serialNumberProvider, logger: _logger);
            // The validator is given the same store instance that ReadRemoteLicensesToVault and
            // ClearVault use. Its parser is built without a key argument, so it uses
            // LicenseParser's built-in key.
            _licenseStorageValidator = new LicenseStorageValidator(_licenseStoreInFile, new LicenseParser(logger: _logger), serialNumberProvider, logger: _logger);


            InitiatedSuccessfully = true;
        }

        public static List<LicenseModuleData> ListActiveModules()
        {
            // Filters by the project name fixed in Init, not by a per-call argument.
            return _licenseStorageValidator.ActiveModulesData(_projectName);
        }

        public static List<LicenseObject> ListActiveLicenses()
        {
            return _licenseStorageValidator.ActiveLicensesForCurrentDevice();
        }

        public static List<LicenseObject> ListAllLicenses()
        {
            return _licenseStorageValidator.AllLicensesForCurrentDevice();
        }

        public static void ClearVault()
        {
            // The boolean result is discarded, so clearing a vault that has no file does nothing
            // visible. A failed deletion still propagates as an exception.
            _licenseStoreInFile.DeleteStorageFile();
        }
        public static void SanitizeVault()
        {
            _licenseStorageValidator.SanitizeStorage();
        }


        /// <summary>
        /// Runs the blocking web call on a thread-pool thread, appends the returned strings to the
        /// file, then rewrites the file without duplicates. Every exception is logged when a logger
        /// exists and turned into GeneralErrorOccured, including a null result, which fails on the
        /// property read, and a null LicensesPDA, which SaveList rejects.
        /// </summary>
        public static async Task<InternalMessageEnum> ReadRemoteLicensesToVault(string moduleName = null)
        {
            try
            {
                // A null or empty moduleName makes GetLicenses send the project name as the module
                // code.
                DataLicenseOutput dataLicenseOutput = await Task.Run(() => _licenseService.GetLicenses(_customerApiKey, _projectName, moduleName));

                _licenseStoreInFile.SaveList(dataLicenseOutput.LicensesPDA);
                _licenseStoreInFile.CleanDuplicatesInStorageFile();

                return InternalMessageEnum.OperationSuccessful;
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                return InternalMessageEnum.GeneralErrorOccured;
            }
        }

        



        /// <summary>
        /// Validation and storage are left entirely to the validator, checked against the project
        /// name from Init.
        /// </summary>
        public static InternalMessageEnum TryAddLicenseStringToVault(string license)
        {
            return _licenseStorageValidator.TryAddLicenseToStore(license, _projectName);
        }

        /// <summary>
        /// Affects only later ReadRemoteLicensesToVault calls. Blank input keeps the old key and
        /// returns false.
        /// </summary>
        public static bool UpdateCustomerApiKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return false;
            }
            else
            {
                _customerApiKey = key;
                return true;
            }
        }


        public static bool UpdateWebApiAddress(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                return false;
            }
            else
            {
                _licenseWebServiceAddress = uri;
                // A new LicenseService is needed because the address is fixed inside its
                // RestClient. The new instance starts with no cookies from earlier customer
                // checks, and its constructor checks DevID again.
                _licenseService = new LicenseService(_licenseWebServiceAddress, _serialNumberProvider, logger: _logger);
                return true;
            }
        }

        public static string GetLicensedDeviceId()
        {
            // Returns the provider's current DevID, the same value LicenseService sends as
            // DeviceId.
            return _serialNumberProvider.DevID();
        }
    }
}
