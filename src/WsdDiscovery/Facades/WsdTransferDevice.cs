namespace Ixvevo.WsdDiscovery.Facades
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    using HP.WsdDiscovery.Serialization;

    using Interfaces;

    using Ixvevo.PrintScanDoctor.Issues.Utils;

    /// <summary>
    /// Reads the metadata of a device with a WS-Transfer Get (SOAP 1.2 over HTTP) to its
    /// transport address.
    /// </summary>
    public class WsdTransferDevice : WsdSoapBase, IWsdTransferDevice
    {
        /// <summary>
        /// WS-Transfer Get action.
        /// </summary>
        private const string TransferGetAction = "http://schemas.xmlsoap.org/ws/2004/09/transfer/Get";

        /// <summary>
        /// WS-MetadataExchange namespace (mex:Metadata).
        /// </summary>
        private static readonly XNamespace Mex = "http://schemas.xmlsoap.org/ws/2004/09/mex";

        /// <summary>
        /// Devices Profile namespace (wsdp:ThisModel, wsdp:ThisDevice, wsdp:Relationship).
        /// </summary>
        private static readonly XNamespace Wsdp = "http://schemas.xmlsoap.org/ws/2006/02/devprof";

        /// <summary>
        /// WS-Addressing namespace (wsa:EndpointReference).
        /// </summary>
        private static readonly XNamespace Wsa = WsdNamespaces.Addressing;

        /// <summary>
        /// Initializes a new instance of the <see cref="WsdTransferDevice"/> class.
        /// </summary>
        /// <param name="apiHelper">Supplies the HTTP client and the request timeout.</param>
        public WsdTransferDevice(IWsdApiHelper apiHelper) : base(apiHelper)
        {
            Serns.Add("soap", WsdNamespaces.Soap);
            Serns.Add("wsa", WsdNamespaces.Addressing);
            Endpoints = new List<string>();
        }

        /// <summary>
        /// Gets the manufacturer (wsdp:ThisModel/wsdp:Manufacturer).
        /// </summary>
        public string Manufacturer { get; private set; }

        /// <summary>
        /// Gets the model name (wsdp:ThisModel/wsdp:ModelName).
        /// </summary>
        public string ModelName { get; private set; }

        /// <summary>
        /// Gets the friendly name (wsdp:ThisDevice/wsdp:FriendlyName).
        /// </summary>
        public string FriendlyName { get; private set; }

        /// <summary>
        /// Gets the host of the transport address the metadata was read from.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the addresses of the hosted services (wsdp:Relationship/wsdp:Hosted).
        /// </summary>
        public IList<string> Endpoints { get; private set; }

        /// <summary>
        /// Sends the Get to the first address of xAddress and reads the reply.
        /// </summary>
        /// <param name="id">The endpoint id of the device; the request is addressed to it (wsa:To).</param>
        /// <param name="xAddress">The transport addresses from XAddrs, separated by spaces.</param>
        /// <returns>True when the reply was read; Endpoints stays empty otherwise.</returns>
        public async Task<bool> GetMetadata(string id, string xAddress)
        {
            LoggerUtil.LogInfo("WsdTransferDevice::GetMetadata");

            Endpoints.Clear();
            string first = xAddress == null
                ? null
                : xAddress.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            Uri uri;
            if (first == null || !Uri.TryCreate(first, UriKind.Absolute, out uri))
            {
                LoggerUtil.LogInfo("WsdTransferDevice::GetMetadata : bad XAddrs " + xAddress);
                return false;
            }

            Url = uri.ToString();
            var env = new Envelope
            {
                header = new Header
                {
                    To = id,
                    Action = TransferGetAction,
                    MessageID = "urn:uuid:" + Guid.NewGuid()
                },
                // A WS-Transfer Get has an empty body.
                body = new Body()
            };

            try
            {
                using (IWindowsHttpResponseMessage resp = await SoapPost(env, TimeSpan.FromMilliseconds(ApiHelper.StandardTimeout)))
                {
                    // SoapPost gives null for any failure, including a non-2xx status.
                    if (resp == null || resp.Content == null)
                    {
                        return false;
                    }

                    XDocument doc;
                    using (var stream = new MemoryStream(await resp.Content.ReadAsByteArrayAsync()))
                    {
                        doc = XDocument.Load(stream);
                    }

                    XElement metadata = doc.Descendants(Mex + "Metadata").FirstOrDefault();
                    if (metadata == null)
                    {
                        LoggerUtil.LogInfo("WsdTransferDevice::GetMetadata : no mex:Metadata in reply");
                        return false;
                    }

                    // Elements may repeat (one per language); the first one is used.
                    Manufacturer = FirstValue(metadata, Wsdp + "ThisModel", Wsdp + "Manufacturer");
                    ModelName = FirstValue(metadata, Wsdp + "ThisModel", Wsdp + "ModelName");
                    FriendlyName = FirstValue(metadata, Wsdp + "ThisDevice", Wsdp + "FriendlyName");
                    Address = uri.Host;

                    foreach (XElement hosted in metadata.Descendants(Wsdp + "Relationship").Elements(Wsdp + "Hosted"))
                    {
                        foreach (XElement address in hosted.Elements(Wsa + "EndpointReference").Elements(Wsa + "Address"))
                        {
                            Endpoints.Add(address.Value.Trim());
                        }
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                LoggerUtil.LogInfo("WsdTransferDevice::GetMetadata exception : " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Gets the trimmed text of the first child element of a section, or null.
        /// </summary>
        private static string FirstValue(XElement metadata, XName section, XName child)
        {
            XElement element = metadata.Descendants(section).Elements(child).FirstOrDefault();
            return element == null ? null : element.Value.Trim();
        }

        /// <summary>
        /// Dispose; the HTTP client of each request is already disposed by then.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
