namespace Ixvevo.WsdDiscovery.Facades
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net;
    using System.Net.Http;

    using Interfaces;

    /// <summary>
    /// This class is a facade for the Windows HttpResponseMessage class.
    /// It was created to allow exposing the WsdSearch interfaces throughout 
    /// the library and to allow for better unit testing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Houston, we have a facade.")]
    public class WindowsHttpResponseMessageFacade : IWindowsHttpResponseMessage
    {
        /// <summary>
        /// Backing field.
        /// </summary>
        private readonly HttpResponseMessage _netResponseMessage;

        /// <summary>
        /// Backing field.
        /// </summary>
        private readonly WindowsHttpRequestMessageFacade _requestMessage;
        
        /// <summary>
        /// Backing field.
        /// </summary>
        private readonly IWindowsHttpContent _content;

        /// <summary>
        /// Dispose flag.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsHttpResponseMessageFacade"/> class.
        /// </summary>
        /// <param name="response"></param>
        public WindowsHttpResponseMessageFacade(HttpResponseMessage response)
        {
            _netResponseMessage = response;

            // Each facade is built only when the response has that part; a missing one stays null.
            if (response != null && response.RequestMessage != null)
            {
                _requestMessage = new WindowsHttpRequestMessageFacade(response.RequestMessage);
            }

            if (response != null && response.Content != null)
            {
                _content = new WindowsHttpContentFacade(response.Content);
            }
        }

        /// <summary>
        /// Looking at the behavior of "GetAsync" from the HttpClient class when it encounters an error
        /// it will throw an exception but because the underlying data type is a Task, we don't have a 
        /// nice way to catch it and return it so the facade constructor captures it and it can be accessed
        /// later via the exposed property.
        /// </summary>
        /// <param name="err"></param>
        public WindowsHttpResponseMessageFacade(Exception err)
        {
            // Every other member throws InvalidOperationException for a facade built this way;
            // only LastError and EnsureSuccessStatusCode report the stored error.
            LastError = err;
        }

        /// <summary>
        /// Gets the last error (auto property).
        /// </summary>
        public Exception LastError { get; private set; }

        #region IDisposable implementation

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // Disposing the facade disposes the wrapped response together with its request and
            // content wrappers.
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
                    if (this._netResponseMessage != null)
                    {
                        this._netResponseMessage.Dispose();
                    }

                    if (this._requestMessage != null)
                    {
                        this._requestMessage.Dispose();
                    }

                    if (this._content != null)
                    {
                        this._content.Dispose();
                    }
                }

                this._disposed = true;
            }
        }

        #endregion

        #region IWindowsHttpResponseMessage implementation

        /// <summary>
        /// Return ensure success status code.
        /// </summary>
        /// <returns></returns>
        public IWindowsHttpResponseMessage EnsureSuccessStatusCode()
        {
            // A stored error is rethrown before the status is checked, so a failed request shows
            // up when the caller checks for success. Using throw on the stored exception resets
            // its stack trace.
            if (LastError != null)
            {
                throw LastError;
            }

            if (_netResponseMessage != null)
            {
                // The result is this facade, so disposing it disposes this one.
                _netResponseMessage.EnsureSuccessStatusCode();
                return this;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Backing method.
        /// </summary>
        /// <returns></returns>
        public object GetBackingField()
        {
            if (_netResponseMessage != null)
            {
                return _netResponseMessage;
            }

            throw new InvalidOperationException();
        }
        #endregion

        #region IWindowsHttpResponseMessage implementation

        /// <summary>
        /// Gets the Content.
        /// </summary>
        public IWindowsHttpContent Content
        {
            get
            {
                return this._content;
            }
        }

        /// <summary>
        /// Gets the Headers.
        /// </summary>
        public IDictionary<string, string> Headers
        {
            get
            {
                if (_netResponseMessage != null)
                {
                    // Don't like this here as it is also item three in the excessive coupling above, but the API returns an HttpHeaders object from the standard.
                    // Converting that to a Dictionary (adapter class).
                    return _netResponseMessage.Headers.ToDictionary(h => h.Key, h => String.Join(",", h.Value));
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets the LocationHeader.
        /// </summary>
        public Uri LocationHeader
        {
            get
            {
                // HttpResponseHeaders.Location throws FormatException when the raw header is not a
                // valid URI, so the raw text is parsed by hand in the catch block.
                try
                {
                    if (_netResponseMessage != null)
                    {
                        return _netResponseMessage.Headers.Location;
                    }
                }
                catch (FormatException)
                {
                    if (!Headers.ContainsKey("Location"))
                    {
                        return null;
                    }

                    string location = Headers["Location"];
                    if (location.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && location.Substring(7).Contains('/'))
                    {
                        location = location.Substring(location.IndexOf('/', 7));
                    }
                    else if (location.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && location.Substring(8).Contains('/'))
                    {
                        location = location.Substring(location.IndexOf('/', 8));
                    }

                    // Creating a relative Uri can still throw UriFormatException when the
                    // remaining text is not valid as a relative reference.
                    return new Uri(location, UriKind.Relative);
                }

                // This is reached only when there is no wrapped response; a missing Location
                // header that parses normally returns null from the try block.
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsSuccessStatusCode.
        /// </summary>
        public bool IsSuccessStatusCode
        {
            get
            {
                if (_netResponseMessage != null)
                {
                    return _netResponseMessage.IsSuccessStatusCode;
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets or sets the ReasonPhrase.
        /// </summary>
        public string ReasonPhrase
        {
            get
            {
                if (_netResponseMessage != null)
                {
                    return _netResponseMessage.ReasonPhrase;
                }

                throw new InvalidOperationException();
            }

            set
            {
                if (_netResponseMessage != null)
                {
                    _netResponseMessage.ReasonPhrase = value;
                    return;
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets or sets the RequestMessage.
        /// </summary>
        public IWindowsHttpRequestMessage RequestMessage
        {
            get
            {
                return this._requestMessage;
            }

            set
            {
                if (_netResponseMessage != null && value != null)
                {
                    // If the object passed in is not backed by an HttpRequestMessage, the wrapped
                    // response's RequestMessage is set to null. The getter keeps returning the
                    // facade captured at construction, not the value set here.
                    _netResponseMessage.RequestMessage = value.GetBackingField() as HttpRequestMessage;
                    return;
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets or sets the StatusCode.
        /// </summary>
        public int StatusCode
        {
            get
            {
                if (_netResponseMessage != null)
                {
                    return (int)_netResponseMessage.StatusCode;
                }

                throw new InvalidOperationException();
            }

            set
            {
                if (_netResponseMessage != null)
                {
                    // Any integer is accepted here, because casting an int to an enum does not
                    // check the value.
                    _netResponseMessage.StatusCode = (HttpStatusCode)value;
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
                if (_netResponseMessage != null)
                {
                    return _netResponseMessage.Version.ToString();
                }

                throw new InvalidOperationException();
            }

            set
            {
                if (_netResponseMessage != null)
                {
                    _netResponseMessage.Version = new Version(value);
                    return;
                }

                throw new InvalidOperationException();
            }
        }
        #endregion

        /// <summary>
        /// To string override.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null reason phrase gives an empty one.
            string message = "HTTP/" + this.Version + " " + this.StatusCode + " " + this.ReasonPhrase?.ToUpper() + "\r\n";
            message = this.Headers.Aggregate(message, (current, hdr) => current + (hdr.Key + ": " + hdr.Value + "\r\n"));
            message += "\r\n";
            return message;
        }
    }
}
