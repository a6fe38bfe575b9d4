/*
 * Acts as the view model for the application's main window: it switches the window content between
 * the login view and the main view, restores and saves window placement, reports VPN status text
 * and notifications, and handles the close, quit and window commands. The constructor subscribes
 * to the SDK's authentication and connection events. After that, those handlers drive MainContent,
 * IsAuthenticated and ConnectionStatus. The main window captured at construction is shared by the
 * show, hide, minimize, maximize and save methods. Closing either hides the window or runs
 * ExitApplication, depending on the CloseStyle setting. ExitApplication disposes the SDK, saves
 * settings and then shuts the application down.
 */
using CyviNor.Controls;
using CyviNor.Enums;
using CyviNor.Events;
using CyviNor.Modules.Login.Views;
using CyviNor.Modules.Main.ViewModels;
using CyviNor.Modules.Main.Views;
using CyviNor.Properties;
using CyviNor.ViewModels.Services;
using CyviNor.Services;
using CyviNor.Services.Dialogs.Dtos;
using CyviNor.Utils;
using CyviNor.Views;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Serilog;
using Serilog.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UILib.Utils;
using Guard = UILib.Utils.Guard;
using VpnSDK;
using VpnSDK.Enums;
using VpnSDK.Extensions;
using VpnSDK.Interfaces;
using Application = System.Windows.Application;

namespace CyviNor.ViewModels
{
    public class ShellViewModel : BindableBase, IShellViewModel
    {
        private readonly MainView _mainView;
        private readonly LoginView _loginView;
        private readonly IDialogService _dialogs;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Captured once in the constructor, so it is null if no main window exists yet; every
        /// method that checks it then does nothing.
        /// </summary>
        private readonly Window? _mainWindow;

        /// <summary>
        /// Set while ExitApplication runs, so a second quit request that arrives during the awaited
        /// SDK disposal returns at once instead of shutting down twice.
        /// </summary>
        private bool _isTerminating;
        private string _title;
        private string _secondTitle;
        private UserControl _mainContent;
        private bool _isAuthenticated;
        private string? _connectionStatusText;
        private NetSparkleUpdater.SparkleUpdater _sparkleUpdater;
        /// <summary>
        /// Set when a connection succeeds and kept after it drops, so the disconnect notifications
        /// can still check which location was used.
        /// </summary>
        private ILocationComponent? _location;

        private DelegateCommand? _showFastConnectViewCommand;
        private DelegateCommand? _closeWindowCommand;
        private DelegateCommand? _quitApplicationCommand;
        private DelegateCommand? _showServersCommand;
        private DelegateCommand? _showWindowCommand;
        private DelegateCommand? _minimizeWindowCommand;
        private DelegateCommand? _maximizeWindowCommand;
        private DelegateCommand<KeyboardShortcutType?>? _gestureCommand;
        private DelegateCommand? _closeConnectionInfoCommand;

        #region services and controls
        private readonly AppSettingsManager _appSettingsManager;
        private readonly LocationService _locationService;
        private readonly ConnectionService _connectionService;
        private ISDKInternal _sdk;
        private FastConnectView? _fastConnectView;
        private readonly NarratorService _narratorService;
        #endregion

        /// <summary>
        /// Starts as true, so the fast-connect view stays hidden until its command runs.
        /// </summary>
        bool _isFastConnectViewHidden = true;
        public DelegateCommand MinimizeWindowCommand => _minimizeWindowCommand ?? (_minimizeWindowCommand = new DelegateCommand(OnMinimizeWindow));
        public DelegateCommand MaximizeWindowCommand => _maximizeWindowCommand ?? (_maximizeWindowCommand = new DelegateCommand(OnMaximizeWindow));
        public DelegateCommand ShowServersCommand => _showServersCommand ?? (_showServersCommand = new DelegateCommand(OnShowServersCommand));
        public DelegateCommand QuitApplicationCommand => _quitApplicationCommand ?? (_quitApplicationCommand = new DelegateCommand(OnQuitApplication));
        public DelegateCommand CloseWindowCommand => _closeWindowCommand ?? (_closeWindowCommand = new DelegateCommand(OnCloseWindow));
        /// <summary>
        /// Its CanExecute delegate is GestureIsExecutable, which allows shortcuts only after
        /// sign-in.
        /// </summary>
        public DelegateCommand<KeyboardShortcutType?> KeyboardShortcutCommand => _gestureCommand ?? (_gestureCommand = new DelegateCommand<KeyboardShortcutType?>(LaunchGestureCommand, GestureIsExecutable));
        public DelegateCommand ShowFastConnectViewCommand => _showFastConnectViewCommand ?? (_showFastConnectViewCommand = new DelegateCommand(OnShowFastConnectViewCommand));
        public DelegateCommand ShowWindowCommand => _showWindowCommand ?? (_showWindowCommand = new DelegateCommand(ShowWindow));
        public DelegateCommand ConnectionInfoCloseCommand => _closeConnectionInfoCommand ?? (_closeConnectionInfoCommand = new DelegateCommand(OnConnectionInfoCloseCommand));

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value does not change.
        /// </summary>
        public bool IsFastConnectViewHidden { get => _isFastConnectViewHidden; set { _isFastConnectViewHidden = value; RaisePropertyChanged("IsFastConnectViewHidden"); } }

