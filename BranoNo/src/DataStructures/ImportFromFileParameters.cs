/*
 * Repeats ImportFromFileParameter's three properties and adds a separator string; the two types
 * share no base class.
 */
namespace BranoNo.DataStructures
{
    public class ImportFromFileParameters
    {
        public string SeparationChar { get; set; }
        public string ColumnName { get; set; }
        public int ColumnNo { get; set; }
        public int Divider { get; set; }
    }
}
