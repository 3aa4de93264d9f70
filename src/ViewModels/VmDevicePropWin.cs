namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// View model of the device properties window.
    /// </summary>
    public class VmDevicePropWin : VmPropWin
    {
    }
}
