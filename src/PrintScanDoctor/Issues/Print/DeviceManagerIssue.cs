/*
 * Checks a print queue's Device Manager entries and tries to enable the disabled ones. It checks
 * the printer class, and also the USB class when the queue's port name starts with "USB". Diagnose
 * records a detected problem for each device that is disabled, needs an uninstall or needs a
 * restart. It also stores the hardware ID, the USB instance pattern and both status lists in
 * fields. Fix reads those same fields, so it depends on Diagnose having run first on the same
 * instance. Fix then enables each class that has a disabled device.
 */
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvevo.PrintScanDoctor.Issues.Print
{
    /// <summary>
    /// It checks Disabled-status of printer and Usb nodes in DeviceManager and Enable it in Fix part.
    /// </summary>
    class DeviceManagerIssue : Issue
    {
        private DiagnosticsData diagnosticsData;
        /// <summary>
        /// Filled by Diagnose and read by Fix; it stays null when no hardware ID was found, because
        /// the query that fills it is then never made.
        /// </summary>
        private List<DeviceStatusInfo> printerClassDeviceStatus;

        private List<DeviceStatusInfo> usbClassDeviceStatus;

        /// <summary>
        /// Kept so that Fix enables the same printer-class device that Diagnose inspected; null or
        /// empty skips the printer-class check entirely.
        /// </summary>
        private string deviceHWId;

        /// <summary>
        /// Wildcard pattern wrapped around the matched device's VidPidString, e.g.
        /// "VID_1A2B&amp;PID_3C4D" becomes "*VID_1A2B&amp;PID_3C4D*"; used both to query and to
        /// enable USB-class devices.
        /// </summary>
        private string usbInstanceId;

        public DeviceManagerIssue(DiagnosticsData diagnosticsData, TestId testID)
        {
            this.testID = testID;
            this.diagnosticsData = diagnosticsData;
        }

        public override PsdrDiagnoseInfo Diagnose()
        {
            LoggerUtil.LogEntry();
            // Set before any check, so a run that finds no matching device status keeps this
            // result.
            SetDiagnoseResult(DiagnoseResult.NoProblemFound);
            try
            {
                // Inside the try, so an AggregateException raised while starting the spooler marks
                // the diagnosis as failed instead of escaping.
                EnsureSpoolerIsRunning();

                # region  Printer Class Devices
                deviceHWId = CommonUtil.GetHardwareId(diagnosticsData.PrintQueueData.QueueName);
                LoggerUtil.LogInfo("Get Hardware Id " + deviceHWId);
                if (!string.IsNullOrEmpty(deviceHWId))
                {
                    // Get "Printer" class Device status
                    int ret = DeviceUtil.GetDeviceStatusList(deviceHWId, "printer", out printerClassDeviceStatus);
                    LoggerUtil.LogInfo(string.Format("Get device status list {0}, result{1}", printerClassDeviceStatus, ret));

                    // A first NoDevicesFound result is not trusted; one retry decides whether any
                    // printer-class device exists.
                    if (ret == (int)Enums.DeviceUtilResult.NoDevicesFound)
                    {
                        //If no devices found retry before determining the issue
                        ret = DeviceUtil.RetryAndGetDeviceStatus(out printerClassDeviceStatus, deviceHWId);
                    }

                    // Statuses are evaluated only when the first query or the retry found devices;
                    // otherwise no printer-class problem is recorded.
                    if (ret != (int)Enums.DeviceUtilResult.NoDevicesFound)
                        UpdateDeviceManagerDiagnoseInformation(printerClassDeviceStatus);
                }
                #endregion

                # region Usb Class Devices
                // The USB-class check depends only on the queue's port name, so network queues
                // skip it.
                if (PortUtil.GetPortNameFromPnpDeviceInstanceId(diagnosticsData.PrintQueueData.QueueName).StartsWith("USB"))
                {
                    DeviceDiscoveryUtil deviceDiscoveryUtil = new DeviceDiscoveryUtil();
                    Device selectedDevice = deviceDiscoveryUtil.DiscoverMatchingUsbDevice(diagnosticsData);
                    if (selectedDevice != null)
                    {
                        usbInstanceId = "*" + selectedDevice.VidPidString + "*";
                        // Unlike the printer class, there is no retry here: a single
                        // NoDevicesFound result skips the USB-class evaluation.
                        if (DeviceUtil.GetDeviceStatusList(usbInstanceId, "usb", out usbClassDeviceStatus) != (int)Enums.DeviceUtilResult.NoDevicesFound)
                        {
                            UpdateDeviceManagerDiagnoseInformation(usbClassDeviceStatus);
                        }
                    }
                }
                #endregion
            }
            catch (AggregateException ex)
            {
                // Only AggregateException is caught; any other exception type propagates out of
                // Diagnose.
                SetDiagnoseFailed(ex);
                LoggerUtil.LogException(ex);
            }
            LoggerUtil.LogExit();
            return diagnoseInfo;
        }

        public override PsdrFixInfo Fix()
        {
            LoggerUtil.LogEntry();
            // Starts as success; each enable attempt below then records its own DeviceEnable
            // outcome.
            SetFixResult(FixResult.Success);
            // Recorded before any enabling, so the spooler outcome is reported even when no device
            // needs enabling.
            UpdateEnsureSpoolerRunningResult();
            try
            {
                // Enable printer class devices
                if (DeviceUtil.IsDeviceDisabled(printerClassDeviceStatus))
                    DeviceManagerEnableDevice(deviceHWId, "printer");

                // Enable Usb class devices
                if (DeviceUtil.IsDeviceDisabled(usbClassDeviceStatus))
                    DeviceManagerEnableDevice(usbInstanceId, "usb");
            }
            catch (AggregateException ex)
            {
                SetFixFailed(ex);
                LoggerUtil.LogException(ex);
            }
            LoggerUtil.LogExit();
            return fixInfo;
        }

        private void DeviceManagerEnableDevice(string devId, string devClass)
        {
            LoggerUtil.LogEntry("devId=" + devId + ", devClass=" + devClass);
            Dictionary<string, bool> responseList;
            // Returns an overall result code and a map of per-device success flags; both are used
            // to decide the outcome.
            int response = DeviceUtil.EnableDeviceResponseList(devId, devClass, out responseList);

            // A NoDevicesFound code or a null map records the enable as failed.
            if (response != (int)DeviceUtilResult.NoDevicesFound && responseList != null)
            {
                int size = responseList.Count;
                // Any single false flag marks the whole enable as failed, whatever the code; e.g.
                // flags {true, false} record failure.
                if (responseList.Values.Count(x => x == false) > 0)
                {
                    UpdateFixResultInfo(false, FixActionId.DeviceEnable);
                }
                else if ((response == (int)DeviceUtilResult.NoChange || response == (int)DeviceUtilResult.RestartNeeded) && size > 0)
                {
                    UpdateFixResultInfo(true,FixActionId.DeviceEnable);
                }
            }
            else
            {
                UpdateFixResultInfo(false, FixActionId.DeviceEnable);
            }
            LoggerUtil.LogExit();
        }

        /// <summary>
        /// Adds one detected problem per device in a problem status, so two disabled devices add it
        /// twice. Other statuses are ignored, and a null list adds nothing.
        /// </summary>
        private void UpdateDeviceManagerDiagnoseInformation(List<DeviceStatusInfo> deviceList)
        {
            LoggerUtil.LogEntry();
            if (deviceList != null)
            {
                foreach (DeviceStatusInfo device in deviceList)
                {
                    if (device.status == DeviceStatus.Disabled)
                    {
                        UpdateDiagnoseResultInfo(DetectedProblemId.DeviceInstanceIsDisabled);
                    }
                    else if (device.status == DeviceStatus.UninstallNeeded)
                    {
                        UpdateDiagnoseResultInfo(DetectedProblemId.DeviceSWUninstallNeeded);
                    }
                    else if (device.status == DeviceStatus.RestartNeeded)
                    {
                        UpdateDiagnoseResultInfo(DetectedProblemId.DeviceRestartNeeded);
                    }
                }
            }
            LoggerUtil.LogExit();
        }
    }
}
