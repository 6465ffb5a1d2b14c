/*
 * Code-behind for a login view in the FullScreenContent region. Each password change is copied
 * into the view model's UserPassword. On load, the stored UserPassword is written back into the
 * PasswordBox.
 */
using EVVARIO.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using SYBENO.Mvvm;

namespace SYBENO.Views
{
    [MvxRegion("FullScreenContent")]
    public partial class UserLoginView : MvxWpfView
    {
        public UserLoginView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The empty catch drops any exception, for example when ViewModel is not a
        /// UserLoginViewModel.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                ((UserLoginViewModel)ViewModel).UserPassword = PasswordBox.Password;
            }
            catch { }
        }

        private void UserLoginView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // This cast is unguarded, so a mismatched ViewModel throws on load.
            PasswordBox.Password = ((UserLoginViewModel)ViewModel).UserPassword;
        }
    }
}
