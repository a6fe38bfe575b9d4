// Stand-in for Prism (Prism.Wpf): the application base that builds the container, the shell and the modules.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Prism
{
    /// <summary>
    /// On startup: point the view-model locator at the container, create the container, register
    /// the required types and then the application's, configure the module catalog, create the
    /// shell (autowiring its view model), initialise it, initialise each module in catalog order
    /// (resolve, RegisterTypes, OnInitialized), and finally show the main window.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        private IContainerExtension _containerExtension;
        private IModuleCatalog _moduleCatalog;

        public IContainerProvider Container => _containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) => Container.Resolve(type));

            _containerExtension = CreateContainerExtension();
            _moduleCatalog = new ModuleCatalog();
            RegisterRequiredTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            ConfigureModuleCatalog(_moduleCatalog);

            Window shell = CreateShell();
            if (shell != null)
            {
                ViewModelLocator.AutoWireIfUnset(shell);
                InitializeShell(shell);
            }
            InitializeModules();
            OnInitialized();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        /// <summary>
        /// The event aggregator is created here, on the UI thread, so UIThread subscribers are
        /// posted to the UI thread's context.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(_moduleCatalog);
            containerRegistry.RegisterInstance<IEventAggregator>(new EventAggregator());
            containerRegistry.RegisterInstance<IDialogService>(new DialogService(_containerExtension));
            containerRegistry.Register<IDialogWindow, DefaultDialogWindow>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected abstract Window CreateShell();

        protected virtual void InitializeShell(Window shell)
        {
            MainWindow = shell;
        }

        protected virtual void InitializeModules()
        {
            foreach (System.Type moduleType in _moduleCatalog.Modules)
            {
                IModule module = (IModule)_containerExtension.Resolve(moduleType);
                module.RegisterTypes(_containerExtension);
                module.OnInitialized(_containerExtension);
            }
        }

        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }
    }
}
