/*
 * Contract for storing license strings and reading them back, either all at once or filtered by
 * customer and project name.
 */
using System.Collections.Generic;

namespace MelviNex.Interface
{
    public interface ILicenseStorage
    {
        bool SaveLicenseForCustomerAndProject(string license);
        bool SaveLicense(string license);
        List<string> RetrieveLicenses(string customerName, string projectName);
        List<string> RetrieveAllLicenses();
    }
}
