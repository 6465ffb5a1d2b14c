/*
 * Code-behind for an operators view in the PageContent region; the constructor only loads the XAML
 * components.
 */
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    /// <summary>
    /// Logique d'interaction pour OperatorsView.xaml
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class OperatorsView : MvxWpfView
    {
        public OperatorsView()
        {
            InitializeComponent();
        }
    }
}
