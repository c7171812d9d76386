using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvevo.PrintScanDoctor.Enums;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Ixvevo.PrintScanDoctor.Commands
{
    /// <summary>
    /// The start: reads one request as JSON from standard input, runs it and writes the response
    /// as JSON to standard output. "test" takes a PsdrTestRequest, "group" a PsdrGroupTestRequest.
    /// </summary>
    public static class Program
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            Formatting = Formatting.Indented
        };

        public static int Main(string[] args)
        {
            if (args.Length != 1 || (args[0] != "test" && args[0] != "group"))
            {
                Console.Error.WriteLine("usage: Ixvevo.PrintScanDoctor test|group < request.json");
                return 2;
            }

            string response;
            try
            {
                response = Run(args[0], Console.In.ReadToEnd());
            }
            catch (JsonException e)
            {
                Console.Error.WriteLine("unreadable request: " + e.Message);
                return 2;
            }

            Console.WriteLine(response);
            return 0;
        }

        /// <summary>
        /// Runs one request of the given verb and returns the response JSON: one PsdrTestResponse
        /// for "test", an array of them for "group". A request that can't be read throws a
        /// JsonException.
        /// </summary>
        public static string Run(string verb, string requestJson)
        {
            LoggerUtil.LogEntry("verb=" + verb);
            object response;
            if (verb == "group")
            {
                PsdrGroupTestRequest groupRequest = ReadRequest<PsdrGroupTestRequest>(requestJson);
                PsdrTestRequest request = new PsdrTestRequest
                {
                    PrintQueueName = groupRequest.PrintQueueName,
                    SerialNumber = groupRequest.SerialNumber,
                    Type = groupRequest.Type
                };
                if (groupRequest.Id == GroupTestId.All)
                {
                    response = RunTests(request, Enum.GetValues<TestId>());
                }
                else if (groupRequest.Id == GroupTestId.Multiple)
                {
                    response = RunTests(request, groupRequest.IdList ?? new List<TestId>());
                }
                else
                {
                    PsdrTestResponse invalidGroup = new PsdrTestResponse(default(TestId));
                    invalidGroup.SetDiagnoseFailed(DiagnoseResult.InvalidGroupTestId, ErrorMessages.InvalidInputParameters);
                    response = new[] { invalidGroup };
                }
            }
            else
            {
                PsdrTestRequest request = ReadRequest<PsdrTestRequest>(requestJson);
                response = RunTests(request, new[] { request.Id }).Single();
            }

            LoggerUtil.LogExit();
            return JsonConvert.SerializeObject(response, JsonSettings);
        }

        /// <summary>
        /// The request read from its JSON; an empty input throws as cut-off JSON does.
        /// </summary>
        private static T ReadRequest<T>(string requestJson)
        {
            T request = JsonConvert.DeserializeObject<T>(requestJson, JsonSettings);
            if (request == null)
            {
                throw new JsonSerializationException("The request is empty.");
            }

            return request;
        }

        /// <summary>
        /// Runs the tests in order through one DiagnosticsRunner, so that their checks share one
        /// DiagnosticsData.
        /// </summary>
        private static List<PsdrTestResponse> RunTests(PsdrTestRequest request, IEnumerable<TestId> testIds)
        {
            List<PsdrTestResponse> responses = new List<PsdrTestResponse>();
            DiagnosticsRunner runner = null;
            foreach (TestId testId in testIds)
            {
                PsdrTestResponse response = new PsdrTestResponse(testId);
                try
                {
                    if (!Enum.IsDefined(testId))
                    {
                        response.SetDiagnoseFailed(DiagnoseResult.InvalidTestId, ErrorMessages.InvalidTestID);
                    }
                    // Neither of these two checks reads a queue, so neither needs a queue name.
                    else if (testId != TestId.PrintSpooler && testId != TestId.DriverCheck && !CommonUtil.IsPrintQueueInstalled(request.PrintQueueName))
                    {
                        response.SetDiagnoseFailed(DiagnoseResult.InvalidPrintQueueName, ErrorMessages.InvalidPrintQueueName);
                    }
                    else
                    {
                        runner = runner ?? new DiagnosticsRunner(request);
                        if (!Task.Run(() => runner.RunDiagnostics(response)).Wait(response.GetPsdrTestTimeOutValueInMilliSeconds(testId)))
                        {
                            // The check goes on in the background; it no longer writes into the reply.
                            response = new PsdrTestResponse(testId);
                            response.SetDiagnoseFailed(DiagnoseResult.OperationTimedout, ErrorMessages.OperationTimedOut);
                        }
                    }
                }
                catch (Exception e) when (IsRpcServerUnavailable(e))
                {
                    response.SetDiagnoseFailed(DiagnoseResult.DesktopExtensionNotRunning, ErrorMessages.DesktopExtensionNotRunning);
                }
                catch (Exception e)
                {
                    response.SetDiagnoseFailed(e);
                }

                responses.Add(response);
            }

            return responses;
        }

        private static bool IsRpcServerUnavailable(Exception exception)
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (e.HResult == Constants.RpcServerUnavailable)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
