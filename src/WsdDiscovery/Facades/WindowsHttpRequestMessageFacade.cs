namespace Ixvevo.WsdDiscovery.Facades
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net.Http;

    using Interfaces;

    /// <summary>
    /// This class is a facade for the Windows HttpRequestMessage class.
    /// It was created to allow exposing the WsdSearch interfaces throughout 
    /// the library and to allow for better unit testing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is a facade.")]
    public class WindowsHttpRequestMessageFacade : IWindowsHttpRequestMessage
    {
        /// <summary>
        /// Backing field.
        /// </summary>
        private readonly HttpRequestMessage _netRequestMessage;
        
        /// <summary>
        /// Dispose flag.
        /// </summary>
        private bool _disposed;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsHttpRequestMessageFacade"/> class.
        /// </summary>
        /// <param name="request"></param>
        public WindowsHttpRequestMessageFacade(HttpRequestMessage request)
        {
            // A null request is accepted here, but every member that reads the wrapped message
            // then throws InvalidOperationException instead of a null reference error.
            _netRequestMessage = request;

            // Content stays null when the request has no body, so callers must check Content
            // before using it.
            if (request != null && request.Content != null)
            {
                Content = new WindowsHttpContentFacade(request.Content);
            }
        }

        #region IWindowsHttpRequestMessage implementation

        /// <summary>
        /// Backing method.
        /// </summary>
        /// <returns></returns>
        public object GetBackingField()
        {
            // Gives callers the wrapped HttpRequestMessage so it can be handed back to
            // System.Net.Http; there is no backing object to return when the facade was built from
            // null.
            if (_netRequestMessage != null)
            {
                return _netRequestMessage;
            }

            throw new InvalidOperationException();
        }

        #endregion

        #region IWindowsHttpRequestMessage implementation

        /// <summary>
        /// Gets or sets the Content.
        /// </summary>
        public IWindowsHttpContent Content { get; set; }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // Disposing the facade also disposes the wrapped request, so the request must not be
            // used elsewhere afterwards.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose protected method.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless; the wrapped request is disposed at
            // most once.
            if (!this._disposed)
            {
                if (disposing)
                {
                    if (this._netRequestMessage != null)
                    {
                        this._netRequestMessage.Dispose();
                    }
                }

                this._disposed = true;
            }
        }

        #endregion

        #region IWindowsHttpRequestMessage implementation

        /// <summary>
        /// Gets the Headers.
        /// </summary>
        public IDictionary<string, string> Headers
        {
            get
            {
                if (_netRequestMessage != null)
                {
                    // Don't like this here as it is also item three in the excessive coupling above, but the API returns an HttpHeaders object from the standard.
                    // Converting that to a Dictionary (adapter class).
                    return _netRequestMessage.Headers.ToDictionary(h => h.Key, h => string.Join(",", h.Value));
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets or sets the Method.
        /// </summary>
        public HttpMethod Method
        {
            get
            {
                if (_netRequestMessage != null)
                {
                    return _netRequestMessage.Method;
                }
                
                throw new InvalidOperationException();
            }

            set
            {
                if (_netRequestMessage != null)
                {
                    _netRequestMessage.Method = value;
                    return;
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets the Properties.
        /// </summary>
        public IDictionary<string, object> Properties
        {
            get
            {
                if (_netRequestMessage != null)
                {
                    return _netRequestMessage.Properties;
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets or sets the RequestUri.
        /// </summary>
        public Uri RequestUri
        {
            get
            {
                if (_netRequestMessage != null)
                {
                    return _netRequestMessage.RequestUri;
                }

                throw new InvalidOperationException();
            }

            set
            {
                if (_netRequestMessage != null)
                {
                    _netRequestMessage.RequestUri = value;
                    return;
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets or sets the Version.
        /// </summary>
        public string Version
        {
            get
            {
                if (_netRequestMessage != null)
                {
                    // Version is exposed as text, for example 1.1 becomes "1.1".
                    return _netRequestMessage.Version.ToString();
                }

                throw new InvalidOperationException();
            }

            set
            {
                // The setter does nothing when there is no wrapped request, unlike the other
                // setters, which throw. System.Version throws on null or badly formed text such as
                // "abc".
                if (_netRequestMessage != null)
                {
                    _netRequestMessage.Version = new Version(value);
                }
            }
        }

        #endregion

        /// <summary>
        /// To string override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Builds the request line and headers of a raw HTTP request, for example "GET /x
            // HTTP/1.1" followed by CRLF. The final blank line ends the header block.
            var message = Method + " " + RequestUri + " HTTP/" + Version + "\r\n";
            message = Headers.Aggregate(message, (current, hdr) => current + (hdr.Key + ": " + hdr.Value + "\r\n"));
            message += "\r\n";
            return message;
        }
    }
}
