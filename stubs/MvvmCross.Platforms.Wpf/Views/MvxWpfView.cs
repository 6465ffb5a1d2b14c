// Stand-in for MvvmCross.Platforms.Wpf 8 (not served here): the user control of 003's views. Its view model is
// its DataContext; when shown (Loaded) and hidden (Unloaded) it tells the view model.
using System.Windows;
using System.Windows.Controls;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Views
{
    public interface IMvxWpfView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public class MvxWpfView : UserControl, IMvxWpfView
    {
        private IMvxViewModel _viewModel;

        public MvxWpfView()
        {
            Loaded += MvxWpfView_Loaded;
            Unloaded += MvxWpfView_Unloaded;
        }

        public IMvxViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        private void MvxWpfView_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        private void MvxWpfView_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }
}
