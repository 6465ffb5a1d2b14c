// Stand-in for MvvmCross 8 (not served here): navigation between view models, in the forms 002/003 call.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate(Type viewModelType);
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        /// <summary>Completes with the result that the view model gives to Close(viewModel, result), or default when closed without one.</summary>
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>;

        /// <summary>Shows a view model that exists already, running Prepare/Initialize again.</summary>
        Task<bool> Navigate(IMvxViewModel viewModel);
        Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);

        Task<bool> ChangePresentation(MvxPresentationHint hint);

        /// <summary>Asks the view presenter to forget the views shown before the current one (MvxClearHistoryPresentationHint).</summary>
        Task<bool> ClearHistory();
    }
}
