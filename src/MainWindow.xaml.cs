/*
 * Runs the main window. It builds the tree, list and property panels, registers itself as observer
 * of each of them and of ApplicationModel, and turns every reported action into work on the
 * panels, the shared ApplicationModel state and the dialogs. Paste and drop requests flow through
 * Paste and PasteItem into the main container, and each such operation is recorded as one undo
 * object. A ConfigFileWatcher reports the lock status of the configuration file and changes made
 * to it from outside. That status decides whether editing is allowed, and the ProjectHandler,
 * which is given the same watcher, loads, saves and imports projects for the menu handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MbusOpcServerInterface.Helpers;
using MbusOpcServerInterface.Interfaces;
using MbusOpcServerInterface.Model;
using MbusOpcServerInterface.Monitor;
using MbusOpcServerInterface.Views;
using MbusOpcServerInterface.Wpf.Controls;
using Microsoft.Win32;
using Velnoza.Data;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// The main window: creates the panels, the view model, the project handler and the file
    /// watcher, and carries out every action the models, panels and windows report.
    /// </summary>
    public partial class MainWindow : Window, IObserver
    {
        private readonly ServerBrowser serverBrowser;
        private readonly ChannelWindow channelWindow;
        private readonly DeviceWindow deviceWindow;
        private readonly TagWindow tagWindow;
        private readonly ProjectProperties projectProperties;
        private readonly RegisterHandler registerHandler;
        private readonly ConfigFileWatcher configFileWatcher;
        private readonly ProjectHandler projectHandler;

        public static MainWindow Instance { get; set; }

        public VmMainWindow ViewModel { get; private set; }

        public OpcTagReader MonitorTagReader { get; set; }

        public MainWindow()
        {
            // Set first, so code run during construction, such as the Dialogs owner check, can
            // already reach this window.
            Instance = this;
            ApplicationModel.MainWindowHandle = this;
            // The language is loaded before the panels exist; UpdateLanguage at the end then puts
            // its texts on the menus and panels.
            ResourceLanguageHandler.SetLanguage(RegistrySettings.Instance.Language);
            OpcInterface.InitializeEasyDASharedParameters();
            OpcInterface.ApplyQuickOPC_License();

            InitializeComponent();
            ViewModel = new VmMainWindow(this);
            // The view model is the window's data context, so bindings read the CanEdit, status
            // and undo values set on it below.
            DataContext = ViewModel;

            // The browser creates the container that MainContainer holds.
            serverBrowser = new ServerBrowser(ViewModel);
            ViewModel.OpcServerContainer = ApplicationModel.MainContainer;
            // Starts with an empty M-Bus OPC project, so MainProject has a value when UpdateTitle
            // first reads its name.
            ApplicationModel.MainProject = ProjectHandler.NewEmptyProject(ProjectType.MbusOPC);

            tagWindow = new TagWindow(ViewModel);
            deviceWindow = new DeviceWindow(ViewModel);
            channelWindow = new ChannelWindow(ViewModel);
            projectProperties = new ProjectProperties();
            registerHandler = new RegisterHandler();
            // Each panel reports its actions back through update.
            foreach (ObservableUserControl panel in new ObservableUserControl[] { serverBrowser, tagWindow, deviceWindow, channelWindow, projectProperties })
            {
                panel.AddObserver(this);
            }
            // ApplicationModel reports here as well.
            ApplicationModel.AddObserver(this);
            TreeHost.Content = serverBrowser;
            ChannelTab.Content = channelWindow;
            DeviceTab.Content = deviceWindow;
            TagTab.Content = tagWindow;
            ProjectPropertiesHost.Content = projectProperties;
            RegisterBox.Content = registerHandler;
            // The register box is refreshed whenever it is shown or hidden.
            registerHandler.IsVisibleChanged += (sender, e) => registerHandler.Update();

            configFileWatcher = new ConfigFileWatcher();
            configFileWatcher.PropertyChanged += ConfigFileWatcher_PropertyChanged;
            configFileWatcher.FileModified += ConfigFileWatcher_FileModified;
            // The project handler is given the same watcher instance.
            projectHandler = new ProjectHandler(configFileWatcher);

            // The stored size is used only when both sides are positive; otherwise the size from
            // the XAML stays.
            if (RegistrySettings.Instance.WindowHeight > 0 && RegistrySettings.Instance.WindowWidth > 0)
            {
                Height = RegistrySettings.Instance.WindowHeight;
                Width = RegistrySettings.Instance.WindowWidth;
            }

            // The monitor asks whether the server process runs.
            var serverTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            // Every two seconds the running flag is set true when at least one process named
            // MBusOPC exists.
            serverTimer.Tick += (sender, e) => ViewModel.ServerRunning = Process.GetProcessesByName("MBusOPC").Length > 0;
            serverTimer.Start();

            UpdateLanguage();
            UpdateView();
        }

        /// <summary>
        /// Each action carries its own parameter type: a model for selection and double-click
        /// actions, an object array for LOAD_TEMPLATE and PASTE, a list of items for COPY and CUT,
        /// and a string for the status bar, the language and help. Any other action does nothing.
        /// </summary>
        public void update(ApplicationModel.Actions action, object parameter)
        {
            switch (action)
            {
                case ApplicationModel.Actions.PROJECT_SELECTED:
                    channelWindow.ListChannelsInProject();
                    ShowList(ChannelTab);
                    break;
                case ApplicationModel.Actions.CHANNEL_SELECTED:
                    // A channel selection refills the device list, makes the channel the target of
                    // the monitor menu item and selects it in the tree.
                    ChannelModel channel = (ChannelModel)parameter;
                    deviceWindow.ListDevicesOnChannel(channel);
                    channelWindow.ActiveChannel = channel;
                    MonitorChannelMenuItem.CommandParameter = channel;
                    serverBrowser.TryToSelectChannel(channel);
                    ShowList(DeviceTab);
                    break;
                case ApplicationModel.Actions.GROUP_SELECTED:
                    deviceWindow.ListDevicesInGroup((GroupModel)parameter);
                    serverBrowser.TryToSelectGroup((GroupModel)parameter);
                    ShowList(DeviceTab);
                    break;
                case ApplicationModel.Actions.DEVICE_SELECTED:
                    DeviceModel device = (DeviceModel)parameter;
                    tagWindow.ListTagsOnDevice(device);
                    ViewModel.ActiveDevice = device;
                    // A running monitor switches to the newly selected device; a stopped one is
                    // left alone.
                    if (MonitorTagReader != null && MonitorTagReader.IsReading)
                    {
                        MonitorTagReader.BeginMonitor(device);
                    }
                    ShowList(TagTab);
                    break;
                case ApplicationModel.Actions.CHANNEL_DOUBLECLICKED:
                    ShowWindow(new ChannelPropWin((ChannelModel)parameter, ViewModel.CanEdit));
                    break;
                case ApplicationModel.Actions.GROUP_DOUBLECLICKED:
                    ShowWindow(new GroupPropWin((GroupModel)parameter, ViewModel.CanEdit));
                    break;
                case ApplicationModel.Actions.DEVICE_DOUBLECLICKED:
                    ShowWindow(new DevicePropWin((DeviceModel)parameter, ViewModel.CanEdit));
                    break;
                case ApplicationModel.Actions.TAG_DOUBLECLICKED:
                    // A null parameter opens no window.
                    if (parameter != null)
                    {
                        ShowWindow(new TagPropWin((TagModel)parameter, ViewModel.CanEdit));
                    }
                    break;
                case ApplicationModel.Actions.ROOT_DOUBLECLICKED:
                    ShowWindow(new RootPropWin(ViewModel.CanEdit));
                    break;
                case ApplicationModel.Actions.NEW_CHANNEL:
                    ShowWindow(new ChannelPropWin());
                    break;
                case ApplicationModel.Actions.NEW_GROUP:
                    // Without a channel from the tree or the device list, no group window opens.
                    channel = SelectedChannel();
                    if (channel != null)
                    {
                        ShowWindow(new GroupPropWin(channel.ChannelName));
                    }
                    break;
                case ApplicationModel.Actions.NEW_DEVICE:
                    channel = SelectedChannel();
                    if (channel != null)
                    {
                        // The tree's group wins over the device list's; with neither, an empty
                        // group name is passed.
                        GroupModel group = serverBrowser.GetSelectedGroup() ?? deviceWindow.ActiveGroup;
                        ShowWindow(new DevicePropWin(channel.ChannelName, group != null ? group.GroupName : ""));
                    }
                    break;
                case ApplicationModel.Actions.NEW_TAG:
                    if (tagWindow.ActiveDevice != null)
                    {
                        ShowWindow(new TagPropWin(tagWindow.ActiveDevice.ChannelName, tagWindow.ActiveDevice.GroupName, tagWindow.ActiveDevice.DeviceName));
                    }
                    break;
                case ApplicationModel.Actions.LOAD_TEMPLATE:
                    // The parameter holds the channel at [0] and the group at [1]; no device is
                    // passed to the template window.
                    object[] target = (object[])parameter;
                    ShowWindow(new MeterTemplateWindow(true, (ChannelModel)target[0], (GroupModel)target[1], null));
                    break;
                case ApplicationModel.Actions.COPY:
                    ApplicationModel.IsCut = false;
                    ApplicationModel.ObjectsToCopy = (List<ICopyPasteDraggable>)parameter;
                    break;
                case ApplicationModel.Actions.CUT:
                    // Any previous cut is cleared first; IsCut is false while the new list is
                    // stored and becomes true only afterwards.
                    ApplicationModel.IsCut = false;
                    ApplicationModel.ObjectsToCopy = (List<ICopyPasteDraggable>)parameter;
                    ApplicationModel.IsCut = true;
                    break;
                case ApplicationModel.Actions.PASTE:
                    Paste((object[])parameter, ApplicationModel.ObjectsToCopy, ApplicationModel.IsCut);
                    break;
                case ApplicationModel.Actions.ITEMS_DROPPED:
                    DropItems((DragDropDataModel)parameter);
                    break;
                case ApplicationModel.Actions.UPDATE_VIEW:
                    UpdateView();
                    break;
                case ApplicationModel.Actions.UPDATE_TAGLIST:
                    tagWindow.UpdateList();
                    registerHandler.Update();
                    break;
                case ApplicationModel.Actions.DISPLAY_IN_STATUSBAR:
                    ViewModel.StatusBarMessage = (string)parameter;
                    break;
                case ApplicationModel.Actions.UNDO_OBJECT_ADDED:
                case ApplicationModel.Actions.UNDO_PERFORMED:
                case ApplicationModel.Actions.REDO_PERFORMED:
                case ApplicationModel.Actions.CLEAR_REDO:
                    ViewModel.UpdateUndoRedo();
                    break;
                case ApplicationModel.Actions.MODIFIED:
                    // Editing a watched configuration file takes its lock.
                    if (!string.IsNullOrEmpty(configFileWatcher.ConfigFilePath))
                    {
                        configFileWatcher.StartEdit();
                    }
                    // UpdateTitle adds or drops the " *" that marks unsaved changes.
                    UpdateTitle();
                    break;
                case ApplicationModel.Actions.NOT_MODIFIED:
                    UpdateTitle();
                    break;
                case ApplicationModel.Actions.STOP_MONITOR:
                    // Sent when the tree is replaced, so the lists of the old one go too.
                    ViewModel.StopMonitorCommand.Execute(null);
                    ViewModel.ActiveDevice = null;
                    MonitorChannelMenuItem.CommandParameter = null;
                    channelWindow.ClearChannelWin();
                    deviceWindow.ClearDeviceWin();
                    tagWindow.ClearTagWin();
                    break;
                case ApplicationModel.Actions.LANGUAGE_SELECTED:
                    ResourceLanguageHandler.SetLanguage((string)parameter);
                    // The stored value is the language actually loaded, so a name without a file
                    // is saved as English.
                    RegistrySettings.Instance.Language = ResourceLanguageHandler.getCurrentLanguage();
                    UpdateLanguage();
                    break;
                case ApplicationModel.Actions.SHOW_HELP:
                    string helpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "GarvoLio.html");
                    // The parameter becomes the page anchor: "HM_Welcome" opens
                    // GarvoLio.html#HM_Welcome in the Help folder.
                    Process.Start(new Uri(helpFile).AbsoluteUri + "#" + parameter);
                    break;
            }
        }

        /// <summary>
        /// The channel selected in the tree, or else the one the device list shows.
        /// </summary>
        private ChannelModel SelectedChannel()
        {
            // Tree first, then the device list's channel, then the channel of the group the device
            // list shows; null when none of them gives one.
            return serverBrowser.GetSelectedChannel() ?? deviceWindow.ActiveChannel ?? ChannelOf(deviceWindow.ActiveGroup);
        }

        private void ShowWindow(ObservableWindow window)
        {
            // Owned and observed by this window, then shown modally, so the call returns only when
            // the window closes.
            window.Owner = this;
            window.AddObserver(this);
            window.ShowDialog();
        }

        private void ShowList(TabItem tab)
        {
            // Switching tab also refreshes all tab headers, whose titles follow the list shown.
            ExplorerTabs.SelectedItem = tab;
            UpdateHeaders();
        }

        private void UpdateHeaders()
        {
            foreach (TabItem tab in ExplorerTabs.Items)
            {
                // Each tab's content is cast to IDockPanelControl to read its title; content of
                // another type would throw here.
                tab.Header = ((IDockPanelControl)tab.Content).Title;
            }
            RegisterBox.Header = ResourceLanguageHandler.GetValue(3023);
        }

        private void UpdateTitle()
        {
            // Example: a modified project named Plant gives the product name, then " - Plant *".
            Title = AssemblyInfo.Product + " - " + ApplicationModel.MainProject.Name + (ApplicationModel.IsModified ? " *" : "");
        }

        private void UpdateView()
        {
            serverBrowser.updateTreeView();
            channelWindow.UpdateList();
            deviceWindow.UpdateList();
            tagWindow.UpdateList();
            projectProperties.UpdateProjectValues();
            registerHandler.Update();
            UpdateTitle();
            // The headers come last, after the lists they title have been refreshed.
            UpdateHeaders();
        }

        private void UpdateLanguage()
        {
            UpdateMenuTexts(MainMenu.Items);
            serverBrowser.updateLanguage();
            channelWindow.UpdateLanguage();
            deviceWindow.updateLanguage();
            tagWindow.updateLanguage();
            projectProperties.updateLanguage();
            UpdateHeaders();
        }

        private static void UpdateMenuTexts(ItemCollection items)
        {
            foreach (MenuItem item in items.OfType<MenuItem>())
            {
                // Each menu item's Tag holds its text id as a string, and int.Parse throws on a
                // missing or non-numeric Tag. Submenus are handled by recursion.
                item.Header = ResourceLanguageHandler.GetValue(int.Parse((string)item.Tag));
                UpdateMenuTexts(item.Items);
            }
        }

        #region Paste and drop
        /// <summary>
        /// Pastes the items into the target the panel gives: [0] the node pasted on, and from the
        /// tree and the device list [1] its channel, [2] its group, [3] its device.
        /// </summary>
        private void Paste(object[] target, List<ICopyPasteDraggable> items, bool cut)
        {
            // When a panel sends only [0], as a drop does, the channel, group and device are all
            // derived from that node. For example, pasting on a group gives that group and the
            // channel it names.
            ChannelModel channel = target[1] as ChannelModel ?? ChannelOf(target[0]);
            GroupModel group = target[2] as GroupModel ?? target[0] as GroupModel;
            DeviceModel device = target[3] as DeviceModel ?? target[0] as DeviceModel;
            var sources = new List<object>();
            var pasted = new List<object>();
            // Null entries in the list are skipped.
            foreach (ICopyPasteDraggable item in items.Where(o => o != null))
            {
                // A cut is recorded by a copy of the item as it stood, for undo to put back.
                object before = cut ? ((ICloneable)item).Clone() : null;
                object result = PasteItem(item, channel, group, device, cut);
                // Items that do not fit are left out of both lists, so sources[i] stays the state
                // from before pasted[i].
                if (result != null)
                {
                    sources.Add(before);
                    pasted.Add(result);
                }
            }
            if (cut)
            {
                // Cut items are moved once; this also restores their opacity.
                ApplicationModel.IsCut = false;
            }
            if (pasted.Count > 0)
            {
                // A whole paste is one undo step; nothing is recorded or marked modified when no
                // item landed.
                ApplicationModel.AddUndoObject(cut ? new UndoObject(sources, pasted, Actions.CutPaste) : new UndoObject(pasted, Actions.CopyPaste));
                ApplicationModel.IsModified = true;
            }
            // The view is refreshed even when nothing was pasted.
            UpdateView();
        }

        /// <summary>
        /// Copies the item into the target, or moves it there when cut; returns the pasted item,
        /// or null when it does not fit the target or the move was refused.
        /// </summary>
        private object PasteItem(ICopyPasteDraggable item, ChannelModel channel, GroupModel group, DeviceModel device, bool cut)
        {
            OpcServerContainer container = ApplicationModel.MainContainer;
            if (item is ChannelModel)
            {
                // Channels are only copied; a cut channel is not moved and gives null.
                return cut ? null : container.CopyAndPasteChannel((ChannelModel)item);
            }
            if (item is GroupModel && channel != null)
            {
                if (!cut)
                    return container.CopyAndPasteGroup((GroupModel)item, channel);
                container.CutAndPasteGroup((GroupModel)item, channel);
                // Success is judged by whether the group now sits in the target channel.
                return channel.Groups.Contains(item) ? item : null;
            }
            if (item is DeviceModel && (channel != null || group != null))
            {
                if (!cut)
                    return container.CopyAndPasteDevice((DeviceModel)item, channel, group);
                container.CutAndPasteDevice((DeviceModel)item, channel, group);
                // A device goes into the group when one is given, else directly into the channel.
                return (group != null ? group.Devices : channel.Devices).Contains(item) ? item : null;
            }
            // Tags need a device target; without one the tag is skipped.
            if (item is TagModel && device != null)
            {
                if (!cut)
                    return container.CopyAndPasteTag((TagModel)item, device);
                container.CutAndPasteTag((TagModel)item, device);
                return device.Tags.Contains(item) ? item : null;
            }
            return null;
        }

        /// <summary>
        /// Groups and devices name their channel, which is looked up in the root; other nodes give
        /// null.
        /// </summary>
        private static ChannelModel ChannelOf(object node)
        {
            if (node is ChannelModel)
                return (ChannelModel)node;
            if (node is GroupModel)
                return ApplicationModel.MainContainer.Root.GetChannel(((GroupModel)node).ChannelName);
            if (node is DeviceModel)
                return ApplicationModel.MainContainer.Root.GetChannel(((DeviceModel)node).ChannelName);
            return null;
        }

        /// <summary>
        /// Items dragged from the lists are copied into the node dropped on; gateways and meters
        /// dragged from another program become channels and devices.
        /// </summary>
        private void DropItems(DragDropDataModel drop)
        {
            // Lists of tree or list items are pasted as copies onto the drop target.
            if (drop.Data is List<ICopyPasteDraggable>)
            {
                // Only [0] is filled, so Paste derives the channel, group and device from the node
                // dropped on.
                Paste(new object[] { drop.Target, null, null, null }, (List<ICopyPasteDraggable>)drop.Data, false);
                return;
            }
            var added = new List<object>();
            // Otherwise the data is an array of items from another program; a null array adds
            // nothing.
            foreach (BaseItem item in (BaseItem[])drop.Data ?? new BaseItem[0])
            {
                if (item is GatewayItem && drop.Target is RootModel)
                {
                    var channel = new ChannelModel();
                    // A gateway becomes a channel only when dropped on the root, and a name
                    // already taken is replaced by the next free one.
                    channel.ChannelName = ApplicationModel.MainContainer.Root.ContainsChannel(item.Name) ? channel.GetNextFreeName(item.Name) : item.Name;
                    ApplicationModel.MainContainer.Root.Channels.Add(channel);
                    added.Add(channel);
                }
                else if (item is MeterItem && (drop.Target is ChannelModel || drop.Target is GroupModel))
                {
                    GroupModel group = drop.Target as GroupModel;
                    // A meter dropped on a channel or group becomes a device with the meter's
                    // address; its name always goes through GetNextFreeName.
                    var device = new DeviceModel { ChannelName = ChannelOf(drop.Target).ChannelName, GroupName = group != null ? group.GroupName : "", DeviceAddress = item.Address };
                    device.DeviceName = device.GetNextFreeName(item.Name);
                    (group != null ? group.Devices : ChannelOf(drop.Target).Devices).Add(device);
                    added.Add(device);
                }
            }
            if (added.Count > 0)
            {
                // All created channels and devices form one undo step.
                ApplicationModel.AddUndoObject(new UndoObject(added, Actions.Added));
                ApplicationModel.IsModified = true;
            }
            UpdateView();
        }
        #endregion

        #region Configuration file watcher
        private void ConfigFileWatcher_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ProjectFileStatus changes matter; other property changes are ignored.
            if (e.PropertyName != "ProjectFileStatus")
            {
                return;
            }
            ProjectFileStatus status = configFileWatcher.ProjectFileStatus;
            ViewModel.ProjectFileStatus = status;
            // The status text id is 3070 plus the status number: Unlocked (1) reads id 3071, and
            // Unauthorized (4) reads id 3074.
            ViewModel.WatcherStatus = ResourceLanguageHandler.GetValue(3070 + (int)status);
            // Nothing may be edited while another program holds the file or it may not be written.
            ViewModel.CanEdit = status != ProjectFileStatus.LockedByOther && status != ProjectFileStatus.Unauthorized;
            // With unsaved changes, a file that becomes unlocked is locked again for editing.
            if (status == ProjectFileStatus.Unlocked && ApplicationModel.IsModified)
            {
                configFileWatcher.StartEdit();
            }
        }

        private void ConfigFileWatcher_FileModified(object sender, EventArgs e)
        {
            string csvPath = configFileWatcher.ConfigFilePath;
            // Reloading is offered, not forced; answering No keeps the project in memory
            // unchanged.
            if (Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(3060), ResourceLanguageHandler.GetValue(240)) == MessageBoxResult.Yes)
            {
                projectHandler.LoadFromCSV(csvPath);
                if (ApplicationModel.MainProject.IsModBus)
                {
                    // Modbus projects also call LoadFromModBusCSV after the main load.
                    projectHandler.LoadFromModBusCSV();
                }
                // The reloaded tree starts with no undo history and as unmodified; STOP_MONITOR
                // then stops the monitor and empties the three lists.
                ApplicationModel.ClearUndoObjects();
                ApplicationModel.IsModified = false;
                update(ApplicationModel.Actions.STOP_MONITOR, null);
                UpdateView();
            }
        }
        #endregion

        #region Menu
        private void NewProject(ProjectType projectType)
        {
            // False from SaveModifiedProject cancels the new project and leaves the current one in
            // place.
            if (!projectHandler.SaveModifiedProject())
            {
                return;
            }
            // The new project has no file, so watching stops and the status reads Unexisting.
            configFileWatcher.StopWatching();
            configFileWatcher.ProjectFileStatus = ProjectFileStatus.Unexisting;
            ProjectModel project = ProjectHandler.NewEmptyProject(projectType);
            // Only the Modbus type gets IsModBus set to true.
            project.IsModBus = projectType == ProjectType.Modbus;
            ApplicationModel.MainProject = project;
            update(ApplicationModel.Actions.STOP_MONITOR, null);
            UpdateView();
        }

        private void NewMbusProject_Click(object sender, RoutedEventArgs e)
        {
            NewProject(ProjectType.MbusOPC);
        }

        private void NewModbusProject_Click(object sender, RoutedEventArgs e)
        {
            NewProject(ProjectType.Modbus);
        }

        private void NewMbusAsciiProject_Click(object sender, RoutedEventArgs e)
        {
            NewProject(ProjectType.MbusAscii);
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            projectHandler.OpenProject();
        }

        private void OpenActive_Click(object sender, RoutedEventArgs e)
        {
            projectHandler.GetActiveProject();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            projectHandler.SaveProject(ApplicationModel.MainProject);
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            projectHandler.SaveAs(ApplicationModel.MainProject);
        }

        private void ImportCsv_Click(object sender, RoutedEventArgs e)
        {
            if (!projectHandler.SaveModifiedProject())
            {
                return;
            }
            var dialog = new OpenFileDialog { Filter = ResourceLanguageHandler.GetValue(3090), Title = ResourceLanguageHandler.GetValue(3006) };
            // Undo history is cleared only once a file is chosen, and the imported file is then
            // watched.
            if (dialog.ShowDialog(this) == true)
            {
                ApplicationModel.ClearUndoObjects();
                projectHandler.ImportCsvFile(dialog.FileName, ApplicationModel.MainProject);
                configFileWatcher.WatchFile(dialog.FileName);
            }
        }

        private void BackupRestore_Click(object sender, RoutedEventArgs e)
        {
            new BackupRestoreWindow(ApplicationModel.MainProject) { Owner = this }.ShowDialog();
        }

        private void ProjectInformation_Click(object sender, RoutedEventArgs e)
        {
            new ProjectWindow { Owner = this }.ShowDialog();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            // Each undo or redo is followed by a full refresh of the tree and the lists.
            ApplicationModel.Undo();
            UpdateView();
        }

        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            ApplicationModel.Redo();
            UpdateView();
        }

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            new OptionWindow { Owner = this }.ShowDialog();
        }

        private void Language_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow(new LanguageWindow());
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Help opens at the welcome anchor through the SHOW_HELP action.
            update(ApplicationModel.Actions.SHOW_HELP, "HM_Welcome");
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            new AboutBox { Owner = this }.ShowDialog();
        }
        #endregion

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled when SaveModifiedProject returns false.
            if (!projectHandler.SaveModifiedProject())
            {
                e.Cancel = true;
                return;
            }
            // The monitor is stopped and the watcher disposed before the size is stored; the sizes
            // are truncated to whole units.
            ViewModel.StopMonitorCommand.Execute(null);
            configFileWatcher.Dispose();
            RegistrySettings.Instance.WindowHeight = (int)ActualHeight;
            RegistrySettings.Instance.WindowWidth = (int)ActualWidth;
        }
    }
}
