namespace HP.WsdDiscovery.Facades
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using Ixvevo.WsdDiscovery.Facades;
    using Ixvevo.WsdDiscovery.Interfaces;

    /// <summary>
    /// This class is a facade for the HttpClient class.
    /// It was created to allow exposing the WsdSearch interfaces throughout
    /// the library and to allow for better unit testing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WindowsHttpClientFacade : IWindowsHttpClient
    {
        /// <summary>
        /// Backing field.
        /// </summary>
        private readonly HttpClient _netClient;

        /// <summary>
        /// Dispose flag.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsHttpClientFacade"/> class.
        /// </summary>
        /// <param name="handler">The message handler to send through; null for a direct
        /// connection (no proxy, no cookies).</param>
        /// <param name="credentials">Credentials for the default handler; null for none. Ignored
        /// when a handler is given.</param>
        public WindowsHttpClientFacade(HttpMessageHandler handler, ICredentials credentials)
        {
            // Devices are on the local network, so no proxy is used.
            _netClient = handler != null
                ? new HttpClient(handler)
                : new HttpClient(new HttpClientHandler { UseProxy = false, UseCookies = false, Credentials = credentials });
        }

        #region IWindowsHttpClient implementation

        /// <summary>
        /// Gets or sets the Timeout; it can only be changed before the first request.
        /// </summary>
        public TimeSpan Timeout
        {
            get { return _netClient.Timeout; }
            set { _netClient.Timeout = value; }
        }

        /// <summary>
        /// Creates content holding the given bytes.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public IWindowsHttpContent CreateContent(byte[] bytes)
        {
            return new WindowsHttpContentFacade(new ByteArrayContent(bytes));
        }

        /// <summary>
        /// Posts the content. A failed request (no connection, timeout, ...) gives a response
        /// facade holding the error, which EnsureSuccessStatusCode rethrows.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="content"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<IWindowsHttpResponseMessage> PostAsync(Uri uri, IWindowsHttpContent content, CancellationToken cancellationToken)
        {
            try
            {
                HttpContent netContent = content == null ? null : (HttpContent)content.GetBackingField();
                HttpResponseMessage response = await _netClient.PostAsync(uri, netContent, cancellationToken);
                return new WindowsHttpResponseMessageFacade(response);
            }
            catch (Exception e)
            {
                return new WindowsHttpResponseMessageFacade(e);
            }
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose protected method.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    this._netClient.Dispose();
                }

                this._disposed = true;
            }
        }

        #endregion
    }
}
