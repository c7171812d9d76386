/*
 * A print-driver check whose only work is ensuring the spooler runs. Diagnose reports no problem
 * unless EnsureSpoolerIsRunning throws an AggregateException. Fix reports success plus the spooler
 * outcome. The diagnostics data passed in is not kept.
 */
using System;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Enums;

namespace Ixvevo.PrintScanDoctor.Issues.Print
{
    class DriverIssue : Issue
    {
        public DriverIssue(DiagnosticsData diagnosticsData, TestId testID)
        {
            this.testID = testID;
        }

        public override PsdrDiagnoseInfo Diagnose()
        {
            Utils.LoggerUtil.LogEntry();
            SetDiagnoseResult(DiagnoseResult.NoProblemFound);
            try
            {
                EnsureSpoolerIsRunning();
            }
            catch (AggregateException ex)
            {
                SetDiagnoseFailed(ex);
            }
            Utils.LoggerUtil.LogExit();
            return diagnoseInfo;
        }

        public override PsdrFixInfo Fix()
        {
            Utils.LoggerUtil.LogEntry();
            SetFixResult(FixResult.Success);
            UpdateEnsureSpoolerRunningResult();
            Utils.LoggerUtil.LogExit();
            return fixInfo;
        }
    }
}
