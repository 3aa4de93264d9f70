namespace MbusOpcServerInterface
{
    /// <summary>
    /// The number is the PROJECTTYPE attribute of the project file.
    /// </summary>
    public enum ProjectType
    {
        Unspecified = 0,
        MbusOPC = 1,
        Modbus = 2,
        MbusAscii = 3,
    }
}
