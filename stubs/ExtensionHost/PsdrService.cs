// Stand-in for the extension's PsdrService: the print spooler's queues and ports (the
// GetPrinter/SetPrinter, EnumPorts and XcvData calls the real extension makes).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// Printing commands 0 to 7 (PrintCommands), all failing with OpenPrinterError while the
    /// spooler is not running.
    /// </summary>
    internal sealed class PsdrService : IRpcService
    {
        private const int FunctionNotFoundError = 1;
        private const int InvalidPrinterName = 3;
        private const int OpenPrinterError = 4;
        private const int SetPrinterError = 6;
        private const int PrinterNameNullError = 9;
        private const int PortNameNullError = 10;
        private const int IpAddressNullError = 11;
        private const int XcvDatFailed = 12;

        /// <summary>PRINTER_ATTRIBUTE_WORK_OFFLINE.</summary>
        private const long WorkOffline = 0x400;

        /// <summary>PRINTER_STATUS_PAUSED.</summary>
        private const long Paused = 0x1;

        private readonly Machine machine;

        internal PsdrService(Machine machine)
        {
            this.machine = machine;
        }

        public RpcReply Handle(long command, JObject parameters)
        {
            if (command < 0 || command > 7)
            {
                return RpcReply.Fail(FunctionNotFoundError);
            }
            if (!machine.IsSpoolerRunning())
            {
                return RpcReply.Fail(OpenPrinterError);
            }

            switch (command)
            {
                case 0:
                    return RpcReply.Ok(new JArray(machine.Items("ports").Select(p => new JObject
                    {
                        { "portName", Machine.Text(p, "name") },
                        { "portDescription", Description(p) },
                    })));
                case 6:
                    return CreatePort(Machine.Text(parameters, "portName"), Machine.Text(parameters, "ipAddress"));
                case 7:
                    return RpcReply.Ok(new JArray(machine.Items("queues").Select(q => Machine.Text(q, "name"))));
            }

            string printerName = Machine.Text(parameters, "printerName");
            if (string.IsNullOrEmpty(printerName))
            {
                return RpcReply.Fail(PrinterNameNullError);
            }
            JObject queue = machine.FindByName("queues", printerName);
            if (queue == null)
            {
                return RpcReply.Fail(InvalidPrinterName);
            }

            switch (command)
            {
                case 1:
                    return RpcReply.Ok(new JObject
                    {
                        { "status", Status(queue) },
                        { "attributes", Machine.Number(queue, "attributes") },
                        { "jobs", (queue["jobs"] as JArray)?.Count ?? 0 },
                        { "driverName", Machine.Text(queue, "driver") },
                        { "portName", Machine.Text(queue, "port") },
                    });
                case 2:
                    queue["jobs"] = new JArray();
                    return RpcReply.Ok(true);
                case 3:
                    queue["attributes"] = Machine.Number(queue, "attributes") & ~WorkOffline;
                    return RpcReply.Ok(true);
                case 4:
                    queue["status"] = Machine.Number(queue, "status") & ~Paused;
                    return RpcReply.Ok(true);
                default:
                    return SetPort(queue, Machine.Text(parameters, "portName"));
            }
        }

        /// <summary>
        /// The stored status bits; on a TCP/IP or WSD port the offline bit says whether a printer
        /// answers at the port.
        /// </summary>
        private long Status(JObject queue)
        {
            long status = Machine.Number(queue, "status");
            JObject port = machine.FindByName("ports", Machine.Text(queue, "port"));
            bool? answers = port == null ? null : machine.PortAnswers(port);
            if (answers.HasValue)
            {
                status &= ~Machine.OfflineStatus;
                if (!answers.Value)
                {
                    status |= Machine.OfflineStatus;
                }
            }
            return status;
        }

        private RpcReply SetPort(JObject queue, string portName)
        {
            if (string.IsNullOrEmpty(portName))
            {
                return RpcReply.Fail(PortNameNullError);
            }
            JObject port = machine.FindByName("ports", portName);
            if (port == null)
            {
                return RpcReply.Fail(SetPrinterError);
            }
            queue["port"] = Machine.Text(port, "name");
            return RpcReply.Ok(true);
        }

        /// <summary>Adds a Standard TCP/IP port whose HostName is the given address.</summary>
        private RpcReply CreatePort(string portName, string ipAddress)
        {
            if (string.IsNullOrEmpty(portName))
            {
                return RpcReply.Fail(PortNameNullError);
            }
            if (string.IsNullOrEmpty(ipAddress))
            {
                return RpcReply.Fail(IpAddressNullError);
            }
            if (machine.FindByName("ports", portName) != null)
            {
                return RpcReply.Fail(XcvDatFailed);
            }
            // The new port gets only a name, a kind and a host name; a Standard TCP/IP port added
            // on Windows also carries a port number and a protocol, which this stub neither reads
            // nor stores.
            if (!(machine.Root["ports"] is JArray))
            {
                machine.Root["ports"] = new JArray();
            }
            ((JArray)machine.Root["ports"]).Add(new JObject
            {
                { "name", portName },
                { "kind", "tcpip" },
                { "hostName", ipAddress },
            });
            return RpcReply.Ok(true);
        }

        /// <summary>The description EnumPorts gives for the port's kind.</summary>
        internal static string Description(JObject port)
        {
            switch ((Machine.Text(port, "kind") ?? string.Empty).ToLowerInvariant())
            {
                case "tcpip":
                    return "Standard TCP/IP Port";
                case "wsd":
                    return "WSD Port";
                case "usb":
                    return "Virtual printer port for USB";
                default:
                    return "Local Port";
            }
        }
    }
}
