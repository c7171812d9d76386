using System;
using System.Collections.Generic;
using System.Linq;
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;

namespace Ixvevo.PrintScanDoctor.Issues.Print
{
    /// <summary>
    /// Diagnoses the print queue's state flags and resumes the queue if it is paused. Fix relies on
    /// the isPrinterPaused flag that Diagnose sets, so Diagnose must run first on the same
    /// instance.
    /// </summary>
    class PrintQueueIssue: Issue
    {
        DiagnosticsData diagnosticsData;
        /// <summary>
        /// Set only by UpdatePrinterStatus when the paused flag is seen. It is never cleared, so a
        /// second Diagnose on the same instance cannot reset it.
        /// </summary>
        bool isPrinterPaused;

        public PrintQueueIssue(DiagnosticsData diagnosticsData, TestId testID)
        {
            this.diagnosticsData = diagnosticsData;
            this.testID = testID;
        }

        public override PsdrDiagnoseInfo Diagnose()
        {
            LoggerUtil.LogEntry();
            // Start from "no problem" so that each flag found below adds to the result instead of
            // replacing it.
            SetDiagnoseResult(DiagnoseResult.NoProblemFound);
            try
            {
                // The spooler check comes first. Its outcome is recorded on this issue, and Fix
                // later reports it through UpdateEnsureSpoolerRunningResult.
                EnsureSpoolerIsRunning();
                int printerStatus = PrintUtil.GetPrinterStatus(diagnosticsData.PrintQueueData.QueueName);
                LoggerUtil.LogInfo("Get printer status " + printerStatus);

                // Per-flag reporting happens only when the status shares a bit with this mask. A
                // status of zero, or one with only unmasked bits, leaves the result at
                // NoProblemFound. The named bits (0 to 26, 134217727) outside the mask, such as
                // busy, printing or warming up, are normal activity and are not reported.
                if ((printerStatus & 117315839) != 0)
                {
                    UpdatePrinterStatusAllErrors(printerStatus & ~(134217727 & ~117315839));
                }
            }
            catch (AggregateException e)
            {
                SetDiagnoseFailed(e);
            }
            LoggerUtil.LogExit();
            return diagnoseInfo;
        }

        public override PsdrFixInfo Fix()
        {
            LoggerUtil.LogEntry();
            bool setPrinterStateToResumeResult = false;

            // Start at Success and let UpdateFixResultCode lower it to Failed from the recorded
            // actions.
            SetFixResult(FixResult.Success);
            // The spooler result is recorded before the resume attempt, so it appears first in the
            // attempted action list.
            UpdateEnsureSpoolerRunningResult();
            try
            {
                // Resume is the only automatic fix. Every other flag was already recorded as a
                // NoAction entry during Diagnose.
                if (isPrinterPaused)
                {
                    setPrinterStateToResumeResult = PrintUtil.SetPrinterStateResume(diagnosticsData.PrintQueueData.QueueName);
                    LoggerUtil.LogInfo("Set printer state resume " + setPrinterStateToResumeResult);
                    UpdateFixResultInfo(setPrinterStateToResumeResult, FixActionId.SetPrinterStatusResume);
                }
                // Recompute the overall result from every attempted action, including entries
                // added during Diagnose.
                UpdateFixResultCode();
            }
            catch (AggregateException e)
            {
                SetFixFailed(e);
            }
            LoggerUtil.LogExit();
            return fixInfo;
        }

        #region Private methods

        /// <summary>
        /// Reports every set bit on its own. For example, status 9 (1 + 8) gives two calls: one
        /// with 1 (paused) and one with 8 (paper jam).
        /// </summary>
        void UpdatePrinterStatusAllErrors(int status)
        {
            int singleErrorSetBit = 0;
            // Only bits 0 to 30 are tested. Bit 31 is the sign bit of an int, so a status with
            // only that bit set reports nothing here.
            for (int i = 0; i < 31; i++)
            {
                singleErrorSetBit = 1 << i;
                // The test is "> 0" rather than "!= 0". It is equivalent here only because i stops
                // below 31, so no negative single-bit value is ever tested.
                if ((status & singleErrorSetBit) > 0)
                {
                    UpdatePrinterStatus(singleErrorSetBit);
                }
            }
        }

