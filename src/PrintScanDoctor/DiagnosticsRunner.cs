/*
 * Runs one print diagnostic and records its outcome on a response object. The constructor builds a
 * DiagnosticsData for the request's print queue name, and every issue GetDiagnosticsObject
 * creates, apart from the print spooler check, shares it. RunDiagnostics picks the issue by the
 * response's test id and runs Diagnose; for AllChecks requests it also runs Fix when a problem was
 * found. Exceptions from either step are stored on the response instead of escaping.
 */
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues;
using Ixvevo.PrintScanDoctor.Issues.Print;
using Ixvevo.PrintScanDoctor.Issues.Shared;
using System;
using System.Diagnostics.Tracing;

namespace Ixvevo.PrintScanDoctor
{
    class DiagnosticsRunner
    {
        private readonly PsdrTestRequest request;
        private readonly DiagnosticsData diagnosticsData;

        public DiagnosticsRunner(PsdrTestRequest request)
        {
            this.request = request;
            this.diagnosticsData = new DiagnosticsData(request.PrintQueueName);
        }

        internal void RunDiagnostics(PsdrTestResponse response)
        {
            // A test id with no case in GetDiagnosticsObject yields null, which the else branch
            // records as a diagnose failure.
            var issue = GetDiagnosticsObject(response.Id);

            if (issue != null)
            {
                // Diagnose
                try
                {
                    response.DiagnoseInfo = issue.Diagnose();
                }
                catch (Exception diagnoseException)
                {
                    response.SetDiagnoseFailed(diagnoseException);
                }

                // Fix if appropriate
                if (RequestType.AllChecks == request.Type)
                {
                    // The result check sits inside the try so that an exception while reading
                    // DiagnoseInfo is recorded as a fix failure too.
                    try
                    {
                        // Fix runs only when diagnosis found a problem; any other result leaves
                        // FixInfo untouched.
                        if (DiagnoseResult.ProblemFound == response.DiagnoseInfo.Result)
                        {
                            response.FixInfo = issue.Fix();
                        }
                    }
                    catch (Exception fixException)
                    {
                        response.SetFixFailed(fixException);
                    }
                }
            }
            else
            {
                response.SetDiagnoseFailed(new Exception("Received null issue object"));
            }
        }
        
        private Issue GetDiagnosticsObject(TestId testId)
        {
            Issue issue = null;
            switch (testId)
            {
                // The only case built without the shared DiagnosticsData.
                case TestId.PrintSpooler:
                    issue = new PrintSpoolerIssue(testId);
                    break;
                case TestId.PrintJobStuckInQueue:
                    issue = new PrintJobStuckInQueueIssue(diagnosticsData, testId);
                    break;
                case TestId.PrinterOffline:
                    issue = new PrinterOfflineIssue(diagnosticsData, testId);
                    break;
                case TestId.PrintQueueErrors:
                    issue = new PrintQueueIssue(diagnosticsData, testId);
                    break;
                case TestId.PortMismatch:
                    issue = new PortMismatchIssue(diagnosticsData, testId);
                    break;
                case TestId.DriverCheck:
                    issue = new DriverIssue(diagnosticsData, testId);
                    break;
                case TestId.DeviceManager:
                    issue = new DeviceManagerIssue(diagnosticsData, testId);
                    break;
            }

            return issue;
        }
    }
}
