/*
 * Shows the tags of one device in a sortable grid and passes user actions either to local handlers
 * or to observers, via NotifyObservers with an ApplicationModel action. ListTagsOnDevice sets
 * ActiveDevice and calls UpdateList, which copies the device's tags, sorts them by currentSorting,
 * optionally puts statistic tags on top, numbers them and rebinds the list while keeping the
 * selection. UpdateList then refreshes the quick-write toolbar state on the main view model.
 * Header clicks change currentSorting and rebuild the list. Two mouse flags decide when a drag may
 * start and stop a header double-click from opening tag properties. Delete, cut and paste check
 * mainViewModel.CanEdit, and deletions add one undo step per confirmed batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MbusOpcServerInterface.Model;
using MbusOpcServerInterface.Interfaces;
using MbusOpcServerInterface.Views;
using Velnoza.Wpf.Localization;
using MbusOpcServerInterface.Wpf.Controls;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for TagWindow.xaml
    /// </summary>
    public partial class TagWindow : ObservableUserControl, IDockPanelControl
    {
        #region Private Fields

        /// <summary>
        /// Shared with the main window: it supplies CanEdit and the monitor tag reader, and
        /// receives the quick-write toolbar state from UpdateQuickWriteStatus.
        /// </summary>
        private readonly VmMainWindow mainViewModel;
        /// <summary>
        /// Alias to the list view created by the XAML, assigned in the constructor; every method
        /// here goes through this field, so it must be set before any of them runs.
        /// </summary>
        public MyListView TagPropertiesList;

        /// <summary>
        /// Set by a list mouse down; cleared by left-button up, GridMouseDown, a header
        /// double-click, or once a drag has started. PreviewMouseMove starts a drag only while this
        /// is true, so one press starts at most one drag.
        /// </summary>
        private bool MouseCurrentlyPressed = false;

        /// <summary>
        /// Sort keys used by UpdateList; GridHeaderClick maps column indexes 0 to 4 and 8 onto
        /// these values.
        /// </summary>
        private enum TagSort
        {
            BY_NAME = 0,
            BY_DATARECORD,
            BY_TAGTYPE,
            BY_DATATYPE,
            BY_DESCRIPTION,
            BY_REGISTER
        }

        /// <summary>
        /// Kept across UpdateList calls, so switching to another device keeps the chosen order.
        /// </summary>
        private TagSort currentSorting = TagSort.BY_NAME;
        /// <summary>
        /// Set by a header double-click and reset by the next list double-click, which is then
        /// ignored.
        /// </summary>
        private bool mouseClickOnHeader = false;

        #endregion //Private Fields

        #region Construction

        /// <summary>
        /// InitializeComponent must run before TagPropertiesListView is aliased. Instance is
        /// overwritten on every construction, so it refers to the last TagWindow created.
        /// </summary>
        public TagWindow(VmMainWindow mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            InitializeComponent();
            Instance = this;

            TagPropertiesList = this.TagPropertiesListView;

            // Resource 1004 is the title used when no device is active; updateLanguage uses the
            // same id for that case.
            Title = ResourceLanguageHandler.GetValue(1004);
        }
        #endregion

        #region Static
        public static TagWindow Instance { get; set; }
        /// <summary>
        /// Help id sent with SHOW_HELP when F1 is pressed.
        /// </summary>
        private String helpid = "HM_Welcome";
        #endregion// Fields

        #region Properties

        /// <summary>
        /// Device that tags are listed
        /// </summary>
        public DeviceModel ActiveDevice { get; set; }

        /// <summary>
        /// Auto-property assigned by the constructor, ListTagsOnDevice and updateLanguage; the
        /// setter itself raises no change notification.
        /// </summary>
        public string Title { get; set; }

        #endregion  //Properties

        #region Methods
        /// <summary>
        /// Clears the list of tags in the project view
        /// </summary>
        public void ClearTagWin()
        {
            // With ActiveDevice null, a later UpdateList does nothing, so the list stays empty
            // until ListTagsOnDevice runs. Title is not reset here.
            ActiveDevice = null;
            TagPropertiesList.ItemsSource = null;
        }

        /// <summary>
        /// Update language on Gridview header
        /// </summary>
        public void updateLanguage()
        {
            // Headers are set by position, so this order must match the column order in the XAML:
            // 0 name through 12 time stamp. GridHeaderClick and UpdateModbusColumn also rely on
            // these positions, with 8 being the register column.
            GridView tagPropertiesListView = (GridView)TagPropertiesList.View;
            tagPropertiesListView.Columns[0].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_TagName);
            tagPropertiesListView.Columns[1].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_DataRecord);
            tagPropertiesListView.Columns[2].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_TagType);
            tagPropertiesListView.Columns[3].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_DataType);
            tagPropertiesListView.Columns[4].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_Description);
            tagPropertiesListView.Columns[5].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_LowLimit);
            tagPropertiesListView.Columns[6].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_HighLimit);
            tagPropertiesListView.Columns[7].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_Factor);
            tagPropertiesListView.Columns[8].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_Register);
            tagPropertiesListView.Columns[9].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_Write);
            tagPropertiesListView.Columns[10].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_Value);
            tagPropertiesListView.Columns[11].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_Quality);
            tagPropertiesListView.Columns[12].Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_TimeStamp);

            // Title becomes the text of resource 1000, a space and the device name, or resource
            // 1004 when no device is active.
            if (ActiveDevice != null)
            {
                Title = ResourceLanguageHandler.GetValue(1000) + " " + ActiveDevice.DeviceName;
            }
            else
            {
                Title = ResourceLanguageHandler.GetValue(1004);
            }
        }

        /// <summary>
        /// Updates list when device is selected. Tab is to be changed to Tagging Tab.
        /// </summary>
        /// <param name="device">Device that was selected updated in gui</param>
        public void ListTagsOnDevice(DeviceModel device)
        {
            // A null device is accepted: UpdateList then leaves the previous items bound, and
            // Title is left unchanged.
            ActiveDevice = device;
            UpdateList();

            if (ActiveDevice != null)
            {
                Title = ResourceLanguageHandler.GetValue(1000) + " " + ActiveDevice.DeviceName;
            }
        }

        /// <summary>
        /// Update list view with tags
        /// </summary>
        public void UpdateList()
        {
            // Any exception while building the list is swallowed, and the earlier items stay
            // bound.
            try
            {
                if (ActiveDevice != null)
                {
                    // Register column width is set to match the project type before the list is
                    // rebound.
                    UpdateModbusColumn();
                    // Sorting a copy leaves the order of the device's own Tags collection
                    // untouched, and a new list object is bound on each call.
                    List<TagModel> tags = new List<TagModel>();
                    foreach (TagModel td in ActiveDevice.Tags)
                    {
                        tags.Add(td);
                    }

                    // Every TagSort value has a case, so the default branch is not reached with
                    // the current enum.
                    switch (currentSorting)
                    {
                        case TagSort.BY_NAME:
                            tags.Sort(new TagModel.NameComparer());
                            break;
                        case TagSort.BY_DATARECORD:
                            tags.Sort(new TagModel.DatarecordComparer());
                            break;
                        case TagSort.BY_TAGTYPE:
                            tags.Sort(new TagModel.TagTypeComparer());
                            break;
                        case TagSort.BY_DATATYPE:
                            tags.Sort(new TagModel.DataTypeComparer());
                            break;
                        case TagSort.BY_DESCRIPTION:
                            tags.Sort(new TagModel.DescriptionComparer());
                            break;
                        case TagSort.BY_REGISTER:
                            tags.Sort(new TagModel.RegisterComparer());
                            break;
                        default:
                            break;

                    }

                    // Statistic tags are placed above the sorted tags and are not sorted
                    // themselves. Inserting each at index 0 reverses them: A, B, C from
                    // GetStatisticTags are shown as C, B, A.
                    if (ApplicationModel.DisplayStatTags)
                    {
                        List<TagModel> statTags = ActiveDevice.GetStatisticTags();
                        foreach (TagModel td in statTags)
                        {
                            tags.Insert(0, td);
                        }
                    }

                    // Numbering from 1 follows the displayed order, statistic tags included. With
                    // 2 statistic tags and 3 regular tags, the statistic tags get 1 and 2 and the
                    // regular tags 3 to 5.
                    int index = 1;
                    foreach (TagModel t in tags)
                    {
                        t.ListIndex = index++;
                    }

                    // The selection is read before ItemsSource is replaced. It is restored by
                    // reference, so it returns only if the same TagModel object is in the new
                    // list.
                    TagModel select = TagPropertiesList.SelectedItem as TagModel;
                    TagPropertiesList.ItemsSource = tags;
                    if (select != null)
                    {
                        TagPropertiesList.SelectedItem = select;
                    }
                    // The selection may have changed, so the toolbar state is refreshed.
                    UpdateQuickWriteStatus();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Event for double clicking on a tag. This starts the tag properties window. Tags are also tieö for viewing
        /// and writing purposes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagPropertiesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The header flag is reset after every list double-click, whether or not it triggered
            // the action.
            if (mouseClickOnHeader == false && this.TagPropertiesList.SelectedItem != null)
            {
                this.NotifyObservers(ApplicationModel.Actions.TAG_DOUBLECLICKED, this.TagPropertiesList.SelectedItem as TagModel);
            }
            mouseClickOnHeader = false;
        }

        /// <summary>
        /// Key down events which supports interaction with the window by the keyboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void TagPropertiesList_KeyDown(object sender, KeyEventArgs e)
        {
            //First check if the shortcuts should be enabled.
            if (this.TagPropertiesList.SelectedItems.Count == 0)
            {
                // Delete, copy and cut need a selection. Paste, undo and redo are handled in
                // DockableContent_KeyDown, so they work with nothing selected.
                return;
            }

            // Check if the key is the delete key.
            if (e.Key == Key.Delete)
            {
                // Unlike copy and cut, the Delete key is not marked as handled.
                DeleteSelected();
                return;
            }

            // Check for ctrl+c (copy)
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
            {
                // Modifiers must equal exactly Control, so Ctrl+Shift+C does not match.
                CopyClick(sender, e);
                e.Handled = true;
                return;
            }

            // Check for ctrl+x (cut)
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.X)
            {
                CutClick(sender, e);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Key down events which supports interaction with the window by the keyboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DockableContent_KeyDown(object sender, KeyEventArgs e)
        {

            // Check for ctrl+v (paste)
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V)
            {
                PasteClick(sender, e);
                e.Handled = true;
                return;
            }

            // Check for ctrl+Z (undo)
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Z)
            {
                // UPDATE_VIEW is sent after undo and redo so that observers redraw from the
                // restored model.
                ApplicationModel.Undo();
                NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
                e.Handled = true;
                return;
            }

            // Check for ctrl+Y (redo)
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Y)
            {
                ApplicationModel.Redo();
                NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
                e.Handled = true;
                return;
            }

            if(e.Key == Key.F1)
            {
                NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
                e.Handled = true;
            }
        }

        private void DeleteSelected()
        {
            // Without edit rights the delete is ignored silently, with no prompt.
            if (!mainViewModel.CanEdit)
            {
                return;
            }

            // Collects the removed tags so that a whole batch becomes one undo step.
            List<object> objectsToAddToUndo = new List<object>();
            // Delete the tags
            if (this.TagPropertiesList.SelectedItems.Count > 1)
            {
                // Prompt reads as DeleteTags1 text, the count, DeleteTags2 text and a question
                // mark, e.g. with 3 tags selected the count shown is 3.
                if (Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_TaggingEvent_DeleteTags1) + " " + this.TagPropertiesList.SelectedItems.Count.ToString() + " " + ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_TaggingEvent_DeleteTags2) + "?", ResourceLanguageHandler.GetValue(ResourceLanguageHandler.Tag_RemoveTag)) == (MessageBoxResult.Yes))
                {
                    foreach (TagModel td in TagPropertiesList.SelectedItems)
                    {
                        // Tags are removed from the device by TagName.
                        ActiveDevice.RemoveTag(td.TagName);
                        objectsToAddToUndo.Add(td);
                    }
                }

            }
            else
            {
                // Reached when exactly one item is selected; both callers make sure something is
                // selected.
                TagModel td = this.TagPropertiesList.SelectedItem as TagModel;
                if (MessageBoxResult.Yes == Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_TaggingEvent_DeleteTag) + " " + td.DisplayName + "?", ResourceLanguageHandler.GetValue(ResourceLanguageHandler.Tag_RemoveTag)))
                {
                    ActiveDevice.RemoveTag(td.TagName);
                    objectsToAddToUndo.Add(td);
                }
            }
            // A declined prompt changes nothing and leaves no undo step.
            if (objectsToAddToUndo.Count > 0)
            {
                ApplicationModel.IsModified = true;
                ApplicationModel.AddUndoObject(new UndoObject(objectsToAddToUndo, Actions.Delete));
            }
            // The list is rebuilt even if the prompt was declined.
            UpdateList();
        }

        private void TagPropertiesList_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focus moves to this control so its key handlers get the following key presses.
            this.Focus();

            MouseCurrentlyPressed = true;
        }

        /// <summary>
        /// Preview mouse moves drags the selected items in Taglist to dedicated area
        /// in the projectwindow, where it will be copied.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts on the first mouse move after a press while items are selected. Its
            // payload is the same ICopyPasteDraggable list used by copy and cut, offered only as a
            // copy.
            if (MouseCurrentlyPressed && TagPropertiesList.SelectedItems != null && TagPropertiesList.SelectedItems.Count != 0)
            {
                DragDrop.DoDragDrop(TagPropertiesList, GetSelectedItems(), DragDropEffects.Copy);
                // DoDragDrop returns after the drag ends; the flag is cleared then so further
                // moves do not start a new drag.
                MouseCurrentlyPressed = false;
            }
        }

        private void listView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MouseCurrentlyPressed = false;
        }

        private void GridMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse down here cancels any pending drag start.
            MouseCurrentlyPressed = false;
        }

        private void newTagClick(object sender, RoutedEventArgs e)
        {
            // Creating the tag is left to the observers.
            NotifyObservers(ApplicationModel.Actions.NEW_TAG, null);
        }

        /// <summary>
        /// Deletes one or multiple items from the tag-list view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteClick(object sender, RoutedEventArgs e)
        {
            DeleteSelected();
        }

        private void propertiesClick(object sender, RoutedEventArgs e)
        {
            // Unlike the double-click handler, this does not check the header flag; the menu
            // offers this item only when a tag is selected.
            this.NotifyObservers(ApplicationModel.Actions.TAG_DOUBLECLICKED, this.TagPropertiesList.SelectedItem as TagModel);
        }

        /// <summary>
        /// Contextmenu opens with different selections, paste and new menu item is always enabled. The others are enabled if an item
        /// is "marked" in the listview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagPropertiesListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // A new menu is built on each opening, so the enabled states reflect the current edit
            // rights, copy buffer and reader state.
            ContextMenu contextMenu = new ContextMenu();

            MenuItem menuItemNew = new MenuItem() { Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_ListView_NewTag), IsEnabled = mainViewModel.CanEdit };
            menuItemNew.Click += new RoutedEventHandler(newTagClick);

            MenuItem menuItemDelete = new MenuItem() { Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_ListView_DeleteTag), IsEnabled = mainViewModel.CanEdit };
            menuItemDelete.Click += new RoutedEventHandler(deleteClick);

            MenuItem menuItemProperties = new MenuItem();
            menuItemProperties.Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_ListView_TagProperties);
            menuItemProperties.Click += new RoutedEventHandler(propertiesClick);

            MenuItem menuItemCopy = new MenuItem();
            menuItemCopy.Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_ListView_CopyTag);
            menuItemCopy.Click += new RoutedEventHandler(this.CopyClick);

            // Paste is enabled only when editing is allowed and ApplicationModel.ObjectsToCopy
            // holds at least one object.
            MenuItem menuItemPaste = new MenuItem() { Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_ListView_PasteTag), IsEnabled = mainViewModel.CanEdit && ApplicationModel.ObjectsToCopy.Count > 0 };
            menuItemPaste.Click += new RoutedEventHandler(PasteClick);

            MenuItem menuItemCut = new MenuItem() { Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_ListView_CutTag), IsEnabled = mainViewModel.CanEdit };
            menuItemCut.Click += new RoutedEventHandler(this.CutClick);

            MenuItem menuItemWrite = new MenuItem();
            menuItemWrite.Header = ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_ListView_WriteTag);
            menuItemWrite.Click += new RoutedEventHandler(this.WriteClick);

            // Items shown for every opening: New, a separator and Paste.
            contextMenu.Items.Add(menuItemNew);
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(menuItemPaste);

            if (TagPropertiesList.SelectedItem != null)
            {
                TagModel tag = TagPropertiesList.SelectedItem as TagModel;
                if (!tag.IsStatisticTag)
                {
                    // Both are inserted at index 2, Cut second, so the order becomes New,
                    // separator, Cut, Copy, Paste, then Delete, Write, separator, Properties. A
                    // statistic tag gets only New, separator, Paste, Write.
                    contextMenu.Items.Insert(2, menuItemCopy);
                    contextMenu.Items.Insert(2, menuItemCut);
                    contextMenu.Items.Add(menuItemDelete);
                }
                contextMenu.Items.Add(menuItemWrite);
                if (!tag.IsStatisticTag)
                {
                    contextMenu.Items.Add(new Separator());
                    contextMenu.Items.Add(menuItemProperties);
                }

                // Write is enabled only when a monitor tag reader exists, is reading, and the tag
                // can be written.
                if (MainWindow.Instance.MonitorTagReader != null)
                {
                    if (tag.CanWrite && MainWindow.Instance.MonitorTagReader.IsReading)
                        menuItemWrite.IsEnabled = true;
                    else
                        menuItemWrite.IsEnabled = false;
                }
                else menuItemWrite.IsEnabled = false;
            }
            // The menu is attached and opened here by the handler itself.
            this.TagPropertiesList.ContextMenu = contextMenu;
            this.TagPropertiesList.ContextMenu.IsOpen = true;
        }

        public void WriteClick(object sender, RoutedEventArgs e)
        {
            // Only one WriteWindow at a time: if one is already open it gets focus and no new
            // window is created.
            foreach (Window w in Application.Current.Windows)
            {
                if (w.GetType() == typeof(WriteWindow))
                {
                    w.Focus();
                    return;
                }
            }

            WriteWindow writeWindow = new WriteWindow(TagPropertiesList.SelectedItem as TagModel);
            // ShowDialog is modal and blocks until the write window is closed.
            writeWindow.ShowDialog();
        }

        private void CopyClick(object sender, RoutedEventArgs e)
        {
            // Copy does not change the project, so it is not gated by CanEdit.
            this.NotifyObservers(ApplicationModel.Actions.COPY, this.GetSelectedItems());
        }

        private void PasteClick(object sender, RoutedEventArgs e)
        {
            if (mainViewModel.CanEdit)
            {
                // Four-slot argument array; only slot 0, the target device, is filled here, so
                // pasted objects go to the active device.
                object[] pasteArguments = new object[4];
                pasteArguments[0] = ActiveDevice;
                this.NotifyObservers(ApplicationModel.Actions.PASTE, pasteArguments);
            }
        }

        private void CutClick(object sender, RoutedEventArgs e)
        {
            if (mainViewModel.CanEdit)
            {
                this.NotifyObservers(ApplicationModel.Actions.CUT, this.GetSelectedItems());
            }
        }

        /// <summary>
        /// Returns a list of selected items (Tags) for use in copy cut etc. 
        /// </summary>
        /// <returns></returns>
        public List<ICopyPasteDraggable> GetSelectedItems()
        {
            // OfType drops null items and items that do not implement ICopyPasteDraggable; ToList
            // returns a new snapshot of the selection.
            return TagPropertiesList.SelectedItems.OfType<ICopyPasteDraggable>().ToList();
        }

        private void DockableContent_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Focus passes to the hosting parent; any exception raised here is ignored.
                if (Parent != null)
                    (Parent as Control).Focus();
            }
            catch
            {
            }
        }

        private void TagPropertiesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Read-only statistic tags cannot stay selected, while writable ones can. They are
            // collected first because removing from SelectedItems while iterating it would break
            // the enumeration.
            List<TagModel> statTagsToRemove = new List<TagModel>();
            foreach (TagModel td in this.TagPropertiesList.SelectedItems)
            {
                if (td.IsStatisticTag && !td.CanWrite)
                {
                    statTagsToRemove.Add(td);
                }
            }

            foreach (TagModel td in statTagsToRemove)
            {
                this.TagPropertiesList.SelectedItems.Remove(td);
            }

            // Refreshed after the filtering so the toolbar shows the remaining selection.
            UpdateQuickWriteStatus();
        }

        public void UpdateQuickWriteStatus()
        {
            // SelectedItem is the first selected item, so with several selected the toolbar shows
            // the first.
            TagModel td = TagPropertiesList.SelectedItem as TagModel;
            if (td != null)
            {
                mainViewModel.QuickWriteItem = td.DisplayName;
                mainViewModel.QuickWriteDataType = td.ViewDataType;
                // The toolbar is visible only when the registry setting QuickWrite equals 1.
                mainViewModel.IsQuickWriteToolbarVisible = RegistrySettings.Instance.QuickWrite == 1;

                if (mainViewModel.MainWindow.MonitorTagReader != null)
                {
                    // Same condition as for the Write item in the context menu.
                    mainViewModel.IsQuickWriteEnabled = td.CanWrite && mainViewModel.MainWindow.MonitorTagReader.IsReading;
                }
                else
                {
                    mainViewModel.IsQuickWriteEnabled = false;
                }
            }
            else
            {
                // With no selection the texts are cleared and the toolbar is hidden;
                // IsQuickWriteEnabled keeps its last value.
                mainViewModel.QuickWriteItem = string.Empty;
                mainViewModel.QuickWriteDataType = string.Empty;
                mainViewModel.IsQuickWriteToolbarVisible = false;
            }
        }

        public void UpdateModbusColumn()
        {
            GridView tagPropertiesListView = (GridView)TagPropertiesList.View;
            // Column 8 is the register column: 100 wide for Modbus projects, otherwise width 0
            // hides it while keeping the column indexes unchanged.
            if (ApplicationModel.MainProject.IsModBus)
            {
                tagPropertiesListView.Columns[8].Width = 100;
            }
            else
            {                
                tagPropertiesListView.Columns[8].Width = 0;
            }
        }

        /// <summary>
        /// Shortcut (On LeftClick) for sorting the gridview when user clicks in header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GridHeaderClick(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.GridViewColumnHeader headerClicked =
                     (System.Windows.Controls.GridViewColumnHeader)sender;
            // IndexOf returns -1 when the header belongs to no column; that case skips the switch
            // and still rebuilds the list.
            int index = ((GridView)TagPropertiesList.View).Columns.IndexOf(headerClicked.Column);

            // Shortcuts for sorting grid, or update if sort is the same
            if (index != -1)
            {
                // Sorting is only one way, with no toggle: clicking the current sort column
                // returns without a rebuild, and columns 5 to 7 and 9 to 12 are ignored.
                switch (index)
                {
                    case 0:
                        if (currentSorting == TagSort.BY_NAME)
                        {
                            return;
                        }
                        currentSorting = TagSort.BY_NAME;
                        break;

                    case 1:
                        if (currentSorting == TagSort.BY_DATARECORD)
                        {
                            return;
                        }
                        currentSorting = TagSort.BY_DATARECORD;
                        break;

                    case 2:
                        if (currentSorting == TagSort.BY_TAGTYPE)
                        {
                            return;
                        }
                        currentSorting = TagSort.BY_TAGTYPE;
                        break;

                    case 3:
                        if (currentSorting == TagSort.BY_DATATYPE)
                        {
                            return;
                        }
                        currentSorting = TagSort.BY_DATATYPE;
                        break;

                    case 4:
                        if (currentSorting == TagSort.BY_DESCRIPTION)
                        {
                            return;
                        }
                        currentSorting = TagSort.BY_DESCRIPTION;
                        break;

                    case 8:
                        if (currentSorting == TagSort.BY_REGISTER)
                        {
                            return;
                        }
                        currentSorting = TagSort.BY_REGISTER;
                        break;

                    default:
                        return;
                }
            }

            // Rebuilds the list in the new order and keeps the selection if the same object is
            // still listed.
            this.UpdateList();

            e.Handled = true;
        }

        /// <summary>
        /// Fix no properties window opening when header is double clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridDoubleClick(object sender, MouseEventArgs e)
        {
            // The following list double-click event sees this flag and does not open tag
            // properties; a drag is also cancelled.
            mouseClickOnHeader = true;
            MouseCurrentlyPressed = false;
        }

        private void TagWriteButton_Click(object sender, RoutedEventArgs e)
        {
            TagModel tag = TagPropertiesList.SelectedItem as TagModel;
            if (tag != null)
            {
                // The raw text of TextWriteData is passed to OpcInterface.Write with the tag's
                // ItemId; no conversion to the tag's data type happens here.
                OpcInterface.Write(tag.ItemId, TextWriteData.Text);
            }
        }
        #endregion //Methods       
    }
}
