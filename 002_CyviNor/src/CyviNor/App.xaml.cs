/*
 * Starts the WPF client on Prism with a DryIoc container, and sets up everything that must exist
 * before any module loads. The constructor configures Serilog logging to a rolling file and to an
 * in-memory replay stream, hooks unhandled exceptions, loads settings and starts App Center
 * configuration in the background. OnStartup applies the saved theme and culture; RegisterTypes
 * then builds the VPN SDK and the update checker and registers them as shared instances.
 * InitializeShell lets only one instance per user show its window. Exit and unhandled exceptions
 * both end in Dispose, which releases the SDK and stops the updater.
 */
using CyviNor.Modules.Account;
using CyviNor.Modules.Home;
using CyviNor.Modules.Info;
using CyviNor.Modules.Locations;
using CyviNor.Modules.Login;
using CyviNor.Modules.Main;
using CyviNor.Common.Utils;
using CyviNor.Controls;
using CyviNor.Enums;
using CyviNor.Helpers;
using CyviNor.Modules.Login.ViewModels;
using CyviNor.Modules.Login.Views;
using CyviNor.Modules.Main.ViewModels;
using CyviNor.Modules.Main.Views;
using CyviNor.Modules.Settings;
using CyviNor.Properties;
using CyviNor.Services;
using CyviNor.Services.Dialogs.ViewModels;
using CyviNor.Services.Dialogs.Views;
using CyviNor.ViewModels.Services;
using CyviNor.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using NetSparkleUpdater;
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.SignatureVerifiers;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Serilog;
using Serilog.Events;
using Serilog.Exceptions;
using Serilog.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UILib;
using UILib.Utils;
using UILib.Utils.Interop;
using VpnSDK;
using WPFLocalizeExtension.Engine;
using VpnSDK.Interfaces;
using DeviceId;
using DeviceId.Encoders;
using DeviceId.Formatters;
using System.Security.Cryptography;

