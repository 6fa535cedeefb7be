/*
 * Exception tagged with an ErrorCode, carrying both the code and readable text.
 */
using System;

namespace JWeightBarcode
{
    public class WeightBarcodeException : Exception
    {
        public ErrorCode ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The base message is the enum member's name, while ErrorMessage gets its Description
        /// text.
        /// </summary>
        public WeightBarcodeException(ErrorCode errorCode) : base(string.Format("{0}", errorCode))
        {
            ErrorCode = errorCode;
            ErrorMessage = ErrorCodeHelper.GetEnumDescriptionOrName(errorCode);
        }

        /// <summary>
        /// Uses the given text for both the base message and ErrorMessage.
        /// </summary>
        public WeightBarcodeException(ErrorCode errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

    }
}
