using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.Error;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Bridge.Client.Utils
{
    /// <summary>
    /// Sends one command to a service over the RPC endpoint.
    /// Wire format: connect to the named pipe, write one line of UTF-8 JSON
    /// {"service": &lt;name&gt;, "command": &lt;id&gt;, "params": &lt;object&gt;} ending in "\n",
    /// read one line {"error": &lt;service error number, 0 = success&gt;, "result": &lt;JSON&gt;}, close.
    /// </summary>
    public static class RpcClientUtil
    {
        /// <summary>
        /// How long a call waits for the server to accept the connection.
        /// </summary>
        private const int ConnectTimeoutMilliseconds = 2000;

        /// <summary>
        /// RPC_S_SERVER_UNAVAILABLE: the HResult of a call that nothing answers.
        /// </summary>
        private const int RpcServerUnavailable = 0x6BA;

        /// <summary>
        /// Dates stay strings, so JSON text passes through unchanged.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        /// <summary>
        /// Runs one service command and converts its result.
        /// </summary>
        /// <typeparam name="T">Type the reply's "result" converts to</typeparam>
        /// <param name="client">Client of the endpoint</param>
        /// <param name="utilHelper">Makes the exceptions; holds the service's error table</param>
        /// <param name="logger">Event source the call is logged to</param>
        /// <param name="serviceName">Service that handles the command</param>
        /// <param name="commandParamsJson">The command's params, a JSON object</param>
        /// <param name="commandId">The command's id in its service</param>
        /// <returns>The reply's "result" as T (default(T) for a null result)</returns>
        /// <exception cref="RpcClientException">HResult 0x6BA when nothing answers at the
        /// endpoint within 2 s; ErrorParser.ServiceApplicationErrorCode(error) with the table's
        /// message when the service replies with an error.</exception>
        public static async Task<T> RunCustomCapabilityCommandAsync<T>(RpcClient client, UtilHelper utilHelper, EventSource logger, string serviceName, string commandParamsJson, uint commandId)
        {
            string functionName = "RunCustomCapabilityCommandAsync(" + serviceName + ", " + commandId + ")";

            JObject request = new JObject
            {
                { "service", serviceName },
                { "command", commandId },
                { "params", string.IsNullOrEmpty(commandParamsJson) ? new JObject() : JsonConvert.DeserializeObject<JToken>(commandParamsJson, JsonSettings) }
            };
            byte[] requestBytes = new UTF8Encoding(false).GetBytes(request.ToString(Formatting.None) + "\n");

            if (logger != null && logger.IsEnabled())
            {
                logger.Write("RpcCommand", new EventSourceOptions { Level = EventLevel.Verbose }, new { ServiceName = serviceName, CommandId = commandId });
            }

            string replyLine;
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", client.EndpointName, PipeDirection.InOut, PipeOptions.Asynchronous))
                {
                    await pipe.ConnectAsync(ConnectTimeoutMilliseconds);
                    await pipe.WriteAsync(requestBytes, 0, requestBytes.Length);
                    await pipe.FlushAsync();

                    using (StreamReader reader = new StreamReader(pipe, new UTF8Encoding(false)))
                    {
                        replyLine = await reader.ReadLineAsync();
                    }
                }
            }
            catch (Exception e) when (e is TimeoutException || e is IOException)
            {
                throw utilHelper.GenerateException(functionName, "The RPC server is unavailable: nothing answers at endpoint " + client.EndpointName, e, RpcServerUnavailable, EventLevel.Error);
            }

            if (replyLine == null)
            {
                throw utilHelper.GenerateException(functionName, "The RPC server is unavailable: no reply from endpoint " + client.EndpointName, null, RpcServerUnavailable, EventLevel.Error);
            }

            JObject reply = JsonConvert.DeserializeObject<JObject>(replyLine, JsonSettings);
            int error = reply.Value<int?>("error") ?? 0;
            if (error != 0)
            {
                int errorCode = ErrorParser.ServiceApplicationErrorCode(error);
                throw utilHelper.GenerateException(functionName, utilHelper.GetErrorMessage(errorCode), null, errorCode, EventLevel.Error);
            }

            JToken result = reply["result"];
            if (result == null || result.Type == JTokenType.Null)
            {
                return default(T);
            }

            return result.ToObject<T>();
        }
    }
}
