/*
 * Builds Device records for USB Plug and Play entities returned by a WMI query. Only entities
 * whose PNPDeviceID contains "vid_03f0", in any letter case, are kept. GetDiscoveredPrintersList
 * passes each match's name and ID to AddNewDevice. AddNewDevice parses the vendor and product IDs
 * out of the ID string and appends a USB-typed Device. The list is created lazily, so the result
 * is null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Ixvevo.PrintScanDoctor.Issues.Shared
{
    public class UsbDeviceProvider
    {
        /// <summary>
        /// The list is passed by ref so that a null list can be replaced with a new one the caller
        /// then sees; a null name or ID adds nothing.
        /// </summary>
        internal void AddNewDevice(string modelName, string deviceID, ref List<Device> deviceList)
        {
            if (deviceID == null || modelName == null)
            {
                return;
            }
            if (deviceList == null)
            {
                deviceList = new List<Device>();
            }
            uint vid = 0;
            uint pid = 0;
            string vidPidString = null;
            try
            {
                // The four characters after "vid_" are read as hex. E.g. "USB\VID_1A2B&PID_3C4D\X"
                // gives vid 0x1A2B = 6699, and pid 0x3C4D = 15437.
                int vidIndex = deviceID.ToLower().IndexOf("vid_");
                if (vidIndex != -1)
                {
                    vid = Convert.ToUInt32(deviceID.Substring(vidIndex + 4, 4), 16);
                }
                int pidIndex = deviceID.ToLower().IndexOf("pid_");
                if (pidIndex != -1)
                {
                    pid = Convert.ToUInt32(deviceID.Substring(pidIndex + 4, 4), 16);
                    // Takes 17 characters from the "vid_" position, e.g. "VID_1A2B&PID_3C4D". If
                    // "vid_" is absent, vidIndex is -1 and this Substring throws, leaving pid set
                    // and vidPidString null.
                    vidPidString = deviceID.Substring(vidIndex, 17);
                }
            }
            catch (Exception ex)
            {
                // A short or non-hex ID is only logged. The device is still added, with zero IDs
                // or a null VidPidString for the parts not parsed.
                Utils.LoggerUtil.LogException(ex);
            }
            deviceList.Add(new Device
            {
                ContainerId = deviceID,
                WsdModelName = string.Empty,
                ModelName = modelName,
                IpAddress = string.Empty,
                HostName = string.Empty,
                VidPidString = vidPidString,
                VendorId = vid,
                ProductId = pid,
                ConnectionType = Enums.DeviceConnectionType.Usb
            });
            Utils.LoggerUtil.LogInfo(string.Format("Adding new device. ModelName={0}, ContainerId={1}, VidPidString={2}, vid={3}, pid={4}",
                modelName, deviceID, vidPidString, vid, pid));
        }

        internal List<Device> GetDiscoveredPrintersList()
        {
            Utils.LoggerUtil.LogEntry();
            List<Device> deviceList = null;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_PnPEntity where PNPDeviceID Like \"USB%\"");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                // The try is per entity, so one entity whose properties fail to read is logged and
                // the loop continues.
                try
                {
                    string modelName = (string)queryObj.GetPropertyValue("Name");
                    string deviceID = (string)queryObj.GetPropertyValue("PNPDeviceID");

                    if (deviceID != null && deviceID.ToLower().Contains("vid_03f0"))
                        AddNewDevice(modelName, deviceID, ref deviceList);
                }
                catch (Exception ex)
                {
                    Utils.LoggerUtil.LogException(ex);
                }
            }
            Utils.LoggerUtil.LogExit();
            return deviceList;
        }
    }
}
