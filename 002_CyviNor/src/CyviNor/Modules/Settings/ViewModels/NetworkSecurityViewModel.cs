/*
 * Keeps the network-trust settings page in step with both the saved app settings and the VPN SDK's
 * networking component. The constructor reads the saved values into fields, gives the SDK the
 * trust flags and trusted Wi-Fi SSIDs, and subscribes to SDK trust-level changes and to settings
 * change events. Each setter updates its field, writes the saved settings and saves them; the
 * Ethernet and cellular setters also update the SDK. The commands change the SDK's trusted-SSID
 * list and write it back to the settings, and a 10-second timer throttles the rescan command.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Data;
using CyviNor.Properties;
using CyviNor.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using UILib.Utils.Guard;
using Guard = UILib.Utils.Guard;
using VpnSDK;
using VpnSDK.DTO;
using VpnSDK.Enums;
using VpnSDK.Interfaces;

namespace CyviNor.Modules.Settings.ViewModels;

public class NetworkSecurityViewModel : BindableBase, IDisposable
{
    private bool _isDisposed;

    private bool _autoConnectOnUntrusted;
    private bool _trustEthernetNetworks;
    private bool _trustCellularNetworks;
    private bool _connectOnCyviNorStartup;
    /// <summary>
    /// Starts as true so the first rescan goes through; only the timer's Elapsed handler sets it
    /// back to true after a rescan.
    /// </summary>
    private bool _allowRescanWiFiNetworks = true;
    private string _selectedWiFiSSID;
    private string _wifiToTrust;
    private DelegateCommand _rescanWiFiNetworks;
    private DelegateCommand _addWiFiSSIDCommand;
    private DelegateCommand<string> _removeWiFiSSIDCommand;
    /// <summary>
    /// With an interval of 10000 ms, a rescan is allowed again about ten seconds after the timer
    /// starts; Elapsed is raised on a thread-pool thread.
    /// </summary>
    private System.Timers.Timer _allowRescanWiFiNetworksTimer = new(10000);

    private readonly AppSettingsManager _settingsManager;
    private ISDKInternal _sdk;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public NetworkSecurityViewModel(ISDKInternal sdk, IDialogService dialogs, AppSettingsManager settingsManager)
    {
        Guard.Requires.NotNull(sdk, nameof(sdk));
        Guard.Requires.NotNull(settingsManager, nameof(settingsManager));

        SDK = sdk;
        _settingsManager = settingsManager;

        // The fields are set directly rather than through the properties, so construction neither
        // saves the settings nor raises change notifications.
        _autoConnectOnUntrusted = SettingsManager.Settings.Network.AutoConnectOnUntrusted;
        _connectOnCyviNorStartup = SettingsManager.Settings.Network.ConnectOnCyviNorStartup;
        _trustEthernetNetworks = SettingsManager.Settings.Network.TrustEthernetNetworks;
        _trustCellularNetworks = SettingsManager.Settings.Network.TrustCellularNetworks;

        // The SDK gets the saved trust flags before the handler is attached, so its trust level
        // already reflects the saved choices.
        SDK.Networking.TrustEthernetNetworks = _trustEthernetNetworks;
        SDK.Networking.TrustCellularNetworks = _trustCellularNetworks;
        SDK.Networking.TrustLevelChanged += OnTrustLevelChanged;

        SettingsManager.Settings.Network.PropertyChanged += OnNetworkSettingsChanged;
        SettingsManager.Settings.PropertyChanged += OnSettingsChanged;

        if (SettingsManager?.Settings.Network.TrustedWiFiSSIDs != null)
        {
            // Each saved SSID is copied into the SDK's trusted list; ToList takes a snapshot of
            // the saved list before the loop starts.
            foreach (var ssid in SettingsManager.Settings.Network.TrustedWiFiSSIDs.ToList())
            {
                SDK.Networking.TrustedWiFiSSIDs.Add(ssid);
            }
        }

        // GetDefaultView returns the same view for the same collection, so this filter hides
        // entries with an empty or null SSID from every binding that uses the default view.
        AvailableWiFis.Filter = o =>
        {
            var wifi = o as WifiInformation;
            return !string.IsNullOrEmpty(wifi.SSID);
        };

        _allowRescanWiFiNetworksTimer.Elapsed += OnAllowRescanWiFiNetworksTimerElapsed;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    ~NetworkSecurityViewModel()
    {
        // Finalizer path: the SDK and settings objects are left alone and only the timer is
        // disposed.
        Dispose(false);
    }

    public AppSettingsManager SettingsManager => _settingsManager;

    public bool ConnectOnCyviNorStartup
    {
        get => _connectOnCyviNorStartup;
        set
        {
            // Unlike AutoConnectOnUntrusted, this setter saves even when the value has not
            // changed.
            SetProperty(ref _connectOnCyviNorStartup, value);
            SettingsManager.Settings.Network.ConnectOnCyviNorStartup = value;
            SettingsManager.Save(false);
        }
    }

    public bool AutoConnectOnUntrusted
    {
        get => _autoConnectOnUntrusted;
        set
        {
            // This guard stops an echo: if writing the setting raises PropertyChanged,
            // OnNetworkSettingsChanged calls this setter again with the same value, and the
            // comparison then ends the loop.
            if (_autoConnectOnUntrusted != value)
            {
                SetProperty(ref _autoConnectOnUntrusted, value);
                SettingsManager.Settings.Network.AutoConnectOnUntrusted = value;
                SettingsManager.Save(false);
            }
        }
    }

    public bool TrustEthernetNetworks
    {
        get => _trustEthernetNetworks;
        set
        {
            // The SDK is updated first; if its trust level changes, TrustLevelChanged refreshes
            // the description.
            SDK.Networking.TrustEthernetNetworks = value;
            SetProperty(ref _trustEthernetNetworks, value);
            SettingsManager.Settings.Network.TrustEthernetNetworks = value;
            SettingsManager.Save(false);
        }
    }

    public bool TrustCellularNetworks
    {
        get => _trustCellularNetworks;
        set
        {
            SDK.Networking.TrustCellularNetworks = value;
            SetProperty(ref _trustCellularNetworks, value);
            SettingsManager.Settings.Network.TrustCellularNetworks = value;
            SettingsManager.Save(false);
        }
    }

    /// <summary>
    /// Any level other than TrustedNetwork counts as untrusted. For example, TrustedNetwork fills
    /// the CurrentTrustLevel format with Strings.TrustedNetwork.
    /// </summary>
    public string ConnectionTrustLevelDescription => string.Format(Strings.CurrentTrustLevel, SDK.Networking.TrustLevel == TrustLevel.TrustedNetwork ? Strings.TrustedNetwork : Strings.UntrustedNetwork);

    public ISDKInternal SDK
    {
        get => _sdk;
        set => _sdk = value;
    }

    public string SelectedWiFiSSID
    {
        get => _selectedWiFiSSID;
        set
        {
            // RaiseCanExecuteChanged makes the remove command check CanRemoveSSID again, so the
            // remove button follows the selection.
            SetProperty(ref _selectedWiFiSSID, value);
            RaisePropertyChanged(nameof(SelectedWiFiSSID));
            RemoveWiFiSSIDCommand.RaiseCanExecuteChanged();
        }
    }

    public string WiFiToTrust
    {
        get => _wifiToTrust;
        set
        {
            SetProperty(ref _wifiToTrust, value);
            RaisePropertyChanged(nameof(WiFiToTrust));
        }
    }

    /// <summary>
    /// Only the selection enables removal; the SSID that is actually removed is the command
    /// parameter.
    /// </summary>
    public bool CanRemoveSSID => !string.IsNullOrEmpty(SelectedWiFiSSID);

    public ICollectionView AvailableWiFis => CollectionViewSource.GetDefaultView(SDK.Networking.AvailableWiFis);

    /// <summary>
    /// There is no can-execute predicate, so the button stays enabled and throttled clicks are
    /// dropped silently inside RescanWiFiNetworksExecute.
    /// </summary>
    public DelegateCommand RescanWiFiNetworks => _rescanWiFiNetworks ??= new DelegateCommand(RescanWiFiNetworksExecute);

    public DelegateCommand AddWiFiSSIDCommand => _addWiFiSSIDCommand ??= new DelegateCommand(AddWiFiSSIDExecute, () => true);

    public DelegateCommand<string> RemoveWiFiSSIDCommand => _removeWiFiSSIDCommand ??= new DelegateCommand<string>(RemoveWiFiSSIDExecute, RemoveWiFiSSIDCanExecute);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void Dispose(bool disposing)
    {
        if (_isDisposed)
        {
            return;
        }

        // The handlers on the SDK and the settings are detached, so they no longer keep this
        // instance alive, and the timer is released.
        _isDisposed = true;

        // SDK and settings handlers are detached only on explicit disposal, because during
        // finalization those objects may already be finalized.
        if (disposing)
        {
            SDK.Networking.TrustLevelChanged -= OnTrustLevelChanged;
            SettingsManager.Settings.Network.PropertyChanged -= OnNetworkSettingsChanged;
            SettingsManager.Settings.PropertyChanged -= OnSettingsChanged;
        }

        _allowRescanWiFiNetworksTimer.Dispose();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnTrustLevelChanged(object s, TrustLevel e)
    {
        // The description is recomputed from the SDK each time it is read, so raising the
        // notification is enough to refresh it.
        RaisePropertyChanged(nameof(ConnectionTrustLevelDescription));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNetworkSettingsChanged(object s, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SettingsManager.Settings.Network.AutoConnectOnUntrusted))
        {
            AutoConnectOnUntrusted = SettingsManager.Settings.Network.AutoConnectOnUntrusted;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSettingsChanged(object s, PropertyChangedEventArgs e)
    {
        // The description is built from the localised strings, so a language change refreshes
        // it.
        if (e.PropertyName == nameof(SettingsManager.Settings.Culture))
        {
            RaisePropertyChanged(nameof(ConnectionTrustLevelDescription));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnAllowRescanWiFiNetworksTimerElapsed(object s, ElapsedEventArgs e)
    {
        _allowRescanWiFiNetworks = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RescanWiFiNetworksExecute()
    {
        // Example: a click at 0 s clears the flag and starts the timer. Clicks before about 10 s
        // return here, and after Elapsed the next click rescans again.
        if (!_allowRescanWiFiNetworks)
        {
            return;
        }

        _allowRescanWiFiNetworks = false;
        _allowRescanWiFiNetworksTimer.Start();
        SDK.Networking.RescanWiFiNetworks();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddWiFiSSIDExecute()
    {
        // An empty entry or one already in the list is ignored without saving; the comparison is
        // exact and case-sensitive.
        if (string.IsNullOrEmpty(WiFiToTrust) || SDK.Networking.TrustedWiFiSSIDs.Any(s => s == WiFiToTrust))
        {
            return;
        }

        SDK.Networking.TrustedWiFiSSIDs.Add(WiFiToTrust);
        // The saved settings are set to the SDK's list after the add, so the saved SSIDs match
        // what the SDK trusts.
        SettingsManager.Settings.Network.TrustedWiFiSSIDs = SDK.Networking.TrustedWiFiSSIDs;
        SettingsManager.Save(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RemoveWiFiSSIDExecute(string ssid)
    {
        // Removing an SSID that is not in the list does nothing and does not save.
        if (SDK.Networking.TrustedWiFiSSIDs.Any(s => s == ssid))
        {
            SDK.Networking.TrustedWiFiSSIDs.Remove(ssid);
            SettingsManager.Settings.Network.TrustedWiFiSSIDs = SDK.Networking.TrustedWiFiSSIDs;
            SettingsManager.Save(false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool RemoveWiFiSSIDCanExecute(string ssid)
    {
        return CanRemoveSSID;
    }
}
