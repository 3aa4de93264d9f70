namespace MbusOpcServerInterface
{
    /// <summary>
    /// The tag type code stored in the CSV. Types up to 9 and the split value types carry a data
    /// record.
    /// </summary>
    public enum TagTypeNumber
    {
        Value = 1,
        Record = 2,
        Vib = 3,
        ManufacturerSpecific = 9,
        ValueSplit = 10,
        ValueSplitHigh = 11,
        ValueSplitLow = 12,
        Status = 22,
    }
}
