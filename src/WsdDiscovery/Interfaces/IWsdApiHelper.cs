namespace Ixvevo.WsdDiscovery.Interfaces
{
    using System.Collections.Generic;
    using System.Net;

    /// <summary>
    /// Creates the sockets, timers and HTTP clients the discovery code uses and lists the local
    /// host addresses, so that the network can be replaced in tests.
    /// </summary>
    public interface IWsdApiHelper
    {
        /// <summary>
        /// Gets or sets the short timeout, in milliseconds.
        /// </summary>
        int ShortTimeout { get; set; }

        /// <summary>
        /// Gets or sets the standard timeout, in milliseconds.
        /// </summary>
        int StandardTimeout { get; set; }

        /// <summary>
        /// Gets or sets the long timeout, in milliseconds.
        /// </summary>
        int LongTimeout { get; set; }

        /// <summary>
        /// Gets or sets the extra long timeout, in milliseconds.
        /// </summary>
        int ExtraLongTimeout { get; set; }

        /// <summary>
        /// Creates a new, unbound datagram socket.
        /// </summary>
        /// <returns>The socket.</returns>
        IDatagramSocket CreateDatagramSocket();

        /// <summary>
        /// Creates a new one-shot timer.
        /// </summary>
        /// <returns>The timer.</returns>
        IWsdTimer CreateTimer();

        /// <summary>
        /// Gets the addresses of the local host; discovery probes leave from each IPv4 one.
        /// </summary>
        /// <returns>The host addresses.</returns>
        IReadOnlyList<IPAddress> GetHostNames();

        /// <summary>
        /// Creates a new HTTP client; the caller disposes it.
        /// </summary>
        /// <returns>The HTTP client.</returns>
        IWindowsHttpClient CreateHttpClient();
    }
}
