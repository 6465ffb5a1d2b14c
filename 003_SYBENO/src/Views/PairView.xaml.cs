/*
 * Code-behind for a "FullScreenContent" region view that only loads its XAML.
 */
using SYBENO.Mvvm;
using MvvmCross.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace SYBENO.Views
{
    [MvxRegion("FullScreenContent")]
    public partial class PairView
    {
        public PairView()
        {
            InitializeComponent();
        }
    }
}
