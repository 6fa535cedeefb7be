/*
 * Builds and checks weight or price barcodes laid out by an IWeighterCodeDefintion: a prefix, a
 * product code, an optional check digit for the weight or price field, the field itself, and an
 * optional EAN-13 check digit. CreateFullCode rebuilds that layout from a source string, and
 * Decode accepts the source only when the rebuilt string equals it, so the prefix and any check
 * digits must agree. Build scales the decimal weight or price into the field, assembles the digits
 * the same way and hands the result to Decode, so built and scanned codes pass the same test. The
 * class keeps no state beyond its fixed digit tables.
 */
using System;

namespace JWeightBarcode
{
    public class BarcodeService : IBarcodeService
    {


        /// <summary>
        /// Lookup tables indexed by a single digit 0 to 9; the weight check-digit methods add up
        /// the entries picked by each digit of the zero-padded value.
        /// </summary>
        private int[] WeightingFactor2Minus = new int[] { 0, 2, 4, 6, 8, 9, 1, 3, 5, 7 };
        private int[] WeightingFactor3 = new int[] { 0, 3, 6, 9, 2, 5, 8, 1, 4, 7 };
        private int[] WeightingFactor5Plus = new int[] { 0, 5, 1, 6, 2, 7, 3, 8, 4, 9 };
        private int[] WeightingFactor5Minus = new int[] { 0, 5, 9, 4, 8, 3, 7, 2, 6, 1 };
        /// <summary>
        /// Maps the remainder computed in CheckDigitFor5LengthVariable to the digit it returns.
        /// </summary>
        private int[] WeightingFactor5MinusConvert = new int[] { 0, 9, 7, 5, 3, 1, 8, 6, 4, 2 };

        /// <summary>
        /// Chooses the check-digit routine by field length; any length other than 4 or 5 throws, so
        /// a format asking for a weight check digit needs a 4- or 5-digit field.
        /// </summary>
        private int CheckDigitFor4Or5LengthVariable(int option4Or5, int value)
        {
            if (option4Or5 == 4)
            {
                return CheckDigitFor4LengthVariable(value);
            }
            else if (option4Or5 == 5)
            {
                return CheckDigitFor5LengthVariable(value);
            }
            else
            {
                throw new WeightBarcodeException(ErrorCode.InvalidWeighOrPriceLenghtForWeightDigitControl);
            }
        }

        public int CheckDigitFor4LengthVariable(int value)
        {
            // Pads to four digits, sums one table entry per digit, multiplies by 3 and keeps the
            // last digit. Example: 1234 picks 2, 4, 9 and 8, summing to 23; 23 × 3 = 69, so the
            // result is 9.
            string b = value.ToString("D" + 4);
            return ((WeightingFactor2Minus[Convert.ToInt32(b[0].ToString())] +
                        WeightingFactor2Minus[Convert.ToInt32(b[1].ToString())] +
                        WeightingFactor3[Convert.ToInt32(b[2].ToString())] +
                        WeightingFactor5Minus[Convert.ToInt32(b[3].ToString())]) * 3) % 10;
        }

        public int CheckDigitFor5LengthVariable(int value)
        {
            // Example: 12345 picks 5, 4, 4, 2 and 9, summing to 24; the check below is 10 - 4 = 6,
            // and the converted table turns 6 into 8.
            string b = value.ToString("D" + 5);

            int a = WeightingFactor5Plus[Convert.ToInt32(b[0].ToString())] +
                        WeightingFactor2Minus[Convert.ToInt32(b[1].ToString())] +
                        WeightingFactor5Minus[Convert.ToInt32(b[2].ToString())] +
                        WeightingFactor5Plus[Convert.ToInt32(b[3].ToString())] +
                        WeightingFactor2Minus[Convert.ToInt32(b[4].ToString())];

            // A sum that is a nonzero multiple of 10 gives 10 here, which the next step maps to
            // table index 0; a zero sum goes straight to 0.
            int check = a == 0 ? 0 : 10 - a % 10;

            int ret = check != 10 ? WeightingFactor5MinusConvert[check] : WeightingFactor5MinusConvert[0];

            return ret;
        }

