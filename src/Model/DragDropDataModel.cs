namespace MbusOpcServerInterface.Model
{
    /// <summary>
    /// What was dropped on the tree: the node dropped on and the dragged data.
    /// </summary>
    public class DragDropDataModel
    {
        public object Target { get; set; }
        public object Data { get; set; }
    }
}
