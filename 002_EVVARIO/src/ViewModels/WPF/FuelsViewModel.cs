using AASW08_Lib.Core.Data.Analyzer;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.J1Comm.Data;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using EVVARIO;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace EVVARIO.ViewModels.WPF
{
    /// <summary>
    /// Class FuelsViewModel.
    /// Implements the <see cref="BaseContentViewModel" />
    /// </summary>
    /// <seealso cref="BaseContentViewModel" />
    public class FuelsViewModel : BaseContentViewModel
    {
        #region Function members

        /// <summary>Log a message to Log.I and diagnostics, and prefix it with the function name.</summary>
        /// <param name="message">The message.</param>
        /// <param name="caller">The caller.</param>
        private void LogInfo(string message, [CallerMemberName] string caller = "FUEL_I")
        {
            Logger.I($"{caller}: {message}");
        }

        /// <summary>Log an error to Log.E and diagnostics, and prefix it with the function name.</summary>
        /// <param name="message">The message.</param>
        /// <param name="e">The e.</param>
        /// <param name="caller">The caller.</param>
        private void LogError(string message, Exception e = null, [CallerMemberName] string caller = "FUEL_E")
        {
            Logger.E($"{caller}: {message}", e);
        }

        /// <summary>
        /// Loads the fuels.
        /// </summary>
        private void LoadFuels()
        {
            // load the fuels into our observable collection
            UISafe(() =>
            {
                // clear them
                _fuels.Clear();
                // J1 adds all valid ones
                if (J1)
                {
                    foreach (var f in _SessionService.AnaSrv.FuelsValid)
                        _fuels.Add(f);
                }
                else
                {
                    // add every fuel that is not empty
                    for (byte j = 0; j < 64; j++)
                    {
                        // try get the fuel
                        var fl = _SessionService.AnaSrv.FuelByNumber(j);
                        // if it is missing or blank then replace it with a full empty one
                        if (fl == null || fl.Pattern == 255 || string.IsNullOrWhiteSpace(fl.Name))
                            fl = Fuel.FromEmpty(j);
                        // add it
                        if (!fl.IsEmpty)
                            _fuels.Add(fl);
                    }
                }

            }, false);
            // log the count
            LogInfo($"Loaded {_fuels.Count} Fuels");
        }

        /// <summary>
        /// Adds a new fuel.
        /// </summary>
        private async void AddFuel()
        {
            try
            {
                FuelLib fuel = null;
                if (J1)
                    fuel = J1Fuel.FromEmpty();
                else
                {
                    // get new address out of the db, starting at 32,
                    // we need the address as the key
                    for (byte j = 0x20; j < 0x40; j++)
                    {
                        var fl = _SessionService.AnaSrv.FuelByNumber(j);
                        if (fl == null || fl.Pattern == 255 || string.IsNullOrWhiteSpace(fl.Name))
                        {
                            fuel = Fuel.FromEmpty(j);
                            break;
                        }
                    }
                }
                if (fuel is null)
                {
                    PromptToast(LanguageManager.Instance[3259, false]);
                    return;
                }
                // goto the fuel
                await NavigateTo<FuelEditViewModel, FuelLib>(fuel);
            }
            catch (Exception e)
            {
                LogError(e.Message, e, nameof(AddFuel));
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], e.Message, LanguageManager.Instance[180, false], false));
                return;
            }
        }

        /// <summary>
        /// Goto edit.
        /// </summary>
        /// <param name="f">The fuel.</param>
        private async void GotoEdit(FuelLib f)
        {
            try
            {
                // goto the fuel
                await NavigateTo<FuelEditViewModel, FuelLib>(f);
            }
            catch (Exception e)
            {
                LogError(e.Message, e, nameof(GotoEdit));
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], e.Message, LanguageManager.Instance[180, false], false));
                return;
            }
        }

        /// <summary>
        /// Deletes the specified fuel.
        /// </summary>
        /// <param name="f">The fuel.</param>
        private async void Delete(FuelLib f)
        {
            try
            {
                if (f == null)
                    throw new Exception("No fuel selected");
                // reset it
                var fuel = f.Copy();
                fuel.Name = "";
                fuel.Pattern = 0xFF;
                LogInfo($"{fuel.Number}");
                // SAVE
                if (await _SessionService.UpdateFuel(fuel, fuel.Pattern))
                {
                    // not really since the fuel tables get reloaded
                    // and the fuel type reverts
                    PromptToast(LanguageManager.Instance[76, false]);
                }
                else
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], LanguageManager.Instance[61, false], LanguageManager.Instance[180, false], false));
                return;
            }
            catch (Exception e)
            {
                LogError(e.Message, e, nameof(Delete));
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], e.Message, LanguageManager.Instance[180, false], false));
                return;
            }
        }

        /// <summary>
        /// Saves the fuels async.
        /// </summary>
        private async void SaveFuelsAsync()
        {
            try
            {
                // disable import export buttons
                ImportExport = false;
                var l = new List<FuelLib>();
                if (J1)
                    l.AddRange(_SessionService.AnaSrv.FuelsValid.Where(f => f.Editable));
                // add all custom fuels that are not empty
                for (byte j = 0x20; j < 0x40; j++)
                {
                    // try get the fuel
                    var f = _SessionService.AnaSrv.FuelByNumber(j);
                    // if not null, and not empty, add it
                    if (f != null && !f.IsEmpty)
                    {
                        LogInfo($"{f}");
                        l.Add(f);
                    }
                }
                // check there is at least one
                if (l.Count > 0)
                {
                    // get file name
                    var fn = Path.Combine(
                        _saver.ShareablePath(),
                        Utility.SafeFileName(
                            $"{LanguageManager.Instance[42, false]}_[{(DateTime.Now.ToDateTimeString(LanguageManager.Instance.Culture.Name, "yyyy-MM-dd-HH-mm-ss"))}].json"
                        ));
                    File.WriteAllText(fn, Utility.SerializeObject(l, false, false));
                    await _share.Share(fn, LanguageManager.Instance[446, false]);
                }
                else
                    PromptToast(LanguageManager.Instance[4135, false]);
            }
            catch (Exception e)
            {
                LogError(e.Message, e);
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], e.Message, LanguageManager.Instance[180, false], false));
            }
            finally
            {
                // enable them
                ImportExport = true;
            }
        }

        /// <summary>
        /// Loads the fuels asynchronous.
        /// </summary>
        private async void LoadFuelsAsync()
        {
            try
            {
                // disable import export buttons
                ImportExport = false;
                var ls = Utility.DeserializeObject<List<Fuel>>(File.ReadAllText(FuelsToImport));
                // assume all good
                var ok = true;
                foreach (var f in ls)
                {
                    // save it to the db
                    var r = await _SessionService.UpdateFuel(f, f.Pattern);
                    LogInfo($"{r} for {f}");
                    if (!r)
                        ok = false;
                }
                if (ok)
                {
                    // reload all
                    LoadFuels();
                }
                // let the user know it failed because the file was bad
                else
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], LanguageManager.Instance[61, false], LanguageManager.Instance[180, false], false));
            }
            catch (Exception e)
            {
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], e.Message, LanguageManager.Instance[180, false], false));
            }
            finally
            {
                // enable import export buttons
                ImportExport = true;
            }
        }

        /// <summary>
        /// Views the appearing.
        /// </summary>
        public override void ViewAppearing()
        {
            // catch errors
            try
            {
                // call base method
                base.ViewAppearing();

                SubscribeOnMainThread<MessagePrefsChanged>(load =>
                {
                    // catch errors
                    try
                    {
                        // check if the config changed message was sent
                        if (load.Status == MessagePrefsChanged.e_PrefStatus.cvConfigChanged)
                        {
                            // reload the fuels if the adapter changes
                            LogInfo($"Resetting the fuel type to J1", nameof(ViewAppearing));
                            LoadFuels();
                        }
                    }
                    catch (Exception e)
                    {
                        LogError(e.Message, e, nameof(ViewAppearing));
                        return;
                    }
                }, ToString(), true);
            }
            catch (Exception e)
            {
                LogError(e.Message, e);
                return;
            }
        }

        #endregion

        #region Class

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FuelsViewModel"/> class.
        /// </summary>
        /// <param name="logP">The log p.</param>
        /// <param name="util">The util.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="prefs">The prefs.</param>
        /// <param name="dialog">The dialog.</param>
        /// <param name="navigation">The navigation.</param>
        /// <param name="share">The share.</param>
        /// <param name="saver">The saver.</param>
        public FuelsViewModel(
            ILoggerFactory logP,
            IUtilInfo util,
            IMvxMessenger messenger,
            IPrefService prefs,
            IUIDialog dialog,
            IMvxNavigationService navigation,
            IShare share,
            ISave saver,
            IVComService vcomService
        ) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            // catch errors
            try
            {
                HeaderText = LanguageManager.Instance[560, false];
                // object init
                _fuels = new ObservableCollection<FuelLib>();
                _share = share;
                _saver = saver;

                // setup the import export buttons
                ImportExport = true;

                // Load fuels
                LoadFuels();
                return;
            }
            catch (Exception e)
            {
                LogError("", e);
                return;
            }
        }

        #endregion

        #region Members

        #region Presenter

        /// <summary>
        /// The fuels
        /// </summary>
        private ObservableCollection<FuelLib> _fuels;

        /// <summary>
        /// Gets the fuels.
        /// </summary>
        /// <value>The fuels.</value>
        public ObservableCollection<FuelLib> Fuels => _fuels;

        /// <summary>
        /// The share service
        /// </summary>
        private IShare _share;

        /// <summary>
        /// The save service
        /// </summary>
        private ISave _saver;

        #endregion

        #region UI

        #region Prop

        /// <summary>
        /// The selected fuel
        /// </summary>
        private FuelLib _fuelSelected;
        /// <summary>
        /// Gets or sets the fuel selected.
        /// </summary>
        /// <value>The fuel selected.</value>
        public FuelLib FuelSelected
        {
            get => _fuelSelected; set => SetProperty(ref _fuelSelected, value);
        }

        /// <summary>
        /// The file of fuels to import
        /// </summary>
        private string _fuelsToImport;
        /// <summary>
        /// Gets or sets the fuels to import.
        /// </summary>
        /// <value>The fuels to import.</value>
        public string FuelsToImport
        {
            get => _fuelsToImport; set => _fuelsToImport = value;
        }

        /// <summary>
        /// Whether import and export are enabled
        /// </summary>
        private bool _importExport;
        /// <summary>
        /// Enabled the import and export buttons
        /// </summary>
        public bool ImportExport
        {
            get => _importExport; set => SetProperty(ref _importExport, value);
        }

        #endregion

        #region Cmd

        /// <summary>Gets the edit command.</summary>
        /// <value>The edit command.</value>
        public IMvxCommand<FuelLib> EditCommand => new MvxCommand<FuelLib>(GotoEdit);

        /// <summary>Gets the delete command.</summary>
        /// <value>The delete command.</value>
        public IMvxCommand<FuelLib> DeleteCommand => new MvxCommand<FuelLib>(Delete);

        /// <summary>Gets the add fuel command.</summary>
        /// <value>The add fuel command.</value>
        public IMvxCommand AddFuelCommand => new MvxCommand(AddFuel);

        /// <summary>Gets the export custom fuels command.</summary>
        /// <value>The export custom fuels command.</value>
        public IMvxCommand ExportCustomFuelsCommand => new MvxCommand(SaveFuelsAsync);

        /// <summary>Gets the import custom fuels command.</summary>
        /// <value>The import custom fuels command.</value>
        public IMvxCommand ImportCustomFuelsCommand => new MvxCommand(LoadFuelsAsync);

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
