/*
 * Binds the connection settings screen to the VPN SDK and the saved app settings. The constructor
 * loads the saved network flags into backing fields, listens for SDK property changes, and
 * replaces a saved protocol that is no longer available. Each setter pushes the value to the SDK
 * where one applies, copies it into SettingsManager.Settings and saves at once. KillSwitch and
 * BlockLANWhenDisconnected both read and write the single SDK KillSwitch value (Off, Auto or On).
 * The kill switch, LAN and leak settings read false and ignore writes unless the SDK is elevated.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CyviNor.Services;
using Prism.Mvvm;
using UILib.Utils.Guard;
using VpnSDK.Enums;
using VpnSDK.Interfaces;

namespace CyviNor.Modules.Settings.ViewModels
{
  public class ConnectionSettingsViewModel : BindableBase
  {
    public ConnectionSettingsViewModel( ISDKInternal sdk, AppSettingsManager settingsManager )
    {
      Requires.NotNull( sdk, nameof( sdk ) );
      Requires.NotNull( settingsManager, nameof( settingsManager ) );

      SDK = sdk;
      SettingsManager = settingsManager;

      // Keeps both kill-switch bindings current when the SDK's KillSwitch value changes outside
      // this view model.
      SDK.PropertyChanged += SDK_PropertyChanged;

      _autoReConnect = SettingsManager.Settings.Network.AutoReconnect;
      _blockLANWhenConnected = SettingsManager.Settings.Network.BlockNetworkInterfaces;
      _dnsLeakProtection = SettingsManager.Settings.Network.DNSLeakProtection;
      _ipv6LeakProtection = SettingsManager.Settings.Network.IPv6LeakProtection;
      // Held as text so the bound field can take any input; the setter turns it back into a
      // number.
      _reconnectTries = SettingsManager.Settings.Network.ReconnectTries.ToString( CultureInfo.CurrentCulture );

      // Keeps only the protocol keys whose availability value is true.
      var availableProtocols = SDK.AvailableProtocols.Where( x => x.Value ).Select( x => x.Key ).ToList();

      // If the saved protocol is not currently available, the first available one replaces it and
      // is saved. With no protocol available the saved one is kept.
      if( availableProtocols.Count > 0 && !availableProtocols.Any( x => x == settingsManager.Settings.Vpn.ConnectionProtocol ) )
      {
        settingsManager.Settings.Vpn.ConnectionProtocol = availableProtocols.First();
        settingsManager.Save();
      }
    }

    public AppSettingsManager SettingsManager { get; }

    private bool _autoReConnect;
    public bool AutoReConnect
    {
      get => _autoReConnect;
      set
      {
        SetProperty( ref _autoReConnect, value );
        SettingsManager.Settings.Network.AutoReconnect = value;
        SettingsManager.Save();
      }
    }

    private string _reconnectTries;
    public string ReconnectTries
    {
      get => _reconnectTries;
      set
      {
        // Text that is not a number becomes 10; numbers are clamped to 1..99999. For example "abc"
        // gives 10, "0" gives 1, "250000" gives 99999 and "42" stays 42.
        if( int.TryParse( value, out int tries ) )
        {
          if( tries > 99999 )
            tries = 99999;

          if( tries < 1 )
            tries = 1;
        }
        else
        {
          tries = 10;
        }

        _reconnectTries = tries.ToString( CultureInfo.CurrentCulture );

        SettingsManager.Settings.Network.ReconnectTries = tries;
        SettingsManager.Save();
      }
    }

    public bool KillSwitch
    {
      // Both Auto and On read as checked, so setting BlockLANWhenDisconnected also shows the kill
      // switch as on.
      get => SDK.IsElevated && SDK.KillSwitch != KillSwitchType.Off;
      set
      {
        if( !SDK.IsElevated )
          return;

        if( value )
        {
          SDK.KillSwitch = KillSwitchType.Auto;
        }
        else
        {
          SDK.KillSwitch = KillSwitchType.Off;

          // Turning the kill switch off also ends the On state, so the LAN checkbox must refresh
          // too.
          RaisePropertyChanged( nameof( BlockLANWhenDisconnected ) );
        }

        RaisePropertyChanged( nameof( KillSwitch ) );

        // The SDK's KillSwitch value is read back after the write, so the saved value matches what
        // the SDK holds.
        SettingsManager.Settings.Network.KillSwitch = SDK.KillSwitch;
        SettingsManager.Save();
      }
    }

    public bool BlockLANWhenDisconnected
    {
      get => ( SDK.IsElevated && SDK.KillSwitch == KillSwitchType.On );
      set
      {
        if( !SDK.IsElevated )
          return;

        if( value )
        {
          SDK.KillSwitch = KillSwitchType.On;
        }
        else
        {
          // The KillSwitch getter is read before the change. For example, On reads as checked and
          // falls back to Auto, which keeps the kill switch on. Off stays Off.
          SDK.KillSwitch = KillSwitch ? KillSwitchType.Auto : KillSwitchType.Off;
        }

        RaisePropertyChanged( nameof( BlockLANWhenDisconnected ) );

        SettingsManager.Settings.Network.KillSwitch = SDK.KillSwitch;
        SettingsManager.Save();
      }
    }


    private bool _blockLANWhenConnected;
    public bool BlockLANWhenConnected
    {
      get => ( SDK.IsElevated && _blockLANWhenConnected );
      set
      {
        if( !SDK.IsElevated )
          return;

        // The SDK flag is the inverse: blocking the LAN means local adapters are not allowed.
        SDK.AllowLocalAdaptersWhenConnected = !value;

        SetProperty( ref _blockLANWhenConnected, value );

        SettingsManager.Settings.Network.BlockNetworkInterfaces = value;
        SettingsManager.Save();
      }
    }

    private bool _dnsLeakProtection;
    public bool DNSLeakProtection
    {
      get => ( SDK.IsElevated && _dnsLeakProtection );
      set
      {
        if( !SDK.IsElevated )
          return;

        SetProperty( ref _dnsLeakProtection, value );

        // The SDK exposes a "disable" flag, so the value is negated.
        SDK.DisableDNSLeakProtection = !value;
        SettingsManager.Settings.Network.DNSLeakProtection = value;
        SettingsManager.Save();
      }
    }

    private bool _ipv6LeakProtection;
    public bool IPv6LeakProtection
    {
      get => ( SDK.IsElevated && _ipv6LeakProtection );
      set
      {
        if( !SDK.IsElevated )
          return;

        SetProperty( ref _ipv6LeakProtection, value );

        SDK.DisableIPv6LeakProtection = !value;
        SettingsManager.Settings.Network.IPv6LeakProtection = value;
        SettingsManager.Save();
      }
    }

    private ISDKInternal sdk;
    public ISDKInternal SDK
    {
      get => sdk;
      set => sdk = value;
    }

    private void SDK_PropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      // Both kill-switch properties come from the SDK's KillSwitch value, so a change to it raises
      // a notification for each.
      if( e.PropertyName.Equals( nameof( SDK.KillSwitch ) ) )
      {
        RaisePropertyChanged( nameof( KillSwitch ) );
        RaisePropertyChanged( nameof( BlockLANWhenDisconnected ) );
      }
    }

  }
}
