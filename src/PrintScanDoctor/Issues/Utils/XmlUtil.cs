/*
 * Queries a network device over HTTP for XML documents and extracts its model name, serial number,
 * IPv6 link-local address and the IP addresses of its wired and wireless adapters. Entry points
 * take the device's IP address, build URLs from it, fetch text with HttpUtil.ReadXmlData and parse
 * it with XElement. Private helpers walk the adapter list, then each adapter's protocol or
 * active-profile document. Element names are built by prefixing local names with namespace
 * constants in "{uri}" form. Failures are logged and turned into empty strings or null lists
 * rather than thrown.
 */
using Ixvevo.PrintScanDoctor.Issues.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Linq;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    class XmlUtil
    {
        /// <summary>
        /// In the {uri} form, dd + "Name" converts implicitly to an XName in that namespace. A
        /// local name with the wrong prefix matches nothing.
        /// </summary>
        private const String dd = "{http://www.hp.com/schemas/imaging/con/dictionaries/1.0/}";
        private const String io = "{http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30}";
        private const String map = "{http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27}";

        /// <summary>
        /// These strings are spliced into element names, so ipv4 yields dd + "IPv4" for the status
        /// and io + "IPv4Addresses" for the address list. eth0 and wifi0 are compared with
        /// lower-cased adapter names.
        /// </summary>
        private const String ipv4 = "IPv4";
        private const String ipv6 = "IPv6";
        private const String eth0 = "eth0";
        private const String wifi0 = "wifi0";
        private const String hardwareConfig = "HardwareConfig";
        private const String ethernet = "ethernet";
        private const String wifiEmbedded = "wifiEmbedded";
        private const String wifiAccessory = "wifiAccessory";

        /// <summary>
        /// The method reads the IPv6 link local address from the protocol URI of an adapter
        /// </summary>
        /// <param name="protocolURI"></param>
        /// <returns></returns>
        private static string ReadIpV6LinkLocalAddress(string protocolURI)
        {
            LoggerUtil.LogEntry("protocolURI=" + protocolURI, "ReadIpV6LinkLocalAddress");
            string ipV6Address = "";
            try
            {
                String xml = HttpUtil.ReadXmlData(protocolURI);
                XElement element = XElement.Parse(xml);

                // check whether the IP address is of the device
                String ipAddress = element.Descendants("{http://www.hp.com/schemas/imaging/con/dictionaries/1.0/}IPv4Address").First().Value;
                if (new Uri(protocolURI).Host == ipAddress)
                {
                    ipV6Address = CommonUtil.GetFormattedIpv6Address(element.Descendants("{http://www.hp.com/schemas/imaging/con/dictionaries/1.0/}IPv6Address").First().Value);
                }
            }
            catch (Exception ex)
            {
                // First() throws when either address element is missing. Catching here lets
                // GetIpV6LinkLocalAddress go on to its next adapter.
                ipV6Address = "";
                LoggerUtil.LogException(ex, "ReadIpV6LinkLocalAddress");
            }

            LoggerUtil.LogExit("ipV6Address=" + ipV6Address, "ReadIpV6LinkLocalAddress");
            return ipV6Address;
        }

        /// <summary>
        /// The method reads model name from LEDM device if it supports LEDM URI
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        internal static string ReadModelNameFromDevice(string ipAddress)
        {
            // Returns "" when ipAddress is empty, when HttpUtil.IsLedmUriSupported rejects the
            // ProductConfigDyn path, or when the fetch, parse or MakeAndModelBase lookup fails.
            // Otherwise it returns the first MakeAndModelBase value.
            LoggerUtil.LogEntry("ipAddress=" + ipAddress, "ReadModelNameFromDevice");

            String modelName = "";
            String productConfigDynUri = "/DevMgmt/ProductConfigDyn.xml";
            if (String.IsNullOrEmpty(ipAddress))
            {
                return modelName;
            }
            if (HttpUtil.IsLedmUriSupported(ipAddress, productConfigDynUri))
            {
                var queryUri = "http://" + ipAddress + productConfigDynUri;
                try
                {
                    String xml = HttpUtil.ReadXmlData(queryUri);
                    var el = XElement.Parse(xml);
                    modelName = el.Descendants("{http://www.hp.com/schemas/imaging/con/dictionaries/1.0/}" +
                    "MakeAndModelBase").First().Value;
                }
                catch (Exception ex)
                {
                    modelName = "";
                    LoggerUtil.LogException(ex, "ReadModelNameFromDevice");
                }
            }

            LoggerUtil.LogExit("modelName=" + modelName, "ReadModelNameFromDevice");
            return modelName;
        }

        internal static string ReadModelNumberFromDevice(string ipAddress)
        {
            // All device access goes through ReadModelNameFromDevice, so an unreachable device or
            // an unsupported path reaches ExtractModelNumber as an empty name.
            return CommonUtil.ExtractModelNumber(ReadModelNameFromDevice(ipAddress), false);
        }

        /// <summary>
        /// This method gets the IPv6 link local address from LEDM
        /// </summary>
        /// <param name="ipV4Address"></param>
        /// <returns></returns>
        internal static string GetIpV6LinkLocalAddress(string ipV4Address)
        {
            // Support is probed with the ProductConfigDyn path before the Adapters list is
            // fetched. If the probe fails, no further request is made and "" is returned.
            LoggerUtil.LogEntry("ipV4Address=" + ipV4Address, "GetIpV6LinkLocalAddress");
            string ipV6Address = "";

            if (String.IsNullOrEmpty(ipV4Address))
            {
                return ipV6Address;
            }
            try
            {
                var iomgmt_uri = "/DevMgmt/ProductConfigDyn.xml";
                if (HttpUtil.IsLedmUriSupported(ipV4Address, iomgmt_uri))
                {
                    var xml = HttpUtil.ReadXmlData("http://" + ipV4Address + "/IoMgmt/Adapters");
                    var el = XElement.Parse(xml);

                    foreach (XElement node in el.Descendants("{http://www.hp.com/schemas/imaging/con/dictionaries/1.0/}" + "ResourceURI"))
                    {
                        // Get only ethernet or wifi type
                        if (node.Value.Contains("Eth") || node.Value.Contains("Wifi"))
                        {
                            ipV6Address = ReadIpV6LinkLocalAddress("http://" + ipV4Address + node.Value + "/Protocols");
                            if (!String.IsNullOrEmpty(ipV6Address))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only from the Adapters fetch, parse or element lookup, since
                // ReadIpV6LinkLocalAddress catches its own errors; ipV6Address is still "" at that
                // point.
                LoggerUtil.LogException(ex, "GetIpV6LinkLocalAddress");
            }
            LoggerUtil.LogExit("ipV6Address=" + ipV6Address, "GetIpV6LinkLocalAddress");
            return ipV6Address;
        }

        /// <summary>
        /// This method gets the serial number from LEDM.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        internal static string ReadSerialNumberFromDevice(String ipAddress)
        {
            // Follows the same contract as ReadModelNameFromDevice: "" for an empty address, an
            // unsupported ProductConfigDyn path or any failure, otherwise the first SerialNumber
            // value.
            LoggerUtil.LogEntry("ipAddress=" + ipAddress, "ReadSerialNumberFromDevice");

            String serialNumber = string.Empty;
            String productConfigDynUri = "/DevMgmt/ProductConfigDyn.xml";

            if (String.IsNullOrEmpty(ipAddress))
            {
                return serialNumber;
            }

            if (HttpUtil.IsLedmUriSupported(ipAddress, productConfigDynUri))
            {
                var queryUri = "http://" + ipAddress + productConfigDynUri;
                try
                {
                    String xml = HttpUtil.ReadXmlData(queryUri);
                    var el = XElement.Parse(xml);
                    serialNumber = el.Descendants("{http://www.hp.com/schemas/imaging/con/dictionaries/1.0/}SerialNumber").First().Value;
                }
                catch (Exception ex)
                {
                    serialNumber = string.Empty;
                    LoggerUtil.LogException(ex, "ReadSerialNumberFromDevice");
                }
            }

            LoggerUtil.LogExit("serialNumber=" + serialNumber, "ReadSerialNumberFromDevice");
            return serialNumber;
        }

        /// <summary>
        /// Returns the parsed element, or null instead of throwing when the fetch or parse fails,
        /// which is why each caller checks for null.
        /// </summary>
        private static XElement ReadXmlData(String uri)
        {
            LoggerUtil.LogEntry("uri=" + uri, "ReadXmlData");
            XElement element = null;
            try
            {
                var xml = HttpUtil.ReadXmlData(uri);
                element = XElement.Parse(xml);
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex, "ReadXmlData");
            }
            LoggerUtil.LogExit(' ', "ReadXmlData");
            return element;
        }

        /// <summary>
        /// This method read IP Address from LEDM.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        internal static List<string> GetIPAddressesFromLEDM(String ipAddress)
        {
            // Returns null when ipAddress is empty or the Adapters document cannot be read.
            // Otherwise it returns a list that may be empty. Addresses keep adapter order, with
            // IPv4 before IPv6 within each element.
            LoggerUtil.LogEntry("ipAddress=" + ipAddress, "GetIPAddressesFromLEDM");

            List<string> ipAddressList = null;
            if (String.IsNullOrEmpty(ipAddress))
            {
                return ipAddressList;
            }

            try
            {
                var element = ReadXmlData("http://" + ipAddress + "/IoMgmt/Adapters");
                if (element != null)
                {
                    // Only direct Adapter children of the root element are examined.
                    var items =
                        from el in element.Elements(io + "Adapter")
                        select el;
                    ipAddressList = new List<string>();
                    if (items != null)
                    {
                        foreach (XElement el in items)
                        {
                            var resourceUri = ParseResourceUri(el);
                            if (!String.IsNullOrEmpty(resourceUri))
                            {
                                resourceUri = resourceUri + "/Protocols";
                                var ipAddresses = GetIPFromProtocol(ipAddress, resourceUri);
                                if (ipAddresses != null && ipAddresses.Count > 0)
                                {
                                    ipAddressList.AddRange(ipAddresses);
                                }
                            }
                        }
                    }
                    if (ipAddressList.Count == 0 && items != null)
                    {
                        foreach (XElement el in items)
                        {
                            var resourceUri = ParseResourceUri(el);
                            if (!String.IsNullOrEmpty(resourceUri))
                            {
                                resourceUri = resourceUri + "/Profiles/Active";
                                var ipAddresses = GetIPFromActiveProfiles(ipAddress, resourceUri);
                                if (ipAddresses != null && ipAddresses.Count > 0)
                                {
                                    ipAddressList.AddRange(ipAddresses);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ParseResourceUri has no catch, so an adapter lacking an expected element throws
                // into this handler. The scan stops there and the addresses gathered so far are
                // returned.
                LoggerUtil.LogException(ex, "GetIPAddressesFromLEDM");
            }

            LoggerUtil.LogExit(' ', "GetIPAddressesFromLEDM");
            return ipAddressList;
        }

        /// <summary>
        /// This method parses the resource URI from the LEDM adapter data. Method gets the URI of Ethernet or Wi-Fi.
        /// </summary>
        /// <param name="adapter"></param>
        /// <returns></returns>
        private static string ParseResourceUri(XElement adapter)
        {
            // An adapter qualifies when its HardwareConfig Name is eth0 or wifi0 ignoring case,
            // and its DeviceConnectivityPortType is "ethernet" ignoring case or exactly
            // "wifiEmbedded" or "wifiAccessory". Any other adapter yields "". A qualifying adapter
            // returns its first ResourceURI under ResourceNode/ResourceLink, to which callers
            // append "/Protocols" or "/Profiles/Active".
            LoggerUtil.LogEntry(' ', "ParseResourceUri");

            var resourceUri = string.Empty;
            // FirstOrDefault gives null when HardwareConfig has no Name, and reading Value then
            // throws NullReferenceException into the caller.
            String hwdName = adapter.Descendants(io + hardwareConfig).Descendants(dd + "Name").FirstOrDefault().Value;
            LoggerUtil.LogInfo("hwdName=" + hwdName, "ParseResourceUri");
            if (hwdName.ToLower().Equals(eth0) || hwdName.ToLower().Equals(wifi0))
            {
                var deviceConnectivityPortType = adapter.Descendants(io + hardwareConfig).Descendants(dd + "DeviceConnectivityPortType").FirstOrDefault().Value;
                LoggerUtil.LogInfo("DeviceConnectivityPortType=" + deviceConnectivityPortType, "ParseResourceUri");
                // Possible values for DeviceConnectivityPortType is ethernet, wifiEmbedded, wifiAccessory
                if (deviceConnectivityPortType.ToLower().Equals(ethernet) || deviceConnectivityPortType.Equals(wifiEmbedded) || deviceConnectivityPortType.Equals(wifiAccessory))
                {
                    resourceUri = adapter.Descendants(map + "ResourceNode").Descendants(map + "ResourceLink").Descendants(dd + "ResourceURI").FirstOrDefault().Value;
                    LoggerUtil.LogInfo("Uri for " + deviceConnectivityPortType + " type is resourceUri=" + resourceUri, "ParseResourceUri");
                }
            }

            LoggerUtil.LogExit(' ', "ParseResourceUri");
            return resourceUri;
        }

        /// <summary>
        /// This method gets the IP address from protocol
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        private static List<String> GetIPFromProtocol(String ipAddress, string uri)
        {
            // The list is null only when the protocol document could not be read. Otherwise it is
            // created before the loop and stays empty if no protocol has an enabled address type.
            LoggerUtil.LogEntry("ipAddress=" + ipAddress + ", uri=" + uri, "GetIPFromProtocol");

            List<string> ipAddressList = null;
            try
            {
                var element = ReadXmlData("http://" + ipAddress + uri);
                if (element != null)
                {
                    var protocols =
                        from el in element.Elements(io + "Protocol")
                        select el;

                    if (protocols != null)
                    {
                        ipAddressList = new List<string>();
                        // Each Protocol adds its IPv4 address before its IPv6 one, so a protocol
                        // with both enabled contributes [v4, v6] in that order.
                        foreach (XElement el in protocols)
                        {
                            ReadIpFromProtocolElement(el, ipAddressList, ipv4);
                            ReadIpFromProtocolElement(el, ipAddressList, ipv6);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex, "GetIPFromProtocol");
            }
            LoggerUtil.LogExit(' ', "GetIPFromProtocol");
            return ipAddressList;
        }

        /// <summary>
        /// This method gets the IP address from active profiles
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        private static List<String> GetIPFromActiveProfiles(String ipAddress, string uri)
        {
            // Has the same shape and null rules as GetIPFromProtocol but reads NetworkProfile
            // elements, whose layout ReadIpFromProfileElement handles.
            LoggerUtil.LogEntry("ipAddress=" + ipAddress + ", uri=" + uri, "GetIPFromActiveProfiles");

            List<string> ipAddressList = null;
            try
            {
                var element = ReadXmlData("http://" + ipAddress + uri);
                if (element != null)
                {
                    var protocols =
                        from el in element.Elements(io + "NetworkProfile")
                        select el;
                    if (protocols != null)
                    {
                        ipAddressList = new List<string>();
                        foreach (XElement el in protocols)
                        {
                            ReadIpFromProfileElement(el, ipAddressList, ipv4);
                            ReadIpFromProfileElement(el, ipAddressList, ipv6);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex, "GetIPFromActiveProfiles");
            }
            LoggerUtil.LogExit(' ', "GetIPFromActiveProfiles");
            return ipAddressList;
        }

        /// <summary>
        /// This method gets the IP address from protocol element
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="ipList"></param>
        /// <param name="ipType"></param>
        private static void ReadIpFromProtocolElement(XElement xElement, List<string> ipList, string ipType)
        {
            // Appends at most one address per call: the first ipType address under Addresses, and
            // only when the first status element for that type reads "enabled". A missing status
            // or address makes Value throw on null. The catch logs it and leaves ipList unchanged,
            // so the other type and later elements are still read.
            LoggerUtil.LogEntry("ipType=" + ipType, "ReadIpFromProtocolElement");

            try
            {
                // Read the address if the type is enabled
                var status = xElement.Descendants(dd + ipType).FirstOrDefault().Value;
                // The comparison is case-sensitive, so "Enabled" or "disabled" both skip this
                // type.
                if ("enabled" == status)
                {
                    var items =
                        from el in xElement.Elements(io + "Addresses").Elements(io + ipType + "Addresses").Elements(io + ipType + "Address")
                        select el;

                    ipList.Add(items.Descendants(dd + ipType + "Address").FirstOrDefault().Value);
                    LoggerUtil.LogInfo(string.Format("Retrieved IP from protocol element is, ipAddress={0}", items), "ReadIpFromProtocolElement");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex, "ReadIpFromProtocolElement");
            }
            LoggerUtil.LogExit(' ', "ReadIpFromProtocolElement");
        }

        /// <summary>
        /// This method gets the IP address from profile element
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="ipList"></param>
        /// <param name="ipType"></param>
        private static void ReadIpFromProfileElement(XElement xElement, List<string> ipList, string ipType)
        {
            // Reads from the io ipType + "Network" child, such as IPv4Network holding a dd IPv4
            // status and a dd IPAddress. Both types use the same IPAddress name, and a missing
            // element throws, is caught and leaves ipList unchanged.
            LoggerUtil.LogEntry("ipType=" + ipType, "ReadIpFromProfileElement");
            try
            {
                // Read the address if the type is enabled
                var status = xElement.Descendants(io + ipType + "Network").Descendants(dd + ipType).FirstOrDefault().Value;
                if ("enabled" == status)
                {
                    var items =
                        from el in xElement.Elements(io + ipType + "Network")
                        select el;

                    ipList.Add(items.Descendants(dd + "IPAddress").FirstOrDefault().Value);
                    LoggerUtil.LogInfo(string.Format("Retrieved IP from profile element is, ipAddress={0}", items), "ReadIpFromProfileElement");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex, "ReadIpFromProfileElement");
            }
            LoggerUtil.LogExit(' ', "ReadIpFromProfileElement");
        }
    }
}
