/*
 * Detects print jobs waiting in the printer's queue and clears them. Diagnose stores the job count
 * in a field that Fix reads without querying the queue again, so Fix clears jobs only if Diagnose
 * saw at least one.
 */
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using System;

namespace Ixvevo.PrintScanDoctor.Issues.Print
{
    internal class PrintJobStuckInQueueIssue : Issue
    {
        private DiagnosticsData diagnosticsData;
        /// <summary>
        /// Zero until Diagnose runs; if an AggregateException is caught before the count is read,
        /// it keeps its previous value.
        /// </summary>
        private int jobsInQueue;

        public PrintJobStuckInQueueIssue(DiagnosticsData diagnosticsData, TestId testID)
        {
            this.diagnosticsData = diagnosticsData;
            this.testID = testID;
        }

        public override PsdrDiagnoseInfo Diagnose()
        {
            LoggerUtil.LogEntry();

            // Init to no issue found i.e diagnosis passed
            SetDiagnoseResult(DiagnoseResult.NoProblemFound);

            try
            {
                EnsureSpoolerIsRunning();

                this.jobsInQueue = PrintUtil.GetPrintQueueJobsCount(this.diagnosticsData.PrintQueueData.QueueName);

                LoggerUtil.LogInfo(String.Format("Get print jobs count {0}", this.jobsInQueue));

                if (this.jobsInQueue > 0)
                {
                    // With 3 jobs the recorded text ends in "[count 3]".
                    UpdateDiagnoseResultInfo(DetectedProblemId.JobsStuckInPrintQueue, "Jobs were found stuck in the queue [count " + this.jobsInQueue + "]");
                }
            }
            catch (AggregateException ae)
            {
                SetDiagnoseFailed(ae);
            }

            LoggerUtil.LogExit();

            return this.diagnoseInfo;
        }

        public override PsdrFixInfo Fix()
        {
            LoggerUtil.LogEntry();

            bool status = false;

            SetFixResult(FixResult.Success);

            // The spooler result is recorded even when there are no jobs to clear.
            UpdateEnsureSpoolerRunningResult();

            try
            {
                // Uses the count from Diagnose, so jobs added or removed since then do not change
                // whether clearing runs.
                if (this.jobsInQueue > 0)
                {
                    status = PrintUtil.ClearPrintJobs(this.diagnosticsData.PrintQueueData.QueueName);

                    LoggerUtil.LogInfo(String.Format("Clear print jobs status {0}", status));

                    UpdateFixResultInfo(status, FixActionId.ClearAllPrintJobs);
                }
            }
            catch (AggregateException ae)
            {
                SetFixFailed(ae);
            }

            LoggerUtil.LogExit();

            return this.fixInfo;
        }
    }
}