        public int GetEan13CheckDigit(int[] values)
        {
            // Weights the first twelve digits 1, 3, 1, 3 and so on, ignoring any thirteenth entry,
            // so IsEan13 can pass its full array. Example: 400638133393 gives 20 + 3 × 23 = 89; 89
            // % 10 = 9 and 10 - 9 = 1.
            int ret = values[0] + (3 * values[1] + values[2] + 3 * values[3] + values[4] + 3 * values[5] + values[6] +
                                    3 * values[7] + values[8] + 3 * values[9] + values[10] + 3 * values[11]);
            ret = ret % 10;
            ret = 10 - ret;
            // This last modulo turns a remainder of 0 into check digit 0 instead of 10.
            ret = ret % 10;
            return ret;
        }
        public string GetEAN13From12Digits(String barcode)
        {
            string ret = string.Empty;

            // Needs exactly twelve characters, each parsed alone as a digit; the check digit is
            // appended to the unchanged input.
            if (barcode.Length != 12)
            {
                throw new WeightBarcodeException(ErrorCode.InvalidLenghtEan13WithouCheckDigit);
            }

            int[] values = new int[12];
            for (int i = 0; i < 12; i++)
            {
                if (!Int32.TryParse(barcode.Substring(i, 1), out values[i]))
                {
                    throw new WeightBarcodeException(ErrorCode.InvalidCharsNotDigit);
                }
            }
            var checkDigit = GetEan13CheckDigit(values);
            ret = $"{barcode}{checkDigit}";
            return ret;
        }

