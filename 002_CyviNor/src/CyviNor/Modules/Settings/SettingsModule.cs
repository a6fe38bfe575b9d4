/*
 * Prism module that adds the Settings screen to the application. Prism calls RegisterTypes before
 * OnInitialized. OnInitialized then resolves SettingsView, takes the "iconSettings" style from
 * application resources, and publishes a ModuleRegistration on the shared event aggregator so that
 * subscribers can show the screen.
 */
using CyviNor.Dtos;
using CyviNor.Enums;
using CyviNor.Events;
using CyviNor.Modules.Settings.ViewModels;
using CyviNor.Modules.Settings.Views;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System.Runtime.CompilerServices;

namespace CyviNor.Modules.Settings
{
    public class SettingsModule : IModule
    {
        private IEventAggregator _aggregator;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingsModule(IEventAggregator agg)
        {
            Aggregator = agg;
        }

        private IEventAggregator Aggregator { [MethodImpl(MethodImplOptions.NoInlining)] get => _aggregator; [MethodImpl(MethodImplOptions.NoInlining)] set => _aggregator = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnInitialized(IContainerProvider containerProvider)
        {
            SettingsView settingsViewInstance = containerProvider.Resolve<SettingsView>();
            // The `as` cast leaves IconStyle null when the resource is missing or is not a Style,
            // so the registration is still published.
            Style iconStyle = Application.Current.Resources["iconSettings"] as Style;
            ModuleRegistration moduleRegistration = new ModuleRegistration() { Id = ScreenType.Settings, Name = "Settings", View = settingsViewInstance, IconStyle = iconStyle };
            this.Aggregator.GetEvent<ModuleRegistrationEvent>().Publish(moduleRegistration);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Both types are registered as transient, so each Resolve creates a new instance.
            containerRegistry.Register<SettingsView>();
            containerRegistry.Register<SettingsViewModel>();
        }
    }
}
