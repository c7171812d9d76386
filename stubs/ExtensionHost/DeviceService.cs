// Stand-in for the extension's DeviceService: Device Manager status, enable and disable of the
// machine's device nodes.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// Commands 2 disable, 4 enable, 8 status, over the devices whose instance id or hardware id
    /// matches the given id ('*' any run) in the given class (any class when none).
    /// </summary>
    internal sealed class DeviceService : IRpcService
    {
        private const int FunctionNotFoundError = 1;
        private const int ParameterMissingError = 3;
        private const int InvalidDeviceClassError = 4;

        /// <summary>resultStatus: done / a matched device needs a restart / nothing matched.</summary>
        private const int Done = 0;
        private const int RestartNeeded = 1;
        private const int NoDevicesFound = 2;

        private readonly Machine machine;

        internal DeviceService(Machine machine)
        {
            this.machine = machine;
        }

        public RpcReply Handle(long command, JObject parameters)
        {
            if (command != 2 && command != 4 && command != 8)
            {
                return RpcReply.Fail(FunctionNotFoundError);
            }

            string deviceId = Machine.Text(parameters, "deviceId");
            string deviceClass = Machine.Text(parameters, "deviceClass");
            if (string.IsNullOrEmpty(deviceId) && string.IsNullOrEmpty(deviceClass))
            {
                return RpcReply.Fail(ParameterMissingError);
            }
            if (!string.IsNullOrEmpty(deviceClass) && !Machine.SameText(deviceClass, "printer") && !Machine.SameText(deviceClass, "usb"))
            {
                return RpcReply.Fail(InvalidDeviceClassError);
            }

            List<JObject> devices = Matching(deviceId, deviceClass);
            JArray lines = new JArray();
            int resultStatus = devices.Count == 0 ? NoDevicesFound : Done;
            foreach (JObject device in devices)
            {
                string instanceId = Machine.Text(device, "instanceId");
                bool present = Machine.Flag(device, "present", true);
                if (command == 8)
                {
                    lines.Add(instanceId + ": " + Machine.Text(device, "name"));
                    lines.Add(present
                        ? "Status: " + Machine.DeviceStatus(device) + ", Problem: " + Machine.Number(device, "problem")
                        : "Status: Phantom, Problem: 0");
                }
                else if (!present)
                {
                    lines.Add(instanceId + ": failed");
                }
                else if (command == 4)
                {
                    if (Machine.Number(device, "problem") == 22)
                    {
                        Machine.SetDeviceProblem(device, 0);
                    }
                    if (Machine.Number(device, "problem") == 14)
                    {
                        resultStatus = RestartNeeded;
                    }
                    lines.Add(instanceId + ": Enabled");
                }
                else
                {
                    Machine.SetDeviceProblem(device, 22);
                    lines.Add(instanceId + ": Disabled");
                }
            }

            return RpcReply.Ok(new JObject
            {
                { "resultStatus", resultStatus },
                { "resultStrings", lines },
            });
        }

        /// <summary>Devices of the class whose instance id or hardware id matches the pattern.</summary>
        private List<JObject> Matching(string pattern, string deviceClass)
        {
            Regex id = string.IsNullOrEmpty(pattern)
                ? null
                : new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return machine.Items("devices")
                .Where(d => string.IsNullOrEmpty(deviceClass) || Machine.SameText(Machine.Text(d, "class"), deviceClass))
                .Where(d => id == null
                    || id.IsMatch(Machine.Text(d, "instanceId") ?? string.Empty)
                    || id.IsMatch(Machine.Text(d, "hardwareId") ?? string.Empty))
                .ToList();
        }
    }
}
