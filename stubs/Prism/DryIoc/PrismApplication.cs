// Stand-in for Prism (Prism.DryIoc): the application base and container extension backed by the DryIoc stand-in.
using System;
using DryIoc;
using Prism.Ioc;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected override IContainerExtension CreateContainerExtension()
        {
            return new DryIocContainerExtension(new Container());
        }
    }

    /// <summary>
    /// Prism's container interfaces over one DryIoc container, so both see the same registrations.
    /// </summary>
    public class DryIocContainerExtension : IContainerExtension
    {
        public DryIocContainerExtension(IContainer container)
        {
            Instance = container;
        }

        public IContainer Instance { get; }

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.Register(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.Register(from, to, serviceKey: name);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.Register(from, to, singleton: true);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public object Resolve(Type type)
        {
            return Instance.Resolve(type);
        }

        public object Resolve(Type type, string name)
        {
            return Instance.Resolve(type, name);
        }
    }

    public static class PrismIocExtensions
    {
        /// <summary>
        /// The DryIoc container behind the provider.
        /// </summary>
        public static IContainer GetContainer(this IContainerProvider containerProvider)
        {
            return ((DryIocContainerExtension)containerProvider).Instance;
        }
    }
}
