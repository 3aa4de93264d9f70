/*
 * Main window view model holding the state the window binds to: project paths, panel visibility,
 * undo and redo flags, quick-write fields, monitor state and server status, plus lazily created
 * commands. The constructor stores the owning window, loads debug and project-path settings from
 * the registry, and then publishes itself as the static Instance. Most setters raise a
 * notification only when the value changes. A few also notify derived properties, such as the
 * project color computed from the active and working paths, or push status to the tag window.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using MbusOpcServerInterface.Commands;
using MbusOpcServerInterface.Interfaces;
using MbusOpcServerInterface.Wpf.Command;
using MbusOpcServerInterface.ViewModels;

namespace MbusOpcServerInterface
{
    public class VmMainWindow : PropertyChangedBase
    {

        /// <summary>
        /// Starts false and is set in InitViewModel from the registry trace level, where any level
        /// above 0 counts as active.
        /// </summary>
        private bool _DebugActive = false;
        public OpcServerContainer OpcServerContainer { get; set; }

        public MainWindow MainWindow { get; private set; } = null;

        /// <summary>
        /// Set at the end of the constructor, so during InitViewModel it still holds the previous
        /// instance or null, and the most recent construction wins.
        /// </summary>
        public static VmMainWindow Instance { get; set; }

        public VmLicense License { get; private set; } = new VmLicense();

        public VmMainWindow(MainWindow owner)
        {
            this.MainWindow = owner;

            InitViewModel();
            Instance = this;
        }

        private void InitViewModel()
        {
            try
            {
                // Any exception while reading the registry is swallowed, leaving debug off and the
                // active path null, which NameActiveProject shows as "---".
                _DebugActive = RegistrySettings.Instance.TraceFileLevel > 0;
                // The field is written directly with no notification, which is enough here because
                // nothing has bound yet during construction.
                _PathActiveProject = RegistrySettings.Instance.ProjectXmlFilePath;
            }
            catch (Exception exception)
            {
            }
        }
        public bool DebugActive
        {
            get
            {
                return _DebugActive;
            }
            set
            {
                _DebugActive = value;
                OnPropertyChanged("DebugActive");
            }
        }

        bool _QuickWrite = false;
        /// <summary>
        /// The getter reports false whenever the main project is Modbus, whatever is stored. The
        /// setter still stores the value, so it reappears once the project is not Modbus. It also
        /// updates the tag window synchronously on the caller's thread.
        /// </summary>
        public bool QuickWrite
        {
            get
            {
                if (ApplicationModel.MainProject.IsModBus)
                {
                    return false;
                }
                return _QuickWrite;
            }
            set
            {
                _QuickWrite = value;
                if (TagWindow.Instance != null)
                {
                    TagWindow.Instance.UpdateQuickWriteStatus();
                }
                OnPropertyChanged("QuickWrite");
            }
        }

        string _PathWorkingProject;
        /// <summary>
        /// ActiveProjectColor compares this path with the active one, so it is notified here too.
        /// </summary>
        public string PathWorkingProject
        {
            get
            {
                return _PathWorkingProject;
            }
            set
            {
                _PathWorkingProject = value;
                OnPropertyChanged("PathWorkingProject");
                OnPropertyChanged("ActiveProjectColor");
            }
        }
        /// <summary>
        /// Example: a path of "projects\\Plant.xml" gives "Plant", and a null or empty path gives
        /// "---".
        /// </summary>
        public string NameActiveProject
        {
            get
            {
                if (string.IsNullOrEmpty(_PathActiveProject))
                {
                    return "---";
                }
                return Path.GetFileNameWithoutExtension(this._PathActiveProject);
            }
        }

        string _PathActiveProject;
        /// <summary>
        /// NameActiveProject and ActiveProjectColor are derived from this path, so both are
        /// notified.
        /// </summary>
        public string PathActiveProject
        {
            get
            {
                return _PathActiveProject;
            }
            set
            {
                _PathActiveProject = value;
                OnPropertyChanged("PathActiveProject");
                OnPropertyChanged("NameActiveProject");
                OnPropertyChanged("ActiveProjectColor");
            }
        }

        /// <summary>
        /// String != is an ordinal, case-sensitive comparison, so paths that differ only in letter
        /// case show red, and two null paths show green.
        /// </summary>
        public Brush ActiveProjectColor
        {
            get
            {
                return (_PathActiveProject != _PathWorkingProject) ? Brushes.Red : Brushes.LightGreen;
            }
        }

        bool _IsWorkingActiveProject;
        public bool IsWorkingActiveProject
        {
            get
            {
                return _IsWorkingActiveProject;
            }
            set
            {
                _IsWorkingActiveProject = value;
                OnPropertyChanged("IsWorkingActiveProject");
            }
        }

        bool _IsWorkingServerProject;
        public bool IsWorkingServerProject
        {
            get
            {
                return _IsWorkingServerProject;
            }
            set
            {
                _IsWorkingServerProject = value;
                OnPropertyChanged("IsWorkingServerProject");
            }
        }
        private MbusOpcServerInterface.Helpers.ProjectFileStatus projectFileStatus;
        /// <summary>
        /// Like most setters below, this one raises its notification only when the new value
        /// differs from the stored one, so assigning the same value is silent.
        /// </summary>
        public MbusOpcServerInterface.Helpers.ProjectFileStatus ProjectFileStatus
        {
            get { return projectFileStatus; }
            set
            {
                if (value != projectFileStatus)
                {
                    projectFileStatus = value;
                    OnPropertyChanged("ProjectFileStatus");
                }
            }
        }

        private string watcherStatus;
        public string WatcherStatus
        {
            get { return watcherStatus; }
            set
            {
                if (value != watcherStatus)
                {
                    watcherStatus = value;
                    OnPropertyChanged("WatcherStatus");
                }
            }
        }

        bool canEdit = true;
        public bool CanEdit
        {
            get { return canEdit; }
            set
            {
                if (value != canEdit)
                {
                    canEdit = value;
                    OnPropertyChanged("CanEdit");
                }
            }
        }

        private bool isServerBrowserVisible = true;
        public bool IsServerBrowserVisible
        {
            get { return isServerBrowserVisible; }
            set
            {
                if (value != isServerBrowserVisible)
                {
                    isServerBrowserVisible = value;
                    OnPropertyChanged("IsServerBrowserVisible");
                }
            }
        }

        private bool isExplorerViewVisible = true;
        public bool IsExplorerViewVisible
        {
            get { return isExplorerViewVisible; }
            set
            {
                if (value != isExplorerViewVisible)
                {
                    isExplorerViewVisible = value;
                    OnPropertyChanged("IsExplorerViewVisible");
                }
            }
        }

        private bool isProjectPropertiesVisible = true;
        public bool IsProjectPropertiesVisible
        {
            get { return isProjectPropertiesVisible; }
            set
            {
                if (value != isProjectPropertiesVisible)
                {
                    isProjectPropertiesVisible = value;
                    OnPropertyChanged("IsProjectPropertiesVisible");
                }
            }
        }

        private bool isDebugLogVisible;
        public bool IsDebugLogVisible
        {
            get { return isDebugLogVisible; }
            set
            {
                if (value != isDebugLogVisible)
                {
                    isDebugLogVisible = value;
                    OnPropertyChanged("IsDebugLogVisible");
                }
            }
        }

        private bool isModbusRegisterViewVisible;
        public bool IsModbusRegisterViewVisible
        {
            get { return isModbusRegisterViewVisible; }
            set
            {
                if (value != isModbusRegisterViewVisible)
                {
                    isModbusRegisterViewVisible = value;
                    OnPropertyChanged("IsModbusRegisterViewVisible");
                }
            }
        }

        string statusBarMessage = string.Empty;
        public string StatusBarMessage
        {
            get { return statusBarMessage; }
            set
            {
                if (value != statusBarMessage)
                {
                    statusBarMessage = value;
                    OnPropertyChanged("StatusBarMessage");
                }
            }
        }

        private DeviceModel activeDevice;
        /// <summary>
        /// The comparison uses DeviceModel's != operator, which compares references unless that
        /// type overloads it.
        /// </summary>
        public DeviceModel ActiveDevice
        {
            get { return activeDevice; }
            set
            {
                if (value != activeDevice)
                {
                    activeDevice = value;
                    OnPropertyChanged("ActiveDevice");
                }
            }
        }

        bool canUndo;
        public bool CanUndo
        {
            get { return canUndo; }
            set
            {
                if (value != canUndo)
                {
                    canUndo = value;
                    OnPropertyChanged("CanUndo");
                }
            }
        }
        bool canRedo;
        public bool CanRedo
        {
            get { return canRedo; }
            set
            {
                if (value != canRedo)
                {
                    canRedo = value;
                    OnPropertyChanged("CanRedo");
                }
            }
        }

        /// <summary>
        /// The flags are not recomputed on their own; callers must run this after the undo or redo
        /// counts change, and each setter notifies only if its flag flips.
        /// </summary>
        internal void UpdateUndoRedo()
        {
            CanUndo = ApplicationModel.UndoObjectCount > 0;
            CanRedo = ApplicationModel.RedoObjectCount > 0;
        }

        private string quickWriteItem;
        public string QuickWriteItem
        {
            get { return quickWriteItem; }
            set
            {
                if (value != quickWriteItem)
                {
                    quickWriteItem = value;
                    OnPropertyChanged("QuickWriteItem");
                }
            }
        }

        private String quickWriteDataType;
        public string QuickWriteDataType
        {
            get { return quickWriteDataType; }
            set
            {
                if (value != quickWriteDataType)
                {
                    quickWriteDataType = value;
                    OnPropertyChanged("QuickWriteDataType");
                }
            }
        }

        bool isQuickWriteToolbarVisible;
        public bool IsQuickWriteToolbarVisible
        {
            get { return isQuickWriteToolbarVisible; }
            set
            {
                if (value != isQuickWriteToolbarVisible)
                {
                    isQuickWriteToolbarVisible = value;
                    OnPropertyChanged("IsQuickWriteToolbarVisible");
                }
            }
        }

        bool isQuickWriteEnabled;
        public bool IsQuickWriteEnabled
        {
            get { return isQuickWriteEnabled; }
            set
            {
                if (value != isQuickWriteEnabled)
                {
                    isQuickWriteEnabled = value;
                    OnPropertyChanged("IsQuickWriteEnabled");
                }
            }
        }

        private String quickWriteData;
        public string QuickWriteData
        {
            get { return quickWriteData; }
            set
            {
                if (value != quickWriteData)
                {
                    quickWriteData = value;
                    OnPropertyChanged("QuickWriteData");
                }
            }
        }

        TimeSpan monitorTimeLeft = TimeSpan.Zero;
        /// <summary>
        /// TimeSpan compares by value, so setting the same remaining time raises no notification.
        /// </summary>
        public TimeSpan MonitorTimeLeft
        {
            get { return monitorTimeLeft; }
            set
            {
                if (value != monitorTimeLeft)
                {
                    monitorTimeLeft = value;
                    OnPropertyChanged("MonitorTimeLeft");
                }
            }
        }

        string monitorLabelText;
        public string MonitorLabelText
        {
            get { return monitorLabelText; }
            set
            {
                if (value != monitorLabelText)
                {
                    monitorLabelText = value;
                    OnPropertyChanged("MonitorLabelText");
                }
            }
        }
        bool isMonitorRunning;
        public bool IsMonitorRunning
        {
            get { return isMonitorRunning; }
            set
            {
                if (value != isMonitorRunning)
                {
                    isMonitorRunning = value;
                    OnPropertyChanged("IsMonitorRunning");
                    // The monitor's timer sets this off the UI thread; the quick-write button
                    // follows on the tag window's own thread.
                    if (TagWindow.Instance != null)
                    {
                        // BeginInvoke only queues the call, so the quick-write status updates
                        // after this setter has returned.
                        TagWindow.Instance.Dispatcher.BeginInvoke(new Action(TagWindow.Instance.UpdateQuickWriteStatus));
                    }
                }
            }
        }

        ICommand startMonitorCommand;
        /// <summary>
        /// Created on first read and cached, so every binding shares one command object. The type
        /// argument is the parameter type the command receives from the binding.
        /// </summary>
        public ICommand StartMonitorCommand
        {
            get
            {
                if (startMonitorCommand == null)
                {
                    startMonitorCommand = new RelayCommand<DeviceModel>(new StartMonitorCmd(this));
                }
                return startMonitorCommand;
            }
        }

        ICommand stopMonitorCommand;
        public ICommand StopMonitorCommand
        {
            get
            {
                if (stopMonitorCommand == null)
                {
                    stopMonitorCommand = new RelayCommand<VoidParam>(new StopMonitorCmd(this));
                }
                return stopMonitorCommand;
            }
        }

        ICommand initializeMonitorChannelCommand;
        public ICommand InitializeMonitorChannelCommand
        {
            get
            {
                if (initializeMonitorChannelCommand == null)
                {
                    initializeMonitorChannelCommand = new RelayCommand<ChannelModel>(new InitializeMonitorChannelCmd(this));
                }
                return initializeMonitorChannelCommand;
            }
        }

        private ICommand findCommand;
        public ICommand FindCommand
        {
            get
            {
                if (findCommand == null)
                {
                    // The find command is built around the owning window rather than this view
                    // model.
                    findCommand = new RelayCommand<VoidParam>(new FindCmd(MainWindow));
                }
                return findCommand;
            }
        }

        bool _ServerRunning = false;
        /// <summary>
        /// Unlike the guarded setters, this one notifies on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public bool ServerRunning
        {
            get
            {
                return _ServerRunning;
            }
            set
            {
                _ServerRunning = value;
                OnPropertyChanged("ServerRunning");
            }
        }

        ICommand stopServerCommand;
        public ICommand StopServerCommand
        {
            get
            {
                if (stopServerCommand == null)
                {
                    stopServerCommand = new RelayCommand<VoidParam>(new StopServerCmd(this));
                }
                return stopServerCommand;
            }
        }
    }
}
