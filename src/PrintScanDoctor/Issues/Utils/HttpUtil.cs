/*
 * Network helpers for reaching a device by host name or address: an ICMP ping with retries, an
 * HTTP GET of XML documents, and a check for whether a resource name appears in the device's
 * /DevMgmt/DiscoveryTree.xml. The blocking methods wait on the async ReadXmlDataAsync through
 * Task.Run. Failures become false or an "ERROR:" string instead of being thrown, except for a
 * malformed uri.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    internal class HttpUtil
    {
        /// <summary>
        /// Tries up to maxRetries pings and stops at the first success. It sleeps 500 ms after each
        /// failure, including the last one. A maxRetries of zero or less returns false without
        /// pinging.
        /// </summary>
        public static bool Ping(string ipOrHostName, int maxRetries)
        {
            LoggerUtil.LogEntry(string.Format(" ipOrHostName={0}, maxRetries={1}", ipOrHostName, maxRetries));
            bool isPinging = false;
            for (int i = 0; i < maxRetries; i++)
            {
                isPinging = Ping(ipOrHostName);
                if (isPinging)
                {
                    break;
                }

                Task.Run(async () => await Task.Delay(500)).Wait();
            }

            LoggerUtil.LogExit("isPinging=" + isPinging);
            return isPinging;
        }

        public static bool Ping(string ipOrHostName)
        {
            LoggerUtil.LogEntry("ipOrHostName=" + ipOrHostName);
            bool isPinging = false;
            if (string.IsNullOrEmpty(ipOrHostName))
            {
                return isPinging;
            }

            // Exceptions from Send are logged and reported as false, the same as any reply whose
            // status is not Success.
            try
            {
                using Ping pingSender = new Ping();
                if(IPStatus.Success == pingSender.Send(ipOrHostName).Status)
                {
                    isPinging = true;
                }
            }
            catch(Exception ex)
            {
                LoggerUtil.LogException(ex);
            }

            LoggerUtil.LogExit("isPinging=" + isPinging);
            return isPinging;
        }

        /// <summary>
        /// True when the fetched discovery tree text contains resourceXml anywhere, as a plain
        /// substring test. An empty host returns false without a request.
        /// </summary>
        internal static bool IsLedmUriSupported(string ipOrHostName, string resourceXml)
        {
            LoggerUtil.LogEntry("ipOrHostName=" + ipOrHostName + ", resourceXml=" + resourceXml);
            bool isUriSupported = false;
            if (string.IsNullOrEmpty(ipOrHostName))
            {
                return isUriSupported;
            }

            string response = "";
            string uri = "http://" + ipOrHostName + "/DevMgmt/DiscoveryTree.xml";
            Task.Run(async () => response = await ReadXmlDataAsync(uri)).Wait();
            if (!string.IsNullOrEmpty(response) && response.Contains(resourceXml))
            {
                isUriSupported = true;
            }

            LoggerUtil.LogExit("isUriSupported=" + isUriSupported);
            return isUriSupported;
        }

        /// <summary>
        /// Blocking wrapper. An empty uri gives "" here, whereas ReadXmlDataAsync returns "ERROR:
        /// Null Uri" for the same input.
        /// </summary>
        public static string ReadXmlData(string uri)
        {
            LoggerUtil.LogEntry("uri=" + uri);
            string xmlData = "";
            if (string.IsNullOrEmpty(uri))
            {
                return xmlData;
            }

            Task.Run(async () => xmlData = await ReadXmlDataAsync(uri)).Wait();
            LoggerUtil.LogExit("result=" + xmlData);

            return xmlData;
        }

        public static async Task<string> ReadXmlDataAsync(string uri)
        {
            LoggerUtil.LogEntry("uri=" + uri);
            string xmlData = null;
            if (string.IsNullOrEmpty(uri))
            {
                return "ERROR: Null Uri";
            }

            // A malformed uri throws UriFormatException here, before the try, so it reaches the
            // caller instead of becoming an error string.
            Uri httpUri = new Uri(uri);
            // A new HttpClient per call, disposed with its connections when the call ends.
            using HttpClient httpClient = new HttpClient();
            HttpResponseMessage response = new HttpResponseMessage();

            try
            {
                response = await httpClient.GetAsync(httpUri);
                // A non-success HTTP status throws here, so the body of an error response is never
                // returned.
                response.EnsureSuccessStatusCode();
                xmlData = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                // On any failure the result is "ERROR:[HResult in hex][message]" in place of the
                // body, so callers can tell a failure by its "ERROR:" prefix.
                xmlData = "ERROR:[" + ex.HResult.ToString("X") + "][" + ex.Message + "]";
                LoggerUtil.LogException(ex);
            }

            LoggerUtil.LogExit("xmlData=" + xmlData);
            return xmlData;
        }
    }
}
