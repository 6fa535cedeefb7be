/*
 * Fetches or creates licenses from a REST service in two steps. CheckCustomer sends the customer
 * key to the service root, keeps the response cookies and returns the body, which is deserialized
 * into customer data carrying a token. A GET to Controller then sends the token in a Customer
 * header, the .ASPXFORMSLOGIN cookie from the first call, and the customer, project, device and
 * module fields as parameters. Its JSON body becomes a DataLicenseOutput. A transport error or a
 * non-success status is logged and turned into an exception. The cookie list belongs to the
 * instance and is replaced on each CheckCustomer call, so both steps must run in that order on the
 * same instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MelviNex.Interface;
using MelviNex.Models;
using RestSharp;

namespace MelviNex.Services
{
    public class LicenseService : ILicenseService
    {
        private readonly string _webAddress;
        /// <summary>
        /// Relative resource used for the license request; changing it affects only later requests.
        /// </summary>
        public string Controller { get; set; } = "/license";
        private readonly IMachineNumber _machineNumber;
        private readonly IExceptionLogger _logger;
        private RestClient client;
        /// <summary>
        /// Holds the cookies from the most recent CheckCustomer response. ClientExecute forwards
        /// only the one named by aspxformslogin.
        /// </summary>
        private List<RestResponseCookie> cookieContainer;
        private String aspxformslogin = ".ASPXFORMSLOGIN";

        public LicenseService(string webAddress, IMachineNumber machineNumber, IExceptionLogger logger = null)
        {
            if (string.IsNullOrWhiteSpace(webAddress))
            {
                throw new ArgumentException(InternalMessageEnum.ValueCannotBeNullOrWhitespace.ToString(), nameof(webAddress));
            }
            _webAddress = webAddress;
            _logger = logger;

            // A null provider throws ArgumentException rather than ArgumentNullException. A
            // provider whose DevID is blank is rejected as well.
            _machineNumber = machineNumber ?? throw new ArgumentException(InternalMessageEnum.ValueCannotBeNullOrWhitespace.ToString(), nameof(machineNumber));
            if (string.IsNullOrWhiteSpace(_machineNumber.DevID()))
            {
                throw new ArgumentException(InternalMessageEnum.DevIdReturnsEmptyString.ToString());
            }

            client = new RestClient(_webAddress);
            client.Timeout = -1;
        }

        /// <summary>
        /// Without a token, this returns early with the service's Info and
        /// ProblemWithApiCommunicationToken instead of throwing. Callers must therefore check
        /// InfoEnum as well as catch exceptions.
        /// </summary>
        private DataLicenseOutput CheckDataAndCreateOrGetLicenses(string customerKey, string projectName,
                                                                  string moduleCode = "", 
                                                                  string userId = "",
                                                                  string licenseType = "Automatyczna",
                                                                  string expirationDate = "",
                                                                  string licenseTypeId = "", 
                                                                  string description = "")
        {
            DataLicenseOutput result = new DataLicenseOutput();
            try
            {
                DataCustomerOutput dataIdentificationOutput = CheckIdentificationData(customerKey);

                if(string.IsNullOrEmpty(dataIdentificationOutput.Token))
                {
                    result.Info = dataIdentificationOutput.Info;
                    result.InfoEnum = InternalMessageEnum.ProblemWithApiCommunicationToken;
                    return result;
                }

                string deviceId = _machineNumber.DevID();
                // The literal text "null" is treated like a missing module code, so both reach the
                // service as an empty string.
                if (moduleCode == "null" || moduleCode == null)
                {
                    moduleCode = "";
                }
                // Null project and user values are sent as empty strings; the other values pass
                // through as given.
                DataLicenseInput dataLicenseInput = new DataLicenseInput
                {
                    CustomerId = dataIdentificationOutput.CustomerId,
                    CustomerName = dataIdentificationOutput.CustomerName,
                    ProjectName = projectName == null ? "" : projectName,
                    DeviceId = deviceId,
                    ModuleCode = moduleCode,
                    LicenseType = licenseType,
                    ExpirationDate = expirationDate,
                    UserId = userId == null ? "" : userId,
                    LicenseTypeId = licenseTypeId,
                    Description = description
                };
                result = GetDataLicense(dataIdentificationOutput.Token, dataLicenseInput);
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Forwards every argument so that callers can set the license type, expiry and
        /// description. An omitted licenseType is passed on as an empty string, which replaces the
        /// default that CheckDataAndCreateOrGetLicenses would otherwise apply.
        /// </summary>
        public DataLicenseOutput GenerateLicense(string customerKey, string projectName, string moduleCode, string userId,
                                                 string licenseType = "",
                                                 string expirationDate = "",
                                                 string licenseTypeId = "",
                                                 string description = "")
        {
            DataLicenseOutput result = null;
            try
            { 
                result = CheckDataAndCreateOrGetLicenses(customerKey, projectName, moduleCode, userId, licenseType,
                                                         expirationDate, licenseTypeId, description);
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return result;
        }

        /// <summary>
        /// When no module code is given, the project name is sent as the module code; project Beta
        /// with a null module requests module Beta. All other fields use the defaults of
        /// CheckDataAndCreateOrGetLicenses, including an empty user id.
        /// </summary>
        public DataLicenseOutput GetLicenses(string customerKey, string projectName, string moduleCode = null)
        {
            DataLicenseOutput result = null;
            if(String.IsNullOrEmpty(moduleCode))
            {
                moduleCode = projectName;
            }

            try
            {
                result = CheckDataAndCreateOrGetLicenses(customerKey, projectName, moduleCode);
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

            return result;
        }

        private DataCustomerOutput CheckIdentificationData(string customerKey)
        {
            DataCustomerOutput dataIdentificationOutput;
            try
            {
                dataIdentificationOutput = SerializeJson<DataCustomerOutput>.DeserializeJsonData(CheckCustomer(customerKey));
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

            return dataIdentificationOutput;
        }

        /// <summary>
        /// Sends the key as a parameter named Data on a GET to the root and returns the raw body
        /// once CheckErrorResponseWebAPi has accepted it.
        /// </summary>
        public string CheckCustomer(string customerKey)
        {
            string result = "";
            try
            {
                RestRequest request = new RestRequest("/", Method.GET, DataFormat.Xml);
                request.AddObject(
                     new
                     {
                         Data = customerKey
                     });

                var response = client.Execute(request);
                // Replacing the list here drops the cookies from any earlier call, so a response
                // without cookies leaves nothing to forward.
                cookieContainer = new List<RestResponseCookie>();
                foreach (RestResponseCookie rrc in response.Cookies)
                {
                    cookieContainer.Add(rrc);
                }
                result = CheckErrorResponseWebAPi(response);
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

            return result;
        }

        /// <summary>
        /// ErrorException covers failures where no usable response arrived. A received response
        /// with a non-success status is reported by a separate exception whose message names this
        /// method.
        /// </summary>
        private string CheckErrorResponseWebAPi(IRestResponse response)
        {
            if (response.ErrorException != null)
            {
                _logger?.SaveExceptionToFile(response.ErrorException);
                throw new Exception(response.ErrorException.Message);
            }

            if (response.IsSuccessful)
            {
                return response.Content;
            }

            string error = MethodBase.GetCurrentMethod().Name;
            Exception exception = new Exception("Metoda " + error + " zwróciła informację o nieudanym wywołaniu funkcji REST API");
            _logger?.SaveExceptionToFile(exception);
            throw exception;
        }

        /// <summary>
        /// Errors from the status check or the JSON parsing are logged here and rethrown. The
        /// calling methods log the same exception again as it passes through them.
        /// </summary>
        private DataLicenseOutput GetDataLicense(string token, DataLicenseInput dataLicenseInput)
        {
            DataLicenseOutput result = null;
            try
            {
                result = SerializeJson<DataLicenseOutput>.DeserializeJsonData(CheckErrorResponseWebAPi(ClientExecute(dataLicenseInput, token)));
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

            return result;
        }

        private IRestResponse ClientExecute(DataLicenseInput dataLicenseInput, string token)
        {
            try
            {
                RestRequest request = new RestRequest(Controller, Method.GET, DataFormat.Xml);

                // CheckDataAndCreateOrGetLicenses returns before reaching this call when the token
                // is empty, so on that path the header is always present.
                if (string.IsNullOrEmpty(token) == false)
                {
                    request.AddHeader("Customer", token);
                }

                // Each property becomes a request parameter of the same name; CustomerId is sent
                // as text through ToString.
                request.AddObject(new
                {
                    CustomerId = dataLicenseInput.CustomerId.ToString(),
                    CustomerName = dataLicenseInput.CustomerName,
                    ProjectName = dataLicenseInput.ProjectName,
                    DeviceId = dataLicenseInput.DeviceId,
                    ModuleCode = dataLicenseInput.ModuleCode,
                    LicenseType = dataLicenseInput.LicenseType,
                    ExpirationDate = dataLicenseInput.ExpirationDate,
                    UserId = dataLicenseInput.UserId,
                    LicenseTypeId = dataLicenseInput.LicenseTypeId,
                    Description = dataLicenseInput.Description
                });


                try
                {
                    if (cookieContainer != null)
                    {
                        foreach (RestResponseCookie cookie in cookieContainer)
                        {
                            // Only the cookie whose name equals aspxformslogin is replayed; all
                            // other stored cookies are ignored.
                            if (cookie.Name == aspxformslogin)
                            {
                                request.AddCookie(cookie.Name, cookie.Value);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger?.SaveExceptionToFile(exception);
                    throw;
                }

                var response = client.Execute(request);
                return response;
            }
            catch (Exception exception)
            {
                _logger?.SaveExceptionToFile(exception);
                throw;
            }

        }
    }
}
