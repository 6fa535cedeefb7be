/*
 * One record with nullable float quantities; nothing here computes IloscRoznica from the other
 * two, so whoever fills the object sets it.
 */
namespace BranoNo.DataStructures
{
    public class Table_ReadDocPositionInfo
    {
        public int Table2Id { get; set; }
        public float? IloscZadana { get; set; }
        public float? IloscSpisana { get; set; }
        public float? IloscRoznica { get; set; }
        public string KodKreskowy { get; set; }
        public string Nazwa { get; set; }
        public string Indeks { get; set; }
        public int Kolor { get; set; }
    }
}
