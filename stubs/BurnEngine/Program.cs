// Stand-in for Burn, the WiX 3 bundle engine: runs the bundle's silent install, then its silent uninstall.
using System;
using System.IO;
using Bootstrapper.Installer;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnEngine
{
    internal static class Program
    {
        /// <summary>
        /// Burn starts SetupApplication.Run on an STA thread and Run reads the command line through
        /// shell32, neither of which exists here; so this does what Run does for "/noui": it runs
        /// the silent installer and passes its result to Quit.
        /// </summary>
        private static int Main()
        {
            // The Windows folders the installer uses, inside a temporary folder.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "burn-standin-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable("ProgramFiles", Path.Combine(root, "Program Files"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "LocalAppData"));

            const string mainPackage = "MainPackage";
            var exitCodes = 0;
            var state = PackageState.Absent;
            foreach (var action in new[] { LaunchAction.Install, LaunchAction.Uninstall })
            {
                var engine = new StandInEngine();
                engine.Packages[mainPackage] = state;
                engine.Variables["APP_FOLDER"] = "ExampleApp";
                engine.Variables["APP_NAME"] = "ExampleApp";
                engine.Variables["EXE_NAME"] = "ExampleApp.exe";
                engine.Variables["MANUFACTURER"] = "Example";
                engine.Variables["APP_VERSION"] = "1.0.0";
                engine.Variables["WixBundleOriginalSource"] = Path.Combine(root, "Setup.exe");
                engine.Variables["WixBundleLog"] = Path.Combine(root, "Setup.log");

                var application = engine.Start(action, RelationType.None, "/noui");
                var installer = new SilentInstaller(application);
                application.Engine.Quit(installer.Run());
                var exitCode = engine.WaitForExit();

                state = engine.Packages[mainPackage];
                Console.WriteLine($"{action}: {installer.InstallationStatus} (exit code {exitCode}, {mainPackage} {state}, install dir {installer.InstallDir})");
                exitCodes |= exitCode;
            }

            Console.WriteLine($"Engine log: {Path.Combine(root, "Setup.log")}");
            return exitCodes == 0 ? 0 : 1;
        }
    }
}
