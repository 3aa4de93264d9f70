// Stand-in for the OPC DA client library (not served by any registry): an item and the update
// rate of the group it is subscribed in.
namespace OpcLabs.EasyOpc.DataAccess
{
    public class DAItemDescriptor
    {
        public DAItemDescriptor(string itemId)
        {
            ItemId = itemId;
        }

        public string ItemId { get; }
    }

    public class DAGroupParameters
    {
        public DAGroupParameters(int requestedUpdateRate)
        {
            RequestedUpdateRate = requestedUpdateRate;
        }

        /// <summary>
        /// Milliseconds between deliveries.
        /// </summary>
        public int RequestedUpdateRate { get; }
    }
}
