/*
 * Letters that mark fields in a format string; the definition parser compares each format
 * character against these.
 */
namespace JWeightBarcode
{
    public static class WeighterCodeDefintionChars
    {
        public static string CodeChar = "T";
        public static string WeightChar = "W";
        public static string PriceChar = "C";
        public static string ControlDigitChar = "K";
        public static string WeightControlDigitChar = "V";
    }
}
