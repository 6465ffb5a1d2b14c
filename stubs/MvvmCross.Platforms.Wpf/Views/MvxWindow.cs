// Stand-in for MvvmCross.Platforms.Wpf 8 (not served here): the window of 003's MainWindow; as the main window
// it starts the application once loaded, and the view presenter then fills its content.
using System.Windows;

namespace MvvmCross.Platforms.Wpf.Views
{
    public class MvxWindow : Window
    {
        public MvxWindow()
        {
            Loaded += MvxWindow_Loaded;
        }

        private void MvxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current is MvxApplication application && application.MainWindow == this)
                application.ApplicationInitialized();
        }
    }
}
