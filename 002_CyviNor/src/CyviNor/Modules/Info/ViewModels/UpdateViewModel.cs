/*
 * View model for the update panel, wrapping a NetSparkle SparkleUpdater. Its constructor
 * subscribes to the updater's check-started and check-finished events, and those handlers drive
 * IsCheckingUpdates, the status flags and the enabled state of CheckUpdateCommand. Running the
 * command performs a user-requested check that temporarily clears any skipped version. BetaOptIn
 * switches the appcast feed between two resource URLs and persists the choice through
 * AppSettingsManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyviNor.Common.Enums;
using CyviNor.Properties;
using CyviNor.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using UILib.Utils;
using Application = System.Windows.Application;

namespace CyviNor.Modules.Info.ViewModels
{
    public class UpdateViewModel : BindableBase
    {
        private readonly NetSparkleUpdater.SparkleUpdater _sparkle;
        private DelegateCommand _checkUpdateCommand;
        /// <summary>
        /// Seeded from saved settings in the constructor, and the setter compares against it so
        /// repeated equal writes do nothing.
        /// </summary>
        private bool _onBetaOptIn;
        private bool _isUpdateAvailable;
        private ILogger _logger;
        private bool _isCheckingUpdates;
        private bool _isVersionStatusNewVersion;
        private bool _isVersionStatusUpToDate;
        private readonly AppSettingsManager settingManager;
        private readonly IEventAggregator eventAggregator;

        public UpdateViewModel(NetSparkleUpdater.SparkleUpdater sparkle, AppSettingsManager settingsManager  , IEventAggregator eventAggregator, ILoggerProvider loggerProvider)
        {
            _logger = loggerProvider.CreateLogger(nameof(UpdateViewModel));
            _sparkle = sparkle;
            this.settingManager = settingsManager;

            // SettingsManager reads the field just assigned, so this only guards a null argument,
            // and with null, beta opt-in starts false.
            if(SettingsManager != null)
                _onBetaOptIn = SettingsManager.Settings.BetaOptIn;

            // Until a check finishes, the panel shows the up-to-date state.
            IsVersionStatusNewVersion = false;
            IsVersionStatusUpToDate = true;
            
            _sparkle.UpdateCheckStarted += UpdateCheckStarted;
            _sparkle.UpdateCheckFinished += UpdateCheckFinished;
            this.eventAggregator = eventAggregator;
        }
        /// <summary>
        /// Lists every UpdateFrequencyType value in declaration order, rebuilt on each read, for
        /// binding a selector.
        /// </summary>
        public static List<UpdateFrequencyType> UpdateFrequencies => Enum.GetValues(typeof(UpdateFrequencyType)).Cast<UpdateFrequencyType>().ToList();

        public AppSettingsManager SettingsManager => settingManager;

        public bool BetaOptIn
        {
            get => _onBetaOptIn;
            set
            {
                if (_onBetaOptIn != value)
                {
                    // Only a real change gets here: the feed URL switches first, then the property
                    // notifies, and then the choice is saved.
                    _sparkle.AppCastUrl = value ? Resources.APPCAST_URL_TEST : Resources.APPCAST_URL;
                    SetProperty(ref _onBetaOptIn, value, nameof(BetaOptIn));
                    SettingsManager.Settings.BetaOptIn = value;
                    SettingsManager.Save(false);
                    // Analytics failures are swallowed so changing the option does not fail
                    // because of telemetry.
                    try
                    {
                        Analytics.TrackEvent("Beta Opt In Changed", new Dictionary<string, string>
                        {
                            {"BetaOptIn" , BetaOptIn.ToString()}
                        });
                    }
                    catch
                    {
                    }
                }
            }
        }

        public DelegateCommand CheckUpdateCommand
        {
            get
            {
                // Created on first read, and CanCheckForUpdates is re-queried whenever the updater
                // handlers call RaiseCanExecuteChanged.
                if (_checkUpdateCommand == null)
                {
                    _checkUpdateCommand = new DelegateCommand(async () => await CheckForUpdatesOnUserRequest()
                        , CanCheckForUpdates);
                }

                return _checkUpdateCommand;
            }
        }

        /// <summary>
        ///     Check for updates
        /// </summary>
        private async Task CheckForUpdates()
        {
            try
            {
                await _sparkle.CheckForUpdatesQuietly(true);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error checking for updates quietly\n");
            }
        }

        /// <summary>
        ///     Check for updates at the user's request, including a previously skipped version
        /// </summary>
        private async Task CheckForUpdatesOnUserRequest()
        {
            try
            {
                // Clearing the skipped version lets a manual check offer even a version the user
                // skipped, and the saved value comes back when the check finishes, e.g. "2.1"
                // becomes empty for this check and "2.1" again afterwards.
                string skipThisVersion = _sparkle.Configuration.LastVersionSkipped;
                _sparkle.Configuration.SetVersionToSkip(string.Empty);
                // The handler removes itself, so it restores the value once, after this check only.
                void RestoreSkippedVersion(object sender, UpdateStatus status)
                {
                    _sparkle.UpdateCheckFinished -= RestoreSkippedVersion;
                    _sparkle.Configuration.SetVersionToSkip(skipThisVersion);
                }
                // Subscribed before the check starts so that the finish event of this very check
                // restores the value.
                _sparkle.UpdateCheckFinished += RestoreSkippedVersion;

                UpdateInfo info = await _sparkle.CheckForUpdatesAtUserRequest(false);
                // Telemetry is sent only when the returned info reports an available update, and a
                // null result counts as none.
                if (info != null && info.Status == UpdateStatus.UpdateAvailable)
                {
                    try
                    {
                        Analytics.TrackEvent("Update Available", new Dictionary<string, string>
                        {
                            {"BetaOptIn" , BetaOptIn.ToString()}
                        });
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error checking for updates quietly\n");
            }
        }

        private bool CanCheckForUpdates()
        {
            // Disables the command while the updater reports a check in progress.
            return !IsCheckingUpdates;
        }

        public bool IsUpdateAvailable
        {
            get => _isUpdateAvailable;
            set => SetProperty(ref _isUpdateAvailable, value);
        }

        public bool IsCheckingUpdates
        {
            get => _isCheckingUpdates;
            set => SetProperty(ref _isCheckingUpdates, value);
        }

        private void UpdateCheckFinished(object sender, UpdateStatus status)
        {
            // For UpdateAvailable, IsUpdateAvailable and IsVersionStatusNewVersion become true and
            // IsVersionStatusUpToDate false; any other status clears both and shows up to date.
            IsUpdateAvailable = status == UpdateStatus.UpdateAvailable;
            IsVersionStatusNewVersion =
                IsUpdateAvailable;
            IsVersionStatusUpToDate = IsUpdateAvailable == false;


            // The busy flag and the command refresh are run through UIHelper on the display
            // thread.
            UIHelper.RunOnDisplayThread(() =>
            {
                IsCheckingUpdates = false;
                CheckUpdateCommand.RaiseCanExecuteChanged();
            });
        }

        private void UpdateCheckStarted(object sender)
        {
            // Counterpart of the finish handler: marks a check in progress and disables the
            // command on the display thread.
            UIHelper.RunOnDisplayThread(() =>
            {
                IsCheckingUpdates = true;
                CheckUpdateCommand.RaiseCanExecuteChanged();
            });
        }

        public string CyviNorVersionInfo => $"CyviNor v{GetType().Assembly.GetName().Version}";

        public bool IsVersionStatusNewVersion
        {
            get => _isVersionStatusNewVersion;
            set => SetProperty(ref _isVersionStatusNewVersion, value);
        }

        public bool IsVersionStatusUpToDate
        {
            get => _isVersionStatusUpToDate;
            set => SetProperty(ref _isVersionStatusUpToDate, value);
        }

        private IEventAggregator EventAggregator => this.eventAggregator;
    }
}
