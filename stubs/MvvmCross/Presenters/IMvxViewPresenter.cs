// Stand-in for MvvmCross 8 (not served here): the view layer the navigation service drives.
// The WPF host implements it (MvxWpfViewPresenter); a test can register its own.
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Presenters
{
    /// <summary>Sent by IMvxNavigationService.ClearHistory: the presenter keeps only the view shown now.</summary>
    public class MvxClearHistoryPresentationHint : MvxPresentationHint
    {
    }
}
