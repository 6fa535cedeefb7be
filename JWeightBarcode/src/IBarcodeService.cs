/*
 * Contract for the check-digit, EAN-13, build and decode operations that CodeBuilder and
 * CodeDecoder call. BarcodeService implements it, and both classes create that implementation in
 * their constructors.
 */
namespace JWeightBarcode
{
    public interface IBarcodeService
    {
        int GetEan13CheckDigit(int[] values);
        bool IsEan13(string barcode);
        string GetEAN13From12Digits(string barcode);

        int CheckDigitFor5LengthVariable(int value);
        int CheckDigitFor4LengthVariable(int value);

        string CreateFullCode(string barcodeSource, IWeighterCodeDefintion weighterCodeDefintion);

        IWeighterCodeContent Decode(string barcodeSource, IWeighterCodeDefintion weighterCodeDefintion);
        IWeighterCodeContent Build(string productCodeWithPrefix, decimal productWeightOrPrice, IWeighterCodeDefintion wcd);
    }
}
