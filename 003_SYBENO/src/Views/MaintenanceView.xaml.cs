/*
 * Code-behind for the maintenance page, registered for the PageContent region. Its constructor
 * only loads the XAML layout and adds no other behavior.
 */
using EVVARIO.ViewModels;
using EVVARIO.ViewModels.WPF;
using SYBENO.Charts.UI;
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using System.Windows;
using System.Windows.Controls;
using MITEVEX.Utility.Core;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class MaintenanceView : MvxWpfView
    {
        public MaintenanceView()
        {
            InitializeComponent();
        }
    }
}
