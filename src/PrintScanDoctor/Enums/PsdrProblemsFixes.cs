/*
 * Defines the records that make up diagnostic and fix results, plus the tables that turn problem
 * and fix-action ids into English text. DetectedProblemInfo entries fill
 * PsdrDiagnoseInfo.DetectedProblemList, and FixActionInfo entries fill
 * PsdrFixInfo.AttemptedFixActionList. Messages is read by issue classes. PrintQueueIssue, for
 * example, looks up ProblemMessages to word a fix entry for a printer state it has no automatic
 * repair for.
 */
using System.Collections.Generic;

namespace Ixvevo.PrintScanDoctor.Enums
{
    /// <summary>
    /// One element of PsdrDiagnoseInfo.DetectedProblemList, pairing a problem id with its text. It
    /// has no constructor logic, so both properties keep their default values until they are set.
    /// </summary>
    public class DetectedProblemInfo
    {
        /// <summary>
        /// This property provides access to values that specify the problem detected by a diagnostic test.
        /// </summary>
        public DetectedProblemId ProblemId { get; set; }

        /// <summary>
        /// Plain text kept next to ProblemId. It is a free string, so it is not tied to the fixed
        /// wording in Messages.ProblemMessages, and it is null until assigned.
        /// </summary>
        public string ProblemStr { get; set; }
    }

    /// <summary>
    /// One element of PsdrFixInfo.AttemptedFixActionList. Its Status decides the overall fix result
    /// in PrintQueueIssue.UpdateFixResultCode: a single entry with Status Failed turns the whole
    /// result to Failed, while entries with any other status leave it at Success.
    /// </summary>
    public class FixActionInfo
    {
        /// <summary>
        /// This property provides access to values that specify a diagnostic test's recommended fix action.
        /// </summary>
        public FixActionId ActionId { get; set; }

        /// <summary>
        /// This property provides access to values that specify the execution status of a diagnostic test's
        /// recommended fix action.
        /// </summary>
        public FixActionStatus Status { get; set; }

        /// <summary>
        /// Plain text kept next to ActionId. It is null until assigned and may differ from the
        /// fixed wording in Messages.ActionMessages.
        /// </summary>
        public string ActionStr { get; set; }
    }

    /// <summary>
    /// Static readonly fixes the dictionary references, not their contents, so any code in the
    /// assembly can still change these shared tables at run time. Lookups by indexer throw
    /// KeyNotFoundException for an id without an entry. Every id that
    /// PrintQueueIssue.UpdatePrinterStatus can take from its status-flag table has a
    /// ProblemMessages entry, so that lookup does not throw. PrinterStateOffline and
    /// PrinterStateServerOffline share the same text, so the message alone cannot tell them apart.
    /// </summary>
    static class Messages
    {
        /// <summary>
        /// This dictionary provides a human readable message for each fix action Id.
        /// </summary>
        internal static readonly Dictionary<FixActionId, string> ActionMessages = new Dictionary<FixActionId, string>()
        {
            { FixActionId.NoAction, "Could not apply any auto fix for one or more detected problems." },
            { FixActionId.StartSpoolerService, "Start print spooler service" },
            { FixActionId.SetSpoolerServiceStartupTypeAuto, "Set print spooler service startup type to auto" },
            { FixActionId.ClearAllPrintJobs, "Clear all stuck jobs in the print queue" },
            { FixActionId.SetPrinterStatusOnline, "Set printer status to online" },
            { FixActionId.UncheckUsePrinterOffline, "Uncheck use printer offline" },
            { FixActionId.SetPrinterStatusResume, "Set printer state to resume" },
            { FixActionId.CheckDeviceOnline, "Check whether the device is online and discoverable" },
            { FixActionId.CreateTcpIpPort, "Create TCP/IP port" },
            { FixActionId.FindExistingMatchingPrinterPort, "Look for matching printer port" },
            { FixActionId.AssignMatchingPrinterPort, "Assign matching port to print queue" },
            { FixActionId.AssignNewPrinterPort, "Assign newly created or existing TCP/IP printer port to print queue" },
            { FixActionId.DeviceEnable, "Enable the device" }
        };

