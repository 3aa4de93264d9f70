/*
 * Holds one M-Bus device's configuration as a node of the tree view, together with the tags that
 * belong to it. Changing ChannelName, GroupName, DeviceName or TemplateDescription pushes the
 * current channel, group and device names into every tag in Tags, so those tags stay addressed to
 * their owner. The ...Default properties resolve a setting the device inherits by asking its
 * group, or its channel when there is no matching group, through the global
 * ApplicationModel.MainContainer.Root. GetStatisticTags creates monitoring tags for the device and
 * its channel once per instance and refreshes their names on each call. Clone copies the settings
 * and the tags, and ToCsvString writes one delimited line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using MbusOpcServerInterface;
using MbusOpcServerInterface.Model;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// M-Bus device
    /// </summary>
    [Serializable()]
    public class DeviceModel : PropertyChangedBase, ICloneable, ITreeNodeModel, ICopyPasteDraggable, IDropTarget, ICsvString
    {
        //Virtual tags for monitoring the driver
        [NonSerialized()]
        private TagModel Statistics_WriteRequests, Statistics_OnLine, Statistics_ReadRequests, Statistics_Retries, Statistics_SentPackets, Statistics_ReceivedPackets;
        /// <summary>
        /// Tags owned by this device; the list instance is never replaced, only its contents
        /// change, and GetTag, ContainsTag and RemoveTag match on exact, case-sensitive TagName.
        /// </summary>
        public List<TagModel> Tags { get; } = new List<TagModel>();

        /// <summary>
        /// device property shown in the treeview user interface
        /// </summary>
        public String DisplayName { get; private set; } = "";
        /// <summary>
        /// device ObjectTag is a string
        /// </summary>
        public String ObjectTag { get; set; } = "[Device]";

        #region ITreeNode implementation
        /// <summary>
        /// Always false, so the tree treats the device as a leaf node.
        /// </summary>
        public bool CanExpand
        {
            get { return false; }
        }

        private bool _isExpanded;
        /// <summary>
        /// The setter raises PropertyChanged so a bound tree item picks up the new state.
        /// </summary>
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
        /// Returns the device address as hover text, or null when no address is set, so WPF shows
        /// no tooltip at all instead of an empty one.
        /// </summary>
        public string ToolTip
        {
            get
            {
                if (DeviceAddress != "")
                    return this.DeviceAddress;
                else
                    return null;
            }
        }

        private double _opacity = 1;
        /// <summary>
        /// Starts at 1, fully opaque; the setter notifies so the bound tree item repaints.
        /// </summary>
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

        /// <summary>
        /// device content image
        /// </summary>
        public ImageSource ImagePath { get; set; } = new BitmapImage(new Uri(@"Images\Device16.png", UriKind.Relative));
        #endregion

        #region IDropTarget implementation
        private bool _AllowDrop = true;
        /// <summary>
        /// Starts true, so the node accepts drops until something turns it off; changes are
        /// notified to the binding.
        /// </summary>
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
        #endregion
        #region ICopyPasteDraggable implementation
        private bool _isSelected;
        /// <summary>
        /// Selection state used by copy, paste and drag; the setter notifies the tree.
        /// </summary>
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
        #endregion

        #region Channel & Group
        private String _ChannelName = "";
        /// <summary>
        /// Setting the channel rewrites ChannelName on every tag already in Tags; tags added later
        /// keep their own names until one of these setters runs again.
        /// </summary>
        public String ChannelName
        {
            get
            {
                return _ChannelName;
            }
            set
            {
                _ChannelName = value;
                UpdateTagValues(this.Tags);
            }
        }
        private String _GroupName = "";
        /// <summary>
        /// Same propagation as ChannelName: each tag in Tags receives the new group name together
        /// with the current channel and device names.
        /// </summary>
        public String GroupName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                _GroupName = value;
                UpdateTagValues(this.Tags);
            }
        }

        /// <summary>
        /// DeviceName is the way outside code can change DisplayName, which has a private setter,
        /// and it also relabels every tag in Tags.
        /// </summary>
        public String DeviceName
        {
            get
            {
                return this.DisplayName;
            }
            set
            {
                this.DisplayName = value;
                UpdateTagValues(this.Tags);
            }
        }
        public String Description { get; set; } = "";
        #endregion
        #region Settings
        /// <summary>
        /// These settings are kept as strings, and an empty string means the device sets no value
        /// of its own.
        /// </summary>
        public string Retries { get; set; } = "";
        public string Timeout { get; set; } = "";
        public string RestartTime { get; set; } = "";
        public string Delay { get; set; } = "";
        public string CacheLiveTime { get; set; } = "";
        public string NrOfTelegrams { get; set; } = "";
        public string InitRead { get; set; } = "";
        public string SubCode { get; set; } = "";
        public string InitSpecial { get; set; } = "";
        /// <summary>
        /// device address, ID / POS / ADR / IP / Name
        /// </summary>
        public String DeviceAddress { get; set; } = "";
        public String DeviceOption { get; set; } = "";

        private String _TemplateDescription = "";
        /// <summary>
        /// Setting it also runs UpdateTagValues, which refreshes the tags' channel, group and
        /// device names.
        /// </summary>
        public String TemplateDescription
        {
            get
            {
                return _TemplateDescription;
            }
            set
            {
                _TemplateDescription = value;
                UpdateTagValues(this.Tags);
            }
        }
        #endregion
        #region Default properties
        /// <summary>
        /// Resolves the cache live time inherited from above: when GroupName is set and the channel
        /// named ChannelName contains that group, the group's CacheLiveTime is used, or its
        /// ChacheLiveTimeDefault if that is empty; otherwise the channel's CacheLiveTime, or its
        /// default. Example: GroupName "G1" on a channel that has G1, group CacheLiveTime "" and
        /// group default "60" returns "60". The device's own CacheLiveTime is not read here.
        /// </summary>
        public String ChacheLiveTimeDefault
        {
            get
            {
                //implement default settigs behavior
                if (this.GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.CacheLiveTime == "")
                        return G.ChacheLiveTimeDefault;
                    else
                        return G.CacheLiveTime;
                }
                else //No group -> Take channels configuration
                {
                    // Also reached when GroupName names a group the channel does not contain, so
                    // an unknown group name falls back to the channel's value.
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.CacheLiveTime == "")
                        return C.ChacheLiveTimeDefault;
                    else
                        return C.CacheLiveTime;
                }
            }
        }

        /// <summary>
        /// Same group-then-channel lookup as ChacheLiveTimeDefault, applied to InitRead.
        /// </summary>
        public String InitReadDefault
        {
            get
            {
                //implement default settigs behavior
                if (this.GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.InitRead == "")
                        return G.InitReadDefault;
                    else
                        return G.InitRead;
                }
                else //No group -> Take channels configuration
                {
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.InitRead == "")
                        return C.InitReadDefault;
                    else
                        return C.InitRead;
                }
            }
        }

        /// <summary>
        /// Same group-then-channel lookup, applied to NrOfTelegrams; a non-empty group value wins
        /// over anything the channel holds.
        /// </summary>
        public String NrOfTelegramsDefault
        {
            get
            {
                //implement default settigs behavior
                if (this.GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.NrOfTelegrams == "")
                        return G.NrOfTelegramsDefault;
                    else
                        return G.NrOfTelegrams;
                }
                else //No group -> Take channels configuration
                {
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.NrOfTelegrams == "")
                        return C.NrOfTelegramsDefault;
                    else
                        return C.NrOfTelegrams;
                }
            }
        }

        /// <summary>
        /// Same lookup for SubCode; the condition reads the backing field _GroupName, which always
        /// holds the same value as GroupName.
        /// </summary>
        public String SubCodeDefault
        {
            get
            {
                //implement default settigs behavior
                if (this._GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.SubCode == "")
                        return G.SubCodeDefault;
                    else
                        return G.SubCode;
                }
                else //No group -> Take channels configuration
                {
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.SubCode == "")
                        return C.SubCodeDefault;
                    else
                        return C.SubCode;
                }
            }
        }

        /// <summary>
        /// Same group-then-channel lookup, applied to InitSpecial.
        /// </summary>
        public String InitSpecialDefault
        {
            get
            {
                //implement default settigs behavior
                if (this._GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.InitSpecial == "")
                        return G.InitSpecialDefault;
                    else
                        return G.InitSpecial;
                }
                else //No group -> Take channels configuration
                {
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.InitSpecial == "")
                        return C.InitSpecialDefault;
                    else
                        return C.InitSpecial;
                }
            }
        }

        /// <summary>
        /// Same lookup for Retries. Example: no group, channel Retries "3" returns "3"; channel
        /// Retries "" returns the channel's RetriesDefault.
        /// </summary>
        public String RetriesDefault
        {
            get
            {
                //implement default settigs behavior
                if (this._GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.Retries == "")
                        return G.RetriesDefault;
                    else
                        return G.Retries;
                }
                else //No group -> Take channels configuration
                {
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.Retries == "")
                        return C.RetriesDefault;
                    else
                        return C.Retries;
                }
            }
        }

        /// <summary>
        /// Same group-then-channel lookup, applied to Timeout.
        /// </summary>
        public String TimeoutDefault
        {
            get
            {
                //implement default settigs behavior
                if (this._GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.Timeout == "")
                        return G.TimeoutDefault;
                    else
                        return G.Timeout;
                }
                else //No group -> Take channels configuration
                {
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.Timeout == "")
                        return C.TimeoutDefault;
                    else
                        return C.Timeout;
                }
            }
        }

        /// <summary>
        /// Same group-then-channel lookup, applied to Delay.
        /// </summary>
        public String DelayDefault
        {
            get
            {
                //implement default settigs behavior
                if (this._GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.Delay == "")
                        return G.DelayDefault;
                    else
                        return G.Delay;
                }
                else //No group -> Take channels configuration
                {
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.Delay == "")
                        return C.DelayDefault;
                    else
                        return C.Delay;
                }
            }
        }

        /// <summary>
        /// Same group-then-channel lookup, applied to RestartTime.
        /// </summary>
        public String RestartTimeDefault
        {
            get
            {
                //implement default settigs behavior
                if (this._GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).ContainsGroup(this.GroupName))
                {
                    GroupModel G = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName).GetGroup(this.GroupName);
                    if (G.RestartTime == "")
                        return G.RestartTimeDefault;
                    else
                        return G.RestartTime;
                }
                else //No group -> Take channels configuration
                {
                    ChannelModel C = ApplicationModel.MainContainer.Root.GetChannel(this.ChannelName);
                    if (C.RestartTime == "")
                        return C.RestartTimeDefault;
                    else
                        return C.RestartTime;
                }
            }
        }

        #endregion
        #region Public functions
        /// <summary>
        /// Orders devices by DeviceName using string.CompareTo, which is culture-sensitive; a null
        /// DeviceName on x makes the call throw.
        /// </summary>
        public class DeviceNameComparer : Comparer<DeviceModel>
        {
            public override int Compare(DeviceModel x, DeviceModel y)
            {
                return (x.DeviceName).CompareTo(y.DeviceName);
            }
        }

        /// <summary>
        /// Returns the first tag with that exact name; Enumerable.First throws
        /// InvalidOperationException when none matches, so check ContainsTag first if the name may
        /// be absent.
        /// </summary>
        public TagModel GetTag(String tagName)
        {
            return this.Tags.First(p => p.TagName.Equals(tagName));
        }

        public bool ContainsTag(String tagName)
        {
            return this.Tags.Exists(p => p.TagName.Equals(tagName));
        }

        /// <summary>
        /// Removes every tag with that name, so duplicates go together; an unknown name changes
        /// nothing.
        /// </summary>
        public void RemoveTag(String tagName)
        {
            this.Tags.RemoveAll(p => p.TagName.Equals(tagName));
        }

        /// <summary>
        /// Controls that fall back to ToString therefore show the device's display name.
        /// </summary>
        public override String ToString()
        {
            return this.DisplayName;
        }


        /// <summary>
        /// Overwrites each tag's group, channel and device names with this device's current values;
        /// used both for Tags and for the statistic tags.
        /// </summary>
        private void UpdateTagValues(IEnumerable<TagModel> tags)
        {
            foreach (TagModel t in tags)
            {
                t.GroupName = this.GroupName;
                t.ChannelName = this.ChannelName;
                t.DeviceName = this.DeviceName;
            }
        }

        /// <summary>
        /// Returns statistic tags. If statistic tags do not exist they are created and returned.
        /// </summary>
        /// <returns></returns>
        public List<TagModel> GetStatisticTags()
        {
            // Each statistic tag is created only while its field is null, so repeated calls reuse
            // the same instances; the fields are NonSerialized, so after deserialization they are
            // null and are recreated here.
            if (this.Statistics_WriteRequests == null)
                this.Statistics_WriteRequests = CreateStatisticsTag("Statistics_WriteRequests");
            if (this.Statistics_OnLine == null)
                this.Statistics_OnLine = CreateStatisticsTag("Statistics_OnLine");
            if (this.Statistics_ReadRequests == null)
                this.Statistics_ReadRequests = CreateStatisticsTag("Statistics_ReadRequests");
            if (this.Statistics_Retries == null)
                this.Statistics_Retries = CreateStatisticsTag("Statistics_Retries");
            if (this.Statistics_SentPackets == null)
                this.Statistics_SentPackets = CreateStatisticsTag("Statistics_SentPackets");
            if (this.Statistics_ReceivedPackets == null)
                this.Statistics_ReceivedPackets = CreateStatisticsTag("Statistics_ReceivedPackets");

            // The six device tags go into a fresh list on each call and are relabelled, so a
            // rename made after their creation reaches them.
            List<TagModel> statisticTags = new List<TagModel>() {Statistics_WriteRequests, Statistics_OnLine, Statistics_ReadRequests, Statistics_Retries, Statistics_SentPackets ,Statistics_ReceivedPackets };
            UpdateTagValues(statisticTags);

            //Channnel tags
            if (this.channelTags == null || this.channelTags.Count == 0)
            {
                // Channel tags are built once, with a Channel_ prefix and empty device and group
                // names; Enabled is given access rights "3", while OnLine and Status keep the
                // default "1".
                this.channelTags = new List<TagModel>();
                channelTags.AddChannelTag(this.ChannelName, "Enabled", "3");
                channelTags.AddChannelTag(this.ChannelName, "OnLine");
                channelTags.AddChannelTag(this.ChannelName, "Status");
            }
            else
            {
                // On later calls only the channel name is refreshed and device and group are
                // cleared again, so these tags stay tied to the channel rather than to the device.
                foreach (var t in channelTags)
                {
                    t.DeviceName = string.Empty;
                    t.GroupName = string.Empty;
                    t.ChannelName = this.ChannelName;
                }
            }

            //Add channel tags to devices statitic tag list
            statisticTags.AddRange(this.channelTags);

            // The list always holds nine tags: the six device statistics first, then the three
            // channel tags.
            return statisticTags;
        }

        /// <summary>
        /// Filled by GetStatisticTags; null until its first call.
        /// </summary>
        private List<TagModel> channelTags;

        /// <summary>
        /// Builds one device-level statistic tag stamped with the device's current names, flagged
        /// IsStatisticTag and given access rights "1".
        /// </summary>
        private TagModel CreateStatisticsTag(string name)
        {
            return new TagModel()
            {
                TagName = name,
                AccessRights = "1",
                DeviceName = this.DeviceName,
                GroupName = this.GroupName,
                ChannelName = this.ChannelName,
                IsStatisticTag=true
            };
        }
        #endregion
        #region ICloneable implementation
        /// <summary>
        /// The ChannelName and GroupName setters in the initializer call UpdateTagValues while the
        /// new device's Tags is still empty, so they touch no tags. Statistic and channel tags are
        /// not carried over; the copy creates its own on its first GetStatisticTags call.
        /// </summary>
        public object Clone()
        {
            DeviceModel newDevice = new DeviceModel() { CacheLiveTime = CacheLiveTime, ChannelName = ChannelName, Delay = Delay, Description = Description, ImagePath = ImagePath, InitRead = InitRead, InitSpecial = InitSpecial, IsSelected = this.IsSelected, NrOfTelegrams = NrOfTelegrams, ObjectTag = this.ObjectTag, RestartTime = RestartTime, Retries = Retries, SubCode = SubCode, Timeout = Timeout, DeviceAddress = this.DeviceAddress, DeviceOption = this.DeviceOption, DisplayName = this.DisplayName, GroupName = this.GroupName };

            foreach (var tag in Tags) //Run through tags and add them to the new device
            {
                // No UpdateTagValues runs after this loop, so each added tag keeps the names
                // TagModel.Clone gives it.
                newDevice.Tags.Add((TagModel)tag.Clone());
            }

            return newDevice;
        }
        #endregion
        #region CSV data handling for String handling
        /// <summary>
        /// Writes name, address and description in that order; for example DisplayName "Meter1",
        /// DeviceAddress "5" and Description "Hall" give "Meter1;5;Hall" with the default
        /// separator.
        /// </summary>
        public string ToCsvString(char separator = ';')
        {
            return $"{DisplayName}{separator}{DeviceAddress}{separator}{Description}";
        }

        public string[] RawCsvData { get; set; }
        #endregion
    }
}
