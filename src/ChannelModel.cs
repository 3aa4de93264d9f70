/*
 * Represents one channel in the server tree: its connection settings are stored as coded strings
 * and it holds its own groups and devices. Address turns those codes into a readable connection
 * summary through the ForViewing properties, and ToolTip and ToCsvString reuse that summary. The
 * Default getters read fallback values from the root of ApplicationModel.MainContainer, so a
 * container with a root must exist when they are read. Renaming through ChannelName passes the new
 * name down to the direct child devices and groups. Clone copies the settings and clones each
 * child.
 */
using System;
using System.Linq;
using System.Windows.Media;
using MbusOpcServerInterface.Model;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Acts as a tree node, a copy/paste and drag source, a drop target and a CSV row, all on the
    /// same instance.
    /// </summary>
    public class ChannelModel : PropertyChangedBase, ICloneable, ITreeNodeModel, ICopyPasteDraggable, IDropTarget, ICsvString
    {
        #region members
        /// <summary>
        /// The first assignment to ChannelName clears this flag instead of raising PropertyChanged,
        /// so the initial name set after construction sends no notification.
        /// </summary>
        private bool startUp = true;
        private bool _isExpanded;
        private bool _isSelected;
        private bool _AllowDrop = true;
        private double _opacity = 1;
        #endregion

        #region Properties
        /// <summary>
        /// Only the list references are fixed; their contents are added to and removed from through
        /// the methods below and by other code.
        /// </summary>
        public List<GroupModel> Groups { get; } = new List<GroupModel>();
        public List<DeviceModel> Devices { get; } = new List<DeviceModel>();
        /// <summary>
        /// Changed only through ChannelName, or directly in Clone, which skips the name
        /// propagation.
        /// </summary>
        public string DisplayName { get; private set; } = "";
        public string ObjectTag { get; set; } = "[Channel]";
        public string Description { get; set; } = "";
        public string Retries { get; set; } = "";
        public string Timeout { get; set; } = "";
        public string RestartTime { get; set; } = "";
        public string Delay { get; set; } = "";
        public string CacheLiveTime { get; set; } = "";
        public string NrOfTelegrams { get; set; } = "";
        public string InitRead { get; set; } = "";
        public string SubCode { get; set; } = "";
        public string InitSpecial { get; set; } = "";
        public string ComMode { get; set; } = "";
        public string IpAddress { get; set; } = "";
        public string PortNumber { get; set; } = "";
        public string ModemName { get; set; } = "";
        public string PhoneNumber { get; set; } = "";
        public string Baudrate { get; set; } = "";
        public string DataBits { get; set; } = "";
        public string StopBits { get; set; } = "";
        public string Parity { get; set; } = "";
        public string FlowControl { get; set; } = "";
        public string ReconnectTime { get; set; } = "";
        /// <summary>
        /// Unlike the other settings, DnsCacheTimeout starts at "0", and AutoDisconnect and
        /// AutoDisconnectTime start as null.
        /// </summary>
        public string DnsCacheTimeout { get; set; } = "0";
        public string AutoDisconnect { get; set; }
        public string AutoDisconnectTime { get; set; }
        public int ComPort { get; set; }
        public ImageSource ImagePath { get; set; } = new BitmapImage(new System.Uri(@"Images\Channel16.png", UriKind.Relative));
        #region IViewModel properties
        public bool CanExpand
        {
            get
            {
                // True as soon as the channel has at least one device or group.
                return Devices.Any() || Groups.Any();
            }
        }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
        public string ToolTip
        {
            get
            {
                // An empty Address gives null, so no tooltip text is set for channels whose
                // ComMode is not one of the modes that Address handles.
                if (Address == "")
                {
                    return null;
                }
                return Address;
            }
        }
        #endregion
        #region ICopyPasteDraggable properties
        public bool AllowDrop
        {
            get
            {
                return _AllowDrop;
            }

            set
            {
                _AllowDrop = value;
                OnPropertyChanged("AllowDrop");
            }
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public double Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }
        #endregion

        public string ChannelName
        {
            get
            {
                return DisplayName;
            }
            set
            {
                DisplayName = value;
                // Children are updated before the notification, so bindings refreshed by the
                // notification already see the new name on every direct child.
                UpdateDeviceAndGroupValues();
                if (!startUp)
                {
                    OnPropertyChanged("ChannelName");
                }
                else
                {
                    startUp = false;
                }
            }
        }
        public string Address
        {
            get
            {
                string address = "";
                // Only ComMode "0", "2" and "4" produce text; any other value gives an empty
                // string. For example, ComPort 3 with Baudrate "5", Parity "2", DataBits "1" and
                // StopBits "0" gives "Serial: COM 3(9600, e, 8, 1)".
                switch (ComMode)
                {
                    case "0":
                        // The port suffix is added only when PortNumber is not empty.
                        address = address + "TCP: " + IpAddress + ((PortNumber == "") ? "" : ":" + PortNumber);
                        break;
                    case "2":
                        address = address + "UDP: " + IpAddress + ((PortNumber == "") ? "" : ":" + PortNumber);
                        break;
                    case "4":
                        address = address + "Serial: COM " + ComPort.ToString() + "(" + BaudrateForViewing + ", " + ParityForViewing + ", " + DataBitsForViewing + ", " + StopBitsForViewing + ")";
                        break;
                    default:
                        break;
                }
                return address;
            }
        }

        public string BaudrateForViewing
        {
            get
            {
                // Codes "0" to "9" select baud rates from 300 to 115200; any other value,
                // including an empty string, gives an empty string. A null Baudrate would throw
                // here.
                switch (Baudrate.Trim())
                {
                    case "0": return "300";
                    case "1": return "600";
                    case "2": return "1200";
                    case "3": return "2400";
                    case "4": return "4800";
                    case "5": return "9600";
                    case "6": return "19200";
                    case "7": return "38400";
                    case "8": return "57600";
                    case "9": return "115200";
                    default: return "";
                }
            }
        }
        public string DataBitsForViewing
        {
            get
            {
                // "0" gives 7 data bits and "1" gives 8; anything else shows nothing.
                switch (DataBits.Trim())
                {
                    case "0": return "7";
                    case "1": return "8";
                    default: return "";
                }
            }
        }
        public string StopBitsForViewing
        {
            get
            {
                switch (StopBits.Trim())
                {
                    case "0": return "1";
                    case "1": return "1,5";
                    // Unlike the other ForViewing properties, an unknown code is shown as the raw,
                    // untrimmed StopBits value instead of an empty string.
                    default: return StopBits;
                }
            }
        }
        public string ParityForViewing
        {
            get
            {
                // Only "1" and "2" have a letter, so "0" and every other code show no parity in
                // Address.
                switch (Parity.Trim())
                {
                    case "1": return "o";
                    case "2": return "e";
                    default: return "";
                }
            }
        }
        #region Default Getters
        public string InitReadDefault
        {
            get
            {
                // Reads the value live from the root on each access, so a change on the root shows
                // up here without copying.
                return ApplicationModel.MainContainer.Root.InitRead;
            }
        }
        public string ChacheLiveTimeDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.CacheLiveTime;
            }
        }
        public string NrOfTelegramsDefault
        {
            get
            {

                // An empty root value is shown as "All".
                return ApplicationModel.MainContainer.Root.NrOfTelegrams != "" ? ApplicationModel.MainContainer.Root.NrOfTelegrams : "All";
            }
        }
        public string RetriesDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.Retries;
            }
        }
        public string TimeoutDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.Timeout;
            }
        }
        public string DelayDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.Delay;
            }
        }
        public string RestartTimeDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.RestartTime;
            }
        }
        public string SubCodeDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.SubCode;
            }
        }
        public string InitSpecialDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.InitSpecial;
            }
        }
        public string AutoDisconnectDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.AutoDisconnect;
            }
        }
        public string AutoDisconnectTimeDefault
        {
            get
            {
                return ApplicationModel.MainContainer.Root.AutoDisconnectTime;
            }
        }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the Channel class.
        /// </summary>
        public ChannelModel()
        {
        }
        #endregion

        #region Methods

        public bool ContainsDevice(string deviceName)
        {
            // Uses string.Equals, which is an ordinal, case-sensitive match, so "Dev1" does not
            // find "dev1".
            return Devices.Exists(p => p.DeviceName.Equals(deviceName));
        }
        public bool ContainsGroup(string groupName)
        {
            return Groups.Exists(p => p.GroupName.Equals(groupName));
        }
        public GroupModel GetGroup(string groupName)
        {
            // First throws InvalidOperationException when no group matches, so call ContainsGroup
            // first when the name may be absent.
            return Groups.First(p => p.GroupName.Equals(groupName));
        }
        public DeviceModel GetDevice(string deviceName)
        {
            // Throws InvalidOperationException when no device matches, so call ContainsDevice
            // first when the name may be absent.
            return Devices.First(p => p.DeviceName.Equals(deviceName));
        }
        public void RemoveGroup(string groupName)
        {
            // Removes every group with that name, not only the first one.
            Groups.RemoveAll(p => p.GroupName.Equals(groupName));
        }
        public void RemoveDevice(string deviceName)
        {
            Devices.RemoveAll(p => p.DeviceName.Equals(deviceName));
        }
        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Writes the channel name into direct children only; devices inside groups are reached
        /// only through whatever the GroupModel.ChannelName setter does.
        /// </summary>
        public void UpdateDeviceAndGroupValues()
        {
            foreach (DeviceModel d in Devices)
            {
                d.ChannelName = this.ChannelName;
            }

            foreach (GroupModel g in Groups)
            {
                g.ChannelName = this.ChannelName;
            }
        }
        #endregion

        public string ToCsvString(char separator = ';')
        {
            // Writes three fields, name, Address and Description, separated by the given
            // character; for example a channel with no matching ComMode gives "Name;;Description".
            return string.Format("{0}{1}{2}{3}{4}", this.DisplayName, separator, this.Address, separator, this.Description);
        }

        public string[] RawCsvData
        {
            get;
            set;
        }

        /// <summary>
        /// ImagePath and ChannelOptions are assigned, not cloned. RawCsvData, Opacity and AllowDrop
        /// are not copied, so the clone starts at Opacity 1 and AllowDrop true.
        /// </summary>
        public object Clone()
        {
            // DisplayName is set directly, so the clone's startUp flag is still true and its first
            // ChannelName assignment raises no PropertyChanged.
            var c = new ChannelModel()
            {
                Baudrate = Baudrate,
                CacheLiveTime = CacheLiveTime,
                DisplayName = DisplayName,
                ComMode = ComMode,
                ComPort = ComPort,
                DataBits = DataBits,
                Delay = Delay,
                Description = Description,
                FlowControl = FlowControl,
                ImagePath = ImagePath,
                InitRead = InitRead,
                InitSpecial = InitSpecial,
                IpAddress = IpAddress,
                ModemName = ModemName,
                NrOfTelegrams = NrOfTelegrams,
                ObjectTag = ObjectTag,
                Parity = Parity,
                PhoneNumber = PhoneNumber,
                PortNumber = PortNumber,
                ReconnectTime = ReconnectTime,
                RestartTime = RestartTime,
                Retries = Retries,
                StopBits = StopBits,
                SubCode = SubCode,
                Timeout = Timeout,
                ChannelOptions = ChannelOptions,
                DnsCacheTimeout = DnsCacheTimeout,
                AutoDisconnectTime = AutoDisconnectTime,
                AutoDisconnect = AutoDisconnect,
                IsExpanded = IsExpanded,
                IsSelected = IsSelected,
            };
            // Each child is cloned through its own Clone, and UpdateDeviceAndGroupValues is not
            // called, so the cloned children keep whatever ChannelName their own Clone gives them.
            foreach (DeviceModel d in Devices)
            {
                c.Devices.Add((DeviceModel)d.Clone());
            }
            foreach (GroupModel g in Groups)
            {
                c.Groups.Add((GroupModel)g.Clone());
            }
            return c;
        }
        public ChannelOptions ChannelOptions
        {
            get; set;
        }
    }
}
