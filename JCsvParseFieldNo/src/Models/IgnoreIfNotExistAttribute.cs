/*
 * Flags a property so that a line too short for its column sets it to null instead of raising an
 * error.
 */
using System;

namespace JCsvParseFieldNo.Models
{
    public class IgnoreIfNotExistAttribute : Attribute
    {
        public bool IgnoreIfNotExist;
        public IgnoreIfNotExistAttribute(bool Value)
        {
            this.IgnoreIfNotExist = Value;
        }
    }
}
