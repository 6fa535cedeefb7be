/*
 * Plain data row with int keys; the two quantity properties are float, so fractional amounts fit.
 */
namespace BranoNo.DataStructures
{
    public class Table2
    {
        public int Id1 { get; set; }
        public string KodKreskowy1 { get; set; }
        public float Ilosc { get; set; }
        public int DocId1 { get; set; }
        public int Table2Id { get; set; }
        public float IloscZad { get; set; }
    }
}
