/*
 * View model for the account screen, showing the signed-in user's email, tier, status text and
 * renewal month. It fills those properties whenever the SDK raises AuthenticationStatusChanged. It
 * also refreshes the formatted renewal date when the Culture setting changes. Logout clears the
 * saved credentials, signs out through the SDK and, when the SDK is elevated, turns the kill
 * switch off, while a flag keeps the logout command disabled for the duration.
 */
using CyviNor.Common.Extensions;
using CyviNor.Enums;
using CyviNor.Events;
using CyviNor.Services;
using Microsoft.AppCenter.Analytics;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UILib.Services.Analytics;
using UILib.Utils;
using UILib.Utils.Guard;
using VpnSDK.Enums;
using VpnSDK.Interfaces;

namespace CyviNor.Modules.Account.ViewModels
{
    public class AccountViewModel : BindableBase
    {
        DelegateCommand<string> _launchCommand;
        string _email;
        AccountStatus _tier;
        DateTime? _renewalDate;
        string _accountStatus;
        DelegateCommand _logoutCommand;
        /// <summary>
        /// True only while Logout runs; CanLogout reads it so the button can't start a second
        /// sign-out.
        /// </summary>
        bool _loggingOut;
        AppSettingsManager _settingsManager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AccountViewModel(ISDKInternal sdk,  AppSettingsManager settingsManager)
        {
            Requires.NotNull(sdk, nameof(sdk));
            Requires.NotNull(settingsManager, nameof(settingsManager));

            SDK = sdk;
            _settingsManager = settingsManager;
            // Subscriptions are made for the view model's lifetime; the user properties stay at
            // their defaults until the first authentication event arrives.
            _settingsManager.Settings.PropertyChanged += OnSettingsChanged;
            SDK.AuthenticationStatusChanged += SDK_AuthenticationStatusChanged;
            Tier = VpnSDK.Enums.AccountStatus.None;
        }

        public ISDKInternal SDK { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string Email
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _email;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetProperty(ref _email, value);
        }

        public string AccountStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _accountStatus;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetProperty(ref _accountStatus, value);
        }

        public AccountStatus Tier
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _tier;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetProperty(ref _tier, value);
        }

        public string RenewalDateFormatted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The "Y" format gives the current culture's year-month pattern, e.g. month name
                // and year in en-US, and its first letter is capitalised, which matters where
                // month names are written in lowercase. No date yields the localized Unknown text.
                return RenewalDate.HasValue ? RenewalDate.Value.ToString("Y").CapitalizeFirstLetter() : Properties.Strings.Unknown;
            }
        }

        public DateTime? RenewalDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _renewalDate;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetProperty(ref _renewalDate, value);
                // Raised separately because RenewalDateFormatted has no setter of its own and is
                // computed from this value.
                RaisePropertyChanged(nameof(RenewalDateFormatted));
            }
        }

        public DelegateCommand<string> LaunchUrlCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created on first access and reused afterwards; a null or empty url does nothing,
                // so there is no launch and no analytics event.
                return _launchCommand ?? (_launchCommand = new DelegateCommand<string>((url) =>
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        ProcessUtils.LaunchUrl(url);
                        Analytics.TrackEvent(GoogleAnalyticsEvent.AccountModule_LaunchURL, null);
                    }
                }));
            }
        }

        public DelegateCommand LogoutCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _logoutCommand ?? (_logoutCommand = new DelegateCommand(Logout, CanLogout));
        }

        /// <summary>
        /// Logout is available only with a signed-in user and no sign-out in progress.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CanLogout() => SDK.User != null && !_loggingOut;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SDK_AuthenticationStatusChanged(object sender, AuthenticationStatus args)
        {
            // Refreshed first because SDK.User, which CanLogout reads, may have changed with this
            // event.
            LogoutCommand.RaiseCanExecuteChanged();
            if (SDK.User == null)
            {
                Email = string.Empty;
                AccountStatus = Properties.Strings.Unknown;
                Tier = VpnSDK.Enums.AccountStatus.None;
                RenewalDate = null;
            }
            else
            {
                // Falls back to the VPN credential's user name when the account has no email
                // address.
                Email = SDK.User.EmailAddress ?? SDK.User.VpnCredential.UserName;
                Tier = SDK.User.Status;
                // Order matters. None with no expiry shows Unknown; then Expired status or no
                // expiry shows Expired, so an Active tier with no expiry date reads Expired. Any
                // other case, such as None with an expiry date, reads Active.
                if (SDK.User.Status == VpnSDK.Enums.AccountStatus.None && !SDK.User.SubscriptionExpiry.HasValue)
                {
                    AccountStatus = Properties.Strings.Unknown;
                }
                else if (SDK.User.Status == VpnSDK.Enums.AccountStatus.Expired || !SDK.User.SubscriptionExpiry.HasValue)
                {
                    AccountStatus = Properties.Strings.Expired;
                }
                else
                {
                    AccountStatus = Properties.Strings.Active;
                }

                RenewalDate = SDK.User.SubscriptionExpiry;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnSettingsChanged(object s, PropertyChangedEventArgs e)
        {
            // Only a Culture change matters here, since the renewal text is formatted with
            // culture-dependent month names.
            if(e.PropertyName == nameof(CyviNor.Settings.AppSettings.Culture))
            {
                RaisePropertyChanged(nameof(RenewalDateFormatted));
            }
        }

        /// <summary>
        /// async void because it is a command handler; no caller could catch an exception thrown
        /// here, so a failed sign-out is caught below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void Logout()
        {
            try
            {
                _loggingOut = true;
                LogoutCommand.RaiseCanExecuteChanged();
                // Saved credentials are cleared and written before the SDK call, so they are gone
                // even if the sign-out then fails.
                _settingsManager.Settings.User.Username = _settingsManager.Settings.User.Password = string.Empty;
                _settingsManager.Save(false);
                await SDK.Logout();
                if (SDK.IsElevated)
                {
                    // Only an elevated SDK changes the kill switch here; otherwise it keeps its
                    // setting after sign-out.
                    SDK.KillSwitch = KillSwitchType.Disabled;
                }

                Analytics.TrackEvent(GoogleAnalyticsEvent.User_Logout, new Dictionary<string, string>()
                {
                    { GoogleAnalyticsPropertyKey.LogOut_Action, LogOutActionType.AccountScreen.GetDescription() },
                });
            }
            catch (Exception)
            {
                // A failed sign-out leaves the screen to the SDK's own status events, and the
                // command can be used again.
            }
            finally
            {
                // Reset even on failure so the command can be used again.
                _loggingOut = false;
                LogoutCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
