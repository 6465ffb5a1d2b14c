/*
 * Code-behind for a WPF view in the PageContent region that only loads its XAML.
 */
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class H2ConfigView : MvxWpfView
    {
        public H2ConfigView()
        {
            InitializeComponent();
        }
    }
}
