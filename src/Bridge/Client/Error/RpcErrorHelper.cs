using System.Collections.Generic;

namespace Ixvevo.Bridge.Client.Error
{
    /// <summary>
    /// Looks up the readable message for a client error code in a service's error table.
    /// </summary>
    public sealed class RpcErrorHelper
    {
        /// <summary>
        /// Text used for a code the table does not hold.
        /// </summary>
        private const string UnknownErrorMessage = "Unknown service error";

        /// <summary>
        /// Error table, keyed by the codes ErrorParser.ServiceApplicationErrorCode makes.
        /// </summary>
        private readonly Dictionary<int, string> errorMessages;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorMessages">The service's error table (e.g. PsdrServiceErrors.ErrorMessages).</param>
        public RpcErrorHelper(Dictionary<int, string> errorMessages)
        {
            this.errorMessages = errorMessages;
        }

        /// <summary>
        /// Gets the message for an error code.
        /// </summary>
        /// <param name="errorCode">Client error code (already mapped by ErrorParser).</param>
        /// <returns>The table's message, or one plain fallback text when the table has none.</returns>
        public string GetErrorMessage(int errorCode)
        {
            string message;
            if (errorMessages != null && errorMessages.TryGetValue(errorCode, out message))
            {
                return message;
            }

            return UnknownErrorMessage;
        }
    }
}
