/*
 * Parsed barcode format: prefix, positions of the code and weight or price fields, decimal
 * position, check-digit flags, the source format string and an optional return pattern.
 */
namespace JWeightBarcode
{
    public interface IWeighterCodeDefintion
    {
        string Prefix { get; set; }
        IWeighterCodeDefintionAttribute Code { get; set; }
        IWeighterCodeDefintionAttribute WeightOrPrice { get; set; }
        bool DataIsPrice { get; set; }
        int DecimalPointPostition { get; set; }
        bool HasControlDigit { get; set; }
        bool HasWeightControlDigit { get; set; }
        string CodeFormat { get; set; }
        string CodeFormatReturn { get; set; }
    }
}
