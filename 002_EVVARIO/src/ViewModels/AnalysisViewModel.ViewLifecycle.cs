/*
 * Handles the analysis page appearing and disappearing, and refreshes the properties its buttons
 * and notes bind to. On appearing, the base subscriptions come first; then Measures is cleared,
 * the flags reset, AppearingInit awaited and the page's own messenger subscriptions made. On
 * disappearing, those page-only subscriptions end and the analysis is stopped before the base
 * runs. Both handlers are async void, so the lifecycle call returns before their awaits finish.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using EVVARIO.Functions;
namespace EVVARIO.ViewModels
{
	public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
	{
		async Task IsSampleNotesAvailable()
		{
			try
			{
				SampleNotesEnabled = SampleNotesAllowed();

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
				I(nameof(AnalysisViewModel) + "> IsSampleNotesAvailable() Exception ex=" + ex.ToString());
			}
		}

		public override void ViewAppearing()
		{
			base.ViewAppearing();
			OnViewAppearing();
		}

		public override void ViewDisappearing()
		{
			OnViewDisappearing();
			base.ViewDisappearing();
		}

		async void OnViewDisappearing()
		{
			try
			{
				I("> OnViewDisappearing()", "OnViewDisappearing");
				// With false, only the subscriptions made with nested false end, which includes
				// the six made in OnViewAppearing.
				UnsubscribeMessengers(false);
				_parameter.Disappearing = true;
				await _SessionService.AnalysisStop();
			}
			catch (Exception ex)
			{
				DL_E("> OnViewDisappearing() Exception", ex, "OnViewDisappearing");
			}
		}

		async void OnViewAppearing()
		{
			try
			{
				I("Analysis", "OnViewAppearing");
				// Measures is emptied on the UI thread, so values from an earlier visit are gone
				// before AppearingInit runs.
				UISafe(Measures.Clear);
				_parameter.Disappearing = false;
				_parameter.Saving = false;
				await AppearingInit("Analysis");
				// FirstStart is cleared only after AppearingInit finishes, so that call still sees
				// it set.
				_parameter.FirstStart = false;

				// The subscriptions come after init; SubscribeOnMainThread skips a type and tag
				// pair it already holds, so coming back to the page does not double them.
				SubscribeOnMainThread<MessageSnapResponse>(Update, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessageAutoZeroing>(HandleAutoZeroing, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessageProgressPrinting>(OnPrintingProgress, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessageSessionStageChanged>(Msg_A_SessionStageChanged, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessageTranslation>(handle_MessageTranslation, "AnalysisViewModel", false);
				SubscribeOnMainThread<MessagePumpResponse>(OnPumpResponse, "AnalysisViewModel", false);
			}
			catch (Exception ex)
			{
				DL_E("> OnViewAppearing() Exception", ex, "OnViewAppearing");
				PromptToast(LanguageManager.Instance[61, false]);
			}
		}
	}   //	End of class
}   //	End of namespace
