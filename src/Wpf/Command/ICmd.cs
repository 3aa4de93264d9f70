namespace MbusOpcServerInterface.Wpf.Command
{
    /// <summary>
    /// A command's logic, run by a RelayCommand.
    /// </summary>
    public interface ICmd<T>
    {
        bool CanExecute { get; }
        void Execute(T param);
    }
}
