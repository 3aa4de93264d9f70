namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// View model of the group properties window.
    /// </summary>
    public class VmGroupPropWin : VmPropWin
    {
    }
}
