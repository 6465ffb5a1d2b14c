// Stand-in for MvvmCross 8 (not served here): builds view models through the IoC container (constructor
// injection), runs Prepare(), Prepare(param) and Initialize(), and hands them to the IMvxViewPresenter found in
// the container, on the UI thread when a dispatcher is registered. A Navigate that waits for a result ends
// when the view model is closed.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    /// <summary>
    /// This stub raises none of the navigation events that MvvmCross's navigation service offers
    /// around navigating and closing.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxIoCProvider _iocProvider;
        // View models shown by Navigate<TViewModel, TParameter, TResult>, and how to end that call.
        private readonly Dictionary<IMvxViewModel, Action<object>> _pendingResults = new Dictionary<IMvxViewModel, Action<object>>(ReferenceEqualityComparer.Instance);

        public MvxNavigationService(IMvxIoCProvider iocProvider)
        {
            _iocProvider = iocProvider;
        }

        public Task<bool> Navigate(Type viewModelType)
            => Show(Load(viewModelType), null);

        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel));

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Load(typeof(TViewModel));
            return Show(viewModel, () => viewModel.Prepare(param));
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = (TViewModel)Load(typeof(TViewModel));
            var result = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_pendingResults)
                _pendingResults[viewModel] = value => result.TrySetResult(value is TResult typed ? typed : default(TResult));
            try
            {
                await Show(viewModel, () => viewModel.Prepare(param));
            }
            catch
            {
                lock (_pendingResults)
                    _pendingResults.Remove(viewModel);
                throw;
            }
            return await result.Task;
        }

        public Task<bool> Navigate(IMvxViewModel viewModel)
            => Show(viewModel, null);

        public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param)
            => Show(viewModel, () => viewModel.Prepare(param));

        public async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            await MvxMainThread.Run(() => Presenter.Close(viewModel));
            EndPending(viewModel, null);
            return true;
        }

        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
        {
            await MvxMainThread.Run(() => Presenter.Close(viewModel));
            EndPending(viewModel, result);
            return true;
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            await MvxMainThread.Run(() => Presenter.ChangePresentation(hint));
            return true;
        }

        public Task<bool> ClearHistory()
            => ChangePresentation(new MvxClearHistoryPresentationHint());

        private IMvxViewPresenter Presenter => _iocProvider.Resolve<IMvxViewPresenter>();

        private IMvxViewModel Load(Type viewModelType)
            => (IMvxViewModel)_iocProvider.IoCConstruct(viewModelType);

        // The lifecycle of MvvmCross: Prepare(), Prepare(param), then Initialize() started (not awaited) before the view shows.
        private async Task<bool> Show(IMvxViewModel viewModel, Action prepareWithParameter)
        {
            viewModel.Prepare();
            prepareWithParameter?.Invoke();
            viewModel.InitializeTask = MvxNotifyTask.Create(viewModel.Initialize);
            await MvxMainThread.Run(() => Presenter.Show(new MvxViewModelInstanceRequest(viewModel)));
            return true;
        }

        private void EndPending(IMvxViewModel viewModel, object result)
        {
            Action<object> end;
            lock (_pendingResults)
            {
                if (!_pendingResults.Remove(viewModel, out end))
                    return;
            }
            end(result);
        }
    }
}
