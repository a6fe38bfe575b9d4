/*
 * Drives the main window: it collects screen modules announced over the event aggregator, tracks
 * which one is selected and exposes its view as MainContent, and keeps the tutorial and
 * connection-info toggles in step with VPN SDK state. Module registrations, keyboard shortcuts,
 * tutorial requests and screen-selection requests all arrive as aggregator events. Each path that
 * changes the screen ends in SelectModule or the SelectedModule setter. SDK authentication and
 * connection events either send the UI back to Home or hide the connection info. Whenever tutorial
 * visibility is requested, an event is published so the tutorial view model restarts at its first
 * slide.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CyviNor.Common.Extensions;
using CyviNor.Dtos;
using CyviNor.Enums;
using CyviNor.Events;
using CyviNor.Services;
using CyviNor.ViewModels.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using UILib.Utils;
using Guard = UILib.Utils.Guard;
using VpnSDK;
using VpnSDK.Enums;
using VpnSDK.Interfaces;
using Application = System.Windows.Application;

namespace CyviNor.Modules.Main.ViewModels
{
    public class MainViewModel : BindableBase
    {
        private ModuleRegistration _selectedModule;
        private IEventAggregator _aggregator;
        private SubscriptionToken _registrationToken;
        private SubscriptionToken _shortcutsRegistrationToken;
        private UserControl _mainContent;
        private SubscriptionToken _showTutorialToken;
        private SubscriptionToken _goToModuleToken;
        private bool _isTutorialVisible;
        private readonly ConcurrentSmartCollection<ModuleRegistration> _modules;
        private ILogger _logger;
        private bool _isConnectionInfoToggleChecked;
        private bool _isMenuExpanded;

        /// <summary>
        ///  Initialize the viewmodel with the dependencies from the IoC container
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainViewModel(
            IEventAggregator aggregator,
            ISDKInternal sdk,
            IDialogService dialogs,
            LocationService locationService,
            ConnectionService connectionService,
            AppSettingsManager settingsManager,
            ILoggerProvider loggerProvider)
        {
            // The collection is created before the design-mode check, so Modules is never null,
            // even in the designer.
            _modules = new ConcurrentSmartCollection<ModuleRegistration>();

            // In the designer the constructor stops here, so the SDK, the services, the logger and
            // all subscriptions stay unset.
            if (UIHelper.IsInDesignMode(Application.Current.MainWindow))
            {
                return;
            }

            // Only sdk, locationService and settingsManager are checked here; aggregator, dialogs,
            // connectionService and loggerProvider are used as given.
            Guard.Requires.NotNull(sdk);
            Guard.Requires.NotNull(locationService);
            Guard.Requires.NotNull(settingsManager);
            _logger = loggerProvider.CreateLogger(nameof(MainViewModel));

            _aggregator = aggregator;
            SDK = sdk;
            SDK.AuthenticationStatusChanged += SDK_AuthenticationStatusChanged;
            SDK.VpnConnectionStatusChanged += SDK_VpnConnectionStatusChanged;
            LocationService = locationService;
            ConnectionService = connectionService;
            Dialogs = dialogs;
            SettingsManager = settingsManager;

            // ThreadOption.UIThread runs the handlers on the dispatcher, since they change bound
            // properties. The true argument keeps a strong reference to this subscriber. The
            // null-conditional calls leave every token null when no aggregator is supplied.
            _registrationToken = _aggregator?.GetEvent<ModuleRegistrationEvent>().Subscribe(RegistrationReceived, ThreadOption.UIThread, true);
            _shortcutsRegistrationToken = _aggregator?.GetEvent<KeyboardShortcutEvent>().Subscribe(HotkeyEventHandler, ThreadOption.UIThread, true);
            _showTutorialToken = _aggregator?.GetEvent<ShowTutorialEvent>().Subscribe(ShowTutorialEventHandler, ThreadOption.UIThread, true);
            _goToModuleToken = _aggregator?.GetEvent<SelectedModuleEvent>().Subscribe(SelectedModuleEventHandler, ThreadOption.UIThread, true);
            // This subscription uses Prism's default options, so the handler runs on the thread
            // that publishes the notification.
            _aggregator?.GetEvent<NotificationEvent>().Subscribe(NotificationEventHandler);
        }

        /// <summary>
        /// Settings manager, used to get a ref file this.
        /// </summary>
        public AppSettingsManager SettingsManager { get; }

        /// <summary>
        /// The modules that have been registered with the main viewmodel
        /// </summary>
        public ConcurrentSmartCollection<ModuleRegistration> Modules => _modules;

        /// <summary>
        /// The currently selected module
        /// </summary>
        public ModuleRegistration SelectedModule
        {
            get => _selectedModule;
            set
            {
                // The check runs before MainContent is replaced. Switching to a different view, or
                // to null, turns the connection-info toggle off, while reselecting the view
                // already shown keeps it on. A null value with a null MainContent counts as
                // unchanged.
                if (value?.View != MainContent)
                {
                    IsConnectionInfoToggleChecked = false;
                }
                SetProperty(ref _selectedModule, value);
                // A null selection, for example SelectModule for a screen that never registered,
                // clears MainContent.
                MainContent = value?.View;
            }
        }

        /// <summary>
        /// The main view being viewed
        /// </summary>
        public UserControl MainContent
        {
            get => _mainContent;
            set => SetProperty(ref _mainContent, value);
        }

        /// <summary>
        /// The toggler state for showing the connection info
        /// </summary>
        public bool IsConnectionInfoToggleChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _isConnectionInfoToggleChecked;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // SetProperty only notifies when the value changes.
                SetProperty(ref _isConnectionInfoToggleChecked, value);
                // This is raised on every set because IsConnectionInfoVisible is computed from
                // this flag and SDK.IsConnected and has no setter of its own. Setting false again
                // after a disconnect therefore still refreshes that binding.
                RaisePropertyChanged(nameof(IsConnectionInfoVisible));
            }
        }

        /// <summary>
        /// The flag used in binding to show the connection info control when there is an active VPN connection
        /// </summary>
        public bool IsConnectionInfoVisible { [MethodImpl(MethodImplOptions.NoInlining)] get => SDK.IsConnected && IsConnectionInfoToggleChecked; }

        /// <summary>
        /// Gets or sets whether the Tutorial visible state.
        /// </summary>
        public bool IsTutorialVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isTutorialVisible; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetProperty(ref _isTutorialVisible, value);
            }
        }

        /// <summary>
        /// SDK, most of the SDK functionality can be access straight from here.
        /// </summary>
        public ISDKInternal SDK { get; private set; }

        /// <summary>
        /// Application settings manager
        /// </summary>
        public AppSettingsManager AppsettingsManager { get; private set; }
        
        /// <summary>
        /// Service to handle the location functionality of the application
        /// </summary>
        public LocationService LocationService { get; private set; }

        /// <summary>
        /// Service to handle connections
        /// </summary>
        public ConnectionService ConnectionService { get; private set; }

        /// <summary>
        /// The toggling state for the sidebar menu
        /// </summary>
        public bool IsMenuExpanded
        {
            get => _isMenuExpanded;
            set => SetProperty(ref _isMenuExpanded, value);
        }

        /// <summary>
        /// DialogService
        /// </summary>
        private IDialogService Dialogs { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegistrationReceived(ModuleRegistration module)
        {
            // Registrations are appended in arrival order and duplicates of an Id are kept;
            // SelectModule later picks the first of them.
            Modules.Add(module);
            // Home is selected the moment it registers, so it becomes the first screen shown no
            // matter when the other modules arrive.
            if(module.Id == ScreenType.Home)
            {
                SelectedModule = module;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SDK_AuthenticationStatusChanged(object sender, AuthenticationStatus authStatus)
        {
            // Only Authenticated hides the tutorial; every other status takes the else branch.
            if (authStatus == AuthenticationStatus.Authenticated)
            {
                IsTutorialVisible = false;
            }
            else
            {
                // reset display to remove any secure info like account tab if user gets logged out 
                SelectModule(ScreenType.Home);
                // The toggle is also cleared explicitly, because SelectModule only clears it when
                // the view actually changes, for example when Home was already showing.
                IsConnectionInfoToggleChecked = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HotkeyEventHandler(KeyboardShortcutType? gesture)
        {
            // Shortcuts are dropped entirely while the tutorial overlay is up, before anything is
            // logged.
            if (IsTutorialVisible)
            {
                return;
            }

            _logger.LogInformation("Keyboard shortcut {keyboardShortcut} was triggered by user successfully.", gesture);

            // A null gesture, or a value with no case here, passes through the switch with no
            // action beyond the log line above.
            switch (gesture)
            {
                case KeyboardShortcutType.Connect:
                    // A connect is only attempted when ConnectionService reports it can connect;
                    // otherwise the shortcut is just logged.
                    if (ConnectionService.CanConnect(false))
                    {
                        ConnectionService.GestureConnectCommand.Execute();
                    }
                    else
                    {
                        _logger.LogInformation($"Keyboard shortcut selected ({KeyboardShortcutType.Connect}) but the user is not in a state able to connect.");
                    }
                    break;
                case KeyboardShortcutType.Disconnect:
                    if (ConnectionService.CanDisconnect())
                    {
                        // The disconnect command receives ConnectActionType.KeyboardShortcut as
                        // its parameter, describing where the request came from.
                        ConnectionService.DisconnectCommand.Execute(ConnectActionType.KeyboardShortcut);
                    }
                    else
                    {
                        _logger.LogInformation($"Keyboard shortcut selected ({KeyboardShortcutType.Disconnect}) but the user is not in a state able to disconnect.");
                    }
                    break;
                case KeyboardShortcutType.HomeTab:
                    // Each tab shortcut selects its screen first and then records an analytics
                    // event, tagging the action type's description as the source.
                    SelectModule(ScreenType.Home);
                    Analytics.TrackEvent("Select Home Tab",
                        new System.Collections.Generic.Dictionary<string, string> {
                            {nameof(ConnectActionType), ConnectActionType.KeyboardShortcut.GetDescription()}
                        });
                    break;
                case KeyboardShortcutType.ServerListTab:
                    SelectModule(ScreenType.Servers);
                    Analytics.TrackEvent("Select Server List Tab",
                        new System.Collections.Generic.Dictionary<string, string> {
                            {nameof(ConnectActionType), ConnectActionType.KeyboardShortcut.GetDescription()}
                        });
                    break;
                case KeyboardShortcutType.AccountTab:
                    SelectModule(ScreenType.Account);
                    Analytics.TrackEvent("Select Account tab",
                        new System.Collections.Generic.Dictionary<string, string> {
                            {nameof(ConnectActionType), ConnectActionType.KeyboardShortcut.GetDescription()}
                        });
                    break;
                case KeyboardShortcutType.SettingsTab:
                    SelectModule(ScreenType.Settings);

                    try
                    {
                        Analytics.TrackEvent("Select Settings tab",
                        new System.Collections.Generic.Dictionary<string, string> {
                            {nameof(ConnectActionType), ConnectActionType.KeyboardShortcut.GetDescription() }
                        });
                    }
                    catch
                    {
                    }
                   
                    break;
                case KeyboardShortcutType.InformationTab:
                    SelectModule(ScreenType.Information);
                    Analytics.TrackEvent("Select Information tab",
                        new System.Collections.Generic.Dictionary<string, string> {
                            {nameof(ConnectActionType), ConnectActionType.KeyboardShortcut.GetDescription()}
                        });
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectModule(ScreenType screen)
        {
            // This returns the first registered module with that Id, or null when none has
            // registered; through the setter, null also clears MainContent.
            SelectedModule = Modules.FirstOrDefault(m => m.Id == screen);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SDK_VpnConnectionStatusChanged(
            object sender,
            ConnectionStatus previous,
            ConnectionStatus current)
        {
            // Any status other than Connected turns the toggle off, intermediate states included;
            // reaching Connected leaves the toggle as it was.
            if (current != ConnectionStatus.Connected)
            {
                IsConnectionInfoToggleChecked = false;
            }
        }

        /// <summary>
        /// Callback for the Show Tutorial event
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowTutorialEventHandler(bool isVisible)
        {
            IsTutorialVisible = isVisible;
            // The first-slide event is published on both show and hide, so the tutorial is back at
            // its Home slide whenever the overlay next appears.
            _aggregator?.GetEvent<TutorialSetFirstSlideEvent>().Publish();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectedModuleEventHandler(ScreenType screen)
        {
            // Tutorial navigation reaches this handler too, for example to move to Servers behind
            // the Location slide.
            SelectModule(screen);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotificationEventHandler(NotificationMessage notificationMessage)
        {
            // The notification's title and message are shown through the dialog service's message
            // box.
            Dialogs.ShowMessageBox(notificationMessage.Title, notificationMessage.Message);
        }
    }
}
