namespace Ixvevo.WsdDiscovery.Interfaces
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;

    /// <summary>
    /// A UDP socket that sends datagrams and raises an event for every datagram it receives.
    /// </summary>
    public interface IDatagramSocket : IDisposable
    {
        /// <summary>
        /// Raised for every datagram received, until the socket is disposed.
        /// </summary>
        event EventHandler<IDatagramSocketMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Binds the socket to a local address and port and starts receiving.
        /// </summary>
        /// <param name="host">The local address to bind to.</param>
        /// <param name="port">The local port, "0" for any free port.</param>
        /// <returns>A task that completes when the socket is bound.</returns>
        Task BindEndpointAsync(IPAddress host, string port);

        /// <summary>
        /// Joins a multicast group on the interface the socket is bound to; multicasts sent from
        /// the socket then leave through that interface.
        /// </summary>
        /// <param name="group">The multicast group address.</param>
        void JoinMulticastGroup(IPAddress group);

        /// <summary>
        /// Gets a writer whose every write is sent, UTF-8 encoded, as one datagram to the given
        /// address and port.
        /// </summary>
        /// <param name="address">The remote address.</param>
        /// <param name="port">The remote port.</param>
        /// <returns>The writer.</returns>
        TextWriter GetOutputStream(IPAddress address, string port);
    }
}
