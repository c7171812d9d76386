/*
 * Checks that the print spooler service starts automatically, and as the fix sets it to automatic
 * and then runs the shared spooler-running step. Diagnose stores the startup type it reads in a
 * field that Fix tests, so the two must be called in that order on the same instance.
 */
using System;
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;

namespace Ixvevo.PrintScanDoctor.Issues.Print
{
    class PrintSpoolerIssue : Issue
    {
        /// <summary>
        /// Written by Diagnose and read by Fix. The fields are internal, so other code in the
        /// assembly can read them too.
        /// </summary>
        internal UInt64 spoolerServiceStatus;
        internal UInt64 spoolerServiceStartupType;

        public PrintSpoolerIssue(TestId testId)
        {
            testID = testId;
        }

        public override PsdrDiagnoseInfo Diagnose()
        {
            LoggerUtil.LogEntry();
            SetDiagnoseResult(DiagnoseResult.NoProblemFound);
            try
            {
                EnsureSpoolerIsRunning();
                spoolerServiceStartupType = ServiceUtil.GetServiceStartupType("Spooler");
                LoggerUtil.LogInfo("Check spooler service start type " + spoolerServiceStartupType);
                // 2 is the automatic start type. Any other value is reported as
                // SpoolerServiceStartupTypeNotAuto.
                if (spoolerServiceStartupType != 2UL)
                {
                    UpdateDiagnoseResultInfo(DetectedProblemId.SpoolerServiceStartupTypeNotAuto);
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
            bool updateSpoolerServiceStartupTypeFixResult = false;

            SetFixResult(FixResult.Success);
            try
            {
                // If Diagnose has not run, the field is still 0, so this branch sets the startup
                // type anyway.
                if (spoolerServiceStartupType != 2UL)
                {
                    updateSpoolerServiceStartupTypeFixResult = ServiceUtil.SetServiceStartupType("Spooler", 2UL);
                    LoggerUtil.LogInfo("Set spooler service start type " + updateSpoolerServiceStartupTypeFixResult);
                    UpdateFixResultInfo(updateSpoolerServiceStartupTypeFixResult, FixActionId.SetSpoolerServiceStartupTypeAuto);
                }
                UpdateEnsureSpoolerRunningResult();
            }
            catch (AggregateException e)
            {
                SetFixFailed(e);
            }
            LoggerUtil.LogExit();
            return fixInfo;
        }
    }
}
