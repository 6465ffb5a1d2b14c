/*
 * Edits one fuel entry. Prepare keeps the passed fuel as the unchanged reference and exposes a
 * copy for editing. Saving stamps pattern and version taken from the first valid fuel of the
 * analyzer service, then compares the raw bytes of the copy with the reference. It sends an update
 * through the session service only when they differ. A failed update or any exception shows an
 * alert and leaves the view open.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;

using EVVARIO.Interfaces;

namespace EVVARIO.ViewModels.WPF
{
    public class FuelEditViewModel : BaseContentViewModel<FuelLib>
    {
        private FuelLib main;
        private FuelLib fuelSelected;
        private bool saveButtonEnabled;


        public FuelEditViewModel(
            ILoggerFactory logP,
            IUtilInfo util,
            IMvxMessenger messenger,
            IPrefService prefs,
            IUIDialog dialog,
            IMvxNavigationService navigation,
            IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            saveButtonEnabled = true;
        }

        public override void Prepare(FuelLib fuel)
        {
            // Prepare must run before bindings read FuelSelected or DensityEnabled, because both
            // dereference fuelSelected.
            main = fuel ?? throw new Exception($"FuelEditView fuel null");
            // Edits go to this copy, so main stays the reference that SaveCommand compares
            // against.
            fuelSelected = fuel?.Copy();
        }

        public FuelLib FuelSelected => fuelSelected;

        public bool SaveButtonEnabled
        {
            get => saveButtonEnabled;
            set => SetProperty(ref saveButtonEnabled, value);
        }

        /// <summary>
        /// Density can be edited only when the copy's phase is PHASE_MISC.
        /// </summary>
        public bool DensityEnabled => fuelSelected.Phase == COMB_PHASE_ENUM.PHASE_MISC;

        public IMvxCommand SaveCommand => new MvxCommand(async () =>
        {
            try
            {
                // The button stays disabled while the save is in progress, which prevents a second
                // concurrent update.
                SaveButtonEnabled = false;
                // A blank or whitespace name marks the entry with pattern 0xFF; otherwise it takes
                // the pattern of the first valid fuel.
                if (string.IsNullOrWhiteSpace(fuelSelected.Name))
                    fuelSelected.Pattern = 0XFF;
                else
                    fuelSelected.Pattern = Pattern;
                fuelSelected.Version = Version;

                // The stamped pattern and version are part of the compared bytes. For example, if
                // the first valid fuel's version differs from main's, this counts as a change even
                // when nothing was typed.
                if (!DataStructsFunctions.ByteArrayCompare(fuelSelected.ToRawByte(), main.ToRawByte()))
                {
                    Logger.I($"Update Fuel[{fuelSelected.Number}] name[{fuelSelected.Name}]");
                    // When the update returns false, the view stays open and an alert is shown.
                    if (await _SessionService.UpdateFuel(fuelSelected, fuelSelected.Pattern))
                        await NavigationService.Close(this);
                    else
                        await PromptDisplayOnMainThread(new AlertMessage(
                            LanguageManager.Instance[702],
                            LanguageManager.Instance[61],
                            LanguageManager.Instance[180]));
                }
                else
                {
                    await NavigationService.Close(this);
                }
            }
            catch (Exception ex)
            {
                await PromptDisplayOnMainThread(new AlertMessage(
                    LanguageManager.Instance[702],
                    ex.Message,
                    LanguageManager.Instance[180]));
            }
            finally
            {
                // The button is re-enabled in every outcome, including after either alert.
                SaveButtonEnabled = true;
            }
        });

        byte Pattern
        {
            get
            {
                // Falls back to 0xFF when FuelsValid is null or empty; Version below follows the
                // same rule.
                if (_SessionService.AnaSrv.FuelsValid?.Count > 0)
                    return _SessionService.AnaSrv.FuelsValid[0].Pattern;
                return 0xFF;
            }
        }
        public byte Version
        {
            get
            {
                if (_SessionService.AnaSrv.FuelsValid?.Count > 0)
                    return _SessionService.AnaSrv.FuelsValid[0].Version;
                return 0xFF;
            }
        }
    }
}
