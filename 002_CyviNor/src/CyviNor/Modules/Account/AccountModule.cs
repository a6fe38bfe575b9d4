/*
 * Prism module that adds the account screen to the app. RegisterTypes registers the view and its
 * view model with the container, and Prism calls it before OnInitialized. OnInitialized resolves
 * the view and announces it by publishing a ModuleRegistrationEvent carrying its id, localized
 * name, view and icon style, for whatever part of the app subscribes.
 */
using CyviNor.Common.Extensions;
using CyviNor.Dtos;
using CyviNor.Enums;
using CyviNor.Events;
using CyviNor.Modules.Account.ViewModels;
using CyviNor.Modules.Account.Views;
using CyviNor.Services;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System.Runtime.CompilerServices;
using System.Windows;
using VpnSDK.Interfaces;

namespace CyviNor.Modules.Account
{
    public class AccountModule : IModule
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AccountModule(IEventAggregator agg)
        {
            Aggregator = agg;
        }

        IEventAggregator Aggregator { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnInitialized(IContainerProvider containerProvider)
        {
            AccountView accountView = containerProvider.Resolve<AccountView>();
            // The as cast gives null instead of throwing when the resource isn't a Style, and the
            // registration is then published with that null.
            var style = Application.Current.Resources["AccountIconStyle"] as Style;

            ModuleRegistration accountRegistration = new ModuleRegistration { Id = ScreenType.Account, Name = Properties.Strings.Account, View = accountView, IconStyle = style };
            Aggregator.GetEvent<ModuleRegistrationEvent>().Publish(accountRegistration);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered as transient types, so each Resolve creates a new instance.
            containerRegistry.Register<AccountView>();
            containerRegistry.Register<AccountViewModel>();
        }
    }
}
