/*
 * Collects the constants the diagnostics code shares: JSON property names, Windows service names,
 * Win32 error codes, printer status and attribute bit flags, device query result codes, and
 * timeouts in milliseconds. The response classes in DeviceResponse compare Exception.HResult for
 * equality against AccessDenied and RpcServerUnavailable. PsdrUpdateDriverResponse divides an
 * elapsed time by Second to report whole seconds.
 */
using System;
using System.Linq;


namespace Ixvevo.PrintScanDoctor.Enums
{
    static class Constants
    {
        /// <summary>
        /// Key names for JSON payloads; each value is the literal property name, which can differ
        /// from the identifier, for example JobCountJsonName is "jobs".
        /// </summary>
        public const String ResultJsonName = "result";
        public const String PrinterNameJsonName = "printerName";
        public const String PrintQueryResultJsonName = "printQueryResult";
        public const String PrintQueryValueJsonName = "printQueryValue";
        public const String StatusJsonName = "status";
        public const String AttributesJsonName = "attributes";
        public const String JobCountJsonName = "jobs";
        public const String DriverNameJsonName = "driverName";
        public const String PortNameJsonName = "portName";
        public const String WifiNetworkCategoryJsonName = "wifiNetworkCategory";

        public const String ResultStatusName = "resultStatus";
        public const String ResultStringsName = "resultStrings";
        /// <summary>
        /// Short name of the Windows print spooler service, as the Service Control Manager knows
        /// it.
        /// </summary>
        public const String SpoolerServiceName = "Spooler";


        // Windows error return code values
        // http://msdn.microsoft.com/en-us/library/cc231199.aspx
        public const int AccessDenied = 0x5;
        /// <summary>
        /// These are raw Win32 codes, not HRESULTs: AccessDenied is 5, ClientConnectionError 6, and
        /// RpcServerUnavailable 0x6BA, which is 1722 decimal.
        /// </summary>
        public const int ClientConnectionError = 6;
        public const int RpcServerUnavailable = 0x000006BA;
        public const int MinimumOSBuildWithAllowElevationCapabilitySupport = 17763;

        //differing states and attributes of the printer 
        public const int PrinterStatusPausedFlag = 0x00000001;
        public const int PrinterStatusErrorFlag = 0x00000002;
        public const int PrinterStatusPendingDeletionFlag = 0x00000004;
        public const int PrinterStatusPaperJamFlag = 0x00000008;
        public const int PrinterStatusPaperOutFlag = 0x00000010;
        public const int PrinterStatusPaperFeedFlag = 0x00000020;
        public const int PrinterStatusPaperProblemFlag = 0x00000040;
        public const int PrinterStatusOfflineFlag = 0x00000080;
        public const int PrinterStatusIOActiveFlag = 0x00000100;
        public const int PrinterStatusBusyFlag = 0x00000200;
        public const int PrinterStatusPrintingFlag = 0x00000400;
        public const int PrinterStatusOutputBinFullFlag = 0x00000800;
        public const int PrinterStatusNotAvailableFlag = 0x00001000;
        public const int PrinterStatusWaitingFlag = 0x00002000;
        public const int PrinterStatusProcessingFlag = 0x00004000;
        public const int PrinterStatusInitializingFlag = 0x00008000;
        public const int PrinterStatusWarmingUp = 0x00010000;
        public const int PrinterStatusTonerLowFlag = 0x00020000;
        public const int PrinterStatusNoTonerFlag = 0x00040000;
        public const int PrinterStatusPagePuntFlag = 0x00080000;
        public const int PrinterStatusUsrInterventionFlag = 0x00100000;
        public const int PrinterStatusOutOfMemoryFlag = 0x00200000;
        public const int PrinterStatusDoorOpenFlag = 0x00400000;
        public const int PrinterStatusServerUnknownFlag = 0x00800000;
        public const int PrinterStatusPowerSaveFlag = 0x01000000;
        public const int PrinterStatusServerOfflineFlag = 0x02000000;
        public const int PrinterStatusNeedDrvUpdateFlag = 0x04000000;
        /// <summary>
        /// Combines the flags counted as errors: 0x06FE18FF sets paused through offline (0x01 to
        /// 0x80), output bin full and not available (0x800 and 0x1000), toner low through server
        /// unknown (0x20000 to 0x800000), and server offline and need driver update. It leaves out
        /// IO active, busy, printing, waiting, processing, initializing, warming up and power save,
        /// so status &amp; PrinterStatusErrorMask is nonzero only when at least one included flag
        /// is set.
        /// </summary>
        public const int PrinterStatusErrorMask = 0x06FE18FF;
        /// <summary>
        /// Shares the value 0x400 with PrinterStatusPrintingFlag, so the two can only be told apart
        /// by which word, status or attributes, they are tested against.
        /// </summary>
        public const int PrinterAttributeOfflineFlag = 0x00000400;

