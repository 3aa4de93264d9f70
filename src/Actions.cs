namespace MbusOpcServerInterface
{
    /// <summary>
    /// The kind of change an UndoObject records.
    /// </summary>
    public enum Actions
    {
        Delete,
        CopyPaste,
        CutPaste,
        Added,
    }
}
