// Stand-in for the product's VPN SDK: the SDK object and its one creation call. Everything runs in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VpnSDK.DTO;
using VpnSDK.Enums;
using VpnSDK.Extensions;
using VpnSDK.Interfaces;

namespace VpnSDK
{
    public static class SDKFactory
    {
        /// <summary>
        /// Creates the SDK. Call it on the UI thread: its events are raised on the thread that
        /// created it, when that thread has a synchronization context.
        /// </summary>
        /// <param name="apiUrls">The service addresses. The stand-in serves everything from its data file and calls none of them.</param>
        /// <param name="openVpnConfig">The OpenVPN directives. The stand-in starts no OpenVPN process.</param>
        public static ISDKInternal Create(string[] apiUrls, IReadOnlyDictionary<string, string[]> openVpnConfig) => new Sdk();
    }

    internal sealed record User(string EmailAddress, NetworkCredential VpnCredential, AccountStatus Status, DateTime? SubscriptionExpiry) : IUser;

    internal sealed record ConnectionInformation(ILocationComponent LocationComponent, NetworkConnectionType Protocol) : IConnectionInformation;

    internal sealed class Sdk : ISDKInternal
    {
        private const int LoginDelay = 200;
        private const int ConnectDelay = 500;
        private const int DisconnectDelay = 200;
        private const int UserLocationDelay = 1500;

        private static readonly IReadOnlyDictionary<NetworkConnectionType, bool> _availableProtocols = new Dictionary<NetworkConnectionType, bool>
        {
            [NetworkConnectionType.Auto] = true,
            [NetworkConnectionType.WireGuard] = true,
            [NetworkConnectionType.Ras] = true,
            [NetworkConnectionType.OpenVpn] = true
        };

        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly int _threadId = Environment.CurrentManagedThreadId;
        private readonly ObservableCollection<ILocationComposite> _networks = [];
        private readonly Dictionary<string, DateTime> _paidUntil = new(StringComparer.OrdinalIgnoreCase);
        private readonly Networking _networking;
        private bool _tapInstalled;
        private AccountData _account;
        private IUser _user;
        private ConnectionStatus _status;
        private IConnectionInformation _activeConnectionInformation;
        private KillSwitchType _killSwitch;
        private bool _allowLocalAdaptersWhenConnected;
        private bool _disableDNSLeakProtection;
        private bool _disableIPv6LeakProtection;

