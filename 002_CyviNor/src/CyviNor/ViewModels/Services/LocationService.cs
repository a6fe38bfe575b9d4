/*
 * Keeps the VPN location lists, the chosen destination, favourites, recent suggestions and live
 * connection statistics for data-bound views, and updates them from SDK events. When the SDK
 * reports a finished location refresh, countries and cities are rebuilt from the first network,
 * the destination is restored from saved settings, and favourites and suggestions are rebuilt from
 * saved ids. Search text runs the city filter through a debounce dispatcher. A Connected status
 * starts a pipeline that waits for the VPN network interface and samples its traffic once a second
 * into rolling graph values. Any other status disposes that pipeline. Toggling favourites and
 * changing destination write ids back to the app settings and save them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using CyviNor.Events;
using CyviNor.Services;
using CyviNor.Settings;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using UILib.Extensions;
using UILib.Utils;
using VpnSDK.DTO;
using VpnSDK.Enums;
using VpnSDK.Extensions;
using VpnSDK.Interfaces;
using ErrorAttachmentLog=Microsoft.AppCenter.Crashes.ErrorAttachmentLog;
using Guard=UILib.Utils.Guard;

namespace CyviNor.ViewModels.Services
{
    public class LocationService : BindableBase
    {
        /// <summary>
        /// 300000 ms. This is the lockout after a manual server refresh; CanRefreshServers compares
        /// elapsed time against it.
        /// </summary>
        private readonly int _allowedRefreshServerUpdatePeriod = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;
        private readonly AppSettingsManager _appSettingsManager;
        private readonly DebounceDispatcher _debounceSearchTimer;
        private readonly DebounceDispatcher _debounceRefreshTimer;

        /// <summary>
        /// Refilled from the refresh handler with countries sorted by name. GetRecentConnections
        /// searches it when resolving saved suggestion ids.
        /// </summary>
        private readonly ConcurrentSmartCollection<ICountry>
            _countriesdb = [];

        /// <summary>
        /// Cities sorted by name. The search filter, favourites and suggestions all look items up
        /// here, so these lists only resolve after a refresh has populated it.
        /// </summary>
        private readonly ConcurrentSmartCollection<ICity>
            _citiesdb = [];

        private DelegateCommand<ILocationComponent> _toggleCmd;
        private DelegateCommand _refreshServersCmd;
        private ILocationComponent _currentNetworkDestination;

        private string _search;
        /// <summary>
        /// Starts at MinValue, so the refresh command is enabled the first time it is asked.
        /// </summary>
        private DateTime _lastRefresh = DateTime.MinValue;
        private bool _isRefreshing;
        private NetworkGeolocation _currentLocation;
        private DateTime _connectionStartTime;
        /// <summary>
        /// MinValue marks "not connected"; the disconnect path writes the same value back.
        /// </summary>
        private TimeSpan _timeConnected = TimeSpan.MinValue;
        private IDisposable _getVpnInterfaceDisposable;
        private IDisposable _bandwidthMonitorDisposable;
        private double? _dataUp;
        private double? _dataDown;
        private string _serverInfo;
        private NetworkConnectionType? _protocol;
        private double _maxLoadValue;
        /// <summary>
        /// Set when a refresh attempt throws. This makes CanRefreshServers true at once instead of
        /// waiting out the lockout, until the next execution clears it.
        /// </summary>
        private bool _timerCanceled;
        private readonly ILogger _logger;
        /// <summary>
        /// Default value is DateTime.MinValue, so the first Updated refresh always pings every
        /// city.
        /// </summary>
        private DateTime _pingTime;
        private ConnectionStatus _currentConnectionStatus;
        /// <summary>
        /// Holds the settings object present at construction; favourites, suggestions and
        /// last-connected values are written to it before each Save.
        /// </summary>
        private AppSettings _appSettings;

        public LocationService(ISDKInternal sdk, AppSettingsManager settingsManager, IEventAggregator eventAggregator, ILoggerProvider loggerProvider)
        {
            Guard.Requires.NotNull(sdk);
            Guard.Requires.NotNull(settingsManager);
            Guard.Requires.NotNull(eventAggregator);
            Guard.Requires.NotNull(loggerProvider);

            _logger = loggerProvider.CreateLogger(nameof(LocationService));

            SDK = sdk;
            SDK.LocationsRefreshStatusChanged += SDK_LocationsRefreshStatusChanged;
            SDK.UserLocationStatusChanged += SDK_UserLocationStatusChanged;
            SDK.VpnConnectionStatusChanged += SDK_VpnConnectionStatusChanged;

            _appSettingsManager = settingsManager;
            _appSettings = _appSettingsManager.Settings;
            _eventAggregator = eventAggregator;
            // Only PropertyChanged raised by this settings object reaches OnChanged.
            settingsManager.Settings.PropertyChanged += OnChanged;
            _debounceSearchTimer = new DebounceDispatcher();
            _debounceRefreshTimer = new DebounceDispatcher();
        }

        public ConcurrentSmartCollection<ICountry> Countries => _countriesdb;
        public ConcurrentSmartCollection<ICity> Cities => _citiesdb;

        public ILocationComponent CurrentNetworkDestination
        {
            get => _currentNetworkDestination;
            // When a different destination replaces an existing one, the old one is pushed into
            // the suggestions before the new value is stored. A first assignment from null skips
            // this.
            set
            {
                if (CurrentNetworkDestination != null && CurrentNetworkDestination.Id != value.Id)
                {
                    AddNewSuggestedConnection(CurrentNetworkDestination, value);
                }
                SetProperty(ref _currentNetworkDestination, value);
            }
        }

        /// <summary>
        /// A single instance. AddNewSuggestedConnection and GetRecentConnections compare against it
        /// by reference, so it must not be replaced by an equal copy.
        /// </summary>
        public ILocationComponent BestAvailableCountry { get; private set; } = new BestAvailableCountry();

        public ConcurrentSmartCollection<ILocationComponent> FilteredItems { get; private set; } = [];
        public ConcurrentSmartCollection<ILocationComponent> FavoriteLocations { get; private set; } = [];
        public ConcurrentSmartCollection<ILocationComponent> SuggestedLocations { get; private set; } = [];

        public string ServerInfo
        {
            get => _serverInfo;
            set => SetProperty(ref _serverInfo, value);
        }

        public NetworkConnectionType? Protocol
        {
            get => _protocol;
            set => SetProperty(ref _protocol, value);
        }

        public double? DataUp
        {
            get => _dataUp;
            set => SetProperty(ref _dataUp, value);
        }

        public double? DataDown
        {
            get => _dataDown;
            set => SetProperty(ref _dataDown, value);
        }

        public TimeSpan TimeConnected
        {
            get => _timeConnected;
            set => SetProperty(ref _timeConnected, value);
        }

        public ISDKInternal SDK { get; set; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public string Search
        {
            get => _search;
            set
            {
                SetProperty(ref _search, value);
                // Every keystroke stores the text at once but reruns the filter only through the
                // 250 ms debounce dispatcher, so typing does not rebuild FilteredItems per
                // character.
                _debounceSearchTimer.Debounce(250, p => SearchAction_Tick());
            }
        }

        public AppSettings AppSettings
        {
            get => _appSettings;
            set => SetProperty(ref _appSettings, value);
        }

        public DelegateCommand RefreshServersCommand => _refreshServersCmd ?? (_refreshServersCmd = new DelegateCommand(async () =>
        {
#pragma warning disable CA2012
            // Stamping the time first makes CanRefreshServers false until the lockout passes. For
            // example, a refresh at 10:00:00 keeps the command disabled until 10:05:00.
            _lastRefresh = DateTime.Now;
            _timerCanceled = false;
            // The dispatcher fires 1 s after the lockout ends (301000 ms). It re-raises
            // CanExecuteChanged so bound controls re-query and enable again; nothing else
            // re-enables them.
            _debounceRefreshTimer.Debounce(_allowedRefreshServerUpdatePeriod + 1000, p =>
            {
                _refreshServersCmd.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(RefreshServersCommand));
            });
            // Raised straight after the timestamp so the button greys out while RefreshServerInfo
            // is awaited.
            _refreshServersCmd.RaiseCanExecuteChanged();
            try
            {
                await SDK.RefreshServerInfo();
            }
            catch
            {
                // On failure the lockout is lifted: the flag makes CanRefreshServers true, the
                // pending re-enable is cancelled, and the UI is told to re-query. IsRefreshing is
                // cleared because no Updated status will arrive to do it.
                _timerCanceled = true;
                _debounceRefreshTimer.Cancel();
                _refreshServersCmd.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(RefreshServersCommand));
                IsRefreshing = false;
            }

            // Tracked after the try/catch, so a failed attempt is counted as well.
            Analytics.TrackEvent("RefreshServer");
        }, () => CanRefreshServers));

        /// <summary>
        /// True when the last run failed, or when at least 300000 ms have passed since
        /// _lastRefresh.
        /// </summary>
        public bool CanRefreshServers => _timerCanceled || DateTime.Now.Subtract(_lastRefresh).TotalMilliseconds >= _allowedRefreshServerUpdatePeriod;

        public DelegateCommand<ILocationComponent> ToggleFavoritesCmd => _toggleCmd ?? (_toggleCmd = new DelegateCommand<ILocationComponent>((location) => { ToggleFavorites(location); }));

        public NetworkGeolocation CurrentLocation
        {
            get => _currentLocation;
            set => SetProperty(ref _currentLocation, value);
        }

        //Speed Tracking
        public ConcurrentSmartCollection<long> DownloadValues { get; } = [];
        public ConcurrentSmartCollection<long> UploadValues { get; } = [];

        public int MaxPoints { get; } = 31; // number of values for 30 seconds, value per second

        public double MaxLoadValue
        {
            get => _maxLoadValue;
            set
            {
                _maxLoadValue = value;
                RaisePropertyChanged(nameof(MaxLoadValue));
            }
        }

        public ConnectionStatus CurrentConnectionStatus
        {
            get => _currentConnectionStatus;
            set => SetProperty(ref _currentConnectionStatus, value);
        }

        private IEventAggregator EventAggregator => _eventAggregator;

        /// <summary>
        /// Servers and null are ignored, so only countries and cities can be favourites. The id is
        /// added if absent and removed if present, and the visible list is then rebuilt from the
        /// saved ids.
        /// </summary>
        public void ToggleFavorites(ILocationComponent location)
        {
            if (location == null)
            {
                return;
            }

            if (location is IServer)
            {
                return;
            }

            if (!_appSettings.Vpn.FavoriteLocations.Contains(location.Id))
            {
                _appSettings.Vpn.FavoriteLocations.Add(location.Id);
            }
            else
            {
                _appSettings.Vpn.FavoriteLocations.Remove(location.Id);
            }

            FavoriteLocations.Clear();
            foreach (var favoriteId in _appSettings.Vpn.FavoriteLocations)
            {
                // Only cities are matched here, by id and ignoring case. GetFavorites, which runs
                // on refresh, also accepts a country code, so a saved country id can appear there
                // but not here.
                var city = Cities?.FirstOrDefault(c => c.Id.Equals(favoriteId, StringComparison.OrdinalIgnoreCase));
                if (city != null)
                {
                    FavoriteLocations.Add(city);
                }
            }

            // Saved after every toggle, so the favourite list persists immediately.
            _appSettingsManager.Save();
        }


        /// <summary>
        /// Maintains the recent list shown to the user. Example with [Best, B, C], previous A and
        /// new B: Best and B are removed, leaving [C]. A is inserted, giving [A, C], and Best is
        /// put in front, giving [Best, A, C]. Only A and C are persisted.
        /// </summary>
        public void AddNewSuggestedConnection(ILocationComponent location, ILocationComponent newLocation)
        {
            // The best-available entry is taken out first so it can be put back at the front
            // afterwards.
            var best = SuggestedLocations.FirstOrDefault(loc => loc.Id == BestAvailableCountry.Id);
            if (best != null)
                SuggestedLocations.Remove(best);

            // The destination being switched to is removed, so it is not listed as a suggestion
            // while selected.
            var newLocationEntry = SuggestedLocations.FirstOrDefault(loc => loc.Id == newLocation.Id);
            if (newLocationEntry != null)
                SuggestedLocations.Remove(newLocationEntry);

            // add to recents
            if (location != null)
            {
                SuggestedLocations.Insert(0, location);
            }

            // Best available is re-added in front unless it is the new destination itself.
            if (newLocation.Id != BestAvailableCountry.Id && SuggestedLocations.All(loc => loc.Id != BestAvailableCountry.Id))
            {
                // add best available with connection
                SuggestedLocations.Insert(0, BestAvailableCountry);
            }

            // only 3 recents
            if (SuggestedLocations.Count > 3)
            {
                // A single trailing entry is removed when the count exceeds three.
                SuggestedLocations.RemoveAt(SuggestedLocations.Count - 1);
            }

            RaisePropertyChanged(nameof(SuggestedLocations));
            _appSettings.Vpn.SuggestedLocations.Clear();
            foreach (var suggestedLocation in SuggestedLocations)
            {
                // The best-available entry is a reference compare and is never saved;
                // GetRecentConnections re-adds it on load.
                if (suggestedLocation != BestAvailableCountry)
                {
                    _appSettings.Vpn.SuggestedLocations.Add(suggestedLocation.Id);
                }
            }

            _appSettingsManager.Save();
        }

        /// <summary>
        /// The best-available entry is always excluded, even with an empty search. An empty or null
        /// search accepts everything else. A composite matches when any child name starts with the
        /// text, for example a server under a city. Otherwise the text may appear anywhere in the
        /// id, city, country, name or country code.
        /// </summary>
        private bool Filter(ILocationComponent x, string searchText)
        {
            if (x is IBestAvailableLocationComponent)
            {
                return false;
            }

            if (string.IsNullOrEmpty(searchText))
            {
                return true;
            }

            if (x is ILocationComposite location)
            {
                if (location.Children.Where(y => y != null).Any(y => y != null && y.Name?.StartsWith(searchText, StringComparison.OrdinalIgnoreCase) == true))
                {
                    return true;
                }
            }

            return x.Id.CaseInsensitiveContains(searchText, StringComparison.CurrentCultureIgnoreCase)
                   || x.CityName.CaseInsensitiveContains(searchText, StringComparison.CurrentCultureIgnoreCase)
                   || x.CountryName.CaseInsensitiveContains(searchText, StringComparison.CurrentCultureIgnoreCase)
                   || x.Name.CaseInsensitiveContains(searchText, StringComparison.CurrentCultureIgnoreCase)
                   || x.CountryCode.CaseInsensitiveContains(searchText, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Runs on every refresh status. Only Updated rebuilds the lists; every other status just
        /// updates IsRefreshing, which is true only while Updating.
        /// </summary>
        private async void SDK_LocationsRefreshStatusChanged(object sender, RefreshLocationListStatus status)
        {
            IsRefreshing = status == RefreshLocationListStatus.Updating;
            if (status != RefreshLocationListStatus.Updated)
            {
                return;
            }

            var countries = new List<ICountry>();
            var cities = new List<ICity>();
            if (SDK.VpnNetworks.Count > 0)
            {
                // Only the first network is read; with no networks, the lists keep their previous
                // contents.
                var network = SDK.VpnNetworks[0];
                if (network != null)
                {
                    // The destination is resolved straight from the network tree before the lists
                    // are filled. Its setter may also push the old destination into the
                    // suggestions, which GetRecentConnections rebuilds below anyway.
                    SetCurrentNetworkDestination(network);
                    _eventAggregator.GetEvent<RefreshAvailablePorts>().Publish(network.OpenVpnPorts);

                    countries = [.. network.FindAllItemsByType<ICountry>().OrderBy(country => country.Name)];
                    _countriesdb.Repopulate(countries);

                    cities = [.. network.FindAllItemsByType<ICity>().OrderBy(city => city.Name)];
                    _citiesdb.Repopulate(cities);
                    // Shows all cities at first; SearchAction_Tick then narrows them to the
                    // current search.
                    FilteredItems.Repopulate(Cities);
                }
            }

            // Also covers a refresh with no networks, so GetRecentConnections always finds a
            // destination to compare against.
            if (CurrentNetworkDestination == null)
            {
                CurrentNetworkDestination = BestAvailableCountry;
            }

            SearchAction_Tick();

            // Run after the lists are refilled, since both look items up in Cities and Countries.
            GetFavorites();
            GetRecentConnections();

            // Pings run at most once a minute and are awaited one city at a time. If no network
            // was found the local list is empty and nothing is pinged, though the timestamp still
            // moves forward.
            if (_pingTime.AddMinutes(1) < DateTime.Now)
            {
                _pingTime = DateTime.Now;
                foreach (var location in cities)
                {
                    await location.Ping();
                }
            }
        }

        /// <summary>
        /// Restores the saved choice with precedence server, then city, then country, using exact
        /// ordinal id matches. The first non-empty setting decides. For example, a saved server
        /// that no longer exists falls back to best available even if a city is also saved.
        /// </summary>
        private void SetCurrentNetworkDestination(ILocationComposite locationsNetwork)
        {
            ILocationComponent dest;
            if (!string.IsNullOrEmpty(_appSettings.Vpn.SelectedServer))
            {
                dest = locationsNetwork.FindAllItemsByType<IServer>().FirstOrDefault(s => s.Id.Equals(_appSettings.Vpn.SelectedServer, StringComparison.Ordinal));
                CurrentNetworkDestination = dest ?? BestAvailableCountry;
            }
            else if (!string.IsNullOrEmpty(_appSettings.Vpn.SelectedCity))
            {
                dest = locationsNetwork.FindAllItemsByType<ICity>().FirstOrDefault(s => s.Id.Equals(_appSettings.Vpn.SelectedCity, StringComparison.Ordinal));
                CurrentNetworkDestination = dest ?? BestAvailableCountry;
            }
            else if (!string.IsNullOrEmpty(_appSettings.Vpn.SelectedCountry))
            {
                dest = locationsNetwork.FindAllItemsByType<ICountry>().FirstOrDefault(s => s.Id.Equals(_appSettings.Vpn.SelectedCountry, StringComparison.Ordinal));
                CurrentNetworkDestination = dest ?? BestAvailableCountry;
            }
            else
            {
                CurrentNetworkDestination = BestAvailableCountry;
            }
        }

        /// <summary>
        /// Rebuilds favourites from saved ids on each refresh. Ids that match no loaded city are
        /// kept in settings but not shown.
        /// </summary>
        private void GetFavorites()
        {
            FavoriteLocations.Clear();
            if (_appSettings.Vpn.FavoriteLocations == null) 
                return;
            
            foreach (var connection in _appSettings.Vpn.FavoriteLocations)
            {
                // An id may match a city id or a country code, ignoring case. A country code picks
                // the first city in name order with that code.
                var city = Cities.FirstOrDefault(c => c.Id.Equals(connection, StringComparison.OrdinalIgnoreCase) || c.CountryCode.Equals(connection, StringComparison.OrdinalIgnoreCase));
                if (city != null)
                {
                    FavoriteLocations.Add(city);
                }
            }
        }

        /// <summary>
        /// Rebuilds suggestions from saved ids after a refresh. Ids are resolved against countries,
        /// then cities, then the cities' children, by id or country code. The current destination
        /// and best available are skipped.
        /// </summary>
        private void GetRecentConnections()
        {
            if (_appSettings.Vpn.SuggestedLocations != null)
            {
                var items = new List<ILocationComponent>();
                foreach (var connection in _appSettings.Vpn.SuggestedLocations)
                {
                    var closest = Countries
                        .Select(c => (ILocationComponent)c)
                        .Concat(Cities)
                        .Concat(Cities.SelectMany(c => c.Children))
                        .FirstOrDefault(loc => loc.Id.Equals(connection, StringComparison.OrdinalIgnoreCase) || loc.CountryCode.Equals(connection, StringComparison.OrdinalIgnoreCase));
                    // Reading CurrentNetworkDestination.Id depends on the refresh handler having
                    // assigned a destination just before this runs.
                    if (closest != null && CurrentNetworkDestination.Id != closest.Id && BestAvailableCountry.Id != closest.Id)
                        items.Add(closest);
                }

                // Best available is put in front unless it is the current destination.
                if (CurrentNetworkDestination != BestAvailableCountry)
                {
                    items.Insert(0, BestAvailableCountry);
                }

                // At most three entries are kept, counting the prepended best-available one.
                SuggestedLocations.Repopulate(items.Count <= 3 ? items : items.Take(3));
            }

            // Raised even when no saved suggestions exist, so bound views still refresh.
            RaisePropertyChanged(nameof(SuggestedLocations));
            RaisePropertyChanged(nameof(FilteredItems));
        }

        /// <summary>
        /// Filters cities only; countries never appear in FilteredItems.
        /// </summary>
        private void SearchAction_Tick()
        {
            FilteredItems.Repopulate(Cities.Where(location => Filter(location, Search)));
            RaisePropertyChanged(nameof(FilteredItems));
        }

        /// <summary>
        /// CurrentConnectionStatus is set before the branch, so every status is visible to
        /// bindings.
        /// </summary>
        private void SDK_VpnConnectionStatusChanged(object sender, ConnectionStatus previous, ConnectionStatus current)
        {
            CurrentConnectionStatus = current;
            switch (current)
            {
                case ConnectionStatus.Disconnected:
                // Every other status (e.g. reconnecting) stops polling as well, so the next
                // Connected starts afresh rather than beside subscriptions still running.
                default:
                    // Stops interface polling and traffic sampling and resets every statistic to
                    // its "not connected" value.
                    _getVpnInterfaceDisposable?.Dispose();
                    _bandwidthMonitorDisposable?.Dispose();
                    _connectionStartTime = DateTime.MaxValue;
                    TimeConnected = TimeSpan.MinValue;
                    DataDown = null;
                    DataUp = null;
                    ServerInfo = null;
                    Protocol = null;
                    DownloadValues.Clear();
                    UploadValues.Clear();
                    // The load scale is reset to 1 rather than 0.
                    MaxLoadValue = 1;
                    break;
                    case ConnectionStatus.Connected:
                    DownloadValues.Clear();
                    UploadValues.Clear();
                    try
                    {
                        // The location codes of the active connection are saved as last-connected
                        // values. A failure here is logged and reported with a flag for whether
                        // the information was null, and the traffic monitor still starts.
                        if (SDK.ActiveConnectionInformation != null)
                        {
                            _appSettings.Vpn.LastConnectedCountry = SDK.ActiveConnectionInformation.LocationComponent.CountryCode;
                            _appSettings.Vpn.LastConnectedCity = SDK.ActiveConnectionInformation.LocationComponent.CityCode;
                            _appSettings.Vpn.LastConnectedServer = SDK.ActiveConnectionInformation.LocationComponent.Id;
                            _appSettingsManager.Save();
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, e.Message);
                        Crashes.TrackError(e, new Dictionary<string, string>
                        {
                            { "ex", e.Message },
                            { "ActiveConnectionInformation is null", (SDK.ActiveConnectionInformation == null).ToString() }
                        });
                    }

                    _connectionStartTime = DateTime.Now;
                    // Polls every 100 ms, while the sender reports a connection, for the VPN
                    // network interface. The first non-null result is taken and polling ends; if
                    // the connection drops first, the sequence ends without sampling.
                    _getVpnInterfaceDisposable = Observable
                        .Interval(TimeSpan.FromMilliseconds(100))
                        .TakeWhile(x => ((ISDK)sender)?.IsConnected ?? false)
                        .Select(x => UILib.Extensions.NetworkInterfaceExtensions.GetVpnInterface())
                        .Where(x => x != null)
                        .Take(1)
                        .Subscribe(networkInterface =>
                        {
                            // Reads data usage from the interface once a second. Buffer(2, 1)
                            // yields each pair of consecutive readings, with the previous one at
                            // index 0 and the current one at index 1, so per-second deltas can be
                            // computed.
                            _bandwidthMonitorDisposable = networkInterface
                                .ObserveDataUsageFromStart(TimeSpan.FromSeconds(1), Scheduler.Default)
                                .Where(x => x != null) // Enure we don't receive null values
                                .Buffer(2, 1) // buffer 2 readings to get the bytes
                                .SubscribeOn(System.Windows.Application.Current.Dispatcher)
                                .Subscribe(x =>
                                {
                                    UIHelper.RunOnDisplayThread(() =>
                                    {
                                        try
                                        {
                                            // Any exception in this block, including one from the
                                            // IServer cast, is logged, and the rest of that tick's
                                            // updates are skipped.
                                            if (SDK.ActiveConnectionInformation != null)
                                            {
                                                ServerInfo = ((IServer)SDK.ActiveConnectionInformation.LocationComponent).Hostname;
                                                Protocol = SDK.ActiveConnectionInformation.Protocol;
                                            }

                                            TimeConnected = DateTime.Now - _connectionStartTime;
                                            // The totals are cumulative since sampling began,
                                            // divided by 1000. For example, 5,250,000 bytes
                                            // received shows as 5250.
                                            DataDown = Math.Max(0, x[1].Received / 1000d);
                                            DataUp = Math.Max(0, x[1].Sent / 1000d);
                                            // Passes the per-second delta. For example, 5,000,000
                                            // then 5,250,000 bytes received gives 250,000.
                                            AddValues(x[1].Received - x[0].Received, x[1].Sent - x[0].Sent);
                                        }
                                        catch (Exception e)
                                        {
                                            _logger.LogError(e, "Failed to update usage data.");
                                        }
                                    });
                                });
                        });
                    break;
            }
        }

        /// <summary>
        /// Appends one point to each rolling graph and rescales. Each graph holds at most MaxPoints
        /// values: at 31 the oldest is dropped before adding. Values are divided by 1000 with
        /// integer division, so 1,499 becomes 1.
        /// </summary>
        private void AddValues(long incoming, long outgoing)
        {
            var newIncoming = Math.Max(0, incoming); // Ensure we don't display negative values if we lose network
            var newOutgoing = Math.Max(0, outgoing); // Ensure we don't display negative values if we lose network

            if (DownloadValues.Count >= MaxPoints)
            {
                DownloadValues.RemoveAt(0);
            }

            if (UploadValues.Count >= MaxPoints)
            {
                UploadValues.RemoveAt(0);
            }

            DownloadValues.Add(newIncoming / 1000);
            UploadValues.Add(newOutgoing / 1000);

            // Both lists are non-empty after the adds, so Max always has values. The scale follows
            // the largest point in either graph.
            MaxLoadValue = Math.Max(DownloadValues.Max(), UploadValues.Max());
        }

        /// <summary>
        /// A failed lookup clears the location and a successful one stores it; any other status
        /// leaves the current value in place.
        /// </summary>
        private void SDK_UserLocationStatusChanged(object sender, OperationStatus status, NetworkGeolocation args)
        {
            switch (status)
            {
                case OperationStatus.Failed:
                    CurrentLocation = null;
                    break;
                    case OperationStatus.Succeeded:
                    CurrentLocation = args;
                    break;
            }
        }

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Only the property name is compared, because nameof yields the bare member name. A
        /// filter-related change resets FilteredItems, and a SelectedServer change re-announces
        /// CurrentNetworkDestination for bindings.
        /// </summary>
        private void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(CyviNor.Settings.Filters.FilterTypeAll) or nameof(CyviNor.Settings.Filters.FilterTypeFavorites) or nameof(CyviNor.Settings.VpnSettings.FilterType) or nameof(CyviNor.Settings.Filters.StreamingFilters))
            {
                FilteredItems.Reset();
            }

            if (e.PropertyName is nameof(CyviNor.Settings.VpnSettings.SelectedServer))
            {
                RaisePropertyChanged(nameof(CurrentNetworkDestination));
            }
        }
    }
}
