using System;
using System.IO;
using System.Linq;
using Ixvevo.PrintScanDoctor.Commands;
using Ixvevo.Stubs.ExtensionHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// The endpoint, the printers' ports and some of the checks' state are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixvevo.PrintScanDoctor.Tests
{
    /// <summary>
    /// The stand-in host of stubs/ started in this process with the tests' machine; one per test.
    /// </summary>
    internal sealed class TestMachine : IDisposable
    {
        private static readonly string MachineFile = Path.Combine(AppContext.BaseDirectory, "Machines", "machine.json");

        internal TestMachine()
        {
            Environment.SetEnvironmentVariable("PSDR_MACHINE_FILE", MachineFile);
            Host = MachineHost.Start(MachineFile);
        }

        internal MachineHost Host { get; }

        internal JObject Machine => Host.Machine;

        internal JObject Queue(string name) => (JObject)Machine["queues"].First(queue => (string)queue["name"] == name);

        internal JObject Service(string name) => (JObject)Machine["services"].First(service => (string)service["name"] == name);

        internal JObject Device(string instanceId) => (JObject)Machine["devices"].First(device => (string)device["instanceId"] == instanceId);

        public void Dispose() => Host.Dispose();

        /// <summary>
        /// Runs one request through the start, as "test" on standard input would.
        /// </summary>
        internal static JObject Test(object testId, string queueName, string type = "DiagnoseOnly") =>
            JObject.Parse(Commands.Program.Run("test", JsonConvert.SerializeObject(new { Id = testId, PrintQueueName = queueName, Type = type })));

        internal static string[] Problems(JObject response) =>
            response["DiagnoseInfo"]["DetectedProblemList"].Select(problem => (string)problem["ProblemId"]).ToArray();

        internal static string[] Actions(JObject response) =>
            response["FixInfo"]["AttemptedFixActionList"].Select(action => (string)action["ActionId"] + ":" + (string)action["Status"]).ToArray();
    }
}
