/*
 * Carries the device id and device class that DeviceHelper serializes with Json.NET as the
 * parameters of its device commands, under the JSON names in DeviceSDKConstants. The constructor
 * refuses to build a request that names neither.
 */
using System;
using System.Diagnostics.Tracing;

using Newtonsoft.Json;

using Ixvevo.Bridge.Client.SDKs.DeviceSDK.Enums;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;

namespace Ixvevo.Bridge.Client.SDKs.DeviceSDK.JsonObjects
{
    /// <summary>
    /// POCO class to construct device command params request json
    /// </summary>
    public sealed class CommandParamsRequest
    {
        [JsonProperty(PropertyName = DeviceSDKConstants.DeviceIdJsonName)]
        public string DeviceId { get; set; }
        [JsonProperty(PropertyName = DeviceSDKConstants.DeviceClassJsonName)]
        public string DeviceClass { get; set; }
        
        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="deviceClass"></param>
        public CommandParamsRequest(string deviceId, string deviceClass)
        {
            string functionName = "CommandParamsRequest";
            UtilHelper utilHelper = new UtilHelper(SystemInformationEventSource.Log, DeviceServiceErrors.ErrorMessages);

            // Empty strings become null here, so "" counts as missing in the check below and is
            // serialized as null.
            if (String.IsNullOrEmpty(deviceId)) { deviceId = null; }
            if (String.IsNullOrEmpty(deviceClass)) { deviceClass = null; }

            // Only the case where both are missing is rejected; for example, (null, "Net") keeps
            // DeviceClass "Net" with a null DeviceId.
            if (deviceId == null && deviceClass == null)
            {
                // The exception is built with the ParameterMissingError code and its ErrorMessages
                // text, at Warning level.
                throw utilHelper.GenerateException(
                    functionName,
                    DeviceServiceErrors.ErrorMessages[DeviceServiceErrors.ParameterMissingError],
                    null,
                    DeviceServiceErrors.ParameterMissingError, 
                    EventLevel.Warning);
            }

            DeviceId = deviceId;
            DeviceClass = deviceClass;
        }
    }
}
