/*
 * Runs the bootstrapper's silent installer and main view model against an in-process engine, where
 * each test sets the package states, variables and plan and apply statuses. NewEngine fills in the
 * variables the installer reads. RunSilent starts that engine with /noui, runs SilentInstaller.Run
 * on a worker task and returns its exit code. Tests then check that exit code, the
 * InstallationStatus text and the MainPackage state the engine ends with. The static constructor
 * moves the environment folders to a temporary root once, before the first test touches them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Bootstrapper;
using Bootstrapper.Installer;
using Bootstrapper.Properties;
using BurnEngine;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace Bootstrapper.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// Bundle path the installer receives through WixBundleOriginalSource; the
        /// payload-resolution test replaces it with a real folder.
        /// </summary>
        private const string OriginalSource = "/media/setup/Setup.exe";

        /// <summary>
        /// A static constructor runs once, before the class is first used, so every test here sees
        /// the same redirected folders.
        /// </summary>
        static InstallerTests()
        {
            // The installer reads Program Files and deletes below LocalApplicationData: both go to a temporary folder.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bootstrapper-tests-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable("ProgramFiles", Path.Combine(root, "Program Files"));
            // On Unix, .NET resolves LocalApplicationData from XDG_DATA_HOME, so the app-data
            // folders the uninstall tests create and check end up under the temporary root.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
        }

        /// <summary>
        /// MainPackage starts in the given state. APP_NAME and EXE_NAME carry a fresh GUID, so the
        /// app-data folder each test builds from APP_NAME belongs to that test alone.
        /// </summary>
        private static StandInEngine NewEngine(PackageState mainPackage = PackageState.Absent)
        {
            var engine = new StandInEngine();
            var unique = Guid.NewGuid().ToString("N");
            engine.Packages["MainPackage"] = mainPackage;
            engine.Variables["APP_FOLDER"] = "TestApp";
            engine.Variables["APP_NAME"] = "TestApp-" + unique;
            engine.Variables["EXE_NAME"] = "no-app-" + unique + ".exe";
            engine.Variables["MANUFACTURER"] = "TestMaker";
            engine.Variables["APP_VERSION"] = "1.0.0";
            engine.Variables["WixBundleOriginalSource"] = OriginalSource;
            return engine;
        }

        /// <summary>
        /// The engine starts with the given action and relation and the /noui command line. The
        /// SilentInstaller wrapping it is handed back through installer, and the return value is
        /// Run's exit code.
        /// </summary>
        private static int RunSilent(StandInEngine engine, LaunchAction action, out SilentInstaller installer, RelationType relation = RelationType.None)
        {
            var silent = installer = new SilentInstaller(engine.Start(action, relation, "/noui"));
            // Run goes onto the thread pool so the wait below can time out; called inline it would
            // block the test thread for as long as the engine took.
            var run = Task.Run(silent.Run);

            // A callback that never comes fails the test instead of hanging it.
            Assert.True(run.Wait(TimeSpan.FromSeconds(10)), "The silent run did not finish.");
            // Read only after Wait returned true, so it does not block; a run that threw surfaces
            // here as an AggregateException.
            return run.Result;
        }

        [Fact]
        public void SilentInstallSucceedsWithExitCodeZero()
        {
            var engine = NewEngine();

            // Installing from Absent: the engine marks MainPackage Present, and the installer
            // returns 0 with the success text.
            Assert.Equal(0, RunSilent(engine, LaunchAction.Install, out var installer));
            Assert.Equal(Strings.SuccessfullyInstalled, installer.InstallationStatus);
            Assert.Equal(PackageState.Present, engine.Packages["MainPackage"]);
        }

        [Fact]
        public void SilentUninstallRemovesThePackageWithExitCodeZero()
        {
            // Starts Present so the uninstall has something to remove.
            var engine = NewEngine(PackageState.Present);

            Assert.Equal(0, RunSilent(engine, LaunchAction.Uninstall, out var installer));
            Assert.Equal(Strings.SuccessfullyUninstalled, installer.InstallationStatus);
            Assert.Equal(PackageState.Absent, engine.Packages["MainPackage"]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WindowUninstallDeletesTheAppDataFolderOnlyWhenRemovingAllSettings(bool removeAllAppSettings)
        {
            // The folder is named after this engine's unique APP_NAME under the redirected
            // LocalApplicationData, so it exists before the uninstall runs.
            var engine = NewEngine(PackageState.Present);
            var appData = Directory.CreateDirectory(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), engine.Variables["APP_NAME"])).FullName;
            // With no command line the window path handles the uninstall instead of
            // SilentInstaller, and RemoveAllAppSettings decides the folder's fate.
            var viewModel = new MainViewModel(engine.Start(LaunchAction.Uninstall, RelationType.None, null)) { RemoveAllAppSettings = removeAllAppSettings };

            viewModel.UninstallExecute();

            // The folder survives exactly when settings are kept: true deletes it, false leaves
            // it.
            Assert.Equal(!removeAllAppSettings, Directory.Exists(appData));
        }

        [Theory]
        [InlineData(unchecked((int)0x80004005), 0)]
        [InlineData(0, unchecked((int)0x80070643))]
        public void FailedPlanOrApplyReportsOperationFailed(int planStatus, int applyStatus)
        {
            // Each case fails one phase with a nonzero status and leaves the other at 0, so both
            // the plan and the apply failure paths are covered.
            var engine = NewEngine();
            engine.PlanStatus = planStatus;
            engine.ApplyStatus = applyStatus;

            // Either failure gives a nonzero exit code and the OperationFailed text.
            Assert.NotEqual(0, RunSilent(engine, LaunchAction.Install, out var installer));
            Assert.Equal(Strings.OperationFailed, installer.InstallationStatus);
        }

        [Fact]
        public void RestartIsReportedAsRestartMachine()
        {
            var engine = NewEngine();
            // An apply that asks for a restart must be reported as RestartMachine rather than as a
            // plain success.
            engine.ApplyRestart = ApplyRestart.RestartRequired;

            // Only the status text is checked here, not the exit code.
            RunSilent(engine, LaunchAction.Install, out var installer);
            Assert.Equal(Strings.RestartMachine, installer.InstallationStatus);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(unchecked((int)0x80070643))]
        public void UpgradeUninstallKeepsUserSettingsAndQuitsWithTheApplyStatus(int applyStatus)
        {
            // Uninstall as part of an upgrade: the exit code must equal applyStatus in both the
            // success and the failure case.
            var engine = NewEngine(PackageState.Present);
            engine.ApplyStatus = applyStatus;
            // A folder below this app's data directory, which an upgrade uninstall has to leave in
            // place.
            var mapCache = Directory.CreateDirectory(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), engine.Variables["APP_NAME"], "MapCache")).FullName;

            Assert.Equal(applyStatus, RunSilent(engine, LaunchAction.Uninstall, out _, RelationType.Upgrade));
            // After a failed apply the engine leaves MainPackage Present; after a successful one
            // it is Absent.
            Assert.Equal(applyStatus == 0 ? PackageState.Absent : PackageState.Present, engine.Packages["MainPackage"]);
            Assert.True(Directory.Exists(mapCache));
            // The engine quits once the uninstall is applied, with its status, not 0 straight after planning.
            Assert.Equal(applyStatus, engine.WaitForExit());
        }

        [Theory]
        [InlineData("https://downloads.example.invalid/MainPackage.msi", true, Result.Download, false)]
        [InlineData(null, true, Result.Retry, true)]
        [InlineData(null, false, Result.None, false)]
        public void MissingPayloadIsDownloadedOrRetriedBesideTheBundle(string downloadSource, bool besideBundle, Result expected, bool setsLocalSource)
        {
            var engine = NewEngine();
            // Separate folder for the bundle; the payload file exists there only when besideBundle
            // is true.
            var bundleFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bundle-" + Guid.NewGuid().ToString("N"))).FullName;
            var payload = Path.Combine(bundleFolder, "MainPackage.msi");
            if (besideBundle)
            {
                File.WriteAllText(payload, string.Empty);
            }
            // The expected local source is a file beside this Setup.exe, so
            // WixBundleOriginalSource points the lookup at bundleFolder.
            engine.Variables["WixBundleOriginalSource"] = Path.Combine(bundleFolder, "Setup.exe");
            var application = engine.Start(LaunchAction.Install, RelationType.None, "/noui");
            // Created only for its effect on the application; the instance itself is not kept.
            new SilentInstaller(application);

            // Calls the resolve-source callback directly, as the engine would for a payload not
            // found at its recorded path.
            var result = ((IBootstrapperApplication)application).OnResolveSource("MainPackage", "MainPayload", "/missing/MainPackage.msi", downloadSource);

            Assert.Equal(expected, result);
            // LocalSources is keyed "package/payload". A payload found beside the bundle is set
            // there and the answer is Retry. A download URL gives Download without a local source,
            // and neither gives None.
            Assert.Equal(setsLocalSource ? payload : null, engine.LocalSources.GetValueOrDefault("MainPackage/MainPayload"));
        }

        [Theory]
        [InlineData("/NOUI", true)]
        [InlineData("/quiet", false)]
        public void NoUiInAnyCaseIsTheSilentFlag(string flag, bool silent)
        {
            // The flag sits in second place, so every argument is checked, and case is ignored:
            // "/NOUI" counts, "/quiet" does not.
            Assert.Equal(silent, InstallerBase.HasSilentFlag(new[] { "-log", flag }));
        }

        [Fact]
        public void ActionStartSetsCurrentActionNameAndShortDataIsSafe()
        {
            // No command line, so the window view model receives the messages.
            var application = NewEngine().Start(LaunchAction.Install, RelationType.None, null);
            var viewModel = new MainViewModel(application);
            // Callbacks go through the interface, the way the engine calls them.
            IBootstrapperApplication burn = application;

            // With a single data field there is no description, so CurrentActionName stays null
            // instead of reading past the array's end.
            burn.OnExecuteMsiMessage("MainPackage", InstallMessage.ActionStart, 0, "Action 12:00:00: InstallFiles.", 1, new[] { "InstallFiles" }, 0);
            Assert.Null(viewModel.CurrentActionName);

            // With two fields, the second one (the description) becomes the action name.
            burn.OnExecuteMsiMessage("MainPackage", InstallMessage.ActionStart, 0, "Action 12:00:00: InstallFiles. Copying new files", 2, new[] { "InstallFiles", "Copying new files" }, 0);
            Assert.Equal("Copying new files", viewModel.CurrentActionName);
        }
    }
}
