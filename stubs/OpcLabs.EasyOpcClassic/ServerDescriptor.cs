// Stand-in for the OPC DA client library (not served by any registry): names the OPC server.
namespace OpcLabs.EasyOpc
{
    public class ServerDescriptor
    {
        public ServerDescriptor(string serverClass)
        {
            ServerClass = serverClass;
        }

        /// <summary>
        /// The ProgID of the server.
        /// </summary>
        public string ServerClass { get; }
    }
}
