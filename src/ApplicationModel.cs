/*
 * Holds application-wide state as static members: the open project and its container, the copy/cut
 * list, the modified flag, and bounded undo and redo histories. Changes to the modified flag and
 * to either history are broadcast as Actions values to every registered observer through
 * NotifyObservers. Undo and Redo move one UndoObject between the fronts of the two linked lists,
 * and AddUndoObject empties the redo side. ShowObject resolves a model's channel, group and device
 * by name so the browser tree and tag list can select it.
 */
using MbusOpcServerInterface.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Velnoza.Wpf.Localization;
using System.Windows.Media.Imaging;

namespace MbusOpcServerInterface
{
    public static class ApplicationModel
    {
        #region Members
        public static bool MonitorRunning { get; set; } = false;
        public static bool DisplayStatTags { get; set; } = false;
        /// <summary>
        /// Backing buffer for Range and RangeSecAddr; each read of either property builds a fresh
        /// array and stores it here, so it only ever holds the most recently returned array.
        /// </summary>
        static int[] _range;
        static bool isCut = false;
        static bool isModified = false;
        /// <summary>
        /// Loaded once when the type is initialised and returned unchanged by ProjectImagePath.
        /// </summary>
        static readonly BitmapImage _projectImagePath = new BitmapImage(new Uri("Images\\Server16.png", UriKind.Relative));
        /// <summary>
        /// The front of each list is the most recent step; the back is dropped when the size limit
        /// is reached.
        /// </summary>
        static LinkedList<UndoObject> undoObjects = new LinkedList<UndoObject>();
        static LinkedList<UndoObject> redoObjects = new LinkedList<UndoObject>();
        #endregion

        /*********************
         * Public properties *
         *********************/
        #region Public properties

        public static Window MainWindowHandle { get; set; }

        /// <summary>
        /// Items waiting to be pasted; IsCut dims or restores exactly these items.
        /// </summary>
        public static List<ICopyPasteDraggable> ObjectsToCopy { get; set; } = new List<ICopyPasteDraggable>();

        public static string AppRegKeyLocation
        {
            get
            {
                return @"SOFTWARE\PiiGAB\MBus OPC Server";
            }
        }

        public static string ServerId
        {
            get
            {
                return @"PiiGAB.MBus.2";
            }
        }
        public static string CurrentProjectTypeString
        {
            get
            {
                // Stays "-" when the project type matches none of the three cases; MainProject
                // must be set before this is read.
                string returnString = "-";
                switch (MainProject.ProjectType)
                {
                    case ProjectType.MbusOPC:
                        returnString = ResourceLanguageHandler.GetValue(302);
                        break;
                    case ProjectType.Modbus:
                        returnString = ResourceLanguageHandler.GetValue(303);
                        break;
                    case ProjectType.MbusAscii:
                        returnString = ResourceLanguageHandler.GetValue(304);
                        break;
                }
                return returnString;
            }
        }
        public static bool HasOpenProject { get; set; } = false;
        public static bool IsModified
        {
            get
            {
                return isModified;
            }
            set
            {
                // Observers hear only real transitions, so setting the same value twice sends
                // nothing the second time.
                if (value != isModified)
                {
                    isModified = value;
                    if (isModified)
                    {
                        NotifyObservers(Actions.MODIFIED);
                    }
                    else
                    {
                        NotifyObservers(Actions.NOT_MODIFIED);
                    }
                }
            }
        }

        public static bool IsCut
        {
            get
            {
                return isCut;
            }
            set
            {
                // Cut items are drawn at half opacity; clearing the cut flag restores full
                // opacity.
                var opacityOff = 1.0;
                var opacityOn = 0.5;
                double opacity;
                if (value)
                {
                    opacity = opacityOn;
                }
                else
                {
                    opacity = opacityOff;
                }

                foreach (var o in ObjectsToCopy)
                {
                    if (o != null)
                    {
                        // Types are compared exactly, so an instance of a subclass of these models
                        // keeps its current opacity.
                        if (o.GetType() == typeof(ChannelModel))
                        {
                            ChannelModel c = (ChannelModel)o;
                            c.Opacity = opacity;
                        }
                        else if (o.GetType() == typeof(DeviceModel))
                        {
                            DeviceModel d = (DeviceModel)o;
                            d.Opacity = opacity;
                        }
                        else if (o.GetType() == typeof(GroupModel))
                        {
                            GroupModel d = (GroupModel)o;
                            d.Opacity = opacity;
                        }
                        else if (o.GetType() == typeof(TagModel))
                        {
                            TagModel t = (TagModel)o;
                            t.Opacity = opacity;
                        }
                    }
                    else
                    {
                        // A null entry resets the old flag, which stops the list from being
                        // emptied below.
                        isCut = false;
                    }
                }

                // This tests the previous flag before it is overwritten: after a cut (IsCut true),
                // setting IsCut to false restores opacity and then replaces ObjectsToCopy with an
                // empty list, while going from false to true keeps the list.
                if (isCut)
                { // If true still, erase copy
                    ObjectsToCopy = new List<ICopyPasteDraggable>();
                }

                isCut = value;
            }
        }

