/*
 * Runs the installer with a window. It builds a view model over the bootstrapper and wraps it in
 * the main view; Run shows the view modally and returns 0 once it closes.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Bootstrapper.Installer
{
    internal class InteractiveInstaller : IInstaller
    {
        private readonly MainView _mainView;

        public InteractiveInstaller(BootstrapperApplication bootstrapperApplication)
        {
            var viewModel = new MainViewModel(bootstrapperApplication);
            _mainView = new MainView(viewModel);
        }

        public int Run()
        {
            _mainView.ShowDialog();

            return 0;
        }
    }
}
