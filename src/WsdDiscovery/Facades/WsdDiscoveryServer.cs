#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using HP.WsdDiscovery.Serialization;
using Ixvevo.PrintScanDoctor.Issues.Utils;
using Ixvevo.WsdDiscovery.Interfaces;

#endregion

namespace Ixvevo.WsdDiscovery.Facades
{
    /// <summary>
    /// Finds devices by multicasting WS-Discovery messages from every local IPv4 interface, or by
    /// posting one probe to a single address. Only replies from the two accepted manufacturer
    /// strings are reported through Received.
    /// </summary>
    public class WsdDiscoveryServer : WsdSoapBase, IWsdDiscoveryServer
    {
        public string WsdSearchType { get; set; }

        #region Constructor
        public WsdDiscoveryServer(IWsdApiHelper apiHelper) : base(apiHelper)
        {
            // "wsdp:Device" only resolves because the "wsdp" prefix is registered in Serns below.
            // A search type with another prefix needs that prefix added here too.
            WsdSearchType = WSD_DISCOVERY_DEFAULT_SEARCH_TYPE;
            Serns.Add("soap", "http://www.w3.org/2003/05/soap-envelope");
            Serns.Add("wsa", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            Serns.Add("wsd", "http://schemas.xmlsoap.org/ws/2005/04/discovery");
            Serns.Add("hpd", "http://www.hp.example/schemas/imaging/con/discovery/2006/09/19");
            Serns.Add("sca", "http://schemas.microsoft.com/windows/2006/08/wdp/scan");
            Serns.Add("wsdp", "http://schemas.xmlsoap.org/ws/2006/02/devprof");

            _socketList = new List<IDatagramSocket>();
        }
        #endregion

        #region IWsdDiscoveryServer Members

        public event EventHandler Started;
        public event DiscoveryReceivedEventHandler Received;
        public event DiscoveryReceivedEventHandler Stopped;

        //
        // Method: Start
        //         Start a new discovery process
        //         Public method, entry point application use
        //
        // Input Parameters: timeout
        //
        // Return Value: none

        public async Task<bool> Start(TimeSpan timeout)
        {
            LoggerUtil.LogInfo("WsdDiscoveryServer::Start");
            // Stays true only if every interface succeeds. With no IPv4 interface it stays true.
            bool bRet = true;

            // send out the probe message on every local host address
            IReadOnlyList<IPAddress> hosts = ApiHelper.GetHostNames();

            // send message for each IP V4 address found
            foreach (var elem in hosts)
                if (elem.AddressFamily == AddressFamily.InterNetwork)
                {
                    // create a soap probe for each elem value
                    Envelope env = CreateProbe();

                    env.body.ProbeType.Types = WsdSearchType;
                    bRet = await Start(elem, env, timeout) && bRet;

                }
            // With no timer armed, no interface sent, so Stopped is raised here with a null
            // device. Otherwise the timer callback raises it when the last timer expires.
            if (Stopped != null && _timerList.Count == 0)
            {
                var wsdDiscoveryReceivedEventArgs = new WsdDiscoveryReceivedEventArgs {Device = null};
                Stopped.Invoke(this, wsdDiscoveryReceivedEventArgs);
            }
            return bRet;
        }

        public void Stop()
        {
            LoggerUtil.LogInfo("WsdDiscoveryServer::Stop");

            // Set before the sockets close, so a SearchByAddress post still in flight drops its
            // reply.
            _stopDiscovery = true;

            foreach (var socket in _socketList.ToList().Where(socket => socket != null))
            {
                // Unhooked before Dispose so a datagram arriving late cannot raise Received.
                // Timers are left running and call Stop again when they fire.
                socket.MessageReceived -= Server_MessageReceived;
                socket.Dispose();
            }
            if (_socketList != null)
            {
                _socketList.Clear();
            }
        }
 
        public async Task<IWsdDiscoveredDevice> SearchByAddress(IPAddress address, TimeSpan timeout)
        {
            LoggerUtil.LogInfo("WsdDiscoveryServer::SearchByAddress");

            // Cleared so that a Stop from an earlier search does not suppress this one.
            _stopDiscovery = false;
            Url = "http://" + address + "/StableWSDiscoveryEndpoint/schemas-xmlsoap-org_ws_2005_04_discovery";

            Envelope env = CreateProbe();

            try
            {
            using (IWindowsHttpResponseMessage resp = await SoapPost(env, timeout))
            {
                if ((resp != null) && resp.IsSuccessStatusCode && !_stopDiscovery)
                {
                    Envelope envResp = null;
                    try
                    { envResp = await DeserializeResponseEnvelope(resp); }
                    catch (Exception e)
                    { LoggerUtil.LogInfo("SearchByAddress" + e.Message); }

                    if ((envResp != null) && (envResp.body.ProbeMatchesType != null))
                    {
                        HP.Libs.WsdDiscovery.Serialization.ProbeMatchType[] pr = envResp.body.ProbeMatchesType.ProbeMatch;
                        // Only the first probe match is used; any others are ignored.
                        if ((pr != null) && (pr.Length > 0))
                        {
                            WsdDiscoveredDevice dev = new WsdDiscoveredDevice();

                            if (await dev.Initialize(pr[0], ApiHelper))
                            {
                                LoggerUtil.LogInfo("Printer found by IP : {0}" + dev.Address);
                                return dev;
                            }
                        }
                    }
                }
                }
            }
            catch (Exception exc)
            {
                LoggerUtil.LogInfo("SearchByAddress" + exc.Message);
            }

            LoggerUtil.LogInfo("WsdDiscoveryServer::SearchByAddress Failed");
            return null;
        }

        public async Task<IWsdDiscoveredDevice> SearchById(string struuid, TimeSpan timeout)
        {
            LoggerUtil.LogInfo("WsdDiscoveryServer::SearchById");


            IWsdDiscoveredDevice dev = null;
            // Runs on whichever thread raises Received. It keeps only a device whose Id equals the
            // requested one and ignores null devices.
            DiscoveryReceivedEventHandler callback = (sender, args) =>
                                                         {
                                                             IWsdDiscoveredDevice newDev = args.Device;
                                                             if ((newDev != null) && (newDev.Id == struuid))
                                                                dev = newDev;
                                                         };
            Received += callback;

            IReadOnlyList<IPAddress> hosts = ApiHelper.GetHostNames();

            // send message for each IP V4 address found
            foreach (var elem in hosts)
                if (elem.AddressFamily == AddressFamily.InterNetwork)
                {
                    // create a soap probe for each elem value
                    Envelope env = CreateResolve(struuid);
                    // Each call also arms a timer of the same length that closes every socket when
                    // it fires.
                    await Start(elem, env, timeout);
                }

            if (Started != null)
            {
                Started(this, EventArgs.Empty);
            }

            // The wait starts after all sends finish. For example, 2 s adds 20,000,000 ticks to
            // the current local time.
            long ticksEnd = (DateTime.Now.Add(timeout)).Ticks;

            while ((dev == null) && (DateTime.Now.Ticks < ticksEnd))
            {
                await Task.Delay(10);
            }

            // Unhooked so replies arriving later cannot overwrite the returned device.
            Received -= callback;

            return dev;
        }

        #endregion

        //
        // Method: NotifyFound
        //         Notify the presence of printer from WSD. Typically called from the application
        //         If application wants Wsd to notify printer without adhering to WSD standards
        //         For example - Manila printers.  Application will discover printer by plling
        //
        // Input Parameters: IWsdDiscoveredDevice 
        //
        // Return Value: none
        //
        public void NotifyFound(IWsdDiscoveredDevice device)
        {
            // Unlike multicast replies, this skips the manufacturer check and passes null through
            // as given.
            if (Received != null)
            {
                Received(this, new WsdDiscoveryReceivedEventArgs { Device = device });
            }
        }        


        //
        // Method: Start
        //         Internal method
        //         Make call back and Invoke Recieved event.  App thread initialize the Device object as per info available to it
        //
        // Input Parameters: hostIp, envelope, timeout
        //
        // Return Value: bool
        //         
        private async Task<bool> Start(IPAddress hostIp, Envelope envelope, TimeSpan timeout)
        {
            LoggerUtil.LogInfo("WsdDiscoveryServer::Start(IPAddress hostIp, Envelope env)");

            bool bRet = false;

            // Added to the list before binding, so Stop still disposes the socket if binding or
            // joining throws.
            IDatagramSocket socket = ApiHelper.CreateDatagramSocket();

            _socketList.Add(socket);

            /*If next statemend throws exception (and for some reason we can't change its access rights)
                * then discover will not properly work*/
            socket.MessageReceived += Server_MessageReceived;

            // try to open the socket and start the datagram listener
            await socket.BindEndpointAsync(hostIp, "0");

            /* when you specify the IP address, you utilize the local interface, where as specifying the name uses the default interface*/
            socket.JoinMulticastGroup(IPAddress.Parse(WsdDiscoveryHostName));

            if (await SoapMulticast(envelope, socket))
            {
                IWsdTimer timer = ApiHelper.CreateTimer();
                timer.Interval = timeout;

                // Tag holds this delegate so the handler can detach itself when it fires.
                EventHandler<object> timerCallback = (sender, args) =>
                                                         {
                                                             IWsdTimer t = (IWsdTimer) sender;
                                                             t.Stop();
                                                             t.Tick -= t.Tag as EventHandler<object>;
                                                             t.Tag = null;
                                                             // Closes the sockets of every interface, not just
                                                             // this one, so the first timer to expire ends
                                                             // listening everywhere.
                                                             Stop();
                                                             if (_timerList.Count > 0)
                                                             {
                                                                 // Timers are only counted here. Index 0 is removed
                                                                 // whichever timer fired, and Stopped is raised when
                                                                 // none remain.
                                                                 _timerList.RemoveAt(0);
                                                                 if ((_timerList.Count == 0) && (Stopped != null))
                                                                 {
                                                                     var e = new WsdDiscoveryReceivedEventArgs {Device = null};
                                                                     Stopped(this,e);
                                                                 }
                                                             }
                                                         };
                timer.Tick += timerCallback;
                timer.Tag = timerCallback;
                timer.Start();
                _timerList.Add(timer);
                // Raised once per interface that sent successfully, with null event args.
                if (Started != null)
                    Started(this, null);

                bRet = true;
            }
            else
            {
                // Only this interface's socket is closed; the others keep listening.
                socket.MessageReceived -= Server_MessageReceived;
                socket.Dispose();
                _socketList.Remove(socket);
            }

            return bRet;
        }

        //
        // Method: Server_MessageReceived
        //         Below method is called by Win8 or WP8 API implementation on recieving SOAP response
        //         Internal method, intializes device
        //         Invokes Recieved, so that App thrad can process the device object
        //
        // Input Parameters:  sender, eventHandler
        //
        // Return Value: none
        //

        private async void Server_MessageReceived(object sender, IDatagramSocketMessageReceivedEventArgs args)
        {
            // This is async void, so an exception escaping it could not be observed by any caller.
            // Everything is caught and logged here.
            try
            {
                using (MemoryStream strm = new MemoryStream(args.Data))
                {
                    IPAddress ip = args.RemoteAddress;

                    LoggerUtil.LogInfo("Got a SOAP response from " + ip);

                    WsdDiscoveredDevice dev = new WsdDiscoveredDevice();
                    // A reply that fails to initialize is also logged as an unsupported
                    // manufacturer.
                    if (await dev.Initialize(strm, ApiHelper)
                        && ((dev.Manufacturer == "HP") || (dev.Manufacturer == "Velvito-Calmelix")))
                    {
                        LoggerUtil.LogInfo("Found - " + dev.Name);
                        if (Received != null)
                        {
                            var eventArgs = new WsdDiscoveryReceivedEventArgs { Device = dev };
                            Received(this,eventArgs);
                        }
                    }
                    else
                    {
                        LoggerUtil.LogInfo("Manufacturer " + dev.Manufacturer + " not supported.");
                    }
                }
            }
            catch (Exception e)
            {
                LoggerUtil.LogInfo("WsdDiscoveryServer::server_MessageReceived exception : " + e.Message);
            }
        }

        //
        // Method: CreateProbe
        //         Create SOAP envelope for broadcasting on Probe WSD discovery
        //         It is a broadcast request
        //
        // Input Parameters: none
        //
        // Return Value: envelope

        private static Envelope CreateProbe()
        {
            LoggerUtil.LogInfo("WsdDiscoveryServer::CreateProbe");

            return new Envelope
            {
                header = new Header
                {
                    To = "urn:schemas-xmlsoap-org:ws:2005:04:discovery",
                    Action = "http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe",
                    MessageID = "urn:uuid:" + Guid.NewGuid()
                },
                body = new Body
                {
                    ProbeType = new HP.Libs.WsdDiscovery.Serialization.ProbeType()
                }
            };
        }

        private static Envelope CreateResolve(string struuid)
        {
            LoggerUtil.LogInfo("WsdDiscoveryServer::CreateResolve");
            return new Envelope
            {
                header = new Header
                {
                    To = "urn:schemas-xmlsoap-org:ws:2005:04:discovery",
                    Action = "http://schemas.xmlsoap.org/ws/2005/04/discovery/Resolve",
                    MessageID = "urn:uuid:" + Guid.NewGuid()
                },
                body = new Body
                {
                    ResolveType = new HP.Libs.WsdDiscovery.Serialization.ResolveType
                                      {
                                          EndpointReference =
                                              new HP.Libs.WsdDiscovery.Serialization.EndpointReferenceType
                                                  {
                                                      Address =
                                                          new HP.Libs.WsdDiscovery.Serialization.
                                                          AttributedURI {Value = struuid}
                                                  }
                                      }
            }
            };
        }

        #region Attributes

        public const string WSD_DISCOVERY_DEFAULT_SEARCH_TYPE = "wsdp:Device";

        private readonly List<IDatagramSocket> _socketList;
        private bool _stopDiscovery;
        private readonly List<IWsdTimer> _timerList = new List<IWsdTimer>();
        #endregion
    }
}
