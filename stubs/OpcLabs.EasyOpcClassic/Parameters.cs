// Stand-in for the OPC DA client library (not served by any registry): the connection
// settings the program sets. The in-process server stand-in needs none of them.
namespace OpcLabs.EasyOpc.DataAccess
{
    /// <summary>
    /// Nothing in these stubs reads the values set here; they only hold them. The library itself
    /// uses such settings to time its reconnects, detaches and reads.
    /// </summary>
    public class EasyDASharedParameters
    {
        public ClientParametersClass ClientParameters { get; } = new ClientParametersClass();
        public MachineParametersClass MachineParameters { get; } = new MachineParametersClass();
        public EngineParametersClass EngineParameters { get; } = new EngineParametersClass();

        public class ClientParametersClass
        {
            public int ServerShutdownReconnectDelay { get; set; }
            public int ServerFailedReconnectDelay { get; set; }
            public int ServerStatusCheckPeriod { get; set; }
            public int ClientReconnectDelay { get; set; }
        }

        public class MachineParametersClass
        {
            public int MachineReconnectDelay { get; set; }
        }

        public class EngineParametersClass
        {
            public int MaxClientAge { get; set; }
            public int MaxTopicAge { get; set; }
        }
    }

    public class EasyDAInstanceParameters
    {
        public ModeClass Mode { get; } = new ModeClass();
        public HoldPeriodsClass HoldPeriods { get; } = new HoldPeriodsClass();
        public TimeoutsClass Timeouts { get; } = new TimeoutsClass();

        public class ModeClass
        {
            public bool AllowAsynchronousMethod { get; set; }
            public bool AllowSynchronousMethod { get; set; }
        }

        public class HoldPeriodsClass
        {
            public int ItemDetach { get; set; }
            public int ServerDetach { get; set; }
            public int TopicRead { get; set; }
            public int TopicWrite { get; set; }
        }

        public class TimeoutsClass
        {
            public int ReadItem { get; set; }
        }
    }
}
