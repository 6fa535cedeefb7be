// Stand-in of the TagDataTranslation library: GS1 EPC Tag Data Translation of 96-bit binary EPCs to the LEGACY level.
using System;
using System.Linq;

namespace TagDataTranslation
{
    public class TDTEngine
    {
        // Company prefix bits for partition values 0..6 (12..6 digits); the same in every scheme below.
        static readonly int[] CompanyPrefixBits = { 40, 37, 34, 30, 27, 24, 20 };

        public string HexToBinary(string hex) =>
            string.Concat(hex.Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));

        public string Translate(string epcIdentifier, string parameterList, string outputFormat)
        {
            string tagLength = (parameterList ?? "").Split(';').Select(p => p.Split('='))
                .FirstOrDefault(p => p.Length == 2 && p[0].Trim() == "tagLength")?[1].Trim();
            if (outputFormat != "LEGACY" || epcIdentifier.Length != 96 || epcIdentifier.Any(c => c != '0' && c != '1')
                || (tagLength != null && tagLength != "96"))
                throw new ArgumentException("Only 96-bit binary EPCs translate, to the LEGACY level.");

            long header = Bits(epcIdentifier, 0, 8);
            int partition = (int)Bits(epcIdentifier, 11, 3);
            if (partition > 6) throw new ArgumentException("Invalid partition value " + partition);
            int cpBits = CompanyPrefixBits[partition], cpDigits = 12 - partition;
            string companyPrefix = Digits(Bits(epcIdentifier, 14, cpBits), cpDigits);
            // Per scheme: bits of company prefix and reference together, digits of the reference, bits of the serial.
            var (fieldBits, refDigits, serialBits) = header switch
            {
                0x30 => (44, 13 - cpDigits, 38),   // SGTIN-96: indicator digit + item reference
                0x31 => (58, 17 - cpDigits, 0),    // SSCC-96: extension digit + serial reference (24 bits unused)
                0x32 => (41, 12 - cpDigits, 41),   // SGLN-96: location reference, extension
                0x33 => (44, 12 - cpDigits, 38),   // GRAI-96: asset type
                0x34 => (82, 25 - cpDigits, 0),    // GIAI-96: individual asset reference (no padding)
                _ => throw new ArgumentException($"No 96-bit scheme with header {header:X2}"),
            };
            long referenceValue = Bits(epcIdentifier, 14 + cpBits, fieldBits - cpBits);
            string reference = header == 0x34 ? Digits(referenceValue, Math.Min(refDigits, referenceValue.ToString().Length)) : Digits(referenceValue, refDigits);
            string serial = serialBits > 0 ? Bits(epcIdentifier, 14 + fieldBits, serialBits).ToString() : "";
            return header switch
            {
                0x30 => $"gtin={WithCheckDigit(reference[0] + companyPrefix + reference.Substring(1))};serial={serial}",
                0x31 => $"sscc={WithCheckDigit(reference[0] + companyPrefix + reference.Substring(1))}",
                0x32 => $"gln={WithCheckDigit(companyPrefix + reference)};serial={serial}",
                0x33 => $"grai={WithCheckDigit("0" + companyPrefix + reference)}{serial}",
                _ => $"giai={companyPrefix}{reference}",
            };
        }

        static long Bits(string binary, int start, int length) => Convert.ToInt64(binary.Substring(start, length), 2);

        // The value as exactly `digits` decimal digits (zero-padded); a larger value is not a valid EPC.
        static string Digits(long value, int digits)
        {
            string text = digits == 0 && value == 0 ? "" : value.ToString().PadLeft(digits, '0');
            if (text.Length != digits) throw new ArgumentException($"Value {value} does not fit in {digits} digits");
            return text;
        }

        // GS1 check digit: weights 3 and 1 from the right.
        static string WithCheckDigit(string digits)
        {
            int sum = digits.Reverse().Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).Sum();
            return digits + (10 - sum % 10) % 10;
        }
    }
}
