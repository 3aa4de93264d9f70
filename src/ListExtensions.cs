/*
 * Adds a channel-level statistic tag to a tag list: its name gets the Channel_ prefix, device and
 * group names stay empty, and access rights default to "1".
 */
using System;
using System.Collections.Generic;

namespace MbusOpcServerInterface
{
    public static class ListExtensions
    {
        public static void AddChannelTag(this List<TagModel> tags, string channelName, string tagName,
            string accessRights = "1")
        {
            tags.Add(new TagModel()
            {
                ChannelName = channelName,
                GroupName = string.Empty,
                DeviceName = String.Empty,
                TagName = "Channel_" + tagName,
                AccessRights = accessRights,
                IsStatisticTag = true
            });
        }
    }
}
