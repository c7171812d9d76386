using Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Ixvevo.Bridge.Client.SDKs.PsdrSDK
{
    /// <summary>
    /// The PsdrHelper class is the primary class of interaction with the Psdr (print) service:
    /// print queues, their state and printer ports. Command ids are the PrintCommands values;
    /// error replies use the PsdrServices numbers.
    /// </summary>
    public static class PsdrHelper
    {
        #region Constants

        /// <summary>
        /// Service name sent with every command; it selects the print handler on the helper side.
        /// </summary>
        private const string PsdrServiceName = "PsdrService";
        /// <summary>
        /// Endpoint name must match the one the helper service registers (same as DeviceHelper).
        /// </summary>
        private const string RpcClientEndPointName = "HPPrintScanDoctorExtRpcEndpoint";

        #endregion

        #region Data Members

        /// <summary>
        /// The RPC Client instance used to send messages to the Psdr Service
        /// </summary>
        private static RpcClient client;
        private static DiagnosticsEventSource logger;
        /// <summary>
        /// Built from PsdrServiceErrors so error replies map to readable messages.
        /// </summary>
        private static UtilHelper utilHelper;

        #endregion

        /// <summary>
        /// A static constructor that sets up the RPC client object (no connection is made here).
        /// </summary>
        static PsdrHelper()
        {
            logger = DiagnosticsEventSource.Log;
            utilHelper = new UtilHelper(logger, PsdrServiceErrors.ErrorMessages);
            client = RpcClient.GetClientForEndpoint(RpcClientEndPointName);
        }

        /// <summary>
        /// Runs a print queue command that takes only the queue name: ClearPrintJobs (2),
        /// SetPrinterOnline (3, clears attribute 0x400 Work Offline) or ResumePrinter (4, clears
        /// status bit 0x1 paused).
        /// Params {"printerName": "..."}; result true.
        /// </summary>
        /// <param name="printerName">Print queue name</param>
        /// <param name="command">The command; its value is the command id</param>
        /// <returns>True on success</returns>
        public static async Task<bool> SetPrinterInfoAsync(string printerName, PrintCommands command)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { printerName = printerName });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<bool>(client, utilHelper, logger, PsdrServiceName, commandParamsJson, (uint)command);
        }

        /// <summary>
        /// Creates a Standard TCP/IP port whose host name is the address (CreatePrinterPort, 6).
        /// Params {"portName": "...", "ipAddress": "..."}; result true.
        /// </summary>
        /// <param name="portName">Name of the new port</param>
        /// <param name="ipAddress">Printer address or host name</param>
        /// <returns>True on success</returns>
        public static async Task<bool> CreateTcpIpPortAsync(string portName, string ipAddress)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { portName = portName, ipAddress = ipAddress });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<bool>(client, utilHelper, logger, PsdrServiceName, commandParamsJson, (uint)PrintCommands.CreatePrinterPort);
        }

        /// <summary>
        /// Gets a print queue's state (GetPrinterInfo, 1).
        /// Params {"printerName": "..."}; result {"status": int, "attributes": int, "jobs": int,
        /// "driverName": "...", "portName": "..."}.
        /// </summary>
        /// <param name="printerName">Print queue name</param>
        /// <returns>JSON message</returns>
        public static async Task<JObject> GetPrinterInfoAsync(string printerName)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { printerName = printerName });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<JObject>(client, utilHelper, logger, PsdrServiceName, commandParamsJson, (uint)PrintCommands.GetPrinterInfo);
        }

        /// <summary>
        /// Moves a print queue to another existing port (SetPrinterPort, 5).
        /// Params {"printerName": "...", "portName": "..."}; result true.
        /// </summary>
        /// <param name="printerName">Print queue name</param>
        /// <param name="portName">Port name</param>
        /// <returns>True on success</returns>
        public static async Task<bool> SetPrinterPortAsync(string printerName, string portName)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { printerName = printerName, portName = portName });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<bool>(client, utilHelper, logger, PsdrServiceName, commandParamsJson, (uint)PrintCommands.SetPrinterPort);
        }

        /// <summary>
        /// Lists the installed print queues (GetInstalledPrintQueues, 7).
        /// Params {}; result ["queue name", ...].
        /// </summary>
        /// <returns>JSON array of queue names</returns>
        public static async Task<JArray> GetPrintQueueListAsync()
        {
            return await RpcClientUtil.RunCustomCapabilityCommandAsync<JArray>(client, utilHelper, logger, PsdrServiceName, "{}", (uint)PrintCommands.GetInstalledPrintQueues);
        }

        /// <summary>
        /// Lists the printer ports (GetPrinterPorts, 0).
        /// Params {}; result [{"portName": "...", "portDescription": "..."}, ...], the description
        /// being e.g. "Standard TCP/IP Port", "WSD Port", "Local Port".
        /// </summary>
        /// <returns>JSON array of ports</returns>
        public static async Task<JArray> GetPrinterPortsListAsync()
        {
            return await RpcClientUtil.RunCustomCapabilityCommandAsync<JArray>(client, utilHelper, logger, PsdrServiceName, "{}", (uint)PrintCommands.GetPrinterPorts);
        }
    }
}
