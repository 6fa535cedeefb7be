/*
 * Converts between ErrorCode values and their text through reflection.
 */
using System;
using System.ComponentModel;

namespace JWeightBarcode
{
    public static class ErrorCodeHelper
    {
        public static string GetEnumDescriptionOrName(ErrorCode source)
        {
            // Looks up the enum field by its name, so the value must be a named member; an
            // undefined number has no field to find.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])source.GetType()
                                        .GetField(source.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            return attributes != null && attributes.Length > 0
                   ? attributes[0].Description
                   : source.ToString();
        }

        public static ErrorCode GetEnumName(string errorCodeEnumName)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name;
            // it also accepts a numeric string.
            return (ErrorCode)Enum.Parse(typeof(ErrorCode), errorCodeEnumName);
        }
    }
}
