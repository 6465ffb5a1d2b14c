/*
 * Empty MvvmCross navigation view model that only passes its log provider and navigation service
 * to the base class.
 */
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace EVVARIO.ViewModels
{
    public class TestViewModel : MvxNavigationViewModel
    {
        public TestViewModel(IMvxLogProvider logP, IMvxNavigationService navigationService) : base (logP, navigationService)
        {
            
        }
    }
}
