/*
 * HPDevice carries a device's identity and connection details as settable properties, and
 * DeviceStatusInfo pairs a device instance id with its DeviceStatus.
 */
using System;


namespace Ixvevo.PrintScanDoctor.Enums
{
    public class HPDevice
    {
        public String ModelName { get; set; }
        public String SerialNumber { get; set; }
        public String IpAddress { get; set; }
        public String HostName { get; set; }
        public String UUId { get; set; }
        public UInt32 VendorId { get; set; }
        public UInt32 ProductId { get; set; }
        public DeviceConnection Connection { get; set; }
    }

    internal class DeviceStatusInfo
    {
        public String instanceID;
        public DeviceStatus status;

        /// <summary>
        /// Stores both arguments as given, with no checks; a null instID stays null.
        /// </summary>
        public DeviceStatusInfo(String instID, DeviceStatus devStatus)
        {
            instanceID = instID;
            status = devStatus;
        }
    }
}
