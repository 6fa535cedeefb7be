/*
 * Carries a value of type T with an optional message and numeric message id.
 */
namespace BranoNo.Utilities
{
	public class Result<T> : IResult<T>
	{
		public T Item { get; set; }
		public string Message { get; set; }
		public int? MessageId { get; set; }
	}
}
