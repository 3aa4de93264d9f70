using System.Collections.Generic;
using System.Windows.Controls;

namespace MbusOpcServerInterface.Wpf.Controls
{
    /// <summary>
    /// A panel that reports its actions to the observers added to it.
    /// </summary>
    public class ObservableUserControl : UserControl
    {
        protected List<IObserver> observers = new List<IObserver>();

        public void AddObserver(IObserver observer)
        {
            observers.Add(observer);
        }

        public void NotifyObservers(ApplicationModel.Actions action, object parameter)
        {
            foreach (IObserver observer in observers)
            {
                observer.update(action, parameter);
            }
        }
    }
}
