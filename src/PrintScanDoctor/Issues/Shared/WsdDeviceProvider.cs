/*
 * Runs a WS-Discovery search for wsdp:Device endpoints and returns the devices that answered. It
 * stops early once a device's host name appears in the target queue's name. All state is static:
 * the constructor overwrites the shared queue, and every instance shares the result list. Each
 * GetDiscoveredPrintersList call clears the shared lists, creates a new discovery server and
 * subscribes the Received handler. It then blocks while polling. The handler fills the list and
 * sets foundDevice, which ends the polling. The returned list is the same static object that the
 * next call clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvevo.WsdDiscovery.Facades;
using Ixvevo.WsdDiscovery.Interfaces;
using System.Management;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvevo.PrintScanDoctor.Issues.Shared
{
    internal class WsdDeviceProvider
    {
        private static PrintQueue queueData;
        private static List<Device> deviceList = null;

        private static bool foundDevice = false;

        private static WsdDiscoveryServer _wsdDiscoveryServer;

        /// <summary>
        /// Takes the text before the first '.' or '(' and trims it. E.g. "PRN-01.corp.local" gives
        /// "PRN-01", and "PRN-01 (Model)" gives "PRN-01". A null or empty name gives "".
        /// </summary>
        private static string ExtractHostName(string wsdDeviceName, string ipAddress)
        {
            Utils.LoggerUtil.LogEntry("wsdDeviceName=" + wsdDeviceName + ", ipAddress=" + ipAddress);
            string hostName = "";
            if (string.IsNullOrEmpty(wsdDeviceName))
            {
                Utils.LoggerUtil.LogInfo("hostname=" + hostName);
                return hostName;
            }

            char[] delimiters = { '.', '(' };
            string[] arrHostname = wsdDeviceName.Split(delimiters);
            try
            {
                hostName = arrHostname[0].Trim();
            }
            catch (Exception ex)
            {
                hostName = ipAddress;
                Utils.LoggerUtil.LogException(ex);
            }
            Utils.LoggerUtil.LogInfo("Exiting Method: hostname=" + hostName);
            return hostName;
        }

        public WsdDeviceProvider(PrintQueue printQueue)
        {
            // Static assignment, so constructing another provider changes the queue that every
            // later search matches against.
            queueData = printQueue;
        }

        internal List<Device> GetDiscoveredPrintersList()
        {
            Utils.LoggerUtil.LogEntry();
            // Cleared rather than recreated, so the list returned by an earlier call is emptied as
            // well.
            if (deviceList != null)
                deviceList.Clear();
            if (alreadyDiscoveredIPList != null)
                alreadyDiscoveredIPList.Clear();
            foundDevice = false;

            _wsdDiscoveryServer = new WsdDiscoveryServer(new WsdApiHelper())
            {
                WsdSearchType = "wsdp:Device"
            };

            // The static handler is attached to the new server each time; a server from an earlier
            // call keeps its own subscription.
            _wsdDiscoveryServer.Received += wsdDiscoveryServer_Received;

            // Wait blocks the caller until the search ends, and exceptions from the task surface
            // as an AggregateException.
            Task.Run(async () =>
            {
                int remainingSearchTimeSeconds = 15;
                int POLLING_INTERVAL_IN_SECONDS = 1;
                // The server is started with 30 seconds, but polling begins only after Start
                // completes. The loop then checks foundDevice up to 15 times, one interval apart.
                await _wsdDiscoveryServer.Start(TimeSpan.FromSeconds(30));

                while (remainingSearchTimeSeconds > 0 && !foundDevice)
                {
                    remainingSearchTimeSeconds -= POLLING_INTERVAL_IN_SECONDS;
                    await Task.Delay(POLLING_INTERVAL_IN_SECONDS * Enums.Constants.Second);
                }
                // Reached both on timeout and after a match, where the handler has already stopped
                // the server once.
                _wsdDiscoveryServer.Stop();
                Utils.LoggerUtil.LogInfo("Exiting Task.... " + Thread.CurrentThread.ManagedThreadId);
            }).Wait();
            Utils.LoggerUtil.LogExit();
            // Null if no device has ever been received since the class was loaded; after that, an
            // empty list when the current search heard nothing.
            return deviceList;
        }

        /// <summary>
        /// Never reset, so the logged total counts devices across all searches.
        /// </summary>
        private static int counter = 0;
        private static List<string> alreadyDiscoveredIPList = new List<string>();

        private static void wsdDiscoveryServer_Received(object sender, IWsdDiscoveryReceivedEventArgs wsdDiscoveryReceivedEventArgs)
        {
            IWsdDiscoveredDevice device = wsdDiscoveryReceivedEventArgs.Device;
            if (device == null)
            {
                Utils.LoggerUtil.LogInfo("device is null. Returning.");
                return;
            }

            counter++;
            Utils.LoggerUtil.LogInfo("\n++++++++++++++++++++++++++++++++++++++++++++++++++++");
            Utils.LoggerUtil.LogInfo("ID = " + device.Id);
            Utils.LoggerUtil.LogInfo("Model Name = " + device.ModelName);
            Utils.LoggerUtil.LogInfo("Name = " + device.Name);
            Utils.LoggerUtil.LogInfo("HostName = " + device.Hostname);
            Utils.LoggerUtil.LogInfo("Address = " + device.Address);
            Utils.LoggerUtil.LogInfo("IPv4Address = " + device.Ipv4Address);
            Utils.LoggerUtil.LogInfo("Hardware Address = " + device.HardwareAddress);
            Utils.LoggerUtil.LogInfo("Adapter Type = " + device.AdapterType);
            Utils.LoggerUtil.LogInfo("Manufactorer = " + device.Manufacturer);
            Utils.LoggerUtil.LogInfo("Serial Number = " + device.SerialNumber);
            Utils.LoggerUtil.LogInfo("Services =  " + device.Services);
            Utils.LoggerUtil.LogInfo("Total devices found so far =  " + counter);
            Utils.LoggerUtil.LogInfo("");
            Utils.LoggerUtil.LogInfo("queueData.QueueName = " + queueData?.QueueName);
            Utils.LoggerUtil.LogInfo("\n++++++++++++++++++++++++++++++++++++++++++++++++++++");


            // The device address is passed as the fallback host name.
            string host = ExtractHostName(device.Name, device.Address);

            if (deviceList == null)
                deviceList = new List<Device>();
            string ipAddress = device.Address;
            // An address containing ':' is treated as IPv6 and reformatted before it is used as
            // the duplicate key and stored.
            if (ipAddress.Contains(':'))
                ipAddress = Utils.CommonUtil.GetFormattedIpv6Address(ipAddress);

            // A repeat announcement from the same IP adds no second Device, but it still goes
            // through the queue match below.
            if (!alreadyDiscoveredIPList.Contains(ipAddress))
            {
                alreadyDiscoveredIPList.Add(ipAddress);
                deviceList.Add(new Device
                {
                    ContainerId = device.Id,
                    WsdModelName = device.Name,
                    ModelName = device.ModelName,
                    IpAddress = ipAddress,
                    HostName = host,
                    SerialNumber = device.SerialNumber,
                    ConnectionType = Enums.DeviceConnectionType.Network
                });
            }

            // This is a substring match: the queue name only has to contain the host name. An
            // empty host name matches no queue.
            if (queueData != null && !string.IsNullOrEmpty(host) && queueData.QueueName.Contains(host))
            {
                Utils.LoggerUtil.LogInfo("Found the device....." + device.ModelName);
                // Setting the flag lets the polling loop end at its next check instead of waiting
                // out the remaining seconds.
                foundDevice = true;
                _wsdDiscoveryServer.Stop();
                Utils.LoggerUtil.LogInfo("Exiting the search as device is already found.");
            }
        }
    }
}
