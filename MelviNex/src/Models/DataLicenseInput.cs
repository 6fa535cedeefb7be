/*
 * Plain property bag describing a license to request: customer, project, device, module, user and
 * type details.
 */
namespace MelviNex.Models
{
    internal class DataLicenseInput
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string ProjectName { get; set; }
        public string DeviceId { get; set; }
        public string LicenseType { get; set; }
        public string ModuleCode { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Expiration date and license type id are kept as text, so nothing here checks their
        /// format.
        /// </summary>
        public string ExpirationDate { get; set; }
        public string LicenseTypeId { get; set; }
        public string Description { get; set; }
    }
}
