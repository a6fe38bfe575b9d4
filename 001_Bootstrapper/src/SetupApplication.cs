using Bootstrapper.Installer;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(Bootstrapper.SetupApplication))]

namespace Bootstrapper
{
    /// <summary>
    /// The bootstrapper application that Burn's managed host creates from this assembly (see
    /// BootstrapperCore.config). Run is started by the host on its own UI thread.
    /// </summary>
    public class SetupApplication : BootstrapperApplication
    {
        /// <summary>
        /// "/noui" on the command line selects the silent installer, otherwise the window is shown.
        /// The installer's result becomes the bundle's exit code.
        /// </summary>
        protected override void Run()
        {
            IInstaller installer = InstallerBase.HasSilentFlag(Command.GetCommandLineArgs())
                ? (IInstaller)new SilentInstaller(this)
                : new InteractiveInstaller(this);

            Engine.Quit(installer.Run());
        }
    }
}
