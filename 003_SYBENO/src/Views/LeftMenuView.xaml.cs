/*
 * Code-behind for the view tagged with MvxRegion "MenuContent"; its constructor only loads the
 * XAML-defined content through InitializeComponent.
 */
using SYBENO.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for LeftMenuView.xaml
    /// </summary>
    [MvxRegion("MenuContent")]
    public partial class LeftMenuView
    {
        public LeftMenuView()
        {
            InitializeComponent();
        }
    }
}
