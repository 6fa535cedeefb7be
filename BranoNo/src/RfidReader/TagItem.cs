// A tag read by an RFID reader (IRfidProvider.TagRead), and the reader's status event data.
using System;

namespace RfidReader
{
    public class TagItem
    {
        public string Tid { get; }
        public string Epc { get; }
        public short? RelativeDistance { get; }
        public short? Rssi { get; }

        public TagItem(string tid, string epc, short? relativeDistance, short? rssi)
        {
            Tid = tid;
            Epc = epc;
            RelativeDistance = relativeDistance;
            Rssi = rssi;
        }
    }

    public class StatusEventData : EventArgs
    {
    }
}
