/*
 * Generic result that carries an item plus a message and a nullable message id.
 */
namespace BranoNo.Utilities
{
    public interface IResult<T>
    {
        T Item { get; set; }
        string Message { get; set; }
        int? MessageId { get; set; }
        
    }
}
