/*
 * Backs the legal page with three commands that open the terms of service, the license file and
 * the export policy; each command ignores its string parameter and calls the matching method. Each
 * method launches its target through ProcessUtils.LaunchUrl, records an analytics event only when
 * the launch succeeds, and logs a debug message when it fails.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Mvvm;
using UILib.Utils;

namespace CyviNor.Modules.Info.ViewModels
{
    public class LegalViewModel : BindableBase
    {
        private DelegateCommand<string> _gotoTermsOfServiceCommand;
        private DelegateCommand<string> _gotoLicenseCommand;
        private DelegateCommand<string> _gotoExportPolicyCommand;

        private ILogger _logger;

        public LegalViewModel(ILoggerProvider loggerProvider)
        {
            _logger = loggerProvider.CreateLogger(nameof(LegalViewModel));
        }

        /// <summary>
        /// Commands are created on first access and cached in their backing fields.
        /// </summary>
        public DelegateCommand<string> GoToTermsOfServiceCommand => _gotoTermsOfServiceCommand ?? (_gotoTermsOfServiceCommand = new DelegateCommand<string>((p) =>
        {
            GoToTermsOfService();
        }));

        public DelegateCommand<string> GoToLicenseCommand => _gotoLicenseCommand ?? (_gotoLicenseCommand = new DelegateCommand<string>((p) =>
        {
            GoToLicense();
        }));

        public DelegateCommand<string> GoToExportPolicyCommand => _gotoExportPolicyCommand ?? (_gotoExportPolicyCommand = new DelegateCommand<string>((p) =>
        {
            GoToExportPolicy();
        }));

        /// <summary>
        /// Resolves the localized license file name against the application's base directory, so
        /// each language's resources can point at their own file.
        /// </summary>
        public string LicensesPath => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceHelper.GetLocalizedResource<string>("LicensesFile"));

        public void GoToTermsOfService()
        {
            try
            {
                ProcessUtils.LaunchUrl(Properties.Strings.TermsOfServiceURL);
                Analytics.TrackEvent("TRACK_TERMS_OF_SERVICE_CLICKED");
            }
            catch
            {
                // Failure is logged only at debug level, so the user sees nothing.
                _logger.LogDebug("Launch URL for Terms of Service failed.");
            }
        }

        public void GoToLicense()
        {
            try
            {
                ProcessUtils.LaunchUrl(LicensesPath);
                Analytics.TrackEvent("TRACK_LICENSE_CLICKED");
            }
            catch (Exception)
            {
                _logger.LogDebug("Launch URL for License failed.");
            }
        }

        public void GoToExportPolicy()
        {
            try
            {
                ProcessUtils.LaunchUrl(Properties.Strings.ExportPolicyUrl);
                Analytics.TrackEvent("TRACK_EXPORT_POLICY_CLICKED");
            }
            catch
            {
                _logger.LogDebug("Launch URL for Export Policy failed.");
            }
        }
    }
}
