// Stand-in for Prism's dependency injection (Prism.Ioc): the interfaces the module uses and a
// small container that registers instances and types and builds objects by constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();

        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        void RegisterInstance<T>(T instance);

        void Register<TFrom, TTo>() where TTo : TFrom;

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
    }

    /// <summary>
    /// Resolves a registered instance, or builds the registered (or asked) class through its
    /// public constructor with the most parameters, resolving each parameter in turn.
    /// </summary>
    public class Container : IContainerProvider, IContainerRegistry
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        private readonly HashSet<Type> singletons = new HashSet<Type>();

        public void RegisterInstance<T>(T instance)
        {
            instances[typeof(T)] = instance;
        }

        public void Register<TFrom, TTo>() where TTo : TFrom
        {
            types[typeof(TFrom)] = typeof(TTo);
            singletons.Remove(typeof(TFrom));
        }

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            types[typeof(TFrom)] = typeof(TTo);
            singletons.Add(typeof(TFrom));
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            object instance;
            if (instances.TryGetValue(type, out instance))
            {
                return instance;
            }
            Type implementation;
            if (!types.TryGetValue(type, out implementation))
            {
                implementation = type;
            }
            if (implementation.IsAbstract || implementation.IsInterface)
            {
                throw new InvalidOperationException("Nothing is registered for " + type.FullName + ".");
            }
            ConstructorInfo constructor = implementation.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .First();
            object[] arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            instance = constructor.Invoke(arguments);
            if (singletons.Contains(type))
            {
                instances[type] = instance;
            }
            return instance;
        }
    }
}
