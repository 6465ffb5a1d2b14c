/*
 * Opens the analyzer's main detail screen through MvvmCross navigation, reusing the view model
 * held in SingletonMain when one is set and otherwise letting the navigation service create it.
 * The finalizer unsubscribes that stored view model's messengers when the service is collected.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using EVVARIO.ViewModels;
using Device = EVVARIO.Models.Device;

namespace EVVARIO.Services
{
    /// <summary>
    /// The part of SessionService.cs that opens the analyzer's main screen (MainDetailViewModel).
    /// </summary>
    public sealed partial class SessionService
    {
        private MainDetailViewModel _singletonMain;

        /// <summary>
        /// Runs on the finalizer thread, so UnsubscribeMessengers is called from there and not from
        /// the UI thread.
        /// </summary>
        ~SessionService()
        {
            LogDebug("" + SingletonMain?.ToString(), "");
            if (SingletonMain != null)
                SingletonMain.UnsubscribeMessengers(false);
        }

        public MainDetailViewModel SingletonMain
        {
            get { return _singletonMain; }
            set { _singletonMain = value; }
        }

        public Task<bool> Main(IMvxNavigationService navi, Device dev)
        {
            // Navigating to the stored instance keeps its state; the device, when given, is passed
            // as the navigation parameter in both branches.
            if (SingletonMain != null)
            {
                LogDebug("", "");
                if (dev == null)
                    return navi.Navigate(SingletonMain);
                return navi.Navigate<Device>(SingletonMain, dev);
            }

            LogDebug("", "");
            if (dev == null)
                return navi.Navigate<MainDetailViewModel>();
            return navi.Navigate<MainDetailViewModel, Device>(dev);
        }
    }
}
