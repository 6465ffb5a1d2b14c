/*
 * Code-behind placed in the "FullScreenContent" region by its attribute; the constructor only runs
 * InitializeComponent to load the XAML.
 */
using SYBENO.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for PrivacyView.xaml
    /// </summary>
    [MvxRegion("FullScreenContent")]
    public partial class PrivacyView
    {
        public PrivacyView()
        {
            InitializeComponent();
        }
    }
}
