// Stand-in for MvvmCross.Platforms.Wpf 8 (not served here): builds the view of a navigation request and gives it
// the view model that the navigation service built; the views container finds the view type.
using System;
using System.Windows;
using MvvmCross.Exceptions;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Views
{
    public interface IMvxWpfViewLoader
    {
        FrameworkElement CreateView(MvxViewModelRequest request);
    }

    public interface IMvxWpfViewsContainer : IMvxViewsContainer
    {
    }

    public class MvxWpfViewsContainer : MvxViewsContainer, IMvxWpfViewsContainer
    {
    }

    public class MvxWpfViewLoader : IMvxWpfViewLoader
    {
        public FrameworkElement CreateView(MvxViewModelRequest request)
        {
            var viewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance
                ?? throw new MvxException("No view model instance in the request for {0}", request.ViewModelType);
            var viewType = Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType);
            var view = (FrameworkElement)Activator.CreateInstance(viewType);
            if (view is IMvxWpfView wpfView)
                wpfView.ViewModel = viewModel;
            else
                view.DataContext = viewModel;
            return view;
        }
    }
}
