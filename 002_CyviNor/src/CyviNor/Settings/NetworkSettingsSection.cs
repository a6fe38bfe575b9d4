/*
 * Holds connection and network-trust options as a bindable section that is serialized to JSON, and
 * it keeps unrecognised keys in the extension data it inherits. The scalar setters use
 * SetProperty, so PropertyChanged fires only when a value actually changes. The trusted Wi-Fi list
 * reports edits through its own collection events instead.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using VpnSDK;
using VpnSDK.Enums;

namespace CyviNor.Settings
{
    public class NetworkSettingsSection : JsonBase
    {
        /// <summary>
        /// These defaults apply when a key is absent from the stored JSON. Reconnecting, both leak
        /// protections, and trusting wired and cellular networks start on, while connecting at
        /// startup, blocking interfaces and auto-connecting on untrusted networks start off.
        /// </summary>
        private bool _connectOnCyviNorStartup;
        private bool _autoReconnect = true;
        /// <summary>
        /// Starts at the zero value of KillSwitchType.
        /// </summary>
        private KillSwitchType _killSwitch;
        private bool _blockNetworkInterfaces;
        private bool _dNSLeakProtection = true;
        private bool _iPv6LeakProtection = true;
        private bool _autoConnectOnUntrusted;
        private bool _trustEthernetNetworks = true;
        private bool _trustCellularNetworks = true;
        /// <summary>
        /// Ten is the default. The setter has no range check, so zero or a negative count is stored
        /// as given.
        /// </summary>
        private int _reconnectTries = 10;
        /// <summary>
        /// Entries are nullable strings, and the collection accepts both duplicates and nulls.
        /// </summary>
        private ObservableCollection<string?> _trustedWiFiSSIDs = new();

        public ObservableCollection<string?> TrustedWiFiSSIDs
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _trustedWiFiSSIDs;
            // Replacing the collection raises no PropertyChanged, so a handler on the previous
            // instance's CollectionChanged stops seeing edits and must subscribe again to the new
            // instance.
            [MethodImpl(MethodImplOptions.NoInlining)] set => _trustedWiFiSSIDs = value;
        }

        public bool ConnectOnCyviNorStartup
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _connectOnCyviNorStartup;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _connectOnCyviNorStartup, value);
        }

        public bool AutoReconnect
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _autoReconnect;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _autoReconnect, value);
        }

        public KillSwitchType KillSwitch
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _killSwitch;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _killSwitch, value);
        }

        public bool BlockNetworkInterfaces
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _blockNetworkInterfaces;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _blockNetworkInterfaces, value);
        }

        public bool DNSLeakProtection
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _dNSLeakProtection;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _dNSLeakProtection, value);
        }

        public bool IPv6LeakProtection
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _iPv6LeakProtection;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _iPv6LeakProtection, value);
        }

        public bool AutoConnectOnUntrusted
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _autoConnectOnUntrusted;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _autoConnectOnUntrusted, value);
        }

        public bool TrustEthernetNetworks
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _trustEthernetNetworks;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _trustEthernetNetworks, value);
        }

        public bool TrustCellularNetworks
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _trustCellularNetworks;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _trustCellularNetworks, value);
        }

        public int ReconnectTries
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _reconnectTries;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _reconnectTries, value);
        }
    }
}
