namespace Ixvevo.WsdDiscovery.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// An HTTP client.
    /// </summary>
    public interface IWindowsHttpClient : IDisposable
    {
        /// <summary>
        /// Gets or sets the time to wait for a response; set it before the first request.
        /// </summary>
        TimeSpan Timeout { get; set; }

        /// <summary>
        /// Creates request content holding the given bytes.
        /// </summary>
        /// <param name="bytes">The body.</param>
        /// <returns>The content; the caller disposes it.</returns>
        IWindowsHttpContent CreateContent(byte[] bytes);

        /// <summary>
        /// Posts content to a URI. A request that fails gives a response whose
        /// EnsureSuccessStatusCode throws the error.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="content">The body, made by <see cref="CreateContent"/>.</param>
        /// <param name="cancellationToken">Cancels the request.</param>
        /// <returns>The response; the caller disposes it.</returns>
        Task<IWindowsHttpResponseMessage> PostAsync(Uri uri, IWindowsHttpContent content, CancellationToken cancellationToken);
    }

    /// <summary>
    /// The body of an HTTP request or response.
    /// </summary>
    public interface IWindowsHttpContent : IDisposable
    {
        /// <summary>
        /// Gets or sets the Content-Type header, for example "application/soap+xml".
        /// </summary>
        string ContentTypeHeader { get; set; }

        /// <summary>
        /// Reads the whole body.
        /// </summary>
        /// <returns>The bytes of the body.</returns>
        Task<byte[]> ReadAsByteArrayAsync();

        /// <summary>
        /// Gets the wrapped content object.
        /// </summary>
        /// <returns>The wrapped content.</returns>
        object GetBackingField();
    }

    /// <summary>
    /// An HTTP request.
    /// </summary>
    public interface IWindowsHttpRequestMessage : IDisposable
    {
        /// <summary>
        /// Gets or sets the body.
        /// </summary>
        IWindowsHttpContent Content { get; set; }

        /// <summary>
        /// Gets the headers, multiple values joined by ",".
        /// </summary>
        IDictionary<string, string> Headers { get; }

        /// <summary>
        /// Gets or sets the method.
        /// </summary>
        HttpMethod Method { get; set; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        IDictionary<string, object> Properties { get; }

        /// <summary>
        /// Gets or sets the URI.
        /// </summary>
        Uri RequestUri { get; set; }

        /// <summary>
        /// Gets or sets the HTTP version, for example "1.1".
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Gets the wrapped request object.
        /// </summary>
        /// <returns>The wrapped request.</returns>
        object GetBackingField();
    }

    /// <summary>
    /// An HTTP response.
    /// </summary>
    public interface IWindowsHttpResponseMessage : IDisposable
    {
        /// <summary>
        /// Gets the body.
        /// </summary>
        IWindowsHttpContent Content { get; }

        /// <summary>
        /// Gets the headers, multiple values joined by ",".
        /// </summary>
        IDictionary<string, string> Headers { get; }

        /// <summary>
        /// Gets the Location header.
        /// </summary>
        Uri LocationHeader { get; }

        /// <summary>
        /// Gets a value indicating whether the status code is 2xx.
        /// </summary>
        bool IsSuccessStatusCode { get; }

        /// <summary>
        /// Gets or sets the reason phrase.
        /// </summary>
        string ReasonPhrase { get; set; }

        /// <summary>
        /// Gets or sets the request that led to this response.
        /// </summary>
        IWindowsHttpRequestMessage RequestMessage { get; set; }

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        int StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the HTTP version, for example "1.1".
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Throws when the request failed or the status code is not 2xx.
        /// </summary>
        /// <returns>The response.</returns>
        IWindowsHttpResponseMessage EnsureSuccessStatusCode();

        /// <summary>
        /// Gets the wrapped response object.
        /// </summary>
        /// <returns>The wrapped response.</returns>
        object GetBackingField();
    }
}
