using MbusOpcServerInterface.Interfaces;

namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// The options, read from the registry settings and written back by SaveSettings.
    /// </summary>
    public class VmOptionWindow : PropertyChangedBase
    {
        private bool quickWrite = RegistrySettings.Instance.QuickWrite == 1;

        /// <summary>
        /// Shows the tag list's quick write panel.
        /// </summary>
        public bool QuickWrite
        {
            get { return quickWrite; }
            set
            {
                quickWrite = value;
                OnPropertyChanged("QuickWrite");
            }
        }

        public void SaveSettings()
        {
            RegistrySettings.Instance.QuickWrite = QuickWrite ? 1 : 0;
        }
    }
}
