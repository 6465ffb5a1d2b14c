/*
 * Marks a view class with the name of the frame region it should be shown in.
 */
using System;

namespace SYBENO.Mvvm
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MvxRegionAttribute : System.Attribute
    {
        public MvxRegionAttribute(string regionName)
        {
            Name = regionName;
        }

        public string Name { get; private set; }
    }
}
