namespace Ixvevo.WsdDiscovery.Interfaces
{
    using System.Net;

    /// <summary>
    /// Data of a datagram received by an <see cref="IDatagramSocket"/>.
    /// </summary>
    public interface IDatagramSocketMessageReceivedEventArgs
    {
        /// <summary>
        /// Gets the bytes of the datagram.
        /// </summary>
        byte[] Data { get; }

        /// <summary>
        /// Gets the address of the sender.
        /// </summary>
        IPAddress RemoteAddress { get; }
    }
}
