// Stand-in for the RPC endpoint of the Windows extension: the local named pipe that DeviceHelper
// names, which the Bridge client calls (one JSON line in, one out).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// A service's reply: its own error number (0 = success) and the result.
    /// </summary>
    internal sealed class RpcReply
    {
        private RpcReply(int error, JToken result)
        {
            Error = error;
            Result = result;
        }

        internal int Error { get; }

        internal JToken Result { get; }

        internal static RpcReply Ok(JToken result)
        {
            return new RpcReply(0, result);
        }

        internal static RpcReply Fail(int error)
        {
            return new RpcReply(error, JValue.CreateNull());
        }
    }

    /// <summary>
    /// One service of the endpoint; called with the machine's lock held.
    /// </summary>
    internal interface IRpcService
    {
        RpcReply Handle(long command, JObject parameters);
    }

    /// <summary>
    /// Accepts pipe connections, one server instance per connection, and answers each request
    /// line with the named service's reply.
    /// </summary>
    internal sealed class RpcServer : IDisposable
    {
        /// <summary>The endpoint name the Bridge helpers connect to.</summary>
        internal const string PipeName = "HPPrintScanDoctorExtRpcEndpoint";

        /// <summary>FunctionNotFoundError, the same number in every service.</summary>
        private const int FunctionNotFound = 1;

        /// <summary>InternalError, the same number in every service.</summary>
        private const int InternalError = 2;

        /// <summary>PsdrServices.FailedToParseJsonRequest.</summary>
        private const int FailedToParseJsonRequest = 14;

        private readonly Machine machine;
        private readonly Dictionary<string, IRpcService> services;
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();
        private readonly HashSet<Stream> connections = new HashSet<Stream>();
        private readonly List<Task> handlers = new List<Task>();
        private Task acceptLoop;

        internal RpcServer(Machine machine)
        {
            this.machine = machine;
            services = new Dictionary<string, IRpcService>(StringComparer.Ordinal)
            {
                { "DeviceService", new DeviceService(machine) },
                { "PsdrService", new PsdrService(machine) },
                { "WindowsNTService", new WindowsNTService(machine) },
                { "WindowsRegistryService", new WindowsRegistryService(machine) },
            };
        }

        /// <summary>
        /// Creates the first server instance (the endpoint listens from then on) and starts
        /// accepting.
        /// </summary>
        internal void Start()
        {
            NamedPipeServerStream first = CreateInstance();
            acceptLoop = Task.Run(() => AcceptLoop(first));
        }

        /// <summary>
        /// Stops accepting, closes open connections and waits for them, so that the endpoint is
        /// gone when this returns.
        /// </summary>
        public void Dispose()
        {
            stopping.Cancel();
            acceptLoop?.Wait(5000);
            Task[] running;
            lock (connections)
            {
                foreach (Stream connection in connections)
                {
                    connection.Dispose();
                }
                running = handlers.ToArray();
            }
            Task.WaitAll(running, 5000);
            stopping.Dispose();
        }

        private static NamedPipeServerStream CreateInstance()
        {
            return new NamedPipeServerStream(PipeName, PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private async Task AcceptLoop(NamedPipeServerStream server)
        {
            while (true)
            {
                try
                {
                    await server.WaitForConnectionAsync(stopping.Token).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    server.Dispose();
                    return;
                }

                NamedPipeServerStream connected = server;
                lock (connections)
                {
                    connections.Add(connected);
                    handlers.RemoveAll(t => t.IsCompleted);
                    handlers.Add(Task.Run(() => Serve(connected)));
                }

                if (stopping.IsCancellationRequested)
                {
                    return;
                }
                server = CreateInstance();
            }
        }

        private void Serve(NamedPipeServerStream pipe)
        {
            try
            {
                string request = ReadLine(pipe);
                if (request != null)
                {
                    byte[] reply = new UTF8Encoding(false).GetBytes(Answer(request) + "\n");
                    pipe.Write(reply, 0, reply.Length);
                    pipe.Flush();
                    if (OperatingSystem.IsWindows())
                    {
                        pipe.WaitForPipeDrain();
                    }
                }
            }
            catch (Exception)
            {
                // The client went away or the host is stopping.
            }
            finally
            {
                lock (connections)
                {
                    connections.Remove(pipe);
                }
                pipe.Dispose();
            }
        }

        /// <summary>Reads bytes up to "\n" as UTF-8; null when the client closes first.</summary>
        private static string ReadLine(Stream stream)
        {
            MemoryStream line = new MemoryStream();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return line.Length == 0 ? null : Encoding.UTF8.GetString(line.ToArray());
                }
                if (b == '\n')
                {
                    return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
                }
                line.WriteByte((byte)b);
            }
        }

        /// <summary>Turns a request line into the reply line.</summary>
        private string Answer(string requestLine)
        {
            RpcReply reply;
            JObject request = null;
            try
            {
                request = JObject.Parse(requestLine);
            }
            catch (JsonException)
            {
            }

            IRpcService service = null;
            string serviceName = request == null ? null : Machine.Text(request, "service");
            if (request == null || request["command"] == null)
            {
                reply = RpcReply.Fail(FailedToParseJsonRequest);
            }
            else if (serviceName == null || !services.TryGetValue(serviceName, out service))
            {
                reply = RpcReply.Fail(FunctionNotFound);
            }
            else
            {
                try
                {
                    lock (machine.SyncRoot)
                    {
                        reply = service.Handle((long)request["command"], request["params"] as JObject ?? new JObject());
                    }
                }
                catch (Exception)
                {
                    reply = RpcReply.Fail(InternalError);
                }
            }

            JObject answer = new JObject
            {
                { "error", reply.Error },
                { "result", reply.Result },
            };
            return answer.ToString(Formatting.None);
        }
    }
}
