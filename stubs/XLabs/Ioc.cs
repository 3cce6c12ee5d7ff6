// Replacement of XLabs.Ioc (XLabs is not served by NuGet here): the static Resolver the app reads
// its services from, and a plain dependency container the platform head fills.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;

        object Resolve(Type type);
    }

    public interface IDependencyContainer
    {
        /// <summary>Registers a factory that makes the service on every resolve.</summary>
        IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class;

        /// <summary>Registers one instance that every resolve returns.</summary>
        IDependencyContainer Register<T>(T instance) where T : class;

        IResolver GetResolver();
    }

    /// <summary>
    /// Keeps the last registration of each service type; resolving a type never registered throws.
    /// </summary>
    public class SimpleContainer : IDependencyContainer, IResolver
    {
        private readonly Dictionary<Type, Func<IResolver, object>> factories = new Dictionary<Type, Func<IResolver, object>>();

        public IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class
        {
            factories[typeof(T)] = r => func(r);
            return this;
        }

        public IDependencyContainer Register<T>(T instance) where T : class
        {
            factories[typeof(T)] = r => instance;
            return this;
        }

        public IResolver GetResolver() => this;

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!factories.TryGetValue(type, out var factory))
                throw new InvalidOperationException("No service registered for " + type.FullName);
            return factory(this);
        }
    }

    public static class Resolver
    {
        private static IResolver current;

        public static bool IsSet => current != null;

        public static void SetResolver(IResolver resolver)
        {
            current = resolver;
        }

        public static void ResetResolver()
        {
            current = null;
        }

        public static T Resolve<T>() where T : class => Current.Resolve<T>();

        public static object Resolve(Type type) => Current.Resolve(type);

        private static IResolver Current => current ?? throw new InvalidOperationException("The resolver has not been set.");
    }
}