        public static ImageSource ProjectImagePath
        {
            get
            {
                return _projectImagePath;
            }
        }

        public static ProjectModel MainProject { get; set; }
        public static string MainProjectName
        {
            get
            {
                return MainProject.Name;
            }
        }
        public static string AppPath
        {
            get
            {
                // Directory that contains the WPF resource assembly.
                return Path.GetDirectoryName(Application.ResourceAssembly.Location);
            }
        }
        public static string ApplicationDataPath
        {
            get
            {
                // Folder under the machine-wide common application data folder, not the per-user
                // one.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PiiGAB\\MBus OPC Server");
            }
        }
        /// <summary>
        /// Computed once at type initialisation from ApplicationDataPath; assigning it later does
        /// not touch ApplicationDataPath.
        /// </summary>
        public static string TemplatePath { get; set; } = Path.Combine(ApplicationDataPath, "Templates");

        public static OpcServerContainer MainContainer { get; set; }
        public static int[] Range
        {
            get
            {
                // Each read allocates 256 entries holding 1 to 256, for example index 0 gives 1
                // and index 255 gives 256.
                _range = new int[256];
                for (int i = 0; i < 256; i++)
                {
                    _range[i] = i + 1;
                }
                return _range;
            }
        }
        public static int[] RangeSecAddr
        {
            get
            {
                // Indices 0 to 251 hold their own index and index 252 holds 254, so the values 252
                // and 253 are left out.
                _range = new int[253];
                for (int i = 0; i < 252; i++)
                {
                    _range[i] = i;
                }
                _range[252] = 254;
                return _range;
            }
        }
        public static int UndoObjectCount
        {
            get
            {
                return undoObjects.Count;
            }
        }

        public static int RedoObjectCount
        {
            get
            {
                return redoObjects.Count;
            }
        }
        #endregion

        /******************************
         * Public methods/functions *
         ******************************/
        #region Public methods/functions
        #region Undo & Redo
        /// <summary>
        /// Add an undo object
        /// </summary>
        /// <param name="uo">The undo object</param>
        public static void AddUndoObject(UndoObject uo)
        {
            // With this test the list can reach 11 entries: at 10 nothing is removed and the add
            // makes 11, while at 11 the oldest entry is dropped first and the count returns to 11.
            if (undoObjects.Count > 10)
            {
                undoObjects.RemoveLast();
            }
            undoObjects.AddFirst(uo);
            NotifyObservers(Actions.UNDO_OBJECT_ADDED);
            // A new step makes the redo history stale.
            redoObjects.Clear();
            // Sent after the clear, so observers see RedoObjectCount at 0.
            NotifyObservers(Actions.CLEAR_REDO);
        }

        /// <summary>
        /// Clear undo objects
        /// </summary>
        public static void ClearUndoObjects()
        {
            // Both histories belong to the tree that is replaced; the Edit menu follows.
            undoObjects.Clear();
            redoObjects.Clear();
            // Only CLEAR_REDO is sent, so observers learn of the emptied redo side but get no
            // separate undo notification.
            NotifyObservers(Actions.CLEAR_REDO);
        }

        /// <summary>
        /// Do an undo. Will reload the tree on view.
        /// </summary>
        public static void Undo()
        {
            if (undoObjects.Count != 0)
            {
                UndoObject uo = undoObjects.First();
                // The step is reversed before either list changes, so if uo.Undo throws, both
                // histories stay as they were.
                uo.Undo();

                // Same limit as AddUndoObject: at most 11 redo entries.
                if (redoObjects.Count > 10)
                {
                    redoObjects.RemoveLast();
                }

                redoObjects.AddFirst(uo);
                undoObjects.RemoveFirst();
                // Goes through the IsModified setter, so MODIFIED is broadcast only if the project
                // was not already marked modified.
                IsModified = true;
                NotifyObservers(Actions.UNDO_PERFORMED);
            }
        }

        /// <summary>
        /// Do a redo. Will reload the tree on view.
        /// </summary>
        public static void Redo()
        {
            if (redoObjects.Count != 0)
            {
                UndoObject uo = redoObjects.First();
                // Unlike AddUndoObject, a redo keeps the remaining redo entries so later steps can
                // still be redone.
                uo.Redo();

                //Remove first objects to redo
                redoObjects.RemoveFirst();
                IsModified = true;
                // Sent before the step is put back on the undo list, so a handler reading
                // UndoObjectCount here sees the old count; UNDO_OBJECT_ADDED below follows with
                // the updated count.
                NotifyObservers(Actions.REDO_PERFORMED);

                if (undoObjects.Count > 10)
                {
                    undoObjects.RemoveLast();
                }

                undoObjects.AddFirst(uo);
                //Refresh thr observers
                NotifyObservers(Actions.UNDO_OBJECT_ADDED);
            }
        }
        #endregion

