// Stand-in for MvvmCross 8 (not served here): finds the view type of a view model type.
// Order: [MvxViewFor] or explicit Add, then the name rule (XxxViewModel -> XxxView), then the secondary finders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    public interface IMvxViewFinder
    {
        Type GetViewType(Type viewModelType);
    }

    public interface IMvxViewsContainer : IMvxViewFinder
    {
        void Add(Type viewModelType, Type viewType);
        /// <summary>Takes views by their [MvxViewFor] attribute, else by their name.</summary>
        void AddViews(IEnumerable<Type> viewTypes);
        void AddSecondary(IMvxViewFinder finder);
    }

    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _viewByViewModel = new Dictionary<Type, Type>();
        private readonly Dictionary<string, Type> _viewByName = new Dictionary<string, Type>();
        private readonly List<IMvxViewFinder> _secondaryFinders = new List<IMvxViewFinder>();

        public void Add(Type viewModelType, Type viewType)
            => _viewByViewModel[viewModelType] = viewType;

        public void AddViews(IEnumerable<Type> viewTypes)
        {
            foreach (var viewType in viewTypes)
            {
                var viewFor = viewType.GetCustomAttribute<MvxViewForAttribute>();
                if (viewFor != null)
                    Add(viewFor.ViewModel, viewType);
                else
                    _viewByName.TryAdd(viewType.Name, viewType);
            }
        }

        public void AddSecondary(IMvxViewFinder finder)
            => _secondaryFinders.Add(finder);

        public Type GetViewType(Type viewModelType)
        {
            if (_viewByViewModel.TryGetValue(viewModelType, out var viewType))
                return viewType;
            var name = viewModelType.Name;
            if (name.EndsWith("ViewModel", StringComparison.Ordinal)
                && _viewByName.TryGetValue(name.Substring(0, name.Length - "Model".Length), out viewType))
                return viewType;
            foreach (var finder in _secondaryFinders)
            {
                viewType = finder.GetViewType(viewModelType);
                if (viewType != null)
                    return viewType;
            }
            // For a view model with no view, this stub throws MvxException where MvvmCross throws
            // KeyNotFoundException.
            throw new MvxException("No view found for view model {0}", viewModelType.FullName);
        }
    }
}
