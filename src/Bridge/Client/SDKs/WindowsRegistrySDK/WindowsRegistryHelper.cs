using Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums;
using Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK.Enums;
using Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK.JsonObjects;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK
{
    /// <summary>
    /// The WindowsRegistryHelper class is the primary class of interaction with the
    /// WindowsRegistry service: reading keys and values. Key paths are full and start with the
    /// hive, e.g. "HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\..."; the service matches them
    /// case-insensitively. Command ids are the WindowsRegistryServiceCommands values; error
    /// replies use the PsdrServices numbers (a missing key or value is InvalidParameterError).
    /// </summary>
    public static class WindowsRegistryHelper
    {
        #region Constants

        /// <summary>
        /// Service name sent with every command; it selects the registry handler on the helper
        /// side.
        /// </summary>
        private const string WindowsRegistryServiceName = "WindowsRegistryService";
        /// <summary>
        /// Endpoint name must match the one the helper service registers (same as DeviceHelper).
        /// </summary>
        private const string RpcClientEndPointName = "HPPrintScanDoctorExtRpcEndpoint";

        #endregion

        #region Data Members

        /// <summary>
        /// The RPC Client instance used to send messages to the WindowsRegistry Service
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
        static WindowsRegistryHelper()
        {
            logger = DiagnosticsEventSource.Log;
            utilHelper = new UtilHelper(logger, PsdrServiceErrors.ErrorMessages);
            client = RpcClient.GetClientForEndpoint(RpcClientEndPointName);
        }

        /// <summary>
        /// Reads one registry value (ReadRegistryValue, 0x04).
        /// Params {"keyPath": "...", "valueName": "...", "expand": bool}; result
        /// {"dataValue": string | number | [strings], "dataType": 1 | 4 | 7}
        /// (REG_SZ string, REG_DWORD number, REG_MULTI_SZ array of strings).
        /// </summary>
        /// <param name="keyPath">Full key path</param>
        /// <param name="valueName">Value name</param>
        /// <param name="expand">Whether environment variables in the data are expanded</param>
        /// <returns>The value's data and type</returns>
        public static async Task<RegistryValueResult> ReadRegistryValueAsync(string keyPath, string valueName, bool expand)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { keyPath = keyPath, valueName = valueName, expand = expand });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<RegistryValueResult>(client, utilHelper, logger, WindowsRegistryServiceName, commandParamsJson, (uint)WindowsRegistryServiceCommands.ReadRegistryValue);
        }

        /// <summary>
        /// Lists the subkeys of a key (ReadRegistrySubKeys, 0x80).
        /// Params {"keyPath": "..."}; result {"&lt;subkey name&gt;": null, ...}.
        /// </summary>
        /// <param name="keyPath">Full key path</param>
        /// <returns>Subkey names as the keys</returns>
        public static async Task<Dictionary<string, object>> ReadRegistrySubKeysAsync(string keyPath)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { keyPath = keyPath });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<Dictionary<string, object>>(client, utilHelper, logger, WindowsRegistryServiceName, commandParamsJson, (uint)WindowsRegistryServiceCommands.ReadRegistrySubKeys);
        }

        /// <summary>
        /// Checks whether a key exists (CheckRegistryPathExists, 0x00).
        /// Params {"keyPath": "..."}; result true or false.
        /// </summary>
        /// <param name="keyPath">Full key path</param>
        /// <returns>True when the key exists</returns>
        public static async Task<bool> CheckKeyPathExistsAsync(string keyPath)
        {
            string commandParamsJson = JsonConvert.SerializeObject(new { keyPath = keyPath });

            return await RpcClientUtil.RunCustomCapabilityCommandAsync<bool>(client, utilHelper, logger, WindowsRegistryServiceName, commandParamsJson, (uint)WindowsRegistryServiceCommands.CheckRegistryPathExists);
        }
    }
}
