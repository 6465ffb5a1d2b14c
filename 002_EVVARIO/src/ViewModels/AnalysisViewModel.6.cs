using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication.J1939.Valtra;
using AASW08_Lib.Core.Communication.J1939.Valtra.GPS;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.ApiClient;
using EVVARIO.Delegates;
using EVVARIO.FlatModels;
using EVVARIO.Functions;
using EVVARIO.Functions.Data.Web;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Models.FilterParameter;
using EVVARIO.Services;
using EVVARIO.Services.J1Grpc;
using EVVARIO.Services.RealTimeClock;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using SW.SL.App.PopupToast;
using Ch = AASW08_Lib.Core.LibConstants.Chemistries;

namespace EVVARIO.ViewModels
{
#pragma warning disable CA1416

  using e_Chemist                   = Constants.E_Chemist;
  using e_UtilStatus                = AASW08_Lib.Core.Data.AnalyzerStatus.UtilStatus;
  using e_SSReturnCodes             = Services.e_SSReturnCodes;
  using e_PC_SampleType             = PrintFilter.e_PC_SampleType;
  using e_REMOTEPICTURE             = ApiClient.REMOTEPICTURE;
  using AlertMessage                = EVVARIO.Models.AlertMessage;
  
  public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
  {
  private async Task AppearingInit(string iCaller)
  {
   SSLogI($"{iCaller}.Init. {aot.Recovering}, {b_}"); 
   _AnalysisStartPending = false;
                                 
   try
   {
    if( aot.Disappearing )
    {
     SSLogN($"{iCaller}.Init: Page is disappearing. {aot.Recovering}, {b_}");
     return;
    }

    if( _SessionService.Stage != e_SessionStage.Pinging && _SessionService.Stage != e_SessionStage.Print )
    {
     SSLogN($"{iCaller}.Init: Stage not ready. {aot.Recovering}, {b_}");
     return;
    }

    SSLogI($"{iCaller}.Init. {aot.Recovering}, {b_}");

    UISafe( Measures.Clear );
     
    if( !IsPc && !J1 )
    {
     bool iContinue = aot.FirstStart;

     if( _UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows )
     {
      if( aot.FirstStart )
      {
       iContinue = await PromptDisplayOnMainThread(
            new AlertMessage(LanguageManager.Instance[2900, false],
                             string.Format(LanguageManager.Instance[3252, false], Constants.MEMORY_SLOT_BUFFER),
                             LanguageManager.Instance[3142, false],
                             LanguageManager.Instance[3143, false],
                             false)
           );
       if( !iContinue )
        NavigationService.Close(this);
      }
     }
     else if( iContinue && !aot.Saved )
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
      aot.Saved = true;

      if( !await SaveAnalysisCompleted($"Close analysis from {iCaller} start", false, 3185, 3186) )
       return;
     }
    }
          
    // Reset notes
    if( !aot.Recovering )
    {
     SSLogI($"{iCaller}.Zero notes. {aot.Recovering}, {b_}");
     aot.SampleNotes1Based = new Dictionary<uint,string>();
    }
    else
     SampleNotesEnabled = SampleNotesActive();
           
    ulong iReturn = await _SessionService.AnalysisStart("'AnalysisViewModel'", aot.Recovering, aot);
        
    if( iReturn != (ulong) 0 )
    {
     SSLogE($"{iCaller}.Source stop unsuccessful: {aot.Recovering}, {(e_SSReturnCodes) iReturn}, {b_}");

     PromptToast(LanguageManager.Instance[61, false]);
    }
    else
     await AnalysisStatusMessage();
   }
   catch(Exception iX)
   {
    SSLogE($"Appearing init failure: {b_}", iX);
   }
  }  

  #region Analyzer Raws
		
		private async void Msg_A_SessionStageChanged(MessageSessionStageChanged iMsg)
		{
   try
   {
    SSLogD($"SessionStageChanged: {iMsg.Stage}, {b_}");
			
    if( aot.Disappearing )
    {
     SSLogN($"SessionStageChanged-{iMsg.Stage}: Page is disappearing, {b_}");
     return;
    }    
    
    if ( iMsg.Stage == e_SessionStage.Pinging )
    {
     aot.Recovering = true;
     await AnalysisResumeMessage( "Resume" );
    }           
    
    await RaisePropertyChanged(() => PrintSupportedByAna);
   }
   catch(Exception iX)
   {
    SSLogE($"SessionStageChanged failure: {b_}", iX);
    PromptToast(LanguageManager.Instance[61, false]);
   }
  }
    
  #endregion Analyzer Raws
  #region Analyzer Raws

  private async Task<bool> SaveAnalysisCompleted(string iCaller, bool iForce, int iMessage, int iConfirm)
  {
   bool iDealSave;

   try
   {
    if( AASW08_Lib.Core.LibConstants.K1WhiteList(Dealer, Family == e_AnalyzerType.K1) )
    {
     SSLogE($"May start on k1: {Dealer}");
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
     SSLogI($"InitSaveExit: {iDealSave}");
                    
     if ( !iDealSave ) return false;
    
     if ( !iForce ) _Prefs.Set<Prefs.APP_INIT_STEPS>( _Prefs.Get<Prefs.APP_INIT_STEPS>(0) | 1 );
    }

    if( !await _SessionService.DeleteChemistRecordAsync($"Analysis start from {iCaller}", 1u) )
     throw new Exception("Chemist delete err. as pre-condition not met.");

    return true;
   }
   catch(Exception iX)
   {
    SSLogE("Pre-start exit", iX);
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
