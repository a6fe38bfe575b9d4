/*
 * Plugs the information screen into a Prism application. RegisterTypes makes InfoView and
 * InfoViewModel resolvable from the container. OnInitialized then resolves the view and announces
 * it, together with a name and an icon style, over the event aggregator. Prism calls RegisterTypes
 * before OnInitialized, so the resolve relies on that earlier registration. The aggregator given
 * to the constructor is the only state the module keeps.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;

namespace CyviNor.Modules.Info
{
    public class InfoModule : IModule
    {
        private IEventAggregator _aggregator;

        private IEventAggregator Aggregator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _aggregator;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _aggregator = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public InfoModule(IEventAggregator agg)
        {
            Aggregator = agg;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnInitialized(IContainerProvider containerProvider)
        {
            CyviNor.Modules.Info.Views.InfoView infoView = containerProvider.Resolve<CyviNor.Modules.Info.Views.InfoView>();
            // The style comes from application-wide resources. The as-cast yields null when the
            // key is missing or holds something other than a Style, and that null is passed on in
            // the registration.
            Style iconStyle = Application.Current.Resources[j5wkyNJoEQPLa8Rspw.HRi1oSK7k1NQfXUmwB.jaF3pdf1Vb(37196)] as Style;
#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
            CyviNor.Dtos.ModuleRegistration registration = new CyviNor.Dtos.ModuleRegistration() { Id = CyviNor.Enums.ScreenType.Information, Name = j5wkyNJoEQPLa8Rspw.HRi1oSK7k1NQfXUmwB.jaF3pdf1Vb(26210), View = infoView, IconStyle = iconStyle, };
#pragma warning restore CS8625 // Cannot convert null literal to non-nullable reference type.
            Aggregator.GetEvent<CyviNor.Events.ModuleRegistrationEvent>().Publish(registration);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<CyviNor.Modules.Info.Views.InfoView>();
            containerRegistry.Register<CyviNor.Modules.Info.ViewModels.InfoViewModel>();
        }
    }
}
