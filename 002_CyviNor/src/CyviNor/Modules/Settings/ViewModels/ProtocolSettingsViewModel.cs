/*
 * View model for the VPN protocol settings page. It loads the connection protocol, OpenVPN
 * transport, port and scramble flag from the persisted settings. Each property setter writes its
 * value straight back to the settings and saves. Port choices arrive later through a
 * RefreshAvailablePorts event. A command installs or repairs the TAP driver, and whether it can
 * run is re-evaluated on install start and end and whenever the SDK's connection status changes.
 */
using CyviNor.Events;
using CyviNor.Services;
using CyviNor.ViewModels.Services;
using Microsoft.AppCenter.Analytics;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using VpnSDK.Enums;
using VpnSDK.Interfaces;

namespace CyviNor.Modules.Settings.ViewModels
{
    public class ProtocolSettingsViewModel : BindableBase
    {
        #region Constructor
        public ProtocolSettingsViewModel(ISDKInternal sdk, IDialogService dialogs, AppSettingsManager settingsManager, IEventAggregator eventAggregator, ConnectionService connectionService)
        {
            // In design mode the constructor stops here, so no services are stored and every field
            // keeps its declared default.
            if (UILib.Utils.UIHelper.IsInDesignMode(Application.Current.MainWindow))
            {
                return;
            }

            // The dialog service and the event aggregator are not checked.
            UILib.Utils.Guard.Requires.NotNull(sdk, nameof(sdk));
            UILib.Utils.Guard.Requires.NotNull(settingsManager, nameof(settingsManager));
            UILib.Utils.Guard.Requires.NotNull(connectionService, nameof(connectionService));

            /* Set properties */
            SDK = sdk;
            SettingsManager = settingsManager;

            Dialogs = dialogs;
            _connectionService = connectionService;
            // Without elevation the public setter is used, so Automatic is also written to the
            // settings and saved. With elevation the stored value is loaded into the field without
            // triggering a save.
            if (!sdk.IsElevated)
            {
                ConnectionProtocol = NetworkConnectionType.Automatic;
            }
            else
            {
                _connectionProtocol = settingsManager.Settings.Vpn.ConnectionProtocol;
            }
            // These are assigned to the backing fields so that loading the settings does not write
            // them back or save.
            _port = settingsManager.Settings.Vpn.Port;
            _openVpnProtocol = settingsManager.Settings.Vpn.OpenVpnProtocol;
            _scramble = settingsManager.Settings.Vpn.Scramble;

            if (!SDK.IsElevated)
            {
                _connectionProtocol = NetworkConnectionType.Automatic;
            }

            /* Setup event subscriptions */
            EventAggregator = eventAggregator;
            // The third argument keeps a strong reference to this subscriber, and the handler runs
            // on the UI thread, so AvailablePorts is set on the thread that owns the bindings.
            _refreshAvailablePortsToken = EventAggregator.GetEvent<RefreshAvailablePorts>().Subscribe(PortsReady, ThreadOption.UIThread, true);

            /* Add event handlers */
            SDK.VpnConnectionStatusChanged += SDK_VpnConnectionStatusChanged;
        }
        #endregion

        #region Collections
        public List<NetworkProtocolType> OpenVpnProtocols { get; } = new List<NetworkProtocolType>()
        {
            NetworkProtocolType.UDP,
            NetworkProtocolType.TCP
        };

        /// <summary>
        /// This is null until the first RefreshAvailablePorts event arrives.
        /// </summary>
        public List<ushort> AvailablePorts
        {
            get => _availablePorts;
            private set
            {
                SetProperty(ref _availablePorts, value);
            }
        }
        #endregion

        #region SDK
        public ISDKInternal SDK { get; set; }
        #endregion

        #region SettingsManager
        public AppSettingsManager SettingsManager { get; }
        #endregion

        #region Connection Protocol
        public NetworkConnectionType ConnectionProtocol
        {
            get => _connectionProtocol;
            // SettingsManager.Save runs on every assignment, even when SetProperty finds the value
            // unchanged.
            set
            {
                SetProperty(ref _connectionProtocol, value);
                SettingsManager.Settings.Vpn.ConnectionProtocol = value;
                SettingsManager.Save(false);
            }
        }
        #endregion

