/*
 * Contract for writing a caught exception out to a file.
 */
namespace MelviNex.Interface
{
    public interface IExceptionLogger
    {
        void SaveExceptionToFile(System.Exception e);
    }
}
