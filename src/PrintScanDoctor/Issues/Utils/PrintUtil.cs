/*
 * Exposes printer and port operations as blocking calls over the asynchronous PsdrHelper API, and
 * logs entry and exit around most of them. Each wrapper runs the helper call on the thread pool
 * through Task.Run and waits for its result, so callers get plain values. The single-field getters
 * each fetch the whole printer-info object again. The three port filters each fetch the full port
 * list again and pick names from it by description text or by name prefix. No state is kept
 * between calls.
 */
using Ixvevo.Bridge.Client.SDKs.PsdrSDK;
using Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    internal static class PrintUtil
    {
        /// <summary>
        /// Sends one command to the named queue and blocks until the helper returns its success
        /// flag; the command-specific methods further down all route through here.
        /// </summary>
        public static bool SetPrinterInfo(string printQueueName, PrintCommands command)
        {
            LoggerUtil.LogEntry(string.Format("printQueueName={0}, command={1}", printQueueName, command));

            bool retValue = false;
            // The await runs inside Task.Run, so its continuation does not need the caller's
            // synchronization context, and blocking on Wait below does not deadlock a UI thread.
            // An exception from the helper comes out of Wait wrapped in an AggregateException.
            var asyncTask = Task<bool>.Run(async () =>
            {
                return await PsdrHelper.SetPrinterInfoAsync(printQueueName, command);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("result={0}", retValue));

            return retValue;
        }

        /// <summary>
        /// Blocks on the helper to create a port from the given name and address, and returns the
        /// helper's success flag unchanged.
        /// </summary>
        public static bool CreateTcpIpPort(string portName, string ipAddress)
        {
            LoggerUtil.LogEntry("portName=" + portName + ", ipAddress=" + ipAddress);

            bool retValue = false;
            var asyncTask = Task<bool>.Run(async () =>
            {
                return await PsdrHelper.CreateTcpIpPortAsync(portName, ipAddress);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("result={0}", retValue));

            return retValue;
        }

        /// <summary>
        /// Returns the helper's JSON description of the queue as is; the getters below read the
        /// jobs, status, portName, driverName and attributes keys from it.
        /// </summary>
        public static JObject GetPrinterInfo(string printQueueName)
        {
            LoggerUtil.LogEntry("printQueueName=" + printQueueName);

            JObject retValue = null;
            var asyncTask = Task<JObject>.Run(async () =>
            {
                return await PsdrHelper.GetPrinterInfoAsync(printQueueName);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("printerInfo={0}", retValue));

            return retValue;
        }

        /// <summary>
        /// Each getter of this kind makes its own GetPrinterInfo round trip, so reading two fields
        /// costs two helper calls. When several fields are needed, call GetPrinterInfo once and
        /// read the keys from that object.
        /// </summary>
        public static int GetPrintQueueJobsCount(string printQueueName)
        {
            LoggerUtil.LogEntry("printQueueName=" + printQueueName);
            int retValue = 0;

            retValue = GetPrinterInfo(printQueueName).Value<int>("jobs");

            LoggerUtil.LogExit(string.Format("JobsInQueue={0}", retValue));
            return retValue;
        }

        public static int GetPrinterStatus(string printQueueName)
        {
            LoggerUtil.LogEntry("printQueueName=" + printQueueName);
            int retValue = 0;

            retValue = GetPrinterInfo(printQueueName).Value<int>("status");

            LoggerUtil.LogExit(string.Format("printerStatus={0}", retValue));
            return retValue;
        }

        public static string GetPrinterPortName(string printQueueName)
        {
            LoggerUtil.LogEntry("printQueueName=" + printQueueName);
            string retValue = null;

            retValue = GetPrinterInfo(printQueueName).Value<string>("portName");

            LoggerUtil.LogExit("portName=" + retValue);
            return retValue;
        }

        public static string GetPrinterDriverName(string printQueueName)
        {
            LoggerUtil.LogEntry("printQueueName=" + printQueueName);
            string retValue = null;

            retValue = GetPrinterInfo(printQueueName).Value<string>("driverName");

            LoggerUtil.LogExit("driverName=" + retValue);
            return retValue;
        }

        public static int GetPrinterAttributes(string printQueueName)
        {
            LoggerUtil.LogEntry("printQueueName=" + printQueueName);
            int retValue = 0;

            retValue = GetPrinterInfo(printQueueName).Value<int>("attributes");

            LoggerUtil.LogExit(string.Format("printerStatus={0}", retValue));
            return retValue;
        }

        /// <summary>
        /// Clearing jobs, setting the printer online and resuming are the same SetPrinterInfo call
        /// with a different PrintCommands value.
        /// </summary>
        public static bool ClearPrintJobs(string printQueueName)
        {
            return SetPrinterInfo(printQueueName, PrintCommands.ClearPrintJobs);
        }

        public static bool SetPrinterStateOnline(string printQueueName)
        {
            return SetPrinterInfo(printQueueName, PrintCommands.SetPrinterOnline);
        }

        public static bool SetPrinterStateResume(string printQueueName)
        {
            return SetPrinterInfo(printQueueName, PrintCommands.ResumePrinter);
        }

        /// <summary>
        /// Blocks on the helper to assign the named port to the queue and returns its success flag.
        /// </summary>
        public static bool SetPrinterPort(string printQueueName, string portName)
        {
            LoggerUtil.LogEntry("printQueueName=" + printQueueName + ", portName=" + portName);

            bool retValue = false;
            var asyncTask = Task<bool>.Run(async () =>
            {
                return await PsdrHelper.SetPrinterPortAsync(printQueueName, portName);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("result={0}", retValue));

            return retValue;
        }

        /// <summary>
        /// Unlike its neighbours this logs nothing; ToObject converts the helper's JArray into a
        /// list of strings, one per element.
        /// </summary>
        public static List<string> GetPrintQueueList()
        {
            var asyncTask = Task<JArray>.Run(async () =>
            {
                return await PsdrHelper.GetPrintQueueListAsync();
            });
            asyncTask.Wait();

            return asyncTask.Result.ToObject<List<string>>();
        }

        /// <summary>
        /// Returns the raw port array, whose entries the filters below read through their portName
        /// and portDescription keys. When the array is null, the exit log prints an empty count.
        /// </summary>
        public static JArray GetPrinterPortsList()
        {
            LoggerUtil.LogEntry();

            JArray retValue = null;
            var asyncTask = Task<JArray>.Run(async () =>
            {
                return await PsdrHelper.GetPrinterPortsListAsync();
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("portsArrayCount={0}", retValue?.Count));

            return retValue;
        }

        /// <summary>
        /// Returns null when the port list is null, and an empty list when no port matches.
        /// Matching is an ordinal, case-sensitive substring test on the description, so a port
        /// described as "Standard TCP/IP Port" is kept whatever its name.
        /// </summary>
        public static List<string> GetTcpIpPrinterPortsList()
        {
            LoggerUtil.LogEntry();
            List<string> retValue = null;

            var jArray = GetPrinterPortsList();
            if (jArray != null)
            {
                retValue = new List<string>();
                foreach (var jObj in jArray)
                {
                    var portName = jObj.Value<string>("portName");
                    if (jObj.Value<string>("portDescription").Contains("Standard TCP/IP Port"))
                    {
                        retValue.Add(portName);
                    }
                }
            }

            LoggerUtil.LogExit(string.Format("tcpIpPortListCount={0}", retValue?.Count));
            return retValue;
        }

        /// <summary>
        /// Selects by name alone, using the default case-sensitive prefix comparison: "WSD-1234" is
        /// kept, while "wsd-1234" or a port described as a TCP/IP port is not. As above, the result
        /// is null for a null port list.
        /// </summary>
        public static List<string> GetWsdPrinterPortsList()
        {
            LoggerUtil.LogEntry();
            List<string> retValue = null;

            var jArray = GetPrinterPortsList();
            if (jArray != null)
            {
                retValue = new List<string>();
                foreach (var jObj in jArray)
                {
                    var portName = jObj.Value<string>("portName");
                    if (portName.StartsWith("WSD-"))
                    {
                        retValue.Add(portName);
                    }
                }
            }

            LoggerUtil.LogExit(string.Format("wsdPortListCount={0}", retValue?.Count));
            return retValue;
        }

        /// <summary>
        /// Combines both tests in one pass, so a port that meets both is added only once. Take
        /// ports "WSD-a" and "IP_x", with "IP_x" described as "Standard TCP/IP Port": both are
        /// returned here, while each of the two filters above returns one of them.
        /// </summary>
        public static List<string> GetNetworkPrinterPorts()
        {
            LoggerUtil.LogEntry();
            List<string> retValue = null;

            var jArray = GetPrinterPortsList();
            if (jArray != null)
            {
                retValue = new List<string>();
                foreach (var jObj in jArray)
                {
                    var portName = jObj.Value<string>("portName");

                    if (jObj.Value<string>("portDescription").Contains("Standard TCP/IP Port")
                        || portName.StartsWith("WSD-"))
                    {
                        retValue.Add(portName);
                    }
                }
            }

            LoggerUtil.LogExit(string.Format("networkPrinterPortsListCount={0}", retValue?.Count));
            return retValue;
        }
    }
}
