using System;

namespace Ixvevo.Bridge.Client.Error
{
    /// <summary>
    /// Exception thrown by the Bridge client. Its HResult is the error code: a mapped service
    /// error (ErrorParser.ServiceApplicationErrorCode) or a Windows code such as 0x6BA.
    /// </summary>
    public sealed class RpcClientException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="innerException">Cause, or null</param>
        /// <param name="errorCode">Value given to HResult</param>
        public RpcClientException(string message, Exception innerException, int errorCode)
            : base(message, innerException)
        {
            HResult = errorCode;
        }
    }
}
