/*
 * Serializes a WS-Discovery SOAP Envelope with XmlSerializer and the shared Serns prefixes, then
 * either multicasts it over UDP through an IDatagramSocket or posts it over HTTP to Url and reads
 * the reply back into an Envelope. Derived classes fill Serns and set Url before posting. The
 * ApiHelper given at construction creates the HTTP client. Failures are logged and become null
 * results, while SoapMulticast reports true even when sending throws.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using HP.WsdDiscovery.Serialization;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using Ixvevo.WsdDiscovery.Interfaces;

namespace Ixvevo.WsdDiscovery.Facades
{
    //
    // Class: SoapBase
    // Summary: SoapBase provides abstraction of HTTP soap and SOAP UDP (including error handling)
    //          and facilitates use in Managers and Facades.
    public class WsdSoapBase
    {
        /// <summary>
        /// Stores the helper as given, with no null check; any later use of a null helper fails at
        /// that point.
        /// </summary>
        public WsdSoapBase(IWsdApiHelper apiHelper)
        {
            ApiHelper = apiHelper;
        }
        #region Protected members
        protected IWsdApiHelper ApiHelper { get; private set; }

        protected Guid Guid = Guid.NewGuid();
        /// <summary>
        /// Standard WS-Discovery IPv4 multicast group, parsed with IPAddress.Parse both as the
        /// group a socket joins and as the send target.
        /// </summary>
        protected string WsdDiscoveryHostName = "239.255.255.250";
        /// <summary>
        /// Must hold an absolute URL before SoapPost runs; a null or malformed value makes new Uri
        /// throw, which is logged and yields null.
        /// </summary>
        protected string Url;
        /// <summary>
        /// Empty until a derived constructor adds prefixes; both serializers emit these prefixes
        /// instead of generated ones.
        /// </summary>
        protected XmlSerializerNamespaces Serns = new XmlSerializerNamespaces();
        #endregion Protected members

        //
        // Method: SoapMulticast
        //         Send a UDP Soap Envelope multicast
        //
        // Input Parameters: Envelope, Datagram to Send
        //
        // Return Value: Bool: TRUE
        //

        protected async Task<bool> SoapMulticast(Envelope env, IDatagramSocket server)
        {
            LoggerUtil.LogInfo("SoapBase::SoapMulticast");

            try
            {
                XmlSerializer serializerIn = new XmlSerializer(typeof (Envelope));
                // UTF8Encoding(false) omits the byte order mark, so the payload starts directly
                // with the XML declaration.
                var settings = new XmlWriterSettings
                {
                    Encoding = new UTF8Encoding(false)
                };

                using (MemoryStream msTmp = new MemoryStream())
                {
                    // Disposing the writer before the Seek guarantees the whole document has been
                    // written into msTmp.
                    using (XmlWriter writer = XmlWriter.Create(msTmp, settings))
                    {
                        serializerIn.Serialize(writer, env, Serns);
                        writer.Flush();
                    }

                    // Send it off 
                    msTmp.Seek(0, SeekOrigin.Begin);

                    // 3702 is the WS-Discovery port; if the socket returns no stream, nothing is
                    // sent but the method still returns true.
                    TextWriter outStream = server.GetOutputStream(IPAddress.Parse(WsdDiscoveryHostName), "3702");
                    if (outStream != null)
                    {
                        await outStream.WriteAsync(Encoding.Default.GetChars(msTmp.ToArray()));
                    }
                }
            }
            catch (Exception e)
            {
                LoggerUtil.LogInfo("WsdSoapBase::SoapMulticast exception : " + e.Message);
            }
            // Returned even after a caught exception, so callers such as WsdDiscoveryServer arm
            // their timeout timer whether or not the probe left the socket.
            return true;
        }

        //
        // Method: SoapPost
        //         Send a HTTP Soap Envelope post
        //
        // Input Parameters: Envelope, Datagram to Serialize
        //
        // Return Value: Windows Http Response Message

        protected async Task<IWindowsHttpResponseMessage> SoapPost(Envelope env, TimeSpan timeout)
        {
            LoggerUtil.LogInfo("WsdSoapBase::SoapPost");

            string xml;
            using (MemoryStream ms = new MemoryStream())
            {
                XmlSerializer serializerIn = new XmlSerializer(typeof(Envelope));
                var settings = new XmlWriterSettings
                {
                    Encoding = new UTF8Encoding(false)
                };

                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    serializerIn.Serialize(writer, env, Serns);
                    writer.Flush();
                }

                ms.Seek(0, SeekOrigin.Begin);
                // The bytes are decoded to a string here and re-encoded at the next step into the
                // request body.
                xml = Encoding.UTF8.GetString(ms.ToArray(), 0, (int)ms.Length);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            IWindowsHttpResponseMessage response = null;

            try
            {
                var uri = new Uri(Url);

                using (IWindowsHttpClient httpClient = ApiHelper.CreateHttpClient())
                {
                    using (IWindowsHttpContent c = httpClient.CreateContent(bytes))
                    {
                        c.ContentTypeHeader = "application/soap+xml";
                        // This timeout bounds the whole post; expiry surfaces as an exception that
                        // the general catch logs before returning null.
                        httpClient.Timeout = timeout;
                        response =
                            await httpClient.PostAsync(uri, c, System.Threading.CancellationToken.None);
                        // Throws for any non-success status, so only successful responses are
                        // returned, and the caller then owns disposing them.
                        response.EnsureSuccessStatusCode();
                        return response;
                    }
                }
                    
            }
            catch (ObjectDisposedException)
            {
                // Returns null without logging, unlike other failures.
                return null;
            }
            catch (Exception e)
            {
                // A response that failed EnsureSuccessStatusCode is not returned, so it is disposed here.
                response?.Dispose();
                LoggerUtil.LogInfo("WsdSoapBase:SoapPost - got exception:" + e.Message);
            }
            return null;
        }

        //
        // Method: DeserializeResponseEnvelope
        //         Deserialize Envelope Respoonse
        //
        // Input Parameters: response message to Deserialize
        //
        // Return Value: DeserializedResponse Datagram - Envelope 
        //         

        protected async Task<Envelope> DeserializeResponseEnvelope(IWindowsHttpResponseMessage resp)
        {
            LoggerUtil.LogInfo("WsdSoapBase::DeserializeResponseEnvelope");
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Envelope));
                // Buffers the whole body before deserializing; any read or XML error returns null,
                // so callers must check the result.
                using (MemoryStream memStreamIn = new MemoryStream(await resp.Content.ReadAsByteArrayAsync()))
                {
                    return (Envelope)serializer.Deserialize(memStreamIn);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.LogInfo("Exception in WsdSoapBase:DeserializeResponseEnvelope" + e.Message);
                return null;
            }
        }


    }
}