        /// <summary>
        /// Expects a single-bit value. If several bits were passed, only the first matching entry
        /// in dictionary order would be reported.
        /// </summary>
        void UpdatePrinterStatus(int status)
        {
            LoggerUtil.LogEntry("status=" + status);

            var printerErrorCodes = new Dictionary<int, DetectedProblemId>()
            {
                { 1, DetectedProblemId.PrinterStatePaused },
                { 2, DetectedProblemId.PrinterStateError },
                { 4, DetectedProblemId.PrinterStatePendingDeletion },
                { 8, DetectedProblemId.PrinterStatePaperJam },
                { 16, DetectedProblemId.PrinterStateOutOfPaper },
                { 32, DetectedProblemId.PrinterStateManualFeedState },
                { 64, DetectedProblemId.PrinterStatePaperProblem },
                { 128, DetectedProblemId.PrinterStateOffline },
                { 256, DetectedProblemId.PrinterStateIOActive },
                { 512, DetectedProblemId.PrinterStateBusy },
                { 1024, DetectedProblemId.PrinterStatePrinting },
                { 2048, DetectedProblemId.PrinterStateOutputBinFull },
                { 4096, DetectedProblemId.PrinterStateNotAvailable },
                { 8192, DetectedProblemId.PrinterStateWaiting },
                { 16384, DetectedProblemId.PrinterStateProcessing },
                { 32768, DetectedProblemId.PrinterStateInitializing },
                { 65536, DetectedProblemId.PrinterStateWarmingUp },
                { 131072, DetectedProblemId.PrinterStateTonerLow },
                { 262144, DetectedProblemId.PrinterStateNoToner },
                { 524288, DetectedProblemId.PrinterStatePagePunt },
                { 1048576, DetectedProblemId.PrinterStateUserIntervention },
                { 2097152, DetectedProblemId.PrinterStateOutOfMemory },
                { 4194304, DetectedProblemId.PrinterStateDoorOpen },
                { 8388608, DetectedProblemId.PrinterStateServerUnknown },
                { 16777216, DetectedProblemId.PrinterStatePowerSave },
                { 33554432, DetectedProblemId.PrinterStateServerOffline },
                { 67108864, DetectedProblemId.PrinterStateNeedDriverUpdate }
            };

            var problemMessages = from keyvalue in printerErrorCodes
                                  where ((status & keyvalue.Key) == keyvalue.Key)
                                  select keyvalue;

            // A bit with no dictionary entry yields the enum's default value. That value is
            // treated as "not found" only if it equals DetectedProblemId.Unknown.
            DetectedProblemId problemCode = problemMessages.Select(x => x.Value).FirstOrDefault();

            if (problemCode != DetectedProblemId.Unknown)
            {
                UpdateDiagnoseResultInfo(problemCode);

                LoggerUtil.LogInfo("State " + problemCode);
                if (problemCode == DetectedProblemId.PrinterStatePaused)
                {
                    isPrinterPaused = true;
                }
                else
                {
                    // Flags that cannot be fixed automatically are recorded as a failed NoAction
                    // entry whose text names the problem. For example, bit 8 gives "Fix "Paper is
                    // stuck in the printer."".
                    UpdateFixResultInfo(false, FixActionId.NoAction, "Fix \"" + Messages.ProblemMessages[problemCode] + "\"");
                }
            }
            else
            {
                // An unmapped bit is reported as not ready, with the bit in hex. For example, bit
                // 134217728 gives "0x8000000".
                UpdateDiagnoseResultInfo(DetectedProblemId.PrinterStateNotReady, "Printer is not in ready state. Detected state: 0x" + status.ToString("X"));
                LoggerUtil.LogInfo("State " + DetectedProblemId.PrinterStateNotReady);
            }
            LoggerUtil.LogExit();
        }

        void UpdateFixResultCode()
        {
            // Success unless at least one attempted action has status Failed. A null or empty list
            // leaves the result at Success.
            fixInfo.Result = FixResult.Success;
            if (fixInfo.AttemptedFixActionList != null)
            {
                foreach (FixActionInfo fa in fixInfo.AttemptedFixActionList)
                {
                    if (fa.Status == FixActionStatus.Failed)
                    {
                        fixInfo.Result = FixResult.Failed;
                        break;
                    }
                }
            }
        }

        #endregion Private methods
    }
}
