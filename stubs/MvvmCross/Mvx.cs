// Stand-in for MvvmCross 8 (not served here): the static entry point to the IoC container.
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>The container made by the last MvxIoCProvider.Initialize(); null before it.</summary>
        public static IMvxIoCProvider IoCProvider { get; internal set; }
    }
}
