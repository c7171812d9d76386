// Stand-in for the Windows machine behind the extension endpoint: its services, print queues,
// printer ports, device manager nodes and network printers, loaded from a JSON machine file and
// kept in memory while the host runs.
//
// Machine file (JSON object; names match case-insensitively; a missing number is 0, a missing
// list empty):
//   "services": [ { "name": "Spooler", "status": 4 (running) | 1 (stopped),
//                   "startupType": 2 (automatic) | 3 (manual) | 4 (disabled) } ]
//   "queues":   [ { "name": queue name, "driver": driver name, "port": port name,
//                   "status": stored PRINTER_STATUS bits (paused 1, paper jam 8, door open 4194304, ...;
//                             the offline bit 128 of a queue on a TCP/IP or WSD port is computed),
//                   "attributes": PRINTER_ATTRIBUTE bits (Work Offline 1024),
//                   "jobs": [ document names of the jobs in the queue ],
//                   "deviceInstanceId": PnP device instance id (absent for a queue added by hand) } ]
//   "ports":    [ { "name": port name, "kind": "tcpip" | "wsd" | "usb" | "local",
//                   "hostName": address or host name (tcpip),
//                   "printer": id of the printer (wsd),
//                   "address": the printer's address when the port was made (wsd, optional,
//                              default the printer's address) } ]
//   "devices":  [ { "class": "printer" | "usb", "instanceId": device instance id,
//                   "hardwareId": hardware id, "name": device name, "present": true | false (default true),
//                   "problem": problem code (0 none, 22 disabled, 14 needs restart, ...),
//                   "status": DN_ status bits (optional, else computed from the problem),
//                   "containerId": container id (optional; a SWD\PRINTENUM\<WSD port> node
//                                  defaults to the id of that port's printer) } ]
//   "printers": [ { "id": printer id (a GUID, endpoint "urn:uuid:<id>"), "address": 127.0.0.x,
//                   "hostName": host name, "model": model name, "serialNumber": serial number,
//                   "vendorExtension": true | false (vendor extension in discovery replies),
//                   "manufacturer": optional, default "Velvito-Calmelix" } ]
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// The in-memory machine and the lookups the services and printers share. Callers hold
    /// SyncRoot while they read or change it.
    /// </summary>
    internal sealed class Machine
    {
        /// <summary>Device status bits of a working node (DN_DRIVER_LOADED|DN_STARTED|...).</summary>
        internal const long WorkingNodeStatus = 0x0180200A;

        /// <summary>DN_HAS_PROBLEM.</summary>
        internal const long HasProblem = 0x400;

        /// <summary>PRINTER_STATUS_OFFLINE.</summary>
        internal const long OfflineStatus = 0x80;

        /// <summary>Manufacturer of printers that don't name one.</summary>
        internal const string DefaultManufacturer = "Velvito-Calmelix";

        internal Machine(JObject root)
        {
            Root = root;
        }

        /// <summary>The machine file's JSON, changed in place.</summary>
        internal JObject Root { get; }

        /// <summary>Lock that guards Root.</summary>
        internal object SyncRoot { get; } = new object();

        /// <summary>The objects of a top-level list such as "queues"; empty when it is missing.</summary>
        internal IEnumerable<JObject> Items(string listName)
        {
            JArray list = Root[listName] as JArray;
            return list == null ? Enumerable.Empty<JObject>() : list.OfType<JObject>();
        }

        /// <summary>The item of a list whose "name" equals name, ignoring case, or null.</summary>
        internal JObject FindByName(string listName, string name)
        {
            return Items(listName).FirstOrDefault(item => SameText(Text(item, "name"), name));
        }

        /// <summary>The printer with this id, or null.</summary>
        internal JObject FindPrinter(string id)
        {
            return Items("printers").FirstOrDefault(p => SameText(Text(p, "id"), id));
        }

        /// <summary>Whether the Spooler service is running (status 4).</summary>
        internal bool IsSpoolerRunning()
        {
            JObject spooler = FindByName("services", "Spooler");
            return spooler != null && Number(spooler, "status") == 4;
        }

        /// <summary>
        /// For a network port, whether a printer of the machine answers at it: a TCP/IP port whose
        /// HostName is a printer's address or host name, a WSD port whose printer exists. Null for
        /// other ports.
        /// </summary>
        internal bool? PortAnswers(JObject port)
        {
            string kind = Text(port, "kind");
            if (SameText(kind, "tcpip"))
            {
                string host = Text(port, "hostName");
                return Items("printers").Any(p => SameText(Text(p, "address"), host) || SameText(Text(p, "hostName"), host));
            }
            if (SameText(kind, "wsd"))
            {
                return FindPrinter(Text(port, "printer")) != null;
            }
            return null;
        }

        /// <summary>A device's status bits: the stored ones, or those its problem code gives.</summary>
        internal static long DeviceStatus(JObject device)
        {
            if (device["status"] != null && device["status"].Type != JTokenType.Null)
            {
                return (long)device["status"];
            }
            return StatusForProblem(Number(device, "problem"));
        }

        /// <summary>Sets a device's problem code and the status bits that go with it.</summary>
        internal static void SetDeviceProblem(JObject device, long problem)
        {
            device["problem"] = problem;
            device["status"] = StatusForProblem(problem);
        }

        /// <summary>
        /// Status bits as Windows reports them: working 0x0180200A; disabled (22) 0x01802400, not
        /// started; any other problem keeps the driver loaded and started, with DN_HAS_PROBLEM.
        /// </summary>
        private static long StatusForProblem(long problem)
        {
            if (problem == 0)
            {
                return WorkingNodeStatus;
            }
            if (problem == 22)
            {
                return 0x01802400;
            }
            return WorkingNodeStatus | HasProblem;
        }

        /// <summary>A string property, or null when it is missing or null.</summary>
        internal static string Text(JObject item, string name)
        {
            JToken token = item?[name];
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        /// <summary>A number property, or 0 when it is missing or null.</summary>
        internal static long Number(JObject item, string name)
        {
            JToken token = item?[name];
            return token == null || token.Type == JTokenType.Null ? 0 : (long)token;
        }

        /// <summary>A boolean property, or fallback when it is missing or null.</summary>
        internal static bool Flag(JObject item, string name, bool fallback)
        {
            JToken token = item?[name];
            return token == null || token.Type == JTokenType.Null ? fallback : (bool)token;
        }

        /// <summary>Case-insensitive equality; two nulls are not equal.</summary>
        internal static bool SameText(string a, string b)
        {
            return a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
