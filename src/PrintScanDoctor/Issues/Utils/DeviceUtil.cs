/*
 * Queries and repairs device nodes through the bridge's DeviceHelper, and parses its JSON replies
 * into typed results. GetDeviceStatusList and EnableDeviceResponseList wrap the blocking bridge
 * calls and turn each reply's resultStrings into DeviceStatusInfo entries or a per-device enabled
 * map. The two Ensure methods drive the repair path: find the print queue's printer or USB node,
 * read its status, and call EnableDeviceNode when any entry is Disabled. A printer lookup that
 * finds no device falls back to RetryAndGetDeviceStatus. That method polls until the node appears
 * or a timeout is reached, and records a timeout in the static IsDevNodeRetryDone flag that all
 * later calls share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.SDKs.DeviceSDK;
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    internal static class DeviceUtil
    {
        /// <summary>
        /// Set once a printer-node poll times out. Nothing in this class clears it, so while it is
        /// true RetryAndGetDeviceStatus skips polling and returns NoMatchingDevicesFound at once.
        /// </summary>
        internal static bool IsDevNodeRetryDone { get; set; } = false;

        /// <summary>
        /// Returns the bridge's raw status reply for the given device id and class, or null when
        /// the bridge returns nothing. GetDeviceStatusList is the parsing wrapper around it.
        /// </summary>
        public static JObject GetDeviceStatus(string deviceId, string deviceClass)
        {
            LoggerUtil.LogEntry("deviceId=" + deviceId + ", deviceClass=" + deviceClass);
            JObject deviceStatus = null;

            // The bridge call is async; running it on the thread pool and blocking keeps callers
            // synchronous. deviceStatus stays null if the bridge returns nothing.
            Task.Run(async () => deviceStatus = await DeviceHelper.GetStatusAsync(deviceId, deviceClass)).Wait();
            LoggerUtil.LogExit("DeviceInfo=" + deviceStatus);

            return deviceStatus;
        }

        /// <summary>
        /// Parses the status reply into one DeviceStatusInfo for each entry that contains "Status",
        /// and returns the reply's resultStatus. deviceStatusList stays null when the bridge
        /// returns nothing or reports no matching devices, so callers test the return value before
        /// they use the list.
        /// </summary>
        public static int GetDeviceStatusList(string deviceId, string deviceClass, out List<DeviceStatusInfo> deviceStatusList)
        {
            LoggerUtil.LogEntry("deviceId=" + deviceId + ", deviceClass=" + deviceClass);
            // NoMatchingDevicesFound is the "no result" value that callers test for and retry on.
            int resultStatus = Constants.NoMatchingDevicesFound;
            string deviceProblem = null, statusCode = null, problemCode = null;
            deviceStatusList = null;
            JObject jsonObject = GetDeviceStatus(deviceId, deviceClass);
            if (jsonObject == null)
            {
                return resultStatus;
            }

            // The reply must carry both resultStatus and resultStrings. For a missing key the
            // indexer yields null, and the ToObject call then throws NullReferenceException.
            resultStatus = jsonObject["resultStatus"].ToObject<int>();

            if (resultStatus != Constants.NoMatchingDevicesFound)
            {
                deviceStatusList = new List<DeviceStatusInfo>();
                JArray resultStrings = jsonObject["resultStrings"].ToObject<JArray>();

                // Entries are read in order as pairs. A line without "Status" names a device and
                // sets deviceProblem, and the next "Status" line takes that name. Example:
                // "Printer X: ok" followed by "Status: 10, Problem: 22" gives one entry named
                // "Printer X" with the codes "10" and "22". A "Status" line with no name line
                // before it gets a null name if it is the first entry, and an empty name after
                // that.
                foreach (JToken statusString in resultStrings.Children())
                {
                    string deviceStatus = statusString.ToObject<string>();
                    if (deviceStatus.Contains("Status"))
                    {
                        // Expects "X: statusCode, Y: problemCode". A missing part reads as 0,
                        // never as the codes of the entry before.
                        statusCode = problemCode = "0";
                        string[] data = deviceStatus.Split(',');
                        if (data[0] != null)
                        {
                            string[] status = data[0].Split(':');
                            if (status.Length > 1)
                            {
                                statusCode = status[1].Trim();
                            }
                        }

                        if (data.Length > 1 && data[1] != null)
                        {
                            string[] status = data[1].Split(':');
                            if (status.Length > 1)
                            {
                                problemCode = status[1].Trim();
                            }
                        }

                        DeviceStatus statusEnum = GetStatusEnum(statusCode, problemCode);
                        DeviceStatusInfo deviceStatusInfo = new DeviceStatusInfo(deviceProblem, statusEnum);
                        deviceStatusList.Add(deviceStatusInfo);
                        // Cleared so that a later "Status" line with no name line of its own is
                        // not tagged with this device's name.
                        deviceProblem = "";
                    }
                    else
                    {
                        // Only the text before the first colon is kept as the name. A line with no
                        // colon is kept whole.
                        string[] IndStatus = deviceStatus.Split(':');
                        if (IndStatus[0] != null)
                        {
                            deviceProblem = IndStatus[0].Trim();
                        }
                    }
                }
            }

            LoggerUtil.LogExit("resultStatus=" + resultStatus);
            return resultStatus;
        }

        /// <summary>
        /// Asks the bridge to enable the matching device nodes and returns the raw reply, or null
        /// when the bridge returns nothing.
        /// </summary>
        public static JObject EnableDevice(string deviceId, string deviceClass)
        {
            LoggerUtil.LogEntry("deviceId=" + deviceId + ", deviceClass=" + deviceClass);
            JObject DeviceInfo = null;

            Task.Run(async () => DeviceInfo = await DeviceHelper.EnableAsync(deviceId, deviceClass)).Wait();
            LoggerUtil.LogExit("DeviceInfo=" + DeviceInfo);

            return DeviceInfo;
        }

        /// <summary>
        /// Turns the enable reply into a map from device id to whether enabling worked. The map is
        /// filled only when resultStatus is MatchingDevicesFound or RebootRequired. In any other
        /// case, or on a null or empty reply, it stays null.
        /// </summary>
        public static int EnableDeviceResponseList(string deviceId, string deviceClass, out Dictionary<string, bool> deviceEnableInfo)
        {
            LoggerUtil.LogEntry("deviceId=" + deviceId + ", deviceClass=" + deviceClass);
            int resultStatus = Constants.NoMatchingDevicesFound;
            deviceEnableInfo = null;
            JObject jsonObject = EnableDevice(deviceId, deviceClass);
            if (jsonObject == null || !jsonObject.HasValues)
            {
                return resultStatus;
            }

            resultStatus = jsonObject["resultStatus"].ToObject<int>();

            if (resultStatus == Constants.MatchingDevicesFound || resultStatus == Constants.RebootRequired)
            {
                JArray resultStrings = jsonObject["resultStrings"].ToObject<JArray>();
                deviceEnableInfo = new Dictionary<string, bool>();
                foreach (JToken deviceEnableResponse in resultStrings.Children())
                {
                    // Each entry reads "id: outcome" and is split at every colon, so the outcome
                    // is only the text between the first and second colon. An outcome containing
                    // "fail" maps to false even if it also contains "Enabled". An outcome
                    // containing neither word is skipped, and so is an entry with nothing after
                    // the colon. A repeated id makes Dictionary.Add throw ArgumentException.
                    string[] enableResponse = deviceEnableResponse.ToObject<string>().Split(':');

                    if (enableResponse.Length > 1 && !string.IsNullOrEmpty(enableResponse[1]))
                    {
                        string dId = enableResponse[0].Trim();
                        string enabled = enableResponse[1].Trim();
                        if (enabled.Contains("fail"))
                        {
                            deviceEnableInfo.Add(dId, false);
                        }
                        else if (enabled.Contains("Enabled"))
                        {
                            deviceEnableInfo.Add(dId, true);
                        }
                    }
                }
            }

            LoggerUtil.LogExit("resultStatus=" + resultStatus);
            return resultStatus;
        }

        /// <summary>
        /// Checks the print queue's printer node by hardware id and enables it if any status entry
        /// reports Disabled. Returns true only when the enable call reports at least one node
        /// enabled. devNodeCurrentStatus becomes Disabled whenever a disabled node is found, even
        /// if enabling then fails. A queue with no hardware id returns false with NoProblem.
        /// </summary>
        public static bool EnsurePrinterDeviceNodeisEnabled(DiagnosticsData diagnosticsData, out DeviceStatus devNodeCurrentStatus)
        {
            devNodeCurrentStatus = DeviceStatus.NoProblem;
            PrintQueue printQueue = diagnosticsData.PrintQueueData;
            bool EnableRepairStatus = false;
            LoggerUtil.LogEntry("QueueName=" + printQueue.QueueName);
            if (!string.IsNullOrEmpty(printQueue.HardwareId))
            {
                LoggerUtil.LogInfo("Get Hardware Id " + printQueue.HardwareId);
                List<DeviceStatusInfo> printerClassDeviceStatus = null;
                int resultStatus = GetDeviceStatusList(printQueue.HardwareId, "printer", out printerClassDeviceStatus);
                if (resultStatus == Constants.NoMatchingDevicesFound)
                {
                    // The node may not be visible yet, so a miss is followed by polling. After any
                    // earlier poll has timed out, this call returns at once.
                    resultStatus = RetryAndGetDeviceStatus(out printerClassDeviceStatus, printQueue.HardwareId);
                }

                if (resultStatus != Constants.NoMatchingDevicesFound)
                {
                    if (IsDeviceDisabled(printerClassDeviceStatus))
                    {
                        devNodeCurrentStatus = DeviceStatus.Disabled;
                        EnableRepairStatus = EnableDeviceNode(printQueue.HardwareId, "printer");
                    }
                }
            }

            LoggerUtil.LogExit(' ');
            return EnableRepairStatus;
        }

        /// <summary>
        /// The same repair as the printer variant, but for the USB node behind a queue created on a
        /// port whose name starts with "USB". The node is found through DeviceDiscoveryUtil and
        /// looked up by its VidPidString wrapped in asterisks. A miss here is not retried.
        /// </summary>
        public static bool EnsureUSBDeviceNodeisEnabled(DiagnosticsData diagnosticsData, out DeviceStatus devNodeCurrentStatus)
        {
            devNodeCurrentStatus = DeviceStatus.NoProblem;
            PrintQueue printQueue = diagnosticsData.PrintQueueData;
            bool EnableRepairStatus = false;
            LoggerUtil.LogEntry("QueueName=" + printQueue.QueueName);
            if (printQueue.QueueCreationTimePortName.StartsWith("USB"))
            {
                var deviceDiscovery = new DeviceDiscoveryUtil();
                Device printerUsbDevice = deviceDiscovery.DiscoverMatchingUsbDevice(diagnosticsData);

                if (printerUsbDevice != null)
                {
                    List<DeviceStatusInfo> usbClassDeviceStatus = null;
                    string vidPid = "*" + printerUsbDevice.VidPidString + "*";
                    int resultStatus = GetDeviceStatusList(vidPid, "usb", out usbClassDeviceStatus);
                    if (resultStatus != Constants.NoMatchingDevicesFound)
                    {
                        if (IsDeviceDisabled(usbClassDeviceStatus))
                        {
                            devNodeCurrentStatus = DeviceStatus.Disabled;
                            EnableRepairStatus = EnableDeviceNode(vidPid, "usb");
                        }
                    }
                }
            }

            LoggerUtil.LogExit("status=" + EnableRepairStatus);
            return EnableRepairStatus;
        }

        /// <summary>
        /// Polls the printer-class status until a device is found or the summed wait reaches the
        /// timeout. Only the delays are counted, not the time the bridge calls take. With an
        /// interval of 500 ms and a timeout of 2000 ms, four queries run, each followed by a wait,
        /// and the loop stops after the fourth wait with NoMatchingDevicesFound. When
        /// IsDevNodeRetryDone is already true, no query runs and the method returns
        /// NoMatchingDevicesFound with a null list.
        /// </summary>
        public static int RetryAndGetDeviceStatus(out List<DeviceStatusInfo> printerClassDeviceStatus, string deviceHWId)
        {
            int elapsedTime = 0, resultStatus = Constants.NoMatchingDevicesFound;
            printerClassDeviceStatus = null;

            LoggerUtil.LogEntry(string.Format("Get device status list. Init wait time. elapsedTime={0}, IsDevNodeRetryDone={1}", elapsedTime, IsDevNodeRetryDone));
            if (!IsDevNodeRetryDone)
            {
                while ((resultStatus = DeviceUtil.GetDeviceStatusList(deviceHWId, "printer", out printerClassDeviceStatus)) == Constants.NoMatchingDevicesFound)
                {
                    Task.Delay(Constants.GetDevNodeStatusInterval).Wait();
                    elapsedTime += Constants.GetDevNodeStatusInterval;

                    if (elapsedTime >= Constants.GetDevNodeStatusTimeout)
                    {
                        IsDevNodeRetryDone = true;
                        break;
                    }
                }
            }

            LoggerUtil.LogExit(string.Format("Get device status list. Time Waited. elapsedTime={0}, IsDevNodeRetryDone={1}, result={2}",
                                                elapsedTime, IsDevNodeRetryDone, resultStatus));
            return resultStatus;
        }

        /// <summary>
        /// True when any entry is Disabled. A null list, as left by a failed lookup, gives false,
        /// and so does an empty one.
        /// </summary>
        public static bool IsDeviceDisabled(List<DeviceStatusInfo> deviceList)
        {
            LoggerUtil.LogEntry(' ');
            bool isDeviceDisabled = false;
            if (deviceList == null)
            {
                return isDeviceDisabled;
            }

            if (deviceList.Any(x => x.status == DeviceStatus.Disabled))
            {
                isDeviceDisabled = true;
            }

            LoggerUtil.LogExit("isDeviceDisabled=" + isDeviceDisabled);
            return isDeviceDisabled;
        }

        /// <summary>
        /// Maps one pair of status and problem codes to a DeviceStatus. A status code containing
        /// "Phantom" returns UninstallNeeded without any parsing. Otherwise both codes must be
        /// unsigned decimal integers, or Convert.ToUInt64 throws. When neither all the
        /// DnPrivateProblem bits nor any DnHasProblem bit is set, the result is NoProblem.
        /// </summary>
        private static DeviceStatus GetStatusEnum(string statusCode, string problemCode)
        {
            LoggerUtil.LogEntry("statusCode=" + statusCode + ", problemCode=" + problemCode);
            DeviceStatus status = DeviceStatus.NoProblem;

            if (statusCode.Contains("Phantom"))
            {
                status = DeviceStatus.UninstallNeeded;
            }
            else
            {
                ulong statusCodeValue = Convert.ToUInt64(statusCode.Trim());
                ulong problemCodeValue = Convert.ToUInt64(problemCode.Trim());
                // DnPrivateProblem is tested before DnHasProblem, so a driver problem wins even
                // when a problem code is also set.
                if ((statusCodeValue & Constants.DnPrivateProblem) == Constants.DnPrivateProblem)
                {
                    status = DeviceStatus.DriverProblem;
                }
                else if ((statusCodeValue & Constants.DnHasProblem) != 0)  // We do not care about other status bits for now
                {
                    // Each listed problem code picks a repair category, and any other code is
                    // reported as Unknownfailure.
                    switch (problemCodeValue)
                    {
                        case DeviceProblemCode.CM_PROB_DISABLED:
                            status = DeviceStatus.Disabled;
                            break;

                        case DeviceProblemCode.CM_PROB_DISABLED_SERVICE:
                            status = DeviceStatus.ServiceDisabled;
                            break;

                        case DeviceProblemCode.CM_PROB_NOT_CONFIGURED:
                        case DeviceProblemCode.CM_PROB_OUT_OF_MEMORY:
                        case DeviceProblemCode.CM_PROB_FAILED_START:
                        case DeviceProblemCode.CM_PROB_REINSTALL:
                        case DeviceProblemCode.CM_PROB_REGISTRY:
                        case DeviceProblemCode.CM_PROB_DEVICE_NOT_THERE:
                        case DeviceProblemCode.CM_PROB_FAILED_INSTALL:
                        case DeviceProblemCode.CM_PROB_FAILED_ADD:
                        case DeviceProblemCode.CM_PROB_DRIVER_FAILED_LOAD:
                        case DeviceProblemCode.CM_PROB_DRIVER_SERVICE_KEY_INVALID:
                            status = DeviceStatus.UninstallNeeded;
                            break;

                        case DeviceProblemCode.CM_PROB_NEED_RESTART:
                        case DeviceProblemCode.CM_PROB_WILL_BE_REMOVED:
                        case DeviceProblemCode.CM_PROB_DRIVER_FAILED_PRIOR_UNLOAD:
                        case DeviceProblemCode.CM_PROB_DUPLICATE_DEVICE:
                        case DeviceProblemCode.CM_PROB_HALTED:
                        case DeviceProblemCode.CM_PROB_HELD_FOR_EJECT:
                            status = DeviceStatus.RestartNeeded;
                            break;

                        default:
                            status = DeviceStatus.Unknownfailure;
                            break;
                    }
                }
            }

            LoggerUtil.LogExit("status=" + status);
            return status;
        }

        /// <summary>
        /// This function tries to fix the devnode of any device based on device ID and device class.
        /// </summary>
        private static bool EnableDeviceNode(string deviceId, string deviceClass)
        {
            LoggerUtil.LogEntry(' ');
            Dictionary<string, bool> deviceEnableInfo = null;
            bool enableRepairStatus = false;
            // Success needs a result status of 0 and at least one device id mapped to true. A
            // reply in which every node failed, or one with no recognised outcome lines, gives
            // false.
            if (EnableDeviceResponseList(deviceId, deviceClass, out deviceEnableInfo) == 0 && deviceEnableInfo != null)
            {
                if (deviceEnableInfo.Values.Count(x => x == true) > 0)
                {
                    enableRepairStatus = true;
                }
            }

            LoggerUtil.LogExit("Device node enable status=" + enableRepairStatus);
            return enableRepairStatus;
        }
    }
}
