// Stand-in for MvvmCross 8 (not served here): the IoC container contract, with the members 002/003 call.
using System;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);

        T Resolve<T>() where T : class;
        object Resolve(Type type);

        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);

        /// <summary>Builds the type through its constructor, resolving the parameters from the container.</summary>
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);

        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        /// <summary>Lazy singleton: the constructor runs at the first Resolve, later ones get the same object.</summary>
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);

        /// <summary>A new TTo, built by IoCConstruct, at each Resolve.</summary>
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType(Type tFrom, Type tTo);
    }
}
