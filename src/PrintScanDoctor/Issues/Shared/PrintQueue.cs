/*
 * Plain data holder for one installed print queue, filled in by other code. The constructor starts
 * both flags at false and every string property at String.Empty except DeviceContainerModelName,
 * which stays null.
 */
using Ixvevo.PrintScanDoctor.Commands;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using System;

namespace Ixvevo.PrintScanDoctor.Issues.Shared
{
    class PrintQueue
    {
        // Print queue which was installed last time
        internal string QueueName { get; set; }

        internal bool IsDefault { get; set; }

        internal bool IsShared { get; set; }

        // From installed print queue
        internal string DxpModelName { get; set; }

        internal string DxpModelNumber { get; set; }

        internal string DeviceContainerModelName { get; set; }

        internal string QueueContainerId { get; set; }

        internal string QueueInstanceId { get; set; }

        // From print queue
        internal string HardwareId { get; set; }

        internal string DriverName { get; set; }

        /// <summary>
        /// Current port of the queue, which DiagnosticsData.UpdatePortData can replace.
        /// QueueCreationTimePortName keeps the port derived from the device instance id.
        /// </summary>
        internal string PortName { get; set; }

        // PrinterPortName extracted from Pnp device instance id
        internal string QueueCreationTimePortName { get; set; }

        internal string IpAddress { get; set; }

        internal string serialNumber { get; set; }

        /// <summary>
        /// Empty strings let fields that no lookup sets be concatenated or compared without null
        /// checks; DeviceContainerModelName is the exception and still needs one.
        /// </summary>
        public PrintQueue()
        {
            QueueName = String.Empty;
            IsDefault = false;
            IsShared = false;
            DxpModelName = String.Empty;
            DxpModelNumber = String.Empty;
            QueueContainerId = String.Empty;
            QueueInstanceId = String.Empty;
            HardwareId = String.Empty;
            serialNumber = String.Empty;
            DriverName = string.Empty;
            PortName = string.Empty;
            QueueCreationTimePortName = string.Empty;
            IpAddress = string.Empty;
        }
    }
}
