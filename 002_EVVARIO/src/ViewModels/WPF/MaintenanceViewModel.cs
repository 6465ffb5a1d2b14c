/*
 * Reads a device's maintenance reminder settings (an on/off flag, an expiry year, month and day,
 * and a notice value) through the session service each time the view appears, and writes them back
 * on save. Each setting is held twice: an Origin copy with the values as read and a Save copy that
 * the bound properties edit. Save compares the two copies and writes only when a read has
 * succeeded and something has changed. The view closes only after the device accepts the write.
 */
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Navigation;
using EVVARIO.Models;
using Microsoft.Extensions.Logging;
using SW.ACL;

namespace EVVARIO.ViewModels.WPF
{
    public class MaintenanceViewModel : BaseContentViewModel
    {
        #region 私有變數
        /// <summary>
        /// Set only after a read succeeds. It gates both the expiry getter and saving, so a failed
        /// read leaves save doing nothing.
        /// </summary>
        private bool _J1DataLoaded;
        /// <summary>
        /// Origin fields keep the values as read and Save fields keep the edited values. isUpdated
        /// compares each pair.
        /// </summary>
        private bool _A41RemainderEnableOrigin, _A41RemainderEnableSave;
        private UInt16 _A41RemainderExpireYearOrigin, _A41RemainderExpireYearSave;
        private byte _A41RemainderExpireMonthOrigin, _A41RemainderExpireMonthSave;
        private byte _A41RemainderExpireDayOrigin, _A41RemainderExpireDaySave;
        private byte _A41RemainderNoticeOrigin, _A41RemainderNoticeSave; 
        #endregion
        public MaintenanceViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IMvxNavigationService navigation, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
        }
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            try
            {
                Busy = true;
                // Reset on every appearance, so a failed re-read cannot save values left over from
                // an earlier read.
                _J1DataLoaded = false;
                #region 讀取裝置內容
                try
                {
                    var rdata = await _SessionService.MaintenanceReminderRead();

                    {
                        _J1DataLoaded = true;

                        // The enable flag is taken from the result's success field.
                        _A41RemainderEnableOrigin = rdata.success;
                        _A41RemainderExpireYearOrigin = rdata.year;
                        _A41RemainderExpireMonthOrigin = rdata.month;
                        _A41RemainderExpireDayOrigin = rdata.day;
                        _A41RemainderNoticeOrigin = rdata.noticeDayBeforeToExpire;

                        // Copying Origin into Save makes isUpdated return false until the user
                        // edits something.
                        _A41RemainderEnableSave = _A41RemainderEnableOrigin;
                        _A41RemainderExpireYearSave = _A41RemainderExpireYearOrigin;
                        _A41RemainderExpireMonthSave = _A41RemainderExpireMonthOrigin;
                        _A41RemainderExpireDaySave = _A41RemainderExpireDayOrigin;
                        _A41RemainderNoticeSave = _A41RemainderNoticeOrigin;

                        // The fields were assigned directly rather than through SetProperty, so
                        // every binding is refreshed here.
                        await RaiseAllPropertiesChanged();
                    }
                }
                catch (Exception exp)
                {
                    Logger.E($"Load of {nameof(MaintenanceViewModel)} has failed.", exp);
                    PromptToast(LanguageManager.Instance[AppLang.ALERT_Fail]);
                }
                #endregion
                Busy = false;
            }
            catch (Exception exp)
            {
                Logger.E("JMessage load has failed.", exp);
            }
        }

        #region Properties
        public bool Retailer { get { return LicenseLevelManager.Instance.IsRetailerOrMore; } }
        /// <summary>
        /// Shown only when the license level is retailer or higher and J1 is false.
        /// </summary>
        public bool RemainderEnableVisible { get { return Retailer && !J1; } }

        public bool RemainderEnabled { get { return _A41RemainderEnableSave; } set { SetProperty(ref _A41RemainderEnableSave, value); } }
        public DateTime RemainderExpire
        {
            get
            {
                // Falls back to the current date when nothing is loaded. It also falls back when
                // the stored fields do not form a valid date, for example month 0 or day 31 with
                // month 4, because the DateTime constructor throws and the catch swallows it.
                var date = DateTime.Now;
                try
                {
                    if (_J1DataLoaded)
                        date = new DateTime(_A41RemainderExpireYearSave, _A41RemainderExpireMonthSave, _A41RemainderExpireDaySave);
                }
                catch { }
                return date;
            }
            set
            {
                // A picked date is split into the year, month and day fields that save sends to
                // the device.
                _A41RemainderExpireYearSave = (ushort)value.Year;
                _A41RemainderExpireMonthSave = (byte)value.Month;
                _A41RemainderExpireDaySave = (byte)value.Day;
            }
        }
        public byte RemainderNotice { get { return _A41RemainderNoticeSave; } set { SetProperty(ref _A41RemainderNoticeSave, value); } }
        #endregion


        /// <summary>
        /// Each read of this property creates a new command.
        /// </summary>
        public IMvxCommand SaveCommand { get { return new MvxCommand(async () => { await onSave(); }); } }

        private async Task onSave()
        {
            try
            {
                Busy = true;
                // When nothing was loaded or nothing changed, no write happens and the view stays
                // open.
                if (_J1DataLoaded && isUpdated())
                {
                    /// 寫入裝置內容
                    if (await _SessionService.MaintenanceReminderWrite(_A41RemainderEnableSave,
                        _A41RemainderExpireYearSave, _A41RemainderExpireMonthSave, _A41RemainderExpireDaySave, _A41RemainderNoticeSave))
                    {
                        // Closes only when the write reports success. A false result keeps the
                        // view open and shows a failure toast.
                        await NavigationService.Close(this);
                    }
                    else
                    {
                        PromptToast(LanguageManager.Instance[AppLang.ALERT_Fail]);
                        Logger.E("康拓合約設定失敗！", null);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.E("維護時間寫入失敗！", exp);
                // An exception from the write is shown as an alert on the main thread, with the
                // exception message as its text.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[AppLang.FAILED], exp.Message, LanguageManager.Instance[AppLang.CLOSE], false));
            }
            finally
            {
                Busy = false;
            }
        }
        /// <summary>
        /// Returns true if any of the five pairs differ. For example, a notice changed from 7 to 14
        /// with everything else unchanged gives true.
        /// </summary>
        private bool isUpdated()
        {
            return !(_A41RemainderEnableOrigin == _A41RemainderEnableSave && _A41RemainderExpireYearOrigin == _A41RemainderExpireYearSave
                && _A41RemainderExpireMonthOrigin == _A41RemainderExpireMonthSave && _A41RemainderExpireDayOrigin == _A41RemainderExpireDaySave
                && _A41RemainderNoticeOrigin == _A41RemainderNoticeSave);
        }
    }
}
