namespace MbusOpcServerInterface
{
    /// <summary>
    /// Option flags of a channel, kept as read from column 31 of the CSV and written back there.
    /// </summary>
    public enum ChannelOptions
    {
    }
}
