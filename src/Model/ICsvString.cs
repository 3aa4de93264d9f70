namespace MbusOpcServerInterface.Model
{
    /// <summary>
    /// A node that is read from and written to a row of the configuration CSV.
    /// </summary>
    public interface ICsvString
    {
    }
}
