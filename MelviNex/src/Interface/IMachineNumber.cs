/*
 * Contract supplying the current device's identifier string through DevID.
 */
namespace MelviNex.Interface
{
    public interface IMachineNumber
    {
        string DevID();
    }
}
