/*
 * Holds a column name, number and divider as plain properties; nothing validates them.
 */
namespace BranoNo.DataStructures
{
    public class ImportFromFileParameter
    {
        public string ColumnName { get; set; }
        public int ColumnNo { get; set; }
        public int Divider { get; set; }
    }
}
