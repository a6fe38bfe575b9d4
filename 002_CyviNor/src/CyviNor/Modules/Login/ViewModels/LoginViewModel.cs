/*
 * Drives the login screen and chooses which view it shows. The constructor loads the saved
 * username and password, decrypts the password, and logs in right away when both are present;
 * otherwise it shows the not-authorised view. The login command calls the SDK and, if that returns
 * without throwing, saves the trimmed username and encrypted password and then clears both fields.
 * Failures turn into a localized LoginError. State follows the SDK's authentication event, and
 * setting it to LoggedOut swaps MainContent back to the not-authorised view.
 */
using CyviNor.Controls;
using CyviNor.Services;
using CyviNor.Modules.Login.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Windows.Controls;
using CyviNor.Dtos;
using System.Windows;
using UILib.Extensions;
using UILib.Utils;
using Guard = UILib.Utils.Guard;
using VpnSDK;
using VpnSDK.Enums;
using CyviNor.Properties;
using VpnSDK.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using static UILib.Utils.ProcessUtils;
using static UILib.Utils.UIHelper;
using CyviNor.Extensions;
using Prism.Services.Dialogs;
using Action = System.Action;
#nullable enable
namespace CyviNor.Modules.Login.ViewModels
{
    public class LoginViewModel : BindableBase
    {
        private UserControl? _mainContent;
        private string? _username;
        private string? _password;
        private AuthenticationStatus _state;
        private DelegateCommand? _loginCommand;
        private bool _isUsernameFocused;
        private bool _isShowPassword;
        private bool _isPasswordFocused;
        private bool _isPasswordVisibleFocused;
        private DelegateCommand? _showHidePasswordCommand;
        private DelegateCommand<string>? _launchCommand;
        private string? _loginError;
        private bool _isLoginError;
        private bool _isLoggingIn;
        private readonly ILogger _logger;

        public LoginViewModel(
            ISDKInternal sdk,
            NotAuthorisedView notAuthorizedView,
            InProgressView inProgressView,
            IDialogService dialogs,
            AppSettingsManager settingsManager,
            ILoggerProvider loggerProvider)
        {
            _username = "";
            _password = "";
            _state = AuthenticationStatus.LoggedOut;
            _isUsernameFocused = true;
            // The logger category is the full name of the runtime type, so a subclass would log
            // under its own name.
            _logger = loggerProvider.CreateLogger(GetType().FullName);

            Guard.Requires.NotNull(sdk, nameof(sdk));
            Guard.Requires.NotNull(notAuthorizedView, nameof(notAuthorizedView));
            Guard.Requires.NotNull(settingsManager, nameof(settingsManager));
            Guard.Requires.NotNull(inProgressView, nameof(inProgressView));

            SDK = sdk;
            // SDK status changes flow into State, whose setter also re-evaluates LoginCommand and
            // may swap the shown view.
            SDK.AuthenticationStatusChanged += SDK_AuthenticationStatusChanged;
            SettingsManager = settingsManager;
            NotAuthorisedView = notAuthorizedView;
            // Both views bind to this same instance, so the fields, error text and progress flags
            // are shared between them.
            NotAuthorisedView.DataContext = this;
            InProgressView = inProgressView;
            InProgressView.DataContext = this;
            Dialogs = dialogs;
            Username = SettingsManager.Settings.User.Username;
            Password = SettingsManager.Settings.User.Password.Decrypt(App.Entropy);
            // State is still LoggedOut from the initialisation above, so CanLogin holds once both
            // stored values are non-empty.
            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
            {
                MainContent = inProgressView;
                LoginCommand.Execute();
            }
            else
            {
                State = AuthenticationStatus.LoggedOut;
            }
        }

        public UserControl? MainContent
        {
            get => _mainContent;
            set => SetProperty(ref _mainContent, value);
        }

        public AppSettingsManager SettingsManager { get; }

        public string? ProgressText { get; set; }

