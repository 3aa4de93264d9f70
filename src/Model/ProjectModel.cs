/*
 * Holds the project file's settings and a list of observers. AddObserver appends to the list, and
 * NotifyObservers passes an action and an optional parameter to every observer in the order they
 * were added. IsMBusAscii is read from ProjectType.
 */
using System.Collections.Generic;

namespace MbusOpcServerInterface.Model
{
    /// <summary>
    /// The project file's record: its paths, dates, version and type. Observers hear what the
    /// project handler does with it.
    /// </summary>
    public class ProjectModel
    {
        private readonly List<IObserver> observers = new List<IObserver>();

        public string Name { get; set; } = "";
        public string Created { get; set; } = "";
        public string Modified { get; set; } = "";
        public string Version { get; set; } = "";
        public string ProjectPath { get; set; } = "";
        public string CsvPath { get; set; } = "";
        public string ModbusPath { get; set; } = "";
        public ProjectType ProjectType { get; set; }
        public bool IsModBus { get; set; }
        public bool OneBased { get; set; }

        public bool IsMBusAscii
        {
            get { return ProjectType == ProjectType.MbusAscii; }
        }

        public void AddObserver(IObserver observer)
        {
            observers.Add(observer);
        }

        /// <summary>
        /// An observer added twice is updated twice. AddObserver must not be called from inside
        /// update, because List enumeration throws when the list changes during the loop.
        /// </summary>
        public void NotifyObservers(ApplicationModel.Actions action, object parameter = null)
        {
            foreach (IObserver observer in observers)
            {
                observer.update(action, parameter);
            }
        }
    }
}
