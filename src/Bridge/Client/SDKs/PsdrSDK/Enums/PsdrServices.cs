namespace Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums
{
    /// <summary>
    /// The error numbers of the Psdr, WindowsNT and WindowsRegistry services, as sent in the
    /// "error" field of a reply. The numbers are the wire contract with the services: append new
    /// members, never reorder. PsdrServiceErrors maps them to client codes with ErrorParser.
    /// </summary>
    public enum PsdrServices
    {
        PsdrSuccess = 0,
        FunctionNotFoundError = 1,
        InternalError = 2,
        InvalidPrinterName = 3,
        OpenPrinterError = 4,
        GetPrinterError = 5,
        SetPrinterError = 6,
        InvalidHandleError = 7,
        MemoryAllocError = 8,
        PrinterNameNullError = 9,
        PortNameNullError = 10,
        IpAddressNullError = 11,
        XcvDatFailed = 12,
        EnumPortsFailed = 13,
        FailedToParseJsonRequest = 14,
        InstallTimeoutError = 15,
        InvalidParameterError = 16,
        InvalidWifiNetworkCategory = 17,
        WlanOpenHandleFailed = 18,
        WlanCloseHandleFailed = 19,
        WlanEnumerateInterfacesFailed = 20,
        WlanNoInterfaceFound = 21,
        WlanGetNetworkListFailed = 22,
        GetAvailableNetworksFailed = 23,
        ComInitializeFailed = 24,
        GetNetworkConnectionsFailed = 25,
        FailedToGetAdapterId = 26,
        SetNetworkCategoryFailed = 27,
        WlanGetNetworkProfileFailed = 28,
        ImpersonateLoggedOnUserFailed = 29,
        DuplicateTokenExFailed = 30,
        DecryptNetworkKeyFailed = 31,
        WirelessProfileNoEncryption = 32,
        InvalidArgsError = 33,
        ComCoCreateInstanceFailed = 34,
        WlanNotConnected = 35,
        AccessDenied = 36,
        SetDebugPreviligesFailed = 37,
        MultipleWlanNetworksConnected = 38,
        FailedToLoadProfileXml = 39,
        HardwareIDNullError = 40,
        NoUpdatesAvailable = 41,
        WlanRemoteSessionLimitExceeded = 42
    }
}
