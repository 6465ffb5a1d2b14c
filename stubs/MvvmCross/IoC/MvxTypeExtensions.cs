// Stand-in for MvvmCross 8 (not served here): the fluent registration that CoreApp uses,
// CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        /// <summary>The classes of the assembly that can be built: not abstract, not open generic, with a public constructor.</summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                        .Where(t => t.GetConstructors(BindingFlags.Instance | BindingFlags.Public).Any());
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        /// <summary>One lazy instance per class, shared by all of its interfaces, built at the first Resolve.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var ioc = Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                var implementation = pair.ImplementationType;
                var instance = new Lazy<object>(() => ioc.IoCConstruct(implementation));
                foreach (var serviceType in pair.ServiceTypes)
                    ioc.RegisterSingleton(serviceType, () => instance.Value);
            }
        }
    }
}
