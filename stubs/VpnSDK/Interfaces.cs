// Stand-in for the product's VPN SDK: the interfaces its callers see.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GeoCoordinatePortable;
using VpnSDK.DTO;
using VpnSDK.Enums;

namespace VpnSDK.Interfaces
{
    public delegate void VpnConnectionStatusChangedEventHandler(object sender, ConnectionStatus previous, ConnectionStatus current);

    public delegate void UserLocationStatusChangedEventHandler(object sender, OperationStatus status, NetworkGeolocation location);

    /// <summary>
    /// A sortable location row.
    /// </summary>
    public interface ILocation
    {
        string LocationName { get; }
    }

    /// <summary>
    /// A node of the location tree: the network root, a country, a city or a server. Codes are
    /// never null; a level above a code's own has it empty.
    /// </summary>
    public interface ILocationComponent : INotifyPropertyChanged
    {
        string Id { get; }
        string Name { get; }
        string CountryCode { get; }
        string CountryName { get; }
        string CityCode { get; }
        string CityName { get; }
        GeoCoordinate GeoCoordinate { get; }
    }

    public interface ILocationComposite : ILocationComponent
    {
        ReadOnlyObservableCollection<ILocationComponent> Children { get; }
        List<ushort> OpenVpnPorts { get; }
    }

    public interface ICountry : ILocationComposite
    {
    }

    public interface ICity : ILocationComposite
    {
        ushort? Load { get; }
        ushort? PingMs { get; }

        /// <summary>
        /// Measures the city's preferred server and stores the result in <see cref="PingMs"/>.
        /// </summary>
        Task<ushort?> Ping();

        /// <summary>
        /// Measures every server of the city and stores the best result in <see cref="PingMs"/>.
        /// </summary>
        Task<ushort?> PingAll();
    }

    public interface IServer : ILocationComponent
    {
        string Hostname { get; }
    }

    public interface IConnectionConfiguration
    {
        NetworkConnectionType ConnectionType { get; }
    }

    public interface IConnectionInformation
    {
        ILocationComponent LocationComponent { get; }
        NetworkConnectionType Protocol { get; }
    }

    public interface IUser
    {
        string EmailAddress { get; }
        NetworkCredential VpnCredential { get; }
        AccountStatus Status { get; }
        DateTime? SubscriptionExpiry { get; }
    }

    public interface INetworking
    {
        event EventHandler<TrustLevel> TrustLevelChanged;

        TrustLevel TrustLevel { get; }
        bool TrustEthernetNetworks { get; set; }
        bool TrustCellularNetworks { get; set; }
        ObservableCollection<string> TrustedWiFiSSIDs { get; }
        ReadOnlyObservableCollection<WifiInformation> AvailableWiFis { get; }

        void RescanWiFiNetworks();
    }

    public interface ISDK : INotifyPropertyChanged
    {
        bool IsConnected { get; }
        IConnectionInformation ActiveConnectionInformation { get; }
    }

    public interface ISDKInternal : ISDK, IDisposable, IAsyncDisposable
    {
        event EventHandler<AuthenticationStatus> AuthenticationStatusChanged;
        event VpnConnectionStatusChangedEventHandler VpnConnectionStatusChanged;
        event EventHandler<RefreshLocationListStatus> LocationsRefreshStatusChanged;
        event UserLocationStatusChangedEventHandler UserLocationStatusChanged;

        bool IsDisposed { get; }
        bool IsElevated { get; }
        bool IsConnecting { get; }
        bool IsDisconnecting { get; }
        bool IsDisconnected { get; }
        bool IsConnectionCancelled { get; }

        /// <summary>
        /// False while the kill switch blocks traffic (kill switch on and no tunnel).
        /// </summary>
        bool IsDataConsumptionAvailable { get; }

        IUser User { get; }
        INetworking Networking { get; }
        ReadOnlyObservableCollection<ILocationComposite> VpnNetworks { get; }
        IReadOnlyDictionary<NetworkConnectionType, bool> AvailableProtocols { get; }
        KillSwitchType KillSwitch { get; set; }
        bool AllowLocalAdaptersWhenConnected { get; set; }
        bool DisableDNSLeakProtection { get; set; }
        bool DisableIPv6LeakProtection { get; set; }

        Task Login(string username, string password);
        Task Logout();
        Task RefreshServerInfo();
        Task Connect(ILocationComponent location, IEnumerable<IConnectionConfiguration> configurations, CancellationToken cancellationToken);
        Task Connect(ILocationComponent location, IConnectionConfiguration configuration, CancellationToken cancellationToken);
        Task Disconnect();
        Task<DriverInstallResult> InstallTapDriver();
    }
}
