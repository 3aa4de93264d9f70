/*
 * Base class that raises PropertyChanged for view models, taking the caller's member name
 * automatically.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MbusOpcServerInterface
{
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {//PropertyChanged
        #region Fields

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods
        //Watches for propertychanged.
        internal void OnPropertyChanged([CallerMemberName]String name = null)
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }//Class ended.
}
