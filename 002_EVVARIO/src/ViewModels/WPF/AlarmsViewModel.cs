/*
 * Presents the analyzer's alarm slots as an editable list and writes deletions back through the
 * session service. DisplayAlarms reads AnalyzerDataProvider.AnalyzerData.AlarmsToList. It keeps
 * every slot in _listCache but shows only those whose Type is not 0 in Alarms, so Type 0 acts as a
 * free slot. DeleteCommand sets a slot's Type to 0 and sends the whole cached list,
 * AddAlarmCommand opens the editor on the first free slot, and EditCommand opens it on the chosen
 * alarm. The list is built at construction and rebuilt whenever a MessagePrefsChanged with
 * AlarmsDownloaded or AlarmsUpdated arrives after the view has appeared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace EVVARIO.ViewModels.WPF
{
    public class AlarmsViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Bound list of the alarms in use. This instance is only assigned in the constructor and
        /// is otherwise cleared and refilled, so bindings to Alarms stay attached.
        /// </summary>
        private ObservableCollection<Alarm> _alarms;

        /// <summary>
        /// Every slot from the last read, free ones included, in the analyzer's order.
        /// DeleteCommand sends this list as the full alarm set, which is why free slots are kept
        /// here too.
        /// </summary>
        private List<Alarm> _listCache;

        private Alarm _alarmSelected;

        #region Ctors
        /// <summary>
        /// Sets the header and fills the lists once. Any exception is only logged, so the instance
        /// is still created.
        /// </summary>
        public AlarmsViewModel(
            ILoggerFactory logP,
            IUtilInfo util,
            IMvxMessenger messenger,
            IPrefService prefs,
            IUIDialog dialog,
            IMvxNavigationService navigation,
            IVComService vcomService) :
            base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            try
            {
                HeaderText = LanguageManager.Instance[LangResources.LogbookAlarms];

                _alarms = new ObservableCollection<Alarm>();
                _listCache = new List<Alarm>();

                DisplayAlarms();
            }
            catch (Exception e)
            {
                E(nameof(AlarmsViewModel), e);
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Rebuilds both lists from the analyzer data. With five slots of which two have Type 0,
        /// Alarms gets three items, _listCache gets five, and the log reads "Alarms count: 3/5".
        /// </summary>
        private void DisplayAlarms()
        {
            _ = UISafe(() =>
            {
                {
                    // Clear current list of alarms.
                    Alarms.Clear();
                    // Cleared together with Alarms so that repeated calls do not duplicate slots.
                    _listCache.Clear();

                    foreach (var a in AnalyzerDataProvider.AnalyzerData.AlarmsToList)
                    {
                        switch (a.Type)
                        {
                            // Type 0 slots are hidden from the view but stay in the cache.
                            case 0:
                                _listCache.Add(a);
                                break;

                            default:
                                Alarms.Add(a);
                                _listCache.Add(a);
                                break;
                        }
                    }

                    I("Alarms count: " + Alarms.Count.ToString() + "/" + _listCache.Count.ToString());
                }
            }, true);
        }
        #endregion

        #region Properties
        public ObservableCollection<Alarm> Alarms
        {
            get
            {
                return _alarms;
            }
        }

        public Alarm AlarmSelected
        {
            get { return _alarmSelected; }
            set
            {
                SetProperty(ref _alarmSelected, value);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Command to edit an alarm item.
        /// Takes corresponding Alarm element as parameter.
        /// </summary>
        public IMvxCommand<Alarm> EditCommand
        {
            get
            {
                // A new command object is built on each read of the property. The alarm is passed
                // unchanged to AlarmEditViewModel, and navigation failures are logged and shown as
                // an alert.
                return new MvxCommand<Alarm>(async (Alarm passedInAlarmItem) =>
                {
                    try
                    {
                        // Navigate to alarm edit screen.
                        await NavigateTo<AlarmEditViewModel, Alarm>(passedInAlarmItem);
                    }
                    catch (Exception e)
                    {
                        E(nameof(EditCommand), e);
                        await PromptDisplayOnMainThread(
                            new AlertMessage(
                                LanguageManager.Instance[LangResources.Alert],
                                e.Message,
                                LanguageManager.Instance[LangResources.Ok],
                                false));
                    }
                });
            }
        }

        /// <summary>
        /// Command to delete an alarm item.
        /// Takes corresponding Alarm element as parameter.
        /// </summary>
        public IMvxCommand<Alarm> DeleteCommand
        {
            get
            {
                return new MvxCommand<Alarm>(async (Alarm passedInAlarmItem) =>
                {
                    try
                    {
                        // A null parameter is turned into an exception so that it reaches the
                        // alert in the catch block.
                        if (passedInAlarmItem == null)
                        {
                            throw new Exception(LanguageManager.Instance[LangResources.CommMessage1]);
                        }

                        // Set selected alarm to null position (position: 0).
                        passedInAlarmItem.Type = 0;

                        // Pass alarm list by copying to new list and view model data.
                        AASW08_Lib.Core.Data.Analyzer.Alarms alarms = AnalyzerDataProvider.AnalyzerData.Alarms.Copy();
                        // Both lists are filled with the same object references, so an item taken
                        // from Alarms is the same object held in _listCache, and setting its Type
                        // to 0 above already shows in the copy passed here. The displayed list is
                        // not changed by this command.
                        alarms.NumberSet(_listCache.ToList());

                        // Update alarms to PMD.
                        if (await _SessionService.UpdateAlarms(alarms))
                        {
                            // On success only a toast is shown. The visible list is rebuilt only
                            // by DisplayAlarms, for example when an AlarmsUpdated message is
                            // received.
                            PromptToast(LanguageManager.Instance[LangResources.SystemSettings8]);
                        }
                        else
                        {
                            // A false result from UpdateAlarms is reported with the
                            // download-failure text rather than an exception message.
                            await PromptDisplayOnMainThread(
                                new AlertMessage(
                                    LanguageManager.Instance[LangResources.Alert],
                                    LanguageManager.Instance[LangResources.LogbookDownloadFail],
                                    LanguageManager.Instance[LangResources.Ok],
                                    false));
                        }
                    }
                    catch (Exception e)
                    {
                        E(nameof(DeleteCommand), e);
                        await PromptDisplayOnMainThread(
                            new AlertMessage(
                                LanguageManager.Instance[LangResources.Alert],
                                e.Message,
                                LanguageManager.Instance[LangResources.Ok],
                                false));
                    }
                });
            }
        }

        /// <summary>
        /// Command to add new alarm.
        /// </summary>
        public IMvxCommand AddAlarmCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    try
                    {
                        Alarm alarmTemp = null;
                        // Scans the analyzer data directly rather than _listCache and takes the
                        // first slot with Type 0 as the place for the new alarm.
                        foreach (var a in AnalyzerDataProvider.AnalyzerData.AlarmsToList)
                        {
                            if (a.Type == 0)
                            {
                                alarmTemp = a;
                                break;
                            }
                        }

                        if (alarmTemp != null)
                        {
                            // Navigate to alarm edit screen.
                            await NavigateTo<AlarmEditViewModel, Alarm>(alarmTemp);
                        }
                        else
                        {
                            // When no free slot is left, the limit message is shown instead of
                            // opening the editor.
                            PromptToast(LanguageManager.Instance[LangResources.MessageAlarmsLimit]);
                        }
                    }
                    catch (Exception e)
                    {
                        E(nameof(AddAlarmCommand), e);
                        await PromptDisplayOnMainThread(
                            new AlertMessage(
                                LanguageManager.Instance[LangResources.Alert],
                                e.Message,
                                LanguageManager.Instance[LangResources.Ok],
                                false));
                    }
                });
            }
        }
        #endregion

        #region View Model
        public override void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();
                // Re-reads the alarms when they are downloaded or updated, and other statuses are
                // ignored. Errors inside the handler are logged and do not leave it.
                SubscribeOnMainThread<MessagePrefsChanged>(x =>
                {
                    try
                    {
                        switch (x.Status)
                        {
                            case MessagePrefsChanged.e_PrefStatus.AlarmsDownloaded:
                            case MessagePrefsChanged.e_PrefStatus.AlarmsUpdated: // what an alarm write publishes
                                {
                                    I("Download alarms.");
                                    DisplayAlarms();
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        E(nameof(x), e, "You did great, yo!");
                    }
                }, ToString(), true);
            }
            catch (Exception e)
            {
                E(nameof(ViewAppearing), e, "Session Write Params View Error");
            }
        }
        #endregion

        #region Log Utility
        /// <summary>
        /// Prefixes the message with the calling member's name, or with an explicitly passed
        /// caller, and tags the entry with this class name. In the constructor the compiler fills
        /// caller with ".ctor".
        /// </summary>
        private void I(string m, [System.Runtime.CompilerServices.CallerMemberName] String caller = "ALARM_I")
        {
            Logger.I(caller + ": " + m, nameof(AlarmsViewModel));
        }

        private void E(string m, Exception e = null, [System.Runtime.CompilerServices.CallerMemberName] String caller = "ALARM_E")
        {
            Logger.E(caller + ": " + m, e, nameof(AlarmsViewModel));
        }
        #endregion
    }
}
