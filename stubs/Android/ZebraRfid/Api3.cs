// Stand-in of the Zebra RFID API3 SDK (Com.Zebra.Rfid.Api3): one handheld reader, fed by the start's `rfid` command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Zebra.Rfid.Api3
{
    public enum ENUM_TRANSPORT { All }
    public enum ENUM_TRIGGER_MODE { BarcodeMode, RfidMode }
    public enum STATUS_EVENT_TYPE { HandheldTriggerEvent }
    public enum HANDHELD_TRIGGER_EVENT_TYPE { HandheldTriggerPressed, HandheldTriggerReleased }
    public enum ACCESS_OPERATION_CODE { AccessOperationNone, AccessOperationRead }
    public enum MEMORY_BANK { MemoryBankNone, MemoryBankTid }

    public interface IRfidEventsListener
    {
        void EventReadNotify(RfidReadEvents e);
        void EventStatusNotify(RfidStatusEvents rfidStatusEvents);
    }

    public class Readers : Java.Lang.Object
    {
        /// <summary>
        /// Context and transport are ignored in this stub, and the list always holds the one
        /// simulated reader, whereas the SDK lists the readers it actually finds over the given
        /// transport.
        /// </summary>
        public Readers(Android.Content.Context context, ENUM_TRANSPORT transport) { }
        public IList<ReaderDevice> AvailableRFIDReaderList { get; } = new List<ReaderDevice> { new ReaderDevice() };
    }

    public class ReaderDevice : Java.Lang.Object
    {
        public string Name => "MC3300R";
        public RFIDReader RFIDReader { get; } = new RFIDReader();
    }

    public class RFIDReader : Java.Lang.Object
    {
        public bool IsConnected { get; private set; }
        public Config Config { get; } = new Config();
        public Actions Actions { get; } = new Actions();
        public Events Events { get; } = new Events();
        // The device serves the connection made last (a restarted app's), not a stale one.
        public void Connect() { IsConnected = true; RfidDevice.Reader = this; RfidDevice.Mode = null; }
        public void Disconnect() { IsConnected = false; if (RfidDevice.Reader == this) { RfidDevice.Reader = null; RfidDevice.Mode = null; } }
    }

    public class Config : Java.Lang.Object
    {
        internal ENUM_TRIGGER_MODE TriggerMode;
        public Antennas Antennas { get; } = new Antennas();
        /// <summary>
        /// updateScannerConfig is ignored in this stub: only the trigger mode is stored, and
        /// RfidDevice checks it before passing trigger presses on to listeners.
        /// </summary>
        public void SetTriggerMode(ENUM_TRIGGER_MODE mode, bool updateScannerConfig) => TriggerMode = mode;
    }

    public class Antennas : Java.Lang.Object
    {
        int power = 270;
        /// <summary>
        /// antennaId is ignored in this stub: every antenna shares one stored power index, which
        /// starts at 270, unlike the SDK, which keeps a configuration for each antenna.
        /// </summary>
        public AntennaRfConfig GetAntennaRfConfig(int antennaId) => new AntennaRfConfig { TransmitPowerIndex = power };
        public void SetAntennaRfConfig(int antennaId, AntennaRfConfig config) => power = config.TransmitPowerIndex;
        public class AntennaRfConfig : Java.Lang.Object { public int TransmitPowerIndex { get; set; } }
    }

    public class Events : Java.Lang.Object
    {
        internal readonly List<IRfidEventsListener> Listeners = new List<IRfidEventsListener>();
        internal bool Handheld, TagRead;
        public void AddEventsListener(IRfidEventsListener listener) => Listeners.Add(listener);
        public void RemoveEventsListener(IRfidEventsListener listener) => Listeners.Remove(listener);
        public void SetHandheldEvent(bool enable) => Handheld = enable;
        public void SetTagReadEvent(bool enable) => TagRead = enable;
        /// <summary>
        /// This has an empty body in this stub, so read events never carry tag data and tags come
        /// only from GetReadTags; the SDK attaches tag data to read events when this is enabled.
        /// </summary>
        public void SetAttachTagDataWithReadEvent(bool enable) { }
    }

    public class Actions : Java.Lang.Object
    {
        internal readonly Queue<TagData> Read = new Queue<TagData>();
        public TagAccess TagAccess { get; } = new TagAccess();
        public TagLocationing TagLocationing { get; } = new TagLocationing();
        public TagData[] GetReadTags(int maxCount)
        {
            lock (Read) { var tags = new List<TagData>(); while (Read.Count > 0 && tags.Count < maxCount) tags.Add(Read.Dequeue()); return tags.ToArray(); }
        }
    }

    public class TagAccess : Java.Lang.Object
    {
        public AccessSequence OperationSequence { get; } = new AccessSequence();

        public class AccessSequence : Java.Lang.Object
        {
            readonly List<Sequence.Operation> ops = new List<Sequence.Operation>();
            public void Add(Sequence.Operation op) => ops.Add(op);
            public void DeleteAll() => ops.Clear();
            public void PerformSequence()
            {
                RfidDevice.Mode = "inventory";
                RfidDevice.ReadTid = ops.Any(o => o.AccessOperationCode == ACCESS_OPERATION_CODE.AccessOperationRead && o.ReadAccessParams.MemoryBank == MEMORY_BANK.MemoryBankTid);
            }
            public void StopSequence() => RfidDevice.Mode = null;
        }

        public class Sequence : Java.Lang.Object
        {
            public Sequence(TagAccess outer, TagAccess tagAccess) { }
            public class Operation : Java.Lang.Object
            {
                public Operation(Sequence outer) { }
                public ACCESS_OPERATION_CODE AccessOperationCode { get; set; }
                public ReadAccessParams ReadAccessParams { get; } = new ReadAccessParams();
            }
        }

        public class ReadAccessParams : Java.Lang.Object { public MEMORY_BANK MemoryBank { get; set; } }
    }

    public class AntennaInfo : Java.Lang.Object { }

    public class TagLocationing : Java.Lang.Object
    {
        public void Perform(string tagPattern, string tagMask, AntennaInfo antennaInfo) { RfidDevice.Mode = "locate"; RfidDevice.Pattern = tagPattern; }
        public void Stop() => RfidDevice.Mode = null;
    }

    public class TagData : Java.Lang.Object
    {
        public string TagID { get; internal set; }
        public short PeakRSSI { get; internal set; }
        public ACCESS_OPERATION_CODE OpCode { get; internal set; }
        public MEMORY_BANK MemoryBank { get; internal set; }
        public string MemoryBankData { get; internal set; }
        public LocationInfo LocationInfo { get; internal set; }
        public bool IsContainsLocationInfo => LocationInfo != null;
    }

    public class LocationInfo : Java.Lang.Object { public short RelativeDistance { get; internal set; } }

    public class RfidReadEvents : Java.Lang.Object { }

    public class RfidStatusEvents : Java.Lang.Object { public StatusEventData StatusEventData { get; internal set; } }

    public class StatusEventData : Java.Lang.Object
    {
        public STATUS_EVENT_TYPE StatusEventType { get; internal set; }
        public HandheldTriggerEventData HandheldTriggerEventData { get; internal set; }
    }

    public class HandheldTriggerEventData : Java.Lang.Object { public HANDHELD_TRIGGER_EVENT_TYPE HandheldEvent { get; internal set; } }

    // The device side: `rfid press`, `rfid release`, `rfid tag EPC [TID|-] [RSSI]` (tags are read only while an
    // inventory or locate runs; in locate mode only the sought EPC, its RSSI -90..-30 dBm giving distance 0..100).
    static class RfidDevice
    {
        internal static RFIDReader Reader;
        internal static string Mode, Pattern;
        internal static bool ReadTid;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => AndroidStandIn.Device.RegisterCommand("rfid", Command);

        static string Command(string args)
        {
            string[] a = (args ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            RFIDReader reader = Reader;
            IRfidEventsListener[] listeners = reader?.Events.Listeners.ToArray() ?? new IRfidEventsListener[0];
            if (a.Length == 1 && (a[0] == "press" || a[0] == "release"))
            {
                if (reader == null || !reader.Events.Handheld || reader.Config.TriggerMode != ENUM_TRIGGER_MODE.RfidMode) listeners = new IRfidEventsListener[0];
                var e = new RfidStatusEvents { StatusEventData = new StatusEventData { HandheldTriggerEventData = new HandheldTriggerEventData {
                    HandheldEvent = a[0] == "press" ? HANDHELD_TRIGGER_EVENT_TYPE.HandheldTriggerPressed : HANDHELD_TRIGGER_EVENT_TYPE.HandheldTriggerReleased } } };
                foreach (var l in listeners) l.EventStatusNotify(e);
                return "rfid trigger " + (a[0] == "press" ? "pressed" : "released") + (listeners.Length == 0 ? " (no RFID reader in use)" : "");
            }
            if (a.Length < 2 || a.Length > 4 || a[0] != "tag") return "usage: rfid press | rfid release | rfid tag EPC [TID|-] [RSSI]";
            if (reader == null || Mode == null) return "rfid: reader idle, tag not read";
            var tag = new TagData { TagID = a[1].ToUpperInvariant(), PeakRSSI = a.Length > 3 ? short.Parse(a[3]) : (short)-60 };
            if (Mode == "locate")
            {
                if (!string.Equals(tag.TagID, Pattern, StringComparison.OrdinalIgnoreCase)) return "rfid: locating another tag, not read";
                tag.LocationInfo = new LocationInfo { RelativeDistance = (short)Math.Clamp((tag.PeakRSSI + 90) * 100 / 60, 0, 100) };
            }
            else if (ReadTid && a.Length > 2 && a[2] != "-")
            {
                tag.OpCode = ACCESS_OPERATION_CODE.AccessOperationRead;
                tag.MemoryBank = MEMORY_BANK.MemoryBankTid;
                tag.MemoryBankData = a[2].ToUpperInvariant();
            }
            lock (reader.Actions.Read) reader.Actions.Read.Enqueue(tag);
            if (reader.Events.TagRead) foreach (var l in listeners) l.EventReadNotify(new RfidReadEvents());
            return "rfid tag read" + (tag.IsContainsLocationInfo ? $", relative distance {tag.LocationInfo.RelativeDistance}" : "");
        }
    }
}
