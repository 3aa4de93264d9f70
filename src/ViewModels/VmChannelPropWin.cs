namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// View model of the channel properties window.
    /// </summary>
    public class VmChannelPropWin : VmPropWin
    {
    }
}
