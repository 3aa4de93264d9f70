namespace MbusOpcServerInterface.Model
{
    /// <summary>
    /// A node that can be copied, cut, pasted and dragged: channels, groups, devices and tags.
    /// </summary>
    public interface ICopyPasteDraggable
    {
    }
}
