/*
 * Code-behind for the alarms page in the PageContent region. Its constructor only loads the XAML
 * layout.
 */
using EVVARIO.ViewModels.WPF;
using SYBENO.Mvvm;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class AlarmsView : MvxWpfView
    {
        public AlarmsView()
        {
            InitializeComponent();
        }
    }
}
