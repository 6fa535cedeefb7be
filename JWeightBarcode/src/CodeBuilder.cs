/*
 * Turns a product code with its prefix, plus a decimal weight or price, into a weight barcode.
 * Definitions are either parsed from format strings by WeighterCodeDefintionService or passed in
 * ready-made. The first definition whose prefix matches, and whose prefix plus code length equals
 * the input length, is used, so list order decides between overlapping formats.
 * BarcodeService.Build then does the encoding and validation.
 */
using System;
using System.Collections.Generic;

namespace JWeightBarcode
{
    public class CodeBuilder : ICodeBuilder
    {
        /// <summary>
        /// Searched in list order and set once in a constructor.
        /// </summary>
        private List<IWeighterCodeDefintion> weighterCodeDefintions;
        private IWeighterCodeDefintionService weighterCodeDefintionService;
        private IBarcodeService barcodeService;

        public IWeighterCodeContent BuildEAN13(string productCodeWithPrefix, decimal productWeightOrPrice)
        {
            return BuildEAN13Barcode(productCodeWithPrefix, productWeightOrPrice);
        }

        public CodeBuilder(List<string> listFormatCode)
        {
            WeighterCodeDefintionService weighterCodeDefintionService = new WeighterCodeDefintionService();
            this.weighterCodeDefintions = weighterCodeDefintionService.GetFromFormatCodes(listFormatCode);
            if (barcodeService == null)
            {
                barcodeService = new BarcodeService();
            }
        }

        public CodeBuilder(List<IWeighterCodeDefintion> listOfDefinitions)
        {
            // Null is rejected here, but an empty list only fails later, when a barcode is built.
            this.weighterCodeDefintions = listOfDefinitions ?? throw new ArgumentNullException("listOfDefinitions");
            if (barcodeService == null)
            {
                barcodeService = new BarcodeService();
            }
        }

        public IWeighterCodeContent BuildEAN13Barcode(string productCodeWithPrefix, decimal productWeightOrPrice)
        {
            // Checked on each call rather than in the constructors.
            if (weighterCodeDefintions == null || weighterCodeDefintions?.Count == 0)
            {
                throw new WeightBarcodeException(ErrorCode.FormatsNotDefined);
            }
            var wcd = FindWeighterCodeDefinitionByPrefixAndProductCode(productCodeWithPrefix);

            if (wcd == null)
            {
                throw new WeightBarcodeException(ErrorCode.CompatibleFormatNotFound);
            }
            return barcodeService.Build(productCodeWithPrefix, productWeightOrPrice, wcd);
        }

        /// <summary>
        /// Matches only on total length and the leading prefix digits; the code digits themselves
        /// are not examined. Length is checked first so the Substring below cannot run past a
        /// shorter input. Example: prefix "20" with a five-letter code accepts "2012345" but
        /// rejects "2112345" and "20123".
        /// </summary>
        private bool CheckPrefixAndCode(string productCodeWithPrefix, IWeighterCodeDefintion wcd)
        {
            bool ret = false;
            if ((wcd.Prefix.Length + wcd.Code.Length) != productCodeWithPrefix.Length)
            {
                return ret;
            }
            int value = wcd.Prefix.Length;
            if (productCodeWithPrefix.Substring(0, value) != wcd.Prefix)
            {
                return ret;
            }

            ret = true;
            return ret;
        }

        private IWeighterCodeDefintion FindWeighterCodeDefinitionByPrefixAndProductCode(string productCodeWithPrefix)
        {
            foreach (var wcd in weighterCodeDefintions)
            {
                if (CheckPrefixAndCode(productCodeWithPrefix, wcd))
                {
                    return wcd;
                }
            }
            return null;
        }
    }
}
