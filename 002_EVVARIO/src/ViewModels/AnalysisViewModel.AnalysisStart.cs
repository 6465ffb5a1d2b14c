/*
 * Starts or resumes an analysis when the analysis page appears or the session returns to Pinging.
 * AppearingInit checks the page and the session stage, then clears the measures. On analyzers
 * other than PC and J1 it may prompt and call SaveAnalysisCompleted, which deletes the stored
 * chemist record before a new analysis can begin. It then calls _SessionService.AnalysisStart.
 * Msg_A_SessionStageChanged reruns AppearingInit in recovery mode, and _parameter carries the page
 * state between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;

namespace EVVARIO.ViewModels
{
#pragma warning disable CA1416

  using e_SSReturnCodes             = Services.e_SSReturnCodes;
  using AlertMessage                = EVVARIO.Models.AlertMessage;
  
  public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
  {
  private async Task AppearingInit(string iCaller)
  {
   I($"{iCaller}.Init. {_parameter.Recovering}, {DebugState}"); 
   _AnalysisStartPending = false;
                                 
   try
   {
    if( _parameter.Disappearing )
    {
     I($"{iCaller}.Init: Page is disappearing. {_parameter.Recovering}, {DebugState}");
     return;
    }

    // Only Pinging and Print can start an analysis. Other stages return here, and a later change
    // to Pinging reruns this method through Msg_A_SessionStageChanged.
    if( _SessionService.Stage != e_SessionStage.Pinging && _SessionService.Stage != e_SessionStage.Print )
    {
     I($"{iCaller}.Init: Stage not ready. {_parameter.Recovering}, {DebugState}");
     return;
    }

    I($"{iCaller}.Init. {_parameter.Recovering}, {DebugState}");

    UISafe( Measures.Clear );
     
    if( !IsPc && !J1 )
    {
     // On Windows, only a first start prompts, and declining closes the page. Elsewhere, a first
     // start that is not yet saved prompts, and declining skips the save but still starts the
     // analysis. When FirstStart is false, iContinue stays false and no save runs.
     bool iContinue = _parameter.FirstStart;

     if( _UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows )
     {
      if( _parameter.FirstStart )
      {
       iContinue = await PromptDisplayOnMainThread(
            new AlertMessage(LanguageManager.Instance[2900, false],
                             string.Format(LanguageManager.Instance[3252, false], Constants.MEMORY_SLOT_BUFFER),
                             LanguageManager.Instance[3142, false],
                             LanguageManager.Instance[3143, false],
                             false)
           );
       if( !iContinue )
       {
        NavigationService.Close(this);
        return;
       }
      }
     }
     else if( iContinue && !_parameter.Saved )
     {
      iContinue = await PromptDisplayOnMainThread( 
           new AlertMessage(LanguageManager.Instance[2900, false], 
                            LanguageManager.Instance[3178, false],
                            LanguageManager.Instance[3142, false],
                            LanguageManager.Instance[3179, false],
                            false)
          );
     }

     if( iContinue )
     {
      _parameter.Saved = true;

      if( !await SaveAnalysisCompleted($"Close analysis from {iCaller} start", false, 3185, 3186) )
       return;
     }
    }
          
    // Reset notes
    if( !_parameter.Recovering )
    {
     I($"{iCaller}.Zero notes. {_parameter.Recovering}, {DebugState}");
     // A fresh start begins with an empty notes dictionary. Recovery keeps the existing notes and
     // only recomputes whether notes are allowed.
     _parameter.SampleNotes1Based = new Dictionary<uint,string>();
    }
    else
     SampleNotesEnabled = SampleNotesAllowed();
           
    ulong iReturn = await _SessionService.AnalysisStart("'AnalysisViewModel'", _parameter.Recovering, _parameter);
        
    if( iReturn != (ulong)e_SSReturnCodes.Success )
    {
     DL_E($"{iCaller}.Source stop unsuccessful: {_parameter.Recovering}, {(e_SSReturnCodes) iReturn}, {DebugState}");

     PromptToast(LanguageManager.Instance[61, false]);
    }
    else
     await IsSampleNotesAvailable();
   }
   catch(Exception iX)
   {
    DL_E($"Appearing init failure: {DebugState}", iX);
   }
  }  

  #region Analyzer Raws
		
		/// <summary>
		/// This is an async void handler, so every exception must be caught here. Setting
		/// Recovering before AppearingInit keeps the sample notes and passes Recovering = true to
		/// AnalysisStart. PrintSupportedByAna is refreshed for every stage that arrives while the
		/// page is visible.
		/// </summary>
		private async void Msg_A_SessionStageChanged(MessageSessionStageChanged iMsg)
		{
   try
   {
    DL($"SessionStageChanged: {iMsg.Stage}, {DebugState}");
			
    if( _parameter.Disappearing )
    {
     I($"SessionStageChanged-{iMsg.Stage}: Page is disappearing, {DebugState}");
     return;
    }    
    
    if ( iMsg.Stage == e_SessionStage.Pinging )
    {
     _parameter.Recovering = true;
     await AppearingInit( "Resume" );
    }           
    
    await RaisePropertyChanged(() => PrintSupportedByAna);
   }
   catch(Exception iX)
   {
    DL_E($"SessionStageChanged failure: {DebugState}", iX);
    PromptToast(LanguageManager.Instance[61, false]);
   }
  }
    
  #endregion Analyzer Raws
  #region Analyzer Raws

  /// <summary>
  /// Returns true when a new analysis may start. White-listed K1 dealers skip both the prompt and
  /// the delete. The prompt appears when forced or while bit 0 of APP_INIT_STEPS is clear, and
  /// accepting a non-forced prompt sets that bit. With a stored 0, the first call asks and stores
  /// 1, and later calls go straight to the delete. Declining returns false silently; a failed
  /// delete throws and ends with an error alert and false.
  /// </summary>
  private async Task<bool> SaveAnalysisCompleted(string iCaller, bool iForce, int iMessage, int iConfirm)
  {
   bool iDealSave;

   try
   {
    if( AASW08_Lib.Core.LibConstants.K1WhiteList(Dealer, Family == e_AnalyzerType.K1) )
    {
     DL_E($"May start on k1: {Dealer}");
     return true;
    }

    if ( iForce || (_Prefs.Get<Prefs.APP_INIT_STEPS>(0) & 1) == 0 )
    {

     iDealSave = await PromptDisplayOnMainThread(
                 new AlertMessage(LanguageManager.Instance[230, false],
                                  LanguageManager.Instance[iMessage, false],
                                  LanguageManager.Instance[iConfirm, false],
                                  LanguageManager.Instance[3143, false],
                                  false));
     I($"InitSaveExit: {iDealSave}");
                    
     if ( !iDealSave ) return false;
    
     if ( !iForce ) _Prefs.Set<Prefs.APP_INIT_STEPS>( _Prefs.Get<Prefs.APP_INIT_STEPS>(0) | 1 );
    }

    if( !await _SessionService.DeleteChemistRecordAsync($"Analysis start from {iCaller}", 1u) )
     throw new Exception("Chemist delete err. as pre-condition not met.");

    return true;
   }
   catch(Exception iX)
   {
    DL_E("Pre-start exit", iX);
    await PromptDisplayOnMainThread(
            new AlertMessage(LanguageManager.Instance[230, false],
                             LanguageManager.Instance[3145, false] + " Please press 'Cancel'",
                             LanguageManager.Instance[3143, false],
                             false));
   }

   return false;
  }
    
  #endregion Analyzer Raws
 }
}
