// Stand-in for Prism's dependency injection (Prism.Ioc): the interfaces the module uses and a
// small container that registers instances and builds objects by constructor injection.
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
    }

    /// <summary>
    /// Resolves a registered instance, or builds the asked class through its public constructor
    /// with the most parameters, resolving each parameter in turn.
    /// </summary>
    public class Container : IContainerProvider, IContainerRegistry
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public void RegisterInstance<T>(T instance)
        {
            instances[typeof(T)] = instance;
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
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidOperationException("Nothing is registered for " + type.FullName + ".");
            }
            ConstructorInfo constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .First();
            object[] arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
