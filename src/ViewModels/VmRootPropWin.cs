namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// View model of the root properties window.
    /// </summary>
    public class VmRootPropWin : VmPropWin
    {
    }
}
