// Stand-in for DryIoc: the container interfaces and the generic Resolve extension.
using System;

namespace DryIoc
{
    /// <summary>
    /// Resolves a service by type and optional key; throws when it cannot.
    /// </summary>
    public interface IResolver
    {
        object Resolve(Type serviceType, string serviceKey = null);
    }

    /// <summary>
    /// A container that takes registrations and resolves them; Prism's container extension wraps it.
    /// </summary>
    public interface IContainer : IResolver
    {
        void Register(Type serviceType, Type implementationType, bool singleton = false, string serviceKey = null);

        void RegisterInstance(Type serviceType, object instance, string serviceKey = null);
    }

    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver)
        {
            return (TService)resolver.Resolve(typeof(TService));
        }
    }
}
