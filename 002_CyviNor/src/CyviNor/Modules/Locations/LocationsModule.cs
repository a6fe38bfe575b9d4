using CyviNor.Dtos;
using CyviNor.Enums;
using CyviNor.Modules.Locations.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System.Windows;
using CyviNor.Events;
using Application = System.Windows.Application;
#nullable enable
namespace CyviNor.Modules.Locations
{
    /// <summary>
    /// Adds the Locations screen to the shell by publishing a ModuleRegistration, instead of
    /// referencing the shell directly.
    /// </summary>
    public class LocationsModule : IModule
    {
        /// <summary>
        /// Prism DryIoC based constructor
        /// </summary>
        /// <param name="agg">An instance of the eventing class</param>
        public LocationsModule(IEventAggregator agg)
        {
            Aggregator = agg;
        }

        private IEventAggregator Aggregator { get; set; }

        /// <summary>
        /// Section of the module that is called after all modules have been registered.
        /// </summary>
        /// <param name="containerProvider">Prism IoC module container provider instance.</param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Resolution happens here rather than in RegisterTypes because OnInitialized runs
            // after every module has registered its types.
            var locationsView = containerProvider.Resolve<LocationsView>();
            // Yields null if the resource is missing or is not a Style; the registration still
            // goes out with a null IconStyle.
            var locationsIconStyle = Application.Current.Resources["LocationsIconStyle"] as Style;
            var locationsRegistration = new ModuleRegistration { Id = ScreenType.Servers, Name = "Locations", View = locationsView, IconStyle = locationsIconStyle };
            // Subscribers to ModuleRegistrationEvent build the navigation entry for
            // ScreenType.Servers from this payload.
            Aggregator.GetEvent<ModuleRegistrationEvent>().Publish(locationsRegistration);
        }

        /// <summary>
        /// Section of the module where the View and ViewModel are registered in the IoC framework.
        /// </summary>
        /// <param name="containerRegistry">Prism IoC module container registry instance.</param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered without a singleton lifetime, so each Resolve may return a new view.
            containerRegistry.Register<LocationsView>();
            containerRegistry.Register<ViewModels.LocationsViewModel>();
        }
    }
}
