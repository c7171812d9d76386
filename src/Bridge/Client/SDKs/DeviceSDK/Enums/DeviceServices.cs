namespace Ixvevo.Bridge.Client.SDKs.DeviceSDK.Enums
{
    /// <summary>
    /// The device service's own error numbers, as sent in the "error" field of a reply. The
    /// numbers are the wire contract with the service: append new members, never reorder.
    /// DeviceServiceErrors maps them to client codes with ErrorParser.
    /// </summary>
    public enum DeviceServices
    {
        Success = 0,
        FunctionNotFoundError = 1,
        InternalError = 2,
        ParameterMissingError = 3,
        InvalidDeviceClassError = 4,
        NoClassGuidWasFoundError = 5,
        InvalidHandleToDeviceInformationSetError = 6,
        CannotGetInformationAssociatedWithDeviceInformationSetError = 7
    }
}
