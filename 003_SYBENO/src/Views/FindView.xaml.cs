/*
 * Code-behind for the find page shown in the full-screen region; it only loads its XAML.
 */
using SYBENO.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    [MvxRegion("FullScreenContent")]
    public partial class FindView : MvvmCross.Platforms.Wpf.Views.MvxWpfView
    {
        public FindView()
        {
            InitializeComponent();
        }
    }
}
