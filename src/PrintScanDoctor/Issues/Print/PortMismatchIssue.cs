/*
 * Detects and repairs a print queue whose port is not the one PortUtil picks as matching the
 * printer. Diagnose saves the mismatch flag and the matching port name in fields, and Fix reads
 * them, so Diagnose must run first on the same instance. Without that, the flag stays false and
 * Fix only reports spooler and device-node results. When no existing port matched, Fix discovers
 * the device, creates a port for it and assigns that port to the queue.
 */
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using System;

namespace Ixvevo.PrintScanDoctor.Issues.Print
{
    internal class PortMismatchIssue : Issue
    {
        /// <summary>
        /// Set only by Diagnose; every port step in Fix runs only when it is true.
        /// </summary>
        private bool portMismatchFound;
        /// <summary>
        /// Starts empty; an empty name after Diagnose is what sends Fix into device discovery.
        /// </summary>
        private string matchingPortName = string.Empty;
        private readonly DiagnosticsData diagnosticsData;
        private readonly DeviceDiscoveryUtil discoveryUtil = new DeviceDiscoveryUtil();

        public PortMismatchIssue(DiagnosticsData diagnosticsData, TestId testID)
        {
            this.testID = testID;
            this.diagnosticsData = diagnosticsData;
        }

        public override PsdrDiagnoseInfo Diagnose()
        {
            LoggerUtil.LogEntry();

            // Init to no issue found i.e diagnosis passed
            SetDiagnoseResult(DiagnoseResult.NoProblemFound);

            PrintQueue printQueue = this.diagnosticsData.PrintQueueData;

            try
            {
                EnsureSpoolerIsRunning();

                this.matchingPortName = PortUtil.FindMatchingPrinterPort(this.diagnosticsData);

                // Case is ignored, so "wsd-01" and "WSD-01" count as the same port. An empty match
                // also counts as a mismatch when the queue has a port name, which is how Fix
                // reaches discovery.
                if (!this.matchingPortName.Equals(printQueue.PortName, StringComparison.OrdinalIgnoreCase))
                {
                    this.portMismatchFound = true;

                    UpdateDiagnoseResultInfo(DetectedProblemId.PortMismatchDetected);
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

            string message = Messages.ActionMessages[FixActionId.FindExistingMatchingPrinterPort];

            SetFixResult(FixResult.Success);

            // Spooler and device-node results are recorded before the mismatch check, so they
            // appear even when no mismatch was found.
            UpdateEnsureSpoolerRunningResult();

            EnsureDeviceNodeisEnabled(this.diagnosticsData);
            UpdateDeviceNodeEnabledResult(this.diagnosticsData);

            try
            {
                if (this.portMismatchFound)
                {
                    // The finding step is reported as succeeded even when the matching name is
                    // empty, and the message then shows empty brackets for the found port.
                    message += " (Result: Found matching port [" + (this.matchingPortName ?? "null") + "] Current port [" + this.diagnosticsData.PrintQueueData.PortName + "] )";

                    UpdateFixResultInfo(true, FixActionId.FindExistingMatchingPrinterPort, message);

                    // Discovery runs only when no existing port matched. The out argument
                    // overwrites matchingPortName with the created port's name.
                    if (String.IsNullOrEmpty(this.matchingPortName))
                    {
                        Device newDevice = this.discoveryUtil.DiscoverMatchingDevice(this.diagnosticsData);

                        if (newDevice != null)
                        {
                            PortUtil.UpdateDeviceDataAndCreatePort(this, newDevice, this.diagnosticsData, out this.matchingPortName);
                        }
                    }

                    // True when Diagnose found an existing port or when port creation returned a
                    // name; a null device or an empty created name falls through to the
                    // unreachable-device report.
                    if (!String.IsNullOrEmpty(this.matchingPortName))
                    {
                        // enable fix to the current non existent port with a matching port
                        status = PrintUtil.SetPrinterPort(this.diagnosticsData.PrintQueueData.QueueName, this.matchingPortName);

                        UpdateFixResultInfo(status, FixActionId.AssignMatchingPrinterPort);
                    }
                    else
                    {

                        string strMessage = Messages.ActionMessages[FixActionId.CheckDeviceOnline];

                        //Updated message to understand the reason for device Not Discovered
                        strMessage += " (Result: Device is not reachable. This can happen if the device is  Powered Off or PC and Printer are on diffrent networks or Printer is not conneted through USB, ethernet or Wifi)";

                        UpdateFixResultInfo(false, FixActionId.CheckDeviceOnline, strMessage);
                    }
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
