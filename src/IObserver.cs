namespace MbusOpcServerInterface
{
    /// <summary>
    /// Receives the actions that models, panels and windows report.
    /// </summary>
    public interface IObserver
    {
        void update(ApplicationModel.Actions action, object parameter);
    }
}
