/*
 * Builds and shows a WPF message window in one of two modes: an error view with an optional
 * expandable exception text, or a prompt with a custom title, icon set and one or two buttons.
 * Each static method creates a fresh window, fills its controls, stores the blocking flag and then
 * opens it either modally or modelessly. The stored flag is later read by the OK handler, so it
 * must be set before the window is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using MITEVEX.Lang.Core;

namespace MITEVEX.WPF.UI
{
    public partial class frmPrompt : Window
    {
        /// <summary>
        /// DialogResult may only be assigned on a window opened with ShowDialog, so this records
        /// which way the window was opened.
        /// </summary>
        private bool _blocking;

        public frmPrompt()
        {
            InitializeComponent();
        }

        public static void DisplayError(string caller, Exception ex, string message, bool blocking)
        {
            var newW = new frmPrompt();

            newW.Title = LanguageManager.Instance[702, false];
            newW.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;Component/Graphics/32x32/shield_invalid.ico"));
            newW.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;Component/Graphics/64x64/error_64.png"));
            newW.pctBigIcon.Visibility = Visibility.Visible;
            // Errors offer only the OK button; the cancel caption is filled even though the button
            // stays hidden.
            newW.cmdCancel.Visibility = Visibility.Collapsed;
            newW.cmdOk.Content = LanguageManager.Instance[180, false];
            newW.cmdCancel.Content = LanguageManager.Instance[3143, false];
            newW.txtEx.Text = ex?.ToString();
            newW.expEx.Visibility = ex != null ? Visibility.Visible : Visibility.Collapsed;
            // A blank message falls back to the exception text; if both are null the message text
            // is null.
            newW.txtMessage.Text = string.IsNullOrWhiteSpace(message) ? ex?.ToString() : message;
            newW._blocking = blocking;

            if (blocking)
                newW.ShowDialog();
            else
                newW.Show();
        }

        public static bool? DisplayPrompt(string caller, string title, string message, string okText, bool blocking, string cancelText = null, bool error = false)
        {
            var newW = new frmPrompt();

            newW.Title = !string.IsNullOrWhiteSpace(title) ? title : LanguageManager.Instance[2902, false];
            if (error)
            {
                newW.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;Component/Graphics/32x32/shield_warning.ico"));
                newW.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;Component/Graphics/64x64/errorshield_64.png"));
            }
            else
            {
                newW.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;Component/Graphics/32x32/shield_safe.ico"));
                newW.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;Component/Graphics/64x64/shield_64.png"));
            }
            newW.pctBigIcon.Visibility = Visibility.Visible;

            // Cancel appears only for non-whitespace text, so null or "  " yields a single-button
            // prompt.
            newW.cmdCancel.Visibility = string.IsNullOrWhiteSpace(cancelText) ? Visibility.Collapsed : Visibility.Visible;

            newW.cmdOk.Content = okText;
            newW.cmdCancel.Content = cancelText;

            newW.txtEx.Text = "";
            newW.expEx.Visibility = Visibility.Collapsed;

            newW.txtMessage.Text = message;

            newW._blocking = blocking;

            // Modal use returns true after OK; closing the window any other way makes ShowDialog
            // return false.
            if (blocking)
                return newW.ShowDialog();

            // Modeless use returns null at once, before the user has answered.
            newW.Show();
            return default(bool?);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            // Modeless windows skip this assignment and just close.
            if (_blocking) this.DialogResult = true;
            this.Close();
        }
    }
}
