/*
 * Code-behind that copies both password boxes to and from UserRegisterViewModel by hand, since
 * PasswordBox.Password is not a dependency property and cannot be bound.
 */
using EVVARIO.ViewModels;
using SYBENO.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for UserRegisterView.xaml
    /// </summary>
    [MvxRegion("FullScreenContent")]
    public partial class UserRegisterView
    {
        public UserRegisterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each change writes the box's current password to the view model.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (this.ViewModel as UserRegisterViewModel).UserPassword = PasswordBox.Password;
        }

        private void PasswordBoxAgain_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (this.ViewModel as UserRegisterViewModel).UserPasswordAgain = PasswordBoxAgain.Password;
        }

        private void UserRegisterView_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the stored values on load; setting Password raises PasswordChanged, which
            // writes the same value back.
            PasswordBox.Password = (this.ViewModel as UserRegisterViewModel).UserPassword;
            PasswordBoxAgain.Password = (this.ViewModel as UserRegisterViewModel).UserPasswordAgain;
        }
    }
}
