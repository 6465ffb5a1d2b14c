/*
 * Code-behind tagged with MvxRegion "FullScreenContent"; it does nothing beyond loading its XAML
 * through InitializeComponent.
 */
using SYBENO.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for MarketingView.xaml
    /// </summary>
    [MvxRegion("FullScreenContent")]
    public partial class MarketingView
    {
        public MarketingView()
        {
            InitializeComponent();
        }
    }
}
