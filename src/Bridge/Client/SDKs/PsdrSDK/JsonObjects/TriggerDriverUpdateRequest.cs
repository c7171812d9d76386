/*
 * Carries the hardware id and device instance id for a driver update request, serialized by
 * Json.NET under hardwareId and deviceInstanceId. The constructor requires a hardware id but
 * stores the device instance id as given, null or empty included.
 */
using System;
using System.Diagnostics.Tracing;
using Newtonsoft.Json;

using Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;

namespace Ixvevo.Bridge.Client.SDKs.PsdrSDK.JsonObjects
{
    /// <summary>
    /// POCO class to construct trigger driver update request json
    /// </summary>
    public sealed class TriggerDriverUpdateRequest
    {
        [JsonProperty(PropertyName = "hardwareId")]
        public string HardwareId { get; set; }
        [JsonProperty(PropertyName = "deviceInstanceId")]
        public string DeviceInstanceId { get; set; }
        
        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="inHardwareId"></param>
        /// <param name="indeviceInstanceId"></param>
        public TriggerDriverUpdateRequest(string inHardwareId, string indeviceInstanceId)
        {
            string functionName = "TriggerDriverUpdateRequest";
            UtilHelper utilHelper = new UtilHelper(SystemInformationEventSource.Log, PsdrServiceErrors.ErrorMessages);
            // A null or empty hardware id throws whatever UtilHelper builds from an
            // ArgumentNullException's message, with that exception also passed along, error code 0
            // and Warning level.
            if (String.IsNullOrEmpty(inHardwareId))
            {
                ArgumentNullException exception = new ArgumentNullException("HardwareId");
                throw utilHelper.GenerateException(functionName, exception.Message, exception,
                    0, EventLevel.Warning);
            }
            HardwareId = inHardwareId;
            DeviceInstanceId = indeviceInstanceId;
        }
    }
}
