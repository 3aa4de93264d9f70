namespace MbusOpcServerInterface.Wpf.Command
{
    /// <summary>
    /// The parameter of a command that takes none.
    /// </summary>
    public class VoidParam
    {
    }
}
