/*
 * Builds a device description from a WS-Discovery reply. Initialize either deserializes a SOAP
 * envelope from a stream or takes a probe match directly, sets Id from the endpoint reference, and
 * first tries the vendor extension element carried in the reply. Only when that yields nothing
 * usable does it fall back to GetMetadata, which asks a transfer device (from
 * WsdTransferDeviceFactory, or a WsdTransferDevice built on ApiHelper) for the device's metadata
 * at its transport addresses. Both sources write the same public properties, and the boolean
 * result says whether either one succeeded.
 */
namespace Ixvevo.WsdDiscovery.Facades
{
    using System;
    using System.Threading.Tasks;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;
    using System.Xml.Linq;
    using Interfaces;

    using HP.WsdDiscovery.Serialization;

    using Ixvevo.PrintScanDoctor.Issues.Utils;

    /// <summary>
    /// Implementation of IWsdDiscoveredDevice contract.
    /// </summary>
    public class WsdDiscoveredDevice : IWsdDiscoveredDevice
    {
        /// <summary>
        /// Online flag.
        /// </summary>
        private bool _isOnline = true;

        /// <summary>
        /// Gets (and sets) the ApiHelper.
        /// </summary>
        protected IWsdApiHelper ApiHelper { get; private set; }

        /// <summary>
        /// Gets or sets (auto property) Manufacturer.
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets (auto property) ModelName.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Gets or sets (auto property) FriendlyName.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets (auto property) Address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets (auto property) Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets (auto property) Services.
        /// </summary>
        public string Services { get; set; }

        /// <summary>
        /// Gets or sets (auto property) MacAddress.
        /// </summary>
        public string HardwareAddress { get; set; }

        /// <summary>
        /// Gets or sets (auto property) IPv4Address.
        /// </summary>
        public string Ipv4Address { get; set; }

        /// <summary>
        /// Gets or sets (auto property) Hostname.
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        /// Gets or sets (auto property) DeviceId.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets (auto property) SerialNumber.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets (auto property) AdapterType.
        /// </summary>
        public string AdapterType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is online.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is online; otherwise, <c>false</c>.
        /// </value>
        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            set
            {
                _isOnline = value;
            }
        }

        /// <summary>
        /// Gets or sets the WsdTransferDeviceFactory.
        /// </summary>
        public Func<IWsdTransferDevice> WsdTransferDeviceFactory { get; set; }

