/*
 * Shows one or more available updates from appcast items in a modal WPF window and reports the
 * user's choice through the IUpdateAvailable contract. The constructor picks the highest version
 * as CurrentItem. It then either navigates to its release-notes link or builds HTML release notes
 * coloured with the current theme's text and background. A critical update disables the remind and
 * skip buttons. Each button handler sets Result, closes the window (whose Closing handler restores
 * the main window), raises UserResponded with Result and CurrentItem, and then logs an analytics
 * event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using CyviNor.Services;
using Microsoft.AppCenter.Analytics;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using CyviNor.Enums;
using CyviNor.ViewModels;

namespace CyviNor.Views
{
    public partial class UpdateDialog : Window, IUpdateAvailable
    {
        /// <summary>
        /// Settings singleton, read for the theme, the hidden-startup flag and the beta opt-in.
        /// </summary>
        private readonly AppSettingsManager _appSettingsManager;

        public UpdateDialog(List<AppCastItem> appCastItems)
        {
            InitializeComponent();
            _appSettingsManager = AppSettingsManager.GetInstance();

            Common.Utils.SparkleUIFactory.SetWindowOwner(this);

            // With a null or empty list, CurrentItem stays null, no release notes load, and all
            // buttons stay enabled.
            if ((appCastItems != null) && appCastItems.Any())
            {
                // Versions are compared as System.Version rather than as strings, so "1.10.0"
                // ranks above "1.2.0". A version string that Version cannot parse throws here.
                var ordered = appCastItems.OrderByDescending(e => new Version(e.Version));

                CurrentItem = ordered.First();

                // A release-notes link takes precedence, so the themed HTML below is built only
                // when there is no link but there is a description.
                if (!string.IsNullOrEmpty(CurrentItem.ReleaseNotesLink))
                {
                    Browser.Navigate(new Uri(CurrentItem.ReleaseNotesLink));
                }
                else if (!string.IsNullOrEmpty(CurrentItem.Description))
                {
                    string description, combinedReleaseNotes = string.Empty;
                    var isCriticalUpdate = false;

                    if (appCastItems.Count > 1)
                    {
                        // With several pending items, the update counts as critical if any one of
                        // them is critical, not only the newest.
                        isCriticalUpdate = appCastItems.Any(item => item.IsCriticalUpdate);

                        // Builds one entry per item, newest first, joined by <br/>. Each entry is
                        // the version, then its publication date in parentheses, then its
                        // description wrapped in h3.
                        combinedReleaseNotes =
                            string.Join("<br/>", ordered.Select(e =>
                            $"{e.Version} ({e.PublicationDate.ToString("d", CultureInfo.InvariantCulture)})<h3>{e.Description}</h3>"));
                    }
                    else
                    {
                        isCriticalUpdate = CurrentItem.IsCriticalUpdate;
                        combinedReleaseNotes = CurrentItem.Description;
                    }

                    // Only the critical text is formatted, with the installed version and the new
                    // version filling its placeholders.
                    UpdateDescriptionTxt.Text = isCriticalUpdate
                        ? string.Format(CultureInfo.InvariantCulture, Properties.Strings.UpdaterWindowDescriptionCritical, CurrentItem.AppVersionInstalled, CurrentItem.Version)
                        : Properties.Strings.UpdaterWindowDescriptionNormal;

                    RemindLaterBtn.IsEnabled = !isCriticalUpdate;
                    SkipBtn.IsEnabled = !isCriticalUpdate;
                    WarningIcon.Visibility = isCriticalUpdate ? Visibility.Visible : Visibility.Collapsed;

                    // Theme colours come back as WPF "#AARRGGBB" strings and are trimmed to
                    // "#RRGGBB" for use in the HTML CSS.
                    var darkText = RemoveAlphaFromHex(Application.Current.FindResource("CyviNor_DarkTheme_Txt").ToString());
                    var darkBackground = RemoveAlphaFromHex(Application.Current.FindResource("CyviNor_DarkTheme_Bg").ToString());
                    var lightText = RemoveAlphaFromHex(Application.Current.FindResource("CyviNor_LightTheme_Txt").ToString());
                    var lightBackground = RemoveAlphaFromHex(Application.Current.FindResource("CyviNor_LightTheme_Bg").ToString());
                    // The CSS braces are doubled because string.Format treats single braces as
                    // placeholders.
                    description = string.Format(CultureInfo.InvariantCulture,
                        "<style>html,body{{color:{0};background-color:{1}}}</style> {2}",
                        _appSettingsManager.Settings.Theme == ThemeColor.Dark ? darkText : lightText,
                        _appSettingsManager.Settings.Theme == ThemeColor.Dark ? darkBackground : lightBackground,
                        combinedReleaseNotes);
                    Browser.NavigateToString(description);
                }
            }

            // Runs even when the list is empty, so the null-conditional accesses pass nulls to the
            // format string instead of throwing.
            DescriptionVersionTxt.Text = string.Format(CultureInfo.InvariantCulture, Properties.Strings.UpdaterWindowDescriptionExtended,
                CurrentItem?.Version, CurrentItem?.AppVersionInstalled);
        }

        public event UserRespondedToUpdate UserResponded;
        public UpdateAvailableResult Result { get; private set; }
        public AppCastItem CurrentItem { get; }

        public void HideReleaseNotes()
        {
            Browser.Visibility = Visibility.Collapsed;
        }

        public void HideRemindMeLaterButton()
        {
        }

        public void HideSkipButton()
        {
        }

        public void BringToFront()
        {
            Activate();
        }

        public void Show(bool isOnMainThread)
        {
            // ShowDialog blocks until the window closes, so this call returns only after a button
            // or the close box ends the dialog.
            try
            {
                ShowDialog();
            }
            catch
            {
                return;
            }
        }

        static string RemoveAlphaFromHex(string hex)
        {
            // Example: "#FF1E1E1E" has length 9, and removing two characters at index 1 gives
            // "#1E1E1E". A seven-character "#RRGGBB" is returned unchanged.
            if (hex.Length > 7)
            {
                hex = hex.Remove(1, 2);
            }
            return hex;
        }

        void OnInstallClick(object sender, RoutedEventArgs e)
        {
            // Result is set before Close so it is already in place when the window closes. The
            // response event fires only after the Closing handler has run.
            Result = UpdateAvailableResult.InstallUpdate;
            Close();
            UserResponded?.Invoke(this, new UpdateResponseEventArgs(Result, CurrentItem));
            TrackEvent("UpdateDialog_Install");
        }

        void OnSkipClick(object sender, RoutedEventArgs e)
        {
            Result = UpdateAvailableResult.SkipUpdate;
            Close();
            UserResponded?.Invoke(this, new UpdateResponseEventArgs(Result, CurrentItem));
            TrackEvent("UpdateDialog_Skip");
        }

        void OnRemindClick(object sender, RoutedEventArgs e)
        {
            Result = UpdateAvailableResult.RemindMeLater;
            Close();
            UserResponded?.Invoke(this, new UpdateResponseEventArgs(Result, CurrentItem));
            Analytics.TrackEvent("UpdateDialog_Remind");
        }

        void UpdateDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, including the title-bar close box, which leaves Result at its
            // default value.
            ShellViewModel.SetShellBusyState(false);
            var mainWindow = System.Windows.Application.Current?.MainWindow;

            if (mainWindow == null)
                return;
            if (!_appSettingsManager.Settings.StartAppHiddenOnWindowsStartup)
            {
                mainWindow.Show();
                mainWindow.Activate();
                mainWindow.Focus();
            }
            else
            {
                // With hidden startup, the main window is minimized rather than shown, and it ends
                // up off the taskbar.
                mainWindow.ShowInTaskbar = true;
                mainWindow.WindowState = WindowState.Minimized;
                mainWindow.ShowInTaskbar = false;
            }
        }

        void Browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            Browser.Visibility = Visibility.Visible;
        }

        void TrackEvent(string eventName)
        {
            // BetaOptIn is sent via bool.ToString, so it arrives as "True" or "False".
            Analytics.TrackEvent(eventName, new System.Collections.Generic.Dictionary<string, string>
            {
                { "AppVersionInstalled", CurrentItem.AppVersionInstalled},
                { "AppVersionToBeInstalled", CurrentItem.Version },
                { "IsBetaUser", _appSettingsManager.Settings.BetaOptIn.ToString() },
            });
        }
    }
}
