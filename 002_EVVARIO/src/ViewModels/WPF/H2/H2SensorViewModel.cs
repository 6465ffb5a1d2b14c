/*
 * Loads and saves the linearization settings (an enable flag plus an array of correction
 * coordinates) for the one sensor handed in through Prepare. Initialize reads them from the
 * analyzer's cached K2 configuration blocks for infrared CO2, CH4 and CO sensors, or from the
 * session service by sensor position for all other sensors. It fills backing fields and then
 * raises every property change at once. If an infrared coordinate set is null, the user is
 * alerted, the set is reset and it is saved right away without closing. LinearSave writes edits
 * back through the matching session-service call, is guarded by the shared Busy flag, and closes
 * the view when started from LinearSaveCommand.
 */
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.K2.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using SW.ACL;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace EVVARIO.ViewModels.WPF.H2
{
    public class H2SensorViewModel : BaseContentViewModel<H2SensorEditInfo>
    {
        //普通完整
        private Sensor _sensor;

        string linearPath;
        public string LinearPath
        {
            get => linearPath; set
            {
                SetProperty(ref linearPath, value);
            }
        }
        bool linearEnabled;
        public bool LinearEnabled
        {
            get => linearEnabled;
            set
            {
                SetProperty(ref linearEnabled, value);
            }
        }
        /// <summary>
        /// True only when the K2_OR_H2 flag from the base holds and the license level is retailer
        /// or higher.
        /// </summary>
        public bool K2_OR_H2_Dealer => K2_OR_H2 && LicenseLevelManager.Instance.IsRetailerOrMore;
        int linearCount;
        public int LinearCount
        {
            get => linearCount; set
            {
                SetProperty(ref linearCount, value);
            }
        }
        CORRECTION_TYPE[] linearCoords;
        /// <summary>
        /// Flat coordinate list bound to the editor; for infrared CO2 it is the device's two
        /// coordinate arrays joined end to end.
        /// </summary>
        public CORRECTION_TYPE[] LinearCoords
        {
            get => linearCoords;
            set
            {
                // SetProperty returns true only when the value changed, so LinearDump is re-raised
                // just then; Initialize writes the backing field directly and relies on
                // RaiseAllPropertiesChanged instead.
                if (SetProperty(ref linearCoords, value))
                {
                    RaisePropertyChanged(nameof(LinearDump));
                }
            }
        }
        public string LinearDump => DataStructsFunctions.ToDumpLinear(LinearCoords);
        /// <summary>
        /// Each read builds a new command, which runs the async void overload that saves and then
        /// closes the view.
        /// </summary>
        public IMvxCommand LinearSaveCommand => new MvxCommand(() => LinearSave());
        /// <summary>
        /// Record read for non-infrared sensors, kept so LinearSave sends back the same record with
        /// only the flag and coordinates replaced.
        /// </summary>
        SENSOR_CORRECTION linearSource;
        public H2SensorViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IMvxNavigationService navigation, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
        }
        #region
        /// <summary>
        /// CallerMemberName puts the calling method's name in front of the message; the default
        /// text only applies when no caller name is supplied.
        /// </summary>
        private void Log(string s, [CallerMemberName] string memberName = "SENSOR_I")
        {
            Logger.I($"{memberName}: " + s, "");
        }
        private void LogE(string s, Exception ep = null, [CallerMemberName] string memberName = "SENSOR_E")
        {
            Logger.E($"{memberName}: " + s, ep);
        }

        public override async Task Initialize()
        {
            try
            {
                // Set before any reads; the finally block clears it again on every path, errors
                // included.
                Busy = true;
                HeaderText = LanguageManager.Instance[STRID.IDS_CALIB] + "- " + _sensor.Name;
                if (_sensor.IR)
                {
                    Logger.I($"{_sensor.Gas}");
                    if (_sensor.Gas == SENS_GAS_TYPE_ENUM.CO2_VOL)
                    {
                        // A cached block of another type throws into the catch below, which shows
                        // the message as an alert.
                        if (!(AnalyzerDataProvider.AnalyzerData.Configuration0 is K2Configuration0 k02))
                            throw new Exception("k2config0 is not valid");
                        // Backing fields are written directly, so no change notification fires
                        // until RaiseAllPropertiesChanged at the end.
                        linearEnabled = k02.IRLinearCO2Enabled;
                        Logger.I($"config0: linearCO2Enabled: {linearEnabled} ,Coordinates0015: {k02.IRLinearCO2Coordinates0015}, Coordinates1631:{k02.IRLinearCO2Coordinates1631}");
                        if (k02.IRLinearCO2Coordinates0015 == null || k02.IRLinearCO2Coordinates1631 == null)
                        {
                            Logger.E("k02.coordinates is null");
                            var res = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[STRID.IDS_ERR_REMINDER], LanguageManager.Instance[STRID.IDS_EMPTY], LanguageManager.Instance[STRID.IDS_CANCEL]));
                            // After the alert closes, the coordinates are reset through the
                            // configuration object and written back so the device holds a non-null
                            // set.
                            k02.IRLinearCO2CoordinatesReset();
                            // LinearSave returns at once while Busy is true, so Busy must be
                            // cleared here or the save below would be skipped.
                            Busy = false;//密码弹窗前确认解锁屏幕
                            linearEnabled = k02.IRLinearCO2Enabled;
                            linearCoords = k02.IRLinearCO2Coordinates0015.Concat(k02.IRLinearCO2Coordinates1631).ToArray();
                            // false keeps the view open; LinearSave's finally clears Busy again
                            // afterwards.
                            await LinearSave(false);
                        }
                        // Runs on both paths, taking the coordinates as they stand after any
                        // reset.
                        linearCoords = k02.IRLinearCO2Coordinates0015.Concat(k02.IRLinearCO2Coordinates1631).ToArray();
                    }
                    else if (_sensor.Gas == SENS_GAS_TYPE_ENUM.CH4_LEL)
                    {
                        // CH4 and CO both live in configuration block 2, while CO2 lives in block
                        // 0.
                        if (!(AnalyzerDataProvider.AnalyzerData.Configuration2 is K2Configuration2 k22))
                            throw new Exception("k2config2 is not valid");
                        linearEnabled = k22.IRLinearHCEnabled;
                        Logger.I($"config2: linearCH4Enabled: {linearEnabled} ,Coordinates0015: {k22.IRLinearHCCoordinates}");
                        if (k22.IRLinearHCCoordinates == null)
                        {
                            Logger.E("k2 infrared coordinates disabled");
                            var res = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[STRID.IDS_ERR_REMINDER], LanguageManager.Instance[STRID.IDS_EMPTY], LanguageManager.Instance[STRID.IDS_CANCEL]));
                            k22.IRLinearHCCoordinatesReset();
                            Busy = false;//密码弹窗前确认解锁屏幕
                            linearEnabled = k22.IRLinearHCEnabled;
                            linearCoords = k22.IRLinearHCCoordinates;
                            await LinearSave(false);
                        }
                        linearCoords = k22.IRLinearHCCoordinates;
                    }
                    else if (_sensor.Gas == SENS_GAS_TYPE_ENUM.CO_VOL)
                    {
                        if (!(AnalyzerDataProvider.AnalyzerData.Configuration2 is K2Configuration2 k22))
                            throw new Exception("k2config2 is not valid");
                        linearEnabled = k22.IRLinearCOEnabled;
                        Logger.I($"config2: linear CO Enabled: {linearEnabled} ,Coordinates: {k22.IRLinearCOCoordinates}");
                        if (k22.IRLinearCOCoordinates == null)
                        {
                            Logger.E("IRLinearCOCoordinates is null");
                            var res = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[STRID.IDS_ERR_REMINDER], LanguageManager.Instance[STRID.IDS_EMPTY], LanguageManager.Instance[STRID.IDS_CANCEL]));
                            k22.IRLinearCOCoordinatesReset();
                            Busy = false;//密码弹窗前确认解锁屏幕
                            linearEnabled = k22.IRLinearCOEnabled;
                            linearCoords = k22.IRLinearCOCoordinates;
                            await LinearSave(false);
                        }
                        linearCoords = k22.IRLinearCOCoordinates;
                    }
                }
                else//有灵敏度项的
                {
                    // Non-infrared sensors read their correction from the device by sensor
                    // position, not from the cached configuration.
                    SENSOR_CORRECTION s = await _SessionService.SensorLinearizationRead(_sensor.PositionVolatile1Based);
                    linearSource = s;

                    Log($"№ of coordinates {linearSource.correctionCoordinates.Length}");
                    // Any nonzero byte counts as enabled; LinearSave writes back exactly 1 or 0.
                    linearEnabled = linearSource.enableCorrection != 0;
                    linearCoords = linearSource.correctionCoordinates;//各类灵敏度，共用一份定义
                }
                // Notifies every bound property, LinearDump included, after the backing fields
                // were set without notification.
                await RaiseAllPropertiesChanged();
            }
            catch (Exception ex)
            {
                LogE("load linear 出错", ex);
                // Any failure, such as a wrong configuration type or a null sensor, ends here as
                // an alert with the exception message and is not rethrown.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[STRID.IDS_ERR_REMINDER], ex.Message, LanguageManager.Instance[STRID.IDS_CANCEL]));
            }
            finally
            {
                Busy = false;
            }
        }
        #endregion
        public override void Prepare(H2SensorEditInfo parameter)
        {
            try
            {
                // Exceptions, for example from a null parameter, are logged and not rethrown,
                // which leaves _sensor unset.
                Log("prepare: " + parameter?.Sensor.Name);
                _sensor = parameter.Sensor;
            }
            catch (Exception ex) { LogE("prepare 出错", ex); }
        }
        public override void ViewAppearing()
        {
            try
            {
                // Errors from the base handler are logged and not rethrown.
                base.ViewAppearing();
            }
            catch (Exception ex) { LogE("ViewAppearing 出错", ex); }
        }
        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            base.SessionChangedBase(m);
        }
        /// <summary>
        /// async void entry for the command; the Task overload handles its own exceptions and
        /// closes the view after a successful save.
        /// </summary>
        private async void LinearSave()
        {
            await LinearSave(true);
        }
        private async Task LinearSave(bool shouldClose)
        {
            try
            {
                // A call while a save or Initialize is running does nothing and shows no message.
                if (Busy)
                    return;
                Busy = true;
                // Stays false if an infrared sensor has none of the three handled gas types, which
                // leads to the error alert below.
                bool res = false;
                if (_sensor.IR)
                {
                    if (_sensor.Gas == SENS_GAS_TYPE_ENUM.CO2_VOL)
                    {
                        // Edits the object returned by Copy() and sends it through UpdateManuf;
                        // the cached Configuration0 is not assigned here.
                        var k02 = AnalyzerDataProvider.AnalyzerData.Configuration0.Copy() as K2Configuration0;
                        k02.IRLinearCO2Enabled = LinearEnabled;
                        // Indices below the first array's length fill that array, and the rest go
                        // to the second array offset by 16; with a 16-entry first array, index 20
                        // lands in the second array at 4.
                        for (int i = 0; i < LinearCoords.Length; i++)
                            if (i < k02.IRLinearCO2Coordinates0015.Length)
                                k02.IRLinearCO2Coordinates0015[i] = LinearCoords[i];
                            else k02.IRLinearCO2Coordinates1631[i - 16] = LinearCoords[i];
                        res = await _SessionService.UpdateManuf(k02);
                    }else if (_sensor.Gas == SENS_GAS_TYPE_ENUM.CH4_LEL)
                    {
                        Configuration02 k22cfg = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();
                        var k22 = k22cfg as K2Configuration2;
                        k22.IRLinearHCEnabled = LinearEnabled;
                        // Copies element by element into the existing device array, so
                        // LinearCoords must not be longer than it; an overrun throws and ends in
                        // the alert.
                        for (int i = 0; i < LinearCoords.Length; i++)
                            k22.IRLinearHCCoordinates[i] = LinearCoords[i];
                        // Block 2 goes through UpdateRetailer with null as the second argument,
                        // unlike the manufacturer update used for block 0.
                        res = await _SessionService.UpdateRetailer(k22cfg, null);
                    }
                    else if (_sensor.Gas == SENS_GAS_TYPE_ENUM.CO_VOL)
                    {
                        Configuration02 k22cfg = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();
                        var k22 = k22cfg as K2Configuration2;
                        k22.IRLinearCOEnabled = LinearEnabled;
                        for (int i = 0; i < LinearCoords.Length; i++)
                            k22.IRLinearCOCoordinates[i] = LinearCoords[i];
                        res = await _SessionService.UpdateRetailer(k22cfg, null);
                    }
                }
                else
                {
                    // Writes into the record kept from Initialize, with the flag normalized to 1
                    // or 0.
                    linearSource.enableCorrection = (byte)(LinearEnabled ? 1 : 0);
                    linearSource.correctionCoordinates = LinearCoords;
                    res = await _SessionService.SensorLinearizationWrite(_sensor.PositionVolatile1Based, linearSource);
                }
                // A false result from any branch becomes an exception so it reaches the same alert
                // as other failures.
                if (!res)
                {
                    Logger.E("LinearSave is false");
                    throw new Exception("set IRLinearCO2 err");
                }
                // The toast and the optional close happen only after a successful write.
                PromptToast(string.Format(LanguageManager.Instance[STRID.IDS_SAVED], _sensor.Name));
                if (shouldClose)
                    await NavigationService.Close(this);
            }
            catch (Exception ex)
            {

                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[STRID.IDS_ERR_REMINDER], ex.Message, LanguageManager.Instance[STRID.IDS_CANCEL]));
            }
            finally
            {
                // Always cleared, so a failed save leaves the editor usable for another attempt.
                Busy = false;
            }
        }
    }

}
