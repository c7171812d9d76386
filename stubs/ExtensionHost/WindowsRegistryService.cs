// Stand-in for the extension's WindowsRegistryService: the parts of the Windows registry that the
// checks read, computed from the machine on every call so they agree with its queues, ports and
// devices.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// Commands 0x00 key exists, 0x04 read value, 0x80 subkeys. The registry holds:
    /// Control\Print\Printers\&lt;queue&gt; (DeviceInstanceId, Printer Driver, Port, Attributes),
    /// Enum\&lt;device instance id&gt; (HardwareID, FriendlyName, ContainerID),
    /// Enum\SWD\DAFWSDProvider\urn:uuid:&lt;printer id&gt; of each WSD port (FriendlyName,
    /// LocationInformation), Control\Print\Monitors\Standard TCP/IP Port\Ports\&lt;port&gt; (HostName).
    /// </summary>
    internal sealed class WindowsRegistryService : IRpcService
    {
        private const int FunctionNotFoundError = 1;
        private const int InvalidParameterError = 16;

        private const int RegSz = 1;
        private const int RegDword = 4;
        private const int RegMultiSz = 7;

        private const string ControlSet = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\";

        private readonly Machine machine;

        internal WindowsRegistryService(Machine machine)
        {
            this.machine = machine;
        }

        public RpcReply Handle(long command, JObject parameters)
        {
            if (command != 0x00 && command != 0x04 && command != 0x80)
            {
                return RpcReply.Fail(FunctionNotFoundError);
            }
            string keyPath = Normalize(Machine.Text(parameters, "keyPath"));
            if (keyPath == null)
            {
                return RpcReply.Fail(InvalidParameterError);
            }

            Dictionary<string, Dictionary<string, JObject>> keys = Build();
            List<string> below = keys.Keys
                .Where(k => k.StartsWith(keyPath + "\\", StringComparison.OrdinalIgnoreCase))
                .ToList();
            bool exists = keys.ContainsKey(keyPath) || below.Count > 0;

            if (command == 0x00)
            {
                return RpcReply.Ok(exists);
            }
            if (!exists)
            {
                return RpcReply.Fail(InvalidParameterError);
            }
            if (command == 0x80)
            {
                JObject subKeys = new JObject();
                foreach (string key in below)
                {
                    string name = key.Substring(keyPath.Length + 1).Split('\\')[0];
                    if (subKeys.Property(name, StringComparison.OrdinalIgnoreCase) == null)
                    {
                        subKeys.Add(name, JValue.CreateNull());
                    }
                }
                return RpcReply.Ok(subKeys);
            }

            Dictionary<string, JObject> values;
            JObject value;
            string valueName = Machine.Text(parameters, "valueName") ?? string.Empty;
            if (!keys.TryGetValue(keyPath, out values) || !values.TryGetValue(valueName, out value))
            {
                return RpcReply.Fail(InvalidParameterError);
            }
            return RpcReply.Ok(value);
        }

        /// <summary>Full key path without a trailing '\', HKLM spelled out; null when empty.</summary>
        private static string Normalize(string keyPath)
        {
            if (string.IsNullOrWhiteSpace(keyPath))
            {
                return null;
            }
            keyPath = keyPath.Trim().TrimEnd('\\');
            if (keyPath.StartsWith(@"HKLM\", StringComparison.OrdinalIgnoreCase) || keyPath.Equals("HKLM", StringComparison.OrdinalIgnoreCase))
            {
                keyPath = "HKEY_LOCAL_MACHINE" + keyPath.Substring(4);
            }
            return keyPath;
        }

        /// <summary>The registry keys (case-insensitive) and their values, from the machine.</summary>
        private Dictionary<string, Dictionary<string, JObject>> Build()
        {
            Dictionary<string, Dictionary<string, JObject>> keys =
                new Dictionary<string, Dictionary<string, JObject>>(StringComparer.OrdinalIgnoreCase);
            foreach (string always in new[] { @"Control\Print\Printers", @"Control\Print\Monitors\Standard TCP/IP Port\Ports", "Enum" })
            {
                keys.Add(ControlSet + always, new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase));
            }

            foreach (JObject queue in machine.Items("queues"))
            {
                string key = ControlSet + @"Control\Print\Printers\" + Machine.Text(queue, "name");
                Put(keys, key, "DeviceInstanceId", RegSz, Machine.Text(queue, "deviceInstanceId"));
                Put(keys, key, "Printer Driver", RegSz, Machine.Text(queue, "driver"));
                Put(keys, key, "Port", RegSz, Machine.Text(queue, "port"));
                Put(keys, key, "Attributes", RegDword, Machine.Number(queue, "attributes"));
            }

            foreach (JObject port in machine.Items("ports"))
            {
                string name = Machine.Text(port, "name");
                if (Machine.SameText(Machine.Text(port, "kind"), "tcpip"))
                {
                    Put(keys, ControlSet + @"Control\Print\Monitors\Standard TCP/IP Port\Ports\" + name,
                        "HostName", RegSz, Machine.Text(port, "hostName"));
                }
                JObject printer = machine.FindPrinter(Machine.Text(port, "printer"));
                if (Machine.SameText(Machine.Text(port, "kind"), "wsd") && printer != null)
                {
                    string key = ControlSet + @"Enum\SWD\DAFWSDProvider\urn:uuid:" + Machine.Text(printer, "id");
                    string address = Machine.Text(port, "address") ?? Machine.Text(printer, "address");
                    Put(keys, key, "FriendlyName", RegSz, Machine.Text(printer, "hostName") + " (" + Machine.Text(printer, "model") + ")");
                    Put(keys, key, "LocationInformation", RegSz, "http://" + address + ":80/wsd");
                }
            }

            foreach (JObject device in machine.Items("devices"))
            {
                string key = ControlSet + @"Enum\" + Machine.Text(device, "instanceId");
                string hardwareId = Machine.Text(device, "hardwareId");
                Put(keys, key, "HardwareID", RegMultiSz, hardwareId == null ? null : new JArray(hardwareId));
                Put(keys, key, "FriendlyName", RegSz, Machine.Text(device, "name"));
                string containerId = ContainerId(device);
                Put(keys, key, "ContainerID", RegSz, containerId == null ? null : "{" + containerId + "}");
            }
            return keys;
        }

        /// <summary>
        /// The device's container id; a SWD\PRINTENUM\&lt;WSD port&gt; node without one gets the id
        /// of the port's printer.
        /// </summary>
        private string ContainerId(JObject device)
        {
            string containerId = Machine.Text(device, "containerId");
            const string printEnum = @"SWD\PRINTENUM\";
            string instanceId = Machine.Text(device, "instanceId") ?? string.Empty;
            if (containerId == null && instanceId.StartsWith(printEnum, StringComparison.OrdinalIgnoreCase))
            {
                JObject port = machine.FindByName("ports", instanceId.Substring(printEnum.Length));
                containerId = Machine.SameText(Machine.Text(port, "kind"), "wsd") ? Machine.Text(port, "printer") : null;
            }
            return containerId;
        }

        /// <summary>Adds the key, and the value unless its data is null.</summary>
        private static void Put(Dictionary<string, Dictionary<string, JObject>> keys, string key, string valueName, int type, JToken data)
        {
            Dictionary<string, JObject> values;
            if (!keys.TryGetValue(key, out values))
            {
                values = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
                keys.Add(key, values);
            }
            JValue plain = data as JValue;
            if (data != null && (plain == null || plain.Value != null))
            {
                values[valueName] = new JObject
                {
                    { "dataValue", data },
                    { "dataType", type },
                };
            }
        }
    }
}
