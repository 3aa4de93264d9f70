/*
 * Picks a free numbered name for a new channel, group, device or tag among its siblings. All four
 * overloads strip any "-number" suffix from the requested name. They then ask the main container
 * for the names it matches with IgnoreNumber in the same scope, and append the lowest unused
 * number from 2 up.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MbusOpcServerInterface.Helpers
{
    public static class ItemModelExtensions
    {
        /// <summary>
        /// Scope for channels is the whole container; the channelModel argument itself is not read.
        /// </summary>
        public static string GetNextFreeName(this ChannelModel channelModel, string name)
        {
            /*
             * Visit all items with the same name, except for the last number.
             * Find the lowest number that is unused, that is:
             * item0 (or just item)
             * item1
             *       (item2)
             * item3
             * item4
             * then item2 is the lowest free item number.
             */
            try
            {
				// "Meter-03" is reduced to "Meter" so the search covers every numbered variant.
				if (!String.IsNullOrEmpty(CsvHelper.GetNameNumber(name)))
                {
                    name = CsvHelper.GetNameWithoutNumber(name);
                }

                // Entries without a number yield null here and are filtered out before parsing.
                IEnumerable<string> numbers = ApplicationModel.MainContainer
                    .GetMatchingChannels(name, OpcServerContainer.MatchMethod.IgnoreNumber)
                    .Select(s => CsvHelper.GetNameNumber(s.ChannelName));

                // With no matches the stripped name is returned unchanged, with no number added.
                if (numbers.Count() > 0)
                {
                    // Find first who doesn't exist
                    int newNumber = Enumerable.Range(2, int.MaxValue - 1).Except(
                        numbers.Where(s => s != null).Select(s => int.Parse(s))
                    ).FirstOrDefault();
                    // For existing "Meter", "Meter-02" and "Meter-04", the parsed set is {2, 4},
                    // so the first free number is 3 and the result is "Meter-03". Numbers of 100
                    // and more print all their digits.
                    return string.Format("{0}-{1:00}", name, newNumber);
                }
            }
            catch
            {
            }
            // Reached when nothing matched or an exception was swallowed, such as int.Parse
            // overflowing on a long digit run. The name has already lost its suffix.
            return name;
        }

        /// <summary>
        /// Groups are searched within groupModel's channel.
        /// </summary>
        public static string GetNextFreeName(this GroupModel groupModel, string name)
        {
            try
            {
				if (!String.IsNullOrEmpty(CsvHelper.GetNameNumber(name)))
                {
                    name = CsvHelper.GetNameWithoutNumber(name);
                }

                IEnumerable<string> numbers = ApplicationModel.MainContainer
                    .GetMatchingGroups(groupModel.ChannelName, name, OpcServerContainer.MatchMethod.IgnoreNumber)
                    .Select(g => CsvHelper.GetNameNumber(g.GroupName));

                if (numbers.Count() > 0)
                {
                    // Find first who doesn't exist
                    int newNumber = Enumerable.Range(2, int.MaxValue - 1).Except(
                        numbers.Where(s => s != null).Select(s => int.Parse(s))
                    ).FirstOrDefault();
                    return string.Format("{0}-{1:00}", name, newNumber);
                }
            }
            catch
            {
            }
            return name;
        }

        /// <summary>
        /// Devices are searched within deviceModel's channel and group.
        /// </summary>
        public static string GetNextFreeName(this DeviceModel deviceModel, string name)
        {
            try
            {
				if (!String.IsNullOrEmpty(CsvHelper.GetNameNumber(name)))
                {
                    name = CsvHelper.GetNameWithoutNumber(name);
                }

                IEnumerable<string> numbers = ApplicationModel.MainContainer
                    .GetMatchingDevices(deviceModel.ChannelName, deviceModel.GroupName, name, OpcServerContainer.MatchMethod.IgnoreNumber)
                    .Select(d => CsvHelper.GetNameNumber(d.DeviceName));

                if (numbers.Count() > 0)
                {
                    // Find first who doesn't exist
                    int newNumber = Enumerable.Range(2, int.MaxValue - 1).Except(
                        numbers.Where(s => s != null).Select(s => int.Parse(s))
                    ).FirstOrDefault();
                    return string.Format("{0}-{1:00}", name, newNumber);
                }
            }
            catch
            {
            }
            return name;
        }

        /// <summary>
        /// Tags are searched within tagModel's channel, group and device.
        /// </summary>
        public static string GetNextFreeName(this TagModel tagModel, string name)
        {
            try
            {
				if (!String.IsNullOrEmpty(CsvHelper.GetNameNumber(name)))
                {
                    name = CsvHelper.GetNameWithoutNumber(name);
                }

                IEnumerable<string> numbers = ApplicationModel.MainContainer
                    .GetMatchingTags(tagModel.ChannelName, tagModel.GroupName, tagModel.DeviceName, name, OpcServerContainer.MatchMethod.IgnoreNumber)
                    .Select(t => CsvHelper.GetNameNumber(t.TagName));

                if (numbers.Count() > 0)
                {
                    // Find first who doesn't exist
                    int newNumber = Enumerable.Range(2, int.MaxValue - 1).Except(
                        numbers.Where(s => s != null).Select(s => int.Parse(s))
                    ).FirstOrDefault();
                    return string.Format("{0}-{1:00}", name, newNumber);
                }
            }
            catch
            {
            }
            return name;
        }
    }
}
