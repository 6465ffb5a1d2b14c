/*
 * Code-behind for a WPF view in the PageContent region that only loads its XAML components.
 */
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class H2PeriodicConfigView : MvxWpfView
    {
        public H2PeriodicConfigView()
        {
            InitializeComponent();
        }
    }
}
