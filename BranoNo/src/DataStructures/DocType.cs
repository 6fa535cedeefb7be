/*
 * Holds settings in public auto-properties without any logic or defaults beyond the language ones.
 */
namespace BranoNo.DataStructures
{
    public class DocType
    {
        public string DocType_Nazwa { get; set; }
        public string DocType_Opis { get; set; }
        public bool DocType_Domyslny { get; set; }
        public bool DocType_PokazNaLiscie { get; set; }
        public bool DocType_PotwierdzacIlosc { get; set; }
        /// <summary>
        /// Unlike the neighbouring bool flags, these two are ints, so values other than zero and
        /// one can be stored.
        /// </summary>
        public int DocType_PozwalacDodawac { get; set; }
        public int DocType_PozwalacPrzekraczac { get; set; }
        public bool DocType_PokazywacIloscZadana { get; set; }
    }
}
