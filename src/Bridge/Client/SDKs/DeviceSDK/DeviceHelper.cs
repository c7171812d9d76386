using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Client.SDKs.DeviceSDK.Enums;
using Ixvevo.Bridge.Client.SDKs.DeviceSDK.JsonObjects;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.Tracing;
using System.Threading.Tasks;


namespace Ixvevo.Bridge.Client.SDKs.DeviceSDK
{
    /// <summary>
    /// Shared JSON key names, so the request object and any readers use the same spelling.
    /// </summary>
    internal class DeviceSDKConstants
    {
        public const string DeviceIdJsonName = "deviceId";
        public const string DeviceClassJsonName = "deviceClass";
    }

    /// <summary>
    /// The DeviceHelper class is the primary class of interaction with the Device component.
    /// This class exposes methods for performing various actions against devices. 
    /// </summary>
    public static class DeviceHelper
    {
        #region Constants

        /// <summary>
        /// Service name sent with every command; it selects which handler on the helper side
        /// receives the request.
        /// </summary>
        private const string DeviceServiceName = "DeviceService";
        /// <summary>
        /// Endpoint name must match the one the helper service registers, or no client connection
        /// is made.
        /// </summary>
        private const string RpcClientEndPointName = "HPPrintScanDoctorExtRpcEndpoint";
       
        private const int NotFilterBiosEvent = 0; 
        #endregion

        #region Data Members

        /// <summary>
        /// The RPC Client instance used to send messages to the Device Service
        /// </summary>
        private static RpcClient client;
        /// <summary>
        /// Built from DeviceServiceErrors so device-service codes in replies map to readable
        /// messages.
        /// </summary>
        private static RpcErrorHelper errorHelper;
        private static DiagnosticsEventSource logger;
        private static UtilHelper utilHelper;
       

        #endregion

        /// <summary>
        /// A static constructor that sets up the RPC client object.
        /// </summary>
        static DeviceHelper()
        {
            // Static fields are set once, before the first call, so all async calls share one
            // RpcClient.
            errorHelper = new RpcErrorHelper(DeviceServiceErrors.ErrorMessages);
            logger = DiagnosticsEventSource.Log;
            utilHelper = new UtilHelper(logger, DeviceServiceErrors.ErrorMessages);
            // A failure here surfaces as a TypeInitializationException on first use of
            // DeviceHelper, and later uses keep failing the same way.
            client = RpcClient.GetClientForEndpoint(RpcClientEndPointName);
        }

        /// <summary>
        /// Disable device asynchronously
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <param name="deviceClass">Device class</param>
        /// <returns>JSON message</returns>
        public static async Task<JObject> DisableAsync(string deviceId, string deviceClass = null)
        {
            // The request constructor throws before any RPC is sent when both device id and class
            // are empty.
            string commandParamsJson = JsonConvert.SerializeObject(new CommandParamsRequest(deviceId, deviceClass));

            // The command ids of DeviceServiceCommands must stay in step with the service.
            return await RpcClientUtil.RunCustomCapabilityCommandAsync<JObject>(client, utilHelper, logger, DeviceServiceName, commandParamsJson, (uint)DeviceServiceCommands.Disable);
        }

        /// <summary>
        /// Enable device asynchronously
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <param name="deviceClass">Device class</param>
        /// <returns>JSON message</returns>
        public static async Task<JObject> EnableAsync(string deviceId, string deviceClass = null)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new CommandParamsRequest(deviceId, deviceClass));

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<JObject>(client, utilHelper, logger, DeviceServiceName, commandParamsJson, (uint)DeviceServiceCommands.Enable);
        }

        /// <summary>
        /// Get device status asynchronously
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <param name="deviceClass">Device class</param>
        /// <returns>JSON message</returns>
        public static async Task<JObject> GetStatusAsync(string deviceId, string deviceClass = null)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new CommandParamsRequest(deviceId, deviceClass));

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<JObject>(client, utilHelper, logger, DeviceServiceName, commandParamsJson, (uint)DeviceServiceCommands.Status);
        }
    }
}
