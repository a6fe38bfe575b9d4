/*
 * Prism module for the login area that keeps the event aggregator injected at construction and,
 * once initialized, the DryIoc container taken from the provider; it registers no types.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.DryIoc;
using Prism.Modularity;
using DryIoc;

namespace CyviNor.Modules.Login
{
    public class LoginModule : IModule
    {
        private IEventAggregator Aggregator;
        /// <summary>
        /// Stays null until OnInitialized assigns it.
        /// </summary>
        private IContainer Container;

        public LoginModule(IEventAggregator agg)
        {
            Aggregator = agg;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            Container = containerProvider.GetContainer();
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Not used but required by the interface.
        }
    }
}
