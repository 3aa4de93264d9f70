/*
 * Lists the project's channels in a sortable grid view. It turns mouse, keyboard and context-menu
 * actions into `NotifyObservers` calls that carry `ApplicationModel.Actions` codes and a payload,
 * and observers elsewhere carry out the work. Deletion is the exception: it removes channels from
 * the model itself and records an undo entry. Three private fields hold the view state that the
 * handlers share: `currentSorting` sets the list order, `MouseCurrentlyPressed` decides whether a
 * mouse move starts a drag, and `mouseClickOnHeader` keeps a header double-click from opening a
 * channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MbusOpcServerInterface.Model;
using Velnoza.Wpf.Localization;
using MbusOpcServerInterface.Wpf.Controls;
using MbusOpcServerInterface.Views;

namespace MbusOpcServerInterface
{
	public partial class ChannelWindow : ObservableUserControl, IDockPanelControl
	{

		/// <summary>
		/// The view model is read only for `CanEdit`, which enables or disables the editing entries
		/// each time the context menu is built.
		/// </summary>
		private readonly VmMainWindow mainViewModel;

		/// <summary>
		/// This is the help ID sent with `SHOW_HELP` when F1 is pressed, and nothing here changes
		/// it.
		/// </summary>
		private string helpid = "HM_Welcome";
		public ChannelWindow(VmMainWindow mainViewModel)
		{
			this.mainViewModel = mainViewModel;

			InitializeComponent();

			// The title starts without a project name; `UpdateLanguage` and
			// `ListChannelsInProject` rebuild it with the current project name appended.
			Title = ResourceLanguageHandler.GetValue(1003);
		}

		private ChannelModel _activeChannel;
		/// <summary>
		/// The setter stores the value and raises no change notification. The backing field is the
		/// target that `PasteClick` sends, and `ClearChannelWin` resets it to null.
		/// </summary>
		public ChannelModel ActiveChannel
		{
			get { return _activeChannel; }
			set {
                _activeChannel = value;
            }
		}
	

		/// <summary>
		/// This is set on mouse down and cleared on left-button up, on grid or scrollbar clicks and
		/// after a drag starts, so each press can start at most one drag.
		/// </summary>
		private bool MouseCurrentlyPressed;

		public string Title { get; set; }


		public void ShowPropertiesForChannel(ChannelModel Channel)
		{
			ChannelPropertiesListView.ItemsSource = (IEnumerable<Properties.Settings>)(object)Channel;
		}

		/// <summary>
		/// Clears both the active channel and the list contents; `UpdateList` fills the list again.
		/// </summary>
		public void ClearChannelWin()
		{
			_activeChannel = null;
			ChannelPropertiesListView.ItemsSource = null;
		}

		/// <summary>
		/// The column headers are set by index 0, 1 and 2, the same order `GridHeaderClick` maps to
		/// name, address and description. The list view must use a `GridView` with at least three
		/// columns.
		/// </summary>
		public void UpdateLanguage()
		{
			GridView view = (GridView)ChannelPropertiesListView.View;
			view.Columns[0].Header = ResourceLanguageHandler.GetValue(130);
			view.Columns[1].Header = ResourceLanguageHandler.GetValue(131);
			view.Columns[2].Header = ResourceLanguageHandler.GetValue(132);
			Title = ResourceLanguageHandler.GetValue(1003) + " " + ApplicationModel.MainProject.Name;
		}


		/// <summary>
		/// Refreshes the title with the current project name, then reloads the list.
		/// </summary>
		public void ListChannelsInProject()
		{
			Title = ResourceLanguageHandler.GetValue(1003) + " " + ApplicationModel.MainProject.Name; 
			UpdateList();

		}

		/// <summary>
		/// The list is cleared first and then given a LINQ query over `Root.Channels`, which is
		/// sorted ascending by the current key and evaluated when the list view enumerates it. Any
		/// exception is swallowed, so a failure after the clear leaves the list empty.
		/// </summary>
		public void UpdateList()
		{
			try
			{
				ChannelPropertiesListView.ItemsSource = null;
				if (currentSorting == ChannelSort.BY_NAME)
				{
					ChannelPropertiesListView.ItemsSource = ApplicationModel.MainContainer.Root.Channels.OrderBy(ch => ch.ChannelName);
				}
				else if (currentSorting == ChannelSort.BY_ADDRESS)
				{
					ChannelPropertiesListView.ItemsSource = ApplicationModel.MainContainer.Root.Channels.OrderBy(ch => ch.Address);
				}
				else if (currentSorting == ChannelSort.BY_DESCRIPTION)
				{
					ChannelPropertiesListView.ItemsSource = ApplicationModel.MainContainer.Root.Channels.OrderBy(ch => ch.Description);
				}
				else
				{
					ChannelPropertiesListView.ItemsSource = ApplicationModel.MainContainer.Root.Channels;
				}
			}
			catch { }
		}

	
		/// <summary>
		/// A double-click straight after a header double-click (see `GridDoubleClick`) is ignored,
		/// and so is one with the right button held. Otherwise the selected channel is sent as
		/// `CHANNEL_SELECTED`. The flag is always reset, so each header double-click suppresses
		/// only the next event.
		/// </summary>
		private void ChannelPropertiesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (mouseClickOnHeader == false)
			{
				if 	(e.RightButton == MouseButtonState.Pressed) 
				{
					return;
				}
				if (ChannelPropertiesListView.SelectedItem != null)
				{
					NotifyObservers(ApplicationModel.Actions.CHANNEL_SELECTED, (ChannelModel) ChannelPropertiesListView.SelectedItem);
				}
			}
			mouseClickOnHeader = false;
		}

		/// <summary>
		/// Delete is handled before the selection check because `DeleteSelected` checks the
		/// selection itself. Ctrl+C and Ctrl+X need at least one selected item, and `Modifiers ==
		/// Control` means that any extra modifier, such as Ctrl+Shift+C, does not match.
		/// </summary>
		private void ChannelPropertiesList_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Delete)
			{
				DeleteSelected();
			}

			if(ChannelPropertiesListView.SelectedItems.Count == 0)
			{
				return;
			}

			if ((Keyboard.Modifiers == ModifierKeys.Control) && e.Key == Key.C)
			{
				CopyClick(sender, e);
				e.Handled = true;
			}
			if ((Keyboard.Modifiers == ModifierKeys.Control) && e.Key == Key.X)
			{
				CutClick(sender, e);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Several selected channels get one confirmation that shows their count, while a single
		/// channel gets one that shows its name. Removed channels are collected into `list` so that
		/// one undo entry covers the whole deletion. `UPDATE_VIEW` is sent whether or not the
		/// prompt was accepted.
		/// </summary>
		private void DeleteSelected()
		{
			if (ChannelPropertiesListView.SelectedItems.Count == 0)
			{
				return;
			}
			List<object> list = new List<object>();

			if(ChannelPropertiesListView.SelectedItems.Count > 1)
			{
				if(MessageBoxResult.Yes == Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(466) + " " + ChannelPropertiesListView.SelectedItems.Count.ToString() + " " + ResourceLanguageHandler.GetValue(469) + "?", ResourceLanguageHandler.GetValue(450)))
				{
					foreach(ChannelModel it in ChannelPropertiesListView.SelectedItems)
					{
						ApplicationModel.MainContainer.removeChannel(it);
						list.Add(it);
					}
				}
			}
			else
			{
				ChannelModel channel = (ChannelModel)ChannelPropertiesListView.SelectedItem;

				if (MessageBoxResult.Yes == Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(465) + " " + channel.ChannelName + "?", ResourceLanguageHandler.GetValue(450)))
				{
					ApplicationModel.MainContainer.Root.RemoveChannel(channel.ChannelName);
					list.Add(channel);

				}
			}

			// A declined prompt changes nothing and leaves no undo step.
			if (list.Count > 0)
			{
				ApplicationModel.IsModified = true;
				ApplicationModel.AddUndoObject(new UndoObject(list, Actions.Delete));
			}

			NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);	
		}

		/// <summary>
		/// Focuses the control and arms the drag flag that `listView_PreviewMouseMove` checks.
		/// </summary>
		private void ChannelPropertiesList_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.Focus();
			MouseCurrentlyPressed = true;
		}

		/// <summary>
		/// While the flag is set and something is selected, a drag starts that carries the
		/// `ICopyPasteDraggable` selection with the Copy effect. `DoDragDrop` does not return until
		/// the drop ends, and clearing the flag afterwards stops the next mouse move from starting
		/// another drag.
		/// </summary>
		private void listView_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (MouseCurrentlyPressed == true)
			{
				if (ChannelPropertiesListView.SelectedItems != null && ChannelPropertiesListView.SelectedItems.Count != 0)
				{

					DragDrop.DoDragDrop(ChannelPropertiesListView, GetSelectedItems(), DragDropEffects.Copy);

					MouseCurrentlyPressed = false;
				}
			}
		}

		private void listView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			MouseCurrentlyPressed = false;
		}
		/// <summary>
		/// Clicks on the grid or the scrollbar disarm the drag so that they never start one.
		/// </summary>
		private void GridMouseDown(object sender, MouseButtonEventArgs e)
		{
			MouseCurrentlyPressed = false;
		}
		
	
		private void DeleteClick(object sender, RoutedEventArgs e)
		{
			DeleteSelected();
		}

		private void NewChannelClick(object sender, RoutedEventArgs e)
		{
			NotifyObservers(ApplicationModel.Actions.NEW_CHANNEL, null);
		}

		private void PropertiesClick(object sender, RoutedEventArgs e)
		{
			// This entry is only in the context menu when an item is selected, so `SelectedItem`
			// is non-null here.
			NotifyObservers(ApplicationModel.Actions.CHANNEL_DOUBLECLICKED, (ChannelModel)ChannelPropertiesListView.SelectedItem);
		}

		private void ImportTplClick_Click(object sender, RoutedEventArgs e)
		{
			// The payload is a two-element array: the selected channel and a null second slot.
			NotifyObservers(ApplicationModel.Actions.LOAD_TEMPLATE, new object[] { (ChannelModel)ChannelPropertiesListView.SelectedItem, null });
		}

		/// <summary>
		/// A new menu is built each time it opens, so the entries always reflect the current
		/// selection, `CanEdit` and clipboard. Paste is also disabled while `ObjectsToCopy` is
		/// empty. With a selection, the two `Insert(2, ...)` calls produce this order: New,
		/// separator, Cut, Copy, Paste, Load template, Delete, separator, Properties.
		/// </summary>
		private void ChannelPropertiesListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			ContextMenu contextMenu = new ContextMenu();

			MenuItem newChannel = new MenuItem { Header = ResourceLanguageHandler.GetValue(1303), IsEnabled = mainViewModel.CanEdit };
			newChannel.Click += new RoutedEventHandler(NewChannelClick);

			MenuItem delete = new MenuItem { Header = ResourceLanguageHandler.GetValue(1307), IsEnabled = mainViewModel.CanEdit };
			delete.Click += new RoutedEventHandler(DeleteClick);

			MenuItem loadTempl = new MenuItem { Header = ResourceLanguageHandler.GetValue(1310), IsEnabled = mainViewModel.CanEdit };
			loadTempl.Click += new RoutedEventHandler(ImportTplClick_Click);

			MenuItem properties = new MenuItem { Header = ResourceLanguageHandler.GetValue(1309) };
			properties.Click += new RoutedEventHandler(PropertiesClick);

			MenuItem copy = new MenuItem() { Header = ResourceLanguageHandler.GetValue(1300) };
			copy.Click += new RoutedEventHandler(CopyClick);

			MenuItem paste = new MenuItem() { Header = ResourceLanguageHandler.GetValue(1301), IsEnabled = mainViewModel.CanEdit && ApplicationModel.ObjectsToCopy.Count > 0 };
			paste.Click += new RoutedEventHandler(PasteClick);

			MenuItem cut = new MenuItem() { Header = ResourceLanguageHandler.GetValue(1302), IsEnabled = mainViewModel.CanEdit };
			cut.Click += new RoutedEventHandler(CutClick);

			contextMenu.Items.Add(newChannel);
			contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(paste);

			if (ChannelPropertiesListView.SelectedItem != null)
			{
				contextMenu.Items.Add(loadTempl);
				contextMenu.Items.Insert(2, copy);
				contextMenu.Items.Insert(2, cut);
				contextMenu.Items.Add(delete);
				contextMenu.Items.Add(new Separator());
				contextMenu.Items.Add(properties);
			}

			ChannelPropertiesListView.ContextMenu = contextMenu;
			// The menu is opened explicitly because it is created inside its own opening event.
			ChannelPropertiesListView.ContextMenu.IsOpen = true;
		}
		
		private void CopyClick(object sender, RoutedEventArgs e)
		{
			NotifyObservers(ApplicationModel.Actions.COPY, GetSelectedItems());
		}
		private void PasteClick(object sender, RoutedEventArgs e)
		{
			// The paste target is the active channel, followed by three null slots; `UPDATE_VIEW`
			// then refreshes the list.
			NotifyObservers(ApplicationModel.Actions.PASTE, new object[] { _activeChannel, null, null, null });
			NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
		}
		private void CutClick(object sender, RoutedEventArgs e)
		{
			NotifyObservers(ApplicationModel.Actions.CUT, GetSelectedItems());
		}

		/// <summary>
		/// `OfType` drops any selected item that does not implement `ICopyPasteDraggable`, so the
		/// result can be empty even when items are selected.
		/// </summary>
		internal List<ICopyPasteDraggable> GetSelectedItems()
		{
			return ChannelPropertiesListView.SelectedItems.OfType<ICopyPasteDraggable>().ToList();
		}

		/// <summary>
		/// Moves focus to the parent; if the parent is not a `Control`, the cast throws and the
		/// exception is swallowed.
		/// </summary>
		private void DockableContent_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (this.Parent != null)
				{
					((Control)Parent).Focus();
				}
			}
			catch { }
		}


		/// <summary>
		/// `GridDoubleClick` sets this, and the next list double-click consumes it.
		/// </summary>
		private bool mouseClickOnHeader = false;

		private enum ChannelSort { BY_NAME, BY_ADDRESS, BY_DESCRIPTION }
		private ChannelSort currentSorting = ChannelSort.BY_NAME;

		/// <summary>
		/// Maps the clicked column index to a sort key; for example, clicking column 1 while sorted
		/// by name switches to `BY_ADDRESS` and reloads. Clicking the column that is already active
		/// returns without reloading and without marking the event handled. An index above 2 also
		/// returns, while an unknown column (-1) skips the switch and still reloads.
		/// </summary>
		public void GridHeaderClick(object sender, RoutedEventArgs e)
		{
			GridViewColumnHeader column = (GridViewColumnHeader)sender;
			int index = ((GridView)this.ChannelPropertiesListView.View).Columns.IndexOf(column.Column);

			if (index != -1)
			{
				switch (index)
				{
					case 0:
						if (currentSorting == ChannelSort.BY_NAME) return;
						currentSorting = ChannelSort.BY_NAME;
						break;
					case 1:
						if (currentSorting == ChannelSort.BY_ADDRESS) return;
						currentSorting = ChannelSort.BY_ADDRESS;
						break;
					case 2:
						if (currentSorting == ChannelSort.BY_DESCRIPTION) return;
						currentSorting = ChannelSort.BY_DESCRIPTION;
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
			mouseClickOnHeader = true;
		}

		/// <summary>
		/// Ctrl+Z undoes and Ctrl+Y redoes, each followed by a view update; Ctrl+V pastes and F1
		/// requests help. Each branch marks the key handled and returns, so one key press triggers
		/// at most one action.
		/// </summary>
		public void DockableContent_KeyDown(object sender, KeyEventArgs e)
		{
			if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Z)
			{
				ApplicationModel.Undo();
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
			if ((Keyboard.Modifiers == ModifierKeys.Control) && e.Key == Key.V)
			{
				PasteClick(sender, e);
				e.Handled = true;
				return;
			}

			if (e.Key == Key.F1)
			{
				NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
				e.Handled = true;
				return;
			}
		}

		private void ScrollbarClick(Object o, MouseEventArgs e)
		{
			MouseCurrentlyPressed = false;
		}
	}
}
