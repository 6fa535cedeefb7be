using System;

namespace JCsvParseFieldNo.Models
{
    /// <summary>
    /// Optional atrribute, at the property of the C# class.
    /// It allow you to get directly the relative Index to the file colum, without wondering or matching with the name of the header line
    /// Index corrispond to the CSV column, it's not a 0-index base
    /// </summary>
    public class IndexAttribute: Attribute
    {
        /// <summary>
        /// 1-based column number; values below 1 are treated as not set.
        /// </summary>
        public int Index;

        public IndexAttribute(int Value )
        {
            this.Index = Value;
        }
       
    }
}
