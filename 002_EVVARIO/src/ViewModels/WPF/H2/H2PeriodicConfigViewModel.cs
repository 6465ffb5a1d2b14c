/*
 * Exposes a saved H2 periodic-test configuration to a WPF view through an H2PeriodicCalculator
 * that holds all the editable state. The constructor loads the calculator from the APP_H2_PERIODIC
 * preference. It also hooks the calculator's change notifications so they are re-raised from this
 * view model. Every bindable property reads from or writes to that one calculator instance.
 * SaveCommand writes the calculator back to preferences and closes the view, and ViewDisappearing
 * offers the same save when unsaved edits remain.
 */
using static EVVARIO.Functions.Prefs;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.ViewModels;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using System.ComponentModel;
using System.Windows.Input;

namespace EVVARIO.ViewModels.WPF.H2
{
    public class H2PeriodicConfigViewModel : BaseContentViewModel
    {
        public H2PeriodicConfigViewModel(
            ILoggerFactory logP,
            IUtilInfo util,
            IMvxNavigationService navigation,
            IMvxMessenger messenger,
            IPrefService prefs,
            IUIDialog dialog,
            IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            HeaderText = LanguageManager.Instance[3255];
            FooterVisibled = false;
            IsBusy = false;
            // The handler is handed to Load so the calculator's PropertyChanged events reach the
            // view; values derived inside the calculator, such as DutyCycleStats, can only refresh
            // this way because this class never raises them itself.
            _periodic = H2PeriodicCalculator.Load(_Prefs.Get<APP_H2_PERIODIC>(), PropertyChanged_PropertyChanged);
            LogI("");
        }

        /// <summary>
        /// The event args are forwarded unchanged, so a notification for a name like "CleanMinutes"
        /// matches the wrapper below only because the wrappers use the calculator's property names.
        /// </summary>
        private void PropertyChanged_PropertyChanged(object sender, PropertyChangedEventArgs e) => RaisePropertyChanged(e);

        /// <summary>
        /// On leaving the view with unsaved edits, asks the user whether to save. A confirmed
        /// prompt runs the same save-and-close path as the save button, and a declined prompt
        /// writes nothing to preferences here.
        /// </summary>
        public override async void ViewDisappearing()
        {
            try
            {
                // The base handling runs before the prompt, so it happens whether or not the user
                // saves.
                base.ViewDisappearing();
                if (IsChanged)
                {
                    var alert = new AlertMessage(
                    LanguageManager.Instance[2900],
                    LanguageManager.Instance[3243],
                    LanguageManager.Instance[47],
                    LanguageManager.Instance[3143]
                    );
                    bool confirm = await PromptDisplayOnMainThread(alert);
                    if (confirm)
                    {
                        SaveCommand.Execute();
                    }
                }
            }
            catch (Exception err)
            {
                // The catch keeps any failure from the prompt or the save from escaping this async
                // void method, where it could not be caught by a caller.
                Logger.E($"", err);
            }
        }

        #region Property

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => _isBusy = value;
        }

        public List<EnumTrans<GAS_LINE_ENUM>> InputModes
        {
            get => _periodic.InputModes;
        }

        /// <summary>
        /// Single source of truth for every setting below; the wrappers keep no copies.
        /// </summary>
        private H2PeriodicCalculator _periodic;
        /// <summary>
        /// Reports whether the calculator's values differ from what was loaded, as the calculator
        /// judges it; this drives the prompt in ViewDisappearing.
        /// </summary>
        public override bool IsChanged
        {
            get => _periodic.IsChanged;
        }

        public UInt16 AutoZeroMinutes
        {
            get => _periodic.AutoZeroMinutes;
            set => _periodic.AutoZeroMinutes = value;
        }
        /// <summary>
        /// Each Min/Max pair is read from the calculator for the view to bind as input limits; this
        /// class does not check values against them.
        /// </summary>
        public UInt16 AutoZeroMinutesMin => _periodic.AutoZeroMinutesMin;
        public UInt16 AutoZeroMinutesMax => _periodic.AutoZeroMinutesMax;
        public UInt16 L1TestLengthMinutesMin => _periodic.L1TestLengthMinutesMin;
        public UInt16 L1TestLengthMinutesMax => _periodic.L1TestLengthMinutesMax;
        public UInt16 L1TestLengthMinutes
        {
            get => _periodic.L1TestLengthMinutes;
            set => _periodic.L1TestLengthMinutes = value;
        }

