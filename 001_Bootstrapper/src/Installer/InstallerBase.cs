/*
 * Drives the install and uninstall of a WiX Burn bundle. The constructor sets the install folder,
 * hooks the engine's events and starts detection; InstallExecute or UninstallExecute then ask the
 * engine to plan. OnPlanComplete applies the plan, and OnApplyComplete and the error handlers turn
 * the outcome into InstallationStatus and LogFileCreated, which subclasses can override and read.
 * Engine string variables such as APP_NAME, EXE_NAME and APP_FOLDER supply every path and name,
 * and InstallDir and InstallerCommand write their values back into engine variables. Before
 * planning, both paths stop other instances of the app, and uninstall also clears per-user data
 * and registry settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Bootstrapper.Properties;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

namespace Bootstrapper.Installer
{
    /// <summary>
    /// Base installer that is using WiX Bootstrapper
    /// </summary>
    public abstract class InstallerBase
    {
        /// <summary>
        /// Command-line argument that HasSilentFlag looks for, compared without regard to case.
        /// </summary>
        private const string SILENT_FLAG = "/noui";

        /// <summary>
        /// Backing fields; their property setters also copy each value into an engine variable.
        /// </summary>
        private string _installDir;
        private string _installerCommand;

        public InstallerBase(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;

            var programFiles = Environment.GetEnvironmentVariable("ProgramFiles");
		    // The ProgramFiles environment variable joined with APP_FOLDER; for example,
		    // C:\Program Files and X give C:\Program Files\X. Assigning through the property
		    // rather than the field also sets INSTALL_LOCATION.
		    InstallDir = Path.Combine(programFiles, Bootstrapper.Engine.StringVariables["APP_FOLDER"]);

            // Handlers are attached before Detect so the events it raises reach them.
            Bootstrapper.Error += OnError;
            Bootstrapper.ApplyComplete += OnApplyComplete;
            Bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            Bootstrapper.PlanComplete += OnPlanComplete;
            Bootstrapper.ExecuteProgress += OnExecuteProgress;
            Bootstrapper.ExecuteMsiMessage += OnExecuteMsiMessage;
            Bootstrapper.ExecutePackageBegin += OnExecutePackageBegin;
            Bootstrapper.ResolveSource += OnResolveSource;

            // Starts detection, whose per-package results arrive in OnDetectPackageComplete.
            Bootstrapper.Engine.Detect();
        }

        #region Event Handlers

        /// <summary>
        /// Runs when the engine can't find a payload at its expected path. A missing file that has
        /// a download URL is handed to the engine to download. A file that does exist leaves the
        /// result unchanged.
        /// </summary>
        protected virtual void OnResolveSource(object sender, ResolveSourceEventArgs e)
        {
            if (File.Exists(e.LocalSource) == false)
            {
                if (!string.IsNullOrEmpty(e.DownloadSource))
                {
                    e.Result = Result.Download;
                    return;
                }

                // Points the payload at its file name in the folder of the bundle's original launch
                // location (WixBundleOriginalSource is the bundle file itself) and asks the engine to
                // retry the lookup there. A file missing there too is left to the engine's default
                // result, as a retry would ask again without end.
                var originalSource = Bootstrapper.Engine.StringVariables["WixBundleOriginalSource"];
                var localSource = Path.Combine(Path.GetDirectoryName(originalSource), Path.GetFileName(e.LocalSource));
                if (File.Exists(localSource))
                {
                    LogInfo($"Setting local source for {e.PackageOrContainerId} to '{localSource}' (WixBundleOriginalSource)");
                    Bootstrapper.Engine.SetLocalSource(e.PackageOrContainerId, e.PayloadId, localSource);

                    LogInfo($"Retry to resolve source for {e.PackageOrContainerId}");
                    e.Result = Result.Retry;
                }
            }
        }

        /// <summary>
        /// Sets the action text from the Strings.Installing format, with the package id and 0 as
        /// arguments; MSI action-start messages may later replace it.
        /// </summary>
        protected virtual void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            CurrentActionName = string.Format(Strings.Installing, e.PackageId, 0);
        }

        /// <summary>
        /// Empty hook that subclasses can override to report progress.
        /// </summary>
        protected virtual void OnExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
        }

        /// <summary>
        /// For action-start messages with a non-blank second data field, that field becomes the
        /// action name; the Count &gt; 1 check guards the index. Every message, whatever its type,
        /// is logged with its fields joined by semicolons and its data by commas.
        /// </summary>
        protected virtual void OnExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            if (e.MessageType == InstallMessage.ActionStart && !string.IsNullOrWhiteSpace(e.Message) && e.Data.Count > 1 && !string.IsNullOrWhiteSpace(e.Data[1]))
            {
                CurrentActionName = e.Data[1];
            }

            LogInfo($"OnExecuteMsiMessage = {e.DisplayParameters};{e.Message};{e.MessageType};{e.PackageId};{e.Result};{string.Join(",", e.Data)}");
        }

        /// <summary>
        /// Any engine error marks the run failed and flags that a log exists to show the user.
        /// </summary>
        protected virtual void OnError(object sender, ErrorEventArgs e)
        {
            LogFileCreated = true;
            InstallationStatus = Strings.OperationFailed;
        }

        /// <summary>
        /// Checks outcomes in order. A required or started restart wins even over a failed status
        /// and clears LogFileCreated. Next, a negative status (a failed HRESULT) means failure.
        /// Otherwise _isInstalling picks the install or uninstall success text.
        /// </summary>
        protected virtual void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            if ((e.Restart == ApplyRestart.RestartRequired) || (e.Restart == ApplyRestart.RestartInitiated))
            {
                LogFileCreated = false;
                InstallationStatus = Strings.RestartMachine;
                return;
            }

            if (e.Status < 0)
            {
                LogFileCreated = true;
                InstallationStatus = Strings.OperationFailed;
                return;
            }

            InstallationStatus = _isInstalling ? Strings.SuccessfullyInstalled : Strings.SuccessfullyUninstalled;

            // The TLS 1.2 registry step runs only after a successful install, never after an
            // uninstall or a restart.
            if (_isInstalling)
            {
                EnableTls12IfNeeded();
            }
        }

        /// <summary>
        /// When this bundle is run as the uninstall step of an upgrade, the main package plans its
        /// own removal with no UI. Quit waits for the apply to complete and passes on its status.
        /// </summary>
        protected virtual void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // Matches any of the three main package ids. The Quit handler is added after
            // OnApplyComplete, so the status text is still set before the engine exits. Plan here
            // goes through OnPlanComplete to Apply, as in the interactive flow.
            if ((e.PackageId == "MainPackage64" || e.PackageId == "MainPackage" || e.PackageId == "MELVINIXMainPackage")
                && Bootstrapper.Command.Action == LaunchAction.Uninstall
                && Bootstrapper.Command.Relation == RelationType.Upgrade)
            {
                LogInfo("Invoking automatic plan for uninstall");
                Bootstrapper.ApplyComplete += (s, args) => Bootstrapper.Engine.Quit(args.Status);
                Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
            }
        }

        /// <summary>
        /// Applies the plan only on a non-negative status; IntPtr.Zero passes no parent window
        /// handle. A failed plan is reported the same way as an engine error.
        /// </summary>
        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                Bootstrapper.Engine.Apply(IntPtr.Zero);
            }
            else
            {
                LogFileCreated = true;
                InstallationStatus = Strings.OperationFailed;
            }
        }

        #endregion

        /// <summary>
        /// True when any argument equals /noui, ignoring case; for example, {"/NOUI"} gives true
        /// and an empty array gives false.
        /// </summary>
        public static bool HasSilentFlag(string[] flags) => flags.Any(flag => flag.Equals(SILENT_FLAG, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// _isInstalling is set first so that OnApplyComplete reports install success and runs the
        /// TLS step. Other instances are stopped and old diagnostics deleted before Plan starts the
        /// plan-apply chain through the handlers.
        /// </summary>
        public virtual void InstallExecute()
        {
            _isInstalling = true;

            KillRunningApp();
            RemoveOldLogs();

            CurrentActionName = Strings.InstallingProcess;

            Bootstrapper.Engine.Plan(LaunchAction.Install);
        }

        /// <summary>
        /// Each cleanup helper catches and logs its own failures. Exceptions reaching this catch
        /// therefore come from the steps outside those helpers' try blocks, such as reading engine
        /// variables or Plan; they are logged and rethrown.
        /// </summary>
        public virtual void UninstallExecute()
        {
            try
            {
                KillRunningApp();
                
                CurrentActionName = Strings.UninstallingProcess;

                Bootstrapper.Engine.Plan(LaunchAction.Uninstall);

                RemoveRegistryKeys();

                // Deleting the whole per-user app folder already covers its subfolders, so those
                // are removed one by one only when settings are kept.
                if (RemoveAllAppSettings)
                {
                    RemoveAppDataFolder();
                }
                else
                {
                    RemoveMapCache();
                    RemoveWireGuardFolder();
                }
            }
            catch (Exception e)
            {
                LogError(e, "Uninstall issue. Error occurred:");
                throw;
            }
        }

        /// <summary>
        /// Acts only on Windows version 6.1. It opens HKLM in the view matching the process bitness
        /// and sets the SCHANNEL TLS 1.2 client value DisabledByDefault to 0, which lets clients
        /// use TLS 1.2 by default. Any failure, such as lacking rights to write HKLM, is swallowed,
        /// so the status already set stays as it is.
        /// </summary>
        protected static void EnableTls12IfNeeded()
        {
            try 
            {
                string key = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS1.2\Client";

                var version = Environment.OSVersion.Version;

                bool isWin7 = version.Major == 6 && version.Minor == 1;

                if (isWin7)
                {
                    RegistryView regView = Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32;

                    using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView))
                    {
                        var tls12Key = hklm.OpenSubKey(key, true);
                        // OpenSubKey returns null when the key is absent; CreateSubKey then
                        // creates every missing level of the path.
                        if (tls12Key == null) tls12Key = hklm.CreateSubKey(key);

                        using (tls12Key)
                        {
                            tls12Key.SetValue("DisabledByDefault", 0, RegistryValueKind.DWord);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        protected void LogInfo(string message)
        {
            // Null-conditional calls make logging do nothing when there is no bootstrapper or
            // engine.
            Bootstrapper?.Engine?.Log(LogLevel.Verbose, message);
        }

        protected void LogError(Exception exception, string message)
        {
            // Appends the exception's full ToString text, stack trace included, after a colon.
            Bootstrapper?.Engine?.Log(LogLevel.Error, $"{message}:{exception}");
        }

        protected void LogError(string message)
        {
            Bootstrapper?.Engine?.Log(LogLevel.Error, message);
        }

        /// <summary>
        /// Ends every process whose name matches EXE_NAME without its extension, except the current
        /// process so the bootstrapper can't end itself. Each process gets up to 5 seconds to exit,
        /// and a failure on one is logged without stopping the rest.
        /// </summary>
        private void KillRunningApp()
        {
            var currentProcess = Process.GetCurrentProcess();
            var appName = Path.GetFileNameWithoutExtension(Bootstrapper.Engine.StringVariables["EXE_NAME"]);

            var processesToKill = Process.GetProcessesByName(appName).Where(p => p.Id != currentProcess.Id);
            foreach (var process in processesToKill)
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(5 * 1000);
                }
                catch (Exception exception)
                {
                    LogError(exception, $"Couldn't kill the running application {appName} ({process.Id}). Error occurred:");
                }
            }
        }

        /// <summary>
        /// Deletes the Diagnostics folder under the local app data folder for APP_NAME before
        /// install; errors are logged, not thrown.
        /// </summary>
        private void RemoveOldLogs()
        {
            var diagnosticsFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Bootstrapper.Engine.StringVariables["APP_NAME"],
                "Diagnostics"
            );

            try
            {
                if (Directory.Exists(diagnosticsFolder))
                {
                    Directory.Delete(diagnosticsFolder, true);
                }
            }
            catch (Exception exception)
            {
                LogError(exception, "Couldn't remove old diagnostic files. Error occurred:");
            }
        }

        /// <summary>
        /// Same delete-if-present-and-log pattern, for the MapCache subfolder.
        /// </summary>
        private void RemoveMapCache()
        {
            var folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Bootstrapper.Engine.StringVariables["APP_NAME"],
                "MapCache"
            );

            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception exception)
            {
                LogError(exception, "Couldn't remove map cache. Error occurred:");
            }
        }

        /// <summary>
        /// Same pattern as RemoveMapCache, for a sibling subfolder.
        /// </summary>
        private void RemoveWireGuardFolder()
        {
            var folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Bootstrapper.Engine.StringVariables["APP_NAME"],
                "WireGuard"
            );

            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception exception)
            {
                LogError(exception, "Couldn't remove WireGuard folder. Error occurred:");
            }
        }

        /// <summary>
        /// Removes the whole APP_NAME folder in local app data, which holds Diagnostics, MapCache
        /// and the other subfolder, so all per-user data goes.
        /// </summary>
        private void RemoveAppDataFolder()
        {
            var folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Bootstrapper.Engine.StringVariables["APP_NAME"]
            );

            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception exception)
            {
                LogError(exception, "Couldn't remove app data folder. Error occurred:");
            }
        }

        /// <summary>
        /// Deletes HKCU\SOFTWARE\&lt;MANUFACTURER&gt;\&lt;APP_NAME&gt; with all its subkeys. The
        /// true argument makes a missing key throw, and that exception is only logged.
        /// </summary>
        private void RemoveRegistryKeys()
        {
            var manufacturer = Bootstrapper.Engine.StringVariables["MANUFACTURER"];
            var appName = Bootstrapper.Engine.StringVariables["APP_NAME"];
            var registryKey = $@"SOFTWARE\{manufacturer}\{appName}";

            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(registryKey, true);
            }
            catch (Exception exception)
            {
                LogError(exception, $"Couldn't remove registry subkey {registryKey}. Error occurred:");
            }
        }

        /// <summary>
        /// Reads an engine string variable by name through the indexer.
        /// </summary>
        protected string GetString(string key) => Bootstrapper.Engine.StringVariables[key];

        /// <summary>
        /// Setting it also writes INSTALL_LOCATION for the engine; the constructor assigns it
        /// first.
        /// </summary>
        public virtual string InstallDir
        {
            get { return _installDir; }

            set
            {
                _installDir = value;
                Bootstrapper.Engine.StringVariables["INSTALL_LOCATION"] = value;
            }
        }

        /// <summary>
        /// Mirrors its value into INSTALLER_COMMAND in the same way.
        /// </summary>
        public string InstallerCommand
        {
            get { return _installerCommand; }

            set
            {
                _installerCommand = value;
                Bootstrapper.Engine.StringVariables["INSTALLER_COMMAND"] = value;
            }
        }

        public string AppVersion => Bootstrapper.Engine.StringVariables["APP_VERSION"];

        /// <summary>
        /// Status properties written by the handlers above; subclasses can override them to update
        /// their UI.
        /// </summary>
        public virtual string CurrentActionName { get; set; }

        public virtual bool LogFileCreated { get; set; }

        public virtual string InstallationStatus { get; set; }

        public virtual bool RemoveAllAppSettings { get; set; }

        protected BootstrapperApplication Bootstrapper { get; }

        /// <summary>
        /// Set only by InstallExecute; OnApplyComplete reads it to pick the success text and decide
        /// on the TLS step.
        /// </summary>
        protected bool _isInstalling;
    }
}
