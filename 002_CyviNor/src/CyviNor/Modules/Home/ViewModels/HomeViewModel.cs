/*
 * Drives a map view that shows VPN locations as pushpins and mirrors the VPN connection state on
 * them. SDK events feed it. A successful location refresh rebuilds the country and city pin lists.
 * A connection status change marks the matching pins and updates the status text. A user
 * geolocation recentres the map and clears the loading flag. Changing ZoomLevel across 4 swaps the
 * visible PushPins between the country set and the city set, and the zoom commands and recentring
 * only take effect after MapLoaded has stored the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using MapControl;
using Microsoft.Extensions.Logging;
using CyviNor.Controls;
using CyviNor.Enums;
using CyviNor.Properties;
using CyviNor.Services;
using CyviNor.Utils;
using CyviNor.ViewModels.Services;
using Prism.Commands;
using Prism.Mvvm;
using UILib.Utils;
using UILib.Utils.Guard;
using VpnSDK;
using VpnSDK.DTO;
using VpnSDK.Extensions;
using VpnSDK.Interfaces;

namespace CyviNor.Modules.Home.ViewModels {
    using Enums = VpnSDK.Enums;
    /// <summary>
    /// Bindable view model whose PushPins collection is the only pin set shown; CountryPushPins and
    /// CityPushPins are the sources it is refilled from.
    /// </summary>
    public class HomeViewModel : BindableBase {
        readonly MapTileLayer _darkMapLayer;

        readonly MapTileLayer _lightMapLayer;

        string _currentConnectStatus;

        ILogger _logger;

        double _zoomLevel;

        DelegateCommand _zoomInCommand;

        DelegateCommand _zoomOutCommand;
        
        Location _mapCenter;

        MapEx _map;

        bool _isLoading;

        Timer _hideMapLoading;

        public HomeViewModel(ISDKInternal sdk, LocationService locationService, ConnectionService connectionService,
            AppSettingsManager settingsManager, ILoggerProvider loggerProvider) {
            // Both tile layers cap at zoom 5, matching MaxZoomLevel, and CurrentMapLayer picks one
            // of them by theme.
            _lightMapLayer = new MapboxMapTileLayer() {
                TileSource = new TileSource() {UriFormat = Constants.MAPBOX_URI_FORMAT},
                MaxZoomLevel = 5,
                SourceName = Constants.LIGHT_SOURCE_NAME
            };
            
            _darkMapLayer = new MapboxMapTileLayer() {
                TileSource = new TileSource() {UriFormat = Constants.MAPBOX_URI_FORMAT_DARK},
                MaxZoomLevel = 5,
                SourceName = Constants.DARK_SOURCE_NAME
            };

            _currentConnectStatus = Strings.Disconnected;
            // Starting centre until a user geolocation arrives: latitude 60, longitude 0.
            _mapCenter = new Location(60d, 0d);
            _isLoading = true;
            
            // A 10 s fallback that clears IsLoading if no geolocation arrives; it is only started
            // in MapLoaded.
            _hideMapLoading = new Timer(10000);
            PushPins = new ConcurrentSmartCollection<MapAnnotationPushPin>();
            CountryPushPins = new List<MapAnnotationPushPin>();
            CityPushPins = new List<MapAnnotationPushPin>();

            // In design mode it returns here, so the pin collections exist for bindings but no SDK
            // or settings events are subscribed.
            if (UIHelper.IsInDesignMode(Application.Current.MainWindow)) return;
            _logger = loggerProvider.CreateLogger(nameof(HomeViewModel));
            Requires.NotNull(sdk, nameof(sdk));
            Requires.NotNull(settingsManager, nameof(settingsManager));

            SDK = sdk;
            SDK.VpnConnectionStatusChanged += SDK_VpnConnectionStatusChanged;
            SDK.LocationsRefreshStatusChanged += SDK_LocationsRefreshStatusChanged;
            SDK.UserLocationStatusChanged += SDK_UserLocationStatusChanged;
            SettingsManager = settingsManager;
            SettingsManager.Settings.PropertyChanged += Settings_PropertyChanged;

            LocationService = locationService;
            ConnectionService = connectionService;
            // Going from 0 to 3 stays below the threshold of 4, so this assignment does not call
            // UpdateViewport.
            ZoomLevel = 3d;
        }

        public bool IsLoading {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public ISDKInternal SDK { get; set; }
        
        public LocationService LocationService { get; private set; }
        
        public ConnectionService ConnectionService { get; private set; }
        
        public string CurrentConnectionStatus {
            get => _currentConnectStatus;
            set => SetProperty(ref _currentConnectStatus, value);
        }
        
        public AppSettingsManager SettingsManager { get; }

        /// <summary>
        /// Any theme other than Dark gets the light layer; Settings_PropertyChanged re-raises this
        /// when the theme changes.
        /// </summary>
        public UIElement CurrentMapLayer =>
            SettingsManager.Settings.Theme != ThemeColor.Dark ? _lightMapLayer : _darkMapLayer;

        public ConcurrentSmartCollection<MapAnnotationPushPin> PushPins { get; private set; }

        public List<MapAnnotationPushPin> CountryPushPins { get; private set; }

        public List<MapAnnotationPushPin> CityPushPins { get; private set; }

        public double ZoomLevel {
            get => _zoomLevel;
            set {
                var previous = _zoomLevel;
                SetProperty(ref _zoomLevel, value);
                // SetProperty has already stored the new value, so UpdateViewport sees it. Only a
                // crossing of 4 refills the pins: 3.5 to 4.2 does, 4.2 to 4.8 does not.
                if ((value >= 4d && previous < 4d) ||
                    (value < 4d && previous >= 4d)) {
                    UpdateViewport();
                }
            }
        }
        

        public Location MapCenter {
            get => _mapCenter;
            set => SetProperty(ref _mapCenter, value);
        }

        public int MinZoomLevel => 3;

        public int MaxZoomLevel => 5;

        /// <summary>
        /// Commands are created on first access and do nothing while no map has been passed to
        /// MapLoaded.
        /// </summary>
        public DelegateCommand ZoomInCommand =>
            _zoomInCommand ?? (_zoomInCommand = new DelegateCommand(() => { _map?.ZoomIn(); }));

        public DelegateCommand ZoomOutCommand =>
            _zoomOutCommand ?? (_zoomOutCommand = new DelegateCommand(() => { _map?.ZoomOutToLimits(); }));
        
        public Enums.ConnectionStatus VpnConnectionStatus { get; set; }
        
        /// <summary>
        /// Keeps the map for the zoom commands and geolocation recentring.
        /// </summary>
        public void MapLoaded(MapEx map) {
            _map = map;
            try {
                // The timer is started only while still loading and not already running, so
                // repeated loads do not stack Elapsed handlers; any exception from starting is
                // swallowed.
                if (IsLoading && !_hideMapLoading.Enabled) {
                    _hideMapLoading.Elapsed += _hideMapLoading_Elapsed;
                    _hideMapLoading.Start();
                }
            }
            catch {
                // ignored
            }
        }

        /// <summary>
        /// Refills the shown pins from the source list that suits the current zoom: countries below
        /// 4, cities at 4 and above.
        /// </summary>
        public void UpdateViewport() {
            PushPins.Clear();
            if (ZoomLevel < 4d) {
                PushPins.AddRange(CountryPushPins);
            } else {
                PushPins.AddRange(CityPushPins);
            }
        }

        void SDK_VpnConnectionStatusChanged(object sender, Enums.ConnectionStatus previous,
            Enums.ConnectionStatus current) {
            VpnConnectionStatus = current;
            var info = SDK.ActiveConnectionInformation;
            switch (current) {
                case Enums.ConnectionStatus.Connecting:
                    // While connecting, the target comes from LocationService's chosen
                    // destination, and pins are matched by country code and city code against
                    // LocationComponent.Id.
                    if (LocationService.CurrentNetworkDestination != null) {
                        CountryPushPins.FirstOrDefault(x =>
                                x.LocationComponent.Id == LocationService.CurrentNetworkDestination.CountryCode)
                            ?.SetConnectionStatus(Enums.ConnectionStatus.Connecting);
                        CityPushPins.FirstOrDefault(x =>
                                x.LocationComponent.Id == LocationService.CurrentNetworkDestination.CityCode)
                            ?.SetConnectionStatus(Enums.ConnectionStatus.Connecting);
                    }

                    CurrentConnectionStatus = Strings.Connecting;
                    break;
                case Enums.ConnectionStatus.Connected:
                    // Once connected, the pins are matched against the SDK's active connection
                    // information instead.
                    CountryPushPins.FirstOrDefault(x => x.LocationComponent.Id == info?.LocationComponent.CountryCode)
                        ?.SetConnectionStatus(Enums.ConnectionStatus.Connected);
                    CityPushPins.FirstOrDefault(x => x.LocationComponent.Id == info?.LocationComponent?.CityCode)
                        ?.SetConnectionStatus(Enums.ConnectionStatus.Connected);
                    CurrentConnectionStatus = Strings.Connected;
                    break;
                // Disconnecting changes only the text; pins keep their status until Disconnected
                // arrives.
                case Enums.ConnectionStatus.Disconnecting:
                    CurrentConnectionStatus = Strings.Disconnecting;
                    break;
                case Enums.ConnectionStatus.Disconnected:
                    // Only the first pin in each list that is not already Disconnected is reset.
                    CountryPushPins.FirstOrDefault(x => x.ConnectionStatus != Enums.ConnectionStatus.Disconnected)
                        ?.SetConnectionStatus(Enums.ConnectionStatus.Disconnected);
                    CityPushPins.FirstOrDefault(x => x.ConnectionStatus != Enums.ConnectionStatus.Disconnected)
                        ?.SetConnectionStatus(Enums.ConnectionStatus.Disconnected);
                    CurrentConnectionStatus = Strings.Disconnected;
                    break;
            }
        }

        void SDK_LocationsRefreshStatusChanged(object sender, Enums.RefreshLocationListStatus args) {
            // Any refresh status other than success leaves the current pins untouched.
            if (args != Enums.RefreshLocationListStatus.GetLocations_Success) return;
            // The first non-disconnected pins are captured before the lists are replaced, so their
            // status can be copied onto the rebuilt pins with the same Id.
            var activeCityPushpin = CityPushPins.FirstOrDefault(x =>
                               x.ConnectionStatus != Enums.ConnectionStatus.Disconnected);
            var activeCountryPushpin = CountryPushPins.FirstOrDefault(x =>
                x.ConnectionStatus != Enums.ConnectionStatus.Disconnected);
            
            // Pins are built from the first VPN network only and assigned as new lists. A pin that
            // is already shown stays in PushPins until UpdateViewport refills it below.
            CountryPushPins = SDK.VpnNetworks[0].FindAllItemsByType<ICountry>().Select(c => {
                var pin = new MapAnnotationPushPin(c,
                    new Location(c.GeoCoordinate.Latitude, c.GeoCoordinate.Longitude), string.Empty,
                    c.CountryName);
                if (activeCountryPushpin != null &&
                    pin.LocationComponent.Id == activeCountryPushpin.LocationComponent.Id) {
                    pin.ConnectionStatus = activeCountryPushpin.ConnectionStatus;
                }
                
                return pin;
            }).ToList();
            CityPushPins = SDK.VpnNetworks[0].FindAllItemsByType<ICity>().Select(c => {
                var pin = new MapAnnotationPushPin(c,
                    new Location(c.GeoCoordinate.Latitude, c.GeoCoordinate.Longitude), string.Empty,
                    c.CityName + " - " + c.CountryCode);
                if (activeCityPushpin != null && pin.LocationComponent.Id == activeCityPushpin.LocationComponent.Id) {
                    pin.ConnectionStatus = activeCityPushpin.ConnectionStatus;
                }
                
                return pin;
            }).ToList();
            // Shows the rebuilt pins straight away, picked by the current zoom.
            UpdateViewport();
        }

        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // A theme change re-raises CurrentMapLayer so the bound map swaps tile layers.
            if (e.PropertyName == nameof(SettingsManager.Settings.Theme)) RaisePropertyChanged(nameof(CurrentMapLayer));
        }

        void SDK_UserLocationStatusChanged(object sender, Enums.OperationStatus status,
            NetworkGeolocation args) {
            // Elapsed and SDK events can arrive off the UI thread, so the map's centre and IsLoading
            // are set through the display thread.
            if (args != null && _map != null) {
                // Nothing happens without a geolocation or before MapLoaded; the status argument
                // is not checked.
                UIHelper.RunOnDisplayThread(() => {
                    _map.Center = new MapControl.Location((double) args.Latitude, (double) args.Longitude);
                    IsLoading = false;
                });
            }
        }

        /// <summary>
        /// Runs on a timer thread, so IsLoading is cleared through the display thread.
        /// </summary>
        void _hideMapLoading_Elapsed(object s, ElapsedEventArgs e) {
            if (IsLoading) {
                UIHelper.RunOnDisplayThread(() => { IsLoading = false; });
            }

            // Disposing after the first tick makes the timer fire once.
            _hideMapLoading.Dispose();
        }
    }
}
