namespace HP.Libs.WsdDiscovery.Serialization
{
    using System.Xml.Linq;
    using System.Xml.Serialization;

    using HP.WsdDiscovery.Serialization;

    /// <summary>
    /// A probe (wsd:Probe).
    /// </summary>
    [XmlType("ProbeType", Namespace = WsdNamespaces.Discovery)]
    public class ProbeType
    {
        /// <summary>
        /// Gets or sets the types searched for (wsd:Types), for example "wsdp:Device".
        /// </summary>
        [XmlElement("Types", Namespace = WsdNamespaces.Discovery)]
        public string Types { get; set; }
    }

    /// <summary>
    /// The probe matches of a reply (wsd:ProbeMatches).
    /// </summary>
    [XmlType("ProbeMatchesType", Namespace = WsdNamespaces.Discovery)]
    public class ProbeMatchesType
    {
        /// <summary>
        /// Gets or sets the matches (wsd:ProbeMatch).
        /// </summary>
        [XmlElement("ProbeMatch", Namespace = WsdNamespaces.Discovery)]
        public ProbeMatchType[] ProbeMatch { get; set; }
    }

    /// <summary>
    /// One probe match (wsd:ProbeMatch).
    /// </summary>
    [XmlType("ProbeMatchType", Namespace = WsdNamespaces.Discovery)]
    public class ProbeMatchType
    {
        /// <summary>
        /// Gets or sets the endpoint reference (wsa:EndpointReference).
        /// </summary>
        [XmlElement("EndpointReference", Namespace = WsdNamespaces.Addressing)]
        public EndpointReferenceType EndpointReference { get; set; }

        /// <summary>
        /// Gets or sets the types (wsd:Types), for example "wsdp:Device".
        /// </summary>
        [XmlElement("Types", Namespace = WsdNamespaces.Discovery)]
        public string Types { get; set; }

        /// <summary>
        /// Gets or sets the scopes (wsd:Scopes). Mapped so that it does not land in Any, where
        /// the vendor extension must come first.
        /// </summary>
        [XmlElement("Scopes", Namespace = WsdNamespaces.Discovery)]
        public string Scopes { get; set; }

        /// <summary>
        /// Gets or sets the transport addresses (wsd:XAddrs), separated by spaces.
        /// </summary>
        [XmlElement("XAddrs", Namespace = WsdNamespaces.Discovery)]
        public string XAddrs { get; set; }

        /// <summary>
        /// Gets or sets the metadata version (wsd:MetadataVersion). Mapped so that it does not
        /// land in Any, where the vendor extension must come first.
        /// </summary>
        [XmlElement("MetadataVersion", Namespace = WsdNamespaces.Discovery)]
        public string MetadataVersion { get; set; }

        /// <summary>
        /// Gets or sets the elements not mapped above, such as hpd:VendorExtension.
        /// </summary>
        [XmlAnyElement]
        public XElement[] Any { get; set; }
    }

    /// <summary>
    /// A resolve (wsd:Resolve).
    /// </summary>
    [XmlType("ResolveType", Namespace = WsdNamespaces.Discovery)]
    public class ResolveType
    {
        /// <summary>
        /// Gets or sets the endpoint to resolve (wsa:EndpointReference).
        /// </summary>
        [XmlElement("EndpointReference", Namespace = WsdNamespaces.Addressing)]
        public EndpointReferenceType EndpointReference { get; set; }
    }

    /// <summary>
    /// The resolve matches of a reply (wsd:ResolveMatches).
    /// </summary>
    [XmlType("ResolveMatchesType", Namespace = WsdNamespaces.Discovery)]
    public class ResolveMatchesType
    {
        /// <summary>
        /// Gets or sets the match (wsd:ResolveMatch).
        /// </summary>
        [XmlElement("ResolveMatch", Namespace = WsdNamespaces.Discovery)]
        public ResolveMatchType ResolveMatch { get; set; }
    }

    /// <summary>
    /// The resolve match (wsd:ResolveMatch); it holds the same elements as a probe match.
    /// </summary>
    [XmlType("ResolveMatchType", Namespace = WsdNamespaces.Discovery)]
    public class ResolveMatchType : ProbeMatchType
    {
    }

    /// <summary>
    /// An endpoint reference (wsa:EndpointReference).
    /// </summary>
    [XmlType("EndpointReferenceType", Namespace = WsdNamespaces.Addressing)]
    public class EndpointReferenceType
    {
        /// <summary>
        /// Gets or sets the address (wsa:Address).
        /// </summary>
        [XmlElement("Address", Namespace = WsdNamespaces.Addressing)]
        public AttributedURI Address { get; set; }
    }

    /// <summary>
    /// A URI element value, for example wsa:Address.
    /// </summary>
    [XmlType("AttributedURI", Namespace = WsdNamespaces.Addressing)]
    public class AttributedURI
    {
        /// <summary>
        /// Gets or sets the URI text.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }
}
