using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using AASW08.Lib;
using EVVARIO.Functions;
namespace EVVARIO.ViewModels
{
	public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
	{
		async Task IsSampleNotesAvailable()
		{
			try
			{
				SampleNotesEnabled = is_SampleNotesAvailable();

				await RaisePropertyChanged(() => PauseButtonVisible);
				await RaisePropertyChanged(() => PumpButtonText);
				await RaisePropertyChanged(() => PrintSupportedByAna);
				await RaisePropertyChanged(() => ChartButtonEnabled);
				await RaisePropertyChanged(() => ImportButtonEnabled);
				await RaisePropertyChanged(() => SampleNotesEnabled);
				await RaisePropertyChanged(() => SampleNotesCurrent);
				await RaisePropertyChanged(() => SampleNotes);
				await RaisePropertyChanged(() => PrintSupportedByAna);
			}
			catch (Exception ex)
			{
				LOG(Tag + "> IsSampleNotesAvailable() Exception ex=" + ex.ToString() + " GMethod=" + GMethod);
			}
		}

		async void OnViewDisappearing()
		{
			try
			{
				LogStop("> OnViewDisappearing()", "OnViewDisappearing");
				UnsubscribeMessages();
				await SaveStateAsync();
			}
			catch (Exception ex)
			{
				LogException("> OnViewDisappearing() Exception", ex, "OnViewDisappearing");
			}
		}

		async void OnViewAppearing()
		{
			try
			{
				LogStart("Analysis", "OnViewAppearing");
				ResetView();
				viewState.Disappearing = false;
				viewState.Saving = false;
				await LoadStateAsync("Analysis");
				viewState.FirstStart = false;

				SubscribeOnMainThread<MessageSnapResponse>(OnSnapResponse, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessageAutoZeroing>(OnAutoZeroing, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessageProgressPrinting>(OnProgressPrinting, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessageSessionStageChanged>(OnSessionStageChanged, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessageTranslation>(OnTranslation, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessagePumpResponse>(OnPumpResponse, "AnalysisViewModel", false);
			}
			catch (Exception ex)
			{
				LogException("> OnViewAppearing() Exception", ex, "OnViewAppearing");
				PromptToast(LanguageManager.Instance[61, false]);
			}
		}
	}   //	End of class
}   //	End of namespace
