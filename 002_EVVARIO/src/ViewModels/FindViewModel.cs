/*
 * View model for a find screen that sets its header text, shows the footer and calls Unpair on the
 * session service when it is constructed. When the view appears it raises a change for
 * ConnectionLayer, so bindings reread the stored connection type. FindCommand passes an int from
 * the view on to ScanViewModel, and HomeCommand hands navigation to the session service's Main
 * method. Failures in these steps are logged, not rethrown.
 */
using EVVARIO.Functions.Prefs;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;

namespace EVVARIO.ViewModels
{
    public class FindViewModel : BaseContentViewModel
    {
        public FindViewModel(IMvxLogProvider logP, IUtilInfo util, IMvxNavigationService navigation, ISessionService sessionService, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog) : base(logP, util, messenger, prefs, dialog, navigation, false)
        {
            this.HeaderText = LanguageManager.Instance[Languages.q102];
            this.FooterVisibled = true;

            // Runs on every construction; this injected instance is not kept here, and HomeCommand
            // uses the base class's _SessionService instead.
            sessionService.Unpair();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            try
            {
                // Raised on each appearance because the preference may have changed while this
                // screen was not shown.
                RaisePropertyChanged(() => ConnectionLayer);
            }
            catch (Exception e)
            {
                Logger.E(nameof(FindViewModel),e,nameof(ViewAppearing));
            }
        }


        public System.Windows.Input.ICommand FindCommand
        {
            get
            {
                // Each read of the property builds a new command; the int parameter goes unchanged
                // to ScanViewModel.
                return new MvxCommand<int>(async (cq) => 
                {
                    Logger.D(nameof(FindCommand)+":"+cq);

                    try
                    {
                        await NavigationService.Navigate<ScanViewModel, int>(cq);
                    }
                    catch (Exception e)
                    {
                        Logger.E(nameof(FindCommand), e, nameof(FindCommand));
                    }
                });
            }
        }


        public System.Windows.Input.ICommand HomeCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    try
                    {
                        // Main receives this view model's NavigationService to carry out the
                        // navigation.
                        await _SessionService.Main(this.NavigationService);
                    }
                    catch (Exception e)
                    {
                        Logger.E(nameof(HomeCommand), e, nameof(HomeCommand));
                    }
                });
            }
        }




        public int ConnectionLayer
        {
            get
            {
                // Reads the APP_CONNECTION_TYPE preference, defaulting to 0, and subtracts 1: a
                // stored 1 gives 0, and the default 0 gives -1.
                return (int)_Prefs.Get<APP_CONNECTION_TYPE>(0) - 1;
            }
        }
    }
}
