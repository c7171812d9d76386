// Stand-in for the Windows side of PrintScanDoctor as a whole: the extension endpoint and the
// network printers of one machine, started from a machine file (see Machine.cs for its fields).
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// Runs the RPC endpoint and the printers of a machine in this process. Tests start one,
    /// run checks against it, read Machine to see what a fix changed, and dispose it.
    /// </summary>
    public sealed class MachineHost : IDisposable
    {
        private readonly Machine machine;
        private readonly RpcServer rpcServer;
        private readonly PrinterNetwork printers;
        private bool disposed;

        private MachineHost(Machine machine)
        {
            this.machine = machine;
            rpcServer = new RpcServer(machine);
            printers = new PrinterNetwork(machine);
        }

        /// <summary>
        /// The live machine, changed in place as commands arrive; read it while no check runs.
        /// </summary>
        public JObject Machine
        {
            get { return machine.Root; }
        }

        /// <summary>
        /// Loads the machine file and starts the pipe endpoint and the printers; returns once all
        /// of them listen.
        /// </summary>
        public static MachineHost Start(string machineFilePath)
        {
            JObject root = JObject.Parse(File.ReadAllText(machineFilePath));
            MachineHost host = new MachineHost(new Machine(root));
            try
            {
                host.printers.Start();
                host.rpcServer.Start();
            }
            catch
            {
                host.Dispose();
                throw;
            }
            return host;
        }

        /// <summary>
        /// Stops the endpoint and the printers and frees the pipe, UDP and TCP ports, so that a
        /// client finds no endpoint afterwards and another host can start in this process.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            rpcServer.Dispose();
            printers.Dispose();
        }
    }
}
