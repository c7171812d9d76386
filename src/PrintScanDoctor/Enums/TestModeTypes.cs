/*
 * Result and action enumerations for diagnose, fix, install and passphrase operations, plus the
 * ErrorMessages texts. Most of these enums number their members implicitly from zero, so inserting
 * or reordering members shifts every later value. Several ErrorMessages strings also appear as
 * separate literals in the response classes, such as the desktop-extension, UAC and access-denied
 * texts, so editing one copy leaves the other unchanged.
 */
using System;
using System.Collections.Generic;
using Ixvevo.PrintScanDoctor.Issues.Utils;

namespace Ixvevo.PrintScanDoctor.Enums
{
    public enum DiagnoseResult
    {
        /// <summary>
        /// NotStarted is 0, so a DiagnoseResult that was never assigned reads as NotStarted.
        /// </summary>
        NotStarted,
        NoProblemFound,
        ProblemFound,
        InvalidTestId,
        InvalidGroupTestId,
        DesktopExtensionNotRunning,
        InvalidPrintQueueName,
        InternalError,
        InvalidNTServiceHandle,
        AccessDenied,
        DiagnosticsNotSupported,
        OperationTimedout,
        UserDeclinedUAC,
        RetrievePrintQueueNameFailed
    }

    internal static class ErrorMessages
    {
        /// <summary>
        /// Success is the empty string, so a test with String.IsNullOrEmpty cannot tell it apart
        /// from a message that was never set.
        /// </summary>
        public const String Success = "";
        public const String DiagnosticsNotSupported = "Diagnostics is not supported on this system.";
        public const String OperationTimedOut = "Operation could not be completed before timeout.";
        public const String NetworkCategoryUnknown = "Network Category cannot be unknown";
        public const String CanNotSetToDomainNWCategory = "Network Category cannot be set to domain";
        public const String AccessDenied = "Access denied. Only HP UWP apps are allowed to access desktop extension.";
        public const String InvalidTestID = "Invalid test id provided";
        public const String InvalidPrintQueueName = "Invalid print queue name provided";
        public const String DesktopExtensionNotRunning = "Desktop extension is not running because either process launch API failed or UAC prompt was not answered within 30 seconds";
        public const String UserDeclinedUAC = "Desktop extension is not running because user declined the UAC prompt";
        public const String InvalidIPAddress = "Invalid Ip address provided";
        public const String InvalidUuid = "Invalid UUID provided";
        public const String InvalidIpAndUuid = "Invalid IP address and UUID provided";
        public const String FailedToCreateQueueTimeout = "Failed to create queue till timeout";
        public const String FailedInternalError = "Internal Library Error";
        public const String InvalidInputParameters = "Invalid Input Parameters";
        public const String NoWirelessInterfaceFound = "No wireless interface was found";
        public const String NoWirelessInterfaceConnected = "No wireless interface was connected";
        public const String WsdFunctionDiscoveryFailed = "WSD function discovery failed";
        public const String DriverInstallationFailed = "Driver Installation Failed";
        public const String UpdateDriverFailed = "Update Driver Failed";
        public const String RetrievePrintQueueNameFailed = "Unable to retrieve Print Queue Name from Serial Number";
    }

    public enum FixActionId
    {
        /// <summary>
        /// NoAction is explicitly 0, and the rest follow implicitly, from StartSpoolerService at 1
        /// to DeviceEnable at 12.
        /// </summary>
        NoAction = 0,
        StartSpoolerService,
        SetSpoolerServiceStartupTypeAuto,

        ClearAllPrintJobs,
        SetPrinterStatusOnline,
        UncheckUsePrinterOffline,
        SetPrinterStatusResume,
        CheckDeviceOnline,
        CreateTcpIpPort,
        FindExistingMatchingPrinterPort,
        AssignMatchingPrinterPort,
        AssignNewPrinterPort,
        DeviceEnable
    };

    public enum FixActionStatus
    {
        Success,
        Failed
    };

    
    public enum FixResult
    {
        /// <summary>
        /// NotStarted is the zero default, so an unset FixResult reads as neither success nor
        /// failure.
        /// </summary>
        NotStarted,
        Success,
        Failed,
        OperationTimedout
    };

    public enum PsdrInstallResult
    {
        /// <summary>
        /// Success is 0 and therefore default(PsdrInstallResult), which PsdrInstallPrinterResponse
        /// overrides in its constructor.
        /// </summary>
        Success,
        SuccessDriverUpgradeInProgress,
        FailedInternalError,
        DriverInstallationFailed,
        InvalidInputParam,
        InvalidIPaddress,
        InvalidUUID,
        PrintQueueCreationFailed,
        DeviceDiscoveryFailed,
        DesktopExtensionNotRunning,
        DiagnosticsNotSupported,
        AccessDenied,
        OperationTimedout,
        UserDeclinedUAC
    }

    public enum PsdrGetWirelessPassphraseResult
    {
        /// <summary>
        /// Success is also the zero default here; the passphrase response constructor replaces it
        /// with InternalError.
        /// </summary>
        Success,
        WirelessNetworkNotEncrypted,
        WirelessNetworkNotConnected,
        WirelessInterfaceNotFound,
        InternalError,
        DiagnosticsNotSupported,
        AccessDenied,
        OperationTimedout,
        DesktopExtensionNotRunning,
        UserDeclinedUAC
    }

    public enum GroupTestId
    {
        /// <summary>
        /// All is 0 and Multiple is 1, so a defaulted GroupTestId selects All.
        /// </summary>
        All=0,
        Multiple=1
    }


}
