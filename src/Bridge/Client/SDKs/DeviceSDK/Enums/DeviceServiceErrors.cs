using System.Collections.Generic;
using System.Diagnostics.Tracing;
using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Logging;

namespace Ixvevo.Bridge.Client.SDKs.DeviceSDK.Enums
{
    /// <summary>
    /// Device Service Errors
    /// </summary>
    public sealed class DeviceServiceErrors
    {
        /// <summary>
        /// Holds only static codes and messages; the constructor does nothing.
        /// </summary>
        public DeviceServiceErrors()
        {
        }

        #region Constants

        /// <summary>
        /// Operation Success
        /// </summary>
        public static int HpHsaSuccess = ErrorParser.ServiceApplicationErrorCode((int)DeviceServices.Success);

        /// <summary>
        /// The function requested is not supported by device service
        /// </summary>
        public static int FunctionNotFoundError = ErrorParser.ServiceApplicationErrorCode((int)DeviceServices.FunctionNotFoundError);

        /// <summary>
        /// Internal service error occurred
        /// </summary>
        public static int InternalError = ErrorParser.ServiceApplicationErrorCode((int)DeviceServices.InternalError);

        /// <summary>
        /// Parameter missing error
        /// </summary>
        public static int ParameterMissingError = ErrorParser.ServiceApplicationErrorCode((int)DeviceServices.ParameterMissingError);

        /// <summary>
        /// Invalid device class was specified
        /// </summary>
        public static int InvalidDeviceClassError = ErrorParser.ServiceApplicationErrorCode((int)DeviceServices.InvalidDeviceClassError);

        /// <summary>
        /// No GUID was found for class
        /// </summary>
        public static int NoClassGuidWasFoundError = ErrorParser.ServiceApplicationErrorCode((int)DeviceServices.NoClassGuidWasFoundError);

        /// <summary>
        /// Invalid handle returned by SetupDiGetClassDevs
        /// </summary>
        public static int InvalidHandleToDeviceInformationSetError = ErrorParser.ServiceApplicationErrorCode((int)DeviceServices.InvalidHandleToDeviceInformationSetError);

        /// <summary>
        /// Error getting the device information set object associated with this device
        /// </summary>
        public static int CannotGetInformationAssociatedWithDeviceInformationSetError = ErrorParser.ServiceApplicationErrorCode((int)DeviceServices.CannotGetInformationAssociatedWithDeviceInformationSetError);

        #endregion

        /// <summary>
        /// DeviceServiceError Dictionary
        /// </summary>
        public static Dictionary<int, string> ErrorMessages = new Dictionary<int, string>
        {
            { FunctionNotFoundError, "function is not supported" },
            { InternalError, "internal service error" },
            { ParameterMissingError, "device id or device setup class must be specified" },
            { InvalidDeviceClassError, "invalid device setup class was specified" },
            { NoClassGuidWasFoundError, "device setup class GUID was not found" },
            { InvalidHandleToDeviceInformationSetError, "invalid handle to a device information set was returned" },
            { CannotGetInformationAssociatedWithDeviceInformationSetError, "Cannot get information associated with device information set" }
        };
    }
}
