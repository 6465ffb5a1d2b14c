using SYBENO.Mvvm;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for ScanView.xaml
    /// </summary>
    [MvxRegion("FullScreenContent")]
    public partial class ScanView
    {
        public ScanView()
        {
            InitializeComponent();
        }
    }
}
