/*
 * Checks single diagnostic rules, one test per rule group. Tests that need machine state open a
 * TestMachine, edit its JSON (devices, queues, ports) in place, call the rule, and assert on the
 * result; the edits must be visible to the code under test inside the same using block. The groups
 * are device status, queue status diagnose and fix, port matching, model numbers, USB IDs, WSD
 * probe parsing, the WSD timer and service error mapping. The USB, WSD and timer tests use no
 * TestMachine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums;
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Print;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using Ixvevo.WsdDiscovery.Facades;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixvevo.PrintScanDoctor.Tests
{
    /// <summary>
    /// The rules the jobs rest on, one test per rule group, with inputs that fail when a rule breaks.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Adds two phantom-style printers next to those already in the machine and checks the
        /// status each Calmelix printer gets.
        /// </summary>
        [Fact]
        public void DeviceStatusLinesGiveDisabledRestartUninstallAndPhantom()
        {
            // Each TestMachine points PSDR_MACHINE_FILE at the machine file and starts the host;
            // the using block disposes the host when the test ends.
            using (var machine = new TestMachine())
            {
                var devices = (JArray)machine.Machine["devices"];
                // Not present and problem 0: expected as UninstallNeeded, the phantom case.
                devices.Add(JObject.FromObject(new { @class = "printer", instanceId = @"USBPRINT\CALMELIXINKLINE_9120\7&11A2B3&0&USB008", hardwareId = @"USBPRINT\CalmelixInkline_9120", name = "Calmelix Inkline 9120 series", present = false, problem = 0 }));
                // Present but with problem code 28: also expected as UninstallNeeded.
                devices.Add(JObject.FromObject(new { @class = "printer", instanceId = @"USBPRINT\CALMELIXDESKLINE_1150\7&44C5D6&0&USB009", hardwareId = @"USBPRINT\CalmelixDeskline_1150", name = "Calmelix Deskline 1150 series", present = true, problem = 28 }));

                // A return of 0 is expected with the list filled for every printer-class device
                // the wildcard pattern matches.
                Assert.Equal(0, DeviceUtil.GetDeviceStatusList(@"USBPRINT\Calmelix*", "printer", out List<DeviceStatusInfo> list));

                // ToDictionary throws on a repeated instance ID, so this also checks that no
                // device is listed twice.
                var status = list.ToDictionary(info => info.instanceID, info => info.status);
                // Eight entries: the two added above plus six Calmelix printers already in the
                // machine.
                Assert.Equal(8, status.Count);
                Assert.Equal(DeviceStatus.NoProblem, status[@"USBPRINT\CALMELIXINKLINE_3720\7&2A4B3C&0&USB001"]);
                Assert.Equal(DeviceStatus.Disabled, status[@"USBPRINT\CALMELIXINKLINE_4150\7&1F06D2E&0&USB003"]);
                Assert.Equal(DeviceStatus.RestartNeeded, status[@"USBPRINT\CALMELIXDESKLINE_5280\7&3B91C07&0&USB004"]);
                Assert.Equal(DeviceStatus.UninstallNeeded, status[@"USBPRINT\CALMELIXINKLINE_9120\7&11A2B3&0&USB008"]);
                Assert.Equal(DeviceStatus.UninstallNeeded, status[@"USBPRINT\CALMELIXDESKLINE_1150\7&44C5D6&0&USB009"]);
            }
        }

        /// <summary>
        /// Sets three status bits on one queue and expects one problem per bit, in the order shown,
        /// then a fix that fails.
        /// </summary>
        [Fact]
        public void QueueStatusIsReportedBitByBitAndUnfixableBitsFailTheFix()
        {
            const string queueName = "Calmelix Photoline 7410 series";
            const long status = 0x8 | 0x400000 | 0x08000000;
            using (var machine = new TestMachine())
            {
                // This is the status Diagnose is expected to read back from the machine.
                machine.Queue(queueName)["status"] = status;
                var issue = new PrintQueueIssue(new DiagnosticsData(queueName), TestId.PrintQueueErrors);

                PsdrDiagnoseInfo diagnose = issue.Diagnose();
                Assert.Equal(DiagnoseResult.ProblemFound, diagnose.Result);
                // The three bits map, in ascending bit order, to paper jam, door open and not
                // ready.
                Assert.Equal(new[] { DetectedProblemId.PrinterStatePaperJam, DetectedProblemId.PrinterStateDoorOpen, DetectedProblemId.PrinterStateNotReady },
                    diagnose.DetectedProblemList.Select(problem => problem.ProblemId));
                // The message prints the raw bit in hex without leading zeros: 0x08000000 shows as
                // 0x8000000.
                Assert.Equal("Printer is not in ready state. Detected state: 0x8000000", diagnose.DetectedProblemList[2].ProblemStr);

                // Only paper jam and door open get an attempted action, each NoAction and Failed,
                // and the fix as a whole is Failed; not ready gets no action.
                PsdrFixInfo fix = issue.Fix();
                Assert.Equal(FixResult.Failed, fix.Result);
                Assert.Equal(new[] { "NoAction:Failed:Fix \"Paper is stuck in the printer.\"", "NoAction:Failed:Fix \"Printer door is open.\"" },
                    fix.AttemptedFixActionList.Select(action => action.ActionId + ":" + action.Status + ":" + action.ActionStr));
                // No action changed anything, so the queue keeps all three bits.
                Assert.Equal(status, (long)machine.Queue(queueName)["status"]);
            }
        }

        /// <summary>
        /// A hand-added queue on an IP_ port finds its TCP/IP port by the name hash, choosing among
        /// candidate ports by prefix.
        /// </summary>
        [Fact]
        public void HandAddedQueueFindsTcpIpPortByQueueNameHashInPrefixOrder()
        {
            // MD5 of the queue name, first five hex digits, upper case: 7F2EE.
            const string queueName = "Calmelix Laserline 540 (Office)";
            using (var machine = new TestMachine())
            {
                ((JArray)machine.Machine["queues"]).Add(JObject.FromObject(new { name = queueName, driver = "Calmelix Laserline 540 series", port = "IP_127.0.0.40", status = 0, attributes = 3648, jobs = new string[0] }));
                // No port matches yet, and the queue, having no Dxp model, takes no WSD port.
                Assert.Equal("", PortUtil.FindMatchingPrinterPort(new DiagnosticsData(queueName)));

                var ports = (JArray)machine.Machine["ports"];
                // Three of these names carry the hash 7F2EE; the IPH_ one carries 82242 and so
                // belongs to another queue.
                foreach (string port in new[] { "IP_540_7F2EE", "IP4_540_VCL540B2_7F2EE_00000_40", "IPH_540_VCL540B2_82242_00000", "IP6_540_VCL540B2_7F2EE_00000" })
                {
                    ports.Add(JObject.FromObject(new { name = port, kind = "tcpip", hostName = "127.0.0.40" }));
                }

                // The IP6_ port is expected, so it ranks ahead of the IP_ and IP4_ ports that
                // carry the same hash.
                Assert.Equal("IP6_540_VCL540B2_7F2EE_00000", PortUtil.FindMatchingPrinterPort(new DiagnosticsData(queueName)));
            }
        }

        /// <summary>
        /// Checks port choice for a USB queue, a WSD queue and hand-added queues that point at WSD
        /// ports.
        /// </summary>
        [Fact]
        public void PnpPortIsTakenFromTheInstanceIdAndWsdPortPrefersItsHostNameTcpIpTwin()
        {
            const string wsdQueue = "Calmelix Laserline 2210 (VCL2210A1)";
            const string wsdPort = "WSD-ac74070a57894ff6a2e28de02f6564ee";
            const string unknownWsdPort = "WSD-9d1c2b3a4e5f46a7b8c9d0e1f2a3b4c5";
            using (var machine = new TestMachine())
            {
                // USB001 is the last segment of this printer's instance ID,
                // USBPRINT\CALMELIXINKLINE_3720\7&2A4B3C&0&USB001.
                Assert.Equal("USB001", PortUtil.FindMatchingPrinterPort(new DiagnosticsData("Calmelix Inkline 3720 series")));
                // Before any TCP/IP port exists, the WSD queue keeps its own WSD port.
                Assert.Equal(wsdPort, PortUtil.FindMatchingPrinterPort(new DiagnosticsData(wsdQueue)));

                // A hand-added queue named after the WSD port's friendly name takes that port.
                var queues = (JArray)machine.Machine["queues"];
                // The queue sits on LPT1:, so only its name can lead it to the WSD port.
                queues.Add(JObject.FromObject(new { name = "VCL2210A1 (Calmelix Laserline 2210)", driver = "Calmelix Laserline 2210 series", port = "LPT1:", status = 0, attributes = 2624, jobs = new string[0] }));
                Assert.Equal(wsdPort, PortUtil.FindMatchingPrinterPort(new DiagnosticsData("VCL2210A1 (Calmelix Laserline 2210)")));

                // A WSD port with no printer behind it has no host name, so it takes no IPH_ port.
                queues.Add(JObject.FromObject(new { name = "Calmelix Inkline 9120 (VCI9120E5)", driver = "Calmelix Inkline 9120 series", port = unknownWsdPort, status = 0, attributes = 2624, jobs = new string[0], deviceInstanceId = @"SWD\PRINTENUM\" + unknownWsdPort }));
                var ports = (JArray)machine.Machine["ports"];
                // This WSD port names a printer GUID that no device in the machine answers to.
                ports.Add(JObject.FromObject(new { name = unknownWsdPort, kind = "wsd", printer = "5b6c7d8e-1f20-4a3b-9c4d-5e6f7a8b9c0d" }));
                // All three share one host name: one is an IP4_ port, one is an IPH_ port for
                // model 540, and one is an IPH_ port for this 2210 printer.
                foreach (string port in new[] { "IP4_2210_VCL2210A1_127.0.0.21", "IPH_540_VCL540B2_82242_00000", "IPH_2210_VCL2210A1_C7DF7_00000" })
                {
                    ports.Add(JObject.FromObject(new { name = port, kind = "tcpip", hostName = "127.0.0.21" }));
                }

                // Once the matching IPH_ port exists, the WSD queue moves to it; neither the 540
                // port nor the IP4_ port is chosen.
                Assert.Equal("IPH_2210_VCL2210A1_C7DF7_00000", PortUtil.FindMatchingPrinterPort(new DiagnosticsData(wsdQueue)));
                // With no host name to compare, the queue stays on its unknown WSD port.
                Assert.Equal(unknownWsdPort, PortUtil.FindMatchingPrinterPort(new DiagnosticsData("Calmelix Inkline 9120 (VCI9120E5)")));
            }
        }

        /// <summary>
        /// Model numbers come from the digits in a name; a queue matches a model only when both
        /// carry a number and the numbers agree.
        /// </summary>
        [Fact]
        public void ModelNumberMatchesQueueDataOnlyWhenThereIsOne()
        {
            Assert.Equal("3720", CommonUtil.ExtractModelNumber("Calmelix Inkline 3720 series (VCI3720D4)", false));
            // With no number in the name, and likewise for null, the result is the empty string,
            // not null.
            Assert.Equal("", CommonUtil.ExtractModelNumber("Calmelix Inkline", false));
            Assert.Equal("", CommonUtil.ExtractModelNumber(null, false));

            using (var machine = new TestMachine())
            {
                PrintQueue queue = new DiagnosticsData("Calmelix Laserline 540 (VCL540B2)").PrintQueueData;
                Assert.True(PortUtil.IsModelNameMatchingWithPrintQueueData(queue, "Calmelix Laserline 540"));
                Assert.False(PortUtil.IsModelNameMatchingWithPrintQueueData(queue, "Calmelix Laserline 2210"));
                // A model name with no number never matches, even when its words are in the queue
                // name.
                Assert.False(PortUtil.IsModelNameMatchingWithPrintQueueData(queue, "Calmelix Laserline"));
                Assert.False(PortUtil.IsModelNameMatchingWithPrintQueueData(queue, null));
            }
        }

        /// <summary>
        /// USB hardware IDs give vendor and product IDs only when both VID_ and PID_ parts are
        /// present.
        /// </summary>
        [Fact]
        public void UsbIdGivesVendorAndProductIds()
        {
            List<Device> devices = null;
            var provider = new UsbDeviceProvider();

            // A null ID adds nothing and leaves the list null rather than creating it.
            provider.AddNewDevice("Calmelix Inkline 3720 series", null, ref devices);
            Assert.Null(devices);

            provider.AddNewDevice("Calmelix Inkline 3720 series", @"USB\VID_03F0&PID_1A2B\SN", ref devices);
            // An ID with no VID_ part is still added, as a device with no IDs.
            provider.AddNewDevice("Calmelix Inkline 3720 series", @"USB\PID_1A2B\CN3720K4ZD", ref devices);

            Assert.Equal(2, devices.Count);
            // Both hex fields are parsed as numbers, and the VID_…&PID_… text is kept as written.
            Assert.Equal((0x03F0u, 0x1A2Bu, "VID_03F0&PID_1A2B"), (devices[0].VendorId, devices[0].ProductId, devices[0].VidPidString));
            Assert.Equal(0u, devices[1].VendorId);
            Assert.Null(devices[1].VidPidString);
        }

        /// <summary>
        /// Reads a WSD ProbeMatch whose vendor extension supplies identity and address, and checks
        /// that computers are rejected.
        /// </summary>
        [Fact]
        public async Task VendorExtensionGivesModelNameAndAddressAndComputersAreSkipped()
        {
            var printer = new WsdDiscoveredDevice();
            Assert.True(await printer.Initialize(ProbeMatches("wsdp:Device"), new WsdApiHelper()));
            Assert.Equal("urn:uuid:2b7e5c1d-9a40-4f0e-8c3b-6d2a1f4e9b70", printer.Id);
            Assert.Equal("Velvito-Calmelix", printer.Manufacturer);
            Assert.Equal("Calmelix Inkline 3720", printer.ModelName);
            // The name is composed as host name then model in brackets: VCI3720D4 (Calmelix
            // Inkline 3720).
            Assert.Equal("VCI3720D4 (Calmelix Inkline 3720)", printer.Name);
            Assert.Equal("127.0.0.24", printer.Address);
            Assert.Equal("VC3720D4X9", printer.SerialNumber);

            var computer = new WsdDiscoveredDevice();
            // A pub:Computer type makes Initialize return false before any field is set, so Name
            // stays null.
            Assert.False(await computer.Initialize(ProbeMatches("wsdp:Device pub:Computer"), new WsdApiHelper()));
            Assert.Null(computer.Name);
        }

        /// <summary>
        /// The timer stops itself after each tick; calling Start inside the Tick handler must arm
        /// it for one more tick.
        /// </summary>
        [Fact]
        public async Task TimerTickMayStartTheTimerAgain()
        {
            int ticks = 0;
            var timer = new WsdTimer { Interval = TimeSpan.FromMilliseconds(50) };
            timer.Tick += (sender, args) =>
            {
                // Only the first tick restarts, so after about 1000 ms with a 50 ms interval
                // exactly two ticks are expected.
                if (++ticks == 1)
                {
                    timer.Start();
                }
            };
            timer.Start();
            await Task.Delay(1000);
            Assert.Equal(2, ticks);
            // After the second tick nothing restarts it, so it ends disabled.
            Assert.False(timer.IsEnabled);
        }

        /// <summary>
        /// Service error codes are mapped to HRESULT-style values, and an unknown queue surfaces as
        /// the service's own error with its table message.
        /// </summary>
        [Fact]
        public void ServiceErrorBecomesHResultAndTableMessage()
        {
            // Zero stays zero: success is not mapped.
            Assert.Equal(0, ErrorParser.ServiceApplicationErrorCode(0));
            foreach (int code in new[] { 3, 5, 0x6BA })
            {
                int mapped = ErrorParser.ServiceApplicationErrorCode(code);
                // Each nonzero code must map to a value different from zero and from the raw codes
                // 5 and 0x6BA.
                Assert.DoesNotContain(mapped, new[] { 0, 5, 0x6BA });
            }

            using (var machine = new TestMachine())
            {
                var error = Assert.Throws<AggregateException>(() => PrintUtil.GetPrinterInfo("no such queue"));
                // Flatten unwraps nested aggregates so that exactly one underlying error must
                // remain.
                Exception inner = error.Flatten().InnerExceptions.Single();
                Assert.Equal(PsdrServiceErrors.InvalidPrinterName, inner.HResult);
                Assert.Equal(PsdrServiceErrors.ErrorMessages[PsdrServiceErrors.InvalidPrinterName], inner.Message);
            }
        }

        /// <summary>
        /// A ProbeMatches message with the vendor extension and no XAddrs, so nothing is fetched.
        /// </summary>
        private static Stream ProbeMatches(string types) => new MemoryStream(Encoding.UTF8.GetBytes(
            "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:wsa=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\"" +
            " xmlns:wsd=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" xmlns:hpd=\"http://www.hp.example/schemas/imaging/con/discovery/2006/09/19\">" +
            "<soap:Header><wsa:Action>http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches</wsa:Action></soap:Header>" +
            "<soap:Body><wsd:ProbeMatches><wsd:ProbeMatch>" +
            "<wsa:EndpointReference><wsa:Address>urn:uuid:2b7e5c1d-9a40-4f0e-8c3b-6d2a1f4e9b70</wsa:Address></wsa:EndpointReference>" +
            "<wsd:Types>" + types + "</wsd:Types><wsd:MetadataVersion>1</wsd:MetadataVersion>" +
            "<hpd:VendorExtension><hpd:IPv4Address>127.0.0.24</hpd:IPv4Address><hpd:Hostname>VCI3720D4</hpd:Hostname>" +
            "<hpd:DeviceId>MFG:Velvito-Calmelix;MDL:Calmelix Inkline 3720;</hpd:DeviceId><hpd:SerialNumber>VC3720D4X9</hpd:SerialNumber>" +
            "</hpd:VendorExtension></wsd:ProbeMatch></wsd:ProbeMatches></soap:Body></soap:Envelope>"));
    }
}
