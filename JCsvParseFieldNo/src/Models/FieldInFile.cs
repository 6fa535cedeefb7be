/*
 * Describes one column mapping: a property name, its header text, a one-based column number and a
 * divisor, where 0 or 1 means no division.
 */
namespace JCsvParseFieldNo.Models
{
    public class FieldInFile
    {
        public string Name;
        public string HeaderInFile;
        public int FieldNoInFile;       
        public int Divisor;

        public FieldInFile()
        {
        }
    }
}
