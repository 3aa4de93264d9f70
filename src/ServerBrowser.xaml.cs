/*
 * Presents the project as a WPF tree of a root item, channels, groups and devices, and turns the
 * user's clicks, key presses, context-menu choices and drag-and-drop into action messages sent
 * with NotifyObservers. The tree is filled lazily: treeView_Expanded rebuilds an item's children
 * from the model each time it opens, and updateTreeView collapses and re-opens the root to refresh
 * everything. Most changes go to observers as actions; delete is the exception, removing directly
 * from ApplicationModel.MainContainer and recording an undo entry. The constructor must run first,
 * since it sets the shared MainContainer that the lookups here read. The IsUpdating flag is shared
 * between updateTreeView and treeView_Collapsed, and drop checks combine the byte content-type
 * constants as bit flags.
 */
using MbusOpcServerInterface.Model;
using MbusOpcServerInterface.Wpf.Controls;
using Velnoza.Data;
using Velnoza.Wpf.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for ServerBrowser.xaml
    /// </summary>
    public partial class ServerBrowser : ObservableUserControl
    {
        #region Global variables

        /// <summary>
        /// Help topic key sent with the SHOW_HELP action when F1 is pressed in the tree view.
        /// </summary>
        string helpid = "HM_Welcome";
        /// <summary>
        /// Its CanEdit value decides whether Delete works from the keyboard, whether drops are
        /// accepted, and which context-menu commands are enabled.
        /// </summary>
        private readonly VmMainWindow mainViewModel;

        /// <summary>
        /// Flag for expanding or collapsing a subject
        /// </summary>
        private bool IsUpdating = false;

        //values for checking possible drop target according to drag souce items content types 

        /// <summary>
        /// Content type for chanels
        /// </summary>
        const byte ContentTypeChannel = 0x01; //00000001

        /// <summary>
        /// Content type for groups
        /// </summary>
        const byte ContentTypeGroup = 0x02;   //00000010

        /// <summary>
        /// Content type for devices
        /// </summary>
        const byte ContentTypeDevice = 0x04;  //00000100

        /// <summary>
        /// Content type for tags
        /// </summary>
        const byte ContentTypeTag = 0x08;     //00001000

        #endregion
        /// <summary>
        /// Set by the constructor only after InitializeComponent and the container lookup both
        /// succeed; if either throws, it keeps its earlier value.
        /// </summary>
        public static ServerBrowser Instance;


        /// <summary>
        /// Constructor
        /// </summary>
        public ServerBrowser(VmMainWindow mainViewModel)
        {
            // Stored before the try block so the view model is available even when initialization
            // fails.
            this.mainViewModel = mainViewModel;
            try
            {
                InitializeComponent();

                // The tree's data container is the instance held by the XAML ObjectDataProvider
                // resource "ServerContainer". Publishing it as ApplicationModel.MainContainer
                // makes the channel, group and device lookups in this class and elsewhere work on
                // the same object the tree is bound to.
                ApplicationModel.MainContainer = (OpcServerContainer)((ObjectDataProvider)Resources["ServerContainer"]).ObjectInstance;
                ServerBrowser.Instance = this;
            }
            catch
            {
            }
            // Attached after the try block, so it is subscribed whether or not the catch ran.
            treeView.MouseDown += treeView_MouseDown;
        }

        private void treeView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-down as handled stops the event from bubbling past the tree view
            // to its parents.
            e.Handled = true;
        }

        public void updateLanguage()
        {
        }

        /// <summary>
        /// Gets the selected channel
        /// </summary>
        /// <returns>channel that is selected</returns>
        public ChannelModel GetSelectedChannel()
        {
            // Nothing selected gives null; with the root item selected the selection is a
            // TreeViewItem rather than a model, so the final return null is reached.
            if (treeView.SelectedItem == null)
            {
                return null;
            }
            // The type checks compare exact types, so a subclass of DeviceModel, GroupModel or
            // ChannelModel matches none of the branches.
            if (treeView.SelectedItem.GetType() == typeof(DeviceModel))
            {
                string channelName = ((DeviceModel)treeView.SelectedItem).ChannelName;
                // A device or group does not hold its channel object, only a ChannelName, so the
                // channel is looked up by that name on the root model.
                return ApplicationModel.MainContainer.Root.GetChannel(channelName);
            }
            else if (treeView.SelectedItem.GetType() == typeof(GroupModel))
            {
                string channelName = ((GroupModel)treeView.SelectedItem).ChannelName;
                return ApplicationModel.MainContainer.Root.GetChannel(channelName);
            }
            else if (treeView.SelectedItem.GetType() == typeof(ChannelModel))
            {
                return ((ChannelModel)treeView.SelectedItem);
            }
            return null;
        }

        /// <summary>
        /// Gets the selected group
        /// </summary>
        /// <returns>group that is selected</returns>
        public GroupModel GetSelectedGroup()
        {
            try
            {
                // There is no null check here: with nothing selected, the property access throws
                // inside the try and the method returns null. A lookup failure for the device's
                // channel ends the same way.
                if (treeView.SelectedItem.GetType() == typeof(DeviceModel))
                {
                    string groupname = ((DeviceModel)treeView.SelectedItem).GroupName;
                    string channelname = ((DeviceModel)treeView.SelectedItem).ChannelName;
                    // For a selected device the group is found by name inside its channel; a
                    // selected channel or the root gives null.
                    return ApplicationModel.MainContainer.Root.GetChannel(channelname).GetGroup(groupname);
                }
                else if (treeView.SelectedItem.GetType() == typeof(GroupModel))
                {
                    return ((GroupModel)treeView.SelectedItem);
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Gets the selected device
        /// </summary>
        /// <returns>device that is selected</returns>
        public DeviceModel GetSelectedDevice()
        {
            try
            {
                // A selected channel, group or root gives null, as does an empty selection, which
                // throws inside the try and is caught.
                if (treeView.SelectedItem.GetType() == typeof(DeviceModel))
                {
                    return ((DeviceModel)treeView.SelectedItem);
                }
            }
            catch
            {
            }
            return null;
        }

        public ICopyPasteDraggable GetSelectedItem()
        {
            // Returns null when the selection is not a copy-paste model, for example when the root
            // TreeViewItem is selected.
            return treeView.SelectedItem as ICopyPasteDraggable;
        }

        /// <summary>
        /// Click function for tree item expansion
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        void treeView_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Expanded is a routed event, so expansions of nested items reach this handler
                // too; OriginalSource is the item that actually opened.
                TreeViewItem expandedItem = e.OriginalSource as TreeViewItem;
                // Items generated from data can have no Header; taking the DataContext lets the
                // type checks below see the model object.
                if (expandedItem.Header == null)
                {
                    expandedItem.Header = expandedItem.DataContext;
                }
                // WPF does not allow Items to be changed while ItemsSource is set, so the binding
                // is cleared before the children are rebuilt. Every expansion therefore replaces
                // the old children with a fresh list taken from the model.
                expandedItem.ItemsSource = null;
                if (expandedItem.Items.Count != 0)
                {
                    expandedItem.Items.Clear();
                }
                // The root is recognised by identity first, because its Header is not one of the
                // model types. A device header matches no branch, so expanding a device leaves it
                // with no children.
                if (expandedItem == RootItem)
                {
                    AddChannelsToRootTreeView(expandedItem);
                }
                else if (expandedItem.Header.GetType() == typeof(ChannelModel))
                {
                    AddDevicesToChannelTreeView(expandedItem);
                }
                else if (expandedItem.Header.GetType() == typeof(GroupModel))
                {
                    AddDevicesToGroupTreeView(expandedItem);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens up the tree view items when channel item expanded
        /// </summary>
        /// <param name="expandedItem">expanded item</param>
        private void AddDevicesToChannelTreeView(TreeViewItem expandedItem)
        {
            ChannelModel channelModel = (ChannelModel)expandedItem.Header;
            // Storing the expanded state on the model keeps it between rebuilds;
            // treeView_Collapsed clears it again.
            channelModel.IsExpanded = true;
        
            // Devices placed directly in the channel are listed first, sorted by DisplayName, and
            // then the groups are listed in their own sorted order. For example, devices "B" and
            // "A" with group "G" appear as A, B, G.
            foreach (DeviceModel dm in from k in channelModel.Devices orderby k.DisplayName select k)
            {
                expandedItem.Items.Add(dm);
            }
            // The hierarchical "ItemTemplate" resource is only assigned when the channel has at
            // least one group; the assignment repeats for each group with the same value.
            HierarchicalDataTemplate ht = (HierarchicalDataTemplate)Resources["ItemTemplate"];
            foreach (GroupModel gm in from k in channelModel.Groups orderby k.DisplayName select k)
            {
                expandedItem.ItemTemplate = ht;
                expandedItem.Items.Add(gm);
            }
        }

        /// <summary>
        /// Opens up the tree view items when groupd item expanded
        /// </summary>
        /// <param name="expandedItem">expanded item</param>
        private void AddDevicesToGroupTreeView(TreeViewItem expandedItem)
        {
            GroupModel groupModel = (GroupModel)expandedItem.Header;
            groupModel.IsExpanded = true;
            // Unlike channel children, a group's devices are shown in list order without sorting.
            List<DeviceModel> devices = groupModel.Devices;
            // Repeats the clearing done by treeView_Expanded so this method also works when called
            // on an item that still has a binding or children.
            expandedItem.ItemsSource = null;
            expandedItem.Items.Clear();
            foreach (DeviceModel dm in devices)
            {
                expandedItem.Items.Add(dm);
            }
        }

        /// <summary>
        /// Adds channels to root treeview
        /// </summary>
        /// <param name="expandedItem">expanded item</param>
        private void AddChannelsToRootTreeView(TreeViewItem expandedItem)
        {
            expandedItem.ItemsSource = null;
            expandedItem.Items.Clear();
            // Channels are added in the order the root model holds them, with no sorting.
            foreach (ChannelModel channelModel in ApplicationModel.MainContainer.Root.Channels)
            {
                expandedItem.Items.Add(channelModel);
            }
        }

        /// <summary>
        /// Click function when item is selected in tree view
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        void treeView_Selected(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the item container. For items generated from data, SelectedItem is
            // the model object rather than the container, so a throw-away TreeViewItem wrapping it
            // is created, letting itemSelected read the model from Header. The root item is itself
            // the selected object, so it passes through unchanged.
            TreeViewItem selectedItem = e.OriginalSource as TreeViewItem;
            if (this.treeView.SelectedItem != null)
            {
                if (this.treeView.SelectedItem != selectedItem)
                {
                    selectedItem = new TreeViewItem();
                    selectedItem.Header = treeView.SelectedItem;
                }
            }
            itemSelected(selectedItem);
        }

        private void itemSelected(TreeViewItem selectedItem)
        {
            // Maps the model type in the header to the matching *_SELECTED action. The root branch
            // is reached only when RootItem has a non-null header that is none of the three model
            // types.
            if (selectedItem.Header != null)
            {
                if (selectedItem.Header.GetType() == typeof(DeviceModel))
                {
                    DeviceModel device = (DeviceModel)selectedItem.Header;
                    NotifyObservers(ApplicationModel.Actions.DEVICE_SELECTED, device);
                }
                else if (selectedItem.Header.GetType() == typeof(ChannelModel))
                {
                    ChannelModel channelModel = (ChannelModel)selectedItem.Header;
                    NotifyObservers(ApplicationModel.Actions.CHANNEL_SELECTED, channelModel);
                }
                else if (selectedItem.Header.GetType() == typeof(GroupModel))
                {
                    GroupModel groupModel = (GroupModel)selectedItem.Header;
                    NotifyObservers(ApplicationModel.Actions.GROUP_SELECTED, groupModel);
                }
                else if (RootItem == selectedItem)
                {
                    // Project selection carries no payload.
                    NotifyObservers(ApplicationModel.Actions.PROJECT_SELECTED, null);
                }
            }
        }

        /// <summary>
        /// Updates TreeView control
        /// </summary>
        public void updateTreeView()
        {
            // IsUpdating tells treeView_Collapsed that the coming collapse comes from this
            // refresh, so the models' IsExpanded flags are left alone. Only treeView_Collapsed
            // resets the flag.
            IsUpdating = true;
            //Remember selection
            object selectedItem = this.treeView.SelectedItem;
            //Collapse always
            RootItem.ItemsSource = null;
            // Collapsing and then expanding the root makes treeView_Expanded rebuild the channel
            // list from the current model. Channels and groups whose model IsExpanded is still
            // true can then be reopened from that state.
            RootItem.IsExpanded = false;
            RootItem.IsExpanded = true;
            RootItem.ToolTip = "Root";

            // The project name box is refreshed along with the tree.
            projectNameBox.Text = ApplicationModel.MainProject.Name;
            // The selection remembered before the rebuild is put back by setting IsSelected on
            // that model object; a root or empty selection is not restored.
            if (selectedItem != null)
            {
                if (selectedItem.GetType() == typeof(DeviceModel))
                {
                    DeviceModel device = selectedItem as DeviceModel;
                    device.IsSelected = true;
                }
                else if (selectedItem.GetType() == typeof(GroupModel))
                {
                    GroupModel group = selectedItem as GroupModel;
                    group.IsSelected = true;
                }
                else if (selectedItem.GetType() == typeof(ChannelModel))
                {
                    ChannelModel channel = selectedItem as ChannelModel;
                    channel.IsSelected = true;
                }
            }
            
        }

        /// <summary>
        /// Entry point for doubleclick
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">mouse button event arguments</param>
        private void treeItem_DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // Only a true double click is handled; single clicks pass through, and so do clicks
            // with a count of three or more.
            if (e.ClickCount != 2) { return; }   
            e.Handled = true;

            if (treeView.SelectedItem != null)
            {
                if (treeView.SelectedItem.GetType() == typeof(DeviceModel))
                {
                    DeviceModel device = (DeviceModel)treeView.SelectedItem;
                    NotifyObservers(ApplicationModel.Actions.DEVICE_DOUBLECLICKED, device);
                }
                // This is a separate if rather than else-if, but a device fails every test in this
                // chain, so each selection type still sends at most one action.
                if (treeView.SelectedItem.GetType() == typeof(ChannelModel))
                {
                    ChannelModel channelModel = (ChannelModel)treeView.SelectedItem;
                    NotifyObservers(ApplicationModel.Actions.CHANNEL_DOUBLECLICKED, channelModel);
                }
                else if (treeView.SelectedItem.GetType() == typeof(GroupModel))
                {
                    GroupModel groupModel = (GroupModel)treeView.SelectedItem;
                    NotifyObservers(ApplicationModel.Actions.GROUP_DOUBLECLICKED, groupModel);
                }
                else if (treeView.SelectedItem == RootItem)
                {
                    // A root double click sends the root model rather than the TreeViewItem that
                    // is selected.
                    RootModel rootModel = ApplicationModel.MainContainer.Root;
                    NotifyObservers(ApplicationModel.Actions.ROOT_DOUBLECLICKED, rootModel);
                }
            }
        }

        /// <summary>
        /// Tree view item collapsed event handler
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event arguments</param>
        private void treeView_Collapsed(object sender, RoutedEventArgs e)
        {
            // A collapse made by the user clears IsExpanded on the model so later rebuilds keep
            // the item closed; during updateTreeView the flags are kept.
            if (!IsUpdating)
            {
                TreeViewItem collapsedItem = e.OriginalSource as TreeViewItem;
                // Exact-type checks again; a header of any other type, such as the root's, changes
                // no model flag.
                if (collapsedItem.Header.GetType() == typeof(ChannelModel))
                {
                    ((ChannelModel)collapsedItem.Header).IsExpanded = false;
                }
                else if (collapsedItem.Header.GetType() == typeof(GroupModel))
                {
                    ((GroupModel)collapsedItem.Header).IsExpanded = false;
                }
                else if (collapsedItem.Header.GetType() == typeof(DeviceModel))
                {
                    ((DeviceModel)collapsedItem.Header).IsExpanded = false;
                }
            }
            // Reset after any collapse, so the skip above covers only the first collapse after
            // updateTreeView set the flag.
            IsUpdating = false;
        }

        /// <summary>
        /// Eventhandler for key presses
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Key event arguments</param>
        private void treeView_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 is handled whether or not anything is selected, and the checks below still run
            // for the same key.
            if (e.Key == Key.F1)
            {
                NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
                e.Handled = true;
            }

            // Every shortcut below needs a selection; with nothing selected the method returns
            // here.
            object selectedItem = treeView.SelectedItem;
            if (selectedItem == null)
            {
                return;
            }
            // Only Delete checks CanEdit here; the cut, copy and paste shortcuts pass straight to
            // their handlers. Modifiers must be exactly Control, so for example Ctrl+Shift+C is
            // not treated as copy.
            if (e.Key == Key.Delete)
            {
                // As in the menu, the root is never deleted, and nothing is without edit rights.
                if (selectedItem == RootItem || !mainViewModel.CanEdit) { return; }
                Delete_Click(sender, e);    //Call event handler directly
                e.Handled = true;
            }else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
            {
                // The root cannot be copied or cut, but paste is allowed with the root selected,
                // in which case PasteClick sends the root item as the target.
                if (selectedItem == RootItem) { return; }
                CopyClick(sender, e);
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V)
            {
                PasteClick(sender, e);      //Call event handler directly
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.X)
            {
                if (selectedItem == RootItem) { return; }
                CutClick(sender, e);        //Call event handler directly
                e.Handled = true;
            }
        }

        /// <summary>
        /// Removes selected item and all its subitems from the observable tree
        /// </summary>
        /// <param name="tvi">tree to  be removed</param>
        private void RemoveTreeNode(TreeViewItem tvi)
        {
            // Asks for confirmation, using a localized prompt from resource 465 followed by the
            // item's text and a question mark. Choosing No leaves everything unchanged.
            if (MessageBoxResult.Yes == Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(465) + " " + tvi.Header.ToString() + "?",
                ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.Delete_confirm_title)))
            {
                // The project is marked modified before the removal, whatever the header type is.
                ApplicationModel.IsModified = true;
                if (tvi.Header.GetType() == typeof(ChannelModel))
                {
                    // The header's exact type selects which container removal is used; a header
                    // that matches none of the three types removes nothing.
                    ApplicationModel.MainContainer.RemoveChannel((ChannelModel)tvi.Header);
                }
                else if (tvi.Header.GetType() == typeof(GroupModel))
                {
                    ApplicationModel.MainContainer.RemoveGroup((GroupModel)tvi.Header);
                }
                else if (tvi.Header.GetType() == typeof(DeviceModel))
                {
                    ApplicationModel.MainContainer.RemoveDevice((DeviceModel)tvi.Header);
                }
                // Observers are told to refresh after the container has changed.
                NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
                // The removed model goes onto the undo stack as a one-item list with the Delete
                // action, so ApplicationModel.Undo can restore it.
                ApplicationModel.AddUndoObject(new UndoObject( new List<Object>{tvi.Header}, Actions.Delete));
            }
        }

        /// <summary>
        /// Selects device item
        /// </summary>
        /// <param name="device">device to be selected</param>
        public void TryToSelectDevice(DeviceModel device)
        {
            try
            {
                // The device's channel and, if it has one, its group are marked expanded before
                // the device is marked selected. A device in channel "C1" and group "G1" sets C1
                // and G1 expanded and then the device selected.
                ChannelModel cm = ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName);
                GroupModel gm = null;
                // If no channel has the device's ChannelName, this call throws, the catch ends the
                // method, and the device is not selected.
                if (ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).ContainsGroup(device.GroupName))
                {
                    gm = ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).GetGroup(device.GroupName);
                }
                if (cm != null)
                {
                    cm.IsExpanded = true;
                }
                if (gm != null)
                {
                    gm.IsExpanded = true;
                }
                // Selection is set on the model object, not on a TreeViewItem.
                device.IsSelected = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Selects group item
        /// </summary>
        /// <param name="group">Group to be selected</param>
        public void TryToSelectGroup(GroupModel group)
        {
            try
            {
                // Only the channel needs expanding, since groups sit directly under channels.
                ChannelModel cm = ApplicationModel.MainContainer.Root.GetChannel(group.ChannelName);
                if (cm != null)
                {
                    cm.IsExpanded = true;
                }
                group.IsSelected = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Selects channel item
        /// </summary>
        /// <param name="channel">Channe to be selected</param>
        public void TryToSelectChannel(ChannelModel channel)
        {
            try
            {
                // A channel is marked selected and then expanded; a null argument throws inside
                // the try and nothing happens.
                channel.IsSelected = true;
                channel.IsExpanded = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the item is dropped onto the tree view
        /// </summary>
        /// <param name="sender">object that sender the event</param>
        /// <param name="e">drag event args</param>
        private void treeView_Drop(object sender, DragEventArgs e)
        {
            // The handler is attached to tree items, so sender is the item the data was dropped
            // on.
            TreeViewItem target = ((TreeViewItem)sender);
            // Clears the dark-gray highlight set by treeView_DragOver.
            target.Background = Brushes.White;
            e.Handled = true;
            // The effect is worked out again at drop time from the same rules as during the drag,
            // so only a drop that passes CanLoadData is acted on.
            MakeDropEffect(target, e);

            // The drop is acted on only when the effect is Copy and the target has a model header.
            if (e.Effects == DragDropEffects.Copy && target != null && target.Header!=null)
            {
                DragDropDataModel dragDropdata = CreateDragDropDataModel(target, e.Data);
                NotifyObservers(ApplicationModel.Actions.ITEMS_DROPPED, dragDropdata);
                // Observers handle the actual insertion through ITEMS_DROPPED; the tree is then
                // rebuilt to show the result.
                updateTreeView();
            }
        }

        private DragDropDataModel CreateDragDropDataModel(TreeViewItem targetTreeViewItem, IDataObject sourceData)
        {
            //get dragged data
            Object data = null;
            // An array of BaseItem is taken when present; otherwise a list of copy-paste models is
            // used; if neither format is present, Data stays null.
            if (sourceData.GetDataPresent(typeof(BaseItem[])))
            {
                data = (BaseItem[])sourceData.GetData(typeof(BaseItem[]));
            }
            else if (sourceData.GetDataPresent(typeof(List<ICopyPasteDraggable>)))
            {
                data = (List<ICopyPasteDraggable>)sourceData.GetData(typeof(List<ICopyPasteDraggable>));
            }
            DragDropDataModel dragDropdata = null;

            //Create new DragDropDataModel based of target node and dragged date.
            if (targetTreeViewItem.Header.GetType() == typeof(DeviceModel))
            {
                // The target is the model shown by the item, chosen by exact header type.
                dragDropdata = new DragDropDataModel()
                {
                    Target = (DeviceModel)targetTreeViewItem.Header,
                    Data = data
                };
            }
            else if (targetTreeViewItem.Header.GetType() == typeof(GroupModel))
            {
                dragDropdata = new DragDropDataModel()
                {
                    Target = (GroupModel)targetTreeViewItem.Header,
                    Data = data
                };
            }
            else if (targetTreeViewItem.Header.GetType() == typeof(ChannelModel))
            {
                dragDropdata = new DragDropDataModel()
                {
                    Target = (ChannelModel)targetTreeViewItem.Header,
                    Data = data
                };
            }
            else if (targetTreeViewItem == RootItem)
            {
                // A drop on the root item targets the root model rather than the TreeViewItem.
                dragDropdata = new DragDropDataModel()
                {
                    Target = ApplicationModel.MainContainer.Root,
                    Data = data
                };
            }

            // Null when the target matches no branch.
            return dragDropdata;
        }

        /// <summary>
        /// Things to do when drag is over tree view
        /// </summary>
        /// <param name="sender">object that sender the event</param>
        /// <param name="e">drag event args</param>
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            TreeViewItem target = ((TreeViewItem)sender);
            // Highlights the item under the cursor; treeView_Drop and treeView_DragLeave set it
            // back to white.
            target.Background = Brushes.DarkGray;
            e.Handled = true;

            // The effect is recomputed on every drag-over so the cursor shows whether this item
            // accepts the data.
            MakeDropEffect(target, e);
        }

        /// <summary>
        /// Things to do when drag leaves tree view
        /// </summary>
        /// <param name="sender">object that sender the event</param>
        /// <param name="e">drag event args</param>
        private void treeView_DragLeave(object sender, DragEventArgs e)
        {
            ((TreeViewItem)sender).Background = Brushes.White;
            // Marks the event handled so a parent item does not act on it too.
            e.Handled = true;
        }

        /// <summary>
        /// Drop effect creation
        /// </summary>
        /// <param name="target">target element</param>
        /// <param name="e">events arguments</param>
        private void MakeDropEffect(TreeViewItem target, DragEventArgs e)
        {

            // Only Copy or None is ever offered, so a move effect never occurs here.
            if (!CanLoadData(target, e.Data))
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.Copy;
            }

        }

        /// <summary>
        /// Checks if target node can recieve data
        /// </summary>
        /// <param name="target">target tree item</param>
        /// <param name="source">source dragged data</param>
        /// <returns></returns>
        private bool CanLoadData(TreeViewItem targetTreeViewItem, IDataObject source)
        {
            // Without edit rights nothing is accepted anywhere.
            if(!mainViewModel.CanEdit)
            {
                return false;
            }
            // The dragged data is turned into a bit mask of content types. Each target then tests
            // the bits it accepts, so a mixed drag is accepted when any one part fits.
            byte dragDataContentType = GetDraggedDataContentType(source);

            // Example: dragging a channel and a device together gives 0x01 | 0x04 = 0x05. On a
            // group, 0x05 & 0x04 = 0x04 is accepted; on a device, 0x05 & 0x08 = 0 is rejected.
            if (targetTreeViewItem.Header.GetType() == typeof(DeviceModel))
            {
                //device can only recieve tags
                if ((dragDataContentType & ContentTypeTag) == ContentTypeTag) { return true; }
            }
            else if (targetTreeViewItem.Header.GetType() == typeof(GroupModel))
            {
                //group can only recieve devices
                if ((dragDataContentType & ContentTypeDevice) == ContentTypeDevice) { return true; }
            }
            else if (targetTreeViewItem.Header.GetType() == typeof(ChannelModel))
            {
                //channel can recieve groups and devices
                if ((dragDataContentType & ContentTypeGroup) == ContentTypeGroup) { return true; }
                // A channel accepts either groups or devices, so 0x02, 0x04 and 0x06 all pass.
                if ((dragDataContentType & ContentTypeDevice) == ContentTypeDevice) { return true; }
            }

            else if (targetTreeViewItem == RootItem)
            {
                //root can only recieve channels            
                if ((dragDataContentType & ContentTypeChannel) == ContentTypeChannel) { return true; }
            }
            // Empty data gives a mask of 0x00, which reaches this return for every target.
            return false;
        }

        /// <summary>
        /// Gets content types that are available from dragged data
        /// </summary>
        /// <param name="source">source data</param>
        /// <returns>One byte task of Content types</returns>
        private byte GetDraggedDataContentType(IDataObject source)
        {
            byte draggedItemContentType = 0x00;
            // The list of copy-paste models is checked first. Because "is" is used, subclasses set
            // bits too, unlike the exact-type comparisons used elsewhere in this class.
            if (source.GetDataPresent(typeof(List<ICopyPasteDraggable>)))
            {
                List<ICopyPasteDraggable> dragables = (List<ICopyPasteDraggable>)source.GetData(typeof(List<ICopyPasteDraggable>));
                foreach (ICopyPasteDraggable ob in dragables)
                {
                    // One item can only set the bit for its own type, but a list can set several;
                    // for example, a device plus a tag gives 0x04 | 0x08 = 0x0C.
                    if (ob is ChannelModel) { draggedItemContentType |= ContentTypeChannel; }
                    if (ob is GroupModel) { draggedItemContentType |= ContentTypeGroup; }
                    if (ob is DeviceModel) { draggedItemContentType |= ContentTypeDevice; }
                    if (ob is TagModel) { draggedItemContentType |= ContentTypeTag; }
                }
            }
            else if (source.GetDataPresent(typeof(BaseItem[])))
            {
                // Items from the other drag source are mapped onto tree content types; other
                // BaseItem kinds add no bit.
                BaseItem[] items = (BaseItem[])source.GetData(typeof(BaseItem[]));
                foreach (BaseItem bi in items)
                {
                    // A GatewayItem counts as a channel and a MeterItem as a device, so gateways
                    // can be dropped on the root and meters on channels or groups.
                    if (bi is GatewayItem) { draggedItemContentType |= ContentTypeChannel; }
                    if (bi is MeterItem) { draggedItemContentType |= ContentTypeDevice; }
                }
            }

            // Bits can be combined, and zero means nothing recognised.
            return draggedItemContentType;
        }

        private void treeViewItemCTMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            TreeViewItem tvsender = sender as TreeViewItem;
            // Opening a menu on another item clears the root's selection, so the root does not
            // stay selected alongside the item being right-clicked.
            if (tvsender != null && tvsender != RootItem)
            {
                RootItem.IsSelected = false;
            }
            if (tvsender != null && tvsender.Header != null)
            {
                // The menu is rebuilt each time it opens, so the enabled states reflect the
                // current CanEdit value and clipboard contents. Items that edit the project are
                // disabled without edit rights, while save template, copy and properties stay
                // enabled.
                MenuItem addChannelMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.add_channel), AddChannelMI_Click, mainViewModel.CanEdit);              
                MenuItem addGroupMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.Groups_add), AddGroupMI_Click, mainViewModel.CanEdit);
                MenuItem addDeviceMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.add_device), AddDeviceMI_Click, mainViewModel.CanEdit);
                MenuItem addTagMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.add_tag), AddTagMI_Click, mainViewModel.CanEdit);
                MenuItem deleteMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.Del), Delete_Click, mainViewModel.CanEdit);
                MenuItem saveTemplMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.OtherActions_SaveTemplate), saveTemplClick);
                MenuItem copyMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.OtherActions_Copy), CopyClick);
                // Paste also needs something in ApplicationModel.ObjectsToCopy.
                MenuItem pasteMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.OtherActions_Paste),PasteClick, (ApplicationModel.ObjectsToCopy.Count != 0 && mainViewModel.CanEdit));
                MenuItem cutMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.OtherActions_Cut), CutClick, mainViewModel.CanEdit);
                MenuItem importTemplMI = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.OtherActions_ImportTemplate), ImportTplClick_Click, mainViewModel.CanEdit);
                MenuItem propertiesMenuItem = CreateMenuItem(ResourceLanguageHandler.GetValue((int)SeverityDescriptions.RESOURCE_ID.propertiesMenuLabel), propertiesMI_Click);                

                ContextMenu contextMenu = new ContextMenu();
                // The root's menu ends up as Add channel, Paste, a separator and Properties;
                // removing the delete item from the still-empty menu changes nothing.
                if (tvsender == RootItem)
                {
                    contextMenu.Items.Remove(deleteMenuItem);

                    contextMenu.Items.Insert(0, pasteMenuItem);
                    contextMenu.Items.Insert(0, addChannelMenuItem);
                }
                else
                {
                    // Every non-root item gets Cut, Copy, Paste and Delete; an item of any other
                    // type gets only these plus the properties part added after this block.
                    contextMenu.Items.Add(cutMenuItem);
                    contextMenu.Items.Add(copyMenuItem);
                    contextMenu.Items.Add(pasteMenuItem);
                    contextMenu.Items.Add(deleteMenuItem);
                    // Channel and group menus become Add channel, Add group, Add device, a
                    // separator, the four edit commands, a separator, Import template, a separator
                    // and Properties.
                    if(tvsender.Header.GetType() == typeof(ChannelModel) || tvsender.Header.GetType() == typeof(GroupModel))
                    {
                        contextMenu.Items.Insert(0, addChannelMenuItem);
                        contextMenu.Items.Insert(1, addGroupMenuItem);
                        contextMenu.Items.Insert(2, addDeviceMenuItem);
                        contextMenu.Items.Insert(3, new Separator());
                        contextMenu.Items.Add(new Separator());                        
                        contextMenu.Items.Add(importTemplMI);
                    }
                    else if (tvsender.Header.GetType() == typeof(DeviceModel))
                    {
                        // Device menus also get Add tag and end with Save template instead of
                        // Import template.
                        contextMenu.Items.Insert(0, addChannelMenuItem);
                        contextMenu.Items.Insert(1, addGroupMenuItem);
                        contextMenu.Items.Insert(2, addDeviceMenuItem);
                        contextMenu.Items.Insert(3, addTagMenuItem);
                        contextMenu.Items.Insert(4, new Separator());
                        contextMenu.Items.Add(new Separator());
                        contextMenu.Items.Add(saveTemplMenuItem);
                    }   
                }
                // The properties entry is last on every menu.
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(propertiesMenuItem);
               
                // Handling the event stops WPF from opening any other context menu, and this menu
                // is opened by hand instead.
                e.Handled = true;
                tvsender.ContextMenu = contextMenu;
                tvsender.ContextMenu.IsOpen = true;
                // Selecting the right-clicked item means the menu handlers, which all read
                // treeView.SelectedItem, act on that item.
                tvsender.IsSelected = true;
            }
        }
        
        private static MenuItem CreateMenuItem(string header, RoutedEventHandler handler, bool enabled = true)
        {
            // Each menu item has one click handler, and items are enabled unless told otherwise.
            MenuItem item = new MenuItem { Header = header };
            item.Click += handler;
            item.IsEnabled = enabled;
            return item;
        }

        /// <summary>
        /// Copy current selection
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event arguments</param>
        private void CopyClick(object sender, RoutedEventArgs e)
        {
            // The clipboard list always holds exactly one entry, the selection cast to
            // ICopyPasteDraggable. The keyboard handler and the root's menu keep the root item
            // from reaching here.
            List<ICopyPasteDraggable>  listOfObjectsToCopy = new List<ICopyPasteDraggable>
            {
                treeView.SelectedItem as ICopyPasteDraggable
            };
            NotifyObservers(ApplicationModel.Actions.COPY, listOfObjectsToCopy);
        }

        /// <summary>
        /// Paste current copy buffer
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event arguments</param>
        private void PasteClick(object sender, RoutedEventArgs e)
        {
            // Observers read the payload by position: selection, channel, group, device. With a
            // device selected it is [device, its channel, its group or null, device]; with a
            // channel, [channel, channel, null, null]; with the root, [root item, null, null,
            // null].
            object[] args = new object[4];
            args[0] = treeView.SelectedItem;
            args[1] = GetSelectedChannel();
            args[2] = GetSelectedGroup();
            args[3] = GetSelectedDevice();
            NotifyObservers(ApplicationModel.Actions.PASTE, args);
        }

        /// <summary>
        ///  Cut current selection
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event arguments</param>
        private void CutClick(object sender, RoutedEventArgs e)
        {            
            // Sends the same single-item list as copy, but with the CUT action.
            List<ICopyPasteDraggable> listOfObjectsToCopy = new List<ICopyPasteDraggable>
            {
                treeView.SelectedItem as ICopyPasteDraggable
            };
            NotifyObservers(ApplicationModel.Actions.CUT, listOfObjectsToCopy);
        }

        /// <summary>
        /// Adding chanel event handler
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        private void AddChannelMI_Click(object sender, RoutedEventArgs e)
        {
            // These add commands send no payload; this control passes no target with them.
            NotifyObservers(ApplicationModel.Actions.NEW_CHANNEL, null);
        }

        /// <summary>
        /// Adding group event handler
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        private void AddGroupMI_Click(object sender, RoutedEventArgs e)
        {
            NotifyObservers(ApplicationModel.Actions.NEW_GROUP, null);
        }

        /// <summary>
        /// Adding device event handler
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        private void AddDeviceMI_Click(object sender, RoutedEventArgs e)
        {
            NotifyObservers(ApplicationModel.Actions.NEW_DEVICE, null);
        }

        /// <summary>
        /// Adding tag event handler
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        private void AddTagMI_Click(object sender, RoutedEventArgs e)
        {
            NotifyObservers(ApplicationModel.Actions.NEW_TAG, null);
        }


        /// <summary>
        /// Removes the selected node from the observable tree
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // RemoveTreeNode reads only Header, so the selected model is wrapped in a temporary
            // TreeViewItem that is never added to the tree.
            TreeViewItem tvi = new TreeViewItem();
            tvi.Header = treeView.SelectedItem;
            RemoveTreeNode(tvi);
        }

        /// <summary>
        /// Saving selected node as a template
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        private void saveTemplClick(object sender, RoutedEventArgs e)
        {
            // The cast assumes a device is selected, which is the only menu that offers Save
            // template.
            MeterTemplateWindow myWindow = new MeterTemplateWindow(false, null, null, (DeviceModel)treeView.SelectedItem);
            myWindow.Owner = MainWindow.Instance;
            // The window gets this control's observers so its own notifications reach the same
            // listeners.
            foreach (IObserver obs in observers)
            {
                myWindow.AddObserver(obs);
            }
            // Shown modally, so this handler returns only after the template window closes.
            myWindow.ShowDialog();
        }

        private void ImportTplClick_Click(object sender, RoutedEventArgs e)
        {
            // The payload is [channel, group]: for a selected channel the group entry is null, and
            // for a device it is the device's group.
            object[] args = new object[2];
            args[0] = GetSelectedChannel();
            args[1] = GetSelectedGroup();
            NotifyObservers(ApplicationModel.Actions.LOAD_TEMPLATE, args);
        }

        /// <summary>
        /// Showing property window
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">routed event arguments</param>
        private void propertiesMI_Click(object sender, RoutedEventArgs e)
        {
            // Properties reuse the *_DOUBLECLICKED actions with the same dispatch as
            // treeItem_DoubleClicked, so both gestures lead to the same response.
            if (treeView.SelectedItem != null)
            {
                if (treeView.SelectedItem.GetType() == typeof(DeviceModel))
                {
                    DeviceModel device = (DeviceModel)treeView.SelectedItem;
                    NotifyObservers(ApplicationModel.Actions.DEVICE_DOUBLECLICKED, device);
                }
                if (treeView.SelectedItem.GetType() == typeof(ChannelModel))
                {
                    ChannelModel channelModel = (ChannelModel)treeView.SelectedItem;
                    NotifyObservers(ApplicationModel.Actions.CHANNEL_DOUBLECLICKED, channelModel);
                }
                else if (treeView.SelectedItem.GetType() == typeof(GroupModel))
                {
                    GroupModel groupModel = (GroupModel)treeView.SelectedItem;
                    NotifyObservers(ApplicationModel.Actions.GROUP_DOUBLECLICKED, groupModel);
                }
                else if (treeView.SelectedItem == RootItem)
                {
                    RootModel rootModel = ApplicationModel.MainContainer.Root;
                    NotifyObservers(ApplicationModel.Actions.ROOT_DOUBLECLICKED, rootModel);
                }
            }
        }
 
        /// <summary>
        /// Key event handler for view
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Key event args</param>
        private void DockableContent_KeyDown(object sender, KeyEventArgs e)
        {
            // Undo and redo work on ApplicationModel's stacks, which RemoveTreeNode fills for
            // deletes, and are followed by UPDATE_VIEW so the tree is redrawn.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Z)
            {
                ApplicationModel.Undo();
                NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Y)
            {
                ApplicationModel.Redo();
                NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
                e.Handled = true;
            }
        }

        private void TreeItem_Unselected(object sender, RoutedEventArgs e)
        {
            // treeView.SelectedItem is read when the event fires, and IsSelected is cleared on
            // that model object; exact types only, so the root and other types are left alone.
            object selectedItem = treeView.SelectedItem;
            if (selectedItem != null)
            {
                if (selectedItem.GetType() == typeof(DeviceModel))
                {
                    DeviceModel device = selectedItem as DeviceModel;
                    device.IsSelected = false;
                }
                else if (selectedItem.GetType() == typeof(GroupModel))
                {
                    GroupModel group = selectedItem as GroupModel;
                    group.IsSelected = false;
                }
                else if (selectedItem.GetType() == typeof(ChannelModel))
                {
                    ChannelModel channel = selectedItem as ChannelModel;
                    channel.IsSelected = false;
                }
            }
        }
    }
}
