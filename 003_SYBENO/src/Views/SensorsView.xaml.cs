/*
 * Code-behind for a sensors grid that decides which columns to show once the grid has loaded. It
 * uses the license level and flags on the view model. The rules run in three steps, and later
 * steps override earlier ones. First, colText2 and colText3 follow the retailer-or-higher license.
 * Next, J1 hides every text column and colTemplate, or else colTemplate follows K2_OR_H2_Dealer.
 * Last, colCheck follows K2_OR_H2. Any exception is ignored, so columns keep whatever visibility
 * they had reached.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SYBENO.Mvvm;
using EVVARIO.ViewModels;
using EVVARIO.ViewModels.WPF;
using MvvmCross.Platforms.Wpf.Views;
using SW.ACL;
using MITEVEX.Utility.Core;

namespace SYBENO.Views
{
    /// <summary>
    /// Logique d'interaction pour SensorsView.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "ConvertToLambdaExpression")]
    [MvxRegion("PageContent")]
    public partial class SensorsView : MvxWpfView
    {
        /// <summary>
        /// Null when the DataContext is not a SensorsViewModel; the J1 read below then throws and
        /// the remaining steps are skipped.
        /// </summary>
        private SensorsViewModel ViewModel
        {
            get
            {
                return DataContext as SensorsViewModel;
            }
        }

        public SensorsView()
        {
            InitializeComponent();
        }

        private void grdSensors_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The license flag decides only colText2 and colText3 in this first step.
                bool isDealerEdition = LicenseLevelManager.Instance.IsRetailerOrMore;

                switch (isDealerEdition)
                {
                    case true:
                        colText2.Visibility = Visibility.Visible;
                        colText3.Visibility = Visibility.Visible;
                        break;
                    case false:
                        colText2.Visibility = Visibility.Hidden;
                        colText3.Visibility = Visibility.Hidden;
                        break;
                }

                // J1 and K2_OR_H2 are read through the BaseContentViewModel type, while
                // K2_OR_H2_Dealer is read from SensorsViewModel directly.
                switch (((BaseContentViewModel)ViewModel).J1)
                {
                    case true:
                        // This overrides the license step: with a retailer license and J1 true,
                        // colText2 and colText3 still end up hidden.
                        colText1.Visibility = Visibility.Hidden;
                        colText2.Visibility = Visibility.Hidden;
                        colText3.Visibility = Visibility.Hidden;
                        colTemplate.Visibility = Visibility.Hidden;
                        break;
                    case false:
                        if (ViewModel.K2_OR_H2_Dealer == false)
                        {
                            colTemplate.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            colTemplate.Visibility = Visibility.Visible;
                        }
                        break;
                }

                // colCheck is set regardless of J1 and the license result.
                if (((BaseContentViewModel)ViewModel).K2_OR_H2)
                {
                    colCheck.Visibility = Visibility.Visible;
                }
                else
                {
                    colCheck.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
                // Ignore
            }
        }
    }
}
