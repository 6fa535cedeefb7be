/*
 * Contract for a file-backed store of license strings: read all, save one or a list, delete the
 * file.
 */
using System.Collections.Generic;

namespace MelviNex.Interface
{
    public interface IBasicLicenseStorage
    {
        string LicenseFilePath { get; }
        bool DeleteStorageFile();
        List<string> RetrieveAll();
        bool SaveList(List<string> licenseList);
        bool SaveSingle(string license);
    }
}
