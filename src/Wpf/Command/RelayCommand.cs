using System;
using System.Windows.Input;

namespace MbusOpcServerInterface.Wpf.Command
{
    /// <summary>
    /// Runs an ICmd as a WPF command. CanExecute is asked again whenever WPF requeries commands,
    /// since it reads state that raises no event; a missing parameter of an ICmd&lt;VoidParam&gt;
    /// becomes a VoidParam.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly ICmd<T> cmd;

        public RelayCommand(ICmd<T> cmd)
        {
            this.cmd = cmd;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return cmd.CanExecute;
        }

        public void Execute(object parameter)
        {
            if (parameter == null && typeof(T) == typeof(VoidParam))
            {
                parameter = new VoidParam();
            }
            cmd.Execute((T)parameter);
        }
    }
}
