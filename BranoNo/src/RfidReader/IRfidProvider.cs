using System;
using System.Collections.Generic;

namespace RfidReader
{
    /// <summary>
    /// Common contract for Zebra RFID readers; callers subscribe to events before Connect, since
    /// connection, tags and errors arrive only as events.
    /// </summary>
    public interface IRfidProvider : IDisposable
    {
        /// <summary>
        /// Returns true if connected
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Zdarzenie generowane dla odczytanych tagów
        /// List of strings containing EPC of readed tags;  (sting messageString = HttpUtility.UrlDecode(list[i]); // do odkodowania tagu z HEX
        /// </summary>
        event EventHandler<TagItem[]> TagRead;

        /// <summary>
        ///  Wciśnięcie i zwolnienie przycisku
        ///  Event informing about trigger state.
        ///  True in case trigger button push.
        ///  False in case trigger button release
        /// </summary>
        event EventHandler<bool> TriggerEvent;

        /// <summary>
        /// Event informing about reader connection state.
        /// True in case reader is connected.
        /// False in case reader is disconnected.
        /// </summary>
        event EventHandler<bool> ReaderConnectionEvent;

        /// <summary>
        /// Event informing about an error while connecting or reading from rfid reader.
        /// String message is a error description.
        /// </summary>
        event EventHandler<string> ReaderErrorMessage;

        /// <summary>
        /// Connect to a RFID reader instance.
        /// After connecting, wait for Reader connection event to confirm proper connection.
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnect reader and close it's instance.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Start RFID inventory operation.
        /// Scanner will be scanning for RFID tags until StopInventory is called.
        /// </summary>
        void StartInventory();

        /// <summary>
        /// Stop RFID inventory operation.
        /// This operation should be called after StartInventory() operation.
        /// </summary>
        void StopInventory();

        /// <summary>
        /// Rozpoczęcie trybu Locate
        /// </summary>
        /// <param name="tagPattern"></param>
        /// <param name="tagMask"></param>
        void StartLocate(string tagPattern, string tagMask);

        /// <summary>
        /// Zatrzymanie trybu locate
        /// </summary>
        void StopLocate();

        /// <summary>
        /// Ustawienie mocy antenny
        /// </summary>
        /// <param name="transmitPowerIndex"></param>
        void SetTransmitPowerIndex(int transmitPowerIndex);

        /// <summary>
        /// Pobranie parametru mocy antenny
        /// </summary>
        /// <returns></returns>
        int? GetTransmitPowerIndex();

        /// <summary>
        /// Tells which hardware model is in use so model-specific behaviour can be chosen.
        /// </summary>
        RfidDeviceTypes RfidDeviceType { get; set; }
    }

    public enum RfidDeviceTypes
    {
        Unknown, MC3300R, RFD8500, RFD40
    }
}
