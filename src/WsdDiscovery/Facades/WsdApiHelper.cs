namespace Ixvevo.WsdDiscovery.Facades
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.Net;
    using Interfaces;

    /// <summary>
    /// An implementation of the WsdApiHelperInterface.
    /// </summary>
    public class WsdApiHelper : IWsdApiHelper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WsdApiHelper"/> class.
        /// </summary>
        public WsdApiHelper()
        {
            // All four timeouts are in milliseconds: 5, 10, 30 and 45 seconds. They are settable
            // so callers or tests can shorten them.
            this.ShortTimeout = 5000;
            this.StandardTimeout = 10000;
            this.LongTimeout = 30000;
            this.ExtraLongTimeout = 45000;
        }

        /// <summary>
        /// Gets or sets (auto property) ShortTimeout.
        /// </summary>
        public int ShortTimeout { get; set; }

        /// <summary>
        /// Gets or sets (auto property) StandardTimeout.
        /// </summary>
        public int StandardTimeout { get; set; }

        /// <summary>
        /// Gets or sets (auto property) LongTimeout.
        /// </summary>
        public int LongTimeout { get; set; }

        /// <summary>
        /// Gets or sets (auto property) ExtraLongTimeout.
        /// </summary>
        public int ExtraLongTimeout { get; set; }

        /// <summary>
        /// Return DatagramSocketFacade instance.
        /// </summary>
        /// <returns></returns>
        public IDatagramSocket CreateDatagramSocket()
        {
            // The factory creates a new UdpClientFacade each time the socket needs a client,
            // rather than sharing one client.
            return new HP.WsdDiscovery.Facades.DatagramSocket(() => new HP.WsdDiscovery.Facades.UdpClientFacade());
        }

        /// <summary>
        /// Return TimerWrapper instance.
        /// </summary>
        /// <returns></returns>
        public IWsdTimer CreateTimer()
        {
            return new WsdTimer();
        }

        /// <summary>
        /// Return hosts names.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Makes sense as a method.")]
        public IReadOnlyList<IPAddress> GetHostNames()
        {
            // Touching the network stuff counts as a facade. The environment variable
            // WSD_DISCOVERY_HOST, when set, names the host to resolve instead of this machine
            // (for example "localhost", so that probes leave through loopback only).
            return Dns.GetHostEntry(Environment.GetEnvironmentVariable("WSD_DISCOVERY_HOST") ?? Environment.MachineName).AddressList;
        }

        /// <summary>
        /// Return WindowsHttpClientFacade object.
        /// </summary>
        /// <returns></returns>
        public IWindowsHttpClient CreateHttpClient()
        {
            // Both constructor arguments are passed as null.
            return new HP.WsdDiscovery.Facades.WindowsHttpClientFacade(null, null);
        }
    }
}
