/*
 * Diagnoses why a print queue appears offline and repairs what it can. Diagnose runs four checks
 * in order: a port mismatch against the port PortUtil picks as matching, the offline attribute
 * bit, the offline status bit, and a connection test. It records each problem found and sets a
 * field for it. Fix reads those fields, so Diagnose must run first on the same instance. Fix then
 * reassigns the port and clears the offline attribute. For an offline or unreachable non-USB
 * printer, it discovers the device and moves the queue to a newly created port.
 */
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using System;

namespace Ixvevo.PrintScanDoctor.Issues.Print
{
    internal class PrinterOfflineIssue : Issue
    {
        private DiagnosticsData diagnosticsData;
        private bool foundPortMismatch;
        /// <summary>
        /// Defaults to false, so if Diagnose stops on an exception before the connection test, or
        /// never runs, Fix treats the printer as unreachable and tries discovery.
        /// </summary>
        private bool isPrinterReachable;
        private bool isPrinterStatusOffline;
        private bool isPrinterAttributeOffline;
        private string matchingPortName = string.Empty;
        private readonly DeviceDiscoveryUtil discoveryUtil = new DeviceDiscoveryUtil();

        public PrinterOfflineIssue(DiagnosticsData diagnosticsData, TestId testID)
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

                // When the queue has no IP address yet, one is read from the matching port itself.
                // The WSD- prefix is tested first, so a port starting with WSD- never reaches the
                // TCP/IP branch. The IP is stored on the shared PrintQueueData before
                // CheckPrinterConnection receives diagnosticsData.
                if (this.matchingPortName.StartsWith("WSD-") && String.IsNullOrEmpty(this.diagnosticsData.PrintQueueData.IpAddress))
                {
                    this.diagnosticsData.PrintQueueData.IpAddress = PortUtil.ReadWsdPortIPAddress(this.matchingPortName);
                }

                else if (PortUtil.IsTcpIpPrinterPort(this.matchingPortName) && String.IsNullOrEmpty(this.diagnosticsData.PrintQueueData.IpAddress))
                {
                    this.diagnosticsData.PrintQueueData.IpAddress = PortUtil.ReadTcpIpPortIpAddress(this.matchingPortName);
                }

                LoggerUtil.LogInfo("Find matching printer port " + this.matchingPortName);

                // Unlike PortMismatchIssue, an empty match is not a mismatch here; only a
                // non-empty name that differs by more than letter case sets foundPortMismatch.
                if (!String.IsNullOrEmpty(this.matchingPortName) && !this.matchingPortName.Equals(printQueue.PortName, StringComparison.OrdinalIgnoreCase))
                {
                    string message = Messages.ProblemMessages[DetectedProblemId.PortMismatchDetected];
                    message += " (Result: Current Port [" + printQueue.PortName + "] Matching Port [" + this.matchingPortName + "] )";
                    UpdateDiagnoseResultInfo(DetectedProblemId.PortMismatchDetected, message);

                    this.foundPortMismatch = true;

                    LoggerUtil.LogInfo(String.Format("Found port mismatch. foundPortMismatch={0}", this.foundPortMismatch));
                }

                int attributes = PrintUtil.GetPrinterAttributes(this.diagnosticsData.PrintQueueData.QueueName);

                LoggerUtil.LogInfo(String.Format("Get printer attributes {0}", attributes));

                // Masking keeps only the flag's bits, so other attribute bits set on the queue do
                // not affect this test.
                if ((attributes & Constants.PrinterAttributeOfflineFlag) == Constants.PrinterAttributeOfflineFlag)
                {
                    this.isPrinterAttributeOffline = true;

                    LoggerUtil.LogInfo(String.Format("Printer attribute offline. isPrinterAttributeOffline={0}", this.isPrinterAttributeOffline));

                    UpdateDiagnoseResultInfo(DetectedProblemId.UsePrinterOfflineChecked);
                }

                int status = PrintUtil.GetPrinterStatus(this.diagnosticsData.PrintQueueData.QueueName);

                LoggerUtil.LogInfo(String.Format("Get printer status {0}", status));

                // Tested separately from the attribute bit, so one run can record both offline
                // problems.
                if ((status & Constants.PrinterStatusOfflineFlag) == Constants.PrinterStatusOfflineFlag)
                {
                    this.isPrinterStatusOffline = true;

                    LoggerUtil.LogInfo(String.Format("Printer status offline. isPrinterStatusOffline={0}", this.isPrinterStatusOffline));

                    UpdateDiagnoseResultInfo(DetectedProblemId.PrinterStateOffline);
                }

