// Stand-in for the OPC DA client library (not served by any registry): a value with its time
// stamp and OPC DA quality.
using System;

namespace OpcLabs.EasyOpc.DataAccess
{
    public class DAVtq
    {
        public DAVtq(object value, DateTime timestamp, DAQuality quality)
        {
            Value = value;
            Timestamp = timestamp;
            Quality = quality;
        }

        public object Value { get; }

        /// <summary>
        /// UTC.
        /// </summary>
        public DateTime Timestamp { get; }

        public DAQuality Quality { get; }
    }

    /// <summary>
    /// The OPC DA quality: bits 7 and 6 give bad (00), uncertain (01) or good (11), the status
    /// below them the reason.
    /// </summary>
    public class DAQuality
    {
        public DAQuality(DAStatusChoice statusBitField)
        {
            StatusBitField = statusBitField;
        }

        public DAStatusChoice StatusBitField { get; }

        public bool IsBad
        {
            get { return ((int)StatusBitField & 0xC0) == 0x00; }
        }

        public bool IsUncertain
        {
            get { return ((int)StatusBitField & 0xC0) == 0x40; }
        }

        public bool IsGood
        {
            get { return ((int)StatusBitField & 0xC0) == 0xC0; }
        }

        public override string ToString()
        {
            return string.Format("{0} (0x{1:X2})", StatusBitField, (int)StatusBitField);
        }
    }

    /// <summary>
    /// The quality and status bits of the OPC DA quality word.
    /// </summary>
    public enum DAStatusChoice
    {
        BadOther = 0x00,
        ConfigurationError = 0x04,
        NotConnected = 0x08,
        DeviceFailure = 0x0C,
        SensorFailure = 0x10,
        LastKnownValue = 0x14,
        CommunicationFailure = 0x18,
        OutOfService = 0x1C,
        WaitingForInitialData = 0x20,
        UncertainOther = 0x40,
        LastUsableValue = 0x44,
        SensorNotAccurate = 0x50,
        EngineeringUnitExceeded = 0x54,
        SubNormal = 0x58,
        GoodOther = 0xC0,
    }
}
