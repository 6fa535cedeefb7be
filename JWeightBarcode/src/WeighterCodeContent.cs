/*
 * Mutable result filled by BarcodeService.Decode. Its string fields start as empty strings rather
 * than null, while ReturnCode, Error and the definition start null.
 */
namespace JWeightBarcode
{
    public class WeighterCodeContent : IWeighterCodeContent
    {
        /// <summary>
        /// Decode sets this only after the barcode matched its rebuilt form; otherwise it throws
        /// instead of returning false.
        /// </summary>
        public bool IsValidCode { get; set; }
        public string SourceCode { get; set; } = string.Empty;
        public string Prefix { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public decimal WeightOrPrice { get; set; }
        public bool DataIsPrice { get; set; }
        public string ReturnCode { get; set; }
        public string Error { get; set; }

        public IWeighterCodeDefintion WeighterCodeDefintion { get; set; }

    }
}
