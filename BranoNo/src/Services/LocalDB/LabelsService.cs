/*
 * Builds lists of label choices from numbered parameters in the local SQLite table Table1Info, and
 * parses markers and placeholders in label text. Each list method opens its own SQLiteHelper and
 * queries info_label1 up to the configured count; the sale variant adds "_sale" to each name. It
 * closes the helper after the loop. A value yields an entry only if it spans more than one line,
 * and a first line starting with "--" supplies the display name. The other methods work on a given
 * string and do not touch the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Android.Content;
using Android.App;
using Android.Graphics;

namespace BranoNo.Services.LocalDB
{
    public class LabelsService
    {
        Context _Context;
        /// <summary>
        /// Highest label number queried; a value below 1 makes both list methods return an empty
        /// list.
        /// </summary>
        int _LabelCount;

        public LabelsService(Context ctx, int labelCount)
        {
            _Context = ctx;
            _LabelCount = labelCount;
        }

        /// <summary>
        /// Returns (display name, parameter name) pairs; for example, "--Boxes\r\n..." stored under
        /// info_label2 gives ("Boxes", "info_label2").
        /// </summary>
        public List<(string, string)> GetLabelsInBase()
        {
            SQLiteHelper dbLocal = new SQLiteHelper(_Context);
            List<(string, string)> result = new List<(string, string)>();

            string label = "";
            string par = "";
            for (int i = 1; i <= _LabelCount; i++)
            {
                try
                {
                    par = $"info_label{i}";
                    label = dbLocal.GetSQLiteUniversal("select wartosc from Table1Info where Parametr_Name = '"+ par + "'");
                }
                catch 
                {
                    // A failed query becomes "?", which the check below treats as no label.
                    label = "?";
                }
                
                if (label != "?")
                {
                    string[] tabl = label.Split(new char[] { '\r', '\n' });
                    // Splitting on both '\r' and '\n' turns "A\r\nB" into three pieces, so any
                    // line break passes this test, while single-line values add nothing.
                    if(tabl.Length > 1)
                    {                        
                        if(tabl[0].IndexOf("--") == 0)
                        {
                            label = label.Replace(tabl[0] + "\r\n", "");
                            var etykietaName = tabl[0].Replace("--","");
                            // A header that is only "--" or that contains "#HIDE" is left out of
                            // the list.
                            if (!string.IsNullOrEmpty(etykietaName) && !etykietaName.Contains("#HIDE"))
                            {
                                result.Add((etykietaName, par));
                            }
                        }
                        else
                        {
                            // Without a "--" header, the parameter name also serves as the display
                            // name.
                            result.Add((par, par));
                        }
                    }
                }
            }
            dbLocal.Close();
            return result;
        }

        /// <summary>
        /// Applies the same rules as GetLabelsInBase to the info_labelN_sale parameters.
        /// </summary>
        public List<(string, string)> GetLabelsSaleInBase()
        {
            SQLiteHelper dbLocal = new SQLiteHelper(_Context);
            List<(string, string)> result = new List<(string, string)>();

            string label = "";
            string par = "";
            for (int i = 1; i <= _LabelCount; i++)
            {
                try
                {
                    par = $"info_label{i}_sale";
                    label = dbLocal.GetSQLiteUniversal("select wartosc from Table1Info where Parametr_Name = '" + par + "'");
                }
                catch
                {
                    label = "?";
                }

                if (label != "?")
                {
                    string[] tabl = label.Split(new char[] { '\r', '\n' });
                    if (tabl.Length > 1)
                    {
                        if (tabl[0].IndexOf("--") == 0)
                        {
                            label = label.Replace(tabl[0] + "\r\n", "");
                            var etykietaName = tabl[0].Replace("--", "");
                            if (!string.IsNullOrEmpty(etykietaName) && !etykietaName.Contains("#HIDE"))
                            {
                                result.Add((etykietaName, par));
                            }
                        }
                        else
                        {
                            result.Add((par, par));
                        }
                    }
                }
            }
            dbLocal.Close();
            return result;
        }

        /// <summary>
        /// Reads the single character after "#EXT" as a number, so "--Box#EXT3" gives 3. It returns
        /// 0 when the marker is missing, stands at position 0, ends the string or is followed by a
        /// non-digit.
        /// </summary>
        public int GetAlternativeLabelNo(string label_head)
        {
            int result = 0;
            try
            {
                int pos = label_head.IndexOf("#EXT");
                if (pos > 0)
                {
                    string _result = label_head.Substring(pos + 4, 1);
                    return Int32.Parse(_result);
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Works like GetAlternativeLabelNo but for the "#EX2" marker, so "--Box#EXT3#EX25" gives 5
        /// here.
        /// </summary>
        public int GetAlternativeSecondLabelNo(string label_head)
        {
            int result = 0;
            try
            {
                int pos2 = label_head.IndexOf("#EX2");
                if (pos2 > 0)
                {
                    string _result2 = label_head.Substring(pos2 + 4, 1);
                    return Int32.Parse(_result2);
                }
            }
            catch { }
            return result;
        }

        public string PodmienZmienne_V5(string tekst, string nazwaZmiennej, string wartosc)
        {
            // Wyrażenie regularne z grupowaniem opcjonalnego parametru value
            string regex = "@" + Regex.Escape(nazwaZmiennej) + "(?:,([^@]+))?@";            
            // The optional text after the comma cannot contain '@', because the pattern stops at
            // the next '@'.
            return Regex.Replace(tekst, regex, match =>
            {
                // An empty or null wartosc removes the whole placeholder, including any text after
                // the comma.
                if (string.IsNullOrEmpty(wartosc))
                {
                    return "";
                }
                string valueParam = match.Groups[1].Value; // grupa 1 zawiera opcjonalny value                
                // Jeśli nie ma opcjonalnego value, zwróć wartosc
                // Jeśli valueParam zawiera "value", zamień to na wartosc
                if (string.IsNullOrEmpty(valueParam))
                {
                    return wartosc;
                }
                else
                {
                    if (valueParam.Contains("value"))
                    {
                        return valueParam.Replace("value", wartosc);
                    }
                    else
                    {
                        return valueParam; // zwracamy to co jest w nawiasie
                    }
                }
            });
        }


    }

}
