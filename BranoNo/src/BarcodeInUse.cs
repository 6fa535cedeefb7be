/*
 * Plain mutable holder pairing a weighter code content with its input string, a flag and error
 * text.
 */
namespace BranoNo
{
    public class BarcodeInUse
    {
        public JWeightBarcode.WeighterCodeContent WeighterCodeContent { get; set; }
        public string InputCode { get; set; }
        public bool IsAfterInput { get; set; }
        public string Error { get; set; }
    }
}
