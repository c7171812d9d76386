namespace Ixvevo.Bridge.Client.Utils
{
    /// <summary>
    /// A client for one RPC endpoint. The endpoint name is the name of a local named pipe; the
    /// client only holds the name, and every call (RpcClientUtil) opens its own connection.
    /// </summary>
    public sealed class RpcClient
    {
        /// <summary>
        /// Name of the named pipe the server listens on.
        /// </summary>
        public string EndpointName { get; private set; }

        /// <summary>
        /// Private; clients are made by GetClientForEndpoint.
        /// </summary>
        /// <param name="endpointName">Pipe name</param>
        private RpcClient(string endpointName)
        {
            EndpointName = endpointName;
        }

        /// <summary>
        /// Gets a client for an endpoint. Nothing is connected here, so this never fails because
        /// the server is not running (helpers call it from their static constructors).
        /// </summary>
        /// <param name="endpointName">Pipe name the server registers</param>
        /// <returns>The client</returns>
        public static RpcClient GetClientForEndpoint(string endpointName)
        {
            return new RpcClient(endpointName);
        }
    }
}
