/*
 * Holds the registry key paths and value names used to find print queues, Standard TCP/IP ports
 * and enumerated device entries.
 */
using System;

namespace Ixvevo.PrintScanDoctor.Enums
{
    /// <summary>
    /// Holds constants only. Each path ends in a backslash, so a subkey or queue name can be
    /// appended directly.
    /// </summary>
    class RegistryConstants
    {
        public const string RegistryPrinterPath = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Print\\Printers\\";
        public const string RegistryPortsPath = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Print\\Monitors\\Standard TCP/IP Port\\Ports\\";
        public const string RegistryEnumPath = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\";
        /// <summary>
        /// Unlike the other paths, this one leaves out the HKEY_LOCAL_MACHINE prefix. That is the
        /// form used when opening a subkey under an already chosen hive key, rather than when
        /// passing a full key name.
        /// </summary>
        public const string Win32RegistryPrinterPath = "SYSTEM\\CurrentControlSet\\Control\\Print\\Printers\\";
        public const string RegistryUsbPath = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\USB\\";
        public const string RegistryPrintEnumPath = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\SWD\\PRINTENUM\\";

        // Destination registry keys in enum.
        public const string DeviceInstanceId = "DeviceInstanceId";
        public const string ContainerID = "ContainerID";
        public const string LocationInformation = "LocationInformation";
        public const string FriendlyName = "FriendlyName";
        public const string HostName = "HostName";
        public const string HardwareID = "HardwareID";
        public const string PrinterDriver = "Printer Driver";
        public const string Mfg = "Mfg";
        public const string Port = "Port";
        public const string QueueInstanceId = "QueueInstanceId";
        public const string VendorId = "VID_03F0";
    }
}
