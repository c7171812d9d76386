/*
 * Diagnoses a print queue from its reported status bits and, as the fix, resumes the queue when it
 * is paused. Diagnose reads the status for the queue named in DiagnosticsData and reduces it to
 * the bits worth reporting. It then splits them into single bits, which UpdatePrinterStatus turns
 * into detected problems. Only a paused state sets the flag that Fix acts on, so Diagnose must run
 * first on the same instance. Each other recognised state is recorded with a NoAction fix entry,
 * and Fix derives its overall result from the attempted actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;

namespace Ixvevo.PrintScanDoctor.Issues.Print
{
    class PrintQueueIssue: Issue
    {
        /// <summary>
        /// Supplies the queue name used by both the status read and the resume call.
        /// </summary>
        DiagnosticsData diagnosticsData;
        /// <summary>
        /// Set only by UpdatePrinterStatus during Diagnose, when the paused bit is found. Fix reads
        /// it to decide whether to resume the queue.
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
            // Starts at NoProblemFound so that this result stands when no bit gets reported.
            SetDiagnoseResult(DiagnoseResult.NoProblemFound);
            try
            {
                EnsureSpoolerIsRunning();
                int printerStatus = PrintUtil.GetPrinterStatus(diagnosticsData.PrintQueueData.QueueName);
                LoggerUtil.LogInfo("Get printer status " + printerStatus);

                // Per-flag reporting happens only when the status shares a bit with this mask. A
                // status of zero, or one with only unmasked bits, leaves the result at
                // NoProblemFound. The named bits (0 to 26, 134217727) outside the mask, such as
                // busy, printing or warming up, are normal activity and are not reported.
                if ((printerStatus & Constants.PrinterStatusErrorMask) != 0)
                {
                    // Masking with the complement of the named non-error bits keeps the error bits
                    // plus any bits above 26, which have no name. An unnamed high bit therefore
                    // still reaches UpdatePrinterStatus and is reported as PrinterStateNotReady.
                    UpdatePrinterStatusAllErrors(printerStatus & ~(134217727 & ~Constants.PrinterStatusErrorMask));
                }
            }
            catch (AggregateException e)
            {
                // Only AggregateException is caught here. Any other exception leaves Diagnose and
                // reaches the caller.
                SetDiagnoseFailed(e);
            }
            LoggerUtil.LogExit();
            return diagnoseInfo;
        }

        public override PsdrFixInfo Fix()
        {
            LoggerUtil.LogEntry();
            bool setPrinterStateToResumeResult = false;

            SetFixResult(FixResult.Success);
            // This call sits outside the try block, so an exception from it is not turned into a
            // failed fix here.
            UpdateEnsureSpoolerRunningResult();
            try
            {
                // False unless Diagnose ran first on this instance and found the paused bit.
                if (isPrinterPaused)
                {
                    setPrinterStateToResumeResult = PrintUtil.SetPrinterStateResume(diagnosticsData.PrintQueueData.QueueName);
                    LoggerUtil.LogInfo("Set printer state resume " + setPrinterStateToResumeResult);
                    UpdateFixResultInfo(setPrinterStateToResumeResult, FixActionId.SetPrinterStatusResume);
                }
                // Runs after the actions so that the overall result reflects every recorded entry,
                // not the Success set at the start.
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

        void UpdatePrinterStatusAllErrors(int status)
        {
            int singleErrorSetBit = 0;
            // Visits bits 0 to 30 one at a time, lowest first, so several set bits become separate
            // problems in ascending bit order.
            for (int i = 0; i < 31; i++)
            {
                singleErrorSetBit = 1 << i;
                if ((status & singleErrorSetBit) > 0)
                {
                    UpdatePrinterStatus(singleErrorSetBit);
                }
            }
        }

        /// <summary>
        /// Receives exactly one set bit, maps it to a problem id and records it.
        /// </summary>
        void UpdatePrinterStatus(int status)
        {
            LoggerUtil.LogEntry("status=" + status);

            var printerErrorCodes = new Dictionary<int, DetectedProblemId>()
            {
                { Constants.PrinterStatusPausedFlag, DetectedProblemId.PrinterStatePaused },
                { Constants.PrinterStatusErrorFlag, DetectedProblemId.PrinterStateError },
                { Constants.PrinterStatusPendingDeletionFlag, DetectedProblemId.PrinterStatePendingDeletion },
                { Constants.PrinterStatusPaperJamFlag, DetectedProblemId.PrinterStatePaperJam },
                { Constants.PrinterStatusPaperOutFlag, DetectedProblemId.PrinterStateOutOfPaper },
                { Constants.PrinterStatusPaperFeedFlag, DetectedProblemId.PrinterStateManualFeedState },
                { Constants.PrinterStatusPaperProblemFlag, DetectedProblemId.PrinterStatePaperProblem },
                { Constants.PrinterStatusOfflineFlag, DetectedProblemId.PrinterStateOffline },
                { Constants.PrinterStatusIOActiveFlag, DetectedProblemId.PrinterStateIOActive },
                { Constants.PrinterStatusBusyFlag, DetectedProblemId.PrinterStateBusy },
                { Constants.PrinterStatusPrintingFlag, DetectedProblemId.PrinterStatePrinting },
                { Constants.PrinterStatusOutputBinFullFlag, DetectedProblemId.PrinterStateOutputBinFull },
                { Constants.PrinterStatusNotAvailableFlag, DetectedProblemId.PrinterStateNotAvailable },
                { Constants.PrinterStatusWaitingFlag, DetectedProblemId.PrinterStateWaiting },
                { Constants.PrinterStatusProcessingFlag, DetectedProblemId.PrinterStateProcessing },
                { Constants.PrinterStatusInitializingFlag, DetectedProblemId.PrinterStateInitializing },
                { Constants.PrinterStatusWarmingUp, DetectedProblemId.PrinterStateWarmingUp },
                { Constants.PrinterStatusTonerLowFlag, DetectedProblemId.PrinterStateTonerLow },
                { Constants.PrinterStatusNoTonerFlag, DetectedProblemId.PrinterStateNoToner },
                { Constants.PrinterStatusPagePuntFlag, DetectedProblemId.PrinterStatePagePunt },
                { Constants.PrinterStatusUsrInterventionFlag, DetectedProblemId.PrinterStateUserIntervention },
                { Constants.PrinterStatusOutOfMemoryFlag, DetectedProblemId.PrinterStateOutOfMemory },
                { Constants.PrinterStatusDoorOpenFlag, DetectedProblemId.PrinterStateDoorOpen },
                { Constants.PrinterStatusServerUnknownFlag, DetectedProblemId.PrinterStateServerUnknown },
                { Constants.PrinterStatusPowerSaveFlag, DetectedProblemId.PrinterStatePowerSave },
                { Constants.PrinterStatusServerOfflineFlag, DetectedProblemId.PrinterStateServerOffline },
                { Constants.PrinterStatusNeedDrvUpdateFlag, DetectedProblemId.PrinterStateNeedDriverUpdate }
            };

            // A key matches when all of its bits are set in status. With a single-bit status, that
            // is the key equal to that bit.
            var problemMessages = from keyvalue in printerErrorCodes
                                  where ((status & keyvalue.Key) == keyvalue.Key)
                                  select keyvalue;

            DetectedProblemId problemCode = problemMessages.Select(x => x.Value).FirstOrDefault();

            // When nothing matches, the else branch runs. For example, a bit with no table entry
            // such as 134217728 is recorded as PrinterStateNotReady with the text "Detected state:
            // 0x8000000".
            if (problemCode != DetectedProblemId.Unknown)
            {
                UpdateDiagnoseResultInfo(problemCode);

                LoggerUtil.LogInfo("State " + problemCode);
                // Paused is the only state with an automatic fix. It is remembered for Fix instead
                // of being given a fix entry now.
                if (problemCode == DetectedProblemId.PrinterStatePaused)
                {
                    isPrinterPaused = true;
                }
                else
                {
                    // Every other state gets a NoAction entry recorded as unsuccessful and worded
                    // from its problem text, for example: Fix "The printer is out of paper."
                    UpdateFixResultInfo(false, FixActionId.NoAction, "Fix \"" + Messages.ProblemMessages[problemCode] + "\"");
                }
            }
            else
            {
                UpdateDiagnoseResultInfo(DetectedProblemId.PrinterStateNotReady, "Printer is not in ready state. Detected state: 0x" + status.ToString("X"));
                LoggerUtil.LogInfo("State " + DetectedProblemId.PrinterStateNotReady);
            }
            LoggerUtil.LogExit();
        }

        /// <summary>
        /// Starts at Success and switches to Failed at the first entry whose Status is Failed. A
        /// null or empty list leaves the result at Success.
        /// </summary>
        void UpdateFixResultCode()
        {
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
