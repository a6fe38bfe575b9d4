// Stand-in for NetSparkleUpdater: the updater; reads the appcast, compares versions, runs the check loop, shows the app's UI, downloads and starts the installer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.Configurations;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater
{
    /// <summary>
    /// Checks the appcast at <see cref="AppCastUrl"/> (http(s) URL, file:// URL or file path) against the
    /// version of the reference assembly. UI calls are posted to the SynchronizationContext current when
    /// the updater was built, so build it on the UI thread. It contacts no address but the feed it is
    /// given and the download link the feed names. The environment variable NETSPARKLE_APPCAST_FILE,
    /// when set, names a feed that is read instead of the one given (see appcast.xml beside this file).
    /// </summary>
    public class SparkleUpdater : IDisposable
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly SynchronizationContext _syncContext;
        private readonly string _referenceAssembly;
        private IUIFactory _uiFactory;
        private CancellationTokenSource _loopCancellation;
        private CancellationTokenSource _downloadCancellation;
        private volatile bool _isLoopRunning;
        private IUpdateAvailable _updateAvailableWindow;

        /// <param name="referenceAssembly">Path of the assembly whose version is the installed one; the entry assembly when omitted.</param>
        /// <param name="signatureVerifier">Accepted; the stand-in checks no signatures.</param>
        public SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier, string referenceAssembly = null, IUIFactory factory = null)
        {
            AppCastUrl = appcastUrl;
            _syncContext = SynchronizationContext.Current;
            _referenceAssembly = string.IsNullOrEmpty(referenceAssembly) ? Assembly.GetEntryAssembly()?.Location : referenceAssembly;
            string product = string.IsNullOrEmpty(_referenceAssembly) ? "NetSparkleUpdater" : Path.GetFileNameWithoutExtension(_referenceAssembly);
            Configuration = new JSONConfiguration(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), product, "updater.json"));
            UIFactory = factory;
        }

        public event UpdateCheckStarted UpdateCheckStarted;
        public event UpdateCheckFinished UpdateCheckFinished;

        public string AppCastUrl { get; set; }
        public Configuration Configuration { get; }
        public ILogger LogWriter { get; set; }
        public bool IsUpdateLoopRunning => _isLoopRunning;

        /// <summary>Setting the factory calls its Init.</summary>
        public IUIFactory UIFactory
        {
            get => _uiFactory;
            set
            {
                _uiFactory = value;
                _uiFactory?.Init(this);
            }
        }

        /// <summary>
        /// Checks in the background every <paramref name="checkFrequency"/> and shows the update window when
        /// a release is found. The first check runs at once when <paramref name="doInitialCheck"/> is set; the
        /// stand-in keeps no last check time, so <paramref name="forceInitialCheck"/> changes nothing.
        /// Raises no check events. Does nothing while a loop already runs.
        /// </summary>
        public void StartLoop(bool doInitialCheck, bool forceInitialCheck, TimeSpan checkFrequency)
        {
            if (_isLoopRunning)
            {
                return;
            }
            _isLoopRunning = true;
            CancellationTokenSource cancellation = _loopCancellation = new CancellationTokenSource();
            bool check = doInitialCheck;
            Task.Run(async () =>
            {
                try
                {
                    while (!cancellation.IsCancellationRequested)
                    {
                        if (check)
                        {
                            UpdateInfo info = await GetUpdateStatus(false, cancellation.Token);
                            if (info.Status == UpdateStatus.UpdateAvailable && !cancellation.IsCancellationRequested)
                            {
                                RunOnUIThread(() => ShowUpdateNeededUI(info.Updates));
                            }
                        }
                        check = true;
                        await Task.Delay(checkFrequency, cancellation.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    _isLoopRunning = false;
                }
            });
        }

        /// <summary>Asks the loop to end; <see cref="IsUpdateLoopRunning"/> turns false once it has.</summary>
        public void StopLoop()
        {
            _loopCancellation?.Cancel();
        }

        /// <summary>Checks with no UI; raises the check events.</summary>
        public async Task<UpdateInfo> CheckForUpdatesQuietly(bool ignoreSkippedVersions = false)
        {
            UpdateCheckStarted?.Invoke(this);
            UpdateInfo info = await GetUpdateStatus(ignoreSkippedVersions, CancellationToken.None);
            UpdateCheckFinished?.Invoke(this, info.Status);
            return info;
        }

        /// <summary>
        /// Shows the checking window while it checks, then posts the result UI (update window, up to date,
        /// skipped, or cannot read the appcast) unless the user closed the checking window meanwhile.
        /// Raises UpdateCheckStarted first and UpdateCheckFinished last. Call it on the UI thread.
        /// </summary>
        public async Task<UpdateInfo> CheckForUpdatesAtUserRequest(bool ignoreSkippedVersions = false)
        {
            UpdateCheckStarted?.Invoke(this);
            bool cancelled = false;
            EventHandler closing = (sender, e) => cancelled = true;
            ICheckingForUpdates checkingWindow = UIFactory?.ShowCheckingForUpdates(this);
            if (checkingWindow != null)
            {
                checkingWindow.UpdatesUIClosing += closing;
                checkingWindow.Show();
                await Task.Delay(250);
            }
            UpdateInfo info = await GetUpdateStatus(ignoreSkippedVersions, CancellationToken.None);
            if (checkingWindow != null)
            {
                checkingWindow.UpdatesUIClosing -= closing;
                checkingWindow.Close();
            }
            if (!cancelled && UIFactory != null)
            {
                switch (info.Status)
                {
                    case UpdateStatus.UpdateAvailable:
                        RunOnUIThread(() => ShowUpdateNeededUI(info.Updates));
                        break;
                    case UpdateStatus.UpdateNotAvailable:
                        RunOnUIThread(() => UIFactory.ShowVersionIsUpToDate(this));
                        break;
                    case UpdateStatus.UserSkipped:
                        RunOnUIThread(() => UIFactory.ShowVersionIsSkippedByUserRequest(this));
                        break;
                    default:
                        RunOnUIThread(() => UIFactory.ShowCannotDownloadAppcast(this, AppCastUrl));
                        break;
                }
            }
            UpdateCheckFinished?.Invoke(this, info.Status);
            return info;
        }

        /// <summary>Stops a running download; does nothing when none runs.</summary>
        public void CancelFileDownload()
        {
            _downloadCancellation?.Cancel();
        }

        public void Dispose()
        {
            StopLoop();
            CancelFileDownload();
        }

        /// <summary>
        /// Reads the appcast and keeps the releases newer than the installed version. Unless
        /// <paramref name="ignoreSkippedVersions"/> is set, releases up to the skipped version are dropped,
        /// and if that leaves none the status is UserSkipped.
        /// </summary>
        private async Task<UpdateInfo> GetUpdateStatus(bool ignoreSkippedVersions, CancellationToken token)
        {
            try
            {
                Uri appCastUri = ToUri(Environment.GetEnvironmentVariable("NETSPARKLE_APPCAST_FILE") ?? AppCastUrl);
                string xml = appCastUri.IsFile
                    ? await File.ReadAllTextAsync(appCastUri.LocalPath, token)
                    : await _httpClient.GetStringAsync(appCastUri, token);
                Version installed = Normalize(File.Exists(_referenceAssembly) ? AssemblyName.GetAssemblyName(_referenceAssembly).Version : Assembly.GetEntryAssembly()?.GetName().Version);
                List<AppCastItem> updates = XMLAppCast.Parse(xml, appCastUri, installed.ToString())
                    .Where(i => Normalize(Version.Parse(i.Version)) > installed).ToList();
                LogWriter?.PrintMessage("Appcast {0}: installed {1}, {2} newer release(s)", AppCastUrl, installed, updates.Count);
                if (updates.Count == 0)
                {
                    return new UpdateInfo(UpdateStatus.UpdateNotAvailable, updates);
                }
                if (!ignoreSkippedVersions && Version.TryParse(Configuration.LastVersionSkipped, out Version skipped))
                {
                    updates = updates.Where(i => Normalize(Version.Parse(i.Version)) > Normalize(skipped)).ToList();
                    if (updates.Count == 0)
                    {
                        return new UpdateInfo(UpdateStatus.UserSkipped, updates);
                    }
                }
                return new UpdateInfo(UpdateStatus.UpdateAvailable, updates);
            }
            catch (Exception e)
            {
                LogWriter?.PrintMessage("Could not read the appcast {0}: {1}", AppCastUrl, e.Message);
                return new UpdateInfo(UpdateStatus.CouldNotDetermine, new List<AppCastItem>());
            }
        }

        /// <summary>Shows one update window at a time; while one is open it is brought to the front instead.</summary>
        private void ShowUpdateNeededUI(List<AppCastItem> updates)
        {
            if (_updateAvailableWindow != null)
            {
                _updateAvailableWindow.BringToFront();
                return;
            }
            if (UIFactory == null)
            {
                return;
            }
            IUpdateAvailable window = _updateAvailableWindow = UIFactory.CreateUpdateAvailableWindow(this, updates);
            if (UIFactory.HideReleaseNotes)
            {
                window.HideReleaseNotes();
            }
            if (UIFactory.HideSkipButton)
            {
                window.HideSkipButton();
            }
            if (UIFactory.HideRemindMeLaterButton)
            {
                window.HideRemindMeLaterButton();
            }
            window.UserResponded += OnUserResponded;
            try
            {
                window.Show(true);
            }
            finally
            {
                // The app's window is modal, so it is closed by now.
                _updateAvailableWindow = null;
            }
        }

        /// <summary>Skip saves the version to skip; install downloads; remind later waits for the next check.</summary>
        private void OnUserResponded(object sender, UpdateResponseEventArgs e)
        {
            LogWriter?.PrintMessage("User response to {0}: {1}", e.UpdateItem?.Version, e.Result);
            if (e.Result == UpdateAvailableResult.SkipUpdate)
            {
                Configuration.SetVersionToSkip(e.UpdateItem.Version);
            }
            else if (e.Result == UpdateAvailableResult.InstallUpdate)
            {
                _ = DownloadAndInstall(e.UpdateItem);
            }
        }

        /// <summary>
        /// Downloads the release into the temp folder, reporting progress to the app's download window;
        /// when the user then asks to install, starts the installer and calls the factory's Shutdown.
        /// </summary>
        private async Task DownloadAndInstall(AppCastItem item)
        {
            CancelFileDownload();
            CancellationTokenSource cancellation = _downloadCancellation = new CancellationTokenSource();
            IDownloadProgress window = UIFactory.CreateProgressWindow(this, item);
            string path = null;
            bool closed = false;
            window.DownloadProcessCompleted += (sender, args) =>
            {
                closed = true;
                window.Close();
                if (args.ShouldInstall)
                {
                    Install(path);
                }
                else
                {
                    cancellation.Cancel();
                }
            };
            RunOnUIThread(() => window.Show(true));
            try
            {
                Uri source = new Uri(item.DownloadLink);
                string name = Path.GetFileName(source.LocalPath);
                path = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(name) ? "update" : name);
                await Download(source, path, window, cancellation.Token);
                LogWriter?.PrintMessage("Downloaded {0} to {1}", item.DownloadLink, path);
                RunOnUIThread(window.FinishedDownloadingFile);
            }
            catch (Exception e)
            {
                LogWriter?.PrintMessage("Download of {0} failed: {1}", item.DownloadLink, e.Message);
                RunOnUIThread(() =>
                {
                    if (!closed)
                    {
                        window.Close();
                    }
                    if (!cancellation.IsCancellationRequested)
                    {
                        UIFactory.ShowDownloadErrorMessage(this, e.Message, AppCastUrl);
                    }
                });
            }
        }

        private async Task Download(Uri source, string path, IDownloadProgress window, CancellationToken token)
        {
            HttpResponseMessage response = null;
            Stream input;
            long total;
            if (source.IsFile)
            {
                input = File.OpenRead(source.LocalPath);
                total = input.Length;
            }
            else
            {
                response = await _httpClient.GetAsync(source, HttpCompletionOption.ResponseHeadersRead, token);
                response.EnsureSuccessStatusCode();
                total = response.Content.Headers.ContentLength ?? -1;
                input = await response.Content.ReadAsStreamAsync(token);
            }
            using (response)
            using (input)
            using (FileStream output = File.Create(path))
            {
                byte[] buffer = new byte[81920];
                long received = 0;
                int read, lastPercent = -1;
                while ((read = await input.ReadAsync(buffer, token)) > 0)
                {
                    await output.WriteAsync(buffer.AsMemory(0, read), token);
                    received += read;
                    int percent = total > 0 ? (int)(received * 100 / total) : 0;
                    if (total <= 0 || percent != lastPercent)
                    {
                        lastPercent = percent;
                        ItemDownloadProgressEventArgs args = new ItemDownloadProgressEventArgs(percent);
                        RunOnUIThread(() => window.OnDownloadProgressChanged(this, args));
                    }
                }
            }
        }

        /// <summary>Runs an .exe, or an .msi through msiexec; any other file gets the unknown-format message.</summary>
        private void Install(string path)
        {
            string extension = Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
            ProcessStartInfo start = extension == ".exe" ? new ProcessStartInfo(path)
                : extension == ".msi" ? new ProcessStartInfo("msiexec", $"/i \"{path}\"")
                : null;
            if (start == null)
            {
                UIFactory.ShowUnknownInstallerFormatMessage(this, Path.GetFileName(path));
                return;
            }
            try
            {
                start.UseShellExecute = true;
                Process.Start(start);
                LogWriter?.PrintMessage("Started installer {0}", path);
                UIFactory.Shutdown(this);
            }
            catch (Exception e)
            {
                LogWriter?.PrintMessage("Could not start installer {0}: {1}", path, e.Message);
                UIFactory.ShowDownloadErrorMessage(this, e.Message, AppCastUrl);
            }
        }

        private void RunOnUIThread(Action action)
        {
            if (_syncContext == null)
            {
                action();
            }
            else
            {
                _syncContext.Post(_ => action(), null);
            }
        }

        private static Uri ToUri(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri : new Uri(Path.GetFullPath(url));
        }

        /// <summary>Missing parts count as 0, so 1.2 equals 1.2.0.0.</summary>
        private static Version Normalize(Version version)
        {
            version ??= new Version(0, 0);
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }
    }
}
