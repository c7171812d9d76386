using Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums;
using Ixvevo.Bridge.Client.SDKs.WindowsNTSDK.Enums;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Ixvevo.Bridge.Client.SDKs.WindowsNTSDK
{
    /// <summary>
    /// The WindowsNTHelper class is the primary class of interaction with the WindowsNT service:
    /// status, start, stop and startup type of Windows services. Command ids are the
    /// WindowsNTServiceCommands values; error replies use the PsdrServices numbers.
    /// </summary>
    public static class WindowsNTHelper
    {
        #region Constants

        /// <summary>
        /// Service name sent with every command; it selects the NT service handler on the helper
        /// side.
        /// </summary>
        private const string WindowsNTServiceName = "WindowsNTService";
        /// <summary>
        /// Endpoint name must match the one the helper service registers (same as DeviceHelper).
        /// </summary>
        private const string RpcClientEndPointName = "HPPrintScanDoctorExtRpcEndpoint";

        #endregion

        #region Data Members

        /// <summary>
        /// The RPC Client instance used to send messages to the WindowsNT Service
        /// </summary>
        private static RpcClient client;
        private static DiagnosticsEventSource logger;
        /// <summary>
        /// Built from PsdrServiceErrors, the table this service's error numbers belong to.
        /// </summary>
        private static UtilHelper utilHelper;

        #endregion

        /// <summary>
        /// A static constructor that sets up the RPC client object (no connection is made here).
        /// </summary>
        static WindowsNTHelper()
        {
            logger = DiagnosticsEventSource.Log;
            utilHelper = new UtilHelper(logger, PsdrServiceErrors.ErrorMessages);
            client = RpcClient.GetClientForEndpoint(RpcClientEndPointName);
        }

        /// <summary>
        /// Gets a service's status (GetNTServiceStatus, 0x08).
        /// Params {"serviceName": "..."}; result a number (4 running, 1 stopped).
        /// </summary>
        /// <param name="serviceName">Service name, e.g. "Spooler"</param>
        /// <returns>Service status</returns>
        public static async Task<ulong> GetNTServiceStatusAsync(string serviceName)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { serviceName = serviceName });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<ulong>(client, utilHelper, logger, WindowsNTServiceName, commandParamsJson, (uint)WindowsNTServiceCommands.GetNTServiceStatus);
        }

        /// <summary>
        /// Starts a service (StartNTService, 0x02); fails when its startup type is 4 (disabled).
        /// Params {"serviceName": "..."}; result true.
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>True on success</returns>
        public static async Task<bool> StartNTServiceAsync(string serviceName)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { serviceName = serviceName });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<bool>(client, utilHelper, logger, WindowsNTServiceName, commandParamsJson, (uint)WindowsNTServiceCommands.StartNTService);
        }

        /// <summary>
        /// Stops a service (StopNTService, 0x04).
        /// Params {"serviceName": "..."}; result true.
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>True on success</returns>
        public static async Task<bool> StopNTServiceAsync(string serviceName)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { serviceName = serviceName });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<bool>(client, utilHelper, logger, WindowsNTServiceName, commandParamsJson, (uint)WindowsNTServiceCommands.StopNTService);
        }

        /// <summary>
        /// Gets a service's startup type (GetNTServiceStartupType, 0x10).
        /// Params {"serviceName": "..."}; result a number (2 automatic, 3 manual, 4 disabled).
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>Startup type</returns>
        public static async Task<ulong> GetNTServiceStartupTypeAsync(string serviceName)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { serviceName = serviceName });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<ulong>(client, utilHelper, logger, WindowsNTServiceName, commandParamsJson, (uint)WindowsNTServiceCommands.GetNTServiceStartupType);
        }

        /// <summary>
        /// Sets a service's startup type (SetNTServiceStartupType, 0x20).
        /// Params {"serviceName": "...", "startupType": n}; result true.
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <param name="startupType">2 automatic, 3 manual, 4 disabled</param>
        /// <returns>True on success</returns>
        public static async Task<bool> SetNTServiceStartupTypeAsync(string serviceName, ulong startupType)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { serviceName = serviceName, startupType = startupType });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<bool>(client, utilHelper, logger, WindowsNTServiceName, commandParamsJson, (uint)WindowsNTServiceCommands.SetNTServiceStartupType);
        }
    }
}
