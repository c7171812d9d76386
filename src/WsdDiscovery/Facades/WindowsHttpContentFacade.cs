namespace Ixvevo.WsdDiscovery.Facades
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    using Interfaces;

    /// <summary>
    /// This class is a facade for the HttpContent class.
    /// It was created to allow exposing the WsdSearch interfaces throughout
    /// the library and to allow for better unit testing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WindowsHttpContentFacade : IWindowsHttpContent
    {
        /// <summary>
        /// Backing field.
        /// </summary>
        private readonly HttpContent _netContent;

        /// <summary>
        /// Dispose flag.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsHttpContentFacade"/> class.
        /// </summary>
        /// <param name="content"></param>
        public WindowsHttpContentFacade(HttpContent content)
        {
            // A null content is accepted here, but every member that reads the wrapped content
            // then throws InvalidOperationException.
            _netContent = content;
        }

        #region IWindowsHttpContent implementation

        /// <summary>
        /// Gets or sets the Content-Type header, for example "application/soap+xml".
        /// </summary>
        public string ContentTypeHeader
        {
            get
            {
                if (_netContent != null)
                {
                    // Null when the content has no Content-Type header.
                    return _netContent.Headers.ContentType == null ? null : _netContent.Headers.ContentType.ToString();
                }

                throw new InvalidOperationException();
            }

            set
            {
                if (_netContent != null)
                {
                    // Parameters such as "; charset=utf-8" are accepted; null removes the header.
                    // Badly formed text throws FormatException.
                    _netContent.Headers.ContentType = value == null ? null : MediaTypeHeaderValue.Parse(value);
                    return;
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Reads the whole content.
        /// </summary>
        /// <returns></returns>
        public Task<byte[]> ReadAsByteArrayAsync()
        {
            if (_netContent != null)
            {
                return _netContent.ReadAsByteArrayAsync();
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Backing method.
        /// </summary>
        /// <returns></returns>
        public object GetBackingField()
        {
            // Gives callers the wrapped HttpContent so it can be handed to System.Net.Http.
            if (_netContent != null)
            {
                return _netContent;
            }

            throw new InvalidOperationException();
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // Disposing the facade also disposes the wrapped content.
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
                    if (this._netContent != null)
                    {
                        this._netContent.Dispose();
                    }
                }

                this._disposed = true;
            }
        }

        #endregion
    }
}
