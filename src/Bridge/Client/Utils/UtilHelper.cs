using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using Ixvevo.Bridge.Client.Error;

namespace Ixvevo.Bridge.Client.Utils
{
    /// <summary>
    /// Logs a failure to an event source and builds the exception the caller throws, with the
    /// error code as HResult. One instance per event source and service error table.
    /// </summary>
    public sealed class UtilHelper
    {
        /// <summary>
        /// Name of the event written for every failure.
        /// </summary>
        private const string ExceptionEventName = "BridgeException";

        /// <summary>
        /// Event source that failures are written to.
        /// </summary>
        private readonly EventSource logger;
        /// <summary>
        /// Message lookup in the service's error table.
        /// </summary>
        private readonly RpcErrorHelper errorHelper;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Event source to write failures to</param>
        /// <param name="errorMessages">The service's error table, keyed by client error code</param>
        public UtilHelper(EventSource logger, Dictionary<int, string> errorMessages)
        {
            this.logger = logger;
            errorHelper = new RpcErrorHelper(errorMessages);
        }

        /// <summary>
        /// Gets the error table's message for a client error code.
        /// </summary>
        /// <param name="errorCode">Client error code (already mapped by ErrorParser)</param>
        /// <returns>The table's message, or a plain fallback text</returns>
        public string GetErrorMessage(int errorCode)
        {
            return errorHelper.GetErrorMessage(errorCode);
        }

        /// <summary>
        /// Writes the failure to the event source at the given level and returns (does not throw)
        /// an exception carrying the message and the error code as HResult.
        /// </summary>
        /// <param name="functionName">Name of the failing function, for the log</param>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Cause, or null</param>
        /// <param name="errorCode">Value of the exception's HResult</param>
        /// <param name="level">Event level of the log entry</param>
        /// <returns>The exception for the caller to throw</returns>
        public Exception GenerateException(string functionName, string message, Exception innerException, int errorCode, EventLevel level)
        {
            if (logger != null && logger.IsEnabled())
            {
                logger.Write(ExceptionEventName, new EventSourceOptions { Level = level }, new
                {
                    FunctionName = functionName ?? string.Empty,
                    Message = message ?? string.Empty,
                    ErrorCode = errorCode,
                    InnerException = innerException == null ? string.Empty : innerException.ToString()
                });
            }

            return new RpcClientException(message, innerException, errorCode);
        }
    }
}
