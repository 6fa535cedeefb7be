/*
 * Result of a license request: the license strings plus an info text and a status code.
 */
using MelviNex.Interface;

namespace MelviNex.Models
{
    public class DataLicenseOutput
    {
        /// <summary>
        /// Starting with an empty list lets callers add entries without a null check.
        /// </summary>
        public DataLicenseOutput() => LicensesPDA = new System.Collections.Generic.List<string>();

        public System.Collections.Generic.List<string> LicensesPDA { get; set; }

        public string Info { get; set; }
        public InternalMessageEnum InfoEnum { get; set; }
    }
}
