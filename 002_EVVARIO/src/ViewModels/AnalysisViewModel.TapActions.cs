/*
 * Carries out the analysis page's taps: matching the chosen chart lines to the current measures,
 * editing sample notes, saving the analysis, printing and switching the pump. Each Tap method
 * catches its exceptions, logs them with DL_E and shows a toast. TapToSaveAnalysis sets
 * _parameter.Saving and Saved, which the suspend handler reads to decide whether to offer its save
 * prompt. It then hands off to a customer or analysis edit page. TapsPrint and TapPump mark their
 * buttons busy and call the shared session service.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Models.Charts;
using EVVARIO.Services;
using EVVARIO.ViewModels.J1;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace EVVARIO.ViewModels
{
    public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
    {
        /// <summary>
        /// Keeps ChartLinesChoosen in step with Measures by matching Tag to Name: a line whose
        /// measure is gone is removed, and a line whose unit changed takes the new unit and moves
        /// to the end. Example: [A, B, C], where A's unit changed and C has no measure, becomes [B,
        /// A].
        /// </summary>
        void UpdateChartLines()
        {
            List<ChartSeriesConfig> revised = new List<ChartSeriesConfig>( );
            for ( int i = 0 ; i < ChartLinesChoosen.Count; i++ )
            {
                ChartSeriesConfig choice = ChartLinesChoosen[ i ];
                bool found = false;
                foreach( var pm in Measures )
                {
                    if( choice.Tag == pm.Name )
                    {
                        // The break here skips found = true, so the changed line is also removed
                        // below and re-added from revised, which is what moves it to the end.
                        if( choice.MeasUnit != pm.Unit  )
                        {
                            choice.MeasUnit = pm.Unit;
                            revised.Add( choice );
                            break;
                        }
                        found = true;
                        break;
                    }
                }
                if( !found )
                {
                    // i-- makes the loop visit this index again, which now holds the line that
                    // followed the removed one.
                    ChartLinesChoosen.RemoveAt( i-- );
                }
            }
            // The lines are appended only after the loop, so the re-added lines are not visited
            // again.
            foreach( var rev in revised )
            {
                ChartLinesChoosen.Add( rev );
            }
        }

        /// <summary>
        /// Opens the notes popup prefilled with the value of the last entry of SampleNotes1Based;
        /// an empty collection makes Last() throw, which ends in the catch below.
        /// </summary>
        void TapOpenSamplePopup()
        {
            try
            {
                _Dialog.OpenSampleNotesPopup(
                    SampleNotesCurrent + " P" + LanguageManager.Instance[277],
                                            _parameter.SampleNotes1Based.Last().Value,
                                            b => //OK
                                            {
                                                if (b == null)
                                                {
                                                    return; // cancelled popup
                                                }
                                                NotesSaving(b);
                                            }
                                                );
            }
            catch (Exception ex)
            {
                DL_E(@"835220e1-b2e1-46aa-9fb0-394ac576f10b", ex, @"95dc9264-62c9-4548-b81f-3e25c6b1f77b");
                PromptToast(LanguageManager.Instance[61]);
            }
        }

        /// <summary>
        /// Downloads the analysis through the session and opens the edit page that fits the
        /// analyzer: the customer page for J1, the analysis page otherwise.
        /// </summary>
        async Task TapToSaveAnalysis()
        {
            try
            {
                {
                    if (_parameter?.Customer == null
                        || _parameter?.Sito == null)
                    {
                        I(
                            @"FirstCustomerSiteIntervento", $"{nameof(AnalysisViewModel)}.{nameof(TapToSaveAnalysis)}");
                    }
                    else
                    {
                        I(
                            $"{nameof(AnalysisViewModel)}.{nameof(TapToSaveAnalysis)} IfCusSitInt: "
                            + $" {_parameter.Customer?.Id}-{_parameter.Sito?.Id}"
                            , $"{nameof(AnalysisViewModel)}.{nameof(TapToSaveAnalysis)}");
                    }
                    // Saving true and Saved false keep AppOnTrySuspendOrResume from offering its
                    // save prompt while this runs; OnViewAppearing resets Saving, and finally
                    // clears Busy.
                    _parameter.Saving = true;
                    _parameter.Saved = false;
                    Busy = true;
                    // Item1 is used as a customer with Sites and Interventi; only the Id of Item2
                    // is used, for the intervention slot when the page already has a customer and
                    // site.
                    var CustIntPum = await BaseContentViewModel._SessionService.AnalysisDownload1
                        (
                        _parameter?.Customer,
                        _parameter?.Sito,
                        _parameter.SampleNotes1Based
                        );

                    // Without Item1 there is nothing to open, so the method shows a toast and
                    // leaves with Saved still false.
                    if( CustIntPum.Item1 == null )
                    {
                        PromptToast( LanguageManager.Instance[61] );
                        return;
                    }
                    if (J1)
                    {
                        CustomerEditInfo info;

                        // Without a customer and site in the parameter, the downloaded customer's
                        // first site and that site's first intervention are used; either may be
                        // null and then passes a null Id.
                        if (_parameter?.Customer == null || _parameter?.Sito == null)
                        {
                            var firstCustomer = CustIntPum.Item1;
                            var firstSite = firstCustomer?.Sites?.FirstOrDefault();
                            var firstIntervento = firstSite?.Interventi?.FirstOrDefault();
							
                            I(
                                $"{nameof(AnalysisViewModel)}.{nameof(TapToSaveAnalysis)} NoCustSitInt Args.1sts:"
                                + $" {firstIntervento?.Id}-{CustIntPum.Item1?.Id}-{firstSite?.Id}" 
                                , 
                                $"{nameof(AnalysisViewModel)}.{nameof(TapToSaveAnalysis)}");
                            info = new CustomerEditInfo(
                                CustIntPum.Item1?.Id,
                                firstSite?.Id,
                                firstIntervento?.Id,
                                false,
                                true,
                                true,
                                false
                                ); ;
                        }
                        else
                        {
                            I(
                                $"{nameof(AnalysisViewModel)}.{nameof(TapToSaveAnalysis)} IfCusSitInt Args.1st: CUST!="
                                + $" {CustIntPum.Item2?.Id}-{_parameter.Customer?.Id}-{_parameter.Sito?.Id}"
                                , 
                                $"{nameof(AnalysisViewModel)}.{nameof(TapToSaveAnalysis)}");
                            // With a customer and site already chosen, their Ids are kept and only
                            // the intervention Id comes from Item2.
                            info = new CustomerEditInfo(
                                _parameter.Customer?.Id,
                                _parameter.Sito?.Id,
                                CustIntPum.Item2?.Id,
                                false,
                                true,
                                false,
                                false
                                );
                        }
                    
                        // This is not awaited, so Saved is set and the page may close while the
                        // navigation is still under way.
                        NavigateTo<CustomerEditViewModel, CustomerEditInfo>(info);
                    }
                    else
                    {
                        AnalysisEditInfo info = new AnalysisEditInfo(
                            CustIntPum.Item1?.Id,
                            false,
                            true
                            , true
                        );
                    
						//Questo è il metodo che apre la schermata successiva, ovvero quella ad esempio con la lista delle analisi
                        NavigateTo<EVVARIO.ViewModels.AnalysisEditViewModel, AnalysisEditInfo>(info);
                    }
                    // Saved is set only after navigation has started; from then on
                    // AppOnTrySuspendOrResume skips its save prompt.
                    _parameter.Saved = true;
                    // Off Windows this page is closed after the hand-off; on Windows it stays open
                    // behind the edit page.
                    if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                    {
                        NavigationService.Close(this);//Questo gestisce la schermata
                    }
                }
            }
            catch (Exception ex)
            {
                PromptToast(LanguageManager.Instance[61]);
                DL_E(@"e4ab6bc9-66ac-40d8-bee8-632eaa569f35", ex, @"c3b2c46a-3f01-4cd8-91c9-022fd5a7a2b3");
            }
            finally
            {
                // Busy is cleared on every path, the early return and errors included.
                Busy = false;
            }
        }

        /// <summary>
        /// This is async void, so nothing awaits it; that is why the catch wraps its own work in a
        /// try with an empty catch.
        /// </summary>
        async void TapsPrint()
        {
            try
            {
                PrintButtonBusy = true;
                // Recomputes SampleNotesEnabled and raises the bound properties now that
                // PrintButtonBusy is set.
                await IsSampleNotesAvailable();

                // The ticket is 0 unless a case below applies; the data-logger check comes last,
                // so it overrides the dealer case.
                CommandConstants.e_PrintTicket e_Ticket = ( CommandConstants.e_PrintTicket )0x00;

                // Both are needed: a snap-stage session with a manually saved analysis, and one of
                // the two listed dealers.
                if ( _SessionService?.Stage == EVVARIO.Services.e_SessionStage.Snap && _parameter.ManualAnalysisSaved  )
                {
                    if( Dealer == DEALER_ENUM.I_AUTO || Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS )
                    {
                        e_Ticket = ( CommandConstants.e_PrintTicket )0x80; 
                    }
                }
                if ( _SessionService.AnaSrv.AnalysisIsDataLogger                        )
                {
                    e_Ticket = ( CommandConstants.e_PrintTicket )0x81;
                }
                var success = _SessionService.PrintCurrentStart( e_Ticket );

                // On failure the busy flag is cleared and the properties raised again, but no
                // toast is shown on this path, unlike the catch.
                if ( !success )
                {
                    DL_E( $"{nameof( AnalysisViewModel )}{nameof( TapsPrint )} PrintCurrentStart:" + success.ToString(), null, @"Print failed in Analysis View Model" );
                    PrintButtonBusy = false;
                    await IsSampleNotesAvailable();
                }
            }
            catch( Exception ex )
            {
                try
                {
                    DL_E( $"{nameof( AnalysisViewModel )}{nameof( TapsPrint )}", ex, @"Print failed in Analysis View Model" );
                    PromptToast( LanguageManager.Instance[3165] );
                    PrintButtonBusy = false;
                    await IsSampleNotesAvailable();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Switches the pump to the opposite of PumpStatus; PumpButtonBusy is set here and this
        /// method does not reset it.
        /// </summary>
        async Task TapPump()
        {
            try
            {
                PumpButtonBusy = true;
                if (BaseContentViewModel._SessionService.PumpStatus)
                {
                    await BaseContentViewModel._SessionService.PumpStop( true );
                }
                else
                {
                    await BaseContentViewModel._SessionService.PumpStart( true );
                }
            }
            catch(Exception ex)
            {
                // Both directions end here, so an exception from PumpStop or PumpStart is logged
                // and reported with a toast.
                DL_E( @"e43b1169-fc51-41f0-be03-f9d59c8c033d", ex, @"Pump start failed in Analysis View Model" );
                PromptToast(
                    //Failed to successfully enable or disable pump
                    LanguageManager.Instance[3180]
                    );
            }
        }
    }
}
