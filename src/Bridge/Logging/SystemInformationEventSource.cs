using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Logging
{
    /// <summary>
    /// Event source for the request objects that check their arguments before a call is sent
    /// (CommandParamsRequest, TriggerDriverUpdateRequest). It declares no events of its own;
    /// UtilHelper writes self-describing events to it at the level it is given.
    /// </summary>
    [EventSource(Name = "Ixvevo-Bridge-SystemInformation")]
    public sealed class SystemInformationEventSource : EventSource
    {
        /// <summary>
        /// The single instance; an event source name may be registered only once per process.
        /// </summary>
        public static readonly SystemInformationEventSource Log = new SystemInformationEventSource();

        /// <summary>
        /// Private, so that Log stays the only instance.
        /// </summary>
        private SystemInformationEventSource()
        {
        }
    }
}
