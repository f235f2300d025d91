/*
 * Finds peers through an HTTP relay service while also running the UDP messager in cloud-discovery
 * mode. Start registers the device once at once, and a timer then repeats the registration every
 * minute. Each 200 reply replaces the peers map, from IP to device ID, with the entries parsed
 * from its JSON. Stop disposes the timer, stops the messager and sends an unregister request. Both
 * requests carry a query string built from the device ID, OS type, local host name and current
 * network name.
 */
using Shared.BaseClass;
using Shared.MessageProtocol;
using Shared.MessageProtocol.JsonMessage;
using Shared.Utilities;
using Shared.Utilities.Network;
using ObtaTia;
using ObtaTia.Channel.Messager;
using ObtaTia.Managements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Web.Http;

namespace ObtaTia.Channel.Discoverer
{
    public class CloudDiscoverer : IDiscoverer
    {

        #region private fields and variables

        private const string TAG = "CloudChannel";

        /// <summary>
        /// Registration period in milliseconds: 1000 * 60 = 60000, one minute.
        /// </summary>
        private const int REGISTER_TO_CLOUD_LOOPTIME = 1000 * 60;

        /// <summary>
        /// Written only by GetAllPeers, keyed by peer IP with the device ID as value.
        /// </summary>
        private Dictionary<string, string> peers;

        public Dictionary<string, string> Peers
        {
            get
            {
                return this.peers;
            }
        }

        public Timer LoopTimer { get; private set; }

        #endregion

        #region IDiscoverer properties

        public UDPMessager Broadcaster { get; private set; }

        #endregion

        #region constructor

        /// <summary>
        /// 基于云服务的节点发现驱动
        /// </summary>
        public CloudDiscoverer()
        {
            if (this.peers == null)
            {
                this.peers = new Dictionary<string, string>();
            }

            if (this.Broadcaster == null)
            {
                this.Broadcaster = UDPMessager.Instance;
            }
        }

        #endregion

        #region public methods

        public void Start(PresenceStatusModeEnum rsType)
        {
            // RegisterToCloud is async void, so it returns at its first await and the messager
            // starts without waiting for the HTTP reply; its failures are only logged.
            this.RegisterToCloud();
            this.LoopRegisterToCloud();

            this.Broadcaster.Start(DiscoveryModeEnum.CloudDiscovery, rsType);
        }

        public void Stop()
        {
            // Disposing the timer first means no further periodic registration is scheduled once
            // the unregister request goes out.
            if (this.LoopTimer != null)
            {
                this.LoopTimer.Dispose();
                this.LoopTimer = null;
            }

            this.Broadcaster.Stop();
            this.UnregisterToCloud();
        }

        #endregion

        #region private methods

        private void LoopRegisterToCloud()
        {
            if (this.LoopTimer == null)
            {
                // Created disarmed, with Infinite due time and period; its callback runs on a
                // thread-pool thread, and a later Start reuses it.
                this.LoopTimer = new Timer(delegate (object state)
                {
                    this.RegisterToCloud();
                }, null, Timeout.Infinite, Timeout.Infinite);
            }
            // The first periodic run comes 60000 ms after this call, then every 60000 ms; a
            // repeated Start restarts this schedule.
            this.LoopTimer.Change(REGISTER_TO_CLOUD_LOOPTIME, REGISTER_TO_CLOUD_LOOPTIME);
        }

        private async void RegisterToCloud()
        {
            string strURL = null;
            string uri = null;
            try
            {
                strURL = "http://relay.example/relayserver/register";
                // A fresh GUID is appended as a bare segment, so every request URI differs; if the
                // parameter builder returns null, Format writes nothing for it, leaving "?&"
                // before the GUID.
                uri = string.Format("{0}?{1}&{2}",
                    strURL,
                    this.GetDeviceParamsQuaryStrings(),
                    Guid.NewGuid().ToString());
                HttpClient _httpClient = new HttpClient();
                HttpResponseMessage response = await _httpClient.GetAsync(new Uri(uri, UriKind.RelativeOrAbsolute));
                // IsSuccessStatusCode accepts any 2xx, but the second test narrows it to 200; a
                // 204, for example, is logged as a failure and leaves the peers map untouched.
                if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.Ok)
                {
                    string stringResult = await response.Content.ReadAsStringAsync();
                    this.GetAllPeers(stringResult);
                    Logger.W(TAG, "Registed cloud...");
                }
                else
                {
                    Logger.W(TAG, "Registed cloud failed .StatusCode : {0}", response.StatusCode.ToString());
                }
            }
            catch (Exception _e)
            {
                Logger.W(TAG, "Registed cloud failed ex : {0}", _e.Message);
            }
        }

