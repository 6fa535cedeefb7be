/*
 * Holds a mix of string, bool and short values as public properties with no logic.
 */
namespace BranoNo.DataStructures
{
    public class RfidSearchProductsTable
    {
        public string Epc { get; set; }
        public string Tid { get; set; }
        public string Name { get; set; }
        public bool IsInBase { get; set; }
        /// <summary>
        /// Both short values are nullable, so a row can exist with neither reading set.
        /// </summary>
        public short? RelativeDistance { get; set; }
        public short? Rssi { get; set; }
        public string EpcDecode { get; set; }
        public string CodeInBase { get; set; }
        public bool IsAlreadyRegistered { get; set; }
    }
}
