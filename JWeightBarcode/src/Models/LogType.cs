/*
 * Severity or outcome of a log entry; its names and numbers match the first five ErrorCode values.
 */
using System.ComponentModel;

namespace JWeightBarcode.Models
{
    public enum LogType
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
        WARNNING_OK = 4
    }
}
