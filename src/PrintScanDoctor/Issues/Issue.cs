using System;
using System.Collections.Generic;
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;

namespace Ixvevo.PrintScanDoctor.Issues
{
    /// <summary>
    /// Base of the checks: keeps the diagnose and fix results, and the spooler and device node
    /// steps that several checks share. Diagnose must run before Fix on the same instance.
    /// </summary>
    internal abstract class Issue
    {
        protected TestId testID;
        protected PsdrDiagnoseInfo diagnoseInfo = new PsdrDiagnoseInfo { Result = DiagnoseResult.NotStarted, Message = "" };
        protected PsdrFixInfo fixInfo = new PsdrFixInfo { Result = FixResult.NotStarted, Message = "" };

        private bool spoolerWasStopped;
        private bool spoolerStarted;
        private DeviceStatus printerNodeStatus;
        private bool printerNodeEnabled;
        private DeviceStatus usbNodeStatus;
        private bool usbNodeEnabled;

        public abstract PsdrDiagnoseInfo Diagnose();

        public abstract PsdrFixInfo Fix();

        protected void SetDiagnoseResult(DiagnoseResult result)
        {
            diagnoseInfo.Result = result;
        }

        /// <summary>
        /// Records a problem; its text is the message given or else the ProblemMessages text.
        /// </summary>
        protected void UpdateDiagnoseResultInfo(DetectedProblemId problemId, string message = null)
        {
            diagnoseInfo.Result = DiagnoseResult.ProblemFound;
            if (diagnoseInfo.DetectedProblemList == null)
            {
                diagnoseInfo.DetectedProblemList = new List<DetectedProblemInfo>();
            }

            diagnoseInfo.DetectedProblemList.Add(new DetectedProblemInfo { ProblemId = problemId, ProblemStr = message ?? Messages.ProblemMessages[problemId] });
        }

        /// <summary>
        /// An RPC server that isn't there gives DesktopExtensionNotRunning, a refused access
        /// AccessDenied, anything else InternalError; the last inner exception decides.
        /// </summary>
        protected void SetDiagnoseFailed(AggregateException ae)
        {
            foreach (Exception exception in ae.Flatten().InnerExceptions)
            {
                LoggerUtil.LogException(exception);
                diagnoseInfo.Result = exception.HResult == Constants.RpcServerUnavailable ? DiagnoseResult.DesktopExtensionNotRunning
                    : exception.HResult == Constants.AccessDenied ? DiagnoseResult.AccessDenied
                    : DiagnoseResult.InternalError;
                diagnoseInfo.Message = exception.Message;
            }

            diagnoseInfo.DetectedProblemList = null;
        }

        /// <summary>
        /// Sets the result only; the recorded actions stay.
        /// </summary>
        protected void SetFixResult(FixResult result)
        {
            fixInfo.Result = result;
        }

        /// <summary>
        /// Records a fix action; its text is the message given or else the ActionMessages text. A
        /// failed action makes the fix result Failed.
        /// </summary>
        internal void UpdateFixResultInfo(bool status, FixActionId actionId, string message = null)
        {
            if (fixInfo.AttemptedFixActionList == null)
            {
                fixInfo.AttemptedFixActionList = new List<FixActionInfo>();
            }

            fixInfo.AttemptedFixActionList.Add(new FixActionInfo
            {
                ActionId = actionId,
                Status = status ? FixActionStatus.Success : FixActionStatus.Failed,
                ActionStr = message ?? Messages.ActionMessages[actionId]
            });
            if (!status)
            {
                fixInfo.Result = FixResult.Failed;
            }
        }

        protected void SetFixFailed(AggregateException ae)
        {
            foreach (Exception exception in ae.Flatten().InnerExceptions)
            {
                LoggerUtil.LogException(exception);
                fixInfo.Message = exception.Message;
            }

            fixInfo.Result = FixResult.Failed;
        }

        /// <summary>
        /// Starts the spooler when it is not running, and reports that it was not.
        /// </summary>
        protected void EnsureSpoolerIsRunning()
        {
            ulong spoolerStatus;
            spoolerStarted = ServiceUtil.EnsureSpoolerRunning(out spoolerStatus);
            spoolerWasStopped = spoolerStatus != 4;
            if (spoolerWasStopped)
            {
                UpdateDiagnoseResultInfo(DetectedProblemId.SpoolerNotRunning);
            }
        }

        /// <summary>
        /// Reports the spooler start that Diagnose made, if it made one.
        /// </summary>
        protected void UpdateEnsureSpoolerRunningResult()
        {
            if (spoolerWasStopped)
            {
                UpdateFixResultInfo(spoolerStarted, FixActionId.StartSpoolerService);
            }
        }

        /// <summary>
        /// Enables the queue's printer and USB device nodes where they are disabled.
        /// </summary>
        protected void EnsureDeviceNodeisEnabled(DiagnosticsData diagnosticsData)
        {
            printerNodeEnabled = DeviceUtil.EnsurePrinterDeviceNodeisEnabled(diagnosticsData, out printerNodeStatus);
            usbNodeEnabled = DeviceUtil.EnsureUSBDeviceNodeisEnabled(diagnosticsData, out usbNodeStatus);
        }

        /// <summary>
        /// Reports an enable for each node that EnsureDeviceNodeisEnabled found disabled.
        /// </summary>
        protected void UpdateDeviceNodeEnabledResult(DiagnosticsData diagnosticsData)
        {
            LoggerUtil.LogEntry("QueueName=" + diagnosticsData.PrintQueueData.QueueName);
            if (printerNodeStatus == DeviceStatus.Disabled)
            {
                UpdateFixResultInfo(printerNodeEnabled, FixActionId.DeviceEnable);
            }

            if (usbNodeStatus == DeviceStatus.Disabled)
            {
                UpdateFixResultInfo(usbNodeEnabled, FixActionId.DeviceEnable);
            }

            LoggerUtil.LogExit();
        }
    }
}