        /// <summary>
        /// Three distinct codes 0, 1 and 2; because MatchingDevicesFound is 0, a zero-initialised
        /// result reads as a match.
        /// </summary>
        public const int MatchingDevicesFound = 0;
        public const int RebootRequired = 1;
        public const int NoMatchingDevicesFound = 2;
        public const String PrinterClassName = "printer";
        public const String UsbClassName = "usb";

        public const String Fail = "fail";
        public const String Enabled = "Enabled";
        public const String DeviceStatus = "Status";
        public const String DevicePhantom = "Phantom";

        public const String Ipv6PortNamePrefix = "IP6_";
        public const String Ipv4PortNamePrefix = "IP4_";
        public const String HostNamePortNamePrefix = "IPH_";

        // Bit flag value indicating the device has a problem that prevents it from starting. 
        // The problem is defined by a private, driver-specific ProblemNumber output parameter
        // http://msdn.microsoft.com/en-us/library/windows/hardware/ff556348%28v=vs.85%29.aspx
        public const int DnPrivateProblem = 0x8000;

        // The device failed, was disabled, or requires a reboot because of a problem described by a specified problem code. 
        // http://msdn.microsoft.com/en-us/library/windows/hardware/ff536391%28v=vs.85%29.aspx
        public const int DnHasProblem = 0x400;

        /// <summary>
        /// Windows service short names, not display names: function discovery provider host,
        /// function discovery resource publication, Windows Update and WLAN AutoConfig.
        /// </summary>
        public const String FDproviderHostServiceName = "fdPHost";
        public const String FDResourcePublicationServiceName = "FDResPub";
        public const String WindowsUpdateServiceName = "wuauserv";
        public const String WlanAutoConfigServiceName = "WlanSvc";

        /// <summary>
        /// Every timeout and interval below is in milliseconds; Minute is 60 times Second.
        /// </summary>
        public const int Minute = 60000;
        public const int Second = 1000;
        /// <summary>
        /// 150000 ms is two and a half minutes, the same value the printer offline and port
        /// mismatch tests use.
        /// </summary>
        public const int FdInstallTimeout = 150000;
        public const int GetWiFiPassphraseTimeout = 60000;
        public const int GetSetWifiNetworkCatTimeout = 60000;
        /// <summary>
        /// 6 * Minute evaluates to 360000 ms at compile time.
        /// </summary>
        public const int InstallPrinterDeviceTimeout = 6 * Minute;
        public const int UpdatePrinterDriverTimeout = 6 * Minute;
        public const int RunSingleTestDefaultTimeout = 60000;

        public const int PrinterOfflineTestTimeout = 150000;
        public const int PortMismatchTestTimeout = 150000;
        public const int DeviceManagerTestTimeout = 120000;

        /// <summary>
        /// A 45000 ms timeout spans nine 5000 ms intervals.
        /// </summary>
        public const int GetDevNodeStatusInterval = 5000;
        public const int GetDevNodeStatusTimeout = 45000;

        /// <summary>
        /// Capitalised "Class", distinct from the lower-case class names printer and usb above.
        /// </summary>
        public const string Class = "Class";
    }
}
