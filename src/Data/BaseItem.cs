using System;

namespace Velnoza.Data
{
    /// <summary>
    /// An item dragged onto the tree from another program: a gateway or a meter, with its name
    /// and address.
    /// </summary>
    [Serializable]
    public class BaseItem
    {
        public string Name { get; set; } = "";
        public string Address { get; set; } = "";
    }

    /// <summary>
    /// A gateway, dropped as a channel.
    /// </summary>
    [Serializable]
    public class GatewayItem : BaseItem
    {
    }

    /// <summary>
    /// A meter, dropped as a device.
    /// </summary>
    [Serializable]
    public class MeterItem : BaseItem
    {
    }
}
