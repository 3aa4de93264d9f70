/*
 * Shows the devices and groups of one channel, or the devices of one group, in a sortable list
 * view, and turns mouse, keyboard, drag and context-menu actions on that list into
 * ApplicationModel actions sent through NotifyObservers. ListDevicesOnChannel or
 * ListDevicesInGroup sets one of _activeChannel and _activeGroup and clears the other, and then
 * UpdateList refills the list from whichever is set. Copy, cut and paste are only announced to
 * observers, with the selection or a packed argument array. Deletion is done here, directly on the
 * active channel or group, and is recorded as one undo step. currentSorting persists between
 * refreshes, and two flags link separate mouse events: one arms a drag, the other suppresses a
 * double-click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using MbusOpcServerInterface.Model;
using MbusOpcServerInterface.Properties;
using MbusOpcServerInterface.Views;
using MbusOpcServerInterface.Wpf.Controls;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for DeviceWindow.xaml
    /// </summary>
    public partial class DeviceWindow : ObservableUserControl, IDockPanelControl
    {
        /// <summary>
        /// Read only in the context-menu builder: its CanEdit enables or disables the editing
        /// entries.
        /// </summary>
        private readonly VmMainWindow mainViewModel;
        /// <summary>
        /// The view's source of devices and groups; the ListDevices methods keep at most one of
        /// these two set, and UpdateList, DeleteSelected and PasteClick branch on which one is
        /// non-null.
        /// </summary>
        private ChannelModel _activeChannel;
        private GroupModel _activeGroup;
        /// <summary>
        /// Armed by a mouse-down on the list and cleared by left-button-up, grid or scrollbar
        /// clicks and after a drag has run; while it is set, the next mouse move starts a drag.
        /// </summary>
        private bool MouseCurrentlyPressed;
        /// <summary>
        /// Starts as BY_NAME, the enum's first value, so the first UpdateList sorts by name.
        /// </summary>
        private DeviceGroupSort currentSorting;
        /// <summary>
        /// Set by GridDoubleClick; the list's double-click handler skips its action while it is set
        /// and always clears it afterwards.
        /// </summary>
        private bool mouseClickOnHeader;
        /// <summary>
        /// Static, so it refers to the list of the most recently constructed DeviceWindow.
        /// </summary>
        public static MyListView DeviceListView;
        private enum DeviceGroupSort { BY_NAME, BY_ADDRESS, BY_DESCRIPTION };
        /// <summary>
        /// Help topic id sent with SHOW_HELP when F1 is pressed.
        /// </summary>
        private string helpid = "HM_Welcome";

        public DeviceWindow(VmMainWindow mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            InitializeComponent();
            // Assigned after InitializeComponent because the named list control exists only once
            // the XAML has loaded.
            DeviceListView = DevicePropertiesListView;
            Title = ResourceLanguageHandler.GetValue(1001);
        }

        /// <summary>
        /// Plain access: unlike ListDevicesOnChannel, setting this neither clears the group nor
        /// refreshes the list.
        /// </summary>
        public ChannelModel ActiveChannel
        {
            get { return _activeChannel; }
            set { _activeChannel = value; }
        }

        public GroupModel ActiveGroup
        {
            get { return _activeGroup; }
            set { _activeGroup = value; }
        }


        public string Title { get; set; }

        /// <summary>
        /// Replaces the list's source with the device itself, cast to an enumerable of Settings, so
        /// the list shows whatever that enumeration yields.
        /// </summary>
        public void ShowPropertiesForChannel(DeviceModel device)
        {
            DevicePropertiesListView.ItemsSource = (IEnumerable<Properties.Settings>)device;
        }

        /// <summary>
        /// After this, UpdateList adds nothing and updateLanguage falls back to the plain base
        /// title.
        /// </summary>
        public void ClearDeviceWin()
        {
            _activeChannel = null;
            _activeGroup = null;
            DevicePropertiesListView.ItemsSource = null;
        }

        /// <summary>
        /// Re-reads the three column headers and the title in the current language; the columns
        /// are, in order, the ones GridHeaderClick maps to name, address and description sorting.
        /// </summary>
        public void updateLanguage()
        {
            var view = (GridView)DevicePropertiesListView.View;
            view.Columns[0].Header = ResourceLanguageHandler.GetValue(120);
            view.Columns[1].Header = ResourceLanguageHandler.GetValue(121);
            view.Columns[2].Header = ResourceLanguageHandler.GetValue(122);

            try
            {
                // With no active channel this throws, and the title falls back to the group's
                // title, or to the base text without a name.
                Title = ResourceLanguageHandler.GetValue(1001) + " " + _activeChannel.ChannelName;
            }
            catch
            {
                // Uses the same group title key, 1002, as ListDevicesInGroup, so a language switch
                // gives the same title that listing the group produced.
                Title = _activeGroup != null ? ResourceLanguageHandler.GetValue(1002) + " " + _activeGroup.GroupName : ResourceLanguageHandler.GetValue(1001);
            }
        }
        /// <summary>
        /// Clearing the group matters: UpdateList prefers the group when both are set, so a stale
        /// group would hide the channel's contents.
        /// </summary>
        public void ListDevicesOnChannel(ChannelModel channel)
        {
            _activeChannel = channel;
            _activeGroup = null;
            Title = ResourceLanguageHandler.GetValue(1001) + " " + channel.ChannelName;
            UpdateList();
        }

        /// <summary>
        /// Clearing the channel makes UpdateList show only this group's devices, without any
        /// subgroups.
        /// </summary>
        public void ListDevicesInGroup(GroupModel group)
        {
            _activeGroup = group;
            _activeChannel = null;
            Title = ResourceLanguageHandler.GetValue(1002) + " " + group.GroupName;
            UpdateList();
        }

        /// <summary>
        /// Rebuilds the list by adding items one at a time: devices first, then, in a channel view
        /// only, the channel's groups, each ordered by the current sort. Any exception is
        /// swallowed, which can leave the list partly filled. OrderBy is stable, so equal keys keep
        /// their source order.
        /// </summary>
        public void UpdateList()
        {
            try
            {
                // WPF does not allow Items to be changed while an ItemsSource is set, so the
                // source is dropped before the list is cleared and refilled.
                DevicePropertiesListView.ItemsSource = null;
                DevicePropertiesListView.Items.Clear();
                if (_activeChannel != null || _activeGroup != null)
                {

                    // When both are set, the group wins.
                    var devices = _activeGroup != null ? _activeGroup.Devices : _activeChannel.Devices;
                    // A group view lists no subgroups; an empty sequence lets the sorting branches
                    // below run unchanged.
                    IEnumerable<GroupModel> groups = _activeGroup != null ? Enumerable.Empty<GroupModel>() : _activeChannel.Groups;
                    switch (currentSorting)
                    {
                        case (DeviceGroupSort.BY_NAME):
                            foreach (var device in devices.OrderBy(d => d.DeviceName))
                            {
                                DevicePropertiesListView.Items.Add(device);
                            }
                            foreach (var group in groups.OrderBy(g => g.GroupName))
                            {
                                DevicePropertiesListView.Items.Add(group);
                            }
                            break;
                        case (DeviceGroupSort.BY_DESCRIPTION):
                            foreach (var device in devices.OrderBy(d => d.Description))
                            {
                                DevicePropertiesListView.Items.Add(device);
                            }
                            foreach (var group in groups.OrderBy(g => g.Description))
                            {
                                DevicePropertiesListView.Items.Add(group);
                            }
                            break;
                        case (DeviceGroupSort.BY_ADDRESS):
                            // Addresses are sorted as numbers and anything unparseable counts as
                            // 0: for "10", "2" and "x" the keys are 10, 2 and 0, giving x, 2, 10
                            // rather than the text order 10, 2, x.
                            var res = 0;
                            foreach (var device in devices.OrderBy(d => int.TryParse(d.DeviceAddress, out res) ? res : 0))
                            {
                                DevicePropertiesListView.Items.Add(device);
                            }
                            // Groups keep their source order under address sorting.
                            foreach (var group in groups)
                            {
                                DevicePropertiesListView.Items.Add(group);
                            }
                            break;
                        default:
                            foreach (var device in devices)
                            {
                                DevicePropertiesListView.Items.Add(device);
                            }
                            foreach (var group in groups)
                            {
                                DevicePropertiesListView.Items.Add(group);
                            }
                            break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Double-click selects the clicked item for the rest of the application and expands it in
        /// the model: a device also expands its group when that group exists on its channel.
        /// Right-button double-clicks are ignored.
        /// </summary>
        private void DevicePropertiesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!mouseClickOnHeader)
            {
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    return;
                }
                if (DevicePropertiesListView.SelectedItem != null)
                {
                    // Exact type match; any other selected item is handled by the group branch.
                    if (DevicePropertiesListView.SelectedItem.GetType() == typeof(DeviceModel))
                    {
                        DeviceModel device = (DeviceModel)DevicePropertiesListView.SelectedItem;
                        NotifyObservers(ApplicationModel.Actions.DEVICE_SELECTED, device);

                        // An empty GroupName means the device sits directly on its channel.
                        if (device.GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).ContainsGroup(device.GroupName))
                        {
                            ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).GetGroup(device.GroupName).IsExpanded = true;
                        }
                        device.IsExpanded = true;
                    }
                    else
                    {
                        GroupModel group = (GroupModel)DevicePropertiesListView.SelectedItem;
                        NotifyObservers(ApplicationModel.Actions.GROUP_SELECTED, group);

                        group.IsExpanded = true;
                    }
                }
            }
            mouseClickOnHeader = false;
        }

        //**
        // Handle copy, cut and delete of selected items
        //*/
        private void DevicePropertiesList_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete is handled before the selection check because DeleteSelected checks the
            // selection itself; the key is not marked handled.
            if (e.Key == Key.Delete)
            {
                DeleteSelected();
            }
            if (DevicePropertiesListView.SelectedItems.Count == 0)
            {
                return;
            }
            // The modifiers must equal Control exactly, so Ctrl+Shift+C does not copy.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
            {
                CopyClick(sender, e);
                e.Handled = true;
            }
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.X)
            {
                CutClick(sender, e);
                e.Handled = true;
            }
        }

        // **
        // Handle paste, undo/redo and help keyboard actions
        // */
        public void DockableContent_KeyDown(object sender, KeyEventArgs e)
        {
            // Paste needs no selection, because it can target the active channel or group; that is
            // why it lives in this handler and not in the list's key handler. Each shortcut
            // returns once it is handled.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V)
            {
                PasteClick(sender, e);
                e.Handled = true;
                return;
            }

            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Z)
            {
                ApplicationModel.Undo();
                // UPDATE_VIEW follows Undo and Redo so that views redraw from the changed model.
                NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
                e.Handled = true;
                return;
            }

            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Y)
            {
                ApplicationModel.Redo();
                NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
                e.Handled = true;
                return;
            }
            // F1 matches with any modifier keys held.
            if (e.Key == Key.F1)
            {
                NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
                e.Handled = true;
            }
            
        }
        /**
         * Deletion confirm for single or multiple items
         **/
        private void DeleteSelected()
        {
            // Nothing selected means no prompt and no refresh.
            if (DevicePropertiesListView.SelectedItems.Count == 0)
            {
                return;
            }
            // Count groups and devices
            int groupCount = DevicePropertiesListView.SelectedItems.OfType<GroupModel>().Count();
            int deviceCount = DevicePropertiesListView.SelectedItems.OfType<DeviceModel>().Count();
            string message = "";
            List<object> removedItems = new List<object>();

            // The number in the prompt is the whole selection count, also in the mixed case: two
            // groups and three devices give key 466, then "5", then keys 468 and 470 joined by "
            // and ".
            if (groupCount > 0 && deviceCount > 0)
            {
                message = ResourceLanguageHandler.GetValue(466) + " " + DevicePropertiesListView.SelectedItems.Count + " "
                                     + ResourceLanguageHandler.GetValue(468) + " and " + ResourceLanguageHandler.GetValue(470) + "?";
            }
            else if (groupCount>0)
            {
                message = ResourceLanguageHandler.GetValue(466) + " " + DevicePropertiesListView.SelectedItems.Count + " "
                                     + ResourceLanguageHandler.GetValue(470) + "?";
            }
            else
            {
                message = ResourceLanguageHandler.GetValue(466) + " " + DevicePropertiesListView.SelectedItems.Count + " "
                                     + ResourceLanguageHandler.GetValue(468) + "?";
            }

            // Handle removing of multiple items
            if (DevicePropertiesListView.SelectedItems.Count > 1)
            {
                // One confirmation covers the whole selection; devices are removed first, then
                // groups.
                if (MessageBoxResult.Yes == Dialogs.ShowYesNo(message, ResourceLanguageHandler.GetValue(450)))
                {
                    // First remove all devices in selected list
                    foreach (DeviceModel device in DevicePropertiesListView.SelectedItems.OfType<DeviceModel>())
                    {
                        // Try removing the dev from group only if group is selected
                        if (_activeChannel != null && _activeChannel.ContainsDevice(device.DeviceName))
                        {
                            // Membership in the active channel is checked before the active group.
                            // The device is recorded for undo even when neither contains it.
                            _activeChannel.RemoveDevice(device.DeviceName);
                        }
                        else if (_activeGroup != null && _activeGroup.ContainsDevice(device.DeviceName))
                        {
                            _activeGroup.RemoveDevice(device.DeviceName);
                        }
                        removedItems.Add(device);
                    }
                    // Then remove the groups in the selected list
                    foreach (GroupModel group in DevicePropertiesListView.SelectedItems.OfType<GroupModel>())
                    {
                        // Groups are listed only in a channel view, so _activeChannel is set
                        // whenever a group can be selected.
                        _activeChannel.RemoveGroup(group.GroupName);
                        removedItems.Add(group);
                    }
                }
            }
            else
            {
                //Only 1 item in the list, a device or, in a channel view, a group
                object item = DevicePropertiesListView.SelectedItem;
                // The prompt names the item through its ToString, prefixed by key 465.
                if (MessageBoxResult.Yes == Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(465) + " " + item + "?", ResourceLanguageHandler.GetValue(450)))
                {
                    // A group is removed from the channel. A device is removed from the active
                    // channel if there is one, otherwise from the active group.
                    if (item is GroupModel)
                    {
                        _activeChannel.RemoveGroup(((GroupModel)item).GroupName);
                    }
                    else if (_activeChannel != null)
                    {
                        _activeChannel.RemoveDevice(((DeviceModel)item).DeviceName);
                    }
                    else if (_activeGroup != null)
                    {
                        _activeGroup.RemoveDevice(((DeviceModel)item).DeviceName);
                    }
                    removedItems.Add(item);
                }
            }
            // Add the deleted (either single or multiple items) to undo queue; a declined prompt
            // changes nothing and leaves no undo step.
            if (removedItems.Count > 0)
            {
                // Marks the document as changed, so the edit counts as unsaved.
                ApplicationModel.IsModified = true;
                ApplicationModel.AddUndoObject(new UndoObject(removedItems, Actions.Delete));
            }
            // Sent even when the prompt was declined; it only triggers a redraw.
            NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
        }

        private void DevicePropertiesList_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focuses this control so that its key handlers receive the following key presses.
            this.Focus();
            MouseCurrentlyPressed = true;
        }

        private void listView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Runs only after a mouse-down on the list and only with a non-empty selection, so a
            // plain mouse move over the list starts nothing.
            if ((MouseCurrentlyPressed)
                && (DevicePropertiesListView.SelectedItems != null)
                && (DevicePropertiesListView.SelectedItems.Count > 0))
            {
                // DoDragDrop blocks until the drop ends; the flag is cleared afterwards, so the
                // next drag needs a new press.
                DragDrop.DoDragDrop(DevicePropertiesListView, GetSelectedItems(), DragDropEffects.Copy);
                MouseCurrentlyPressed = false;
            }
        }

        private void listView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MouseCurrentlyPressed = false;
        }

        /**
         * Get selected items in copyPasteItems-format (Devices or Groups only, no align icons)
         **/

        internal List<ICopyPasteDraggable> GetSelectedItems()
        {
            // Keeps only selected items that implement ICopyPasteDraggable, in selection order;
            // the result is a new list each time.
            return DevicePropertiesListView.SelectedItems.OfType<ICopyPasteDraggable>().ToList();
        }

        private void GridMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the surrounding grid disarms any pending drag.
            MouseCurrentlyPressed = false;
        }

        private void newDeviceClick(object sender, RoutedEventArgs e)
        {
            // Carries no argument; the observer decides where the new device goes.
            NotifyObservers(ApplicationModel.Actions.NEW_DEVICE, null);
        }

        private void newGroupClick(object sender, RoutedEventArgs e)
        {
            NotifyObservers(ApplicationModel.Actions.NEW_GROUP, null);
        }

        private void deleteClick(object sender, RoutedEventArgs e)
        {
            DeleteSelected();
        }

        /// <summary>
        /// Only reached from the menu's Properties entry, which is added only when an item is
        /// selected. Exact type matches send the matching DOUBLECLICKED action.
        /// </summary>
        private void propertiesClick(object sender, RoutedEventArgs e)
        {
            if (DevicePropertiesListView.SelectedItem.GetType() == typeof(DeviceModel))
            {
                NotifyObservers(ApplicationModel.Actions.DEVICE_DOUBLECLICKED, (DeviceModel)DevicePropertiesListView.SelectedItem);
            }
            else if (DevicePropertiesListView.SelectedItem.GetType() == typeof(GroupModel))
            {
                NotifyObservers(ApplicationModel.Actions.GROUP_DOUBLECLICKED, (GroupModel)DevicePropertiesListView.SelectedItem);
            }

        }

        private void saveTemplClick(object sender, RoutedEventArgs e)
        {
            // The menu offers this entry on devices only.
            MeterTemplateWindow myWindow = new MeterTemplateWindow(false, null, null, (DeviceModel)DevicePropertiesListView.SelectedItem);
            myWindow.Owner = MainWindow.Instance;
            // Every observer of this control is also registered on the template window, so its
            // notifications reach the same listeners.
            foreach (IObserver obs in observers)
            {
                myWindow.AddObserver(obs);
            }
            // Modal and owned by the main window, so this handler waits until the template window
            // closes.
            myWindow.ShowDialog();
        }
        private void ImportTplClick_Click(object sender, RoutedEventArgs e)
        {
            // The menu offers this entry on groups only. Layout as from the tree: [0] the group's
            // channel, [1] the group.
            GroupModel group = (GroupModel)DevicePropertiesListView.SelectedItem;
            // Two-slot argument: the channel is looked up from the root by the group's channel
            // name.
            object[] eventArgs = new object[2];
            eventArgs[0] = ApplicationModel.MainContainer.Root.GetChannel(group.ChannelName);
            eventArgs[1] = group;
            NotifyObservers(ApplicationModel.Actions.LOAD_TEMPLATE, eventArgs);

        }

        /// <summary>
        /// Builds a new menu each time it opens. Editing entries are enabled only when CanEdit is
        /// true, and Paste also needs a non-empty ObjectsToCopy; Copy, Save template and Properties
        /// stay enabled. With no selection the menu is New group, New device, separator, Paste.
        /// </summary>
        private void DevicePropertiesListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ContextMenu contextMenu = new ContextMenu();
            MenuItem menuItemNewDevice = new MenuItem
            {
                Header = ResourceLanguageHandler.GetValue(1305),
                IsEnabled = mainViewModel.CanEdit
            };
            menuItemNewDevice.Click += new RoutedEventHandler(this.newDeviceClick);
            MenuItem menuItemNewGroup = new MenuItem()
            {
                Header = ResourceLanguageHandler.GetValue(1304),
                IsEnabled = mainViewModel.CanEdit
            };
            menuItemNewGroup.Click += new RoutedEventHandler(this.newGroupClick);
            MenuItem menuItemSaveTempl = new MenuItem()
            {
                Header = ResourceLanguageHandler.GetValue(1308)
            };

            menuItemSaveTempl.Click += new RoutedEventHandler(this.saveTemplClick);

            MenuItem menuItemCopy = new MenuItem
            {
                Header = ResourceLanguageHandler.GetValue(1300)
            };
            menuItemCopy.Click += new RoutedEventHandler(this.CopyClick);

            MenuItem menuItemPaste = new MenuItem()
            {
                Header = ResourceLanguageHandler.GetValue(1301),
                IsEnabled = mainViewModel.CanEdit
            };
            menuItemPaste.Click += new RoutedEventHandler(this.PasteClick);

            if (ApplicationModel.ObjectsToCopy.Count == 0)
            {
                menuItemPaste.IsEnabled = false;
            }

            MenuItem menuItemCut = new MenuItem
            {
                Header = ResourceLanguageHandler.GetValue(1302),
                IsEnabled = mainViewModel.CanEdit
            };
            menuItemCut.Click += new RoutedEventHandler(this.CutClick);

            MenuItem menuItemImportTpl = new MenuItem
            {
                Header = ResourceLanguageHandler.GetValue(1310),
                IsEnabled = mainViewModel.CanEdit
            };

            menuItemImportTpl.Click += new RoutedEventHandler(this.ImportTplClick_Click);

            MenuItem menuDelete = new MenuItem()
            {
                Header = ResourceLanguageHandler.GetValue(1307),
                IsEnabled = mainViewModel.CanEdit
            };
            menuDelete.Click += new RoutedEventHandler(this.deleteClick);

            MenuItem menuItemProperties = new MenuItem()
            {
                Header = ResourceLanguageHandler.GetValue(1309)
            };
            menuItemProperties.Click += new RoutedEventHandler(this.propertiesClick);

            contextMenu.Items.Add(menuItemNewGroup);
            contextMenu.Items.Add(menuItemNewDevice);
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(menuItemPaste);
            if (DevicePropertiesListView.SelectedItem != null)
            {
                // Cut and Copy go in before Paste: after the two inserts the order is New group,
                // New device, separator, Cut, Copy, Paste, followed by Delete, a separator, Save
                // template for a device or Import template otherwise, a separator and Properties.
                contextMenu.Items.Insert(3, menuItemCut);

                contextMenu.Items.Insert(4, menuItemCopy);

                contextMenu.Items.Add(menuDelete);
                contextMenu.Items.Add(new Separator());
                if (DevicePropertiesListView.SelectedItem.GetType() == typeof(DeviceModel))
                {
                    contextMenu.Items.Add(menuItemSaveTempl);
                    contextMenu.Items.Add(new Separator());
                }
                else
                {
                    contextMenu.Items.Add(menuItemImportTpl);
                    contextMenu.Items.Add(new Separator());
                }
                contextMenu.Items.Add(menuItemProperties);
            }
            // The menu is attached and opened here rather than in XAML, so it reflects the
            // selection and the edit rights at the moment it opens.
            DevicePropertiesListView.ContextMenu = contextMenu;
            DevicePropertiesListView.ContextMenu.IsOpen = true;
        }

        /**
         * Copy button pressed or from context menu
         **/
        private void CopyClick(object sender, RoutedEventArgs e)
        {
            // Observers receive the ICopyPasteDraggable items of the current selection.
            NotifyObservers(ApplicationModel.Actions.COPY, GetSelectedItems());
        }


        /**
         * Paste from menu button. Cut/copied item has been stored to parent App
         *  -> call paste function from parent with variables: 
         *  active channel, active group if selected (or active channel also if no group is selected), selected device or group (if exists)
         **/
        private void PasteClick(object sender, RoutedEventArgs e)
        {

            // Collect all the needed variables to paste.
            object[] eventArgs = new object[4];
            // Packs four slots: [0] the paste target, which is the active group in a group view
            // and the active channel otherwise; [1] the active channel, null in a group view; [2]
            // the active group, replaced when something is selected by the selected item's group,
            // or null if it has none; [3] the selected device, left null for a selected group.
            if (_activeGroup == null)
            {
                eventArgs[0] = ActiveChannel;
            }
            else
            {
                eventArgs[0] = _activeGroup;
            }
            eventArgs[1] = ActiveChannel;
            eventArgs[2] = _activeGroup;
            string channelName = "";
            string groupName = null;
            if (DevicePropertiesListView.SelectedItem != null)
            {
                if (DevicePropertiesListView.SelectedItem.GetType() == typeof(DeviceModel))
                {
                    DeviceModel dev = (DeviceModel)DevicePropertiesListView.SelectedItem;
                    channelName = dev.ChannelName;
                    // Empty or null means the device has no group, so slot 2 becomes null.
                    if (dev.GroupName != "" && dev.GroupName != null)
                    {
                        groupName = dev.GroupName;
                    }
                    eventArgs[3] = dev;
                }
                else
                {
                    GroupModel gr = (GroupModel)DevicePropertiesListView.SelectedItem;
                    channelName = gr.ChannelName;
                    groupName = gr.GroupName;
                }
                GroupModel affectedGroup = null;
                if (groupName != null)
                {
                    // The group is looked up from the root by channel and group name, not taken
                    // from _activeGroup.
                    affectedGroup = ApplicationModel.MainContainer.Root.GetChannel(channelName).GetGroup(groupName);
                }

                eventArgs[2] = affectedGroup;
            }
            NotifyObservers(ApplicationModel.Actions.PASTE, eventArgs);
        }

        /**
         * Cut button pressed or from context menu
         **/
        private void CutClick(object sender, RoutedEventArgs e)
        {
            // Same payload as copy; the observer tells the two apart by the action.
            NotifyObservers(ApplicationModel.Actions.CUT, GetSelectedItems());
        }

        private void DockableContent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The catch swallows the failed cast when the parent is not a Control.
                if (Parent != null)
                    ((Control)Parent).Focus();
            }
            catch
            {
            }
        }

        /**
         * Handle column headers for sorting (Name, Address, etc.)
         */
        public void GridHeaderClick(object sender, RoutedEventArgs e)
        {
            // Columns 0, 1 and 2 select name, address and description order. Clicking the current
            // column again returns without a refresh, and no click reverses the order. A header
            // outside the columns gives -1, skips the switch and just refreshes with the current
            // sort.
            GridViewColumnHeader headerClicked = (GridViewColumnHeader)sender;
            int column = ((GridView)DevicePropertiesListView.View).Columns.IndexOf(headerClicked.Column);
            if (column != -1)
            {
                switch (column)
                {
                    case 0:
                        if (currentSorting == DeviceGroupSort.BY_NAME)
                        {
                            return;
                        }
                        currentSorting = DeviceGroupSort.BY_NAME;
                        break;
                    case 1:
                        if (currentSorting == DeviceGroupSort.BY_ADDRESS)
                        {
                            return;
                        }
                        currentSorting = DeviceGroupSort.BY_ADDRESS;
                        break;
                    case 2:
                        if (currentSorting == DeviceGroupSort.BY_DESCRIPTION)
                        {
                            return;
                        }
                        currentSorting = DeviceGroupSort.BY_DESCRIPTION;
                        break;
                    default:
                        return;
                }
            }             
            UpdateList();
            e.Handled = true;
        }

        protected void GridDoubleClick(object sender, MouseEventArgs e)
        {
            // Lets the list's double-click handler skip its action once, and it clears the flag
            // afterwards.
            mouseClickOnHeader = true;
        }
        private void ScrollbarClick(object o, MouseEventArgs e)
        {
            // Disarms a pending drag, so a following mouse move does not start one.
            MouseCurrentlyPressed = false;
        }
    }
}
