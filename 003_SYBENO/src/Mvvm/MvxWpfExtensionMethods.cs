/*
 * Reflection helpers that read the region attribute on a view type for the presenter's Show path.
 */
using System;
using System.Linq;
using MITEVEX.Lang;

namespace SYBENO.Mvvm
{
    public static class MvxWpfExtensionMethods
    {
        public static bool HasRegionAttribute(this Type view)
        {
            // The attribute is declared with Inherited = false, so even with inherit true only an
            // attribute on the type itself is found.
            var attributes = view.GetCustomAttributes(
                    typeof(MvxRegionAttribute),
                    true);
            return attributes.Any();
        }

        public static string GetRegionName(this Type view)
        {
            var attributes = view.GetCustomAttributes(
                typeof(MvxRegionAttribute),
                true);

            if (!attributes.Any())
                throw new InvalidOperationException("No MvxRegion attributes found.");

            // The attribute does not allow multiple uses, so there is at most one, and First
            // returns its name.
            return ((MvxRegionAttribute)attributes.First()).Name;
        }
    }
}
