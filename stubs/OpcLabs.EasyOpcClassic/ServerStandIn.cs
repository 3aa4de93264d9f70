// Stand-in for the M-Bus OPC server, which commands meters and is not rebuilt: one table of
// item values per process, keyed by server ProgID and item id, shared by every EasyDAClient.
using System.Collections.Generic;

namespace OpcLabs.EasyOpc.DataAccess
{
    internal static class ServerStandIn
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private static string Key(ServerDescriptor server, DAItemDescriptor item)
        {
            return server.ServerClass + "|" + item.ItemId;
        }

        public static void Write(ServerDescriptor server, DAItemDescriptor item, object value)
        {
            lock (values)
            {
                values[Key(server, item)] = value;
            }
        }

        /// <summary>
        /// False for an item that was never written.
        /// </summary>
        public static bool TryRead(ServerDescriptor server, DAItemDescriptor item, out object value)
        {
            lock (values)
            {
                return values.TryGetValue(Key(server, item), out value);
            }
        }
    }
}