        public static void ShowObject(object obj)
        {
            if (obj == null) return;

            // The checks use exact types, so an object of any other type selects nothing.
            if (obj.GetType() == typeof(ChannelModel))
            {
                ServerBrowser.Instance.TryToSelectChannel((ChannelModel)obj);
            }

            if (obj.GetType() == typeof(GroupModel))
            {
                ServerBrowser.Instance.TryToSelectGroup((GroupModel)obj);
            }

            if (obj.GetType() == typeof(DeviceModel))
            {
                DeviceModel d = (DeviceModel)obj;
                ChannelModel c = MainContainer.Root.GetChannel(d.ChannelName);
                // A non-empty GroupName means the device sits in a group, so the group is selected
                // first and the device inside it afterwards.
                if (d.GroupName != "")
                {
                    // ChannelModel.GetGroup uses First, so a group name that the channel does not
                    // contain throws InvalidOperationException.
                    GroupModel g = c.GetGroup(d.GroupName);
                    ServerBrowser.Instance.TryToSelectGroup(g);
                    ServerBrowser.Instance.TryToSelectDevice(d);
                }
                else
                {
                    ServerBrowser.Instance.TryToSelectDevice(d);
                }
            }

            if (obj.GetType() == typeof(TagModel))
            {
                TagModel t = (TagModel)obj;
                ChannelModel c = MainContainer.Root.GetChannel(t.ChannelName);

                // The tag's device is looked up in its group or directly in its channel, following
                // the same rule as for devices.
                if (t.GroupName != "")
                {
                    GroupModel g = c.GetGroup(t.GroupName);
                    ServerBrowser.Instance.TryToSelectGroup(g);
                    DeviceModel d = g.GetDevice(t.DeviceName);
                    ServerBrowser.Instance.TryToSelectDevice(d);
                }
                else
                {
                    DeviceModel d = c.GetDevice(t.DeviceName);
                    ServerBrowser.Instance.TryToSelectDevice(d);
                }

                // Every item in the tag list is cast to TagModel, so any other item type throws;
                // the loop stops at the first item that compares equal with == and scrolls it into
                // view.
                MyListView listView = TagWindow.Instance.TagPropertiesListView;
                for (int i = 0; i < listView.Items.Count; i++)
                {
                    TagModel item = (TagModel)listView.Items[i];
                    if (item == (TagModel)obj)
                    {
                        listView.SelectedIndex = i;
                        listView.ScrollIntoView(item);
                        break;
                    }
                }
            }
        }

        #region Observer methods/functions
        /// <summary>
        /// Observers are called synchronously, in the order they were added.
        /// </summary>
        private static List<IObserver> observers = new List<IObserver>();
        public static void NotifyObservers(Actions action, object parameter = null)
        {
            foreach (IObserver observer in observers)
            {
                observer.update(action, parameter);
            }
        }

        public static void AddObserver(object obs)
        {
            // The cast throws InvalidCastException for an object that is not an IObserver; the
            // same observer added twice is notified twice.
            observers.Add((IObserver)obs);
        }
        #endregion

        #region Logical
        public static bool IsDemo { get; set; } = false;
        #endregion

        #endregion

        #region Enum types
        /// <summary>
        /// Event codes passed to IObserver.update through NotifyObservers; each one has an explicit
        /// number.
        /// </summary>
        public enum Actions
        {
            DEVICE_SELECTED = 0,
            CHANNEL_SELECTED = 1,
            LANGUAGE_SELECTED = 2,
            UPDATE_TAGLIST = 3,
            UPDATE_VIEW = 4,
            DEVICE_DOUBLECLICKED = 5,
            CHANNEL_DOUBLECLICKED = 6,
            CLOSE_WINDOW = 7,
            GROUP_SELECTED = 8,
            GROUP_DOUBLECLICKED = 9,
            TAG_DOUBLECLICKED = 10,
            PROJECT_SELECTED = 11,
            ITEMS_DROPPED = 12,
            NEW_CHANNEL = 13,
            NEW_GROUP = 14,
            NEW_DEVICE = 15,
            NEW_TAG = 16,
            LOAD_TEMPLATE = 17,
            COPY = 18,
            CUT = 19,
            PASTE = 20,
            DISPLAY_IN_STATUSBAR = 21,
            ROOT_DOUBLECLICKED = 22,
            UNDO_OBJECT_ADDED = 23,
            REDO_PERFORMED = 24,
            UNDO_PERFORMED = 25,
            CLEAR_REDO = 26,
            MODIFIED = 27,
            NOT_MODIFIED = 28,
            NEW_PROJECT_NAME = 29,
            MODBUS_BASE_CHANGED = 30,
            SHOW_HELP = 31,
            REGISTER_UPDATED = 32,
            ISMODBUS_CHANGED = 33,
            UPDATE_PROJECT = 34,
            STOP_MONITOR = 35
        }
        #endregion
    }
}