        public System.UInt16 FrequencySec
        {
            get => _periodic.FrequencySec;
            set => _periodic.FrequencySec = value;
        }
        public GAS_LINE_ENUM InputMode
        {
            get => _periodic.InputMode;
            set => _periodic.InputMode = value;
        }

        public bool L2Visible => _periodic.L2Visible;

        public string LineMode
        {
            get => _periodic.LineMode;
        }
        public bool L1L2Clean
        {
            get => _periodic.L1L2Clean;
            set => _periodic.L1L2Clean = value;
        }

        public UInt16 L2TestLengthMinutesMin => _periodic.L2TestLengthMinutesMin;
        public UInt16 L2TestLengthMinutesMax => _periodic.L2TestLengthMinutesMax;
        public UInt16 L2TestLengthMinutes
        {
            get => _periodic.L2TestLengthMinutes;
            set => _periodic.L2TestLengthMinutes = value;
        }

        public UInt16 CleanMinutesMin => _periodic.CleanMinutesMin;
        public UInt16 CleanMinutesMax => _periodic.CleanMinutesMax;
        public UInt16 CleanMinutes
        {
            get => _periodic.CleanMinutes;
            set => _periodic.CleanMinutes = value;
        }

        public UInt16 PauseMinutesMin => _periodic.PauseMinutesMin;
        public UInt16 PauseMinutesMax => _periodic.PauseMinutesMax;
        public UInt16 PauseMinutes
        {
            get => _periodic.PauseMinutes;
            set => _periodic.PauseMinutes = value;
        }

        /// <summary>
        /// Read-only results computed by the calculator from the minute settings above; they have
        /// no setters here.
        /// </summary>
        public UInt16 DutyCycleMinutes => _periodic.DutyCycleMinutes;
        public string DutyCycleStats => _periodic.DutyCycleStats;

        public UInt16 CyclesMin => _periodic.CyclesMin;
        public UInt16 CyclesMax => _periodic.CyclesMax;
        public UInt16 Cycles
        {
            get => _periodic.Cycles;
            set => _periodic.Cycles = value;
        }
        public string CyclesTotalDuration => _periodic.CyclesTotalDuration;

        /// <summary>
        /// Statistics computed by the calculator for the view to display.
        /// </summary>
        public int CSVFilesGeneratedStatistic => _periodic.CSVFilesGeneratedStatistic;
        public int CSVSamplesGeneratedStatistic => _periodic.CSVSamplesGeneratedStatistic;

        public bool StartDateEnabled
        {
            get => _periodic.StartDateEnabled;
            set => _periodic.StartDateEnabled = value;
        }
        public int CSVSamplesPerFile
        {
            get => _periodic.CSVSamplesPerFile;
            set => _periodic.CSVSamplesPerFile = value;
        }


        public string CSVSeparator
        {
            get => _periodic.CSVSeparator;
            set => _periodic.CSVSeparator = value;
        }

        public DateTime? StartDate
        {
            get => _periodic.StartDate;
            set => _periodic.StartDate = value;
        }

        /// <summary>
        /// Each read builds a new command. Save runs synchronously before the first await, so
        /// preferences are written before Execute returns unless Save throws.
        /// </summary>
        public IMvxCommand SaveCommand
        {
            get => new MvxCommand(async () =>
            {
                try
                {
                    _periodic.Save(_Prefs);
                    await NavigationService.Close(this);
                }
                catch (Exception err)
                {
                    // A failed save leaves the view open and shows the exception message, so the
                    // user can correct values and retry.
                    AlertMessage alert = new AlertMessage(
                    LanguageManager.Instance[702],
                    err.Message,
                    LanguageManager.Instance[180]
                );
                    await PromptDisplayOnMainThread(alert);
                }
            });
        }

        #endregion

        #region Private functions

        /// <summary>
        /// The compiler fills callMemberNameP with the calling member's name, so the constructor's
        /// LogI("") logs ".ctor " with a trailing space.
        /// </summary>
        private void LogI(string mesgP, [System.Runtime.CompilerServices.CallerMemberName] string callMemberNameP = "PERIODIC_I")
            => Logger.I(callMemberNameP + " " + mesgP);

        /// <summary>
        /// Uses the same caller-name prefixing as LogI and passes the optional exception to the
        /// logger.
        /// </summary>
        private void LogE(string mesgP, Exception errP = null, [System.Runtime.CompilerServices.CallerMemberName] string callMemberNameP = "PERIODIC_E")
            => Logger.E(callMemberNameP + " " + mesgP, errP);

        #endregion
    }
}
