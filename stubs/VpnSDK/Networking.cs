// Stand-in for the product's VPN SDK: network trust and Wi-Fi scan, over the data file's network.
using System;
using System.Collections.ObjectModel;
using VpnSDK.DTO;
using VpnSDK.Enums;
using VpnSDK.Interfaces;

namespace VpnSDK
{
    internal sealed class Networking : INetworking
    {
        private readonly Action<Action> _post;
        private readonly ObservableCollection<WifiInformation> _wifis = [];
        private NetworkData _current;
        private bool _trustEthernetNetworks;
        private bool _trustCellularNetworks;

        /// <param name="post">Runs an action on the thread subscribers expect.</param>
        public Networking(Action<Action> post, SdkData data)
        {
            _post = post;
            AvailableWiFis = new ReadOnlyObservableCollection<WifiInformation>(_wifis);
            TrustedWiFiSSIDs.CollectionChanged += (s, e) => Evaluate(false);
            Update(data, false);
        }

        public event EventHandler<TrustLevel> TrustLevelChanged;

        public TrustLevel TrustLevel { get; private set; }

        public bool TrustEthernetNetworks
        {
            get => _trustEthernetNetworks;
            set
            {
                _trustEthernetNetworks = value;
                Evaluate(false);
            }
        }

        public bool TrustCellularNetworks
        {
            get => _trustCellularNetworks;
            set
            {
                _trustCellularNetworks = value;
                Evaluate(false);
            }
        }

        public ObservableCollection<string> TrustedWiFiSSIDs { get; } = [];

        public ReadOnlyObservableCollection<WifiInformation> AvailableWiFis { get; }

        /// <summary>
        /// Reads the data file again: the networks in range and the one the machine is on.
        /// An unreadable file leaves both as they were.
        /// </summary>
        public void RescanWiFiNetworks()
        {
            if (SdkData.TryLoad() is SdkData data)
            {
                _post(() => Update(data, false));
            }
        }

        /// <param name="announce">Raise <see cref="TrustLevelChanged"/> even if the level stays.</param>
        internal void Update(SdkData data, bool announce)
        {
            _current = data?.Network;
            _wifis.Clear();
            foreach (var ssid in data?.WiFis ?? [])
            {
                _wifis.Add(new WifiInformation { SSID = ssid });
            }
            Evaluate(announce);
        }

        private void Evaluate(bool announce)
        {
            var level = _current?.Type switch
            {
                NetworkType.Ethernet when _trustEthernetNetworks => TrustLevel.TrustedNetwork,
                NetworkType.Cellular when _trustCellularNetworks => TrustLevel.TrustedNetwork,
                NetworkType.WiFi when TrustedWiFiSSIDs.Contains(_current.Ssid) => TrustLevel.TrustedNetwork,
                _ => TrustLevel.NonTrusted
            };
            if (level == TrustLevel && !announce)
            {
                return;
            }
            TrustLevel = level;
            _post(() => TrustLevelChanged?.Invoke(this, level));
        }
    }
}
