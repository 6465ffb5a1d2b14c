using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    /// <summary>
    /// A QR code's text, typed by a handheld scanner (QrScanViewModel).
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class QrScanView : MvxWpfView
    {
        public QrScanView()
        {
            InitializeComponent();
        }
    }
}
