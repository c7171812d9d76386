using Ixvevo.PrintScanDoctor.Issues.Utils;
using System;
using System.Collections.Generic;

namespace Ixvevo.PrintScanDoctor.Enums
{
    /// <summary>
    /// This is a class that contains information about the results for a diagnose test.
    /// </summary>
    public class PsdrDiagnoseInfo
    {
        /// <summary>
        /// This property provides access to the result of a diagnostic test case.
        /// </summary>
        public DiagnoseResult Result { get; set; }

        /// <summary>
        /// This property provides access to a human readable message detailing the result of a 
        /// diagnostic test case.
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// This property provides access to the list of problems detected by the diagnostic test case.
        /// </summary>
        public List<DetectedProblemInfo> DetectedProblemList { get; set; }
    }

    /// <summary>
    /// This is a class that contains information about the results for a fix action test.
    /// </summary>
    public class PsdrFixInfo
    {
        /// <summary>
        /// This property provides access to the result of performing an action to fix a diagnosed problem.
        /// </summary>
        public FixResult Result { get; set; }

        /// <summary>
        /// This property provides access to a human readable message detailing the result of the fix action
        /// taken.
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// This property provides access to values that specify what fix actions have been attempted so far.
        /// </summary>
        public List<FixActionInfo> AttemptedFixActionList { get; set; }
    }

    /// <summary>
    /// This is a class that stores information about a diagnostic test case. This class is used by UWP apps
    /// to specify the diagnostic to perform to the desktop PSDR component via RPC.
    /// </summary>
    public class PsdrTestRequest
    {
        /// <summary>
        /// This property provides access to values that specify diagnostics to be performed.
        /// </summary>
        public TestId Id { get; set; }

        /// <summary>
        /// This property provides access to values that specify the name of the printqueue of the device for which
        /// the test is performed.
        /// </summary>
        public String PrintQueueName { get; set; }

        /// <summary>
        /// This property provides access to values that specify the serial number of the device for which the test
        /// is performed.
        /// </summary>
        public String SerialNumber { get; set; }

        /// <summary>
        /// This property provides access to values that specify the type of the request.
        /// </summary>
        public RequestType Type { get; set; }
    }

    /// <summary>
    /// This is a class that stores information about a group diagnostic test case. This class is used by UWP apps
    /// to specify the group diagnostic to perform to the desktop PSDR component via RPC.
    /// </summary>
    public class PsdrGroupTestRequest
    {
        /// <summary>
        /// This property provides access to values that specify diagnostics to be performed.
        /// </summary>
        public GroupTestId Id { get; set; }

        /// <summary>
        /// This property provides access to values that specify list of tests to be performed in the group test.
        /// </summary>
        public IList<TestId> IdList { get; set; }

        /// <summary>
        /// This property provides access to values that specify the name of the printqueue of the device for which
        /// the test is performed.
        /// </summary>
        public String PrintQueueName { get; set; }

        /// <summary>
        /// This property provides access to values that specify the serial number of the device for which the test
        /// is performed.
        /// </summary>
        public String SerialNumber { get; set; }

        /// <summary>
        /// This property provides access to values that specify the type of the request.
        /// </summary>
        public RequestType Type { get; set; }
    }

    /// <summary>
    /// This is a class that stores information about the results of a diagnostic and fix action test.
    /// It is used by the desktop PSDR component to communicate information to UWP apps via RPC.
    /// </summary>
    public class PsdrTestResponse
    {
        /// <summary>
        /// This property provides access to values that specify the diagnostic and fix action test for which
        /// the information is being communicated to UWP apps.
        /// </summary>
        public TestId Id { get; set; }

        /// <summary>
        /// This property provides access to details about a diagnostic test that have been detected and 
        /// recommended fix actions.
        /// </summary>
        public PsdrDiagnoseInfo DiagnoseInfo { get; set; }

        /// <summary>
        /// This property provides access to details about the result of performing one or multiple fix actions
        /// to automatically fix problems detected by a diagnostic test.
        /// </summary>
        public PsdrFixInfo FixInfo { get; set; }

        /// <summary>
        /// This property provides access to the time elapsed to perform both diagnostics and fix actions in this
        /// test object till that moment.
        /// </summary>
        public String TimeElapsed { get; set; }

        /// <summary>
        /// Time-out value for each diagnostic test.
        /// </summary>
        private readonly Dictionary<TestId, int> PsdrTestTimeOutMap = new Dictionary<TestId, int>()
        {
            { TestId.PrintSpooler, Constants.RunSingleTestDefaultTimeout}, { TestId.PrintJobStuckInQueue, Constants.RunSingleTestDefaultTimeout }, { TestId.DeviceManager, Constants.DeviceManagerTestTimeout },
            { TestId.PrintQueueErrors, Constants.RunSingleTestDefaultTimeout }, { TestId.DriverCheck, Constants.RunSingleTestDefaultTimeout }, { TestId.PrinterOffline, Constants.PrinterOfflineTestTimeout }, { TestId.PortMismatch, Constants.PortMismatchTestTimeout }
        };

