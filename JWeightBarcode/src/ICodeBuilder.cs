/*
 * Contract for building weight barcode content from a prefixed product code.
 */
namespace JWeightBarcode
{
    public interface ICodeBuilder
    {
        IWeighterCodeContent BuildEAN13(string productCodeWithPrefix, decimal productWeightOrPrice);
    }
}