        /// <summary>
        /// Async initialization method.
        /// </summary>
        /// <param name="strm"></param>
        /// <param name="apiHelper"></param>
        /// <returns></returns>
        public async Task<bool> Initialize(Stream strm, IWsdApiHelper apiHelper)
        {
            // ApiHelper is stored first because GetMetadata hands it to a new WsdTransferDevice
            // whenever no factory is set.
            this.ApiHelper = apiHelper;

            // Stays false for a reply that holds neither a probe match nor a resolve match, and
            // for any reply that fails in the try block below.
            bool bStat = false;

            try
            {
                XmlSerializer reader = new XmlSerializer(typeof(Envelope));
                // Deserialize reports malformed XML as InvalidOperationException, which the first
                // catch swallows, so a garbled reply just returns false.
                var envelope = (Envelope)reader.Deserialize(strm);
                if (envelope.body.ProbeMatchesType != null)
                {
                    var probematch = envelope.body.ProbeMatchesType.ProbeMatch;
                    // Only the first probe match is used. A reply with no matches, or whose first
                    // match lists a type containing ":Computer", is rejected before Id is set.
                    if (probematch == null || probematch.Length <= 0 || probematch[0].Types.Contains(":Computer"))
                    {
                        return bStat;
                    }
                    // Id must be set before the fallback, since GetMetadata receives it as the
                    // device id.
                    Id = probematch[0].EndpointReference.Address.Value;
                    // The vendor extension is read from the reply itself; the metadata request
                    // through a transfer device happens only when that attempt returns false.
                    bStat = probematch[0].Any != null && this.GetVendorExtensionData(probematch[0].Any);
                    if (!bStat)
                    {
                        bStat = await this.GetMetadata(Id, probematch[0].XAddrs);
                    }

                    return bStat;

                }
                // Resolve matches are looked at only when the envelope has no probe match section,
                // and a resolve match holds a single entry rather than an array.
                if (envelope.body.ResolveMatchesType != null)
                {
                    var rsm = envelope.body.ResolveMatchesType.ResolveMatch;
                    // A resolve section without a match leaves the result false.
                    if (rsm != null)
                    {
                        this.Id = rsm.EndpointReference.Address.Value;
                        bStat = rsm.Any != null && this.GetVendorExtensionData(rsm.Any);
                        if (!bStat)
                        {
                            bStat = await this.GetMetadata(Id, rsm.XAddrs);
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                //bad com probably, ignore
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing body or endpoint reference, is logged with
                // its message and the method still returns the current result.
                LoggerUtil.LogInfo("WsdDiscoveredDevice::Initialize exception : " + ex.Message);
            };

            await Task.Delay(0);

            return bStat;
        }

        /// <summary>
        /// Async initialization method.
        /// </summary>
        /// <param name="probematch"></param>
        /// <param name="apiHelper"></param>
        /// <returns></returns>
        public async Task<bool> Initialize(HP.Libs.WsdDiscovery.Serialization.ProbeMatchType probematch, IWsdApiHelper apiHelper)
        {
            await Task.Delay(0);

            this.ApiHelper = apiHelper;
            // This overload has no catch, so a null probe match, a missing endpoint reference or a
            // failure while reading the vendor extension reaches the caller as an exception.
            Id = probematch.EndpointReference.Address.Value;
            bool bStat = probematch.Any != null && this.GetVendorExtensionData(probematch.Any);
            if (!bStat)
            {
                bStat = await this.GetMetadata(Id, probematch.XAddrs);
            }

            return bStat;
        }

        /// <summary>
        /// Read metadata.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="xAddress"></param>
        /// <returns></returns>
        private async Task<bool> GetMetadata(string id, string xAddress)
        {
            LoggerUtil.LogInfo("WsdDiscoveredDevice::GetMetadata");

            // Without transport addresses nothing is requested and the result is false.
            if (xAddress != null)
            {
                IWsdTransferDevice wstransfer = null;
                try
                {
                    // A set factory replaces the default WsdTransferDevice. If the factory returns
                    // null, the method skips the request and returns false.
                    wstransfer = this.WsdTransferDeviceFactory == null
                        ? new WsdTransferDevice(this.ApiHelper)
                        : this.WsdTransferDeviceFactory();

                    if (wstransfer != null)
                    {
                        await wstransfer.GetMetadata(id, xAddress);

                        // Success means the transfer device reported at least one endpoint; zero
                        // endpoints is logged and treated as failure.
                        if (wstransfer.Endpoints.Count > 0)
                        {
                            // Manufacturer, Name and Address are filled only when empty, so values
                            // already written by GetVendorExtensionData win. For example, a vendor
                            // extension without a DeviceId still sets Address from its IPv4
                            // address, and that address is kept here.
                            if (string.IsNullOrEmpty(Manufacturer))
                            {
                                Manufacturer = wstransfer.Manufacturer;
                            }

                            if (string.IsNullOrEmpty(Name))
                            {
                                Name = wstransfer.FriendlyName;
                            }

                            if (string.IsNullOrEmpty(Address))
                            {
                                Address = wstransfer.Address;
                            }

                            // ModelName, unlike the fields above, is replaced whenever the
                            // transfer device reports a non-empty one.
                            if (!String.IsNullOrEmpty(wstransfer.ModelName))
                            {
                                this.ModelName = wstransfer.ModelName;
                            }

                            // The transfer device is disposed on every path: success here, zero
                            // endpoints below, and the exception handler.
                            wstransfer.Dispose();
                            
                            return true;
                        }
                        
                        LoggerUtil.LogInfo("WsdDiscoveredDevice::GetMetadata : wstransfer.Endpoints.Count <= 0");
                        wstransfer.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // The null-conditional call covers a factory or constructor that throws before
                    // wstransfer is assigned.
                    wstransfer?.Dispose();
                    LoggerUtil.LogInfo("WsdDiscoveredDevice::GetMetadata exception : " + ex.Message);
                }
            }
            else
            {
                LoggerUtil.LogInfo("WsdDiscoveredDevice::GetMetadata : ipAddress is null");
            }

            return false;
        }

        /// <summary>
        /// Read vendor details.
        /// </summary>
        /// <param name="anyElements"></param>
        /// <returns></returns>
        private bool GetVendorExtensionData(XElement[] anyElements)
        {
            LoggerUtil.LogInfo("WsdDiscoveredDevice::GetVendorExtensionData");

            // Only the first element of the extension array is examined.
            if (anyElements != null && anyElements.Length != 0)
            {
                // The local name is compared ordinally, so the match is case-sensitive and ignores
                // the namespace.
                if (string.CompareOrdinal(anyElements[0].Name.LocalName, "VendorExtension") == 0)
                {
                    // The element is turned back into UTF-8 text so XmlSerializer can read it as a
                    // VendorExtension.
                    using (var memstream = new MemoryStream(Encoding.UTF8.GetBytes(anyElements[0].ToString())))
                    {
                        XmlSerializer reader = new XmlSerializer(typeof(VendorExtension));
                        // A deserialization failure is not caught here; it goes to Initialize,
                        // which logs it in the stream overload and rethrows it to the caller in
                        // the probe match overload.
                        var vendorExtension = reader.Deserialize(memstream) as VendorExtension;
                        if (vendorExtension != null)
                        {
                            Services = vendorExtension.Services;
                            HardwareAddress = vendorExtension.HardwareAddress;
                            Ipv4Address = vendorExtension.IPv4Address;
                            Hostname = vendorExtension.Hostname;
                            DeviceId = vendorExtension.DeviceId;
                            SerialNumber = vendorExtension.SerialNumber;
                            AdapterType = vendorExtension.AdapterType;
                            // Address takes the IPv4 value, which later stops GetMetadata from
                            // replacing it.
                            Address = Ipv4Address;

                            // The fields above stay set, but a false result sends Initialize on to
                            // the metadata request.
                            if (this.DeviceId == null)
                            {
                                return false;
                            }

                            // DeviceId is read as semicolon-separated key:value pairs. For
                            // "MFG:A1;MDL:M2;" Manufacturer becomes "A1" and ModelName "M2"; the
                            // empty trailing entry and any entry with other than one colon are
                            // skipped.
                            foreach (var entry in DeviceId.Split(';'))
                            {
                                var splitted = entry.Split(':');
                                if (splitted.Length == 2)
                                {
                                    var key = splitted[0];
                                    var value = splitted[1];
                                    // Keys are matched case-insensitively through ToUpper, and
                                    // keys other than MDL and MFG are ignored.
                                    switch (key.ToUpper())
                                    {
                                        case "MDL":
                                            ModelName = value;
                                            break;
                                        case "MFG":
                                            Manufacturer = value;
                                            break;
                                    }
                                }
                            }

                            // For example, model "LaserJet 400" becomes "HP LaserJet 400". Without
                            // an MDL key the model name stays null.
                            if (Manufacturer == "HP" && ModelName != null && !ModelName.StartsWith("HP", StringComparison.OrdinalIgnoreCase))
                            {
                                ModelName = "HP " + ModelName;
                            }

                            // Name is always overwritten here. Hostname "prn1" with ModelName "M2"
                            // gives "prn1 (M2)"; a null part becomes empty text, as in "prn1 ()".
                            Name = Hostname + " (" + ModelName + ")";
                        
                            return true;
                        }
                    }
                }
                else
                {
                    LoggerUtil.LogInfo("WsdDiscoveredDevice:GetVendorExtensionData: Name is not VendorExtension");
                }
            }
            else
            {
                LoggerUtil.LogInfo("WsdDiscoveredDevice:GetVendorExtensionData: ProbeMatchType has no Any value");
            }

            // False is also returned when the serializer yields something other than a
            // VendorExtension.
            return false;
        }
    }
}
