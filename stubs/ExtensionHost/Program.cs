// Stand-in for the Windows extension host process: starts the endpoint and printers of the
// machine file given as its argument and runs until Ctrl+C or SIGTERM.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// Entry point: ExtensionHost &lt;machine file&gt;.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ExtensionHost <machine file>");
                return 2;
            }

            using (ManualResetEventSlim stop = new ManualResetEventSlim())
            using (PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
            using (PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
            using (MachineHost host = MachineHost.Start(args[0]))
            {
                string printers = string.Join(", ", ((host.Machine["printers"] as JArray) ?? new JArray())
                    .OfType<JObject>()
                    .Select(p => (string)p["hostName"] + " at " + (string)p["address"]));
                Console.WriteLine("ExtensionHost listening on pipe " + RpcServer.PipeName
                    + (printers.Length == 0 ? ", no printers" : ", printers " + printers));
                stop.Wait();
            }
            Console.WriteLine("ExtensionHost stopped");
            return 0;
        }
    }
}
