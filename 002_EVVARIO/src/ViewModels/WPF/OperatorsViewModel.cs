/*
 * Lets the user edit the session's operator list. It copies the operators from the session
 * service's analyzer into an observable collection, lets a command remove entries, and writes the
 * collection back through the session service both on an explicit save and whenever the view
 * disappears. Before writing, blank operator names are filled with a localized label plus the
 * operator's one-based position. Save failures are always logged, but only the save command shows
 * them to the user as an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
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
    public class OperatorsViewModel : BaseContentViewModel
    {
        private readonly ObservableCollection<Operator> _operators;

        public OperatorsViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IMvxNavigationService navigation, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            HeaderText = LanguageManager.Instance[532, false];

            // The constructor copies the list, so removals change only this collection until a
            // save writes it back. If there is no analyzer or no list, the collection starts
            // empty.
            _operators = new ObservableCollection<Operator>(_SessionService.AnaSrv?.Operators ?? new System.Collections.Generic.List<Operator>());
        }

        public ObservableCollection<Operator> Operators => _operators;

        /// <summary>
        /// Every read of this property builds a new command instance. Busy is cleared before any
        /// alert is awaited.
        /// </summary>
        public IMvxCommand SaveCommand => new MvxCommand(async () =>
        {
            try
            {
                Busy = true;

                var result = await _Save();

                Log($@"{result} result from _Save", nameof(OperatorsViewModel));

                Busy = false;

                // A false result covers both a failure reported by UpdateOperators and an
                // exception that _Save caught and logged.
                if (!result)
                {
                    // user message
                    await PromptDisplayOnMainThread(new AlertMessage(
                        LanguageManager.Instance[702, false],
                        LanguageManager.Instance[3359, false],
                        LanguageManager.Instance[180, false],
                        false));
                }
            }
            catch (Exception e)
            {
                // This block only runs for exceptions thrown outside _Save, because _Save catches
                // its own.
                LogError($"Save Command Error", e, nameof(OperatorsViewModel));

                Busy = false;

                await PromptDisplayOnMainThread(new AlertMessage(
                    LanguageManager.Instance[702, false],
                    e.Message,
                    LanguageManager.Instance[180, false],
                    false));
            }
        });

        public IMvxCommand<Operator> DeleteCommand => new MvxCommand<Operator>(async op =>
            {
                try
                {
                    Log($"Deleting operator with id: {op?.Id}", nameof(OperatorsViewModel));

                    // Removing a null or absent operator returns false and changes nothing. The
                    // removal is persisted only by the next save.
                    Operators.Remove(op);
                }
                catch (Exception e)
                {
                    LogError($"Error deleting operator", e, nameof(OperatorsViewModel));

                    await PromptDisplayOnMainThread(new AlertMessage(
                        LanguageManager.Instance[702, false],
                        e.Message,
                        LanguageManager.Instance[180, false],
                        false));
                }
            });

        /// <summary>
        /// The base method runs before the save. The result of _Save is ignored here, so a failed
        /// save is only logged.
        /// </summary>
        public override async void ViewDisappearing()
        {
            try
            {
                base.ViewDisappearing();

                await _Save();
            }
            catch (Exception e)
            {
                LogError("Error Saving Operators View", e, nameof(OperatorsViewModel));
            }
        }
        
        private async Task<bool> _Save()
        {
            try
            {
                for (var i = 0; i < Operators.Count; i++)
                {
                    if (string.IsNullOrEmpty(Operators[i].Name))
                    {
                        // For example, an unnamed operator at index 2 is renamed to the label
                        // followed by 3.
                        Operators[i].Name = $"{LanguageManager.Instance[855, false]} {i + 1}";
                    }
                }

                var result = await _SessionService.UpdateOperators(Operators);

                return result;
            }
            catch (Exception e)
            {
                LogError("Error while _Save", e, nameof(OperatorsViewModel));

                return false;
            }
        }

        #region Logging

        /// <summary>
        /// CallerMemberName supplies the caller's name when no source is passed. Every call in this
        /// class passes the class name instead.
        /// </summary>
        private void Log(string msg, [CallerMemberName] string source = "OPS_I")
        {
            Logger.I(source + @": " + msg, "EVVARIO");
        }

        private void LogError(string msg, Exception e = null, [CallerMemberName] string source = "OPS_E")
        {
            Logger.E(source + @": " + msg, e, "EVVARIO");
        }

        #endregion
    }
}