                // Moving this check last if this fails the only way to recover is to pro-actively find new IP and config the port.
                // This is done in Fix logic to help it recover from this issue.
                // We dont want to config the port without all the other diags to have passed.
                if (!PortUtil.CheckPrinterConnection(this.diagnosticsData))
                {
                    this.isPrinterReachable = false;

                    UpdateDiagnoseResultInfo(DetectedProblemId.PrinterConnectionProblem);

                    LoggerUtil.LogInfo(String.Format("Check printer connection. isPrinterReachable={0}", this.isPrinterReachable));
                }

                else
                {
                    this.isPrinterReachable = true;

                    LoggerUtil.LogInfo(String.Format("Check printer connection. isPrinterReachable={0}", this.isPrinterReachable));
                }
            }
            catch (AggregateException ae)
            {
                // Only AggregateException is handled; any field not yet set by the steps above
                // keeps its previous value for Fix.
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

            UpdateEnsureSpoolerRunningResult();

            EnsureDeviceNodeisEnabled(this.diagnosticsData);
            UpdateDeviceNodeEnabledResult(this.diagnosticsData);

            try
            {
                if (this.foundPortMismatch)
                {
                    status = PrintUtil.SetPrinterPort(this.diagnosticsData.PrintQueueData.QueueName, this.matchingPortName);

                    LoggerUtil.LogInfo(String.Format("Set printer port {0}", status));

                    // UpdatePortData runs after SetPrinterPort whatever status that call returned.
                    this.diagnosticsData.UpdatePortData(this.matchingPortName);

                    UpdateFixResultInfo(status, FixActionId.AssignMatchingPrinterPort);
                }

                if (this.isPrinterAttributeOffline)
                {
                    // Clearing the offline attribute is skipped only for a USBPRINT device that
                    // failed the connection test; a reachable USB printer and every other hardware
                    // id are set online.
                    if (!(this.diagnosticsData.PrintQueueData.HardwareId.StartsWith("USBPRINT") && this.isPrinterReachable == false))
                    {
                        status = PrintUtil.SetPrinterStateOnline(this.diagnosticsData.PrintQueueData.QueueName);

                        LoggerUtil.LogInfo(String.Format("Set printer state online {0}", status));

                        UpdateFixResultInfo(status, FixActionId.UncheckUsePrinterOffline);
                    }
                }

                // Either signal alone is enough: a printer that passed the connection test but
                // reports offline status still goes through this branch.
                if (this.isPrinterStatusOffline || !this.isPrinterReachable)
                {
                    // USBPRINT does not need device discovery.
                    Device newDevice = null;

                    // For a USBPRINT device newDevice stays null, so the branch below reports the
                    // device as not reachable without attempting discovery.
                    if (!this.diagnosticsData.PrintQueueData.HardwareId.StartsWith("USBPRINT"))
                    {
                        newDevice = this.discoveryUtil.DiscoverMatchingDevice(this.diagnosticsData);
                    }

                    if (newDevice != null)
                    {
                        string matchingPort = string.Empty;
                        // Finding the device is recorded as a successful CheckDeviceOnline step
                        // before the port is created, whether or not creation yields a port name.
                        UpdateFixResultInfo(true, FixActionId.CheckDeviceOnline);
                        PortUtil.UpdateDeviceDataAndCreatePort(this, newDevice, this.diagnosticsData, out matchingPort);

                        // The queue moves only when creation yields a name that differs, ignoring
                        // case, from the queue's current port; an empty or identical name leaves
                        // the port as it is.
                        if (!String.IsNullOrEmpty(matchingPort) && !matchingPort.Equals(this.diagnosticsData.PrintQueueData.PortName, StringComparison.OrdinalIgnoreCase))
                        {
                            status = PrintUtil.SetPrinterPort(this.diagnosticsData.PrintQueueData.QueueName, matchingPort);

                            LoggerUtil.LogInfo(String.Format("Set printer port. Status:{0}, New Port={1}", status, matchingPort));

                            UpdateFixResultInfo(status, FixActionId.AssignNewPrinterPort);
                        }
                    }
                    else
                    {
                        string message = Messages.ActionMessages[FixActionId.CheckDeviceOnline];
                        message += " (Result: Device is not reachable. This can happen if the device is  Powered Off or PC and Printer are on diffrent networks or Printer is not conneted through USB, ethernet or Wifi)";
                        UpdateFixResultInfo(false, FixActionId.CheckDeviceOnline, message);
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