        public UserControl MainContent { get => _mainContent; set => SetProperty(ref _mainContent, value, nameof(MainContent)); }

        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public string SecondTitle { get => _secondTitle; set => SetProperty(ref _secondTitle, value, nameof(SecondTitle)); }
        public bool IsAuthenticated { get => _isAuthenticated; set => SetProperty(ref _isAuthenticated, value); }

        public AppSettingsManager SettingsManager => _appSettingsManager;
        /// <summary>
        /// The narrator hears only real changes, because SetProperty returns false when the new
        /// text equals the current one.
        /// </summary>
        public string? ConnectionStatus { get => _connectionStatusText; set { if (SetProperty(ref _connectionStatusText, value, nameof(ConnectionStatus))) _narratorService.RaiseStatusTextUpdateForNarrator(value!); } }
        public LocationService LocationService => _locationService;
        public ConnectionService ConnectionService => _connectionService;
        public ISDKInternal SDK { get => _sdk; set => _sdk = value; }

        bool _isBusy;
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }

        /// <summary>
        /// Finds the shell through the main window's DataContext, so it does nothing if there is no
        /// application or main window, or if the DataContext is another type. The assignment is
        /// marshalled to the display thread, so this method can be called from any thread.
        /// </summary>
        public static void SetShellBusyState(bool busyState)
        {
            if (Application.Current?.MainWindow?.DataContext is ShellViewModel shellVM)
            {
                UIHelper.RunOnDisplayThread(() => shellVM.IsBusy = busyState);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ShellViewModel(LocationService locationService,
            ConnectionService connectionService,
            MainView mainView,
            LoginView loginView,
            ISDKInternal sdk,
            IDialogService dialogs,
            IEventAggregator eventAggregator,
            AppSettingsManager settingsManager,
            NetSparkleUpdater.SparkleUpdater sparkleUpdater,
            NarratorService narratorService)
        {
            // The narrator service is stored without a null check.
            Guard.Requires.NotNull(locationService, nameof(locationService));
            Guard.Requires.NotNull(connectionService, nameof(connectionService));
            Guard.Requires.NotNull(mainView, nameof(mainView));
            Guard.Requires.NotNull(loginView, nameof(loginView));
            Guard.Requires.NotNull(sdk, nameof(sdk));
            Guard.Requires.NotNull(dialogs, nameof(dialogs));
            Guard.Requires.NotNull(eventAggregator, nameof(eventAggregator));
            Guard.Requires.NotNull(settingsManager, nameof(settingsManager));
            Guard.Requires.NotNull(sparkleUpdater, nameof(sparkleUpdater));

            SDK = sdk;
            _locationService = locationService;
            _appSettingsManager = settingsManager;
            _connectionService = connectionService;

            _dialogs = dialogs;
            _eventAggregator = eventAggregator;
            _loginView = loginView;
            _mainView = mainView;
            _sparkleUpdater = sparkleUpdater;
            _narratorService = narratorService;

            _title = Strings.Title;

            // Subscribing here means MainContent follows the SDK's authentication state from now
            // on. Until a status arrives, the login view assigned below is shown.
            _sdk.AuthenticationStatusChanged += SDK_AuthenticationStatusChanged;
            _sdk.VpnConnectionStatusChanged += SDK_VpnConnectionStatusChanged;

            MainContent = _loginView;

            _mainWindow = Application.Current?.MainWindow;
            if (_mainWindow is not null)
            {
                _mainWindow.WindowState = SettingsManager.Settings.Window.WindowState;
                // Only WindowTop is tested, yet all four bounds are read. This relies on
                // SaveWindowState always writing the four values together.
                if (SettingsManager.Settings.Window.WindowTop.HasValue)
                {
                    // The rectangle uses the saved bounds truncated to integers and is used only
                    // to test visibility. For example, a saved left of 1920 on a second monitor
                    // that is no longer attached fails the test, and the window falls back to the
                    // origin and is then centred.
                    var rectangle = new System.Drawing.Rectangle((int)SettingsManager.Settings.Window.WindowLeft!.Value, (int)SettingsManager.Settings.Window.WindowTop!.Value, (int)SettingsManager.Settings.Window.WindowWidth!.Value, (int)SettingsManager.Settings.Window.WindowHeight!.Value);
                    _mainWindow.Width = SettingsManager.Settings.Window.WindowWidth.Value;
                    _mainWindow.Height = SettingsManager.Settings.Window.WindowHeight.Value;

                    if (WindowHelper.IsRectangleOnScreen(rectangle))
                    {
                        _mainWindow.Top = SettingsManager.Settings.Window.WindowTop.Value;
                        _mainWindow.Left = SettingsManager.Settings.Window.WindowLeft.Value;
                    }
                    else
                    {
                        // Moving to 0,0 first keeps the window on the primary screen even if
                        // centring fails.
                        _mainWindow.Top = 0;
                        _mainWindow.Left = 0;

                        TryCenterWindow();
                    }
                }
                else
                {
                    _mainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                if (SettingsManager.Settings.StartAppHiddenOnWindowsStartup)
                {
                    HideWindow();
                }
            }

            // Setting the status through the property also sends the initial text to the narrator.
            ConnectionStatus = Strings.Disconnected;

            RefreshSecondTitle();

            SettingsManager.Settings.PropertyChanged += Settings_PropertyChanged;

            // Starts the update checker, which repeats every two hours.
            _sparkleUpdater.StartLoop(true, true, TimeSpan.FromHours(2));
        }

        /// <summary>
        /// If centring throws, the failure is only logged at information level through a new
        /// Serilog provider, and the window stays at the origin.
        /// </summary>
        static void TryCenterWindow()
        {
            try
            {
                UILib.Utils.WindowHelper.CenterWindowOnCurrentScreen(Application.Current.MainWindow);
            }
            catch
            {
                var _logger = new SerilogLoggerProvider().CreateLogger("ShellViewModel/TryCenterWindow()");
                _logger.LogInformation("Couldn't center Window after 1st (normal) attempt.");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowWindow()
        {
            if (_mainWindow is not null)
            {
                _mainWindow.Show();
                // Switching Topmost on and then off brings the window above other windows without
                // leaving it pinned on top.
                _mainWindow.Topmost = true;
                _mainWindow.Topmost = false;
                _mainWindow.Activate();
                _mainWindow.Focus();
                _mainWindow.ShowInTaskbar = true;
                // Restores the saved state unless that state is Minimized; in that case it uses
                // Normal, so showing the window never leaves it minimized.
                _mainWindow.WindowState = SettingsManager.Settings is not null && SettingsManager.Settings?.Window.WindowState != WindowState.Minimized ? (WindowState)SettingsManager.Settings.Window.WindowState : WindowState.Normal;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HideWindow()
        {
            // Hides every open application window, not only the main one. The main window is
            // minimized while its taskbar button still exists, and the button is then removed.
            // After this, only ShowWindow brings the window back.
            var window = Application.Current?.MainWindow;
            if (window is not null)
            {
                foreach (Window wind in Application.Current?.Windows!)
                    wind.Hide();
                window.ShowInTaskbar = true;
                window.WindowState = WindowState.Minimized;
                window.ShowInTaskbar = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task ExitApplication()
        {
            if (_isTerminating) return;

            _isTerminating = true;

            try
            {
                // A failed disposal is ignored, so the window state is still saved and the
                // shutdown still runs.
                await _sdk.DisposeAsync();
            }
            catch
            {
                // ignore
            }

            // save now
            SaveWindowState(true);

            try
            {
                Application.Current?.Shutdown();
            }
            catch { }

            // Cleared again so that a later quit request is not blocked if the shutdown call did
            // not end the process.
            _isTerminating = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SaveWindowState(bool saveNow = false)
        {
            if (_mainWindow is null) return;

            // Bounds are recorded only in the Normal state, so a maximized or minimized size never
            // overwrites the restore bounds. The state itself is always recorded.
            if (_mainWindow.WindowState == WindowState.Normal)
            {
                SettingsManager.Settings.Window.WindowTop = _mainWindow.Top;
                SettingsManager.Settings.Window.WindowLeft = _mainWindow.Left;
                SettingsManager.Settings.Window.WindowWidth = _mainWindow.Width;
                SettingsManager.Settings.Window.WindowHeight = _mainWindow.Height;
            }

            SettingsManager.Settings.Window.WindowState = _mainWindow.WindowState;

            try
            {
                // Save failures are swallowed, so closing or toggling the window never fails
                // because of settings I/O.
                SettingsManager.Save(saveNow);
            }
            catch
            {
                //ignore
            }
        }

        #region sdk events

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SDK_AuthenticationStatusChanged(object? sender, AuthenticationStatus authStatus)
        {
            // Any status other than Success counts as not authenticated and shows the login view.
            IsAuthenticated = authStatus == AuthenticationStatus.Success;
            MainContent = IsAuthenticated ? _mainView : _loginView;
            ShowErrorMessageOnAuthenticationFailure(authStatus);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowErrorMessageOnAuthenticationFailure(AuthenticationStatus authStatus)
        {
            // Brings the window up only when sign-in fails while the app was started hidden or
            // left minimized. This makes the login view visible. In every other case the window is
            // left as it is.
            if (SettingsManager.Settings.StartAppHiddenOnWindowsStartup || SettingsManager.Settings.Window.WindowState == WindowState.Minimized)
            {
                if (authStatus == AuthenticationStatus.Failed)
                {
                    ShowWindow();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SDK_VpnConnectionStatusChanged(object sender, VpnSDK.Enums.ConnectionStatus previous, VpnSDK.Enums.ConnectionStatus current)
        {
            switch (current)
            {
                default:
                    break;
                case VpnSDK.Enums.ConnectionStatus.Connected:
                    ConnectionStatus = Strings.Connected;

                    // The sender is cast to ISDK to read the location of the active connection.
                    // The location is null if no connection information is available.
                    _location = ((ISDK)sender).ActiveConnectionInformation?.LocationComponent;

                    if (_location is not null && SettingsManager.Settings.OnConnectedNotification)
                    {
                        NotificationIcon.ShowInfo(Strings.BalloonNotificationTitle,
                            string.Format(CultureInfo.InvariantCulture, Strings.ConnectedBalloon, _location.CityName + ", " + _location.CountryName));
                    }

                    break;
                case VpnSDK.Enums.ConnectionStatus.Connecting:
                    ConnectionStatus = Strings.Connecting;
                    break;
                case VpnSDK.Enums.ConnectionStatus.Disconnected:
                    ConnectionStatus = Strings.Disconnected;

                    // Which message appears depends on the previous state. Disconnecting followed
                    // by Disconnected counts as an ordinary termination. Connected followed
                    // directly by Disconnected counts as an unexpected drop. Any other previous
                    // state shows no notification.
                    if (previous == VpnSDK.Enums.ConnectionStatus.Disconnecting)
                    {
                        if (_location is not null && SettingsManager.Settings.OnTerminatedNotification)
                        {
                            NotificationIcon.ShowInfo(Strings.BalloonNotificationTitle,
                                string.Format(CultureInfo.InvariantCulture, Strings.DisconnectedBalloon, _location.CityName + ", " + _location.CountryName));
                        }
                    }
                    else if (previous == VpnSDK.Enums.ConnectionStatus.Connected)
                    {
                        // The unexpected-drop message does not include the location, but it is
                        // still shown only if a location was recorded on an earlier connect.
                        if (_location is not null && SettingsManager.Settings.OnUnexpectedDisconnectionNotification)
                        {
                            NotificationIcon.ShowInfo(Strings.BalloonNotificationTitle,
                                string.Format(CultureInfo.InvariantCulture, Strings.DisconnectedUnexpectedlyBalloon));
                        }
                    }
                    break;
                case VpnSDK.Enums.ConnectionStatus.Disconnecting:
                    ConnectionStatus = Strings.Disconnecting;
                    break;
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshSecondTitle()
        {
            // Only the non-elevated case sets the text. When the process is elevated, SecondTitle
            // keeps its previous value.
            if (!SDK.IsElevated)
            {
                SecondTitle = Strings.NonAdminMode ?? "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Settings_PropertyChanged(object? s, PropertyChangedEventArgs e)
        {
            // Only a change to the launch-at-startup setting refreshes the second title. Other settings changes are
            // ignored.
            if (e.PropertyName == nameof(SettingsManager.Settings.StartAppOnWindowsStartup))
            {
                RefreshSecondTitle();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnMinimizeWindow()
        {
            if (_mainWindow is not null)
                _mainWindow.WindowState = WindowState.Minimized;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnMaximizeWindow()
        {
            if (_mainWindow is not null)
            {
                // XOR toggles the Maximized flag: Normal (0) becomes Maximized (2), and Maximized
                // (2) becomes Normal (0). The new state is then saved so that it survives a
                // restart.
                _mainWindow.WindowState ^= WindowState.Maximized;
                SaveWindowState();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnShowServersCommand()
        {
            // The event is published before the window is shown, so the servers screen is already
            // selected when the window appears.
            _eventAggregator?.GetEvent<SelectedModuleEvent>().Publish(ScreenType.Servers);
            ShowWindow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnQuitApplication()
        {
            // Exceptions from ExitApplication are not caught here.
            await ExitApplication();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnCloseWindow()
        {
            try
            {
                // Any exception from these branches, including from the awaited exit, is swallowed
                // because this is an async void handler.
                switch (SettingsManager.Settings.CloseStyle)
                {
                    case ApplicationCloseType.ShowDialogAndAsk:

                        var dialogActions = new List<DialogAction>()
                    {
                        DialogActionHelper.CreateButton(Strings.ChooseCloseActionQuit, ButtonResult.OK, ResourceHelper.SecondaryButton, null, null, true),
                        DialogActionHelper.CreateButton(Strings.ChooseCloseActionHide, ButtonResult.Cancel, ResourceHelper.SecondaryButton)
                    };

                        // The user's choice is written back to CloseStyle, so later closes hide or
                        // quit directly without asking again. Any result other than OK or Cancel
                        // changes nothing.
                        async void onResult(Prism.Services.Dialogs.IDialogResult result)
                        {
                            if (result.Result == ButtonResult.Cancel)
                            {
                                SettingsManager.Settings.CloseStyle = ApplicationCloseType.HideToSystemTray;
                                SaveWindowState();
                                HideWindow();
                            }
                            else if (result.Result == ButtonResult.OK)
                            {
                                SettingsManager.Settings.CloseStyle = ApplicationCloseType.QuitApplication;
                                await ExitApplication();
                            }
                        }

                        _dialogs.ShowDialog(Strings.ChooseCloseAction, Strings.ChooseCloseActionMessage, false, dialogActions, onResult);

                        break;

                    case ApplicationCloseType.HideToSystemTray:
                        {
                            SaveWindowState();
                            HideWindow();
                        }
                        break;

                    default:
                        {
                            // The default branch covers QuitApplication and any other close style.
                            await ExitApplication();
                        }
                        break;
                }
            }
            catch
            {
                // ignore
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LaunchGestureCommand(KeyboardShortcutType? gesture)
        {
            // Publishes the shortcut as it is, including null; subscribers decide what it does.
            _eventAggregator.GetEvent<KeyboardShortcutEvent>().Publish(gesture);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GestureIsExecutable(KeyboardShortcutType? gesture)
        {
            // Shortcuts can run only after sign-in. Prism re-queries CanExecute only when it is
            // raised, and nothing raises it when IsAuthenticated changes.
            return IsAuthenticated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnShowFastConnectViewCommand()
        {
            // The view is created once, with this view model passed in, and reused afterwards.
            // Later calls only clear the hidden flag.
            if (_fastConnectView is null)
                _fastConnectView = new FastConnectView(this);
            IsFastConnectViewHidden = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnConnectionInfoCloseCommand()
        {
            // Reaches the main view model through the view's DataContext. If the DataContext is
            // not a MainViewModel, nothing happens.
            if (_mainView.DataContext is MainViewModel vm)
            {
                vm.IsConnectionInfoToggleChecked = false;
            }
        }
    }
}