        #region OpenVPN Protocol
        public NetworkProtocolType OpenVpnProtocol
        {
            get => _openVpnProtocol;
            set
            {
                SetProperty(ref _openVpnProtocol, value);
                SettingsManager.Settings.Vpn.OpenVpnProtocol = value;
                SettingsManager.Save(false);
            }
        }
        #endregion

        #region OpenVPN Port
        public ushort Port
        {
            get => _port;
            set
            {
                SetProperty(ref _port, value);
                SettingsManager.Settings.Vpn.Port = value;
                SettingsManager.Save(false);
            }
        }
        #endregion

        #region OpenVPN Scramble Toggle
        public bool Scramble
        {
            get => _scramble;
            set
            {
                SetProperty(ref _scramble, value);
                SettingsManager.Settings.Vpn.Scramble = value;
                SettingsManager.Save(false);
            }
        }
        #endregion

        #region Commands
        public DelegateCommand OpenVPNInstallRepairCommand
        {
            get
            {
                if (_openVPNInstallRepairCommand == null)
                {
                    // The command is created lazily on first access and then reused, so later
                    // RaiseCanExecuteChanged calls reach the same instance bound by the view.
                    _openVPNInstallRepairCommand = new DelegateCommand(async () =>
                     {
                         // Setting the flag before the await disables the command for the duration
                         // of the install, which prevents a second concurrent run.
                         IsTapInstalling = true;
                         await _connectionService.TapInstallOrRepair();
                         IsTapInstalling = false;
                         Analytics.TrackEvent("open_vpn_tap_installed_from_settings");
                     }, () => CanInstallTapDrivers);
                }
                return _openVPNInstallRepairCommand;
            }
        }
        #endregion

        #region IsTapInstalling
        public bool IsTapInstalling
        {
            get => _isTapInstalling;
            set
            {
                SetProperty(ref _isTapInstalling, value);
                RaisePropertyChanged(nameof(CanInstallTapDrivers));
                // Raising both the property change and CanExecuteChanged keeps bindings to
                // CanInstallTapDrivers and the command's enabled state in step.
                OpenVPNInstallRepairCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region CanInstallTapDrivers
        /// <summary>
        /// The driver can be installed only when the SDK is elevated, no VPN connection is active,
        /// and no install is already running.
        /// </summary>
        public bool CanInstallTapDrivers => SDK.IsElevated && !SDK.IsConnected && !IsTapInstalling;
        #endregion

        #region IEventAggregator
        private IEventAggregator EventAggregator { get; }
        #endregion

        #region IDialogService
        private IDialogService Dialogs { get; set; }
        #endregion

        #region Private methods

        /// <summary>
        /// The SDK's connection state feeds CanInstallTapDrivers, so every status change
        /// re-evaluates the command.
        /// </summary>
        private void SDK_VpnConnectionStatusChanged(object sender, ConnectionStatus previous, ConnectionStatus current)
        {
            RaisePropertyChanged(nameof(CanInstallTapDrivers));
            OpenVPNInstallRepairCommand.RaiseCanExecuteChanged();
        }

        private void PortsReady(List<ushort> ports)
        {
            AvailablePorts = ports;
        }
        #endregion

        #region Variables
        private readonly ConnectionService _connectionService;
        /// <summary>
        /// These defaults are replaced by stored settings in the constructor, except in design
        /// mode.
        /// </summary>
        private NetworkConnectionType _connectionProtocol = NetworkConnectionType.WireGuard;
        private NetworkProtocolType _openVpnProtocol = NetworkProtocolType.UDP;
        private ushort _port = 1194;
        private bool _scramble;
        private List<ushort> _availablePorts;
        private SubscriptionToken _refreshAvailablePortsToken;
        private DelegateCommand _openVPNInstallRepairCommand;
        private bool _isTapInstalling = false;
        #endregion
    }
}
