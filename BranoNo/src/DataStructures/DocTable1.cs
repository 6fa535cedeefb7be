/*
 * Holds one record's values in public read-write auto-properties with no logic, so nothing checks
 * that the counts agree.
 */
namespace BranoNo.DataStructures
{
    public class DocTable1
    {
        public int DocId { get; set; }
        public string DocName { get; set; }
        public string DocType { get; set; }
        public int DocIleRekordow { get; set; }
        public float DocIleZadanychSztuk { get; set; }
        public float DocIleSpisanychSztuk { get; set; }
        public int DocIleRekordowZgodnych { get; set; }
        public int DocIleRekordowNieZgodnych { get; set; }
        public int Kolor { get; set; }
        public bool DocDoEksportu { get; set; }
        public int DocIsCC { get; set; }
        /// <summary>
        /// The only nullable property here, so an unset value stays null instead of defaulting to
        /// zero.
        /// </summary>
        public int? DocSendStatus { get; set; }
    }
}
