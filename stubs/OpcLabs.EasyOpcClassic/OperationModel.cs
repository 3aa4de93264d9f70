// Stand-in for the OPC DA client library (not served by any registry): what a subscription
// delivers, and the exception of a failed operation.
using System;
using OpcLabs.EasyOpc.DataAccess;

namespace OpcLabs.EasyOpc.DataAccess.OperationModel
{
    public class DAItemGroupArguments
    {
        public DAItemGroupArguments(ServerDescriptor serverDescriptor, DAItemDescriptor itemDescriptor, DAGroupParameters groupParameters, object state)
        {
            ServerDescriptor = serverDescriptor;
            ItemDescriptor = itemDescriptor;
            GroupParameters = groupParameters;
            State = state;
        }

        public ServerDescriptor ServerDescriptor { get; }
        public DAItemDescriptor ItemDescriptor { get; }
        public DAGroupParameters GroupParameters { get; }

        /// <summary>
        /// The caller's object, handed back with each change.
        /// </summary>
        public object State { get; }
    }

    public class EasyDAItemChangedEventArgs : EventArgs
    {
        public EasyDAItemChangedEventArgs(DAItemGroupArguments arguments, DAVtq vtq, Exception exception)
        {
            Arguments = arguments;
            Vtq = vtq;
            Exception = exception;
        }

        public DAItemGroupArguments Arguments { get; }

        /// <summary>
        /// Null when the read failed; Exception then says why.
        /// </summary>
        public DAVtq Vtq { get; }

        public Exception Exception { get; }
    }
}

namespace OpcLabs.EasyOpc.OperationModel
{
    /// <summary>
    /// A failed OPC operation; InnerException holds the server's COM error.
    /// </summary>
    public class OpcException : Exception
    {
    }
}
