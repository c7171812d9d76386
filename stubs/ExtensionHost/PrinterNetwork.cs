// Stand-in for the machine's network printers: each printer of the machine answers on its own
// loopback address (127.0.0.x) to WS-Discovery on UDP 3702 and to HTTP on port 80 (WS-Transfer
// metadata, the probe endpoint and the LEDM pages). Nothing binds or sends outside 127.0.0.0/8.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// One multicast socket on 239.255.255.250:3702 joined on 127.0.0.1 only; per printer a UDP
    /// socket on its address, port 3702, that sends its replies, and an HTTP listener on its
    /// address, port 80.
    /// </summary>
    internal sealed class PrinterNetwork : IDisposable
    {
        private static readonly IPAddress Group = IPAddress.Parse("239.255.255.250");
        private const int DiscoveryPort = 3702;
        private const int HttpPort = 80;

        private readonly Machine machine;
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();
        private readonly List<IDisposable> resources = new List<IDisposable>();
        private readonly List<Task> loops = new List<Task>();
        private readonly Dictionary<string, Socket> replySockets = new Dictionary<string, Socket>();

        internal PrinterNetwork(Machine machine)
        {
            this.machine = machine;
        }

        /// <summary>Binds every socket and listener, then starts serving; throws if one can't bind.</summary>
        internal void Start()
        {
            List<JObject> printers;
            lock (machine.SyncRoot)
            {
                printers = machine.Items("printers").ToList();
            }
            if (printers.Count == 0)
            {
                return;
            }

            foreach (JObject printer in printers)
            {
                string address = Machine.Text(printer, "address");
                IPAddress ip = IPAddress.Parse(address);
                if (ip.AddressFamily != AddressFamily.InterNetwork || ip.GetAddressBytes()[0] != 127)
                {
                    throw new InvalidOperationException("Printer address " + address + " is not in 127.0.0.0/8.");
                }

                Socket reply = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                resources.Add(reply);
                reply.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                reply.Bind(new IPEndPoint(ip, DiscoveryPort));
                replySockets[address] = reply;

                TcpListener listener = new TcpListener(ip, HttpPort);
                listener.Start();
                resources.Add(new Stopper(listener.Stop));
                loops.Add(Task.Run(() => ServeHttp(listener, printer)));
            }

            Socket multicast = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            resources.Add(multicast);
            multicast.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            multicast.Bind(new IPEndPoint(Group, DiscoveryPort));
            // Membership is joined only on the loopback interface, so a Probe multicast on any
            // other interface never reaches this socket.
            multicast.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(Group, IPAddress.Loopback));
            loops.Add(Task.Run(() => ServeDiscovery(multicast)));
        }

        /// <summary>Closes every socket and listener and waits for the loops to end.</summary>
        public void Dispose()
        {
            stopping.Cancel();
            foreach (IDisposable resource in resources)
            {
                resource.Dispose();
            }
            Task.WaitAll(loops.ToArray(), 5000);
            stopping.Dispose();
        }

        /// <summary>
        /// Answers each Probe with one ProbeMatches per printer and each Resolve of a printer's
        /// endpoint with its ResolveMatches, sent from the printer's own address to the sender.
        /// </summary>
        private async Task ServeDiscovery(Socket multicast)
        {
            byte[] buffer = new byte[65536];
            while (!stopping.IsCancellationRequested)
            {
                SocketReceiveFromResult received;
                try
                {
                    received = await multicast.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), stopping.Token).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    if (stopping.IsCancellationRequested)
                    {
                        return;
                    }
                    continue;
                }

                IPEndPoint sender = (IPEndPoint)received.RemoteEndPoint;
                if (sender.Address.GetAddressBytes()[0] != 127)
                {
                    continue;
                }
                PrinterMessages.Request request = PrinterMessages.Read(buffer, received.ReceivedBytes);
                string resolved = PrinterMessages.ResolvedAddress(request);
                if (!PrinterMessages.IsProbe(request) && resolved == null)
                {
                    continue;
                }

                List<KeyValuePair<string, byte[]>> replies = new List<KeyValuePair<string, byte[]>>();
                lock (machine.SyncRoot)
                {
                    foreach (JObject printer in machine.Items("printers"))
                    {
                        // Besides matching a Resolve on the printer's endpoint address, as
                        // WS-Discovery does, this stub also accepts the printer's id as the
                        // address to resolve.
                        bool wanted = resolved == null
                            || Machine.SameText(resolved, PrinterMessages.EndpointAddress(printer))
                            || Machine.SameText(resolved, Machine.Text(printer, "id"));
                        if (wanted)
                        {
                            replies.Add(new KeyValuePair<string, byte[]>(Machine.Text(printer, "address"),
                                PrinterMessages.Matches(printer, request.MessageId, resolved != null)));
                        }
                    }
                }

                foreach (KeyValuePair<string, byte[]> reply in replies)
                {
                    Socket socket;
                    if (replySockets.TryGetValue(reply.Key, out socket))
                    {
                        try
                        {
                            // Matches go out at once, whereas WS-Discovery has a target service
                            // wait a random delay of up to APP_MAX_DELAY before answering a
                            // multicast Probe or Resolve.
                            socket.SendTo(reply.Value, sender);
                        }
                        catch (SocketException)
                        {
                        }
                    }
                }
            }
        }

        private async Task ServeHttp(TcpListener listener, JObject printer)
        {
            while (!stopping.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(stopping.Token).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    if (stopping.IsCancellationRequested)
                    {
                        return;
                    }
                    continue;
                }
                _ = Task.Run(() => ServeHttpClient(client, printer));
            }
        }

        /// <summary>Reads one request (request line, headers, Content-Length body) and answers it.</summary>
        private void ServeHttpClient(TcpClient client, JObject printer)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    string head = ReadHead(stream);
                    if (head == null)
                    {
                        return;
                    }
                    string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] requestLine = lines[0].Split(' ');
                    int length = 0;
                    // Only a Content-Length body is read; an HTTP/1.1 server must also accept a
                    // chunked Transfer-Encoding body, which here would be left unread and treated
                    // as an empty body.
                    foreach (string line in lines.Skip(1))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        {
                            int.TryParse(line.Substring(colon + 1).Trim(), out length);
                        }
                    }
                    byte[] body = new byte[length];
                    int read = 0;
                    while (read < length)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0)
                        {
                            break;
                        }
                        read += n;
                    }

                    string method = requestLine[0];
                    string path = requestLine.Length > 1 ? requestLine[1].Split('?')[0] : string.Empty;
                    byte[] content;
                    string contentType;
                    int status;
                    lock (machine.SyncRoot)
                    {
                        status = Answer(printer, method, path, body, read, out contentType, out content);
                    }
                    WriteResponse(stream, status, contentType, content);
                }
                catch (Exception)
                {
                    // The client went away or the host is stopping.
                }
            }
        }

        /// <summary>Routes a request to the printer's page; returns the HTTP status.</summary>
        private static int Answer(JObject printer, string method, string path, byte[] body, int length, out string contentType, out byte[] content)
        {
            contentType = "text/xml; charset=utf-8";
            content = null;
            if (method == "POST" && path == "/wsd")
            {
                PrinterMessages.Request request = PrinterMessages.Read(body, length);
                if (PrinterMessages.IsTransferGet(request))
                {
                    contentType = "application/soap+xml; charset=utf-8";
                    content = PrinterMessages.Metadata(printer, request.MessageId);
                    return 200;
                }
                return 400;
            }
            if (method == "POST" && path == "/StableWSDiscoveryEndpoint/schemas-xmlsoap-org_ws_2005_04_discovery")
            {
                PrinterMessages.Request request = PrinterMessages.Read(body, length);
                if (PrinterMessages.IsProbe(request))
                {
                    contentType = "application/soap+xml; charset=utf-8";
                    content = PrinterMessages.Matches(printer, request.MessageId, false);
                    return 200;
                }
                return 400;
            }
            if (method == "GET" && path == "/DevMgmt/DiscoveryTree.xml")
            {
                content = PrinterMessages.DiscoveryTree();
                return 200;
            }
            if (method == "GET" && path == "/DevMgmt/ProductConfigDyn.xml")
            {
                content = PrinterMessages.ProductConfigDyn(printer);
                return 200;
            }
            return 404;
        }

        /// <summary>Bytes up to the blank line that ends the headers, as ASCII; null if cut short.</summary>
        private static string ReadHead(Stream stream)
        {
            MemoryStream head = new MemoryStream();
            int matched = 0;
            byte[] end = { (byte)'\r', (byte)'\n', (byte)'\r', (byte)'\n' };
            while (matched < end.Length && head.Length < 65536)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                head.WriteByte((byte)b);
                matched = b == end[matched] ? matched + 1 : (b == '\r' ? 1 : 0);
            }
            string text = Encoding.ASCII.GetString(head.ToArray());
            return text.Substring(0, text.Length - end.Length);
        }

        /// <summary>
        /// Each connection serves one request and is then closed with Connection: close, whereas
        /// HTTP/1.1 keeps connections open by default.
        /// </summary>
        private static void WriteResponse(Stream stream, int status, string contentType, byte[] content)
        {
            content = content ?? new byte[0];
            string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request";
            string head = "HTTP/1.1 " + status + " " + reason + "\r\n"
                + "Content-Type: " + contentType + "\r\n"
                + "Content-Length: " + content.Length + "\r\n"
                + "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }

        /// <summary>Runs an action on Dispose (stops a TcpListener).</summary>
        private sealed class Stopper : IDisposable
        {
            private readonly Action stop;

            internal Stopper(Action stop)
            {
                this.stop = stop;
            }

            public void Dispose()
            {
                stop();
            }
        }
    }
}
