/*
 * Code-behind for the alarm edit page, shown in the PageContent region. It does nothing beyond
 * loading its XAML layout.
 */
using EVVARIO.ViewModels.WPF;
using SYBENO.Charts.UI;
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class AlarmEditView : MvxWpfView
    {
        public AlarmEditView()
        {
            InitializeComponent();
        }
    }
}
