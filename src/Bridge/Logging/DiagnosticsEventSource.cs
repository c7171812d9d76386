using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Logging
{
    /// <summary>
    /// Event source for the diagnostics helpers (device, print, service and registry calls).
    /// It declares no events of its own; UtilHelper and RpcClientUtil write self-describing
    /// events to it at the level they choose.
    /// </summary>
    [EventSource(Name = "Ixvevo-Bridge-Diagnostics")]
    public sealed class DiagnosticsEventSource : EventSource
    {
        /// <summary>
        /// The single instance; an event source name may be registered only once per process.
        /// </summary>
        public static readonly DiagnosticsEventSource Log = new DiagnosticsEventSource();

        /// <summary>
        /// Private, so that Log stays the only instance.
        /// </summary>
        private DiagnosticsEventSource()
        {
        }
    }
}