        public string? Username
        {
            get => _username;
            set
            {
                SetProperty(ref _username, value);
                // Raising CanExecuteChanged keeps the login button's enabled state in step with
                // the typed text.
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        public string? Password
        {
            get => _password;
            set
            {
                SetProperty(ref _password, value);
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        public AuthenticationStatus State
        {
            get => _state;
            set
            {
                SetProperty(ref _state, value);
                LoginCommand.RaiseCanExecuteChanged();

                // Only LoggedOut changes MainContent; every other status leaves the current view
                // in place.
                if (value == AuthenticationStatus.LoggedOut)
                    MainContent = NotAuthorisedView;
            }
        }

        public bool IsLoggingIn
        {
            get => _isLoggingIn;
            set => SetProperty(ref _isLoggingIn, value);
        }

        public bool IsLoginError
        {
            get => _isLoginError;
            set => SetProperty(ref _isLoginError, value);
        }

        public DelegateCommand<string> LaunchUrlCommand => _launchCommand ??= new(url => LaunchUrl(url!));

        public bool IsShowPassword
        {
            get => _isShowPassword;
            set => SetProperty(ref _isShowPassword, value);
        }

        public bool IsUsernameFocused
        {
            get => _isUsernameFocused;
            set => SetProperty(ref _isUsernameFocused, value);
        }

        public bool IsPasswordFocused
        {
            get => _isPasswordFocused;
            set => SetProperty(ref _isPasswordFocused, value);
        }

        public bool IsPasswordVisibleFocused
        {
            get => _isPasswordVisibleFocused;
            set => SetProperty(ref _isPasswordVisibleFocused, value);
        }
        public DelegateCommand ShowHidePasswordCommand => _showHidePasswordCommand ??= new(ShowHidePassword);
        public string? LoginError
        {
            get => _loginError;
            set
            {
                // IsLoginError follows whether the text is empty, so assigning string.Empty, as
                // the login handler does first, hides the error.
                IsLoginError = !string.IsNullOrEmpty(value);
                SetProperty(ref _loginError, value);
            }
        }

        public DelegateCommand LoginCommand => _loginCommand ??= new(LoginCommandHandler, CanLogin);
        private ISDKInternal SDK { get; set; }
        private InProgressView InProgressView { get; set; }
        private NotAuthorisedView NotAuthorisedView { get; set; }
        private IDialogService Dialogs { get; set; }

        private void SDK_AuthenticationStatusChanged(object? sender, AuthenticationStatus authStatus)
        {
            State = authStatus;
        }

        private bool CanLogin()
        {
            // Requiring LoggedOut disables the command while a login is running or after one
            // succeeds.
            return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && State == AuthenticationStatus.LoggedOut;
        }

        private async void LoginCommandHandler()
        {
            // Before the state check, this resets focus to the username box, masks the password,
            // clears the old error and sets the busy flag.
            RunOnDisplayThread(() => { IsPasswordFocused = false; IsPasswordVisibleFocused = false; IsShowPassword = false; IsUsernameFocused = true; LoginError = string.Empty; IsLoggingIn = true; });
            // The handler is async void, so this guard stops a second call from starting a login
            // while one is pending or finished.
            if (State == AuthenticationStatus.Logging || State == AuthenticationStatus.LoggedIn)
                return;
            try
            {
                State = AuthenticationStatus.Logging;

                var username = Username?.Trim();
                // Only the username is trimmed; the password goes to the SDK exactly as typed.
                await SDK.Login(Username?.Trim(), Password);

                SettingsManager.Settings.User.Username = username;
                // The password is encrypted with App.Entropy, the same value the constructor uses
                // to decrypt it, so both places must use the same entropy.
                SettingsManager.Settings.User.Password = Password!.Encrypt(App.Entropy);
                SettingsManager.Save();

                // Clearing the fields also re-runs CanLogin, which now fails on the empty values.
                Username = string.Empty;
                Password = string.Empty;
            }
            catch (ServerListException sle)
            {
                // This branch and the API branch leave State as it is: either Logging or whatever
                // the SDK event has reported since.
                LoginError = Strings.ServerListError;
                _logger.LogInformation(sle, sle.Message);
            }
            catch (APIException ae)
            {
                LoginError = SDK.GetLocalizedApiError(ae.ErrorType);
                _logger.LogInformation(ae, ae.Message);
            }
            catch (Exception ex)
            {
                // Only unexpected exceptions force LoggedOut here, which also brings back the
                // not-authorised view.
                State = AuthenticationStatus.LoggedOut;
                LoginError = string.Format(Strings.GeneralError, ex.Message);
                _logger.LogInformation(ex, ex.Message);
            }
            finally
            {
                // The busy flag is cleared on the display thread however the login ended.
                RunOnDisplayThread(() => { IsLoggingIn = false; });
            }
        }

        private void ShowHidePassword()
        {
            // Reads IsShowPassword as it already stands: when true, focus goes to the visible
            // password box and leaves the masked one.
            IsPasswordVisibleFocused = IsShowPassword;
            IsPasswordFocused = !IsShowPassword;
        }
    }
}
