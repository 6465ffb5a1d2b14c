// Stand-in for MvvmCross 8 (not served here): a dictionary IoC container with singletons, lazy singletons,
// per-resolve types and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC
{
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        /// <summary>Makes a new, empty container and sets it as Mvx.IoCProvider.</summary>
        public static IMvxIoCProvider Initialize()
        {
            // Makes and sets a new container on every call, dropping the one made before, whereas
            // MvvmCross returns the container already set up when Initialize is called again.
            var provider = new MvxIoCProvider();
            Mvx.IoCProvider = provider;
            return provider;
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
                return _resolvers.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (TryResolve(type, out object resolved))
                return resolved;
            throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            bool found = TryResolve(typeof(T), out object obj);
            resolved = (T)obj;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_lock)
                _resolvers.TryGetValue(type, out resolver);
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            // The constructor with the most parameters that the container can fill; optional ones take their default.
            foreach (var ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public).OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                if (!parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                    continue;
                var args = parameters.Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray();
                try
                {
                    return ctor.Invoke(args);
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException.MvxWrap("Failed to construct {0}", type.FullName);
                }
            }
            var missing = type.GetConstructors().SelectMany(c => c.GetParameters())
                .Where(p => !CanResolve(p.ParameterType) && !p.HasDefaultValue)
                .Select(p => p.ParameterType.Name).Distinct();
            throw new MvxIoCResolveException("Failed to construct {0}: no public constructor whose parameters can be resolved (missing: {1})",
                type.FullName, string.Join(", ", missing));
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => RegisterSingleton(typeof(TInterface), (object)theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => RegisterSingleton(typeof(TInterface), () => (object)theConstructor());

        public void RegisterSingleton(Type tInterface, object theObject)
            => Register(tInterface, () => theObject);

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var lazy = new Lazy<object>(theConstructor);
            Register(tInterface, () => lazy.Value);
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType(Type tFrom, Type tTo)
            => Register(tFrom, () => IoCConstruct(tTo));

        private void Register(Type type, Func<object> resolver)
        {
            lock (_lock)
                _resolvers[type] = resolver;
        }
    }
}
