/*
 * Identifiers for the problems the diagnostics can report, plus two connection-kind enumerations.
 * Problem ids are explicit and run from 0 to 40 without gaps, with Unknown as the zero default.
 */
namespace Ixvevo.PrintScanDoctor.Enums
{
    public enum DetectedProblemId
    {
        Unknown = 0,
        SpoolerNotRunning = 1,
        SpoolerServiceStartupTypeNotAuto = 2,
        JobsStuckInPrintQueue = 3,
        PrinterStateOffline = 4,
        UsePrinterOfflineChecked = 5,
        PrinterStatePaused = 6,
        PrinterStateNotReady = 7,
        IpAddressChanged = 8,
        PortMismatchDetected = 9,
        PortIPAddressUnreachable = 10,
        DeviceInstanceIsDisabled = 11,
        DeviceSWUninstallNeeded = 12,
        DeviceRestartNeeded = 13,
        PrinterUSBCableDisconnected = 14,
        PrinterConnectionProblem = 15,
        PrinterStateBusy = 16,
        PrinterStateDoorOpen = 17,
        PrinterStateError = 18,
        PrinterStateNoToner = 19,
        PrinterStateNotAvailable = 20,
        PrinterStateOutOfMemory = 21,
        PrinterStateOutputBinFull = 22,
        PrinterStatePaperJam = 23,
        PrinterStateOutOfPaper = 24,
        PrinterStatePaperProblem = 25,
        PrinterStatePendingDeletion = 26,
        PrinterStateTonerLow = 27,
        PrinterStateUserIntervention = 28,
        PrinterStateWarmingUp = 29,
        PrinterStateManualFeedState = 30,
        PrinterStateIOActive = 31,
        PrinterStatePrinting = 32,
        PrinterStateWaiting = 33,
        PrinterStateProcessing = 34,
        PrinterStateInitializing = 35,

        /// <summary>
        /// Ids 36 to 40 continue the sequence, so a new problem must take 41 or above to keep every
        /// id unique.
        /// </summary>
        PrinterStateServerUnknown = 36,
        PrinterStatePowerSave = 37,
        PrinterStateServerOffline = 38,
        PrinterStateNeedDriverUpdate = 39,
        PrinterStatePagePunt = 40
    }

    /// <summary>
    /// DeviceConnection and DeviceConnectionType have the same members and values (Usb 0, Network
    /// 1) but are separate types, so converting between them needs an explicit cast;
    /// HPDevice.Connection uses DeviceConnection.
    /// </summary>
    public enum DeviceConnection
    {
        Usb,
        Network
    }

    public enum DeviceConnectionType
    {
        Usb,
        Network
    }
}
