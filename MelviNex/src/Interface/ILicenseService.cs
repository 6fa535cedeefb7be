/*
 * Contract that fetches licenses for a customer key and project, optionally narrowed by module
 * code.
 */
using MelviNex.Models;

namespace MelviNex.Interface
{
    public interface ILicenseService
    {
        DataLicenseOutput GetLicenses(string CustomerKey, string projectName, string moduleCode = null);
    }
}
