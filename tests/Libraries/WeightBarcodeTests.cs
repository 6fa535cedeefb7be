/*
 * Tests EAN-13 weight and price barcodes described by format strings: a pattern, a number of
 * decimals and an optional return format. In the pattern, T marks product digits, W weight, C
 * price and K the check digit. The return format picks what ReturnCode holds.
 */
using System.Collections.Generic;
using JWeightBarcode;
using Xunit;

namespace BranoNo.Tests.Libraries
{
    public class WeightBarcodeTests
    {
        /// <summary>
        /// "TTTTT" returns only the product digits, while "22TTTTT" also keeps the prefix.
        /// </summary>
        private static readonly List<string> Formats = new List<string> { "21TTTTTWWWWWK;3;TTTTT", "22TTTTTCCCCCK;2;22TTTTT" };

        [Fact]
        public void BuildAndDecodeWeightAndPriceCodes()
        {
            // 1.234 at 3 decimals gives "01234". Appended to "2112345" that makes 211234501234,
            // and its EAN-13 check digit is 6.
            var weight = new CodeBuilder(Formats).BuildEAN13("2112345", 1.234m);
            Assert.Equal("2112345012346", weight.SourceCode);
            Assert.Equal("12345", weight.ReturnCode);
            Assert.False(weight.DataIsPrice);

            var price = new CodeBuilder(Formats).BuildEAN13("2212345", 12.34m);
            Assert.True(price.DataIsPrice);
            // 12.34 at 2 decimals also encodes as "01234", but the C field marks the value as a
            // price.
            Assert.Equal("2212345", price.ReturnCode);

            var decoded = new CodeDecoder(Formats).DecodeEAN13(price.SourceCode);
            Assert.Equal(12.34m, decoded.WeightOrPrice);
            Assert.True(decoded.IsValidCode);
        }

        [Fact]
        public void CheckDigits()
        {
            var service = new BarcodeService();
            // For 590123412345 the weighted sum is 17 + 3·22 = 83, so the check digit is 7.
            Assert.Equal("5901234123457", service.GetEAN13From12Digits("590123412345"));
            Assert.Equal(9, service.CheckDigitFor4LengthVariable(2875));
            Assert.Equal(6, service.CheckDigitFor5LengthVariable(14685));
        }

        [Fact]
        public void DefinitionThatDoesNotFitLetsTheSearchGoOn()
        {
            // The first pattern is 16 characters long and cannot fit a 13-digit code, so decoding
            // has to fall through to the second one.
            var formats = new List<string> { "21TTTTTTTTWWWWWK;3;TTTTTTTT", "21TTTTTWWWWWK;3;TTTTT" };

            var decoded = new CodeDecoder(formats).DecodeEAN13("2112345012346");

            Assert.Equal(1.234m, decoded.WeightOrPrice);
        }

        [Fact]
        public void PatternWithoutReturnFormatDecodes()
        {
            // With no return format given, ReturnCode still comes out as the T digits.
            var decoded = new CodeDecoder(new List<string> { "21TTTTTWWWWWK;3" }).DecodeEAN13("2112345012346");

            Assert.Equal("12345", decoded.ReturnCode);
        }
    }
}
