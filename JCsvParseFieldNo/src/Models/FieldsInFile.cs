/*
 * A column mapping that also holds a list of further mappings, which the constructor creates
 * empty.
 */
using System.Collections.Generic;

namespace JCsvParseFieldNo.Models
{
    public class FieldsInFile : FieldInFile
    {
        public List<FieldInFile> Fields;
        public FieldsInFile()
        {
            if (this.Fields == null)
                this.Fields = new List<FieldInFile>();
        }
    }
}
