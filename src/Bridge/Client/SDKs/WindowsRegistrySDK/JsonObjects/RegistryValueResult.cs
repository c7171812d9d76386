using Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK.Enums;
using Newtonsoft.Json;

namespace Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK.JsonObjects
{
    /// <summary>
    /// POCO class for the result of ReadRegistryValue
    /// </summary>
    public sealed class RegistryValueResult
    {
        /// <summary>
        /// The value's data: a string (REG_SZ), a number (REG_DWORD, read as long) or a JArray of
        /// strings (REG_MULTI_SZ).
        /// </summary>
        [JsonProperty(PropertyName = "dataValue")]
        public object DataValue { get; set; }

        /// <summary>
        /// The value's registry type.
        /// </summary>
        [JsonProperty(PropertyName = "dataType")]
        public RegistryValueDataTypes DataType { get; set; }
    }
}
