/*
 * Parses format strings into WeighterCodeDefintion objects. A format has up to three parts split
 * on ';'. The first is the layout, where digits form the prefix and runs of T, W or C, V and K
 * mark the code, weight or price, weight check digit and EAN check digit. The second is an
 * optional decimal position and the third an optional return pattern. For example,
 * "20TTTTTWWWWWK;3" gives prefix "20", code at 2 with length 5, weight at 7 with length 5, an EAN
 * check digit and decimal position 3. Each parsed definition must have a prefix, a code and a
 * weight or price field.
 */
using System;
using System.Collections.Generic;

namespace JWeightBarcode
{
    public class WeighterCodeDefintionService : IWeighterCodeDefintionService
    {
        

        public List< IWeighterCodeDefintion> GetFromFormatCodes(List<string> formatCodes)
        {
            try
            {
                List<IWeighterCodeDefintion> ret = new List<IWeighterCodeDefintion>();
                

                // Output keeps input order, which later decides matching; a single bad format
                // throws, and no list is returned.
                foreach (var item in formatCodes)
                {
                    ret.Add( GetFromFormatCode(item));
                }
                
                return ret;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private IWeighterCodeDefintion GetFromFormatCode(string formatCode)
        {
            try
            {

                WeighterCodeDefintion ret = new WeighterCodeDefintion();
                string[] attributes = formatCode.Split(';');

                if (attributes != null && attributes.Length > 0)
                {
                    ret.CodeFormat = attributes[0];
                    // Every digit anywhere in the layout joins the prefix, so prefix digits are
                    // expected to lead.
                    ret.Prefix = GetPrefix(attributes[0]);
                    ret.Code = GetValueBySearch(attributes[0], WeighterCodeDefintionChars.CodeChar);
                    IWeighterCodeDefintionAttribute ws = GetValueBySearch(attributes[0], WeighterCodeDefintionChars.WeightChar);
                    IWeighterCodeDefintionAttribute cs = GetValueBySearch(attributes[0], WeighterCodeDefintionChars.PriceChar);
                    IWeighterCodeDefintionAttribute cdw = GetValueBySearch(attributes[0], WeighterCodeDefintionChars.WeightControlDigitChar);
                    IWeighterCodeDefintionAttribute cd = GetValueBySearch(attributes[0], WeighterCodeDefintionChars.ControlDigitChar);


                    // Weight wins when a layout has both W and C; with neither, WeightOrPrice
                    // stays null and the check below throws.
                    if (ws.Value != null)
                    {
                        ret.WeightOrPrice = ws;
                    }
                    else if (cs.Value != null)
                    {
                        ret.WeightOrPrice = cs;
                        ret.DataIsPrice = true;
                    }

                    // Only the presence of a K or V letter matters; their positions are not
                    // stored.
                    ret.HasControlDigit = string.IsNullOrEmpty(cd.Value) ? false : true;
                    ret.HasWeightControlDigit = string.IsNullOrEmpty(cdw.Value) ? false : true;

                    // Throws System.Exception rather than WeightBarcodeException when the prefix,
                    // the code or the weight or price field is missing.
                    CheckWeighterCodeDefintion(ret);

                }
                bool isNumberFormat = false;
                // A numeric second part sets the decimal position; for example, "3" makes decoded
                // values be divided by 1000.
                if (attributes != null && attributes.Length > 1 && int.TryParse(attributes[1], out int value))
                {
                    isNumberFormat = true;
                    ret.DecimalPointPostition = value;
                }

                // With two parts, a non-numeric second part is the return pattern.
                if (attributes != null && attributes.Length == 2 && !isNumberFormat)
                {
                    ret.CodeFormatReturn = attributes[1];
                }

                // With three parts, the third is the return pattern only when the second is
                // numeric. Example: "20TTTTTWWWWWK;3;99TTTTT" turns code 12345 into return code
                // 9912345.
                if (attributes != null && attributes.Length == 3 && isNumberFormat)
                {
                    ret.CodeFormatReturn = attributes[2];
                }


                return ret;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private string GetPrefix(string search)
        {
            string ret = string.Empty;
            for (int i = 0; i < search.Length; i++)
            {
                // Each character is parsed alone, and letters are skipped.
                if (int.TryParse(search.Substring(i, 1), out int a))
                {
                    ret += $"{a}";
                }
            }
            return ret;
        }

        /// <summary>
        /// Start is the first occurrence, but Value collects every occurrence even when they are
        /// not adjacent, so "TTWTT" searched for T gives Start 0 and Length 4. With no match, Value
        /// stays null and Length stays 0; matching is case-sensitive.
        /// </summary>
        private IWeighterCodeDefintionAttribute GetValueBySearch(string search, string find)
        {
            WeighterCodeDefintionAttribute ret = new WeighterCodeDefintionAttribute();

            for (int i = 0; i < search.Length; i++)
            {
                string item = search.Substring(i, 1);
                if (item == find)
                {
                    if (string.IsNullOrEmpty(ret.Value))
                    {
                        ret.Start = i;
                    }
                    ret.Value += item;
                }
            }

            if (!string.IsNullOrEmpty(ret.Value))
            {
                ret.Length = ret.Value.Length;
            }

            return ret;
        }

        /// <summary>
        /// Returns true or throws; it never returns false.
        /// </summary>
        private bool CheckWeighterCodeDefintion(WeighterCodeDefintion weighterCodeDefinition)
        {
            bool ret = true;
            if (string.IsNullOrEmpty(weighterCodeDefinition.Prefix))
            {
                throw new Exception("Prefix is null in " + weighterCodeDefinition.CodeFormat);
            }
            if (string.IsNullOrEmpty(weighterCodeDefinition.Code.Value))
            {
                throw new Exception("Code is null in " + weighterCodeDefinition.CodeFormat);
            }
            if (string.IsNullOrEmpty(weighterCodeDefinition.WeightOrPrice?.Value))
            {
                throw new Exception("Weight or Price is null in " + weighterCodeDefinition.CodeFormat);
            }

            return ret;
        }

        public static void SetCodePatterns(List<string> patterns)
        {
        }
    }
}
