namespace MbusOpcServerInterface.Views
{
    /// <summary>
    /// A panel of the main window, shown under its title.
    /// </summary>
    public interface IDockPanelControl
    {
        string Title { get; }
    }
}
