using System.Collections.Generic;
using System.Windows;

namespace MbusOpcServerInterface.Wpf.Controls
{
    /// <summary>
    /// A window that reports its actions to the observers added to it.
    /// </summary>
    public class ObservableWindow : Window
    {
        public List<IObserver> Observers { get; } = new List<IObserver>();

        public void AddObserver(IObserver observer)
        {
            Observers.Add(observer);
        }

        public void NotifyObservers(ApplicationModel.Actions action, object parameter)
        {
            foreach (IObserver observer in Observers)
            {
                observer.update(action, parameter);
            }
        }
    }
}
