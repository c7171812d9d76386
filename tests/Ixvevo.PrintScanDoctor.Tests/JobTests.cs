/*
 * Each test opens a fresh TestMachine, sometimes changes one of its services, queues or devices,
 * then runs a check through TestMachine's static Test helper and reads the JSON reply with
 * Problems and Actions. A run with "AllChecks" diagnoses and fixes; the test then asserts the
 * machine state the fix left and runs the same check again without a fix mode, expecting
 * NoProblemFound. The later tests call Commands.Program directly for group runs and request
 * errors, and they call DeviceHelper and WsdDiscoveryServer against the same machine. The using
 * block disposes the machine at the end of every test.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.SDKs.DeviceSDK;
using Ixvevo.WsdDiscovery.Facades;
using Newtonsoft.Json.Linq;
using Xunit;
using static Ixvevo.PrintScanDoctor.Tests.TestMachine;

namespace Ixvevo.PrintScanDoctor.Tests
{
    /// <summary>
    /// One test a job, through the start: each check finds the problem its queue holds and, with
    /// AllChecks, fixes it so that the next diagnose finds it gone.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// A queue that the DriverCheck, PrintJobStuckInQueue, RequestErrors and group tests expect
        /// no queue problem for, so their results depend only on what each test changes.
        /// </summary>
        private const string HealthyQueue = "Calmelix Laserline 2210 (VCL2210A1)";

        [Fact]
        public void PrintSpoolerSetsStartupTypeAuto()
        {
            using (var machine = new TestMachine())
            {
                // The queue name is null because this check takes no queue; by default the
                // machine's Spooler startup type is not automatic.
                JObject response = Test("PrintSpooler", null, "AllChecks");

                Assert.Equal(new[] { "SpoolerServiceStartupTypeNotAuto" }, Problems(response));
                // Each action reads as "<action>:<result>".
                Assert.Equal(new[] { "SetSpoolerServiceStartupTypeAuto:Success" }, Actions(response));
                // Startup type 2 is the Windows value for automatic start.
                Assert.Equal(2, (int)machine.Service("Spooler")["startupType"]);
                // Leaving out the third argument only diagnoses, so this confirms that the fix
                // persisted in the machine.
                Assert.Equal("NoProblemFound", (string)Test("PrintSpooler", null)["DiagnoseInfo"]["Result"]);
            }
        }

        [Fact]
        public void DriverCheckStartsStoppedSpooler()
        {
            using (var machine = new TestMachine())
            {
                machine.Service("Spooler")["status"] = 1;

                JObject response = Test("DriverCheck", HealthyQueue, "AllChecks");

                Assert.Equal(new[] { "SpoolerNotRunning" }, Problems(response));
                Assert.Equal(new[] { "StartSpoolerService:Success" }, Actions(response));
                Assert.Equal(4, (int)machine.Service("Spooler")["status"]);
                Assert.Equal("NoProblemFound", (string)Test("DriverCheck", HealthyQueue)["DiagnoseInfo"]["Result"]);
            }
        }

        [Fact]
        public void PrintJobStuckInQueueStartsStoppedSpoolerAndClearsJobs()
        {
            const string queue = "Calmelix Inkline 8650 (VCI8650C3)";
            using (var machine = new TestMachine())
            {
                machine.Service("Spooler")["status"] = 1;

                JObject response = Test("PrintJobStuckInQueue", queue, "AllChecks");

                // Both problems are reported in this order, and the fixes run in the same order:
                // the spooler starts before the jobs are cleared.
                Assert.Equal(new[] { "SpoolerNotRunning", "JobsStuckInPrintQueue" }, Problems(response));
                Assert.Equal(new[] { "StartSpoolerService:Success", "ClearAllPrintJobs:Success" }, Actions(response));
                Assert.Empty(machine.Queue(queue)["jobs"]);
                Assert.Equal("NoProblemFound", (string)Test("PrintJobStuckInQueue", queue)["DiagnoseInfo"]["Result"]);
            }
        }

        [Fact]
        public void PrinterOfflineFindsMovedPrinterAndMakesItsPort()
        {
            const string queue = "Calmelix Laserline 540 (VCL540B2)";
            using (var machine = new TestMachine())
            {
                JObject response = Test("PrinterOffline", queue, "AllChecks");

                // Only the overall fix result is checked here; the effect shows in the new port
                // and in the cleared attribute bit below.
                Assert.Equal(new[] { "UsePrinterOfflineChecked", "PrinterStateOffline" }, Problems(response));
                Assert.Equal("Success", (string)response["FixInfo"]["Result"]);
                string port = (string)machine.Queue(queue)["port"];
                Assert.StartsWith("IP4_", port);
                Assert.Equal("127.0.0.22", (string)machine.Machine["ports"].First(p => (string)p["name"] == port)["hostName"]);
                // Bit 0x400 of the queue attributes is the Windows work-offline ("Use Printer
                // Offline") flag, and the fix must clear it.
                Assert.Equal(0, (int)machine.Queue(queue)["attributes"] & 0x400);
                Assert.Equal("NoProblemFound", (string)Test("PrinterOffline", queue)["DiagnoseInfo"]["Result"]);
            }
        }

        [Fact]
        public void PrintQueueErrorsResumesPausedQueue()
        {
            const string queue = "Calmelix Deskline 6630 series";
            using (var machine = new TestMachine())
            {
                machine.Queue(queue)["status"] = 1 | 1024; // paused while printing

                JObject response = Test("PrintQueueErrors", queue, "AllChecks");

                Assert.Equal(new[] { "PrinterStatePaused" }, Problems(response));
                Assert.Equal(new[] { "SetPrinterStatusResume:Success" }, Actions(response));
                Assert.Equal("Success", (string)response["FixInfo"]["Result"]);
                // Resume clears only bit 1, so 1 | 1024 = 1025 becomes 1024 and the printing bit
                // stays set.
                Assert.Equal(1024, (int)machine.Queue(queue)["status"]);
                Assert.Equal("NoProblemFound", (string)Test("PrintQueueErrors", queue)["DiagnoseInfo"]["Result"]);
            }
        }

        [Fact]
        public void PortMismatchAssignsThePortTheQueueWasMadeOn()
        {
            const string queue = "Calmelix Inkline 3720 series";
            using (var machine = new TestMachine())
            {
                JObject response = Test("PortMismatch", queue, "AllChecks");

                Assert.Equal(new[] { "PortMismatchDetected" }, Problems(response));
                // Contains rather than Equal, so the fix may list other actions besides this one.
                Assert.Contains("AssignMatchingPrinterPort:Success", Actions(response));
                Assert.Equal("USB001", (string)machine.Queue(queue)["port"]);
                Assert.Equal("NoProblemFound", (string)Test("PortMismatch", queue)["DiagnoseInfo"]["Result"]);
            }
        }

        [Fact]
        public void DeviceManagerEnablesDisabledNodes()
        {
            const string queue = "Calmelix Inkline 4150 series";
            using (var machine = new TestMachine())
            {
                JObject response = Test("DeviceManager", queue, "AllChecks");

                Assert.Equal(new[] { "DeviceInstanceIsDisabled", "DeviceInstanceIsDisabled" }, Problems(response));
                Assert.Equal(new[] { "DeviceEnable:Success", "DeviceEnable:Success" }, Actions(response));
                Assert.Equal(0, (int)machine.Device(@"USB\VID_03F0&PID_4150\CN4150P7RA")["problem"]);
                Assert.Equal("NoProblemFound", (string)Test("DeviceManager", queue)["DiagnoseInfo"]["Result"]);
            }
        }

        [Fact]
        public void GroupRunsAllOrTheListedTests()
        {
            using (var machine = new TestMachine())
            {
                // The machine's default startup type would make PrintSpooler report a problem (see
                // the first test), so it is set to automatic first, letting every result below be
                // NoProblemFound.
                machine.Service("Spooler")["startupType"] = 2;
                JArray all = JArray.Parse(Commands.Program.Run("group", "{\"Id\":\"All\",\"PrintQueueName\":\"" + HealthyQueue + "\"}"));
                // "All" returns one result for each TestId, in the order Enum.GetNames gives.
                Assert.Equal(Enum.GetNames(typeof(Enums.TestId)), all.Select(r => (string)r["Id"]));
                Assert.All(all, r => Assert.Equal("NoProblemFound", (string)r["DiagnoseInfo"]["Result"]));

                JArray multiple = JArray.Parse(Commands.Program.Run("group",
                    "{\"Id\":\"Multiple\",\"IdList\":[\"PrintQueueErrors\",\"PrintJobStuckInQueue\"],\"PrintQueueName\":\"Calmelix Inkline 8650 (VCI8650C3)\"}"));
                Assert.Equal(new[] { "PrintQueueErrors", "PrintJobStuckInQueue" }, multiple.Select(r => (string)r["Id"]));
                // A group run only diagnoses, so the stuck jobs on the 8650 queue are still
                // reported.
                Assert.Equal(new[] { "NoProblemFound", "ProblemFound" }, multiple.Select(r => (string)r["DiagnoseInfo"]["Result"]));
            }
        }

        [Fact]
        public void RequestErrorsAreReported()
        {
            using (var machine = new TestMachine())
            {
                Assert.Equal("InvalidPrintQueueName", (string)Test("PrintQueueErrors", "No such queue")["DiagnoseInfo"]["Result"]);
                // A number as the test id is rejected as InvalidTestId, and a number as the group
                // id gives InvalidGroupTestId as the array's first element.
                Assert.Equal("InvalidTestId", (string)Test(42, HealthyQueue)["DiagnoseInfo"]["Result"]);
                Assert.Equal("InvalidGroupTestId", (string)JArray.Parse(Commands.Program.Run("group", "{\"Id\":7}"))[0]["DiagnoseInfo"]["Result"]);
                foreach (string unreadable in new[] { "", "{\"Id\":\"Bogus\"}" })
                {
                    // Main with "test" reads its request from standard input, so each unreadable
                    // request is supplied there; empty input and an unknown Id both end with exit
                    // code 2.
                    Console.SetIn(new StringReader(unreadable));
                    Assert.Equal(2, Commands.Program.Main(new[] { "test" }));
                }
                // Disposing inside the block makes the next run report that the desktop extension
                // is not running; the using statement then calls Dispose a second time.
                machine.Dispose();
                Assert.Equal("DesktopExtensionNotRunning", (string)Test("PrintJobStuckInQueue", HealthyQueue)["DiagnoseInfo"]["Result"]);
            }
        }

        [Fact]
        public async Task DeviceHelperDisablesEnablesAndReadsStatus()
        {
            const string node = @"USBPRINT\CALMELIXINKLINE_2980\7&9C7D004&0&USB007";
            using (var machine = new TestMachine())
            {
                // Each helper reply carries lines in resultStrings: the first names the node and
                // its new state, and the second of the status reply holds the status and problem
                // numbers.
                Assert.Equal(node + ": Disabled", (string)(await DeviceHelper.DisableAsync(node, "printer"))["resultStrings"][0]);
                Assert.Equal("Status: 25175040, Problem: 22", (string)(await DeviceHelper.GetStatusAsync(node, "printer"))["resultStrings"][1]);
                Assert.Equal(node + ": Enabled", (string)(await DeviceHelper.EnableAsync(node, "printer"))["resultStrings"][0]);
                // Enabling sets the node's problem code back to 0 in the machine.
                Assert.Equal(0, (int)machine.Device(node)["problem"]);
            }
        }

        [Fact]
        public async Task WsdDiscoveryServerFindsEveryPrinter()
        {
            using (var machine = new TestMachine())
            {
                // A concurrent bag lets Received add entries from whichever thread raises the
                // event.
                var received = new ConcurrentBag<string>();
                var server = new WsdDiscoveryServer(new WsdApiHelper());
                server.Received += (sender, args) => received.Add(args.Device.Id + " " + args.Device.Address);
                int stopped = 0;
                server.Stopped += (sender, args) => stopped++;
                // Start returns true and raises no Stopped event right away; the 2-second delay
                // gives replies time to arrive before Stop.
                Assert.True(await server.Start(TimeSpan.FromSeconds(3)));
                Assert.Equal(0, stopped);
                await Task.Delay(2000);
                server.Stop();
                // Each expected entry is "urn:uuid:<id> <address>", the same shape the handler
                // builds, and both sides are sorted so arrival order does not matter.
                string[] printers = machine.Machine["printers"].Select(p => "urn:uuid:" + p["id"] + " " + p["address"]).OrderBy(p => p).ToArray();
                Assert.Equal(printers, received.OrderBy(p => p));

                var byAddress = await new WsdDiscoveryServer(new WsdApiHelper()).SearchByAddress(IPAddress.Parse("127.0.0.22"), TimeSpan.FromSeconds(3));
                Assert.Equal("VCL540B2 (Calmelix Laserline 540)", byAddress.Name);
                // printers[0] splits into its urn id and its address, so searching by the id must
                // return that address.
                var byId = await new WsdDiscoveryServer(new WsdApiHelper()).SearchById(printers[0].Split(' ')[0], TimeSpan.FromSeconds(3));
                Assert.Equal(printers[0].Split(' ')[1], byId.Address);
            }
        }
    }
}