        /// <summary>
        /// Starts both results at NotStarted, with null lists and empty messages. Callers must
        /// null-check the lists before using them, not just test them for emptiness.
        /// </summary>
        internal PsdrTestResponse(TestId testId)
        {
            Id = testId;
            DiagnoseInfo = new PsdrDiagnoseInfo();
            DiagnoseInfo.Result = DiagnoseResult.NotStarted;
            DiagnoseInfo.DetectedProblemList = null;
            DiagnoseInfo.Message = "";

            FixInfo = new PsdrFixInfo();
            FixInfo.Result = FixResult.NotStarted;
            FixInfo.AttemptedFixActionList = null;
            FixInfo.Message = "";

            // Initial elapsed value, in the same string format as the timeElapsed strings passed
            // in later.
            TimeElapsed = "0_0";
        }

        internal void SetDiagnoseFailed(DiagnoseResult result, String message)
        {
            DiagnoseInfo.Result = result;
            // Problems found before the failure are discarded, so a failed diagnose never returns
            // a partial list.
            DiagnoseInfo.DetectedProblemList = null;
            DiagnoseInfo.Message = message;
            LoggerUtil.LogInfo("Result=" + result.ToString() + ", Message=" + message);
        }

        internal void SetDiagnoseFailed(UacResponse uacResponse, String timeElapsed)
        {
            // Any response other than Declined is reported as the extension not running. This
            // covers, for example, a prompt that timed out.
            if (uacResponse == UacResponse.Declined)
            {
                DiagnoseInfo.Result = DiagnoseResult.UserDeclinedUAC;
                DiagnoseInfo.Message = Errors.NwCategoryMessageMap[PsdrNetworkCategoryResult.UserDeclinedUAC];
            }
            else
            {
                DiagnoseInfo.Result = DiagnoseResult.DesktopExtensionNotRunning;
                DiagnoseInfo.Message = Errors.NwCategoryMessageMap[PsdrNetworkCategoryResult.DesktopExtensionNotRunning];
            }
            DiagnoseInfo.DetectedProblemList = null;
            TimeElapsed = timeElapsed;
            LoggerUtil.LogInfo("Result=" + DiagnoseInfo.Result.ToString() + ", Message=" + DiagnoseInfo.Message);
        }

        /// <summary>
        /// Turns an exception into an InternalError result whose message includes the HRESULT.
        /// </summary>
        internal void SetDiagnoseFailed(Exception e)
        {
            LoggerUtil.LogException(e);
            DiagnoseInfo.Result = DiagnoseResult.InternalError;
            DiagnoseInfo.DetectedProblemList = null;
            DiagnoseInfo.Message = GetExceptionString(e);
            LoggerUtil.LogInfo("Result=" + DiagnoseInfo.Result.ToString() + ", Message=" + DiagnoseInfo.Message);
        }

        internal void SetFixFailed(Exception e)
        {
            LoggerUtil.LogException(e);
            FixInfo.Result = FixResult.Failed;
            FixInfo.Message = GetExceptionString(e);
            // Actions attempted before the exception are dropped, so the caller sees only the
            // failure message.
            FixInfo.AttemptedFixActionList = null;
        }

        private String GetExceptionString(Exception e)
        {
            // Formats an exception as its message followed by its HRESULT. For example, "Access is
            // denied. [-5 ]". The space before "]" is part of the output.
            return e.Message + " [" + e.HResult + " ]";
        }

        /// <summary>
        /// Method to get time-out value for a given diagnostic test.
        /// </summary>
        /// <param name="testId"></param>
        /// <returns></returns>
        internal int GetPsdrTestTimeOutValueInMilliSeconds(TestId testId)
        {
            // Tests missing from the map fall back to 60000 ms, which is 60 seconds.
            // PrinterOffline and PortMismatch get 150000 ms, which is 150 seconds.
            int timeOut = Constants.RunSingleTestDefaultTimeout;
            if (PsdrTestTimeOutMap.ContainsKey(testId))
            {
                timeOut = PsdrTestTimeOutMap[testId];
            }
            return timeOut;
        }
    }

    /// <summary>
    /// Describes a device for driver install. Progress is pushed back through the
    /// UpdateDriverResponse event.
    /// </summary>
    public class PsdrInstallRequest
    {
        /// <summary>
        /// This property provides access to values that specify the unique id of the device for which the test
        /// is performed.
        /// </summary>
        public String UUId { get; set; }

        /// <summary>
        /// This property provides access to values that specify the IP address of the device for which the test
        /// is performed.
        /// </summary>
        public String IpAddress { get; set; }

        /// <summary>
        /// This property provides access to values that specify the discovery timeout for which the test
        /// is performed.
        /// </summary>
        public uint DiscoveryTimeout { get; set; }

        public delegate void UpdateDriverEventHandler(PsdrUpdateDriverResponse response);
        // Event to update driver status
        public event UpdateDriverEventHandler UpdateDriverResponse;

        internal void SendUpdateDriverResponse(PsdrUpdateDriverResponse response)
        {
            // The response is dereferenced here, so a null response throws before any handler is
            // called.
            LoggerUtil.LogEntry("Result:" + response.Result + ", TimeElapsed:" + response.TimeElapsed + ", Message:" + response.Message);
            // The null-conditional call means that when no handler is subscribed, the response is
            // silently dropped.
            UpdateDriverResponse?.Invoke(response);
            LoggerUtil.LogExit();
        }

        public PsdrInstallRequest()
        {
            UUId = "";
            IpAddress = "";
            // A discovery timeout of 0 is the default left in place when the caller does not set
            // one.
            DiscoveryTimeout = 0;
        }
    }
}
