namespace HP.WsdDiscovery.Facades
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using Ixvevo.WsdDiscovery.Interfaces;

    /// <summary>
    /// A UDP socket (see <see cref="IDatagramSocket"/>) built on a <see cref="UdpClientFacade"/>.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class DatagramSocket : IDatagramSocket
    {
        /// <summary>
        /// Creates the UDP client when the socket is bound.
        /// </summary>
        private readonly Func<UdpClientFacade> _clientFactory;

        /// <summary>
        /// Stops the receive loop on Dispose.
        /// </summary>
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        /// <summary>
        /// The bound client, or null.
        /// </summary>
        private UdpClientFacade _client;

        /// <summary>
        /// The local address given to BindEndpointAsync.
        /// </summary>
        private IPAddress _localAddress;

        /// <summary>
        /// Dispose flag.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatagramSocket"/> class.
        /// </summary>
        /// <param name="clientFactory">Creates the UDP client when the socket is bound.</param>
        public DatagramSocket(Func<UdpClientFacade> clientFactory)
        {
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// Raised on a thread-pool thread for every datagram received, until Dispose.
        /// </summary>
        public event EventHandler<IDatagramSocketMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Binds to the host address and port ("0" = any free port) and starts receiving.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public Task BindEndpointAsync(IPAddress host, string port)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(DatagramSocket));
            }

            UdpClientFacade client = _clientFactory();
            client.Bind(new IPEndPoint(host, int.Parse(port)));
            _client = client;
            _localAddress = host;

            // The loop runs until Dispose; its task is not awaited.
            _ = ReceiveLoop(client, _cancellation.Token);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Joins the group on the interface of the bound address; multicasts sent from this
        /// socket leave through that interface.
        /// </summary>
        /// <param name="group"></param>
        public void JoinMulticastGroup(IPAddress group)
        {
            BoundClient().JoinMulticastGroup(group, _localAddress);
        }

        /// <summary>
        /// Gets a writer whose every write is sent, UTF-8 encoded, as one datagram to the given
        /// address and port.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public TextWriter GetOutputStream(IPAddress address, string port)
        {
            return new DatagramWriter(BoundClient(), new IPEndPoint(address, int.Parse(port)));
        }

        /// <summary>
        /// Stops receiving and closes the socket. Safe to repeat.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _cancellation.Cancel();
            if (_client != null)
            {
                _client.Dispose();
            }

            _cancellation.Dispose();
        }

        /// <summary>
        /// Gets the client, or throws when the socket is not bound.
        /// </summary>
        private UdpClientFacade BoundClient()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(DatagramSocket));
            }

            if (_client == null)
            {
                throw new InvalidOperationException("The socket is not bound.");
            }

            return _client;
        }

        /// <summary>
        /// Raises MessageReceived for every datagram until the socket is disposed; errors after
        /// Dispose end the loop quietly.
        /// </summary>
        private async Task ReceiveLoop(UdpClientFacade client, CancellationToken token)
        {
            // Leave the caller's thread before the first receive.
            await Task.Yield();

            while (!token.IsCancellationRequested)
            {
                UdpReceiveResult result;
                try
                {
                    result = await client.ReceiveAsync(token);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset && !token.IsCancellationRequested)
                {
                    // An ICMP "port unreachable" for an earlier send; keep listening.
                    continue;
                }
                catch (Exception)
                {
                    // Disposed or cancelled (or the socket failed): stop receiving.
                    return;
                }

                EventHandler<IDatagramSocketMessageReceivedEventArgs> handler = MessageReceived;
                if (handler != null && !token.IsCancellationRequested)
                {
                    try
                    {
                        handler(this, new DatagramSocketMessageReceivedEventArgs(result.Buffer, result.RemoteEndPoint.Address));
                    }
                    catch (Exception)
                    {
                        // A failing handler must not end receiving for the others.
                    }
                }
            }
        }

        /// <summary>
        /// A writer that sends each write as one UTF-8 datagram.
        /// </summary>
        private sealed class DatagramWriter : TextWriter
        {
            /// <summary>
            /// UTF-8 without BOM.
            /// </summary>
            private static readonly Encoding Utf8 = new UTF8Encoding(false);

            /// <summary>
            /// The client that sends.
            /// </summary>
            private readonly UdpClientFacade _client;

            /// <summary>
            /// The destination.
            /// </summary>
            private readonly IPEndPoint _remoteEndPoint;

            /// <summary>
            /// Initializes a new instance of the <see cref="DatagramWriter"/> class.
            /// </summary>
            public DatagramWriter(UdpClientFacade client, IPEndPoint remoteEndPoint)
            {
                _client = client;
                _remoteEndPoint = remoteEndPoint;
            }

            /// <summary>
            /// Gets the encoding: UTF-8 without BOM.
            /// </summary>
            public override Encoding Encoding
            {
                get { return Utf8; }
            }

            /// <summary>
            /// Sends the characters as one datagram.
            /// </summary>
            public override Task WriteAsync(char[] buffer, int index, int count)
            {
                return Send(Encoding.GetBytes(buffer, index, count));
            }

            /// <summary>
            /// Sends the bytes; nothing is sent for an empty write.
            /// </summary>
            private async Task Send(byte[] bytes)
            {
                if (bytes.Length > 0)
                {
                    await _client.SendAsync(bytes, _remoteEndPoint);
                }
            }
        }
    }

    /// <summary>
    /// Data of a datagram received by a <see cref="DatagramSocket"/>.
    /// </summary>
    public class DatagramSocketMessageReceivedEventArgs : EventArgs, IDatagramSocketMessageReceivedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatagramSocketMessageReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="data">The bytes of the datagram.</param>
        /// <param name="remoteAddress">The address of the sender.</param>
        public DatagramSocketMessageReceivedEventArgs(byte[] data, IPAddress remoteAddress)
        {
            Data = data;
            RemoteAddress = remoteAddress;
        }

        /// <summary>
        /// Gets the bytes of the datagram.
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets the address of the sender.
        /// </summary>
        public IPAddress RemoteAddress { get; private set; }
    }
}
