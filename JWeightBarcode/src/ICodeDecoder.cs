/*
 * Contract for decoding a scanned barcode into weight barcode content.
 */
namespace JWeightBarcode
{
    public interface ICodeDecoder
    {
        IWeighterCodeContent DecodeEAN13(string barcode);
    }
}