        /// <summary>
        /// This dictionary provides a human readable message for each detected problem.
        /// </summary>
        internal static readonly Dictionary<DetectedProblemId, string> ProblemMessages = new Dictionary<DetectedProblemId, string>()
        {
            { DetectedProblemId.Unknown, "Unknown problem" },
            { DetectedProblemId.SpoolerNotRunning, "Print spooler service is not running" },
            { DetectedProblemId.SpoolerServiceStartupTypeNotAuto, "Print spooler service startup type is not auto" },
            { DetectedProblemId.JobsStuckInPrintQueue, "There are print jobs stuck in the queue" },
            { DetectedProblemId.UsePrinterOfflineChecked, "Use Printer offline option is checked" },
            { DetectedProblemId.IpAddressChanged, "IP address of the printer has changed" },
            { DetectedProblemId.PortMismatchDetected, "Found a printer port mismatch" },
            { DetectedProblemId.PortIPAddressUnreachable, "IP Address of the configured printer port is not reachable" },
            { DetectedProblemId.DeviceInstanceIsDisabled, "Device is disabled in device manager" },
            { DetectedProblemId.DeviceSWUninstallNeeded, "Device software needs to be uninstalled and installed again" },
            { DetectedProblemId.DeviceRestartNeeded, "Device needs a restart of the system" },
            { DetectedProblemId.PrinterUSBCableDisconnected, "No usb connection between system and printer" },
            { DetectedProblemId.PrinterConnectionProblem, "Printer is either powered off or not connected to the system through USB, ethernet or wifi" },
            { DetectedProblemId.PrinterStatePaused, "The printer is paused." },
            { DetectedProblemId.PrinterStateError, "The printer is in an error state." },
            { DetectedProblemId.PrinterStatePendingDeletion, "The print queue is being deleted. No more print jobs can be submitted to this queue." },
            { DetectedProblemId.PrinterStatePaperJam, "Paper is stuck in the printer." },
            { DetectedProblemId.PrinterStateOutOfPaper, "The printer is out of paper." },
            { DetectedProblemId.PrinterStateManualFeedState, "The printer is in a manual feed state." },
            { DetectedProblemId.PrinterStatePaperProblem, "The printer has an unspecified paper problem." },
            { DetectedProblemId.PrinterStateOffline, "The printer is offline." },
            { DetectedProblemId.PrinterStateIOActive, "The printer is in an active input or output state." },
            { DetectedProblemId.PrinterStateBusy, "Printer is in busy state" },
            { DetectedProblemId.PrinterStatePrinting, "The printer is printing." },
            { DetectedProblemId.PrinterStateOutputBinFull, "The printer's output bin is full." },
            { DetectedProblemId.PrinterStateNotAvailable, "The printer is not available for printing." },
            { DetectedProblemId.PrinterStateWaiting, "The printer is waiting." },
            { DetectedProblemId.PrinterStateProcessing, "The printer is processing a print job." },
            { DetectedProblemId.PrinterStateInitializing, "The printer is initializing." },
            { DetectedProblemId.PrinterStateWarmingUp, "The printer is warming up"},
            { DetectedProblemId.PrinterStateNoToner, "The printer is out of supplies or toner. " },
            { DetectedProblemId.PrinterStateTonerLow, "Printer is low on supplies or toner." },
            { DetectedProblemId.PrinterStatePagePunt, "The printer cannot print the current page." },
            { DetectedProblemId.PrinterStateUserIntervention, "The printer has an error that requires the user to do something." },
            { DetectedProblemId.PrinterStateOutOfMemory, "Printer is out of memory." },
            { DetectedProblemId.PrinterStateDoorOpen, "Printer door is open." },
            { DetectedProblemId.PrinterStateServerUnknown, "The printer status is unknown." },
            { DetectedProblemId.PrinterStatePowerSave, "The printer is in power-save mode." },
            { DetectedProblemId.PrinterStateServerOffline, "The printer is offline." },
            { DetectedProblemId.PrinterStateNeedDriverUpdate, "Printer needs driver update." },
            { DetectedProblemId.PrinterStateNotReady, "Printer is not in a ready state." }
        };
    }
}
