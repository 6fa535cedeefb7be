/*
 * Holds an item of type T with an optional log entry; the parameterless constructor leaves Log
 * null.
 */
using JWeightBarcode.IJLog;
using JWeightBarcode.IResult;

namespace JWeightBarcode.Models
{
    public class Result<T> : IResult<T>
    {
        public ILog Log { get; set; }
        public T Item
        {
            get;

            set;
        }

        public Result(ILog log)
        {
            this.Log = log;
        }

        public Result()
        {

        }
    }
}
