namespace Ixvevo.WsdDiscovery.Facades
{
    using System;
    using Interfaces;

    /// <summary>
    /// Custom EventArgs for WSD device received event.
    /// </summary>
    public class WsdDiscoveryReceivedEventArgs : System.EventArgs, IWsdDiscoveryReceivedEventArgs
    {
        /// <summary>
        /// Gets or sets (auto property) the device.
        /// </summary>
        public IWsdDiscoveredDevice Device { get; set; }
    }
}
