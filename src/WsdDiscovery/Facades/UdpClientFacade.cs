namespace HP.WsdDiscovery.Facades
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// This class is a facade for the UdpClient class, used by <see cref="DatagramSocket"/>.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UdpClientFacade : IDisposable
    {
        /// <summary>
        /// Backing field; created by Bind.
        /// </summary>
        private UdpClient _udpClient;

        /// <summary>
        /// Creates the UDP client bound to a local address and port (0 = any free port).
        /// </summary>
        /// <param name="localEndPoint"></param>
        public virtual void Bind(IPEndPoint localEndPoint)
        {
            if (_udpClient != null)
            {
                throw new InvalidOperationException("Already bound.");
            }

            _udpClient = new UdpClient(localEndPoint);
        }

        /// <summary>
        /// Joins a multicast group on the interface that has the given local address, and makes
        /// multicasts sent from this client leave through that interface (looped back to local
        /// listeners too).
        /// </summary>
        /// <param name="group">The multicast group.</param>
        /// <param name="localAddress">The address of the local interface.</param>
        public virtual void JoinMulticastGroup(IPAddress group, IPAddress localAddress)
        {
            UdpClient client = BoundClient();
            client.JoinMulticastGroup(group, localAddress);
            client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, localAddress.GetAddressBytes());
            client.MulticastLoopback = true;
        }

        /// <summary>
        /// Sends one datagram.
        /// </summary>
        /// <param name="datagram">The bytes to send.</param>
        /// <param name="remoteEndPoint">The destination.</param>
        /// <returns>The number of bytes sent.</returns>
        public virtual Task<int> SendAsync(byte[] datagram, IPEndPoint remoteEndPoint)
        {
            return BoundClient().SendAsync(datagram, datagram.Length, remoteEndPoint);
        }

        /// <summary>
        /// Waits for the next datagram.
        /// </summary>
        /// <param name="cancellationToken">Ends the wait.</param>
        /// <returns>The datagram and its sender.</returns>
        public virtual async Task<UdpReceiveResult> ReceiveAsync(CancellationToken cancellationToken)
        {
            return await BoundClient().ReceiveAsync(cancellationToken);
        }

        /// <summary>
        /// Closes the client; a pending ReceiveAsync then fails.
        /// </summary>
        public void Dispose()
        {
            if (_udpClient != null)
            {
                _udpClient.Dispose();
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the client, or throws when Bind was not called.
        /// </summary>
        private UdpClient BoundClient()
        {
            if (_udpClient == null)
            {
                throw new InvalidOperationException("Not bound.");
            }

            return _udpClient;
        }
    }
}
