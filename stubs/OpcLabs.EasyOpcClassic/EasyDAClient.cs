// Stand-in for the OPC DA client library (not served by any registry): a client of the
// in-process server stand-in. Writes go into its table; each subscribed item is delivered at
// its group's update rate with the value last written and good quality, or, when never
// written, with no value and the waiting-for-initial-data quality.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OpcLabs.EasyOpc.DataAccess.OperationModel;

namespace OpcLabs.EasyOpc.DataAccess
{
    public class EasyDAClient : IDisposable
    {
        private readonly List<DAItemGroupArguments> subscriptions = new List<DAItemGroupArguments>();
        private readonly Dictionary<int, Timer> timers = new Dictionary<int, Timer>();

        public static EasyDASharedParameters SharedParameters { get; } = new EasyDASharedParameters();

        public EasyDAInstanceParameters InstanceParameters { get; } = new EasyDAInstanceParameters();

        public bool Isolated { get; set; }

        public event EventHandler<EasyDAItemChangedEventArgs> ItemChanged;

        public void WriteItemValue(ServerDescriptor serverDescriptor, DAItemDescriptor itemDescriptor, object value)
        {
            ServerStandIn.Write(serverDescriptor, itemDescriptor, value);
        }

        /// <summary>
        /// Starts the deliveries; returns a handle per item.
        /// </summary>
        public int[] SubscribeMultipleItems(DAItemGroupArguments[] argumentsArray)
        {
            lock (subscriptions)
            {
                int first = subscriptions.Count + 1;
                subscriptions.AddRange(argumentsArray);
                foreach (int rate in argumentsArray.Select(a => a.GroupParameters.RequestedUpdateRate).Where(r => !timers.ContainsKey(r)).Distinct())
                {
                    timers.Add(rate, new Timer(state => Deliver(rate), null, 0, rate));
                }
                return Enumerable.Range(first, argumentsArray.Length).ToArray();
            }
        }

        public void UnsubscribeAllItems()
        {
            lock (subscriptions)
            {
                foreach (Timer timer in timers.Values)
                {
                    timer.Dispose();
                }
                timers.Clear();
                subscriptions.Clear();
            }
        }

        public void Dispose()
        {
            UnsubscribeAllItems();
        }

        /// <summary>
        /// Runs under the lock, so no delivery follows UnsubscribeAllItems.
        /// </summary>
        private void Deliver(int rate)
        {
            lock (subscriptions)
            {
                foreach (DAItemGroupArguments arguments in subscriptions.Where(a => a.GroupParameters.RequestedUpdateRate == rate).ToList())
                {
                    object value;
                    DAVtq vtq = ServerStandIn.TryRead(arguments.ServerDescriptor, arguments.ItemDescriptor, out value)
                        ? new DAVtq(value, DateTime.UtcNow, new DAQuality(DAStatusChoice.GoodOther))
                        : new DAVtq(null, DateTime.UtcNow, new DAQuality(DAStatusChoice.WaitingForInitialData));
                    ItemChanged?.Invoke(this, new EasyDAItemChangedEventArgs(arguments, vtq, null));
                }
            }
        }
    }
}
