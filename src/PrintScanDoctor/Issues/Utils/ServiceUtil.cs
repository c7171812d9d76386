/*
 * Queries and controls Windows services by name through the asynchronous WindowsNTHelper, blocking
 * on each call through Task.Run and Wait. The two Ensure methods build on the others. They read
 * the status, and if it is not 4 they read the startup type, set it to 2 when it differs, and then
 * start the service. A failed startup-type change is only logged and the start is still attempted;
 * the result of StartService becomes the method's result.
 */
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.SDKs.WindowsNTSDK;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    internal class ServiceUtil
    {
        /// <summary>
        /// The status goes into the out parameter before any change, so callers see the value read
        /// before the start attempt, not after it. When that status is 4, the method returns true
        /// without touching the service.
        /// </summary>
        public static bool EnsureSpoolerRunning(out ulong spoolerServiceStatus)
        {
            LoggerUtil.LogEntry();
            
            spoolerServiceStatus = GetServiceStatus("Spooler");
            if (4 != spoolerServiceStatus)
            {
                ulong spoolerServiceStartupType = GetServiceStartupType("Spooler");
                LoggerUtil.LogInfo(string.Format("Get spoolerServiceStartupType={0}", spoolerServiceStartupType));
                if (2 != spoolerServiceStartupType)
                {
                    bool result = SetServiceStartupType("Spooler", 2);
                    LoggerUtil.LogInfo(string.Format("Set spooler start type, status={0}", result));
                }

                LoggerUtil.LogInfo("Starting the spooler.");
                // This path returns straight from StartService, so the exit log line below is
                // written only when no start was needed.
                return StartService("Spooler");
            }

            LoggerUtil.LogExit();
            return true;
        }

        /// <summary>
        /// Runs the same sequence as EnsureSpoolerRunning for any service name, but leaves through
        /// a single exit that logs the outcome. With a status of 4 it returns true after only the
        /// status read.
        /// </summary>
        public static bool EnsureServiceisRunning(string serviceName)
        {
            LoggerUtil.LogEntry("serviceName=" + serviceName);
            ulong serviceStatus = 0;
            bool retValue = true;

            serviceStatus = GetServiceStatus(serviceName);
            if (4 != serviceStatus)
            {
                // Set service as Auto Start, so that PC boot time spooler will be running
                ulong serviceStartupType = GetServiceStartupType(serviceName);
                LoggerUtil.LogInfo(string.Format("Get GetServiceStartupType={0}", serviceStartupType));
                if (2 != serviceStartupType)
                {
                    bool result = SetServiceStartupType(serviceName, 2);
                    LoggerUtil.LogInfo(string.Format("Set service start type, status={0}", result));
                }

                retValue = StartService(serviceName);
            }

            LoggerUtil.LogExit(string.Format("isRunning={0}", retValue));
            return retValue;
        }

        /// <summary>
        /// Returns the helper's status number unchanged; 4 is the value the Ensure methods treat as
        /// needing no start.
        /// </summary>
        public static ulong GetServiceStatus(string serviceName)
        {
            LoggerUtil.LogEntry("serviceName=" + serviceName);

            ulong retValue = 0;
            var asyncTask = Task<ulong>.Run(async () =>
            {
                return await WindowsNTHelper.GetNTServiceStatusAsync(serviceName);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("serviceState={0}", retValue));
            return retValue;
        }

        public static bool StartService(string serviceName)
        {
            LoggerUtil.LogEntry("serviceName=" + serviceName);

            bool retValue = false;
            var asyncTask = Task<bool>.Run(async () =>
            {
                return await WindowsNTHelper.StartNTServiceAsync(serviceName);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("retValue={0}", retValue));

            return retValue;
        }


        public static bool StopService(string serviceName)
        {
            LoggerUtil.LogEntry("serviceName=" + serviceName);

            // The true initial value is always overwritten by the helper's result before it is
            // returned.
            bool retValue = true;
            var asyncTask = Task<bool>.Run(async () =>
            {
                return await WindowsNTHelper.StopNTServiceAsync(serviceName);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("result={0}", retValue));

            return retValue;
        }

        public static ulong GetServiceStartupType(string serviceName)
        {
            LoggerUtil.LogEntry("serviceName=" + serviceName);
            ulong retValue = 0;

            var asyncTask = Task<ulong>.Run(async () =>
            {
                return await WindowsNTHelper.GetNTServiceStartupTypeAsync(serviceName);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;
            
            LoggerUtil.LogExit(string.Format("retValue={0}", retValue));
            return retValue;
        }


        /// <summary>
        /// Passes the numeric startup type to the helper unchanged; the Ensure methods call it only
        /// with 2, and only when the current type differs.
        /// </summary>
        public static bool SetServiceStartupType(string serviceName, ulong serviceStartupType)
        {
            LoggerUtil.LogEntry(string.Format("serviceName={0}, serviceStartupType={1}", serviceName, serviceStartupType));

            bool retValue = false;
            var asyncTask = Task<bool>.Run(async () =>
            {
                return await WindowsNTHelper.SetNTServiceStartupTypeAsync(serviceName, serviceStartupType);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("retValue={0}", retValue));

            return retValue;
        }
    }
}
