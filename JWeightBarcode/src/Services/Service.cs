/*
 * Computes the EAN-13 check digit and the 4- and 5-digit weight check digits, and wraps each
 * answer in a Result. The weighting tables feed both weight methods, and GetEan13CheckDigit serves
 * IsEan13 and GetEAN13From12Digits. A Result gets its SUCCESS Log and Item only on the success
 * path. No call order is needed, since the methods keep no state beyond the tables.
 */
using JWeightBarcode.IResult;
using JWeightBarcode.Models;
using System;

namespace JWeightBarcode.Services
{
    /// <summary>
    /// Result-returning variant of the check digit helpers. Invalid input yields a Result with no
    /// Log and a default Item.
    /// </summary>
    public class Service
    {

        #region WeightingFactor
        /// <summary>
        /// Each table is indexed by a digit and holds that digit's weighted product mod 10; for
        /// example WeightingFactor3[4] is 2, since 3*4=12.
        /// </summary>
        private int[] WeightingFactor2Minus = new int[] { 0, 2, 4, 6, 8, 9, 1, 3, 5, 7 };
        private int[] WeightingFactor3 = new int[] { 0, 3, 6, 9, 2, 5, 8, 1, 4, 7 };
        private int[] WeightingFactor5Plus = new int[] { 0, 5, 1, 6, 2, 7, 3, 8, 4, 9 };
        private int[] WeightingFactor5Minus = new int[] { 0, 5, 9, 4, 8, 3, 7, 2, 6, 1 };
        /// <summary>
        /// Inverts WeightingFactor5Minus: WeightingFactor5Minus[2] is 9 and
        /// WeightingFactor5MinusConvert[9] is 2.
        /// </summary>
        private int[] WeightingFactor5MinusConvert = new int[] { 0, 9, 7, 5, 3, 1, 8, 6, 4, 2 };
        #endregion

        /// <summary>
        /// Reads only indices 0 to 11, so a 12- or 13-element array works; a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int GetEan13CheckDigit(int[] values)
        {
            int ret = values[0] + (3 * values[1] + values[2] + 3 * values[3] + values[4] + 3 * values[5] + values[6] +
                                    3 * values[7] + values[8] + 3 * values[9] + values[10] + 3 * values[11]);
            ret %= 10;
            ret = 10 - ret;
            // Turns 10 back into 0 when the weighted sum ends in 0.
            ret %= 10;
            return ret;
        }


        /// <summary>
        /// Wrong length or non-digits return an empty Result, but a wrong check digit throws.
        /// </summary>
        public IResult<bool> IsEan13(string barcode)
        {
            Result<bool> ret = new Result<bool>();
            // A null barcode throws NullReferenceException here instead of returning an empty
            // Result.
            if (barcode.Length != 13)
            {
                return ret;
            }

            int[] values = new int[13];
            for (int i = 0; i < 13; i++)
            {

                // Parsing one character at a time rejects signs and spaces.
                if (!Int32.TryParse(barcode.Substring(i, 1), out values[i]))
                {
                    return ret;
                }

            }

            if (GetEan13CheckDigit(values) != values[12])
            {
                // A bad check digit throws a plain Exception, unlike the empty Result for bad
                // length or characters.
                throw new Exception("InCorrect CheckDigit");
            }

            ret.Log = new Log()
            {
                LogType = LogType.SUCCESS,
            };
            ret.Item = true;
            return ret;
        }


        public IResult<string> GetEAN13From12Digits(string barcode)
        {
            Result<string> ret = new Result<string>();
            if (barcode.Length != 12)
            {
                return ret;
            }

            int[] values = new int[12];
            for (int i = 0; i < 12; i++)
            {
                if (!Int32.TryParse(barcode.Substring(i, 1), out values[i]))
                {
                    return ret;
                }
            }
            int checkDigit = GetEan13CheckDigit(values);

            ret.Log = new Log()
            {
                LogType = LogType.SUCCESS,
            };
            // Example: "400000012345" has weighted sum 37, so the result is "4000000123453".
            ret.Item = string.Format("{0}{1}", barcode, checkDigit);

            return ret;
        }


        /// <summary>
        /// Same algorithm as BarcodeService.CheckDigitFor5LengthVariable.
        /// </summary>
        public IResult<int> CheckDigitFor5LengthVariable(int value)
        {
            Result<int> ret = new Result<int>();

            // This method has no empty-Result path; negative input fails in Convert.ToInt32 on the
            // '-' character and the exception propagates.
            string b = value.ToString("D" + 5);

            int a = WeightingFactor5Plus[Convert.ToInt32(b[0].ToString())] +
                        WeightingFactor2Minus[Convert.ToInt32(b[1].ToString())] +
                        WeightingFactor5Minus[Convert.ToInt32(b[2].ToString())] +
                        WeightingFactor5Plus[Convert.ToInt32(b[3].ToString())] +
                        WeightingFactor2Minus[Convert.ToInt32(b[4].ToString())];

            // Example: 1 pads to "00001", so a is 2, check is 8, and
            // WeightingFactor5MinusConvert[8] gives 4.
            int check = a == 0 ? 0 : 10 - a % 10;

            int checkDigit = check != 10 ? WeightingFactor5MinusConvert[check] : WeightingFactor5MinusConvert[0];

            ret.Log = new Log()
            {
                LogType = LogType.SUCCESS,
            };
            ret.Item = checkDigit;
            return ret;

        }

        /// <summary>
        /// Same algorithm as BarcodeService.CheckDigitFor4LengthVariable.
        /// </summary>
        public IResult<int> CheckDigitFor4LengthVariable(int value)
        {
            Result<int> ret = new Result<int>();

            string b = value.ToString("D" + 4);

            // Example: 125 pads to "0125", giving 0+2+6+3 = 11, then 11*3 = 33, and 33 % 10 = 3.
            int checkDigit = ((WeightingFactor2Minus[Convert.ToInt32(b[0].ToString())] +
                        WeightingFactor2Minus[Convert.ToInt32(b[1].ToString())] +
                        WeightingFactor3[Convert.ToInt32(b[2].ToString())] +
                        WeightingFactor5Minus[Convert.ToInt32(b[3].ToString())]) * 3) % 10;
            ret.Log = new Log()
            {
                LogType = LogType.SUCCESS,
            };
            ret.Item = checkDigit;

            return ret;
        }
    }
}