        public Sdk()
        {
            var data = SdkData.TryLoad();
            IsElevated = data?.Elevated ?? true;
            _tapInstalled = data?.TapInstalled ?? true;
            _networking = new Networking(Post, data);
            VpnNetworks = new ReadOnlyObservableCollection<ILocationComposite>(_networks);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<AuthenticationStatus> AuthenticationStatusChanged;
        public event VpnConnectionStatusChangedEventHandler VpnConnectionStatusChanged;
        public event EventHandler<RefreshLocationListStatus> LocationsRefreshStatusChanged;
        public event UserLocationStatusChangedEventHandler UserLocationStatusChanged;

        public bool IsDisposed { get; private set; }
        public bool IsElevated { get; }
        public bool IsConnected => _status == ConnectionStatus.Connected;
        public bool IsConnecting => _status == ConnectionStatus.Connecting;
        public bool IsDisconnecting => _status == ConnectionStatus.Disconnecting;
        public bool IsDisconnected => !IsConnected && !IsConnecting && !IsDisconnecting;
        public bool IsConnectionCancelled { get; private set; }
        public bool IsDataConsumptionAvailable => _killSwitch == KillSwitchType.None || IsConnected;
        public IUser User { get => _user; private set => Set(ref _user, value); }
        public IConnectionInformation ActiveConnectionInformation { get => _activeConnectionInformation; private set => Set(ref _activeConnectionInformation, value); }
        public INetworking Networking => _networking;
        public ReadOnlyObservableCollection<ILocationComposite> VpnNetworks { get; }
        public IReadOnlyDictionary<NetworkConnectionType, bool> AvailableProtocols => _availableProtocols;

        public KillSwitchType KillSwitch
        {
            get => _killSwitch;
            set
            {
                if (Set(ref _killSwitch, value))
                {
                    Notify(nameof(IsDataConsumptionAvailable));
                }
            }
        }

        public bool AllowLocalAdaptersWhenConnected { get => _allowLocalAdaptersWhenConnected; set => Set(ref _allowLocalAdaptersWhenConnected, value); }
        public bool DisableDNSLeakProtection { get => _disableDNSLeakProtection; set => Set(ref _disableDNSLeakProtection, value); }
        public bool DisableIPv6LeakProtection { get => _disableIPv6LeakProtection; set => Set(ref _disableIPv6LeakProtection, value); }

        /// <summary>
        /// Checks the account against the data file, then fills the location tree and the user.
        /// A wrong password reports Failed, then LoggedOut, and throws.
        /// </summary>
        public async Task Login(string username, string password)
        {
            await Task.Delay(LoginDelay);
            SdkData data;
            try
            {
                data = ReadData();
            }
            catch
            {
                RaiseAuthenticationStatus(AuthenticationStatus.LoggedOut);
                throw;
            }
            var account = data.Accounts.FirstOrDefault(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase) && a.Password == password);
            if (account == null)
            {
                RaiseAuthenticationStatus(AuthenticationStatus.Failed);
                RaiseAuthenticationStatus(AuthenticationStatus.LoggedOut);
                throw new APIException(ApiErrorType.InvalidCredentials);
            }
            RaiseRefreshStatus(RefreshLocationListStatus.Updating);
            ShowLocations(data);
            _account = account;
            User = CreateUser(account);
            RaiseAuthenticationStatus(AuthenticationStatus.Authenticated);
            // The user's location is answered by a request of its own, after the screens have loaded.
            _ = Task.Delay(UserLocationDelay).ContinueWith(_ => Post(() => UserLocationStatusChanged?.Invoke(this, data.Location == null ? OperationStatus.Failed : OperationStatus.Succeeded, data.Location)));
            _networking.Update(data, true);
        }

        public async Task Logout()
        {
            if (IsConnected)
            {
                await Disconnect();
            }
            _account = null;
            User = null;
            RaiseAuthenticationStatus(AuthenticationStatus.LoggedOut);
        }

        public async Task RefreshServerInfo()
        {
            RaiseRefreshStatus(RefreshLocationListStatus.Updating);
            await Task.Delay(LoginDelay);
            SdkData data;
            try
            {
                data = ReadData();
            }
            catch
            {
                RaiseRefreshStatus(RefreshLocationListStatus.Failed);
                throw;
            }
            ShowLocations(data);
        }

        public Task Connect(ILocationComponent location, IConnectionConfiguration configuration, CancellationToken cancellationToken) =>
            Connect(location, [configuration], cancellationToken);

        /// <summary>
        /// Connects to <paramref name="location"/> (a server as it is; the root, a country or a
        /// city through its least loaded server) with the first configuration given. Billing is
        /// checked: an account without an active subscription is refused with PaymentRequired.
        /// </summary>
        public async Task Connect(ILocationComponent location, IEnumerable<IConnectionConfiguration> configurations, CancellationToken cancellationToken)
        {
            IsConnectionCancelled = false;
            SetStatus(ConnectionStatus.Connecting);
            try
            {
                await Task.Delay(ConnectDelay, cancellationToken);
                var user = User ?? throw new APIException(ApiErrorType.AccessTokenExpired);
                if (!_account.EmailVerified)
                {
                    throw new APIException(ApiErrorType.EmailNotVerified);
                }
                if (user.Status != AccountStatus.Active)
                {
                    throw new APIException(ApiErrorType.PaymentRequired);
                }
                var server = location as IServer
                    ?? (location as ILocationComposite)?.FindAllItemsByType<Server>().OrderBy(s => s.Load).FirstOrDefault()
                    ?? throw new ArgumentException("The location holds no server.", nameof(location));
                var configuration = configurations.First();
                if (configuration.ConnectionType == NetworkConnectionType.OpenVpn && !_tapInstalled)
                {
                    throw new TapAdapterException("The TAP adapter OpenVPN needs is not installed.");
                }
                ActiveConnectionInformation = new ConnectionInformation(server, configuration.ConnectionType);
                SetStatus(ConnectionStatus.Connected);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                IsConnectionCancelled = true;
                SetStatus(ConnectionStatus.Disconnected);
                throw;
            }
            catch
            {
                ActiveConnectionInformation = null;
                SetStatus(ConnectionStatus.Failed);
                SetStatus(ConnectionStatus.Disconnected);
                throw;
            }
        }

