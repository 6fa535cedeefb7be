/*
 * Wraps a Zebra reader behind IRfidProvider, and Connect must succeed before the inventory, locate
 * and power methods. Those methods use the reader field directly. Reader callbacks arrive through
 * the nested EventsHandler, which passes them to OnTagsRead and OnStatus. These turn them into the
 * public TagRead and TriggerEvent events. Connect and Disconnect report failures through
 * ReaderErrorMessage instead of throwing, and Dispose also releases the reader list.
 */
using System;
using System.Collections.Generic;
using Com.Zebra.Rfid.Api3;

namespace RfidReader
{
    /// <summary>
    /// IRfidProvider over the Zebra RFID API3: the first reader found is connected and its trigger given to RFID.
    /// Inventory runs as an access sequence reading the TID bank, so each tag comes with EPC and TID;
    /// locate reports the relative distance of the tag sought.
    /// </summary>
    public class ZebraRfidProvider : IRfidProvider
    {
        /// <summary>
        /// Created on the first Connect and reused on later ones until Dispose.
        /// </summary>
        private Readers readers;
        /// <summary>
        /// Null before Connect, after Disconnect, or when no reader was found.
        /// </summary>
        private RFIDReader reader;
        private EventsHandler eventsHandler;

        public bool IsConnected => reader?.IsConnected ?? false;

        public RfidDeviceTypes RfidDeviceType { get; set; }

        /// <summary>
        /// Raised with a batch of up to 100 tags per read notification.
        /// </summary>
        public event EventHandler<TagItem[]> TagRead;
        public event EventHandler<bool> TriggerEvent;
        public event EventHandler<bool> ReaderConnectionEvent;
        public event EventHandler<string> ReaderErrorMessage;

        public void Connect()
        {
            try
            {
                if (readers == null)
                {
                    readers = new Readers(Android.App.Application.Context, ENUM_TRANSPORT.All);
                }
                IList<ReaderDevice> devices = readers.AvailableRFIDReaderList;
                if (devices == null || devices.Count == 0)
                {
                    // Reported as a message, not an exception, and the reader field keeps its old
                    // value.
                    ReaderErrorMessage?.Invoke(this, "RFID: brak czytnika");
                    return;
                }
                // Only the first reader in the list is used, even when several are available.
                reader = devices[0].RFIDReader;
                RfidDeviceType = GetDeviceType(devices[0].Name);
                if (!reader.IsConnected)
                {
                    reader.Connect();
                }
                // A new listener is registered on each Connect; Disconnect removes the most recent
                // one.
                eventsHandler = new EventsHandler(this);
                reader.Events.AddEventsListener(eventsHandler);
                reader.Events.SetHandheldEvent(true);
                reader.Events.SetTagReadEvent(true);
                // Read events carry no tag data, so OnTagsRead fetches the tags itself with
                // GetReadTags.
                reader.Events.SetAttachTagDataWithReadEvent(false);
                reader.Config.SetTriggerMode(ENUM_TRIGGER_MODE.RfidMode, true);
                ReaderConnectionEvent?.Invoke(this, true);
            }
            catch (Exception ex)
            {
                ReaderErrorMessage?.Invoke(this, ex.Message);
            }
        }

        public void Disconnect()
        {
            if (reader == null)
            {
                return;
            }
            try
            {
                reader.Events.RemoveEventsListener(eventsHandler);
                if (reader.IsConnected)
                {
                    reader.Disconnect();
                }
                ReaderConnectionEvent?.Invoke(this, false);
            }
            catch (Exception ex)
            {
                ReaderErrorMessage?.Invoke(this, ex.Message);
            }
            // Cleared even if disconnecting threw, so IsConnected turns false.
            reader = null;
        }

        public void Dispose()
        {
            Disconnect();
            readers?.Dispose();
            readers = null;
        }

