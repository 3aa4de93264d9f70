namespace MbusOpcServerInterface
{
    /// <summary>
    /// A node shown in the tree: the container, channels, groups and devices.
    /// </summary>
    public interface ITreeNodeModel
    {
    }
}