        public async Task Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }
            SetStatus(ConnectionStatus.Disconnecting);
            await Task.Delay(DisconnectDelay);
            ActiveConnectionInformation = null;
            SetStatus(ConnectionStatus.Disconnected);
        }

        /// <summary>
        /// Installing a driver needs administrator rights.
        /// </summary>
        public async Task<DriverInstallResult> InstallTapDriver()
        {
            await Task.Delay(ConnectDelay);
            _tapInstalled |= IsElevated;
            return IsElevated ? DriverInstallResult.Success : DriverInstallResult.Failed;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            _activeConnectionInformation = null;
            _status = ConnectionStatus.Disconnected;
        }

        public ValueTask DisposeAsync()
        {
            Dispose();
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Test only: marks the account paid until <paramref name="expiry"/>, in this instance
        /// and nowhere else. The data file cannot do this.
        /// </summary>
        internal void ActivateSubscription(string username, DateTime expiry)
        {
            _paidUntil[username] = expiry;
            if (_account != null && string.Equals(_account.Username, username, StringComparison.OrdinalIgnoreCase))
            {
                User = CreateUser(_account);
            }
        }

        /// <summary>
        /// Test only: the tunnel drops by itself (Connected, Failed, Disconnected).
        /// </summary>
        internal void DropConnection()
        {
            if (!IsConnected)
            {
                return;
            }
            SetStatus(ConnectionStatus.Failed);
            ActiveConnectionInformation = null;
            SetStatus(ConnectionStatus.Disconnected);
        }

        private static SdkData ReadData()
        {
            try
            {
                return SdkData.Load();
            }
            catch (Exception e)
            {
                throw new ServerListException("The location list could not be loaded from " + SdkData.FilePath + ".", e);
            }
        }

        /// <summary>
        /// Without a paid mark from a test, an account with an expiry date has expired and one
        /// without has no subscription.
        /// </summary>
        private User CreateUser(AccountData account)
        {
            var credential = new NetworkCredential(account.Username, account.Password);
            return _paidUntil.TryGetValue(account.Username, out var paidUntil)
                ? new User(account.Email, credential, AccountStatus.Active, paidUntil)
                : new User(account.Email, credential, account.Expiry.HasValue ? AccountStatus.Expired : AccountStatus.None, account.Expiry);
        }

        private void ShowLocations(SdkData data)
        {
            _networks.Clear();
            _networks.Add(LocationGroup.Build(data));
            RaiseRefreshStatus(RefreshLocationListStatus.Updated);
        }

        private void SetStatus(ConnectionStatus status)
        {
            var previous = _status;
            _status = status;
            Notify(nameof(IsConnected), nameof(IsConnecting), nameof(IsDisconnecting), nameof(IsDisconnected), nameof(IsDataConsumptionAvailable));
            Post(() => VpnConnectionStatusChanged?.Invoke(this, previous, status));
        }

        private void RaiseAuthenticationStatus(AuthenticationStatus status) => Post(() => AuthenticationStatusChanged?.Invoke(this, status));

        private void RaiseRefreshStatus(RefreshLocationListStatus status) => Post(() => LocationsRefreshStatusChanged?.Invoke(this, status));

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            Notify(propertyName);
            return true;
        }

        private void Notify(params string[] propertyNames) => Post(() =>
        {
            foreach (var propertyName in propertyNames)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        });

        /// <summary>
        /// Runs <paramref name="action"/> at once when there is no captured synchronization
        /// context or the caller is already in it (or on the creating thread); otherwise queues it
        /// there, in order.
        /// </summary>
        private void Post(Action action)
        {
            if (_context == null || SynchronizationContext.Current == _context || Environment.CurrentManagedThreadId == _threadId)
            {
                action();
            }
            else
            {
                _context.Post(_ => action(), null);
            }
        }
    }
}
