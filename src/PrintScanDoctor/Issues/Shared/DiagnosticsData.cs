/*
 * Gathers diagnostic data about one print queue and, separately, the physical device behind it.
 * The constructor looks up the queue by name and only fills in port, model number, hardware id and
 * IP when a queue is found. Exceptions are logged, leaving PrintQueueData null or partly filled.
 * RealDeviceData stays null until UpdateDeviceData is called.
 */
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using System;

namespace Ixvevo.PrintScanDoctor.Issues.Shared
{
    internal class Device
    {
        internal string ModelName { get; set; }

        internal string WsdModelName { get; set; }

        internal string SerialNumber { get; set; }

        internal string IpAddress { get; set; }

        internal string HostName { get; set; }

        internal string ContainerId { get; set; }

        internal UInt32 VendorId { get; set; }

        internal UInt32 ProductId { get; set; }

        internal string VidPidString { get; set; }

        internal DeviceConnectionType ConnectionType { get; set; }
    }

    internal class DiagnosticsData
    {
        internal PrintQueue PrintQueueData { get; set; }

        internal Device RealDeviceData { get; set; }

        internal DiagnosticsData(String printQueueName)
        {
            LoggerUtil.LogEntry("printQueueName=" + printQueueName);
            try
            {
                PrintQueueData = CommonUtil.PnpGetPrintQueueData(printQueueName);
                if (PrintQueueData != null)
                {
                    PrintQueueData.QueueCreationTimePortName = PortUtil.GetPortNameFromPnpDeviceInstanceId(printQueueName);
                    PrintQueueData.DxpModelNumber = CommonUtil.ExtractModelNumber(PrintQueueData.DxpModelName, false);
                    PrintQueueData.HardwareId = CommonUtil.GetHardwareId(printQueueName);
                    PrintQueueData.IpAddress = PortUtil.ReadPrinterPortIpAddress(PrintQueueData.PortName);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex);
            }
            LoggerUtil.LogExit();
        }

        internal void UpdateDeviceData(Device device)
        {
            RealDeviceData = device;
        }

     /// <summary>
     /// Requires PrintQueueData to be non-null, which holds only when the constructor's lookup
     /// found a queue. The IP is re-read from the new port so that IpAddress follows the new port
     /// rather than the old one.
     /// </summary>
     internal void UpdatePortData(string portName)
     {
       PrintQueueData.PortName = portName;
       PrintQueueData.IpAddress = PortUtil.ReadPrinterPortIpAddress(portName);
     }
    }
}
