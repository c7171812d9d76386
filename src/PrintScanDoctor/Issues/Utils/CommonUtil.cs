using System;
using System.Linq;
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    /// <summary>
    /// Reads a print queue's PnP data from the registry and takes model numbers and addresses out
    /// of names.
    /// </summary>
    internal static class CommonUtil
    {
        /// <summary>
        /// The device instance id the queue was made for, or an empty string when the queue has no
        /// PnP data (a queue added by hand).
        /// </summary>
        internal static string GetDeviceInstanceId(string queueName)
        {
            LoggerUtil.LogEntry("queueName=" + queueName);
            string deviceInstanceId = string.Empty;
            try
            {
                deviceInstanceId = RegistryUtil.GetRegistryValue(RegistryConstants.RegistryPrinterPath + queueName, RegistryConstants.DeviceInstanceId) ?? string.Empty;
            }
            catch (AggregateException ex)
            {
                LoggerUtil.LogException(ex);
            }

            LoggerUtil.LogExit("deviceInstanceId=" + deviceInstanceId);
            return deviceInstanceId;
        }

        /// <summary>
        /// The first hardware id of the queue's device node, or an empty string when the queue has
        /// no PnP data.
        /// </summary>
        internal static string GetHardwareId(string queueName)
        {
            LoggerUtil.LogEntry("queueName=" + queueName);
            string hardwareId = string.Empty;
            string deviceInstanceId = GetDeviceInstanceId(queueName);
            if (!string.IsNullOrEmpty(deviceInstanceId))
            {
                try
                {
                    hardwareId = RegistryUtil.GetRegistryValueMultiString(RegistryConstants.RegistryEnumPath + deviceInstanceId, RegistryConstants.HardwareID)?.FirstOrDefault() ?? string.Empty;
                }
                catch (AggregateException ex)
                {
                    LoggerUtil.LogException(ex);
                }
            }

            LoggerUtil.LogExit("hardwareId=" + hardwareId);
            return hardwareId;
        }

        /// <summary>
        /// Whether the queue has a key under the registry's printers key, which the registry holds
        /// while the spooler is stopped.
        /// </summary>
        internal static bool IsPrintQueueInstalled(string queueName)
        {
            return RegistryUtil.GetRegistrySubKeys(RegistryConstants.RegistryPrinterPath).Contains(queueName);
        }

        /// <summary>
        /// Null when the queue is not installed. Otherwise the queue's name, port and driver, read
        /// from its registry key so that a stopped spooler does not hide them, and the model name
        /// of the device node it was made for (empty when it has none).
        /// </summary>
        internal static PrintQueue PnpGetPrintQueueData(string queueName)
        {
            LoggerUtil.LogEntry("queueName=" + queueName);
            if (!IsPrintQueueInstalled(queueName))
            {
                LoggerUtil.LogExit("Print queue not installed.");
                return null;
            }

            string queueKeyPath = RegistryConstants.RegistryPrinterPath + queueName;
            PrintQueue printQueue = new PrintQueue
            {
                QueueName = queueName,
                PortName = RegistryUtil.GetRegistryValue(queueKeyPath, RegistryConstants.Port) ?? string.Empty,
                DriverName = RegistryUtil.GetRegistryValue(queueKeyPath, RegistryConstants.PrinterDriver) ?? string.Empty
            };

            string deviceInstanceId = GetDeviceInstanceId(queueName);
            if (!string.IsNullOrEmpty(deviceInstanceId))
            {
                try
                {
                    printQueue.DxpModelName = RegistryUtil.GetRegistryValue(RegistryConstants.RegistryEnumPath + deviceInstanceId, RegistryConstants.FriendlyName) ?? string.Empty;
                }
                catch (AggregateException ex)
                {
                    LoggerUtil.LogException(ex);
                }
            }

            LoggerUtil.LogExit("PortName=" + printQueue.PortName + ", DriverName=" + printQueue.DriverName + ", DxpModelName=" + printQueue.DxpModelName);
            return printQueue;
        }

        /// <summary>
        /// The first word of the name that holds a digit, for example "3720" in "Calmelix Inkline
        /// 3720 series"; an empty string when there is none. digitsOnly keeps only the digits of
        /// that word, upperCase upper-cases it.
        /// </summary>
        internal static string ExtractModelNumber(string name, bool digitsOnly, bool upperCase = false)
        {
            string modelNumber = (name ?? string.Empty).Split(' ').FirstOrDefault(word => word.Any(char.IsDigit)) ?? string.Empty;
            if (digitsOnly)
            {
                modelNumber = new string(modelNumber.Where(char.IsDigit).ToArray());
            }

            return upperCase ? modelNumber.ToUpper() : modelNumber;
        }

        /// <summary>
        /// The bare IPv6 address in an address, or in a URL that holds one in brackets, such as
        /// "http://[fe80::1]:3911/" giving "fe80::1".
        /// </summary>
        internal static string GetFormattedIpv6Address(string text)
        {
            string address = text ?? string.Empty;
            int start = address.IndexOf('[');
            int end = address.IndexOf(']');
            if (start >= 0 && end > start)
            {
                address = address.Substring(start + 1, end - start - 1);
            }

            return address.Trim();
        }
    }
}
