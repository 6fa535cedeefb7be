using JCsvParseFieldNo.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace JCsvParseFieldNo.Services
{
public class ListFromFile<T>
{
    // Name of the file to read and parse its content
    public string FileName;
    // Char used to split the columns in the source file.
    // It is used to make an array of values inside each line.
    public string CharSplit;
    // Char to trim at both ends of the value
    public string CharTrim;
    // True if the first line is the header line
    public bool IsHeaderLine;
    // List of the field index to search.
    // The index of the field is relative to the complete line our array.
    public List<FieldInFile> FieldsList;
    // List of items who will contain the file lines
    public List<string> LineList;

    // Contains the index of the line related to the lineList.
    // Start as the index 0 the first line after the header, if present
    private int CurrentReadPosition = 0;

    // List containing the errors in reading and converting the file
    public List<string> Errors;
    public string CommaCharOK;
    public string CommaCharNOOK;

    public ListFromFile(List<FieldInFile> fieldsList, string fileName, string charSplit)
    {
        CheckCommaChar();
        FileName = fileName;
        CharSplit = charSplit;
        FieldsList = fieldsList;
        Errors = new List<string>();
    }

    public ListFromFile(string fileName, string charSplit)
    {
        CheckCommaChar();
        FileName = fileName;
        CharSplit = charSplit;
        FieldsList = null;
        Errors = new List<string>();
    }

    private void CheckCommaChar()
    {
        double d = 1.1;
        // Formats 1.1 in the current culture and strips the digits, leaving that culture's decimal
        // separator.
        CommaCharOK = d.ToString().Replace("1", "");

        // Only "." and "," are recognised; any other separator leaves CommaCharNOOK null.
        if (CommaCharOK == ".")
            CommaCharNOOK = ",";
        else if (CommaCharOK == ",")
            CommaCharNOOK = ".";
    }

    /// <summary>
    /// Returns default(T) for an empty line or any failure; a failure also adds one entry to
    /// Errors.
    /// </summary>
    private T LineToObject(string line)
    {
        T item = (T)Activator.CreateInstance(typeof(T));
        string value = string.Empty;

        if (string.IsNullOrEmpty(line))
            return default(T);

        try
        {
            PropertyInfo[] myPropertyInfo = typeof(T).GetProperties();
            // Only the first character of CharSplit is used as the separator.
            string[] arrayLine = line.Split(CharSplit[0]);

            //Iterate the properties to fill its value directly from the line'array
            foreach (PropertyInfo propertyInfo in myPropertyInfo)
            {
                FieldInFile field = FieldsList?.FirstOrDefault(o => o.Name == propertyInfo.Name);

                IndexAttribute indexAttribute = propertyInfo.GetCustomAttributes().OfType<IndexAttribute>().FirstOrDefault();
                IgnoreIfNotExistAttribute ignoreIfNotExistAttribute = propertyInfo.GetCustomAttributes().OfType<IgnoreIfNotExistAttribute>().FirstOrDefault();

                // Column numbers are 1-based; a property with no positive number from the field
                // list or its Index attribute is left unset.
                if((field != null && field.FieldNoInFile > 0) || (indexAttribute != null && indexAttribute.Index > 0) ) { 

                    // Raad underlying type. It useful to detect decimal and double for the decimal place.
                    Type item_type = Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;

                    if (Nullable.GetUnderlyingType(propertyInfo.PropertyType.GetType()) == null)
                    {
                        // The field list entry wins over the Index attribute when both are
                        // present.
                        int Idx = field != null && field.FieldNoInFile > 0 ? field.FieldNoInFile : indexAttribute.Index;
                        // With IgnoreIfNotExist, a line too short for the column yields an empty
                        // value instead of an index error.
                        if (ignoreIfNotExistAttribute != null && ignoreIfNotExistAttribute.IgnoreIfNotExist == true && arrayLine != null && arrayLine.Length < Idx)
                            value = string.Empty;
                        else
                            value = arrayLine[Idx - 1];

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            // Change the decimal sepator a valid one for the culture
                            if (item_type == typeof(Decimal) || item_type == typeof(float) || item_type == typeof(double))
                                value = value.Replace(CommaCharNOOK, CommaCharOK);


                            // Divisor 0 or 1 means no scaling; for example "1250" with Divisor 100
                            // into a decimal gives 12.5.
                            if (field != null && field.Divisor != 0 && field.Divisor != 1)
                            {
                                //Remove any trim char duplication
                                if (!string.IsNullOrEmpty(CharTrim))
                                    value = value.TrimStart(CharTrim[0]).TrimEnd(CharTrim[0]);

                                // Change the type
                                object vFinal = Convert.ChangeType(value, item_type);


                                // Do the divisor opetarion
                                if (item_type == typeof(Decimal) || item_type == typeof(float) || item_type == typeof(double))
                                {
                                    if (item_type == typeof(Decimal))
                                        propertyInfo.SetValue(item, ((Decimal)(vFinal) / field.Divisor));
                                    else if (item_type == typeof(float))
                                        propertyInfo.SetValue(item, ((float)(vFinal) / field.Divisor));
                                    else if (item_type == typeof(double))
                                        propertyInfo.SetValue(item, ((double)(vFinal) / field.Divisor));
                                }
                                else
                                    propertyInfo.SetValue(item, vFinal);
                            }
                            else
                            {
                                //Remove any trim char duplication
                                if (!string.IsNullOrEmpty(CharTrim))
                                    value = value.TrimStart(CharTrim[0]).TrimEnd(CharTrim[0]);


                                propertyInfo.SetValue(item, Convert.ChangeType(value, item_type));

                            }

                        }
                        else
                            propertyInfo.SetValue(item, null);
                    }
                }
            }

            return item;
        }
        catch (Exception ex)
        {
            this.Errors.Add("Error: " + ex.Message + " Line: " + line + " Value: " + value);
            return default(T);
        }
    }

    /// <summary>
    /// Re-reads the file on each call and resets the position count; lines that fail are skipped,
    /// not added.
    /// </summary>
    public List<T> GetList()
    {
        this.CurrentReadPosition = 0;

        List<T> list_result = new List<T>();
        GetLineList();
        foreach (string line in LineList)
        {
            T item = LineToObject(line);
            if (item != null)
            {
                list_result.Add(item);
                // Counts only lines converted successfully.
                this.CurrentReadPosition++;
            }
        }

        return list_result;
    }

    private void GetLineList()
    {
        // Reads the whole file into memory at once.
        LineList = File.ReadAllLines(FileName).ToList();
        if (this.IsHeaderLine)
            if (LineList?.Count > 0)
                LineList.RemoveAt(0);
    }

    /// <summary>
    /// Returns (converted lines, errors, lines read without the header).
    /// </summary>
    public Tuple<int, int, int> GetReadProcessStatus()
    {
        return new Tuple<int, int, int>(
            this.CurrentReadPosition,
            Errors == null ? 0 : this.Errors.Count,
            LineList == null ? 0 : this.LineList.Count
            );
    }

}
}
