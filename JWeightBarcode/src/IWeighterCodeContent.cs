/*
 * Decoded weight barcode contents plus the definition used; only Error and WeighterCodeDefintion
 * are settable through this interface.
 */
namespace JWeightBarcode
{
    public interface IWeighterCodeContent
    {
        bool IsValidCode { get; }
        string SourceCode { get; }
        string Prefix { get; }
        string Code { get; }
        decimal WeightOrPrice { get; }
        bool DataIsPrice { get; }
        string ReturnCode { get; }
        string Error { get; set; }
        IWeighterCodeDefintion WeighterCodeDefintion { get; set; }
    }
}
