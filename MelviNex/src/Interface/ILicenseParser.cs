/*
 * Contract with two ways to turn a cipher license string into a LicenseObject.
 */
using MelviNex.Models;

namespace MelviNex.Interface
{
    public interface ILicenseParser
    {
        LicenseObject CheckLicense(string cipherLicense);

        LicenseObject TryDecodeLicense(string cipherLicense);
    }
}
