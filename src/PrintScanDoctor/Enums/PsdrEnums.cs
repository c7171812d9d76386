namespace Ixvevo.PrintScanDoctor.Enums
{
    /// <summary>
    /// The diagnostic tests a caller can request; DiagnosticsRunner builds one check for each.
    /// </summary>
    public enum TestId
    {
        PrintSpooler,
        PrintJobStuckInQueue,
        PrinterOffline,
        PrintQueueErrors,
        PortMismatch,
        DriverCheck,
        DeviceManager
    }

    /// <summary>
    /// DiagnoseOnly runs a check's Diagnose; AllChecks also runs its Fix when a problem was found.
    /// </summary>
    public enum RequestType
    {
        DiagnoseOnly,
        AllChecks
    }

    /// <summary>
    /// Outcome of the elevation prompt that starts the desktop extension. Anything but Declined is
    /// reported as the extension not running.
    /// </summary>
    public enum UacResponse
    {
        Declined,
        TimedOut
    }

    /// <summary>
    /// Result of getting or setting the network category; Errors.NwCategoryMessageMap holds the
    /// text of each.
    /// </summary>
    public enum PsdrNetworkCategoryResult
    {
        Success,
        AccessDenied,
        CannotSetToDomainNW,
        DesktopExtensionNotRunning,
        DiagnosticsNotSupported,
        InternalError,
        InvalidInputParam,
        OperationTimedout,
        UserDeclinedUAC,
        WirelessInterfaceNotFound,
        WirelessNetworkNotConnected
    }

    /// <summary>
    /// The Wi-Fi network category, as WifiNetworkCategory, with Unknown until one is read.
    /// </summary>
    public enum PsdrWifiNetworkCategory
    {
        Unknown,
        NetworkCategoryPublic,
        NetworkCategoryPrivate,
        NetworkCategoryDomainAuthenticated
    }

    /// <summary>
    /// Result of a driver update.
    /// </summary>
    public enum PsdrUpdateDriverResult
    {
        Success,
        Failed
    }

    /// <summary>
    /// The resultStatus numbers DeviceUtil returns as int, the same values as
    /// Constants.MatchingDevicesFound, RebootRequired and NoMatchingDevicesFound.
    /// </summary>
    public enum DeviceUtilResult
    {
        NoChange = 0,
        RestartNeeded = 1,
        NoDevicesFound = 2
    }
}
