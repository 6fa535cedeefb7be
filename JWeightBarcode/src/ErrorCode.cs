/*
 * Error and status codes carried by WeightBarcodeException. Each Description attribute holds the
 * text that ErrorCodeHelper reads into the exception's ErrorMessage. The names and numbers of the
 * first five values match LogType. Values are set explicitly, so adding a member does not shift
 * existing numbers.
 */
using System.ComponentModel;

namespace JWeightBarcode
{
    public enum ErrorCode
    {
        [Description("NULL")]
        NULL = 0,
        [Description("SUCCESS")]
        SUCCESS = 1,
        [Description("INFO")]
        INFO = 2,
        [Description("EXCEPTION")]
        EXCEPTION = 3,
        [Description("WARNNING_OK")]
        WARNNING_OK = 4,


        /// <summary>
        /// Raised by Build when the scaled value has a fraction or more digits than the field.
        /// </summary>
        [Description("Invalid weight or price lenght")]
        InvalidWeighOrPriceLenght = 10,
        [Description("Invalid length weight or price for value digit control, only 4 or 5 digits")]
        InvalidWeighOrPriceLenghtForWeightDigitControl = 12,


        [Description("Formats not defined")]
        FormatsNotDefined = 14,
        [Description("Compatible format not found")]
        CompatibleFormatNotFound = 16,

        [Description("Invalid lenght EAN 13 without check digit")]
        InvalidLenghtEan13WithouCheckDigit = 18,
        [Description("Invalid chars not digit")]
        InvalidCharsNotDigit = 20,
        [Description("Invalid lenght EAN 13 with check digit")]
        InvalidLenghtEan13WithCheckDigit = 22,
        [Description("Invalid EAN 13 check digit")]
        InvalidEan13CheckDigit = 24,
        [Description("Invalid barcode for define format")]
        InvalidBarcodeForDefineFormat = 26,

    }
}
