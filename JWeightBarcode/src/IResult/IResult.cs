/*
 * Pairs a log entry with a result item of any type.
 */
using JWeightBarcode.IJLog;

namespace JWeightBarcode.IResult
{
    public interface IResult<T>
    {
        ILog Log { get; set; }
        T Item { get; set; }
    }
}
