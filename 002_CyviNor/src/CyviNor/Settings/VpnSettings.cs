using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using VpnSDK.Enums;

namespace CyviNor.Settings
{
    public class VpnSettings : JsonBase
    {
        /// <summary>
        /// Defaults for a new settings file: automatic connection type, with OpenVPN over UDP on
        /// port 1194.
        /// </summary>
        private NetworkConnectionType _connectionProtocol = NetworkConnectionType.Auto;
        private NetworkProtocolType _openVpnProtocol = NetworkProtocolType.UDP;
        /// <summary>
        /// A ushort keeps the port within 0–65535, and 0 is accepted here.
        /// </summary>
        private ushort _port = 1194;
        private bool _scramble;
        /// <summary>
        /// The Selected and LastConnected values are separate fields, and setting one group never
        /// changes the other. All of them are null until first set.
        /// </summary>
        private string? _selectedServer;
        private string? _selectedCity;
        private string? _selectedCountry;
        private string? _lastConnectedServer;
        private string? _lastConnectedCity;
        private string? _lastConnectedCountry;
        /// <summary>
        /// This is a free string, and nothing here limits it to known filter names.
        /// </summary>
        private string? _filterType;
        /// <summary>
        /// Location ids. Duplicates are not prevented here; callers check Contains first.
        /// </summary>
        private ObservableCollection<string> _favoriteLocations = new();
        /// <summary>
        /// Both location lists start empty.
        /// </summary>
        private ObservableCollection<string> _suggestedLocations = new();

        public NetworkConnectionType ConnectionProtocol
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _connectionProtocol;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _connectionProtocol, value);
        }

        public NetworkProtocolType OpenVpnProtocol
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _openVpnProtocol;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _openVpnProtocol, value);
        }

        public ushort Port
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _port;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _port, value);
        }

        public bool Scramble
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _scramble;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _scramble, value);
        }

        public string? SelectedServer
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _selectedServer;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _selectedServer, value);
        }

        public string? SelectedCity
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _selectedCity;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _selectedCity, value);
        }

        public string? SelectedCountry
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _selectedCountry;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _selectedCountry, value);
        }

        public string? LastConnectedServer
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _lastConnectedServer;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _lastConnectedServer, value);
        }

        public string? LastConnectedCity
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _lastConnectedCity;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _lastConnectedCity, value);
        }

        public string? LastConnectedCountry
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _lastConnectedCountry;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _lastConnectedCountry, value);
        }

        public string? FilterType
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _filterType;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _filterType, value);
        }

        public ObservableCollection<string> FavoriteLocations
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _favoriteLocations;
            // Unlike the other setters, these two assign directly without SetProperty. Replacing
            // the collection raises no property change, and edits to it raise only the
            // collection's CollectionChanged.
            [MethodImpl(MethodImplOptions.NoInlining)] set => _favoriteLocations = value;
        }

        public ObservableCollection<string> SuggestedLocations
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _suggestedLocations;
            [MethodImpl(MethodImplOptions.NoInlining)] set => _suggestedLocations = value;
        }
    }
}
