namespace Ixvevo.Bridge.Client.Error
{
    /// <summary>
    /// Turns a service's own error number into the code that the client's exceptions carry as
    /// HResult.
    /// </summary>
    public static class ErrorParser
    {
        /// <summary>
        /// High bits put on every non-zero service error number. With them a service code can
        /// never equal a Windows code such as 5 (access denied) or 0x6BA (RPC server unavailable),
        /// which callers also compare with HResult.
        /// </summary>
        private const int ServiceApplicationErrorPrefix = unchecked((int)0xA0040000);

        /// <summary>
        /// Maps a service error number to its client error code.
        /// </summary>
        /// <param name="serviceErrorCode">The service's own error number; 0 is success.</param>
        /// <returns>0 for 0, otherwise the number with the service application prefix.</returns>
        public static int ServiceApplicationErrorCode(int serviceErrorCode)
        {
            if (serviceErrorCode == 0)
            {
                return 0;
            }

            return ServiceApplicationErrorPrefix | serviceErrorCode;
        }
    }
}
