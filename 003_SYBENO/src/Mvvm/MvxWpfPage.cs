/*
 * WPF Page base for MvvmCross views that keeps the view model and the WPF DataContext in step. The
 * generic subclass adds typed view model access and fluent binding sets.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace SYBENO.Mvvm
{
    public class MvxWpfPage : Page, IMvxWpfView
    {
        IMvxViewModel _viewModel;

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                // Also setting DataContext makes XAML bindings resolve against the view model
                // without extra wiring.
                _viewModel = value;
                DataContext = value;
            }
        }

        IMvxBindingContext mBindingContext;

        public IMvxBindingContext BindingContext
        {
            get => mBindingContext;
            set => mBindingContext = value;
        }

        /// <summary>
        /// Setting DataContext through this interface changes only the WPF DataContext; the stored
        /// view model field is left as it was.
        /// </summary>
        object IMvxDataConsumer.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }
    }

    public class MvxWpfPage<TViewModel> : MvxWpfPage, IMvxWpfView<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            // The cast throws if a view model of another type was assigned through the base
            // property.
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        /// <summary>
        /// Builds a binding set with this page as target and TViewModel as source.
        /// </summary>
        public MvxFluentBindingDescriptionSet<IMvxWpfView<TViewModel>, TViewModel> CreateBindingSet()
        {
            return this.CreateBindingSet<IMvxWpfView<TViewModel>, TViewModel>();
        }
    }
}
