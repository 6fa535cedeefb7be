/*
 * Decodes a scanned weight barcode by trying each format definition in turn until one rebuilds the
 * barcode exactly. It then passes the barcode and that definition to BarcodeService.Decode, which
 * reads the prefix, code, return code and scaled weight or price. Definitions are parsed from
 * format strings by the default or a supplied IWeighterCodeDefintionService, or passed in
 * directly. The first matching definition in list order wins.
 */
using System;
using System.Collections.Generic;

namespace JWeightBarcode
{
    public class CodeDecoder : ICodeDecoder
    {
        /// <summary>
        /// Kept in the order given, which fixes which of several matching formats is used.
        /// </summary>
        private List<IWeighterCodeDefintion> weighterCodeDefintions;
        private IWeighterCodeDefintionService weighterCodeDefintionService;
        private IBarcodeService barcodeService;


        public IWeighterCodeContent DecodeEAN13(string barcode)
        {
            return DecodeEAN13Barcode(barcode);
        }

        public CodeDecoder(List<string> listFormatCode)
        {
            // Null lists are rejected up front; a list containing a bad format makes
            // GetFromFormatCodes throw out of the constructor.
            if (listFormatCode == null)
            {
                throw new ArgumentNullException("listFormatCode");
            }

            weighterCodeDefintionService = new WeighterCodeDefintionService();
            this.weighterCodeDefintions = weighterCodeDefintionService.GetFromFormatCodes(listFormatCode);
            if (barcodeService == null)
            {
                barcodeService = new BarcodeService();
            }
        }

        public CodeDecoder(List<IWeighterCodeDefintion> listOfDefinitions)
        {

            this.weighterCodeDefintions = listOfDefinitions ?? throw new ArgumentNullException("listOfDefinitions");
            if (barcodeService == null)
            {
                barcodeService = new BarcodeService();
            }
        }

        /// <summary>
        /// Lets a caller supply the parser that turns format strings into definitions; both
        /// arguments must be non-null.
        /// </summary>
        public CodeDecoder(List<string> listFormatCode, IWeighterCodeDefintionService wcds)
        {
            if (listFormatCode == null)
            {
                throw new ArgumentNullException("listFormatCode");
            }
            weighterCodeDefintionService = wcds ?? throw new ArgumentNullException("wcds");
            this.weighterCodeDefintions = weighterCodeDefintionService.GetFromFormatCodes(listFormatCode);
            if (barcodeService == null)
            {
                barcodeService = new BarcodeService();
            }
        }

        private IWeighterCodeContent DecodeEAN13Barcode(string barcode)
        {
            // An empty list is only detected here, at decode time.
            if (weighterCodeDefintions == null || weighterCodeDefintions?.Count == 0)
            {
                throw new WeightBarcodeException(ErrorCode.FormatsNotDefined);
            }

            var wcd = FindWeighterCodeDefinitionByFullCode(barcode);
            if (wcd == null)
            {
                throw new WeightBarcodeException(ErrorCode.CompatibleFormatNotFound);
            }
            // Decode rebuilds the barcode again and fills the result from the matched definition.
            IWeighterCodeContent ret = barcodeService.Decode(barcode, wcd);
            return ret;

        }

        /// <summary>
        ///  Uses the defined formats to find the key for aplly to the barcode field  
        /// </summary>
        /// <param name="barcode"> This is source code of the barcode </param>
        /// <returns></returns>
        private IWeighterCodeDefintion FindWeighterCodeDefinitionByFullCode(string barcode)
        {
            // CreateFullCode throws for a definition that does not fit, for example a short
            // barcode or a bad weight length; the search then moves on to the next one.
            foreach (var wcd in weighterCodeDefintions)
            {
                try
                {
                    // Equality needs the prefix, the weight check digit and the EAN check digit to
                    // agree, so a barcode with a wrong last digit matches nothing and ends as
                    // CompatibleFormatNotFound.
                    if (barcode == barcodeService.CreateFullCode(barcode, wcd))
                    {
                        return wcd;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
