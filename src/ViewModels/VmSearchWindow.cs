using System;
using System.Collections.Generic;
using System.Linq;

namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// Finds the channels, groups, devices and tags whose names contain the search text,
    /// ignoring case; an empty text finds every node of the kinds ticked.
    /// </summary>
    public class VmSearchWindow : PropertyChangedBase
    {
        private List<object> foundObjects = new List<object>();

        public string SearchText { get; set; } = "";
        public bool SearchChannels { get; set; } = true;
        public bool SearchGroups { get; set; } = true;
        public bool SearchDevices { get; set; } = true;
        public bool SearchTags { get; set; } = true;

        /// <summary>
        /// The nodes found, channels first and tags last.
        /// </summary>
        public List<object> FoundObjects
        {
            get { return foundObjects; }
            private set
            {
                foundObjects = value;
                OnPropertyChanged("FoundObjects");
            }
        }

        public void FindSearchData()
        {
            OpcServerContainer container = ApplicationModel.MainContainer;
            var found = new List<object>();
            if (SearchChannels)
                found.AddRange(container.GetAllChannels().Where(c => Matches(c.ChannelName)));
            if (SearchGroups)
                found.AddRange(container.GetAllGroups().Where(g => Matches(g.GroupName)));
            if (SearchDevices)
                found.AddRange(container.GetAllDevices().Where(d => Matches(d.DeviceName)));
            if (SearchTags)
                found.AddRange(container.GetAllTags().Where(t => Matches(t.TagName)));
            FoundObjects = found;
        }

        private bool Matches(string name)
        {
            return name.IndexOf(SearchText ?? "", StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
