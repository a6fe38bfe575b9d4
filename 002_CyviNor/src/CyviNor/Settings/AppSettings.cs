/*
 * Holds the application's top-level preferences as a bindable object that is saved to and loaded
 * from JSON through its public properties, while unknown keys are kept in the inherited
 * ExtensionData. Most setters go through SetProperty, which stores the value and raises
 * PropertyChanged only when it differs, so bound views refresh. The analytics and crash-report
 * setters also pass the new value to the App Center SDK. Nested sections group the user, window,
 * network and VPN options, and they are assigned without change notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using VpnSDK.Interfaces;
using CyviNor.Common.Enums;
using CyviNor.Enums;
using UILib.Extensions;

namespace CyviNor.Settings
{
    public class AppSettings : JsonBase
    {
        /// <summary>
        /// The field initializers are the defaults that remain when a key is missing from the
        /// stored JSON, because the deserializer only calls setters for the keys it finds.
        /// </summary>
        private string? _culture;
        private bool _startAppOnWindowsStartup;
        private bool _startAppHiddenOnWindowsStartup;
        private ThemeColor _theme = ThemeColor.Dark;
        private bool _onConnectedNotification;
        private bool _onTerminatedNotification;
        /// <summary>
        /// Of the three notification flags, only unexpected disconnection is on by default.
        /// </summary>
        private bool _onUnexpectedDisconnectionNotification = true;
        /// <summary>
        /// Both start enabled here, but the initializer does not touch the SDK; only the setters
        /// below do.
        /// </summary>
        private bool _isAnalyticsEnabled = true;
        private bool _isCrashReportEnabled = true;
        private ApplicationCloseType _closeStyle;
        private bool _isSpeechActive;
        private bool _onBetaOptIn;
        private UpdateFrequencyType _onSelectedUpdateFrequency;
        private bool _isMigratedFromV3ToV4;
        /// <summary>
        /// nameof yields the plain string "LocationName", so the default sort key follows any
        /// rename of that ILocation property.
        /// </summary>
        private string _locationsOrderBy = nameof(ILocation.LocationName);
        /// <summary>
        /// Defaults to Ascending, the zero value of ListSortDirection.
        /// </summary>
        private ListSortDirection _locationsOrderDirection;

        /// <summary>
        /// The sections are created eagerly, so on a new instance none of them is null.
        /// </summary>
        private UserSettingsSection _user = new();
        private WindowSettingsSection _window = new();
        private NetworkSettingsSection _network = new();
        private VpnSettings _vpn = new();

        public string? Culture
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _culture;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _culture, value);
        }

        public bool StartAppOnWindowsStartup
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _startAppOnWindowsStartup;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _startAppOnWindowsStartup, value);
        }

        public bool StartAppHiddenOnWindowsStartup
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _startAppHiddenOnWindowsStartup;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _startAppHiddenOnWindowsStartup, value);
        }

        public ThemeColor Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _theme;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _theme, value);
        }

        public bool OnConnectedNotification
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _onConnectedNotification;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _onConnectedNotification, value);
        }

        public bool OnTerminatedNotification
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _onTerminatedNotification;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _onTerminatedNotification, value);
        }

        public bool OnUnexpectedDisconnectionNotification
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _onUnexpectedDisconnectionNotification;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _onUnexpectedDisconnectionNotification, value);
        }

        public bool IsAnalyticsEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _isAnalyticsEnabled;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // SetProperty raises PropertyChanged only on a real change, but the SDK call below
                // runs on every set. That includes the assignment made during deserialization,
                // which is how a saved false reaches App Center at load.
                SetProperty(ref _isAnalyticsEnabled, value);

                // The returned task is passed to Forget instead of being awaited, so the setter
                // does not wait for the SDK to apply the change.
                Analytics.SetEnabledAsync(value).Forget();
            }
        }

        public bool IsCrashReportEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _isCrashReportEnabled;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // This follows the IsAnalyticsEnabled pattern: crash reporting is toggled on every
                // set, and its task is not awaited.
                SetProperty(ref _isCrashReportEnabled, value);

                Crashes.SetEnabledAsync(value).Forget();
            }
        }

        public ApplicationCloseType CloseStyle
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _closeStyle;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _closeStyle, value);
        }

        public bool IsSpeechActive
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _isSpeechActive;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _isSpeechActive, value);
        }

        public bool BetaOptIn
        {
            // Serialization goes through this property, so the name of the _onBetaOptIn field
            // never appears in the stored data.
            [MethodImpl(MethodImplOptions.NoInlining)] get => _onBetaOptIn;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _onBetaOptIn, value);
        }

        public UpdateFrequencyType SelectedUpdateFrequency
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _onSelectedUpdateFrequency;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _onSelectedUpdateFrequency, value);
        }

        public bool IsMigratedFromV3ToV4
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _isMigratedFromV3ToV4;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _isMigratedFromV3ToV4, value);
        }

        public string LocationsOrderBy
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _locationsOrderBy;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _locationsOrderBy, value);
        }

        public ListSortDirection LocationsOrderDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _locationsOrderDirection;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _locationsOrderDirection, value);
        }

        public UserSettingsSection User
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _user;
            // This is a plain assignment, so replacing a whole section raises no PropertyChanged,
            // and bindings that went through the old instance are not told. The same holds for
            // Window, Network and Vpn.
            [MethodImpl(MethodImplOptions.NoInlining)] set => _user = value;
        }

        public WindowSettingsSection Window
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _window;
            [MethodImpl(MethodImplOptions.NoInlining)] set => _window = value;
        }

        public NetworkSettingsSection Network
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _network;
            [MethodImpl(MethodImplOptions.NoInlining)] set => _network = value;
        }

        public VpnSettings Vpn
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _vpn;
            [MethodImpl(MethodImplOptions.NoInlining)] set => _vpn = value;
        }
    }
}
