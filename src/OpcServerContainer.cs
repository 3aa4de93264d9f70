using MbusOpcServerInterface.CSVParser;
using MbusOpcServerInterface.Helpers;
using Velnoza.Wpf.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MbusOpcServerInterface
{
    public class OpcServerContainer : ITreeNodeModel
    {
        /// <summary>
        /// Opacity defaults to fully opaque.
        /// </summary>
        public double Opacity { get; set; } = 1;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerContainer"/> class.
        /// </summary>
        public OpcServerContainer()
        {
            Root = new RootModel();
        }

        /// <summary>
        /// The root item which always expands out to contain all other nodes
        /// </summary>
        public RootModel Root { get; set; }

        /// <summary>
        /// Indicates whether this instance is expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Indicates whether this instance can be expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can be expanded; otherwise, <c>false</c>.
        /// </value>
        public bool CanExpand { get; set; }

        /// <summary>
        /// Gets or sets the item's display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the item's tooltip.
        /// </summary>
        /// <value>
        /// The tool tip.
        /// </value>
        public string ToolTip { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Indicates whether this instance can be dragged and dropped.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be dragged and dropped; otherwise, <c>false</c>.
        /// </value>
        public bool AllowDrop { get; set; }

        /// <summary>
        /// Clears this instance by setting the root to a new empty root.
        /// </summary>
        public void Clear()
        {
            // Clear replaces Root with a new instance, so references to the previous RootModel
            // keep the old tree.
            Root = new RootModel();
        }

        /// <summary>
        /// The channel is removed by name, the same as RemoveChannel below.
        /// </summary>
        public void removeChannel(ChannelModel channel2Remove)
        {
            Root.RemoveChannel(channel2Remove.ChannelName);
        }


        /// <summary>
        /// Pastes a copy of a device
        /// </summary>
        /// <param name="device">The device to copy</param>
        /// <param name="channel">The channel where the device should be pasted</param>
        /// <param name="_group">The group where the device should be pasted</param>
        public object CopyAndPasteDevice(DeviceModel device, ChannelModel channel, GroupModel _group)
        {
            // At least one of channel and _group must be non-null; with both null the first
            // dereference throws.
            DeviceModel newDevice = device.Clone() as DeviceModel;
            bool alreadyExists = false;
            if(channel != null)
            {
                alreadyExists = channel.ContainsDevice(device.DeviceName);
                newDevice.ChannelName = channel.ChannelName;
            }
            else
            {
                alreadyExists = _group.ContainsDevice(device.DeviceName);
                newDevice.ChannelName = _group.ChannelName;
            }

            // When a group is given, it overrides the channel-based check above: the name clash is
            // tested against the group's devices, and the copy is added to the group. Without a
            // group it goes directly under the channel.
            if(_group != null)
            {
                newDevice.GroupName = _group.GroupName;
                alreadyExists = _group.ContainsDevice(device.DeviceName);
            }
            else
            {
                alreadyExists = channel.ContainsDevice(device.DeviceName);
                newDevice.GroupName = "";
            }
            
            if (alreadyExists)
            {
                // Renaming happens only on a clash; otherwise the copy keeps the source's name.
                newDevice.DeviceName = newDevice.GetNextFreeName(device.DeviceName);
            }
            
            if (_group != null)
            {
                _group.Devices.Add(newDevice);
            }
            else
            {
                channel.Devices.Add(newDevice);
            }

            return newDevice;
        }

        /// <summary>
        /// Pastes a copy of a group
        /// </summary>
        /// <param name="_group">The group to copy</param>
        /// <param name="channel">The channel where the group should be pasted</param>
        public object CopyAndPasteGroup(GroupModel _group, ChannelModel channel)
        {
            GroupModel newGroup = _group.Clone() as GroupModel;
            newGroup.ChannelName = channel.ChannelName;

            if (channel.ContainsGroup(_group.GroupName))
            {
                newGroup.GroupName = newGroup.GetNextFreeName(_group.GroupName);
            }

            channel.Groups.Add(newGroup);

            return newGroup;
        }

        /// <summary>
        /// Pastes a copy of a channel
        /// </summary>
        /// <param name="channel">The channel to copy</param>
        public object CopyAndPasteChannel(ChannelModel channel)
        {
            ChannelModel newChannel = channel.Clone() as ChannelModel;

            if (Root.ContainsChannel(channel.ChannelName))
            {
                newChannel.ChannelName = newChannel.GetNextFreeName(channel.ChannelName);
            }

            Root.Channels.Add(newChannel);

            return newChannel;
        }

        /// <summary>
        /// Pastes a copy of a tag
        /// </summary>
        /// <param name="tag">The tag to copy</param>
        /// <param name="device">The device where the tag should be pasted</param>
        public object CopyAndPasteTag(TagModel tag, DeviceModel device)
        {
            // Statistic tags are never copied, and the caller gets null instead of a new tag.
            if (tag.IsStatisticTag)
            {
                return null;
            }
            TagModel newTag = tag.Clone() as TagModel;

            newTag.DeviceName = device.DeviceName;
            newTag.GroupName = device.GroupName;
            newTag.ChannelName = device.ChannelName;

            if (device.ContainsTag(tag.TagName))
            {
                newTag.TagName = newTag.GetNextFreeName(tag.TagName);
            }

            device.Tags.Add(newTag);

            return newTag;
        }

        /// <summary>
        /// cut and paste a tag
        /// </summary>
        /// <param name="tag">The tag to move</param>
        /// <param name="device">The device where the tag should be pasted</param>
        public void CutAndPasteTag(TagModel tag, DeviceModel device)
        {
            if (tag.IsStatisticTag)
            {
                return;
            }
            // The clash check runs before the tag is removed, so a rejected paste leaves the tag
            // where it was. Pasting onto the device that already holds the tag is also rejected,
            // because its own name is found there.
            if (device.ContainsTag(tag.TagName))
            {
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(258) + " " + tag.TagName + ".");
                return;
            }
            // An empty GroupName means the owning device sits directly under the channel rather
            // than in a group.
            if(tag.GroupName == "")
            {
                Root.GetChannel(tag.ChannelName).GetDevice(tag.DeviceName).RemoveTag(tag.TagName);
            }
            else
            {
                Root.GetChannel(tag.ChannelName).GetGroup(tag.GroupName).GetDevice(tag.DeviceName).RemoveTag(tag.TagName);
            }
            
            // The location names are overwritten only after removal, because removal finds the tag
            // by its old channel, group and device names.
            tag.DeviceName = device.DeviceName;
            tag.GroupName = device.GroupName;
            tag.ChannelName = device.ChannelName;

            device.Tags.Add(tag);
        }

        /// <summary>
        /// cut and paste a channel
        /// </summary>
        /// <param name="channel">The channel to move</param>
        public void CutAndPasteChannel(ChannelModel channel)
        {
        }

        /// <summary>
        /// cut and paste a group
        /// </summary>
        /// <param name="group">The group to move</param>
        /// <param name="channel">The channel where the group should be pasted</param>
        public void CutAndPasteGroup(GroupModel group, ChannelModel channel)
        {
            // The check comes first so that a rejected paste leaves the group in its old channel.
            if (channel.ContainsGroup(group.GroupName))
            {
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(256) + " " + group.GroupName + ".");
                return;
            }
            // Removal uses the group's old ChannelName, so it must run before ChannelName is
            // reassigned below.
            Root.GetChannel(group.ChannelName).RemoveGroup(group.GroupName);

            group.ChannelName = channel.ChannelName;
            channel.Groups.Add(group);
        }

        /// <summary>
        /// cut and paste a device
        /// </summary>
        /// <param name="device">The device to move</param>
        /// <param name="channel">The channel where the device should be pasted</param>
        /// <param name="group">The group where the device should be pasted</param>
        public void CutAndPasteDevice(DeviceModel device, ChannelModel channel, GroupModel group)
        {
            string newGroupName = "";
            string newChannelName = "";

            // A given group decides both the clash scope and the target list. The channel name
            // comes from channel if given, otherwise from the group.
            if (group != null)
            {
                newGroupName = group.GroupName;
            }

            if (channel != null)
            {
                newChannelName = channel.ChannelName;
            }
            else
            {
                newChannelName = group.ChannelName;
            }

            bool deviceAlreadyExists = false;
            if (group == null)
            {
                deviceAlreadyExists = channel.ContainsDevice(device.DeviceName);
            }
            else
            {
                deviceAlreadyExists = group.ContainsDevice(device.DeviceName);
            }
            if(deviceAlreadyExists)
            {
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(257) + " " + device.DeviceName + ".");
                return;
            }

            if (group != null)
            {
                RemoveDevice(device);

                // Names are reassigned only after removal, because removal looks the device up by
                // its old names.
                device.ChannelName = newChannelName;
                device.GroupName = newGroupName;

                group.Devices.Add(device);
            }
            else
            {
                RemoveDevice(device);

                device.ChannelName = newChannelName;
                device.GroupName = newGroupName;

                channel.Devices.Add(device);
            }
        }

        /// <summary>
        /// Tags of ungrouped devices come before tags of grouped devices within each channel.
        /// ToList iterates over snapshots, so the tree is not enumerated live.
        /// </summary>
        public List<TagModel> GetAllTags()
        {
            List<TagModel> tags = new List<TagModel>();
            foreach (var c in Root.Channels.ToList())
            {
                foreach (var d in c.Devices.ToList())
                {
                    foreach (var t in d.Tags.ToList())
                    {
                        tags.Add(t);
                    }
                }
                foreach (var g in c.Groups.ToList())
                {
                    foreach (var d in g.Devices.ToList())
                    {
                        foreach (var t in d.Tags.ToList())
                        {
                            tags.Add(t);
                        }
                    }
                }
            }
            return tags;
        }

        /// <summary>
        /// Ungrouped devices of a channel are listed before that channel's grouped devices.
        /// </summary>
        public List<DeviceModel> GetAllDevices()
        {
            List<DeviceModel> devices = new List<DeviceModel>();
            foreach (var c in Root.Channels.ToList())
            {
                foreach (var d in c.Devices.ToList())
                {
                    devices.Add(d);
                }
                foreach (var g in c.Groups.ToList())
                {
                    foreach (var d in g.Devices)
                    {
                        devices.Add(d);
                    }
                }
            }
            return devices;
        }

        public List<GroupModel> GetAllGroups()
        {
            List<GroupModel> groups = new List<GroupModel>();
            foreach (var c in Root.Channels.ToList())
            {
                foreach (var g in c.Groups.ToList())
                {
                    groups.Add(g);
                }
            }
            return groups;
        }

        /// <summary>
        /// This returns Root's own list rather than a copy, so changes to it change the tree.
        /// </summary>
        public List<ChannelModel> GetAllChannels()
        {
            return Root.Channels;
        }

        /// <summary>
        /// Equals compares whole names. IgnoreNumber compares channel, group and tag names after
        /// GetNameWithoutNumber, but uses a prefix match for device names.
        /// </summary>
        public enum MatchMethod {  Equals, IgnoreNumber}
        /// <summary>
        /// A null or empty channel matches every channel. Where is lazy, so the filter runs against
        /// Root.Channels when the result is enumerated.
        /// </summary>
        public IEnumerable<ChannelModel> GetMatchingChannels(string channel, MatchMethod matchMethod = MatchMethod.Equals)
        {
            return Root.Channels.Where(c =>
                string.IsNullOrEmpty(channel) ||
                    (matchMethod == MatchMethod.Equals ? 
                        c.ChannelName.Equals(channel) : 
                        c.ChannelName.GetNameWithoutNumber().Equals(channel))
                );
        }

        /// <summary>
        /// GetAllGroups builds its list at call time, so groups added later are not seen. A null or
        /// empty argument disables that filter.
        /// </summary>
        public IEnumerable<GroupModel> GetMatchingGroups(string channel, string group, MatchMethod matchMethod = MatchMethod.Equals)
        {
            return GetAllGroups().Where(
                g => (string.IsNullOrEmpty(channel) || g.ChannelName.Equals(channel)) &&
                        (string.IsNullOrEmpty(group) || (matchMethod == MatchMethod.Equals ?
                            g.GroupName.Equals(group) :
                            g.GroupName.GetNameWithoutNumber().Equals(group)))
            );
        }
        /// <summary>
        /// The channel and group filters always match exactly, whatever the matchMethod. An empty
        /// group is a wildcard, so "" cannot be used to select only ungrouped devices.
        /// </summary>
        public IEnumerable<DeviceModel> GetMatchingDevices(string channel, string group, string device, MatchMethod matchMethod = MatchMethod.Equals)
        {
            return GetAllDevices().Where(t => 
                (string.IsNullOrEmpty(channel) || t.ChannelName.Equals(channel)) &&
                    (string.IsNullOrEmpty(group) || t.GroupName.Equals(group)) &&
                        (string.IsNullOrEmpty(device) || (matchMethod == MatchMethod.Equals ? 
                            t.DeviceName.Equals(device) :
                            t.DeviceName.StartsWith(device))
                        )
                );
        }
        /// <summary>
        /// matchMethod is not passed on, so device selection is always exact. Unlike the other
        /// filters, an empty or null tag is not a wildcard and matches no tag.
        /// </summary>
        public IEnumerable<TagModel> GetMatchingTags(string channel, string group, string device, string tag, MatchMethod matchMethod = MatchMethod.Equals)
        {
            return
                GetMatchingDevices(channel, group, device).SelectMany(d => d.Tags.Where(t => matchMethod == MatchMethod.Equals ? 
                                                                                        t.TagName.Equals(tag) :
                                                                                        t.TagName.GetNameWithoutNumber().Equals(tag)
                    )
                );
        }

        public void RemoveChannel(ChannelModel chan)
        {
            Root.RemoveChannel(chan.ChannelName);
        }
        public void RemoveGroup(GroupModel grp)
        {
            Root.GetChannel(grp.ChannelName).RemoveGroup(grp.GroupName);
        }
        public void RemoveDevice(DeviceModel device)
        {
            // An empty GroupName, or a group that no longer exists in the channel, means the
            // device is removed from the channel's direct device list.
            if (device.GroupName != "" && Root.GetChannel(device.ChannelName).ContainsGroup(device.GroupName))
            {
                Root.GetChannel(device.ChannelName).GetGroup(device.GroupName).RemoveDevice(device.DeviceName);
            }
            else
            {
                Root.GetChannel(device.ChannelName).RemoveDevice(device.DeviceName);
            }
        }

        /// <summary>
        /// activeChannel is required even when activeGroup is given, because it supplies the
        /// device's ChannelName.
        /// </summary>
        public DeviceModel LoadDeviceFromTemplate(string path2Template, ChannelModel activeChannel, GroupModel activeGroup, string name, string address, int modbusOffset)
        {
            DeviceModel device = new DeviceModel();

            CSVHandler.ParseTemplate(ref device, path2Template, modbusOffset);

            // A null address keeps whatever address the template parse left on the device.
            if(address != null)
            {
                device.DeviceAddress = address;
            }

            device.ChannelName = activeChannel.ChannelName;
            if (activeGroup != null)
            {
                device.GroupName = activeGroup.GroupName;
            }

            // The name always goes through GetNextFreeName here, unlike the paste methods, which
            // rename only on a clash. It is numbered among the devices of the channel and group
            // set above.
            device.DeviceName = device.GetNextFreeName(name);

            if (activeGroup != null)
            {
                activeGroup.Devices.Add(device);
            }
            else
            {
                activeChannel.Devices.Add(device);
            }


            return device;
        }


    }
}
