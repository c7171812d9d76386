using System.Collections.Generic;
using System.Linq;
using Ixvevo.PrintScanDoctor.Issues.Shared;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    /// <summary>
    /// Finds the device that belongs to the diagnosed print queue, on the network through
    /// WS-Discovery or on USB.
    /// </summary>
    internal class DeviceDiscoveryUtil
    {
        /// <summary>
        /// The network device of the queue, or null when none answered.
        /// </summary>
        internal Device DiscoverMatchingDevice(DiagnosticsData diagnosticsData)
        {
            LoggerUtil.LogEntry("QueueName=" + diagnosticsData.PrintQueueData.QueueName);
            Device device = FindQueueDevice(new WsdDeviceProvider(diagnosticsData.PrintQueueData).GetDiscoveredPrintersList(), diagnosticsData.PrintQueueData);
            LoggerUtil.LogExit("device=" + device?.IpAddress);
            return device;
        }

        /// <summary>
        /// The USB device of the queue, or null when none is connected.
        /// </summary>
        internal Device DiscoverMatchingUsbDevice(DiagnosticsData diagnosticsData)
        {
            LoggerUtil.LogEntry("QueueName=" + diagnosticsData.PrintQueueData.QueueName);
            Device device = FindQueueDevice(new UsbDeviceProvider().GetDiscoveredPrintersList(), diagnosticsData.PrintQueueData);
            LoggerUtil.LogExit("device=" + device?.VidPidString);
            return device;
        }

        /// <summary>
        /// A device belongs to the queue when the queue name holds its host name, or when its
        /// model number is in the queue's names.
        /// </summary>
        private static Device FindQueueDevice(List<Device> devices, PrintQueue printQueue)
        {
            return devices?.FirstOrDefault(device =>
                (!string.IsNullOrEmpty(device.HostName) && printQueue.QueueName.Contains(device.HostName)) ||
                PortUtil.IsModelNameMatchingWithPrintQueueData(printQueue, device.ModelName));
        }
    }
}
