using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Bootstrapper.Installer
{
    /// <summary>
    /// Runs setup with no window: installs, or uninstalls when the command's action is Uninstall.
    /// Run blocks until the apply completes or planning fails.
    /// </summary>
    public class SilentInstaller : InstallerBase, IInstaller
    {
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);
        private int _status;

        public SilentInstaller(BootstrapperApplication bootstrapper) : base(bootstrapper)
        {
            Bootstrapper.PlanComplete += OnPlanFailed;
        }

        /// <summary>
        /// Returns the engine's status of the apply, or of the failed plan: 0 on success.
        /// </summary>
        public int Run()
        {
            if (Bootstrapper.Command.Action != LaunchAction.Uninstall)
            {
                InstallExecute();
            }
            else if (Bootstrapper.Command.Relation != RelationType.Upgrade)
            {
                UninstallExecute();
            }

            // The uninstall step of an upgrade is planned by OnDetectPackageComplete; calling
            // UninstallExecute there would delete the user's settings, so it only waits.
            _completed.WaitOne();
            return _status;
        }

        protected override void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            base.OnApplyComplete(sender, e);
            _status = e.Status;
            _completed.Set();
        }

        private void OnPlanFailed(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status < 0)
            {
                _status = e.Status;
                _completed.Set();
            }
        }
    }
}
