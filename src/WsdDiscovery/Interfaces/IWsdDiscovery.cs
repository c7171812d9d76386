namespace Ixvevo.WsdDiscovery.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading.Tasks;

    /// <summary>
    /// Handles a discovery event; the device is null for the Stopped event.
    /// </summary>
    /// <param name="sender">The discovery server.</param>
    /// <param name="e">The event data.</param>
    public delegate void DiscoveryReceivedEventHandler(object sender, IWsdDiscoveryReceivedEventArgs e);

    /// <summary>
    /// Data of a discovery event.
    /// </summary>
    public interface IWsdDiscoveryReceivedEventArgs
    {
        /// <summary>
        /// Gets or sets the device found, or null.
        /// </summary>
        IWsdDiscoveredDevice Device { get; set; }
    }

    /// <summary>
    /// Finds devices with WS-Discovery.
    /// </summary>
    public interface IWsdDiscoveryServer
    {
        /// <summary>
        /// Raised when a probe has been sent.
        /// </summary>
        event EventHandler Started;

        /// <summary>
        /// Raised for every device found.
        /// </summary>
        event DiscoveryReceivedEventHandler Received;

        /// <summary>
        /// Raised, with a null device, when the search ends.
        /// </summary>
        event DiscoveryReceivedEventHandler Stopped;

        /// <summary>
        /// Multicasts a probe from every local IPv4 address and listens for replies for the given
        /// time.
        /// </summary>
        /// <param name="timeout">How long to listen.</param>
        /// <returns>True when the probe was sent from every address.</returns>
        Task<bool> Start(TimeSpan timeout);

        /// <summary>
        /// Stops listening.
        /// </summary>
        void Stop();

        /// <summary>
        /// Probes one address over HTTP.
        /// </summary>
        /// <param name="address">The device address.</param>
        /// <param name="timeout">The request timeout.</param>
        /// <returns>The device, or null.</returns>
        Task<IWsdDiscoveredDevice> SearchByAddress(IPAddress address, TimeSpan timeout);

        /// <summary>
        /// Multicasts a resolve for one endpoint id and waits for its reply.
        /// </summary>
        /// <param name="struuid">The endpoint id, for example "urn:uuid:...".</param>
        /// <param name="timeout">How long to wait.</param>
        /// <returns>The device, or null.</returns>
        Task<IWsdDiscoveredDevice> SearchById(string struuid, TimeSpan timeout);
    }

    /// <summary>
    /// A device found by WS-Discovery.
    /// </summary>
    public interface IWsdDiscoveredDevice
    {
        /// <summary>
        /// Gets or sets the manufacturer.
        /// </summary>
        string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the model name.
        /// </summary>
        string ModelName { get; set; }

        /// <summary>
        /// Gets or sets the friendly name, for example "NPI1234 (Calmelix Inkline 3720)".
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the network address.
        /// </summary>
        string Address { get; set; }

        /// <summary>
        /// Gets or sets the endpoint id, for example "urn:uuid:...".
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Gets or sets the services from the vendor extension.
        /// </summary>
        string Services { get; set; }

        /// <summary>
        /// Gets or sets the hardware (MAC) address.
        /// </summary>
        string HardwareAddress { get; set; }

        /// <summary>
        /// Gets or sets the IPv4 address from the vendor extension.
        /// </summary>
        string Ipv4Address { get; set; }

        /// <summary>
        /// Gets or sets the host name.
        /// </summary>
        string Hostname { get; set; }

        /// <summary>
        /// Gets or sets the IEEE 1284 device id, for example "MFG:Velvito-Calmelix;MDL:Calmelix Inkline 3720;".
        /// </summary>
        string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the network adapter type.
        /// </summary>
        string AdapterType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device is online.
        /// </summary>
        bool IsOnline { get; set; }
    }

    /// <summary>
    /// Reads the metadata of a device with a WS-Transfer Get.
    /// </summary>
    public interface IWsdTransferDevice : IDisposable
    {
        /// <summary>
        /// Gets the manufacturer.
        /// </summary>
        string Manufacturer { get; }

        /// <summary>
        /// Gets the model name.
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Gets the friendly name.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Gets the host of the device's transport address.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Gets the addresses of the services the device hosts; empty when no metadata was read.
        /// </summary>
        IList<string> Endpoints { get; }

        /// <summary>
        /// Reads the metadata.
        /// </summary>
        /// <param name="id">The endpoint id of the device.</param>
        /// <param name="xAddress">The transport address(es) of the device, from XAddrs.</param>
        /// <returns>True when the metadata was read.</returns>
        Task<bool> GetMetadata(string id, string xAddress);
    }
}