        /// <summary>
        /// The optional action runs only after a 200 reply; Stop passes none.
        /// </summary>
        private async void UnregisterToCloud(Action action = null)
        {
            string strURL = null;
            string uri = null;
            try
            {

                strURL = "http://relay.example/relayserver/unregister";
                uri = string.Format("{0}?{1}&{2}",
                    strURL,
                    this.GetDeviceParamsQuaryStrings(),
                    Guid.NewGuid().ToString());
                HttpClient _httpClient = new HttpClient();
                HttpResponseMessage response = await _httpClient.GetAsync(new Uri(uri, UriKind.RelativeOrAbsolute));
                if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.Ok)
                {
                    Logger.W(TAG, "Unregisted cloud...");
                    if (action != null)
                    {
                        action();
                    }

                }
                else
                {
                    Logger.W(TAG, "Unregisted cloud failed .StatusCode : {0}", response.StatusCode.ToString());
                }
            }
            catch (Exception _e)
            {
                Logger.W(TAG, "Unregisted cloud failed ex : {0}", _e.Message);
            }
        }

        public void RefreshCloudDevice()
        {
        }

        private String GetDeviceParamsQuaryStrings()
        {
            Dictionary<string, string> _quaryParams = new Dictionary<string, string>();

            HostName _host = NetworkInfo.GetLocalHostName();
            // Without a connection profile or a local host name, no parameters are built and null
            // is returned.
            if (App.AppViewModel.CurrentConnectionProfile == null || _host == null) return null;

            string _netID = "";
            if (App.AppViewModel.CurrentConnectionProfile != null)
            {
                string _ssid = App.AppViewModel.CurrentConnectionProfile.ProfileName;
                // The profile name is normalized by SSIDHelper and escaped for the URI; when it
                // comes out empty, net_id is left out.
                if (!string.IsNullOrEmpty(_ssid)) _netID = Uri.EscapeUriString(SSIDHelper.NormalizeSSID(_ssid));
            }

            _quaryParams.Add("device_id", DeviceInfos.Instance.DeviceID);
            _quaryParams.Add("os_type", DeviceInfos.Instance.OSType);
            _quaryParams.Add("ip", _host.CanonicalName);

            if (!String.IsNullOrEmpty(_netID)) _quaryParams.Add("net_id", _netID);

            StringBuilder _quaryBuilder = new StringBuilder();
            foreach (KeyValuePair<string, string> _aparam in _quaryParams)
            {
                _quaryBuilder.Append(string.Format("{0}={1}&", _aparam.Key, _aparam.Value));
            }
            // Each pair was appended as key=value&, so this drops the trailing &; at least three
            // pairs were added, so the builder is never empty here.
            _quaryBuilder.Remove(_quaryBuilder.Length - 1, 1);

            return _quaryBuilder.ToString();
        }

        private void GetAllPeers(string contents)
        {
            // Clearing comes before parsing, so a reply without a peers array leaves the map
            // empty.
            this.peers.Clear();

            Logger.I(CloudDiscoverer.TAG, "all peers in whole LAN:" + contents);

            CloudDiscoveryMessage _cloudDiscoveryMessage = JsonSerializer.ReadToObject<CloudDiscoveryMessage>(Encoding.UTF8.GetBytes(contents));
            if (_cloudDiscoveryMessage.peers == null) return;

            foreach (CloudiscoveryMessageBody _peer in _cloudDiscoveryMessage.peers)
            {
                if (!String.IsNullOrEmpty(_peer.ip) && !_peer.ip.Equals("0.0.0.0") && !this.peers.ContainsKey(_peer.ip) && !String.IsNullOrEmpty(_peer.device_id) && !String.IsNullOrEmpty(_peer.os_type))
                {
                    this.peers.Add(_peer.ip, _peer.device_id);
                }
            }

            Logger.W(CloudDiscoverer.TAG, "Get cloud ({0}) user ...", this.peers.Count.ToString());
        }

        private string AssumeOsType(string deviceId)
        {
            if (Regex.IsMatch(deviceId, @"^S.\S+")) return "android";
            if (Regex.IsMatch(deviceId, @"^i\d.\S+")) return "ios";
            if (Regex.IsMatch(deviceId, @"^wp.\S+")) return "wp";
            return "windows";
        }

        #endregion

    }

}
