/*
 * Works out which Windows printer port belongs to a print queue, and reads the names and addresses
 * of USB, WSD and TCP/IP ports from the registry. FindMatchingPrinterPort is the main path. It
 * first uses the port named in the queue's PnP device instance id. Failing that, it looks for
 * TCP/IP ports whose names carry a five-character MD5 tag of the queue name or hardware id, then
 * for WSD ports whose registry friendly name fits the queue, and last for the queue's own TCP/IP
 * port when the device reports a matching model. A WSD port is mapped to a TCP/IP twin through the
 * host name and IPv4 address read from WSD registry entries keyed by container id.
 * GetIpOrHostNameForCreatePort builds new IPH_, IP6_ or IP4_ port names with the same hash tags,
 * so the hash search can find ports created that way later.
 */
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    internal static class PortUtil
    {
        /// <summary>
        /// Takes the port name from the queue's device instance id. Ids starting with "USB" yield
        /// their fourth '&amp;'-separated piece, so "A&amp;B&amp;C&amp;D" gives "D". Other ids
        /// yield their third '\'-separated piece, so "X\Y\WSD-z" gives "WSD-z". A null or empty
        /// printer name, or an empty id, returns an empty string.
        /// </summary>
        internal static string GetPortNameFromPnpDeviceInstanceId(string strPrinterName)
        {
            LoggerUtil.LogEntry($"strPrinterName={strPrinterName}");
            string portName = string.Empty;
            if (string.IsNullOrEmpty(strPrinterName))
            {
                LoggerUtil.LogInfo("Printer name not specified.");
                return portName;
            }

            try
            {
                string deviceInstanceId = CommonUtil.GetDeviceInstanceId(strPrinterName);
                LoggerUtil.LogInfo($"Fetch Device Instance Id, deviceInstanceId={deviceInstanceId}");
                if (!string.IsNullOrEmpty(deviceInstanceId))
                {
                    if (deviceInstanceId.StartsWith("USB"))
                    {
                        portName = deviceInstanceId.Split('&')[3];
                    }
                    else
                    {
                        // An id with too few pieces makes the indexer throw
                        // IndexOutOfRangeException; the catch below turns that into an empty port
                        // name.
                        portName = deviceInstanceId.Split('\\')[2];
                    }
                }
            }
            catch (Exception ex)
            {
                portName = string.Empty;
                LoggerUtil.LogException(ex);
            }

            LoggerUtil.LogExit($"portName={portName}");
            return portName;
        }

        /// <summary>
        /// Reads the full friendly name, host part included, because the exact-equality test
        /// against the queue name needs the whole registry text. If that fails, the port still
        /// matches when the driver name contains the model number taken from the friendly name.
        /// </summary>
        private static bool IsWsdPortMatchingWithPrintQueueData(PrintQueue queueData, string portName)
        {
            LoggerUtil.LogEntry($"QueueName={queueData.QueueName}, portName={portName}");
            string portFriendlyName = ReadWsdPortFriendlyName(portName, false);
            if (queueData.QueueName.Equals(portFriendlyName))
            {
                LoggerUtil.LogInfo("Queue name matches with friendly name.");
                return true;
            }

            string portModelNumber = CommonUtil.ExtractModelNumber(portFriendlyName, false, false);
            // The empty check matters because string.Contains with an empty argument is always
            // true, so an empty model number would match every driver.
            if (!string.IsNullOrEmpty(portModelNumber) &&
                queueData.DriverName.Contains(portModelNumber))
            {
                LoggerUtil.LogInfo("Driver name matches with WSD port friendly name.");
                return true;
            }

            LoggerUtil.LogInfo("No WSD port match found with print queue data.");
            return false;
        }

        /// <summary>
        /// A plain substring test of the port name. An empty hash, which is what callers hold after
        /// GetMd5Hash failed, is rejected up front because Contains("") would otherwise match every
        /// port.
        /// </summary>
        private static bool IsPrintQueueDataHashInPortName(string hashCodeHexString, string portName)
        {
            if (!string.IsNullOrEmpty(hashCodeHexString) &&
                portName.Contains(hashCodeHexString))
            {
                LoggerUtil.LogInfo("Hashcode & Hardware Id present in print queue name.");
                return true;
            }
            else
            {
                LoggerUtil.LogInfo("Hashcode & Hardware Id not in print queue name.");
                return false;
            }
        }

        /// <summary>
        /// The test is case-sensitive: string.Contains compares ordinally, so the Dxp model number
        /// must appear in the friendly name with the same casing.
        /// </summary>
        private static bool IsWsdPortMatchingWithDxpModelName(PrintQueue queueData, string wsdPortName)
        {
            // An empty DxpModelNumber, as on a queue that is not Dxp, matches no port.
            if (!string.IsNullOrEmpty(queueData.DxpModelNumber) &&
                ReadWsdPortFriendlyName(wsdPortName, false).Contains(queueData.DxpModelNumber))
            {
                LoggerUtil.LogInfo("Friendly name contains Dxp Model Number.");
                return true;
            }
            else
            {
                LoggerUtil.LogInfo("Dxp Model Number not in friendly name.");
                return false;
            }
        }

        /// <summary>
        /// Checks a model name reported by the device itself against the queue. The model number is
        /// extracted from it and looked for in the queue name, then the driver name, then
        /// DxpModelNumber; the first hit short-circuits the rest. A null or empty model name
        /// returns false before any extraction.
        /// </summary>
        internal static bool IsModelNameMatchingWithPrintQueueData(PrintQueue queueData, string modelName)
        {
            LoggerUtil.LogInfo($"QueueName={queueData.QueueName}, modelName={modelName}");
            if (string.IsNullOrEmpty(modelName))
            {
                return false;
            }

            string portModelNumber = CommonUtil.ExtractModelNumber(modelName, false, false);
            if (!string.IsNullOrEmpty(portModelNumber) &&
                (queueData.QueueName.Contains(portModelNumber) ||
                queueData.DriverName.Contains(portModelNumber) ||
                queueData.DxpModelNumber.Contains(portModelNumber)))
            {
                LoggerUtil.LogInfo("Model Number matching with queue data.");
                return true;
            }

            LoggerUtil.LogInfo("Model Number does not match with queue data.");
            return false;
        }

        /// <summary>
        /// All the tcp/ip ports in HPv7 are of IPH_, IP6_ or IP4_ form. An example of
        /// tcp/ip port in HPv7 is, IPH_DESKJETADVANTAGE_NW0_JU6GPQ/DA9FCC_10_182_44_83.
        /// An example of WSD port in HPv7 is, WSD-5020e59cc391401383ea000f8e1d90a8.
        /// </summary>
        /// <param name="wsdPortName">WSD Port name.</param>
        /// <returns></returns>
        internal static string FindMatchingTcpIpPrinterPort(string wsdPortName)
        {
            // Stays null unless one of the three searches hits, since List.Find returns null when
            // nothing matches.
            string matchingTcpIpPortName = null;

            // The host name is the first space-separated word of the WSD friendly name. The
            // address comes from the WSD LocationInformation value. Either one is empty when the
            // port's registry entries cannot be read.
            string wsdPortHostName = ReadHostNameFromWsdPort(wsdPortName);
            string wsdPortIpAddress = ReadWsdPortIPAddress(wsdPortName);

            // Fetched once, and the three prefix searches below run over the same list. Within
            // each prefix the first port in list order wins.
            List<string> tcpIpPortsList = PrintUtil.GetTcpIpPrinterPortsList();

            //Check host name containing tcp ports.
            matchingTcpIpPortName = tcpIpPortsList.Find(port => port.StartsWith("IPH_") && !string.IsNullOrEmpty(wsdPortHostName) && port.Contains(wsdPortHostName));
            if (!string.IsNullOrWhiteSpace(matchingTcpIpPortName))
            {
                LoggerUtil.LogInfo($"Tcp port matching with hostname, " +
                    $"wsdPortHostName={wsdPortHostName}, matchingPortName={matchingTcpIpPortName}");
                return matchingTcpIpPortName;
            }

            //Check Ipv6 containing tcp ports.
            matchingTcpIpPortName = tcpIpPortsList.Find(port => port.StartsWith("IP6_") && !string.IsNullOrEmpty(wsdPortHostName) && port.Contains(wsdPortHostName));
            if (!string.IsNullOrWhiteSpace(matchingTcpIpPortName))
            {
                LoggerUtil.LogInfo($"Tcp port matching with IPV6, " +
                    $"wsdPortHostName={wsdPortHostName}, matchingPortName={matchingTcpIpPortName}");
                return matchingTcpIpPortName;
            }

            //Check Ipv4 containing tcp ports.
            // An IP4_ port made by GetIpOrHostNameForCreatePort ends with the address's last octet.
            matchingTcpIpPortName = tcpIpPortsList.Find(port => port.StartsWith("IP4_") && port.Contains(wsdPortHostName) && port.EndsWith("_" + wsdPortIpAddress.Split('.').Last()));
            if (!string.IsNullOrWhiteSpace(matchingTcpIpPortName))
            {
                LoggerUtil.LogInfo($"Tcp port matching with IPV4, " +
                    $"wsdPortHostName={wsdPortHostName}, wsdPortIpAddress={wsdPortIpAddress}, matchingPortName={matchingTcpIpPortName}");
                return matchingTcpIpPortName;
            }

            // Reaching here means no prefix matched, so the value returned is null.
            return matchingTcpIpPortName;
        }

        //The available prefixes for tcp port names.
        private static string[] portPrefixes = new string[] { "IPH_", "IP6_", "IP4_"};

        /// <summary>
        /// Searches prefix by prefix in the fixed order IPH_, IP6_, IP4_. A hostname-based port is
        /// therefore chosen over an IPv6 or IPv4 one even when it appears later in the list. A null
        /// or empty list, or an empty hash, gives null.
        /// </summary>
        internal static string FindMatchingTcpIpPortFromQueueDataHash(List<string> tcpPortsList, string queueDataHash)
        {
            string matchingTcpIpPortName = null;
            if (tcpPortsList == null || tcpPortsList.Count == 0)
            {
                LoggerUtil.LogInfo("Tcp port list is null or empty.");
                return matchingTcpIpPortName;
            }

            foreach (string portPrefix in portPrefixes)
            {
                matchingTcpIpPortName = tcpPortsList.Find(port => port.StartsWith(portPrefix) && IsPrintQueueDataHashInPortName(queueDataHash, port));
                if (!string.IsNullOrWhiteSpace(matchingTcpIpPortName))
                {
                    break;
                }
            }

            LoggerUtil.LogInfo($"matchingPortName={matchingTcpIpPortName}");
            return matchingTcpIpPortName;
        }

        /// <summary>
        /// Looks for a TCP/IP port whose name contains the five-character hash of the queue name.
        /// Only when none is found does it try the hash of the queue's hardware id. One MD5
        /// instance serves both hashes and is disposed when the method returns.
        /// </summary>
        internal static string FindMatchingTcpIpPrinterPortFromQueueData(PrintQueue queueData)
        {
            LoggerUtil.LogEntry($"QueueName={queueData.QueueName}");
            string matchingTcpIpPortName = null;

            string queueDataHash = string.Empty;
            using MD5 md5Hash = MD5.Create();
            try
            {
                // If hashing throws, queueDataHash stays empty, and the hash search then returns
                // null instead of matching every port.
                queueDataHash = GetMd5Hash(md5Hash, queueData.QueueName);
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex);
            }

            // Fetched once so both hash searches look at the same port list.
            List<string> tcpIpPortsList = PrintUtil.GetTcpIpPrinterPortsList();

            // Check hash of print queue name matching with tcp port.
            matchingTcpIpPortName = FindMatchingTcpIpPortFromQueueDataHash(tcpIpPortsList, queueDataHash);

            // If matching tcp port is not found
            // Then check for hash of print queue HardwareId matching with tcp port.
            if (string.IsNullOrEmpty(matchingTcpIpPortName))
            {
                string queueDataHwIdHash = string.Empty;
                try
                {
                    // A null hardware id makes Encoding.UTF8.GetBytes throw ArgumentNullException;
                    // the catch leaves the hash empty, so this second search finds nothing.
                    queueDataHwIdHash = GetMd5Hash(md5Hash, CommonUtil.GetHardwareId(queueData.QueueName));
                }
                catch (Exception ex)
                {
                    LoggerUtil.LogException(ex);
                }

                matchingTcpIpPortName = FindMatchingTcpIpPortFromQueueDataHash(tcpIpPortsList, queueDataHwIdHash);
            }

            LoggerUtil.LogExit();
            return matchingTcpIpPortName;
        }

        /// <summary>
        /// Reachability depends on the port type. A port whose name starts with "USB" counts as
        /// reachable when device discovery returns a matching USB device. Any other port is pinged
        /// at the queue's stored IP address.
        /// </summary>
        internal static bool CheckPrinterConnection(DiagnosticsData diagnosticData)
        {
            bool deviceReachable = false;

            LoggerUtil.LogEntry();

            if (diagnosticData.PrintQueueData.PortName.StartsWith("USB"))
            {
                DeviceDiscoveryUtil deviceDiscover = new DeviceDiscoveryUtil();
                // Check if net or usb device matching
                if (deviceDiscover.DiscoverMatchingUsbDevice(diagnosticData) != null)
                {
                    deviceReachable = true;
                }
            }
            else
            {
                LoggerUtil.LogInfo($"Pinging the device. IpAddress={diagnosticData.PrintQueueData.IpAddress}");
                if (HttpUtil.Ping(diagnosticData.PrintQueueData.IpAddress))
                {
                    deviceReachable = true;
                }
            }

            LoggerUtil.LogInfo($"Method Exit. deviceReachable={deviceReachable}");
            return deviceReachable;
        }

        /// <summary>
        /// Resolves the queue's real port in a fixed order of precedence. A PnP-derived USB port is
        /// returned as is, and a PnP-derived WSD port is swapped for its TCP/IP twin if one exists.
        /// With no PnP port, it tries the hash-tagged TCP/IP ports, then WSD ports matching the
        /// queue data, then WSD ports matching the Dxp model, then the queue's own TCP/IP port
        /// verified against the device's model. A PnP port with any other prefix skips all
        /// fallbacks, and the result is empty.
        /// </summary>
        internal static string FindMatchingPrinterPort(DiagnosticsData diagnosticData)
        {
            string matchingPortName = string.Empty;
            string pnpDataPortName = string.Empty;

            PrintQueue queueData = diagnosticData.PrintQueueData;

            LoggerUtil.LogEntry();

            pnpDataPortName = GetPortNameFromPnpDeviceInstanceId(queueData.QueueName);
            LoggerUtil.LogInfo($"pnpDataPortName={pnpDataPortName}");
            if (!string.IsNullOrEmpty(pnpDataPortName))
            {
                //piota-5688, printer can be shared and queue can be from remote lpt port.
                if (pnpDataPortName.StartsWith("USB"))
                {
                    matchingPortName = pnpDataPortName;
                    LoggerUtil.LogInfo($"USB case: matchingPortName={matchingPortName}");
                    return matchingPortName;
                }
                else if (pnpDataPortName.StartsWith("WSD-"))
                {
                    matchingPortName = pnpDataPortName;
                    LoggerUtil.LogInfo($"WSD case: matchingPortName={matchingPortName}");

                    var matchingTcpIpPort = FindMatchingTcpIpPrinterPort(pnpDataPortName);
                    LoggerUtil.LogInfo($"Matching TCP/IP Port, matchingTcpIpPort={matchingTcpIpPort}");
                    // FindMatchingTcpIpPrinterPort returns null when no TCP/IP twin exists, so the
                    // WSD port name is kept in that case.
                    matchingPortName = matchingTcpIpPort ?? matchingPortName;
                    return matchingPortName;
                }
            }
            else
            {

                //Check if printer port is TCP/IP port.
                var matchingTcpIpPort = FindMatchingTcpIpPrinterPortFromQueueData(queueData);
                LoggerUtil.LogInfo($"Check if any of the available TCP port matches. matchingTcpIpPort={matchingTcpIpPort}");
                // The hash search returns null, never an empty string, when nothing matches, so a
                // null check is enough here.
                if (matchingTcpIpPort != null)
                {
                    matchingPortName = matchingTcpIpPort;
                    return matchingPortName;
                }

                //Check if printer port is WSD.
                List<string> wsdPortsList = PrintUtil.GetWsdPrinterPortsList();
                LoggerUtil.LogInfo($"Check if any of the available WSD port matches with print queue.");
                // A null WSD port list is treated as empty, so both WSD passes are simply skipped.
                foreach (string wsdPortName in wsdPortsList ?? Enumerable.Empty<string>())
                {
                    if (IsWsdPortMatchingWithPrintQueueData(queueData, wsdPortName))
                    {
                        matchingTcpIpPort = FindMatchingTcpIpPrinterPort(wsdPortName);
                        // On a WSD match with no TCP/IP twin, the WSD port itself is returned.
                        matchingPortName = matchingTcpIpPort ?? wsdPortName;
                        return matchingPortName;
                    }
                }

                LoggerUtil.LogInfo($"Check if any available WSD port matches with Dxp model name.");
                // This second pass over the same list runs only when no port matched on queue name
                // or driver. Such a match therefore takes precedence over a Dxp model match, even
                // on a port earlier in the list.
                foreach (string wsdPortName in wsdPortsList ?? Enumerable.Empty<string>())
                {
                    if (IsWsdPortMatchingWithDxpModelName(queueData, wsdPortName))
                    {
                        matchingTcpIpPort = FindMatchingTcpIpPrinterPort(wsdPortName);
                        matchingPortName = matchingTcpIpPort ?? wsdPortName;
                        return matchingPortName;
                    }
                }

                //Check if a port exist with same name but different ip address
                if (IsTcpIpPrinterPort(queueData.PortName) &&
                        !string.IsNullOrEmpty(queueData.IpAddress))
                {
                    // Asks the device at the queue's IP address for its model. The queue keeps its
                    // existing TCP/IP port only if that model fits the queue's name, driver or Dxp
                    // model.
                    string modelNameFromDevice = XmlUtil.ReadModelNameFromDevice(queueData.IpAddress);
                    if (IsModelNameMatchingWithPrintQueueData(queueData, modelNameFromDevice))
                    {
                        return queueData.PortName;
                    }
                }
            }

            // Reaching here means nothing matched, and the empty string set at the start is
            // returned.
            LoggerUtil.LogExit();
            return matchingPortName;
        }

        /// <summary>
        /// Read Friendly name from regiistry of the WSD port.
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="excludeHostName"></param>
        /// <returns>WSD port friendly name</returns>
        internal static string ReadWsdPortFriendlyName(string portName, bool excludeHostName = true)
        {
            // Resolves the port's container id and reads FriendlyName under the DAFWSDProvider key
            // named "urn:uuid:" plus that id. If the read or trimming throws, it retries with the
            // "uuid:" form of the key. With excludeHostName, only the text inside the first
            // parentheses is kept: "host (Model X)" splits into "host ", "Model X" and "", and
            // element 1 is "Model X".
            LoggerUtil.LogEntry($"portName={portName}");
            string friendlyName = string.Empty;
            string wsdPortContainerId = GetWsdPortContainerId(portName);
            if (string.IsNullOrEmpty(wsdPortContainerId))
            {
                return friendlyName;
            }

            string friendlyNameRegKeyPath = $@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\SWD\DAFWSDProvider\urn:uuid:{wsdPortContainerId}";

            try
            {
                friendlyName = RegistryUtil.GetRegistryValue(friendlyNameRegKeyPath, "FriendlyName");
                if (excludeHostName)
                {
                    // A friendly name without '(' splits into one element, so index 1 throws and
                    // the second registry path is tried.
                    friendlyName = friendlyName.Split(new char[] { '(', ')' })[1];
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex);
                friendlyNameRegKeyPath = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\SWD\DAFWSDProvider\uuid:" + wsdPortContainerId;
                try
                {
                    friendlyName = RegistryUtil.GetRegistryValue(friendlyNameRegKeyPath, "FriendlyName");
                    if (excludeHostName)
                    {
                        friendlyName = friendlyName.Split(new char[] { '(', ')' })[1];
                    }
                }
                catch (Exception)
                {
                    // Both attempts failing leaves an empty friendly name. The exception logged is
                    // the one from the first attempt.
                    friendlyName = string.Empty;
                    LoggerUtil.LogException(ex);
                }
            }

            LoggerUtil.LogExit($"friendlyName={friendlyName}");
            return friendlyName;
        }

        /// <summary>
        /// Read Container ID from the registry of the WSD port.
        /// </summary>
        /// <param name="portName"></param>
        /// <returns></returns>
        internal static string GetWsdPortContainerId(string portName)
        {
            // Only names starting with "WSD-" are looked up, under the PRINTENUM key of that name;
            // anything else returns an empty string. The ContainerID value has its braces removed:
            // "{abc}" splits into "", "abc" and "", giving "abc".
            LoggerUtil.LogEntry($"portName={portName}");
            string containerID = string.Empty;
            if (string.IsNullOrEmpty(portName) || !portName.StartsWith("WSD-"))
            {
                return containerID;
            }

            string containerIdRegKeyPath = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\SWD\PRINTENUM\" + portName;

            try
            {
                containerID = RegistryUtil.GetRegistryValue(containerIdRegKeyPath, "ContainerID");
                // A value without braces splits into one element, so index 1 throws and the catch
                // returns an empty id.
                containerID = containerID.Split(new char[] { '{', '}' })[1];
            }
            catch (Exception ex)
            {
                containerID = string.Empty;
                LoggerUtil.LogException(ex);
            }

            LoggerUtil.LogExit($"containerID={containerID}");
            return containerID;
        }

        /// <summary>
        /// Sends each port type to its own reader. Names containing "USB" anywhere, and names that
        /// are neither WSD nor a known TCP/IP port, return an empty string.
        /// </summary>
        internal static string ReadPrinterPortIpAddress(string portName)
        {
            LoggerUtil.LogEntry($"portName={portName}");
            string ipAddress = string.Empty;

            if (string.IsNullOrEmpty(portName) ||
                portName.Contains("USB"))
            {
                return ipAddress;
            }

            if (portName.StartsWith("WSD-"))
            {
                return ReadWsdPortIPAddress(portName);
            }
            else if (IsTcpIpPrinterPort(portName))
            {
                return ReadTcpIpPortIpAddress(portName);
            }

            LoggerUtil.LogExit($"ipAddress={ipAddress}");
            return ipAddress;
        }

        // The address is present in the tcp/ip port subkey of registry.
        internal static string ReadTcpIpPortIpAddress(string portName)
        {
            LoggerUtil.LogEntry($"portName={portName}");
            string ipAddress = string.Empty;
            string regKeyPath = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Print\Monitors\Standard TCP/IP Port\Ports\" + portName;

            // This read is not wrapped in try, so a registry failure here reaches the caller. A
            // value containing ':' is treated as IPv6 and passed to CommonUtil for formatting.
            ipAddress = RegistryUtil.GetRegistryValue(regKeyPath, "HostName");
            if (ipAddress.Contains(':'))
            {
                ipAddress = CommonUtil.GetFormattedIpv6Address(ipAddress);
            }

            LoggerUtil.LogExit($"ipAddress={ipAddress}");
            return ipAddress;
        }

        /// <summary>
        /// ReadWsdPortIPAddress read IP address from registry key
        /// [HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\SWD\DAFWSDProvider\urn:uuid:5020f739-f166-451f-8f46-c39d8c881902{ContainerID from pnpDeviceId}]"LocationInformation"
        /// </summary>
        /// <param name="portName"></param>
        /// <returns>WSD port IP address.</returns>
        internal static string ReadWsdPortIPAddress(string portName)
        {
            // Finds the WSD port's container id, then reads LocationInformation under the
            // DAFWSDProvider "urn:uuid:" key. It returns an empty string when there is no
            // container id or the read or parse fails.
            LoggerUtil.LogEntry($"portName={portName}");
            string ipAddress = string.Empty;
            string containerID = GetWsdPortContainerId(portName);
            if (string.IsNullOrEmpty(containerID))
            {
                return ipAddress;
            }

            string wsdRegKeyPath = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\SWD\DAFWSDProvider\urn:uuid:" + containerID;

            try
            {
                string locationInfo = RegistryUtil.GetRegistryValue(wsdRegKeyPath, "LocationInformation");

                if (locationInfo.Contains("["))
                {
                    // A '[' marks a bracketed IPv6 host in the URL, which CommonUtil formats.
                    ipAddress = CommonUtil.GetFormattedIpv6Address(locationInfo);
                }
                else
                {
                    // locationInfo shows like this
                    // http://192.168.0.147:3910/wsd/ref_device_declaration.xml
                    var seperators = new char[] { '/', ':' };
                    ipAddress = locationInfo.Split(seperators)[3];
                }
            }
            catch (Exception ex)
            {
                ipAddress = string.Empty;
                LoggerUtil.LogException(ex);
            }

            LoggerUtil.LogExit($"ipAddress={ipAddress}");
            return ipAddress;
        }

        /// <summary>
        /// Returns the first space-separated word of the full friendly name. An empty friendly name
        /// splits into a single empty element, so the result is empty.
        /// </summary>
        internal static string ReadHostNameFromWsdPort(string wsdPortName)
        {
            LoggerUtil.LogEntry($"wsdPortName={wsdPortName}");
            string hostName = string.Empty;

            string friendlyName = ReadWsdPortFriendlyName(wsdPortName, false);
            try
            {
                hostName = friendlyName.Split(new char[] { ' ' })[0];
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex);
            }

            LoggerUtil.LogExit($"hostName={hostName}");
            return hostName;
        }

        /// <summary>
        /// Names containing "USB" or starting with "WSD-" are rejected without reading the port
        /// list. Anything else counts as TCP/IP only if it equals an entry in the list exactly,
        /// case included. A null list gives false.
        /// </summary>
        internal static bool IsTcpIpPrinterPort(string portName)
        {
            LoggerUtil.LogEntry($"portName={portName}");
            bool isTcpIpPort = false;

            if (string.IsNullOrEmpty(portName) ||
                portName.Contains("USB") ||
                portName.StartsWith("WSD-"))
            {
                return isTcpIpPort;
            }

            List<string> tcpPortsList = PrintUtil.GetTcpIpPrinterPortsList();
            if (tcpPortsList != null)
            {
                foreach (string port in tcpPortsList)
                {
                    if (port.Equals(portName))
                    {
                        isTcpIpPort = true;
                        break;
                    }
                }
            }

            LoggerUtil.LogExit($"isTcpIpPort={isTcpIpPort}");
            return isTcpIpPort;
        }

        /// <summary>
        /// Chooses the address for a new TCP/IP port and builds its name, returned through
        /// PortName. The host name is tried first, with a ping. Next comes an address containing
        /// ':', then a link-local IPv6 address derived from the IPv4 one that answers a ping. The
        /// IPv4 address is the fallback. The name embeds the same queue-name and hardware-id hash
        /// tags that FindMatchingTcpIpPortFromQueueDataHash looks for.
        /// </summary>
        internal static string GetIpOrHostNameForCreatePort(DiagnosticsData diagnosticsData, string modelName, out string PortName)
        {
            LoggerUtil.LogEntry($"modelName={modelName}");
            string queueName = diagnosticsData.PrintQueueData.QueueName;
            string deviceIpAddress = diagnosticsData.RealDeviceData.IpAddress;
            string deviceHostName = diagnosticsData.RealDeviceData.HostName;
            string deviceModelNumber = CommonUtil.ExtractModelNumber(modelName, false, false);
            string portNameHashCode = "";
            string portNameHwIdHashCode = "";

            using MD5 md5Hash = MD5.Create();
            try
            {
                //hasing of printer queue name
                portNameHashCode = GetMd5Hash(md5Hash, queueName);
                // Both hashes share one try, so if the hardware-id hash throws, the queue-name
                // hash is kept and the hardware-id part stays empty.
                portNameHwIdHashCode = GetMd5Hash(md5Hash, CommonUtil.GetHardwareId(queueName));
            }
            catch (Exception ex)
            {
                LoggerUtil.LogException(ex);
            }

            // For model "M1", host "h" and hashes "ABCDE" and "12345", this gives
            // "M1_h_ABCDE_12345". The prefix chosen below is added in front of it.
            string commonPartOfName = deviceModelNumber + "_" + deviceHostName + "_" + portNameHashCode + "_" + portNameHwIdHashCode;

            // Check for Hostname
            if (HttpUtil.Ping(deviceHostName, 3))
            {
                PortName = "IPH_" + commonPartOfName;
                return deviceHostName;
            }

            // Check for IPv6
            if (deviceIpAddress.Contains(":"))
            {
                PortName = "IP6_" + commonPartOfName;
                return deviceIpAddress;
            }

            // This was done when user queue with IPv6, after unaccoc port was not created because
            // lock state was not there to check after we have lock we extract IPv6
            string IPv6Formatted = XmlUtil.GetIpV6LinkLocalAddress(deviceIpAddress);
            // Used only when it is non-empty and answers a ping; otherwise the IPv4 naming below
            // applies.
            if (!string.IsNullOrEmpty(IPv6Formatted) && HttpUtil.Ping(IPv6Formatted, 2))
            {
                PortName = "IP6_" + commonPartOfName;
                return IPv6Formatted;
            }

            // Defaults to IPv4
            try
            {
                // To have unquie name in case of multifunction printer
                PortName = "IP4_" + commonPartOfName + "_" + deviceIpAddress.Split(new char[] { '.' })[3];
            }
            catch (Exception ex)
            {
                // An address with fewer than four dot-separated parts makes index 3 throw, so the
                // port is named without the octet suffix.
                PortName = "IP4_" + commonPartOfName;
                LoggerUtil.LogException(ex);
            }

            LoggerUtil.LogExit($"deviceIpAddress={deviceIpAddress}");
            return deviceIpAddress;
        }

        /// <summary>
        /// Stores the found device in the diagnostics data and records the online check as passed,
        /// with the device's model and IP. It then builds the port name and address, and creates
        /// the port only when no existing TCP/IP port has that name, ignoring case. newPortName is
        /// set even when no port is created, including when the port list is null.
        /// </summary>
        internal static void UpdateDeviceDataAndCreatePort(Issue issue, Device device, 
            DiagnosticsData diagnosticsData, out string newPortName)
        {
            LoggerUtil.LogEntry();
            diagnosticsData.UpdateDeviceData(device);
            string fixActionMessage = Messages.ActionMessages[FixActionId.CheckDeviceOnline];
            fixActionMessage += " (Result: Found device " + device.WsdModelName
                            + " with IP " + device.IpAddress + ")";
            issue.UpdateFixResultInfo(true, FixActionId.CheckDeviceOnline, fixActionMessage);
            string ipAddressOrHostName = GetIpOrHostNameForCreatePort(diagnosticsData, device.WsdModelName, out newPortName);
            List<string> printerTcpPortsList = PrintUtil.GetTcpIpPrinterPortsList();
            if (printerTcpPortsList != null && !printerTcpPortsList.Contains(newPortName, StringComparer.OrdinalIgnoreCase))
            {
                // The creation result, success or failure, is recorded as the outcome of the
                // create-port action.
                bool isTcpIpPortCreated = PrintUtil.CreateTcpIpPort(newPortName, ipAddressOrHostName);
                fixActionMessage = Messages.ActionMessages[FixActionId.CreateTcpIpPort] +
                                   " (Result: Created " + newPortName + " port)";
                issue.UpdateFixResultInfo(isTcpIpPortCreated, FixActionId.CreateTcpIpPort, fixActionMessage);
            }
            LoggerUtil.LogExit();
        }

        /// <summary>
        /// Returns the first five hex digits of the MD5 digest of the UTF-8 input, in upper case. A
        /// digest starting with bytes 0x0A, 0xBC, 0x12 becomes "0abc12…", is cut to "0abc1", and
        /// returned as "0ABC1". A null input throws ArgumentNullException from GetBytes, which
        /// every caller in this class catches.
        /// </summary>
        internal static string GetMd5Hash(MD5 md5Hash, string input)
        {
            LoggerUtil.LogEntry($"inputString={input}");

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" pads each byte to two lower-case digits, so the 16-byte digest always
                // yields 32 characters and the five-character cut below cannot run short.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            string retString = sBuilder.ToString();

            // alpha numaric only.
            retString = Regex.Replace(retString, "[^ a-zA-Z0-9]", "");

            // Get Five character hash.
            retString = retString.Substring(0, 5);

            // convert to upper case.
            retString = retString.ToUpper();
            LoggerUtil.LogExit($"hashedString={retString}");
            return retString;
        }
    }
}
