using System;
using System.Threading.Tasks;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MITEVEX.Utility.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// The first page of the mobile app (before the login step is done, see RootViewModel): going on marks the step done and opens the login.
    /// </summary>
    public class PresentationViewModel : BaseContentViewModel
    {
        public PresentationViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, false)
        {
        }

        public IMvxAsyncCommand ContinueCommand => new MvxAsyncCommand(ContinueAsync);

        private async Task ContinueAsync()
        {
            try
            {
                _Prefs.Set<Prefs.APP_INIT_STEPS>(_Prefs.Get<Prefs.APP_INIT_STEPS>(0) | (Int32)Prefs.APP_INIT_STEPS.e_AppInit.LOGIN);
                await RootViewModel.GoToLogin();
            }
            catch (Exception ex)
            {
                Logger.E(nameof(ContinueAsync), ex, nameof(PresentationViewModel));
            }
        }
    }
}
