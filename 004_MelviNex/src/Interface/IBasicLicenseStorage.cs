using MelviNex.Models;
using System.Collections.Generic;
using MelviNex.Interface;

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
