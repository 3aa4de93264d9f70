namespace MbusOpcServerInterface.Model
{
    /// <summary>
    /// A node that items can be dropped on.
    /// </summary>
    public interface IDropTarget
    {
    }
}
