/*
 * Holds two int keys and four strings with no logic; each string is null until set.
 */
namespace BranoNo.DataStructures
{
    public class Table2Extend
    {
        public int DocId { get; set; }
        public int Table2Id { get; set; }
        public string TagEPC { get; set; }
        public string TagTID { get; set; }
        public string TagEpcDecode { get; set; }
        public string CodeInBase { get; set; }
    }
}