namespace CyviNor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication, IDisposable
    {
        /// <summary>
        /// Update feed addresses; RegisterTypes picks one of the two from the BetaOptIn setting
        /// when it builds the updater.
        /// </summary>
        public const string SparkleStableFeedURL = "https://vpnprovider.example/software/setup-prod-v2/client-updates.xml";
        public const string SparkleBetaFeedURL = "https://vpnprovider.example/software/setup-prod-v2/client-beta-updates.xml";

        /// <summary>
        /// Named per user, so two sessions of the same user share one mutex while different users
        /// get separate ones.
        /// </summary>
        private static Mutex _mutex;
        private ILoggerProvider _loggerProvider;
        private Microsoft.Extensions.Logging.ILogger _logger;
        private AppSettingsManager _appSettingsManager;
        /// <summary>
        /// Base addresses handed to SDKFactory.Create together with the VPN configuration.
        /// </summary>
        private String[] _apiUrls;

        /// <summary>
        /// Set only while ExitApplication runs, to stop a second exit call from entering Dispose at
        /// the same time.
        /// </summary>
        private bool _isTerminating;
        private ISDKInternal _sdk;
        private Dictionary<string, string[]> _openConfig;
        private SparkleUpdater _sparkleUpdater;
        private bool _disposed = false;

        static App()
        {
            // The initiallyOwned flag only takes effect when this process creates the mutex; if
            // another instance already holds it, this process does not get ownership and the check
            // in InitializeShell fails.
            _mutex = new Mutex(true, @"Global\-" + Environment.UserName);
        }

        public App()
        {
            _apiUrls = new String[] {
                "https://streams.vpnprovider.example",
                "https://prod2api.vpnprovider.example",
                "https://api.vpnprovider.example/streams",
                "https://rips.vpnprovider.example/streams",
                "https://api2.prod-vpnprovider.example/streams"
            };

            // The minimum level set below applies to the whole logger, so the Verbose limit on the
            // file sink still lets only Information and above through.
            Log.Logger = new LoggerConfiguration()
                .Enrich.FromLogContext()
                .Enrich.WithExceptionDetails()
                .Enrich.WithDemystifiedStackTraces()
                .WriteTo.Observers(observable => {
                    // Every event is forwarded to LogSubject; events carrying an exception are
                    // first rebuilt with the demystified exception and copies of the original
                    // properties.
                    observable.Subscribe(x => {
                        if (x.Exception != null)
                        {
                            x = new LogEvent(x.Timestamp, x.Level, x.Exception.Demystify(), x.MessageTemplate, x.Properties.Select(p=> new LogEventProperty(p.Key, p.Value)));
                            LogSubject.OnNext(x);
                        }
                        else
                        {
                            LogSubject.OnNext(x);
                        }
                    });
                })
                .MinimumLevel.Information()
                .WriteTo.File(Path.Combine(LogFilesFolder, LogFileName), LogEventLevel.Verbose, CyviNor.Modules.Info.Resources.LogFileOutputTemplate,
                                        null, 2 * 1024 * 1024 /* 2mb */, null, false, false, null, RollingInterval.Infinite, true, 5)
                .CreateLogger();
            // Wraps the static Log.Logger configured above, so loggers created from this provider
            // write to the same file and stream.
            _loggerProvider = new SerilogLoggerProvider(null, false);
            _logger = _loggerProvider.CreateLogger("CyviNor");

            _logger.LogInformation("{AssemblyName} Version: {AppVersion} - {Now}", AssemblyName, Assembly.GetExecutingAssembly().GetName().Version, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff zzz"));
            _logger.LogInformation("Microsoft OS Version: {OSVersion}", DiagnosticsHelper.GetOperatingSystemVersion());
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            _appSettingsManager = AppSettingsManager.GetInstance(_loggerProvider.CreateLogger("AppSettingsManager"));
            // Current may be null if the constructor runs before the WPF application object is
            // registered; the shutdown mode is then left at its default.
            if (Current != null)
            {
                Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            }
            // Fire-and-forget: the task runs synchronously until its first await, and the
            // constructor continues without waiting for App Center to start.
            _ = ConfigureAppcenter();
        }

        public static string AssemblyName => Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// Keeps the last 100 log events, so a subscriber that attaches late, such as a log view,
        /// still receives recent history.
        /// </summary>
        public static ReplaySubject<LogEvent> LogSubject { get; } = new ReplaySubject<LogEvent>(100);

        /// <summary>
        /// For example, an assembly named X keeps its logs in %LocalAppData%\X\Logs\appLog.txt.
        /// </summary>
        public static string AppFilesFolder { get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AssemblyName); }
        public static string LogFilesFolder { get => Path.Combine(AppFilesFolder, "Logs"); }
        public static string LogFileName { get => "appLog.txt"; }

        internal static byte[] Entropy { get; } = System.Text.Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER");


        /// <summary>
        /// Built on first access and then reused, so the SDK and later readers see the same
        /// dictionary.
        /// </summary>
        private Dictionary<string, string[]> OpenVpnConfig
        {
            get => _openConfig ??= new Dictionary<string, string[]>() {
                {"client", null },
                {"dev", new string[] { "tun" } },
                {"proto", new string[] { "udp" } },
                {"nobind", new string[] { "" } },
                {"persist-key", new string[] { "" } },
                {"persist-tun", new string[] { "" } },
                {"auth-nocache", null },
                {"block-outside-dns", null },
                {"cipher", null },
                {"auth", null },
                {"comp-lzo", null },
                {"dev-node", new string[] { "WindscribeVPN" } },
                {"<ca>", new[]
                            {
                                "\"" + Path.Combine(Path.GetDirectoryName(AppContext.BaseDirectory ?? Process.GetCurrentProcess().MainModule.FileName), "OpenVPN", "ca.crt").Replace("\\", "\\\\") + "\""
                            }
                },
                {"tls-client", null },
                {"verb", new []{ "3" } },
                {"dev-type", new[]{ "tun"} },
                {"route-method", new[]{ "exe"} },
                {"fast-io",null },
                {"auth-retry", new [] {"nointeract"} }
            };
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The saved theme and language are applied before the shell is built: MainView reads
            // theme resources in its constructor. App.xaml merges the dark theme.
            var settings = _appSettingsManager.Settings;
            if (settings.Theme != ThemeColor.Dark)
            {
                // The dark theme dictionary merged by App.xaml is swapped for the one matching the
                // saved theme; the URI pattern is filled with the enum value's name.
                ResourceHelper.ReplaceResource(new Uri(string.Format(UILibResources.StyleDictionary_Pattern, ThemeColor.Dark)),
                    new Uri(string.Format(UILibResources.StyleDictionary_Pattern, settings.Theme)));
            }
            // An empty culture leaves the system culture in place; a name that is not a valid
            // culture makes the CultureInfo constructor throw.
            if (!string.IsNullOrEmpty(settings.Culture))
            {
                var culture = new CultureInfo(settings.Culture);
                // The culture is set in four places because resource lookups, formatting and the
                // localization extension each read their own setting.
                Strings.Culture = culture;
                CultureInfo.CurrentUICulture = culture;
                CultureInfo.CurrentCulture = culture;
                LocalizeDictionary.Instance.Culture = culture;
            }
            base.OnStartup(e);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The objects App builds itself are handed to the container as they are.
            containerRegistry.RegisterInstance<ILoggerProvider>(_loggerProvider);
            containerRegistry.RegisterInstance<AppSettingsManager>(_appSettingsManager);
            // The SDK is built here rather than in the constructor and is kept in a field so
            // Dispose can release it on exit.
            _sdk = SDKFactory.Create(_apiUrls, OpenVpnConfig);
            containerRegistry.RegisterInstance<ISDKInternal>(_sdk);

            // One shared instance each, so every screen sees the same lists and connection.
            containerRegistry.RegisterSingleton<LocationService>();
            // ConnectionService and NarratorService are shared singletons as well, so every screen
            // uses the same instance.
            containerRegistry.RegisterSingleton<ConnectionService>();
            containerRegistry.RegisterSingleton<NarratorService>();

            // The shell resolves these while it is built, before any module registers its types.
            containerRegistry.RegisterSingleton<MainView>();
            containerRegistry.RegisterSingleton<MainViewModel>();
            containerRegistry.RegisterSingleton<LoginView>();
            containerRegistry.RegisterSingleton<LoginViewModel>();

            containerRegistry.RegisterDialogWindow<DialogWindow>();
            // The name MainDialog is the key callers pass to the dialog service to open this view.
            containerRegistry.RegisterDialog<DialogView, DialogViewModel>("MainDialog");

            // The updater is built last: its UI factory resolves the dialog service and the event
            // aggregator from the container.
            _sparkleUpdater = new SparkleUpdater(_appSettingsManager.Settings.BetaOptIn ? SparkleBetaFeedURL : SparkleStableFeedURL,
                new Ed25519Checker(NetSparkleUpdater.Enums.SecurityMode.Unsafe), Assembly.GetExecutingAssembly().Location, new SparkleUIFactory())
            {
                LogWriter = new NetSparkleLoggerWrapper(_loggerProvider.CreateLogger("NetSparkle"))
            };
            // Registered as a singleton so other components can reach the same updater instance
            // that Dispose stops.
            containerRegistry.RegisterInstance(_sparkleUpdater);
        }

        protected override void InitializeShell(Window shell)
        {
            try
            {
                // A zero timeout makes this a non-blocking check: it succeeds only for the
                // instance that owns the mutex.
                if (_mutex.WaitOne(TimeSpan.Zero, true))
                {
                    base.InitializeShell(shell);
                }
                else
                {
                    // A second instance broadcasts the WMSHOWME message to top-level windows so
                    // the running instance can bring itself forward, then shuts down without
                    // showing a shell.
                    NativeMethods.PostMessage((IntPtr)0xFFFF, NativeMethods.WMSHOWME, IntPtr.Zero, IntPtr.Zero);
                    Application.Current?.Shutdown();
                }
            }
            catch { }
        }

        /// <summary>
        /// Creates the top level window for this <see cref="PrismApplication"/>.
        /// </summary>
        /// <returns>The top level <see cref="Window"/> for this <see cref="PrismApplication"/>.</returns>
        protected override Window CreateShell()
        {
            // ShellView is resolved from the container, so its constructor dependencies are
            // injected from the registrations made in RegisterTypes.
            return Container.Resolve<ShellView>();
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);
            // Modules are added in this order; each registers its own views and types after the
            // shell-level registrations above.
            moduleCatalog.AddModule<LoginModule>();
            moduleCatalog.AddModule<MainModule>();
            moduleCatalog.AddModule<HomeModule>();
            moduleCatalog.AddModule<LocationsModule>();
            moduleCatalog.AddModule<SettingsModule>();
            moduleCatalog.AddModule<InfoModule>();
            moduleCatalog.AddModule<AccountModule>();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Resources are released before the base class finishes its exit handling.
            ExitApplication();
            base.OnExit(e);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated calls harmless; the exit path and the unhandled-exception path can
            // both reach this method.
            if (_disposed)
            {
                return;
            }
            try
            {
                if (disposing)
                {
                    if (_sdk != null && !_sdk.IsDisposed)
                    {
                        _sdk.Dispose();
                    }
                    if (_sparkleUpdater is not null)
                    {
                        // The stop runs on a worker thread and is given at most two seconds; the
                        // updater is disposed even if its loop has not ended by then.
                        _ = Task.Run(StopSparkleUpdater).Wait(TimeSpan.FromSeconds(2));
                        _sparkleUpdater.Dispose();
                    }
                }
            }
            catch
            { }
            // Set even when disposal threw, so a failed cleanup is not attempted again.
            _disposed = true;
        }

        private void StopSparkleUpdater()
        {
            // Any running download is cancelled first; the loop is then asked to stop and polled
            // every 10 ms until it reports that it has ended.
            _sparkleUpdater.CancelFileDownload();
            if (_sparkleUpdater.IsUpdateLoopRunning)
            {
                _sparkleUpdater.StopLoop();
                while (_sparkleUpdater.IsUpdateLoopRunning)
                {
                    Thread.Sleep(10);
                }
            }
        }

        private async Task ConfigureAppcenter()
        {
            try
            {
                // The user id is a SHA-256 hex hash of the machine name, motherboard serial,
                // system drive serial and system UUID; if reading any of them throws, no user id
                // is set.
                AppCenter.SetUserId(new DeviceIdBuilder().AddMachineName().AddMotherboardSerialNumber()
                    .AddSystemDriveSerialNumber()
                    .AddSystemUUID()
                    .UseFormatter(new HashDeviceIdFormatter(SHA256.Create, new HexByteArrayEncoder())).ToString());
            }
            catch
            {
            }
            // Confirmation is answered at once with AlwaysSend, so crash reports are sent without
            // prompting the user.
            Crashes.ShouldAwaitUserConfirmation = () =>
            {
                Crashes.NotifyUserConfirmation(UserConfirmation.AlwaysSend);
                return true;
            };
            Crashes.ShouldProcessErrorReport = (report) => {
                return true;
            };
            // Each crash report gets the diagnostic text built by GetAppCenterAttachments.
            Crashes.GetErrorAttachments = GetAppCenterAttachments;
            // The settings are applied before AppCenter.Start, so analytics and crash reporting
            // start in the state the user chose.
            await Analytics.SetEnabledAsync(_appSettingsManager.Settings.IsAnalyticsEnabled);
            await Crashes.SetEnabledAsync(_appSettingsManager.Settings.IsCrashReportEnabled);
            AppCenter.Start("APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
            _logger.LogInformation("Appcenter has been configured.");
        }

        private void ExitApplication()
        {
            if (_isTerminating)
            {
                return;
            }
            // Dispose has its own guard; this flag additionally blocks a nested call to this
            // method while the first one is still running.
            _isTerminating = true;
            Dispose();
            _isTerminating = false;
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception goes to App Center before anything else, so the report is made even if
            // the logging below fails.
            Crashes.TrackError((Exception)e.ExceptionObject);
            // Returns early when the thrown object is not an Exception.
            if (!((e.ExceptionObject as Exception)?.Demystify() is Exception demystifiedException))
            {
                return;
            }
            _logger.LogCritical(demystifiedException, "Unhandled exception");
            // The current settings are written to the log to help explain the crash.
            _logger.LogInformation(_appSettingsManager?.SettingsDataString);
            _logger.LogInformation("IsTerminating: {IsTerminating}", e.IsTerminating);
            if (Debugger.IsAttached)
            {
                // With a debugger attached the exception is rethrown so the debugger stops on it
                // instead of the process continuing into cleanup.
                throw demystifiedException;
            }
            // Releases the SDK and the updater before the runtime terminates the process.
            Dispose();
        }

        private IEnumerable<ErrorAttachmentLog> GetAppCenterAttachments(ErrorReport report)
        {
            // Always one plain-text attachment, holding the OS version, the settings data and the
            // antivirus, anti-spyware and firewall details, one per line.
            List<ErrorAttachmentLog> attachments = new List<ErrorAttachmentLog>();
            var text = new System.Text.StringBuilder();
            text.AppendLine("OS Version: " + DiagnosticsHelper.GetOperatingSystemVersion());
            text.AppendLine(_appSettingsManager.SettingsDataString);
            text.AppendLine(DiagnosticsHelper.GetAntivirusInfo());
            text.AppendLine(DiagnosticsHelper.GetAntiSpywareProductInfo());
            text.AppendLine(DiagnosticsHelper.GetFirewallInfo());
            attachments.Add(ErrorAttachmentLog.AttachmentWithText(text.ToString(), "Diagnostic Info.txt"));           
            return attachments;
        }


    }
}
