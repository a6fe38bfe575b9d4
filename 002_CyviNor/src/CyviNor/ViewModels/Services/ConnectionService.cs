/*
 * Runs VPN connect, disconnect and automatic reconnect for the UI, and exposes commands whose
 * enabled state follows the SDK's connection flags. User commands go through the public Connect,
 * which blocks re-entry with _connecting, drops any existing connection, picks a destination and
 * hands off to the private Connect. The private Connect builds per-protocol configurations and
 * calls SDK.Connect under a fresh cancellation token. SDK status events refresh the commands and,
 * after a failure, can start a reconnect cycle: DoReconnectAttempt counts attempts,
 * StartReconnectProcess schedules a delayed ReconnectTask and shows a countdown, and ReconnectTask
 * rebuilds the target from the saved selection. Authentication and network-trust events can also
 * start connections, and all of these paths share _reconnectAttempts,
 * _allowReconnectOnConnectionStatusChanged and the current cancellation token source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CyviNor.Common.Extensions;
using CyviNor.Controls;
using CyviNor.Enums;
using CyviNor.Properties;
using CyviNor.Services;
using CyviNor.Services.Dialogs.Dtos;
using CyviNor.Utils;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using UILib.Utils;
using Guard = UILib.Utils.Guard;
using VpnSDK.Enums;
using VpnSDK.Extensions;
using ButtonResult = Prism.Services.Dialogs.ButtonResult;
using IConnectionConfiguration = VpnSDK.Interfaces.IConnectionConfiguration;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using ILoggerProvider = Microsoft.Extensions.Logging.ILoggerProvider;
using NetworkConnectionType = VpnSDK.Enums.NetworkConnectionType;
using OpenVpnCipherType = VpnSDK.Enums.OpenVpnCipherType;
using Strings = CyviNor.Properties.Strings;

namespace CyviNor.ViewModels.Services
{
  public class ConnectionService : BindableBase
  {
    private readonly ILogger _logger;
    private readonly AppSettingsManager _settingsManager;
    private readonly LocationService _locationService;
    private readonly IDialogService _dialogService;
    /// <summary>
    /// Schedules the delayed reconnect in StartReconnectProcess. The reconnect dialog calls Cancel
    /// on it to drop a pending reconnect before it fires.
    /// </summary>
    private readonly DebounceDispatcher _debounceReconnectTimer = new DebounceDispatcher();

    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Starts as Unknown and is updated by the authentication handler. Trust-level auto-connect
    /// proceeds only while this is Authenticated.
    /// </summary>
    private AuthenticationStatus _authenticationState = AuthenticationStatus.Unknown;
    private ConnectionStatus _currentConnectionStatus;
    /// <summary>
    /// Re-entry guard for the public Connect. CancelCommand and the reconnect dialog also clear it,
    /// so a new connect can start after a cancel.
    /// </summary>
    private bool _connecting;

    private DelegateCommand<object> _disconnectCommand;
    private DelegateCommand _cancelCommand;
    private DelegateCommand _mainConnectCommand;
    private DelegateCommand<VpnSDK.Interfaces.ILocationComponent> _fastConnectCommand;
    private DelegateCommand _gestureConnectCommand;
    private DelegateCommand<VpnSDK.Interfaces.ILocationComponent> _serverListConnectCommand;
    private DelegateCommand<MapAnnotationPushPin> _mapConnectCommand;

    /// <summary>
    /// Kept false while SDK.Connect is running, so a Failed status raised during an attempt does
    /// not start a second reconnect cycle. It becomes true after a successful connect or a
    /// Connected status.
    /// </summary>
    private bool _allowReconnectOnConnectionStatusChanged;

    /// <summary>
    /// Attempt count for the current reconnect cycle. It is reset to 0 on Connected, on giving up
    /// and on user cancel. StopReconnectAttempts pushes it past ReconnectTries so the next check in
    /// DoReconnectAttempt refuses to schedule.
    /// </summary>
    private int _reconnectAttempts;
    private CancellationTokenSource _connectionCancellationTokenSource;

    /// <summary>
    /// Placeholder destination. When the private Connect receives it, the first entry of
    /// SDK.VpnNetworks is passed to the SDK instead.
    /// </summary>
    private readonly VpnSDK.Interfaces.ILocationComponent _bestAvailableCountry = new BestAvailableCountry();

    public VpnSDK.Interfaces.ILocationComponent BestAvailableCountry { get => _bestAvailableCountry; }
   
    public VpnSDK.Interfaces.ISDKInternal SDK { get; set; }
    public CancellationTokenSource ConnectionCancellationTokenSource
    {
      get => _connectionCancellationTokenSource;
      set
      {
        // Replacing the source disposes the old one, so any code still holding the old source gets
        // ObjectDisposedException from Cancel; the cancel paths in this class catch it.
        ConnectionCancellationTokenSource?.Dispose();
        _connectionCancellationTokenSource = value;
      }
    }

    /// <summary>
    /// Subscribes to SDK authentication, connection-status, trust-level and property events and to
    /// network-setting changes. These handlers are what drive automatic connects and reconnects.
    /// Only the first four arguments are null-checked.
    /// </summary>
    public ConnectionService(VpnSDK.Interfaces.ISDKInternal sdk,
                              LocationService locationService,
                              AppSettingsManager settingsManager,
                              ILoggerProvider loggerProvider,
                              IDialogService dialogService,
                              IEventAggregator eventAggregator)
    {
      Guard.Requires.NotNull(sdk, nameof(sdk));
      Guard.Requires.NotNull(locationService, nameof(locationService));
      Guard.Requires.NotNull(settingsManager, nameof(settingsManager));
      Guard.Requires.NotNull(loggerProvider, nameof(loggerProvider));

      _logger = loggerProvider.CreateLogger(typeof(ConnectionService).FullName);

      _locationService = locationService;
      _settingsManager = settingsManager;
      _dialogService = dialogService;
      _eventAggregator = eventAggregator;

      SDK = sdk;

      // Event handlers
      SDK.AuthenticationStatusChanged += SDK_AuthenticationStatusChanged;
      SDK.VpnConnectionStatusChanged += SDK_VpnConnectionStatusChanged;
      SDK.Networking.TrustLevelChanged += SDK_Networking_TrustLevelChanged;
      SDK.PropertyChanged += SDK_PropertyChanged;
      _settingsManager.Settings.Network.PropertyChanged += Settings_Network_PropertyChanged;
    }

    /// <summary>
    /// Each command is created on first access and cached. This one is enabled only when the SDK
    /// reports fully disconnected.
    /// </summary>
    public DelegateCommand MainConnectCommand => _mainConnectCommand ?? (_mainConnectCommand = new DelegateCommand(async () => await Connect(CyviNor.Enums.ConnectActionType.AllScreensButton), () => CanConnect(false)));

    /// <summary>
    /// Enabled while connected, as long as no connect or disconnect is in progress; the public
    /// Connect then disconnects before connecting to the chosen location.
    /// </summary>
    public DelegateCommand<VpnSDK.Interfaces.ILocationComponent> FastConnectCommand => _fastConnectCommand ?? (_fastConnectCommand = new DelegateCommand<VpnSDK.Interfaces.ILocationComponent>(async location => await Connect(CyviNor.Enums.ConnectActionType.FastConnect, location), location => CanConnect(true)));

    public DelegateCommand<VpnSDK.Interfaces.ILocationComponent> ServerListConnectCommand => _serverListConnectCommand ?? (_serverListConnectCommand = new DelegateCommand<VpnSDK.Interfaces.ILocationComponent>(async location => await Connect(CyviNor.Enums.ConnectActionType.ServerList, location), location => CanConnect(true)));

    /// <summary>
    /// Disabled while a transition is in progress and for pins in the country of the active
    /// connection. Execution also skips the exact location component that is already connected.
    /// </summary>
    public DelegateCommand<MapAnnotationPushPin> MapConnectCommand => _mapConnectCommand ?? (_mapConnectCommand = new DelegateCommand<MapAnnotationPushPin>(async p =>
    {
      if (!(SDK.IsConnected && SDK.ActiveConnectionInformation.LocationComponent == p.LocationComponent))
        await Connect(CyviNor.Enums.ConnectActionType.Map, p.LocationComponent);
    }, p => !SDK.IsConnecting && !SDK.IsDisconnecting && (!SDK.IsConnected || !(p?.LocationComponent.CountryCode == SDK.ActiveConnectionInformation.LocationComponent.CountryCode))));

    public DelegateCommand GestureConnectCommand => _gestureConnectCommand ?? (_gestureConnectCommand = new DelegateCommand(async () => await Connect(CyviNor.Enums.ConnectActionType.KeyboardShortcut), () => CanConnect(false)));

    /// <summary>
    /// The command parameter is cast directly, so it must be a boxed ConnectActionType; any other
    /// value throws InvalidCastException.
    /// </summary>
    public DelegateCommand<object> DisconnectCommand =>
        _disconnectCommand ?? (_disconnectCommand =
            new DelegateCommand<object>(
                async (actionType) =>
                    await Disconnect((ConnectActionType)actionType),
                actionType => CanDisconnect()));

    /// <summary>
    /// Enabled only while the SDK is connecting. Cancelling the token is expected to end the
    /// pending SDK.Connect, and the private Connect ignores OperationCanceledException.
    /// </summary>
    public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(() =>
    {
      try
      {
        _connecting = false; // reset the internal flag so we don't cancel above and pass it twice.
        ConnectionCancellationTokenSource?.Cancel();
        Analytics.TrackEvent(Strings.TrackingCancelConnection);
      }
      catch (ObjectDisposedException)
      {
      }
    }, () => SDK.IsConnecting));

    public ConnectionStatus CurrentConnectionStatus
    {
      get => _currentConnectionStatus;
      set => SetProperty(ref _currentConnectionStatus, value);
    }

    /// <summary>
    /// True when a kill switch mode is set and no tunnel is up. It is re-raised on every
    /// connection-status change and whenever IsDataConsumptionAvailable changes.
    /// </summary>
    public bool IsInternetKilled => !SDK.KillSwitch.Equals(KillSwitchType.None) && !SDK.IsConnected;

    /// <summary>
    /// Passing false allows a connect only from a fully disconnected state. Passing true allows it
    /// in any state except connecting or disconnecting.
    /// </summary>
    public bool CanConnect(bool allowConnectWhenConnected)
    {
      if (!allowConnectWhenConnected)
      {
        return SDK.IsDisconnected;
      }
      else
      {
        return !SDK.IsConnecting && !SDK.IsDisconnecting;
      }
    }

    public bool CanDisconnect()
    {
      return SDK.IsConnected;
    }

    /// <summary>
    /// The result starts as Failed, so either exception path returns Failed. Every outcome shows a
    /// message box. The TAP dialog in the private Connect retries only when this returns Success,
    /// not SuccessRebootRequired.
    /// </summary>
    public async Task<DriverInstallResult> TapInstallOrRepair()
    {
      var result = DriverInstallResult.Failed;

      try
      {
        _logger.LogInformation("Silently Install/Update Tap Drivers - START");
        result = await SDK.InstallTapDriver();
        switch (result)
        {
          case DriverInstallResult.Success:
            _logger.LogInformation("Silently Install/Update Tap Drivers - SUCCESS");
            _dialogService.ShowMessageBox(Strings.TapInstaller,
              Strings.TapDriverSuccess);
            break;
          case DriverInstallResult.SuccessRebootRequired:
            _logger.LogWarning("Silently Install/Update Tap Drivers - SUCCESS - Reboot Required");
            _dialogService.ShowMessageBox(Strings.TapInstaller,
              Strings.TabDriverRebootRequired);
            break;
          case DriverInstallResult.Failed:
            _logger.LogError("Silently Install/Update Tap Drivers - FAILED");
            _dialogService.ShowMessageBox(Strings.TapInstaller,
              string.Format(Strings.TapDriverFail, string.Empty));
            break;
        }
      }
      catch (VpnSDK.UnsupportedProtocolException)
      {
        _logger.LogError("Silently Install/Update Tap Drivers - FAILED Unsupported Protocol - Must be OpenVPN");
        _dialogService.ShowMessageBox(Strings.ProtocolExceptionTitle,
            Strings.OpenVpnNotSupportedTapInstall);
      }
      catch (Exception ex)
      {
        _logger.LogError(ex, "Silently Install/Update Tap Drivers - FAILED");
        _dialogService.ShowMessageBox(Strings.TapInstaller, ex.Message);
      }
      return result;
    }

    /// <summary>
    /// While connecting, this cancels the pending attempt instead of disconnecting. When connected,
    /// it disconnects and tracks the source; a failure is tracked with its message and shown. In
    /// any other state it does nothing.
    /// </summary>
    internal async Task Disconnect(ConnectActionType disconnectFrom)
    {
      if (SDK.IsConnecting)
      {
        try
        {
          ConnectionCancellationTokenSource?.Cancel();
          Analytics.TrackEvent(Strings.TrackingCancelConnection);
          return;
        }
        catch (ObjectDisposedException)
        {
          return;
        }
      }

      if (SDK.IsConnected)
      {
        try
        {
          await SDK.Disconnect();
          Analytics.TrackEvent(Strings.TrackingDisconnectWithSource, new Dictionary<string, string>
          {
            { Strings.TrackingDisconnectFrom, disconnectFrom.GetDescription() }
          });
        }
        catch (Exception ex)
        {
          Analytics.TrackEvent(Strings.TrackingDisconnectWithSource, new Dictionary<string, string>
          {
            { Strings.TrackingDisconnectFrom, disconnectFrom.GetDescription() },
            { Strings.TrackingConnectError, ex.Message }
          });
          _dialogService?.ShowMessageBox(Strings.Exception,
            ex.Message);
        }
      }
    }

    /// <summary>
    /// Destinations are chosen in this order: an explicit location, then the already stored
    /// CurrentNetworkDestination, then BestAvailableCountry. ReconnectTask calls the private
    /// overload directly and so bypasses this guard.
    /// </summary>
    internal async Task Connect(ConnectActionType connectingFrom, VpnSDK.Interfaces.ILocationComponent location = null)
    {
      if (_connecting)
      {
        return;
      }

      _connecting = true;

      try
      {
        // An existing connection is dropped first so the new location replaces it. It is inside
        // the try, so a failed disconnect still releases the guard.
        if (SDK.IsConnected)
          await SDK.Disconnect();

        if (location != null)
          _locationService.CurrentNetworkDestination = location;
        else if (_locationService.CurrentNetworkDestination == null)
          _locationService.CurrentNetworkDestination = BestAvailableCountry;

        await Connect(_locationService.CurrentNetworkDestination,
                          _settingsManager.Settings.Network.AutoReconnect,
                          connectFrom: connectingFrom);
      }
      finally
      {
        _connecting = false;
      }
    }

    /// <summary>
    /// Runs on every authentication change but only acts on Authenticated. When the SDK is
    /// elevated, it first pushes the network settings to the SDK; the block and protection flags
    /// are inverted because the SDK properties express allow and disable.
    /// </summary>
    private async void SDK_AuthenticationStatusChanged(object sender, AuthenticationStatus authStatus)
    {
      _authenticationState = authStatus;
      if (authStatus != AuthenticationStatus.Authenticated) return;

      if (SDK.IsElevated)
      {
        SDK.KillSwitch = _settingsManager.Settings.Network.KillSwitch;
        SDK.AllowLocalAdaptersWhenConnected = !_settingsManager.Settings.Network.BlockNetworkInterfaces;
        SDK.DisableDNSLeakProtection = !_settingsManager.Settings.Network.DNSLeakProtection;
        SDK.DisableIPv6LeakProtection = !_settingsManager.Settings.Network.IPv6LeakProtection;
      }

      RefreshButtonsStates();

      // Auto-connects at startup only from a fully disconnected state, using the Autosecure
      // source.
      if (_settingsManager.Settings.Network.ConnectOnCyviNorStartup && CanConnect(false))
        await Connect(CyviNor.Enums.ConnectActionType.Autosecure);
    }

    /// <summary>
    /// Every status change refreshes the command states and IsInternetKilled before the new status
    /// is stored. Connected resets the reconnect counter and re-enables reconnect. Failed starts a
    /// reconnect only when that flag is set.
    /// </summary>
    private void SDK_VpnConnectionStatusChanged(object sender, ConnectionStatus previous, ConnectionStatus current)
    {
      if (current == ConnectionStatus.Failed && SDK.User == null) return; //we are probably in the middle of authenticating - so don't do anything. 

      RefreshButtonsStates();
      RaisePropertyChanged(nameof(IsInternetKilled));
      CurrentConnectionStatus = current;

      switch (CurrentConnectionStatus)
      {
        case ConnectionStatus.Connected:
          _allowReconnectOnConnectionStatusChanged = true;
          _reconnectAttempts = 0;
          break;

        case ConnectionStatus.Failed:

          if (_allowReconnectOnConnectionStatusChanged)
            DoReconnectAttempt(previous);
          break;
      }
    }

    /// <summary>
    /// Makes each command re-query its CanExecute. A getter creates its command here if it has not
    /// been created yet.
    /// </summary>
    private void RefreshButtonsStates()
    {
      FastConnectCommand?.RaiseCanExecuteChanged();
      MainConnectCommand?.RaiseCanExecuteChanged();
      GestureConnectCommand?.RaiseCanExecuteChanged();
      ServerListConnectCommand?.RaiseCanExecuteChanged();
      MapConnectCommand?.RaiseCanExecuteChanged();
      CancelCommand?.RaiseCanExecuteChanged();
      DisconnectCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Any exception is swallowed so analytics cannot interrupt the reconnect path. For example, a
    /// TimeConnected of 1 day, 2 h and 5 min is reported as "26 hours and 5 mins", because
    /// TotalHours 26.08 is truncated to 26.
    /// </summary>
    private void TrackUnexpectedDisconnect()
    {
      try
      {
        Analytics.TrackEvent
        (
          Strings.TrackDropConnection,
          new Dictionary<string, string>()
          {
                        { Strings.TrackDropTimeConnected, $"{(int)_locationService.TimeConnected.TotalHours} hours and {_locationService.TimeConnected.Minutes} mins" },
                        { Strings.TrackDropConnectedProtocol, _locationService.Protocol.ToString() },
                        { Strings.TrackDropConnectedCountry, _settingsManager.Settings.Vpn.LastConnectedCountry },
                        { Strings.TrackDropConnectedCity, _settingsManager.Settings.Vpn.LastConnectedCity },
                        { Strings.TrackDropConnectedServer, _settingsManager.Settings.Vpn.LastConnectedServer },
                        { Strings.TrackDropConnectedServerDetails, _locationService.ServerInfo }
          }
        );
      }
      catch
      {
      }
    }

    /// <summary>
    /// Reconnects only when auto-reconnect is on and the failure came from Connected (a dropped
    /// tunnel) or from Disconnecting without a user cancel; the private Connect's finally block
    /// supplies Disconnecting. With ReconnectTries 3, counts 0 to 2 schedule an attempt, and a
    /// count of 3 logs, stops the cycle and resets to 0.
    /// </summary>
    private void DoReconnectAttempt(ConnectionStatus previousState)
    {
      if (!_settingsManager.Settings.Network.AutoReconnect) return;

      if (previousState.Equals(ConnectionStatus.Disconnecting) && !SDK.IsConnectionCancelled
        || previousState.Equals(ConnectionStatus.Connected))
      {
        if (_reconnectAttempts < _settingsManager.Settings.Network.ReconnectTries)
        {
          // Fire-and-forget on the thread pool. Only a dropped live connection is tracked as an
          // unexpected disconnect.
          _ = Task.Run(StartReconnectProcess).ConfigureAwait(false);
          if (previousState.Equals(ConnectionStatus.Connected))
          {
            TrackUnexpectedDisconnect();
          }
        }
        else
        {
          _logger.LogInformation("Stopping reconnect attempt. Too many failures");
          _reconnectAttempts = 0;
        }
      }
      else
      {
        _reconnectAttempts = 0;
      }
    }

    /// <summary>
    /// Increments the counter, computes the backoff delay and hands ReconnectTask to the debouncer.
    /// When the delay elapses, the countdown token is cancelled and the reconnect runs on the
    /// thread pool. The countdown dialog and the first-attempt balloon are shown on the UI thread;
    /// the dialog appears only if the main window is visible.
    /// </summary>
    private void StartReconnectProcess()
    {
      _reconnectAttempts += 1;
      _logger.LogInformation($"Trying to reconnect. Attempt #{_reconnectAttempts} of {_settingsManager.Settings.Network.ReconnectTries}");

      // True when this attempt number equals the limit, for example attempt 3 of 3, so that the
      // private Connect shows the error instead of silently retrying.
      var lastTry = _reconnectAttempts == _settingsManager.Settings.Network.ReconnectTries;
      var delayPeriod = CalculateReconnectDelay(_reconnectAttempts);

      var countdownCancellation = new CancellationTokenSource();

      _debounceReconnectTimer.Debounce((int)delayPeriod.TotalMilliseconds, p =>
      {
        countdownCancellation.Cancel();
        Task.Run(() => ReconnectTask(lastTry)).ConfigureAwait(false);
      });

      UIHelper.RunOnDisplayThread(() =>
      {
        if (Application.Current.MainWindow?.IsVisible ?? false)
        {
          _dialogService.ShowClosableDialog(string.Format(Strings.ReconnectTitle, _reconnectAttempts, _settingsManager.Settings.Network.ReconnectTries),
               Strings.ReconnectMessage,
               delayPeriod,
               countdownCancellation.Token,
               dialogResult =>
               {
                 // A result other than None means the user closed or chose an action. That stops
                 // the whole cycle: the counter is reset, the scheduled reconnect is cancelled and
                 // any in-flight connect is cancelled.
                 if (dialogResult.Result != ButtonResult.None)
                 {
                   _connecting = false;
                   _reconnectAttempts = 0;
                   _logger.LogInformation("Cancelling auto reconnect process");
                   _debounceReconnectTimer.Cancel();
                   ConnectionCancellationTokenSource?.Cancel();
                 }

                 countdownCancellation.Dispose();
               });
        }

        if (_reconnectAttempts == 1)
        {
          NotificationIcon.ShowInfo(Strings.BalloonNotificationTitle, Strings.ReconnectBalloonMessage);
        }
      });
    }

    /// <summary>
    /// Acts only when the first network entry is a composite. The target comes from the saved
    /// selection: server within the selected city, else city, else country, else the first network
    /// entry. If the saved entry is no longer found, the target is null and the private Connect
    /// shows a NoLocationSpecified warning. Errors are tracked and then rethrown.
    /// </summary>
    private async Task ReconnectTask(bool lastAttempt)
    {
      try
      {
        if (SDK.VpnNetworks.Count > 0 && SDK.VpnNetworks[0] is VpnSDK.Interfaces.ILocationComposite nestedLocationItem)
        {
          VpnSDK.Interfaces.ILocationComponent locationToConnect = null;
          var allCities = nestedLocationItem.FindAllItemsByType<VpnSDK.Interfaces.ICity>().OrderBy(loc => loc.Name).ToList();

          if (!string.IsNullOrEmpty(_settingsManager.Settings.Vpn.SelectedServer) &&
              !string.IsNullOrEmpty(_settingsManager.Settings.Vpn.SelectedCity) &&
              !string.IsNullOrEmpty(_settingsManager.Settings.Vpn.SelectedCountry))
          {
            // The city is matched by CityCode alone. Because the list is ordered by Name,
            // duplicate codes resolve to the first city by name.
            var city = allCities.Where(x => x.CityCode == _settingsManager.Settings.Vpn.SelectedCity).FirstOrDefault();
            locationToConnect = city?.Children?
                .FirstOrDefault(x => x.Id == _settingsManager.Settings.Vpn.SelectedServer);
          }
          else if (!string.IsNullOrEmpty(_settingsManager.Settings.Vpn.SelectedCity) &&
                      !string.IsNullOrEmpty(_settingsManager.Settings.Vpn.SelectedCountry))
          {
            locationToConnect = allCities.FirstOrDefault(x =>
              x.CityCode == _settingsManager.Settings.Vpn.SelectedCity);
          }
          else if (!string.IsNullOrEmpty(_settingsManager.Settings.Vpn.SelectedCountry))
          {
            var countries = nestedLocationItem.FindAllItemsByType<VpnSDK.Interfaces.ICountry>().OrderBy(loc => loc.Name).ToList();
            locationToConnect = countries.FirstOrDefault(x =>
              x.CountryCode == _settingsManager.Settings.Vpn.SelectedCountry);
          }
          else
          {
            var defaultLocation = SDK.VpnNetworks?.FirstOrDefault();
            if (defaultLocation != null)
            {
              locationToConnect = defaultLocation;
            }
          }

          _logger.LogInformation($"Auto Reconnect - CONNECTING...");
          await Connect(locationToConnect,
                        connectFrom: CyviNor.Enums.ConnectActionType.AllScreensButton,
                        reconnect: true, lastAttempt: lastAttempt);
        }
      }
      catch (Exception ex)
      {
        TrackConnectError(_settingsManager, ex);
        throw;
      }
    }

    /// <summary>
    /// The delay doubles with each attempt: 1→2 s, 2→4 s, 3→8 s, 4→16 s, 5→32 s, and any attempt
    /// above 5 waits a flat 60 s.
    /// </summary>
    private TimeSpan CalculateReconnectDelay(int reconnectAttempts)
    {
      TimeSpan delayPeriod;
      if (reconnectAttempts > 5)
      {
        delayPeriod = TimeSpan.FromSeconds(60);
      }
      else
      {
        delayPeriod = TimeSpan.FromSeconds(Math.Pow(2, reconnectAttempts));
      }

      return delayPeriod;
    }

    /// <summary>
    /// A null location shows a warning and returns before any state changes. One configuration is
    /// built per protocol. With Auto, all of them go to the SDK; otherwise the first one matching
    /// the configured protocol is used, and First throws if none matches, which lands in the
    /// general catch.
    /// </summary>
    private async Task Connect(VpnSDK.Interfaces.ILocationComponent specificLocation,
                               bool reconnect = false,
                               bool lastAttempt = false,
                               CyviNor.Enums.ConnectActionType connectFrom = CyviNor.Enums.ConnectActionType.AllScreensButton)
    {
      if (specificLocation is null)
      {
        _dialogService.ShowMessageBox(Strings.Warning, Strings.NoLocationSpecified);
        return;
      }

      var connectParams = new List<IConnectionConfiguration>()
      {
        new VpnSDK.WireGuardConnectionConfigurationBuilder().SetBlockUntunneledTraffic(_settingsManager.Settings.Network.BlockNetworkInterfaces).Build(),
        new VpnSDK.RasConnectionConfigurationBuilder().SetConnectionType(NetworkConnectionType.Ras).Build(),
        new VpnSDK.OpenVpnConnectionConfigurationBuilder().SetCipher(_settingsManager.Settings.Vpn.Scramble ? OpenVpnCipherType.AES256GCM : OpenVpnCipherType.AES256CBC)
          .SetScramble(_settingsManager.Settings.Vpn.Scramble).SetPort(_settingsManager.Settings.Vpn.Scramble ? (ushort)3074 : _settingsManager.Settings.Vpn.Port)
          .SetNetworkProtocol(_settingsManager.Settings.Vpn.OpenVpnProtocol).Build(),
      };

      try
      {
        //store where we're trying to connect to
        SetLocation(specificLocation);

        // Each attempt gets its own token, and the setter disposes the previous source.
        ConnectionCancellationTokenSource = new CancellationTokenSource();

        //the connection method requires a 'base' location item to connect too, not a specific location item like a city.
        var baseNetworkComposite = specificLocation is IBestAvailableLocationComponent ? SDK.VpnNetworks[0] : specificLocation;

        _allowReconnectOnConnectionStatusChanged = false;
        if (_settingsManager.Settings.Vpn.ConnectionProtocol == NetworkConnectionType.Auto)
        {
          await SDK.Connect(baseNetworkComposite, connectParams, ConnectionCancellationTokenSource.Token);
        }
        else
        {
          await SDK.Connect(baseNetworkComposite, connectParams.First(x => x.ConnectionType == _settingsManager.Settings.Vpn.ConnectionProtocol), ConnectionCancellationTokenSource.Token);
        }

        // Reached only when SDK.Connect returns without throwing. Any exception leaves the flag
        // false until a later Connected status sets it.
        _allowReconnectOnConnectionStatusChanged = true;

        TrackConnect(connectFrom, _settingsManager);
      }
      catch (OperationCanceledException)
      {
      }
      catch (VpnSDK.TapAdapterException ex)
      {
        TrackConnectError(_settingsManager, ex);

        // Offers a TAP driver install. OK installs the driver and, on Success only, retries with
        // the same arguments. Install Later turns off AutoConnectOnUntrusted, so an untrusted
        // network does not trigger the same failure again.
        var buttons = new List<DialogAction>()
                      {
                        DialogActionHelper.CreateButton(Strings.TapDriverInstallNow,
                          ButtonResult.OK,
                          ResourceHelper.SecondaryButton,
                          null,
                          null,
                          true),
                        DialogActionHelper.CreateButton(Strings.TapDriverInstallLater,
                          ButtonResult.Cancel,
                          ResourceHelper.SecondaryButton)
                      };

        _dialogService.ShowDialog(Strings.TapInstaller, Strings.TapNotInstalledText, false, buttons, async result =>
        {
          if (result.Result == ButtonResult.OK)
          {
            if (await TapInstallOrRepair().ConfigureAwait(false) == DriverInstallResult.Success)
            {
              await Connect(specificLocation,
                            reconnect,
                            lastAttempt,
                            connectFrom);
            }
          }
          else if (result.Result == ButtonResult.Cancel && _settingsManager.Settings.Network.AutoConnectOnUntrusted)
          {
            _settingsManager.Settings.Network.AutoConnectOnUntrusted = false;
          }
        });

        // Ends the reconnect cycle, so the finally block's DoReconnectAttempt does not schedule
        // another attempt.
        StopReconnectAttempts();
      }
      catch (VpnSDK.APIException ex)
      {
        // API errors end the reconnect cycle. Only unverified-email and payment-required errors
        // show a dialog; other API error types end without one.
        StopReconnectAttempts();

        switch (ex.ErrorType)
        {
          case VpnSDK.Enums.ApiErrorType.EmailNotVerified:

            ShowUnverifiedEmailAccountDialog();
            break;

          case VpnSDK.Enums.ApiErrorType.PaymentRequired:

            ShowInactiveSubscriptionDialog();
            break;
        }
      }
      catch (Exception ex)
      {
        TrackConnectError(_settingsManager, ex);

        // Shown for user-started attempts, when auto-reconnect is off, or on the final reconnect.
        // Intermediate reconnect failures are only tracked, because another attempt will follow.
        if (!reconnect ||
            !_settingsManager.Settings.Network.AutoReconnect ||
            reconnect && lastAttempt)
        {
          _logger.LogError(ex, "General exception during the connection attempt");

          Crashes.TrackError(ex);
          _dialogService.ShowMessageBox(Strings.VPNConnectionFailedTitle, ex is VpnSDK.VPNAuthenticationException ? Strings.AuthenticationFailure : string.Format(Strings.GeneralError, ex.Message));
        }
      }
      finally
      {
        // Any outcome that is not connected re-enters the reconnect logic as Disconnecting. After
        // StopReconnectAttempts the counter exceeds the limit, so that call logs, resets the
        // counter to 0 and schedules nothing.
        if (!SDK.IsConnected) // stop trying to reconnect
          DoReconnectAttempt(ConnectionStatus.Disconnecting);
      }
    }

    private void StopReconnectAttempts()
    {
      // For example, with ReconnectTries 3 the counter becomes 4, which fails the less-than check
      // in DoReconnectAttempt.
      _reconnectAttempts = _settingsManager.Settings.Network.ReconnectTries + 1;
    }

    private void ShowInactiveSubscriptionDialog()
    {
      Analytics.TrackEvent(Strings.TrackingNoActiveSubscriptionShown);
      var buttons = new List<DialogAction>()
                      {
                        DialogActionHelper.CloseButton(),
                        DialogActionHelper.CustomOkButton(Strings.ReSubscribeBtnText, false),
                      };

      // The resource text holds a literal backslash-n sequence, which is turned into real line
      // breaks here.
      _dialogService.ShowDialog(Strings.NoActiveSubscriptionTitle, Strings.NoActiveSubscriptionText.Replace(@"\n", Environment.NewLine), false, buttons,
        dr =>
        {
          if (dr.Result.Equals(ButtonResult.OK))
          {
            UILib.Utils.ProcessUtils.LaunchUrl(Strings.SignupUrl);
          }
        });
    }

    private void ShowUnverifiedEmailAccountDialog()
    {
      Analytics.TrackEvent(Strings.TrackingEmailNotVerifiedShown);
      var buttons = new List<DialogAction>()
                      {
                        DialogActionHelper.CloseButton(),
                        DialogActionHelper.CustomOkButton(Strings.AccountCenterBtnText, false),
                      };

      _dialogService.ShowDialog(Strings.VerifyYourEmailAddressTitle, Strings.VerifyYourEmailAddressText.Replace(@"\n", Environment.NewLine), false, buttons,
        dr =>
        {
          if (dr.Result.Equals(ButtonResult.OK))
          {
            UILib.Utils.ProcessUtils.LaunchUrl(Strings.AccountVerificationURL);
          }
        });
    }

    /// <summary>
    /// The location attribute joins country, city and server with dashes; null parts become empty,
    /// so a country-only selection produces "country--". Port, OpenVPN protocol and scramble are
    /// added only when the protocol is explicitly OpenVpn, not Auto.
    /// </summary>
    private void TrackConnect(CyviNor.Enums.ConnectActionType connectFrom, AppSettingsManager settingsManager)
    {
      if (settingsManager == null)
      {
        return;
      }

      var connectionAttributes = new Dictionary<string, string>
      {
        {
          Strings.TrackingConnectLocation,
          settingsManager.Settings.Vpn.SelectedCountry + "-" +
          settingsManager.Settings.Vpn.SelectedCity + "-" +
          settingsManager.Settings.Vpn.SelectedServer
        },
        {Strings.TrackingConnectProtocol, settingsManager.Settings.Vpn.ConnectionProtocol.ToString()},
        {Strings.TrackingKillSwitch, settingsManager.Settings.Network.KillSwitch.ToString()},
        {Strings.TrackingLocalAdapters, settingsManager.Settings.Network.BlockNetworkInterfaces ? "ON" : "OFF"},
        {Strings.TrackingDNSLeakProtection, settingsManager.Settings.Network.DNSLeakProtection ? "ON" : "OFF"},
        {Strings.TrackingIPv6LeakProtection, settingsManager.Settings.Network.IPv6LeakProtection ? "ON" : "OFF"},
        {Strings.TrackingAutoReconnect, settingsManager.Settings.Network.AutoReconnect ? "ON" : "OFF"},
        {Strings.TrackingFrom, connectFrom.GetDescription()}
      };

      if (settingsManager.Settings.Vpn.ConnectionProtocol == NetworkConnectionType.OpenVpn)
      {
        connectionAttributes.Add(Strings.TrackingPort, $"{settingsManager.Settings.Vpn.Port}");
        connectionAttributes.Add(Strings.TrackingOpenVPNProtocol,
          settingsManager.Settings.Vpn.OpenVpnProtocol.ToString());
        connectionAttributes.Add(Strings.TrackingScramble, settingsManager.Settings.Vpn.Scramble ? "ON" : "OFF");
      }

      Analytics.TrackEvent(Strings.TrackingConnect, connectionAttributes);
    }

    /// <summary>
    /// Records the location, protocol and exception message, adding the same OpenVPN-only extras as
    /// TrackConnect.
    /// </summary>
    private void TrackConnectError(AppSettingsManager settingsManager, Exception exception)
    {
      if (settingsManager == null)
      {
        return;
      }

      var connectionAttributes = new Dictionary<string, string>
      {
        {
          Strings.TrackingConnectLocation,
          settingsManager.Settings.Vpn.SelectedCountry + "-" +
          settingsManager.Settings.Vpn.SelectedCity + "-" +
          settingsManager.Settings.Vpn.SelectedServer
        },
        {Strings.TrackingConnectProtocol, settingsManager.Settings.Vpn.ConnectionProtocol.ToString()},
        {Strings.TrackingConnectError, exception.Message}
      };

      if (settingsManager.Settings.Vpn.ConnectionProtocol == NetworkConnectionType.OpenVpn)
      {
        connectionAttributes.Add(Strings.TrackingPort, $"{settingsManager.Settings.Vpn.Port}");
        connectionAttributes.Add(Strings.TrackingOpenVPNProtocol,
          settingsManager.Settings.Vpn.OpenVpnProtocol.ToString());
        connectionAttributes.Add(Strings.TrackingScramble, settingsManager.Settings.Vpn.Scramble ? "ON" : "OFF");
      }

      Analytics.TrackEvent(Strings.TrackingConnectError, connectionAttributes);
    }

    /// <summary>
    /// Country and city are written only when they differ from the stored values. The server id is
    /// stored only for an IServer and cleared otherwise, so a city pick does not keep a stale
    /// server.
    /// </summary>
    private void SetLocation(VpnSDK.Interfaces.ILocationComponent location)
    {
      if (_settingsManager.Settings.Vpn.SelectedCountry != location?.CountryCode)
        _settingsManager.Settings.Vpn.SelectedCountry = location?.CountryCode;
      if (_settingsManager.Settings.Vpn.SelectedCity != location?.CityCode)
        _settingsManager.Settings.Vpn.SelectedCity = location?.CityCode;
      _settingsManager.Settings.Vpn.SelectedServer = location is VpnSDK.Interfaces.IServer ? location.Id : null;

      _settingsManager.Save(false);
    }

    private void Settings_Network_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(_settingsManager.Settings.Network.AutoConnectOnUntrusted))
      {
        // Re-evaluates the current trust level right away, so turning the setting on while already
        // on an untrusted network connects immediately.
        SDK_Networking_TrustLevelChanged(this, SDK.Networking.TrustLevel);
      }
    }

    /// <summary>
    /// Reads the live TrustLevel rather than the argument, which lets the settings handler reuse
    /// this method. It connects only on an untrusted network with the setting on, from a fully
    /// disconnected state and after authentication.
    /// </summary>
    private async void SDK_Networking_TrustLevelChanged(object sender, VpnSDK.Enums.TrustLevel args)
    {
      if (SDK.Networking.TrustLevel == TrustLevel.NonTrusted && _settingsManager.Settings.Network.AutoConnectOnUntrusted && CanConnect(false) && _authenticationState == AuthenticationStatus.Authenticated)
        await Connect(CyviNor.Enums.ConnectActionType.Autosecure);
    }

    private void SDK_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Kill-switch status can change with data availability, so dependent bindings are told to
      // re-read IsInternetKilled.
      if (e.PropertyName.Equals(nameof(SDK.IsDataConsumptionAvailable)))
        RaisePropertyChanged(nameof(IsInternetKilled));
    }
  }
}
