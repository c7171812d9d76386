namespace HP.WsdDiscovery.Serialization
{
    using System.Xml.Serialization;

    using HP.Libs.WsdDiscovery.Serialization;

    /// <summary>
    /// XML namespaces of the WS-Discovery messages.
    /// </summary>
    internal static class WsdNamespaces
    {
        /// <summary>
        /// SOAP 1.2 envelope.
        /// </summary>
        public const string Soap = "http://www.w3.org/2003/05/soap-envelope";

        /// <summary>
        /// WS-Addressing 2004/08.
        /// </summary>
        public const string Addressing = "http://schemas.xmlsoap.org/ws/2004/08/addressing";

        /// <summary>
        /// WS-Discovery 2005/04.
        /// </summary>
        public const string Discovery = "http://schemas.xmlsoap.org/ws/2005/04/discovery";

        /// <summary>
        /// Vendor extension of the discovery replies.
        /// </summary>
        public const string VendorExtension = "http://www.hp.example/schemas/imaging/con/discovery/2006/09/19";
    }

    /// <summary>
    /// A SOAP 1.2 envelope (soap:Envelope).
    /// </summary>
    [XmlRoot("Envelope", Namespace = WsdNamespaces.Soap)]
    [XmlType("Envelope", Namespace = WsdNamespaces.Soap)]
    public class Envelope
    {
        /// <summary>
        /// Gets or sets the header (soap:Header).
        /// </summary>
        [XmlElement("Header", Namespace = WsdNamespaces.Soap)]
        public Header header { get; set; }

        /// <summary>
        /// Gets or sets the body (soap:Body).
        /// </summary>
        [XmlElement("Body", Namespace = WsdNamespaces.Soap)]
        public Body body { get; set; }
    }

    /// <summary>
    /// The SOAP header with its WS-Addressing entries (wsa:To, wsa:Action, wsa:MessageID).
    /// </summary>
    [XmlType("Header", Namespace = WsdNamespaces.Soap)]
    public class Header
    {
        /// <summary>
        /// Gets or sets the destination (wsa:To).
        /// </summary>
        [XmlElement("To", Namespace = WsdNamespaces.Addressing)]
        public string To { get; set; }

        /// <summary>
        /// Gets or sets the action (wsa:Action).
        /// </summary>
        [XmlElement("Action", Namespace = WsdNamespaces.Addressing)]
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets the message id (wsa:MessageID).
        /// </summary>
        [XmlElement("MessageID", Namespace = WsdNamespaces.Addressing)]
        public string MessageID { get; set; }
    }

    /// <summary>
    /// The SOAP body; holds one of the WS-Discovery messages, or nothing.
    /// </summary>
    [XmlType("Body", Namespace = WsdNamespaces.Soap)]
    public class Body
    {
        /// <summary>
        /// Gets or sets the probe (wsd:Probe).
        /// </summary>
        [XmlElement("Probe", Namespace = WsdNamespaces.Discovery)]
        public ProbeType ProbeType { get; set; }

        /// <summary>
        /// Gets or sets the probe matches (wsd:ProbeMatches).
        /// </summary>
        [XmlElement("ProbeMatches", Namespace = WsdNamespaces.Discovery)]
        public ProbeMatchesType ProbeMatchesType { get; set; }

        /// <summary>
        /// Gets or sets the resolve (wsd:Resolve).
        /// </summary>
        [XmlElement("Resolve", Namespace = WsdNamespaces.Discovery)]
        public ResolveType ResolveType { get; set; }

        /// <summary>
        /// Gets or sets the resolve matches (wsd:ResolveMatches).
        /// </summary>
        [XmlElement("ResolveMatches", Namespace = WsdNamespaces.Discovery)]
        public ResolveMatchesType ResolveMatchesType { get; set; }
    }

    /// <summary>
    /// The vendor extension (hpd:VendorExtension) a printer adds to its probe and resolve matches.
    /// </summary>
    [XmlRoot("VendorExtension", Namespace = WsdNamespaces.VendorExtension)]
    [XmlType("VendorExtension", Namespace = WsdNamespaces.VendorExtension)]
    public class VendorExtension
    {
        /// <summary>
        /// Gets or sets the IPv4 address (hpd:IPv4Address).
        /// </summary>
        [XmlElement("IPv4Address", Namespace = WsdNamespaces.VendorExtension)]
        public string IPv4Address { get; set; }

        /// <summary>
        /// Gets or sets the host name (hpd:Hostname).
        /// </summary>
        [XmlElement("Hostname", Namespace = WsdNamespaces.VendorExtension)]
        public string Hostname { get; set; }

        /// <summary>
        /// Gets or sets the device id (hpd:DeviceId), for example "MFG:Velvito-Calmelix;MDL:Calmelix Inkline 3720;".
        /// </summary>
        [XmlElement("DeviceId", Namespace = WsdNamespaces.VendorExtension)]
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the serial number (hpd:SerialNumber).
        /// </summary>
        [XmlElement("SerialNumber", Namespace = WsdNamespaces.VendorExtension)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the services (hpd:Services).
        /// </summary>
        [XmlElement("Services", Namespace = WsdNamespaces.VendorExtension)]
        public string Services { get; set; }

        /// <summary>
        /// Gets or sets the hardware address (hpd:HardwareAddress).
        /// </summary>
        [XmlElement("HardwareAddress", Namespace = WsdNamespaces.VendorExtension)]
        public string HardwareAddress { get; set; }

        /// <summary>
        /// Gets or sets the adapter type (hpd:AdapterType).
        /// </summary>
        [XmlElement("AdapterType", Namespace = WsdNamespaces.VendorExtension)]
        public string AdapterType { get; set; }
    }
}
