// Stand-in for DryIoc: a small container with constructor injection, transient, singleton and instance lifetimes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    /// <summary>
    /// Builds services through their greediest constructor whose parameters can all be resolved.
    /// Unregistered concrete classes resolve as transient; anything else unregistered throws.
    /// </summary>
    public class Container : IContainer
    {
        [ThreadStatic]
        private static HashSet<Type> _resolving;

        private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();

        public void Register(Type serviceType, Type implementationType, bool singleton = false, string serviceKey = null)
        {
            SetRegistration(serviceType, serviceKey, new Registration { ImplementationType = implementationType, IsSingleton = singleton });
        }

        public void RegisterInstance(Type serviceType, object instance, string serviceKey = null)
        {
            SetRegistration(serviceType, serviceKey, new Registration { IsSingleton = true, HasInstance = true, Instance = instance });
        }

        public bool IsRegistered(Type serviceType, string serviceKey = null)
        {
            return GetRegistration(serviceType, serviceKey) != null;
        }

        public object Resolve(Type serviceType, string serviceKey = null)
        {
            Registration registration = GetRegistration(serviceType, serviceKey);
            if (registration == null)
            {
                // Here an unregistered concrete class is built as a transient. DryIoc by default
                // throws for any unregistered service unless a concrete-type resolution rule is
                // switched on.
                if (serviceKey == null && IsConstructible(serviceType))
                {
                    return Create(serviceType);
                }
                throw new InvalidOperationException($"Unable to resolve {serviceType}{(serviceKey == null ? string.Empty : " with key '" + serviceKey + "'")}: it is not registered.");
            }
            if (!registration.IsSingleton)
            {
                return Create(registration.ImplementationType);
            }
            lock (registration)
            {
                if (!registration.HasInstance)
                {
                    registration.Instance = Create(registration.ImplementationType);
                    registration.HasInstance = true;
                }
                return registration.Instance;
            }
        }

        private void SetRegistration(Type serviceType, string serviceKey, Registration registration)
        {
            lock (_registrations)
            {
                // A second registration of the same type and key replaces the first. DryIoc by
                // default keeps both unkeyed registrations and throws on a duplicate key.
                _registrations[(serviceType, serviceKey)] = registration;
            }
        }

        private Registration GetRegistration(Type serviceType, string serviceKey)
        {
            lock (_registrations)
            {
                return _registrations.TryGetValue((serviceType, serviceKey), out Registration registration) ? registration : null;
            }
        }

        private object Create(Type type)
        {
            HashSet<Type> resolving = _resolving ??= new HashSet<Type>();
            if (!resolving.Add(type))
            {
                throw new InvalidOperationException($"Unable to resolve {type}: its constructor depends on itself.");
            }
            try
            {
                // Tries constructors from the most parameters down and takes the first whose
                // parameters can all be resolved or have defaults. DryIoc by default needs one
                // public constructor and throws when there are several, unless a constructor
                // selection rule is given.
                foreach (ConstructorInfo constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
                {
                    ParameterInfo[] parameters = constructor.GetParameters();
                    if (parameters.All(p => CanResolve(p.ParameterType, new HashSet<Type>()) || p.HasDefaultValue))
                    {
                        object[] arguments = parameters.Select(p => CanResolve(p.ParameterType, new HashSet<Type>()) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray();
                        return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
                    }
                }
                throw new InvalidOperationException($"Unable to resolve {type}: no public constructor has parameters that can all be resolved.");
            }
            finally
            {
                resolving.Remove(type);
            }
        }

        private bool CanResolve(Type type, HashSet<Type> visiting)
        {
            if (IsRegistered(type))
            {
                return true;
            }
            if (!IsConstructible(type) || !visiting.Add(type))
            {
                return false;
            }
            bool result = type.GetConstructors().Any(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, visiting)));
            visiting.Remove(type);
            return result;
        }

        private static bool IsConstructible(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructors().Length > 0;
        }

        private sealed class Registration
        {
            public Type ImplementationType;
            public bool IsSingleton;
            public bool HasInstance;
            public object Instance;
        }
    }
}
