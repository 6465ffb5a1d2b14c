/*
 * Lists the backups stored in one archive file and restores a chosen one. On appearing, the view
 * model subscribes on the main thread to progress and session-stage messages, creates a fresh
 * cancellation source and runs LoadCommand, which asks the analyzer service for the archive's
 * entries and copies them into Backups. RestoreItemCommand takes BackupSelected, asks for
 * confirmation when memory slots already hold data, and restores through the same service while
 * feeding Progress. CancelCommand, ViewDisappeared and both commands share the single _cts, so a
 * cancel stops whichever operation currently holds its token. Failures are logged and published as
 * warning error messages instead of being thrown.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using AASW08_Lib.Core.Utils;
using e_ProgressType = EVVARIO.Functions.e_ProgressType;

namespace EVVARIO.ViewModels
{
    public class BackupListViewModel : BaseContentViewModel
    {
        private Services.IMemoriesService _memoriesService;
        /// <summary>
        /// Backing list for Backups, created once and refilled in place by LoadCommand so bindings
        /// keep the same instance.
        /// </summary>
        private ObservableCollection<Models.BackupItem> _backups;
        private Models.BackupItem _item;
        /// <summary>
        /// Shared cancellation source for load and restore; it is replaced rather than reset
        /// because a cancelled source cannot be reused.
        /// </summary>
        private CancellationTokenSource _cts;

        public BackupListViewModel(ILoggerFactory logP, Interfaces.IUtilInfo util, IMvxMessenger messenger, Services.IPrefService prefs, Interfaces.IUIDialog dialog, IMvxNavigationService navigation, Services.IMemoriesService memoriesService, Services.IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            // Falls back to an empty header when the language table returns null for this index.
            HeaderText = MITEVEX.Lang.Core.LanguageManager.Instance[2925] ?? "";
            _memoriesService = memoriesService;
            _backups = new ObservableCollection<Models.BackupItem>();
            _cts = new CancellationTokenSource();
        }

        #region ViewMethods

        public override void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();
                // Only archive save and load progress moves the bar, and other memory progress
                // types are ignored; the final 100 message published by RestoreItemCommand also
                // arrives here.
                SubscribeOnMainThread<Functions.MessageProgressMemory>(m =>
                {
                    try
                    {
                        if ((m.Type == e_ProgressType.BackupArchiveSave) || (m.Type == e_ProgressType.BackupArchiveLoad))
                        {
                            Progress = m.Progress;
                        }
                    }
                    catch (Exception e)
                    {
                        F("ex_ViewAppearing!", e);
                    }
                });
                SubscribeOnMainThread<Functions.MessageSessionStageChanged>(m =>
                {
                    try
                    {
                        I("OnStageChanged=" + m.Stage.ToString());
                        // Any stage other than Pinging sets Busy, so the view stays busy until the
                        // session is back at Pinging.
                        if (m is Functions.MessageSessionStageChanged && m.Stage == Services.e_SessionStage.Pinging)
                        {
                            Busy = false;
                        }
                        else
                        {
                            Busy = true;
                        }
                    }
                    catch (Exception e)
                    {
                        F("ex_ViewAppearing!", e, "E");
                    }
                });
                // A new source is needed because ViewDisappeared cancelled the previous one, and a
                // load started on that token would abort at once.
                _cts = new CancellationTokenSource();
                LoadCommand.Execute();
            }
            catch (Exception e)
            {
                F("ex_ViewAppearing", e, "BCK_E");
            }
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // Cancels any load or restore still running when the view leaves the screen.
            _cts?.Cancel();
        }

        #endregion ViewMethods

        #region Properties

        public ObservableCollection<Models.BackupItem> Backups
        {
            get { return _backups; }
        }

        public Models.BackupItem BackupSelected
        {
            get
            {
                return _item;
            }
            set
            {
                // SomethingSelected is re-raised only when the value actually changes, so
                // selecting the same item twice raises it once.
                bool changed = SetProperty(ref _item, value);
                if (changed)
                {
                    RaisePropertyChanged(() => SomethingSelected);
                }
                if (value != null)
                {
                    _item = value;
                }
            }
        }

        public bool SomethingSelected
        {
            get
            {
                return BackupSelected != null;
            }
        }

        #endregion Properties

        #region Commands

        public ICommand CancelCommand
        {
            get
            {
                // Each access builds a new command; cancelling leaves _cts cancelled, and only
                // ViewAppearing and RestoreItemCommand create a new one.
                return new MvxCommand(() =>
                {
                    try
                    {
                        F("CancelCommand", null, "TVM");
                        _cts?.Cancel();
                    }
                    catch (Exception e)
                    {
                        F("ex_CancelCommand!", e, "TVM");
                    }
                });
            }
        }

        public IMvxCommand LoadCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    try
                    {
                        // Progress and Busy are reset again in finally, so the view returns to
                        // idle whether listing succeeds or fails.
                        Progress = 0;
                        Busy = true;

                        // 壓縮檔全名
                        string zipfullname = Functions.PrefProvider.Instance.BackupFullPath;
                        D("Load backup zip file :" + zipfullname);

                        // 列出全部檔案
                        var result = await _SessionService.AnaSrv.BackupArchiveList(zipfullname, _cts.Token);
                        Services.AnalyzerService.BackupArchiveErrors err = result.Item1;
                        List<Models.BackupItem> list = result.Item2;
                        D(string.Format("List OK, Backups={0}, status={1}", list?.Count, err.ToString()));
                        // A status other than None is reported as a warning with its numeric code,
                        // but the returned list is still shown.
                        if (err != Services.AnalyzerService.BackupArchiveErrors.None)
                        {
                            var msg = new Functions.MessageErrors(this, Functions.MessageErrors.e_ErrorStage.BackupFailed, Functions.MessageErrors.e_ErrorLevel.Warning, MITEVEX.Lang.Core.LanguageManager.Instance[2831] + ": " + ((int)err).ToString());
                            _Messenger.Publish(msg);
                        }
                        // The collection is replaced rather than merged, so reloading does not
                        // duplicate entries.
                        _backups.Clear();
                        foreach (var l in list)
                        {
                            _backups.Add(l);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception from the listing call ends up here and is published as a
                        // warning carrying the exception message.
                        F("ex_LoadCommand!", e);
                        var msg = new Functions.MessageErrors(this, Functions.MessageErrors.e_ErrorStage.BackupFailed, Functions.MessageErrors.e_ErrorLevel.Warning, MITEVEX.Lang.Core.LanguageManager.Instance[2901] + ": " + e.Message);
                        _Messenger.Publish(msg);
                    }
                    finally
                    {
                        Busy = false;
                        Progress = 0;
                    }
                });
            }
        }

        public ICommand RestoreItemCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    try
                    {
                        I("Load backup item :" + BackupSelected?.File);
                        Busy = true;
                        // Stops a load that still uses the shared token before the restore starts
                        // on a fresh one.
                        _cts?.Cancel();
                        _cts = new CancellationTokenSource();
                        Progress = 0;
                        // This check comes after Busy and the new token, so an empty selection
                        // shows a toast and still runs finally, which publishes progress 100.
                        if (BackupSelected == null)
                        {
                            _Dialog.PromptToast(MITEVEX.Lang.Core.LanguageManager.Instance[259]);
                            return;
                        }
                        // Restoring over existing memory slots needs a Yes answer, and Cancel
                        // returns without touching the data; a null slot list counts as empty.
                        if (_SessionService.AnaSrv.MemorySlots?.Count > 0)
                        {
                            bool ans = await _Dialog.PromptDisplayOnMainThread(Models.AlertMessage.YesCancelQuestion(MITEVEX.Lang.Core.LanguageManager.Instance[2833]));
                            if (!ans)
                            {
                                W($"ignore, current MemorySlots is not empty, but user choose cancel. list name={BackupSelected.File}, currentMemoryCount={_SessionService.AnaSrv.MemorySlots?.Count}");
                                return;
                            }
                        }
                        I("Load backup item :" + BackupSelected.File + ", and confirmed!");
                        Services.AnalyzerService.BackupArchiveErrors err;
                        // 解壓縮&讀取全部檔案
                        err = await _SessionService.AnaSrv.BackupArchiveRestore(BackupSelected.File, p => { Progress = p; }, _cts.Token);
                        // The event is tracked after the restore call whatever error code it
                        // returned.
                        Functions.AppCenterUtils.TrackEvent("BackupEvent", new Dictionary<string, string>
                        {
                            { "LIST_ITEM", BackupSelected.File }
                        });

                        if (err != Services.AnalyzerService.BackupArchiveErrors.None)
                        {
                            var msg = new Functions.MessageErrors(this, Functions.MessageErrors.e_ErrorStage.BackupFailed, Functions.MessageErrors.e_ErrorLevel.Warning, MITEVEX.Lang.Core.LanguageManager.Instance[2832] + ", errcode=" + ((int)err).ToString());
                            _Messenger.Publish(msg);
                        }
                    }
                    catch (Exception e)
                    {
                        F("ex_LoadCommand!", e);
                        var msg = new Functions.MessageErrors(this, Functions.MessageErrors.e_ErrorStage.BackupFailed, Functions.MessageErrors.e_ErrorLevel.Warning, MITEVEX.Lang.Core.LanguageManager.Instance[2901] + ", errcode=" + e.Message);
                        _Messenger.Publish(msg);
                    }
                    finally
                    {
                        Busy = false;
                        // Publishes BackupArchiveLoad progress 100 on every exit path, including
                        // early returns and failures; the subscription from ViewAppearing turns it
                        // into Progress = 100.
                        _Messenger.Publish(new Functions.MessageProgressMemory(this, e_ProgressType.BackupArchiveLoad, 100, null, null));
                        I("Load backup item completed");
                    }
                });
            }
        }

        #endregion Commands

        #region Tools

        /// <summary>
        /// Prefixes each log line with a tag; because of CallerMemberName the tag is the calling
        /// member's name unless a tag is passed explicitly.
        /// </summary>
        private void D(string log, [CallerMemberName] string tag = "BCK_D") { MITEVEX.Utility.Core.Logger.D(tag + ", " + log); }

        private void I(string log, [CallerMemberName] string tag = "BCK_I") { MITEVEX.Utility.Core.Logger.I(tag + ", " + log); }

        private void W(string log, [CallerMemberName] string tag = "BCK_W") { MITEVEX.Utility.Core.Logger.W(tag + ", " + log); }

        /// <summary>
        /// Follows the same pattern as D but hands the exception to Logger.E; the tag is the third
        /// parameter, so calls must pass ex or null before an explicit tag such as "TVM".
        /// </summary>
        private void F(string log, Exception ex = null, [CallerMemberName] string tag = "BCK_E") { MITEVEX.Utility.Core.Logger.E(tag + ", " + log, ex); }

        #endregion Tools
    }
}
