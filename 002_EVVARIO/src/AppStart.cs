/*
 * Startup step run by MvvmCross: it logs when it is constructed and, when asked for the first
 * screen, logs and navigates to RootViewModel. If starting that navigation throws, it logs the
 * error and rethrows it wrapped in an MvxException with a setup-error message.
 */
using System;
using System.Threading.Tasks;
using EVVARIO.Functions;
using EVVARIO.ViewModels;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;

namespace EVVARIO
{
    public class AppStart : MvxAppStart
    {
        public AppStart(IMvxApplication application, IMvxNavigationService navigationService) : base(application, navigationService)
        {
            Logger.D(Constants.CODETABLE, Constants.CODE000);
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            // Only exceptions thrown before Navigate returns its Task are caught here; a fault
            // inside the returned task reaches the caller through that task instead.
            try
            {
                Logger.I(Constants.CODETABLE, Constants.CODE009);

                return NavigationService.Navigate<RootViewModel>();
            }
            catch (Exception ex)
            {
                Logger.E(Constants.CODETABLE, ex, Constants.CODE009);

                throw ex.MvxWrap(ResourceStrings.LS_APP_SETUP_ERROR, nameof(RootViewModel));
            }
        }
    }
}
