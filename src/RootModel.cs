using System;
using System.Linq;
using System.Collections.Generic;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// The root of the tree: the channels and the project-wide settings that channels fall back
    /// to. An AutoDisconnect of "0" means off.
    /// </summary>
    public class RootModel : PropertyChangedBase, ICloneable
    {
        #region Properties
        public List<ChannelModel> Channels { get; private set; } = new List<ChannelModel>();
        public string ObjectTag { get; set; } = "[Root]";
        public string Retries { get; set; } = "";
        public string Timeout { get; set; } = "";
        public string RestartTime { get; set; } = "";
        public string Delay { get; set; } = "";
        public string CacheLiveTime { get; set; } = "";
        public string NrOfTelegrams { get; set; } = "";
        public string InitRead { get; set; } = "";
        public string SubCode { get; set; } = "";
        public string InitSpecial { get; set; } = "";
        public string AutoDisconnect { get; set; } = "0";
        public string AutoDisconnectTime { get; set; } = "60";
        public string[] RawCsvData { get; set; }
        #endregion

        #region Methods
        public bool ContainsChannel(string channelName)
        {
            return Channels.Exists(p => p.ChannelName.Equals(channelName));
        }
        /// <summary>
        /// Null when no channel has this name.
        /// </summary>
        public ChannelModel GetChannel(string channelName)
        {
            return Channels.FirstOrDefault(p => p.ChannelName.Equals(channelName));
        }
        public void RemoveChannel(string channelName)
        {
            Channels.RemoveAll(p => p.ChannelName.Equals(channelName));
        }

        /// <summary>
        /// The settings are copied; the channel list is a list of its own holding the same
        /// channels, so clearing it leaves this root's tree as it is.
        /// </summary>
        public object Clone()
        {
            return new RootModel()
            {
                Channels = new List<ChannelModel>(Channels),
                ObjectTag = ObjectTag,
                Retries = Retries,
                Timeout = Timeout,
                RestartTime = RestartTime,
                Delay = Delay,
                CacheLiveTime = CacheLiveTime,
                NrOfTelegrams = NrOfTelegrams,
                InitRead = InitRead,
                SubCode = SubCode,
                InitSpecial = InitSpecial,
                AutoDisconnect = AutoDisconnect,
                AutoDisconnectTime = AutoDisconnectTime,
            };
        }
        #endregion
    }
}