        public void StartInventory()
        {
            TagAccess tagAccess = new TagAccess();
            TagAccess.Sequence sequence = new TagAccess.Sequence(tagAccess, tagAccess);
            TagAccess.Sequence.Operation readTid = new TagAccess.Sequence.Operation(sequence);
            readTid.AccessOperationCode = ACCESS_OPERATION_CODE.AccessOperationRead;
            readTid.ReadAccessParams.MemoryBank = MEMORY_BANK.MemoryBankTid;
            // Clearing the sequence first leaves the TID read as its only operation, even after
            // repeated starts.
            reader.Actions.TagAccess.OperationSequence.DeleteAll();
            reader.Actions.TagAccess.OperationSequence.Add(readTid);
            reader.Actions.TagAccess.OperationSequence.PerformSequence();
        }

        public void StopInventory()
        {
            reader.Actions.TagAccess.OperationSequence.StopSequence();
        }

        public void StartLocate(string tagPattern, string tagMask)
        {
            reader.Actions.TagLocationing.Perform(tagPattern, tagMask, null);
        }

        public void StopLocate()
        {
            reader.Actions.TagLocationing.Stop();
        }

        public void SetTransmitPowerIndex(int transmitPowerIndex)
        {
            // Only antenna 1 is read and written.
            Antennas.AntennaRfConfig config = reader.Config.Antennas.GetAntennaRfConfig(1);
            config.TransmitPowerIndex = transmitPowerIndex;
            reader.Config.Antennas.SetAntennaRfConfig(1, config);
        }

        public int? GetTransmitPowerIndex()
        {
            return IsConnected ? reader.Config.Antennas.GetAntennaRfConfig(1).TransmitPowerIndex : (int?)null;
        }

        private static RfidDeviceTypes GetDeviceType(string name)
        {
            // A null name is mapped to Unknown, the same as any name with no known prefix.
            name = name ?? "";
            if (name.StartsWith("RFD8500")) return RfidDeviceTypes.RFD8500;
            if (name.StartsWith("RFD40")) return RfidDeviceTypes.RFD40;
            if (name.StartsWith("MC33")) return RfidDeviceTypes.MC3300R;
            return RfidDeviceTypes.Unknown;
        }

        private void OnTagsRead()
        {
            // Reads at most 100 tags per call. A read event after Disconnect finds reader null and
            // does nothing.
            TagData[] tags = reader?.Actions.GetReadTags(100);
            if (tags == null || tags.Length == 0)
            {
                return;
            }
            // TID is set only for results of the TID bank read. Otherwise it is null, and EPC is
            // always taken from TagID.
            TagItem[] items = Array.ConvertAll(tags, t => new TagItem(
                t.OpCode == ACCESS_OPERATION_CODE.AccessOperationRead && t.MemoryBank == MEMORY_BANK.MemoryBankTid ? t.MemoryBankData : null,
                t.TagID,
                t.IsContainsLocationInfo ? t.LocationInfo.RelativeDistance : (short?)null,
                t.PeakRSSI));
            TagRead?.Invoke(this, items);
        }

        private void OnStatus(RfidStatusEvents e)
        {
            // Only trigger events are passed on: true for pressed and false for any other trigger
            // event.
            if (e.StatusEventData.StatusEventType == STATUS_EVENT_TYPE.HandheldTriggerEvent)
            {
                TriggerEvent?.Invoke(this, e.StatusEventData.HandheldTriggerEventData.HandheldEvent == HANDHELD_TRIGGER_EVENT_TYPE.HandheldTriggerPressed);
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the Java SDK can hold it as a listener; it only
        /// forwards to the provider.
        /// </summary>
        private class EventsHandler : Java.Lang.Object, IRfidEventsListener
        {
            private readonly ZebraRfidProvider provider;

            public EventsHandler(ZebraRfidProvider provider)
            {
                this.provider = provider;
            }

            public void EventReadNotify(RfidReadEvents e)
            {
                provider.OnTagsRead();
            }

            public void EventStatusNotify(RfidStatusEvents rfidStatusEvents)
            {
                provider.OnStatus(rfidStatusEvents);
            }
        }
    }
}
