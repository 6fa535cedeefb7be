/*
 * Plain mutable definition, produced by WeighterCodeDefintionService from a format string or built
 * by callers and handed to CodeBuilder or CodeDecoder. Code.Start counts from the start of the
 * format, prefix digits included.
 */
namespace JWeightBarcode
{
    public class WeighterCodeDefintion : IWeighterCodeDefintion
    {
        public string Prefix { get; set; }
        public IWeighterCodeDefintionAttribute Code { get; set; }
        public IWeighterCodeDefintionAttribute WeightOrPrice { get; set; }
        public bool DataIsPrice { get; set; }
        public int DecimalPointPostition { get; set; }
        public bool HasControlDigit { get; set; }
        public bool HasWeightControlDigit { get; set; }
        public string CodeFormat { get; set; }
        public string CodeFormatReturn { get; set; }
    }
}