        /// <summary>
        /// Returns true or throws with the failing reason; it never returns false.
        /// </summary>
        public bool IsEan13(string barcode)
        {
            if (barcode.Length != 13)
            {
                throw new WeightBarcodeException(ErrorCode.InvalidLenghtEan13WithCheckDigit);
            }

            int[] values = new int[13];
            for (int i = 0; i < 13; i++)
            {
                if (!Int32.TryParse(barcode.Substring(i, 1), out values[i]))
                {
                    throw new WeightBarcodeException(ErrorCode.InvalidCharsNotDigit);
                }
            }

            if (GetEan13CheckDigit(values) != values[12])
            {
                throw new WeightBarcodeException(ErrorCode.InvalidEan13CheckDigit);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds in the fixed order prefix, code, weight check digit, weight or price, EAN check
        /// digit, so a format only matches its own barcodes when its letters lie in that order. The
        /// prefix comes from the definition, not the source, and a source too short for the field
        /// positions makes Substring throw.
        /// </summary>
        public string CreateFullCode(string barcodeSource, IWeighterCodeDefintion wcd)
        {
            string ret = string.Empty;

            ret += wcd.Prefix;
            ret += barcodeSource.Substring(wcd.Code.Start, wcd.Code.Length);
            if (wcd.HasWeightControlDigit)
            {
                // The weight check digit is computed from the source's own field digits, so a
                // wrong weight check digit in the source makes the rebuilt string differ.
                var value = barcodeSource.Substring(wcd.WeightOrPrice.Start, wcd.WeightOrPrice.Length);

                var valueDigit = CheckDigitFor4Or5LengthVariable(wcd.WeightOrPrice.Length, Convert.ToInt32(value));

                ret += $"{valueDigit}";
            }
            ret += barcodeSource.Substring(wcd.WeightOrPrice.Start, wcd.WeightOrPrice.Length);

            // The assembled string must be exactly twelve digits here, or GetEAN13From12Digits
            // throws.
            if (wcd.HasControlDigit)
            {
                ret = GetEAN13From12Digits(ret);
            }
            return ret;
        }

        public IWeighterCodeContent Build(string productCodeWithPrefix, decimal productWeightOrPrice, IWeighterCodeDefintion wcd)
        {

            string ret = string.Empty;
            ret += wcd.Prefix;
            // Code.Start is the code letters' position in the format, while productCodeWithPrefix
            // is prefix plus code, so this lines up when the code letters directly follow the
            // prefix digits.
            ret += productCodeWithPrefix.Substring(wcd.Code.Start, wcd.Code.Length);
            var strPow = 0.ToString($"D{wcd.DecimalPointPostition}");
            // Scales by 10 to the power of DecimalPointPostition: 3 gives "000" and pow 1000.
            // Positions above 9 overflow Convert.ToInt32.
            var pow = wcd.DecimalPointPostition == 0 ? 1 : Convert.ToInt32("1" + strPow);
            var totalWeightOrPrice = productWeightOrPrice * pow;

            // Rejects values with more decimals than the format holds: 1.2345 at position 3
            // becomes 1234.5 and throws, while 1.234 becomes 1234.
            if (totalWeightOrPrice % 1 != 0)
            {
                throw new WeightBarcodeException(ErrorCode.InvalidWeighOrPriceLenght);
            }

            // Throws OverflowException when the scaled value exceeds the int range.
            var totalWeightOrPriceInteger = Convert.ToInt32(totalWeightOrPrice);

            // Example: 1234 has four digits and fits a five-digit field, padded to 01234 below;
            // 123456 would throw.
            if (totalWeightOrPriceInteger.ToString().Length > wcd.WeightOrPrice.Length)
            {
                throw new WeightBarcodeException(ErrorCode.InvalidWeighOrPriceLenght);
            }

            string weightOrPrice = totalWeightOrPriceInteger.ToString($"D{wcd.WeightOrPrice.Length}");

            if (wcd.HasWeightControlDigit)
            {
                var weightOrPriceDigit = CheckDigitFor4Or5LengthVariable(wcd.WeightOrPrice.Length, Convert.ToInt32(weightOrPrice));
                ret += $"{weightOrPriceDigit}";
            }
            ret += Convert.ToInt32(weightOrPrice).ToString($"D{wcd.WeightOrPrice.Length}");

            if (wcd.HasControlDigit)
            {
                ret = GetEAN13From12Digits(ret);
            }

            // The built string goes through the same rebuild comparison as any scanned code and
            // comes back as SourceCode.
            return this.Decode(ret, wcd);
        }

        public IWeighterCodeContent Decode(string barcodeSource, IWeighterCodeDefintion wcd)
        {
            WeighterCodeContent weighterCodeContent = new WeighterCodeContent();

            // Rebuilding can throw by itself, for instance on a short source, or on a field that
            // is not 4 or 5 digits when a weight check digit is required.
            var testCodeSource = CreateFullCode(barcodeSource, wcd);

            if (barcodeSource == testCodeSource)
            {

                weighterCodeContent.Prefix = barcodeSource.Substring(0, wcd.Prefix.Length);
                weighterCodeContent.Code = barcodeSource.Substring(wcd.Code.Start, wcd.Code.Length);

                weighterCodeContent.DataIsPrice = wcd.DataIsPrice;

                weighterCodeContent.IsValidCode = true;
                // Replaces the run of code letters in the return pattern with the product code;
                // without a return pattern the product code itself is returned.
                weighterCodeContent.ReturnCode = (wcd.CodeFormatReturn ?? wcd.Code.Value).Replace(wcd.Code.Value, weighterCodeContent.Code);
                weighterCodeContent.SourceCode = barcodeSource;

                var strPow = 0.ToString($"D{wcd.DecimalPointPostition}");
                var pow = wcd.DecimalPointPostition == 0 ? 1 : Convert.ToInt32("1" + strPow);

                // Reads the field as a decimal and divides by the same power of ten that Build
                // used: "01234" at position 3 gives 1.234.
                weighterCodeContent.WeightOrPrice = Convert.ToDecimal(barcodeSource.Substring(wcd.WeightOrPrice.Start, wcd.WeightOrPrice.Length)) / pow;
            }
            else
            {
                throw new WeightBarcodeException(ErrorCode.InvalidBarcodeForDefineFormat);
            }

            weighterCodeContent.WeighterCodeDefintion = wcd;
            return weighterCodeContent;
        }
    }
}
