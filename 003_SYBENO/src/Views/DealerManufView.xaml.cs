using EVVARIO.Models;
using EVVARIO.ViewModels.WPF;
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class DealerManufView : MvxWpfView
    {
        public DealerManufView()
        {
            this.InitializeComponent();
        }
    }
}
