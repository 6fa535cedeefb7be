/*
 * Two data shapes for licenses. LicenseModuleData is fixed once built, since every property has a
 * private setter and the constructor sets them all. LicenseObject takes only the customer and
 * project ids in its constructor and leaves the other fields to be assigned afterward.
 */
using System;

namespace MelviNex.Models
{
    public class LicenseModuleData
    {
        public string ModuleCode { get; private set; }
        public string DeviceSerialNumber { get; private set; }
        public LicenseType EnumeratedLicenseType { get; private set; }
        /// <summary>
        /// Nullable, so a module entry can carry no end date at all.
        /// </summary>
        public DateTime? ValidUntil { get; private set; }

        public LicenseModuleData(string moduleCode, string deviceSerialNumber, LicenseType enumeratedLicenseType, DateTime? validUntil)
        {
            ModuleCode = moduleCode;
            DeviceSerialNumber = deviceSerialNumber;
            EnumeratedLicenseType = enumeratedLicenseType;
            ValidUntil = validUntil;
        }
    }


    public class LicenseObject
    {
        /// <summary>
        /// Module, device, type, expiration and names stay null until assigned after construction.
        /// </summary>
        public LicenseObject(int customerId, int projectId)
        {
            CustomerId = customerId;
            ProjectId = projectId;
        }

        public int CustomerId { get; set; }
        public int ProjectId { get; set; }
        public string ModuleCode { get; set; }
        public string DeviceId { get; set; }
        /// <summary>
        /// The type is held as text here, while LicenseModuleData holds it as LicenseType.
        /// </summary>
        public string LicenseType { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string ProjectName { get; set; }
        public string CustomerName { get; set; }
    }
}
