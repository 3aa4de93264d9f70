/*
 * Holds one group of devices inside a channel for the tree and the property windows. The group
 * keeps its devices in a list and pushes its group and channel names down to them whenever either
 * name is set, so each device can later be found by those names. Its settings are strings in which
 * empty means unset; the *Default getters look the owning channel up by ChannelName in the main
 * container and return what an empty group setting falls back to. Clone gives a deep copy for copy
 * and paste.
 */
using System;
using System.Linq;
using MbusOpcServerInterface.Model;
using System.Collections.Generic;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// A group of devices inside a channel. Settings left empty take the owning channel's value,
    /// or the channel's own default, through the *Default getters.
    /// </summary>
    public class GroupModel : PropertyChangedBase, ICloneable, ITreeNodeModel, ICopyPasteDraggable, IDropTarget, ICsvString
    {
        #region members
        private bool _isExpanded;
        private bool _isSelected;
        private bool _AllowDrop = true;
        private double _opacity = 1;
        private string _channelName = "";
        #endregion

        #region Properties
        /// <summary>
        /// The list itself cannot be replaced, and adding a device does not give it the group's
        /// names: they are pushed to devices only when GroupName or ChannelName is set.
        /// </summary>
        public List<DeviceModel> Devices { get; } = new List<DeviceModel>();
        public string DisplayName { get; private set; } = "";
        public string ObjectTag { get; set; } = "[Group]";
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
        public string[] RawCsvData { get; set; }

        /// <summary>
        /// Setting the name also renames the group in its devices, which are looked up by it.
        /// </summary>
        public string GroupName
        {
            get { return DisplayName; }
            set
            {
                DisplayName = value;
                foreach (DeviceModel d in Devices)
                {
                    d.GroupName = value;
                }
                // Only GroupName is announced here, not DisplayName, though both read the same
                // value.
                OnPropertyChanged("GroupName");
            }
        }

        /// <summary>
        /// Each device currently in the list gets the new channel name; unlike GroupName, no change
        /// notification is raised.
        /// </summary>
        public string ChannelName
        {
            get { return _channelName; }
            set
            {
                _channelName = value;
                foreach (DeviceModel d in Devices)
                {
                    d.ChannelName = value;
                }
            }
        }

        /// <summary>
        /// Computed on each read: true once the list holds at least one device.
        /// </summary>
        public bool CanExpand
        {
            get { return Devices.Any(); }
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

        /// <summary>
        /// An empty description gives null, so no tooltip appears instead of an empty one.
        /// </summary>
        public string ToolTip
        {
            get { return Description == "" ? null : Description; }
        }

        public bool AllowDrop
        {
            get { return _AllowDrop; }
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
            get { return _opacity; }
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }
        #endregion

        #region Default Getters
        public string ChacheLiveTimeDefault
        {
            get { return FromChannel(c => c.CacheLiveTime, c => c.ChacheLiveTimeDefault); }
        }
        public string NrOfTelegramsDefault
        {
            get { return FromChannel(c => c.NrOfTelegrams, c => c.NrOfTelegramsDefault); }
        }
        public string InitReadDefault
        {
            get { return FromChannel(c => c.InitRead, c => c.InitReadDefault); }
        }
        public string SubCodeDefault
        {
            get { return FromChannel(c => c.SubCode, c => c.SubCodeDefault); }
        }
        public string InitSpecialDefault
        {
            get { return FromChannel(c => c.InitSpecial, c => c.InitSpecialDefault); }
        }
        public string RetriesDefault
        {
            get { return FromChannel(c => c.Retries, c => c.RetriesDefault); }
        }
        public string TimeoutDefault
        {
            get { return FromChannel(c => c.Timeout, c => c.TimeoutDefault); }
        }
        public string DelayDefault
        {
            get { return FromChannel(c => c.Delay, c => c.DelayDefault); }
        }
        public string RestartTimeDefault
        {
            get { return FromChannel(c => c.RestartTime, c => c.RestartTimeDefault); }
        }

        /// <summary>
        /// The owning channel's setting, or the channel's default when it leaves it empty.
        /// </summary>
        private string FromChannel(Func<ChannelModel, string> setting, Func<ChannelModel, string> channelDefault)
        {
            // The channel is found by name on every call, and the group's own value is never read
            // here. Example: the channel's Retries is "3", so RetriesDefault is "3"; if the
            // channel's Retries is "", the channel's RetriesDefault is returned.
            ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
            return setting(C) == "" ? channelDefault(C) : setting(C);
        }
        #endregion

        #region Methods
        public bool ContainsDevice(string deviceName)
        {
            // Names compare with string.Equals, so case matters: "M1" and "m1" are different
            // devices.
            return Devices.Exists(p => p.DeviceName.Equals(deviceName));
        }
        public DeviceModel GetDevice(string deviceName)
        {
            // First throws when no device has the name, so check ContainsDevice beforehand.
            return Devices.First(p => p.DeviceName.Equals(deviceName));
        }
        public void RemoveDevice(string deviceName)
        {
            // Removes every device with the name, and does nothing when there is none.
            Devices.RemoveAll(p => p.DeviceName.Equals(deviceName));
        }
        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// The settings are copied and each device is cloned; the copy starts unselected and
        /// fully opaque.
        /// </summary>
        public object Clone()
        {
            // DisplayName is set directly rather than through GroupName, and ChannelName is set
            // while the copy has no devices yet, so the cloned devices keep the names their own
            // Clone gives them. IsSelected, Opacity and AllowDrop keep their defaults.
            var g = new GroupModel()
            {
                DisplayName = DisplayName,
                ChannelName = ChannelName,
                ObjectTag = ObjectTag,
                Description = Description,
                Retries = Retries,
                Timeout = Timeout,
                RestartTime = RestartTime,
                Delay = Delay,
                CacheLiveTime = CacheLiveTime,
                NrOfTelegrams = NrOfTelegrams,
                InitRead = InitRead,
                SubCode = SubCode,
                InitSpecial = InitSpecial,
                IsExpanded = IsExpanded,
            };
            foreach (DeviceModel d in Devices)
            {
                g.Devices.Add((DeviceModel)d.Clone());
            }
            return g;
        }
        #endregion
    }
}
