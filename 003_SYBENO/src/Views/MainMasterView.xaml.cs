/*
 * Code-behind for the view in region "MenuMasterContent" that keeps its menu list from holding a
 * lasting selection.
 */
using SYBENO.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for MainMasterView.xaml
    /// </summary>
    [MvxRegion("MenuMasterContent")]
    public partial class MainMasterView
    {
        public MainMasterView()
        {
            InitializeComponent();
        }

        private void lstMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection lets the same item raise SelectionChanged again the next time
            // it is clicked.
            lstMenu.SelectedIndex = -1;
        }
    }
}
