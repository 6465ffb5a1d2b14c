using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    /// <summary>
    /// The rows of a report read from a QR code (QrResultViewModel).
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class QrResultView : MvxWpfView
    {
        public QrResultView()
        {
            InitializeComponent();
        }
    }
}
