using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    /// <summary>
    /// Logica di interazione per AboutView.xaml
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class AboutView : MvxWpfView
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
