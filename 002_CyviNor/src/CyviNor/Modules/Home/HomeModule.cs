/*
 * Prism module that, on initialization, resolves the home view from the container and announces it
 * as a left-menu entry. It does this by publishing a ModuleRegistration through the event
 * aggregator passed to its constructor, and RegisterTypes registers nothing.
 */
using CyviNor.Enums;
using CyviNor.Dtos;
using CyviNor.Events;
using CyviNor.Modules.Home.Views;
using CyviNor.Properties;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;

namespace CyviNor.Modules.Home
{
    public class HomeModule : IModule
    {

        public HomeModule(IEventAggregator aggregator)
        {
            Aggregator = aggregator;
        }

        private IEventAggregator Aggregator { get; set; }

        #region IModule

        public void OnInitialized(IContainerProvider containerProvider)
        {
            HomeView view = containerProvider.Resolve<HomeView>();

            // Yields null when the resource is missing or is not a Style, and the registration
            // then carries no icon style.
            System.Windows.Style iconStyle = System.Windows.Application.Current.Resources["LeftMenuStyle_VPN"] as System.Windows.Style;

            ModuleRegistration registration = new ModuleRegistration
            {
                Id = ScreenType.Home,
                Name = Strings.VPN,
                View = view,
                IconStyle = iconStyle,
                ToolTip = Strings.VPNTooltip
            };

            
            // Subscribers to ModuleRegistrationEvent receive the view, id and icon, and the module
            // keeps no reference to them.
            Aggregator.GetEvent<ModuleRegistrationEvent>().Publish(registration);
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        #endregion
    }
}
