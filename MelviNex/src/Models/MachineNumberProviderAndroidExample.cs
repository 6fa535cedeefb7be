/*
 * Class that plugs into the IMachineNumber contract, which asks for a device identifier string.
 */
using System;
using MelviNex.Interface;

namespace MelviNex.Models
{
    public class MachineNumberProviderAndroidExample : IMachineNumber
    {
        public string DevID()
        {
            throw new NotImplementedException();
        }
    }
}
