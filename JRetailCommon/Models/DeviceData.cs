// The device as it names itself to the API.
namespace JRetailCommon.Models
{
    public class DeviceData
    {
        public string UniqueIdentifier { get; set; }
        public string SoftwareVersion { get; set; }
    }
}
