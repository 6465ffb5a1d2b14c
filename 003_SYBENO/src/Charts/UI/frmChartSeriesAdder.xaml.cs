/*
 * Picker dialog for IBullet items. The constructor copies the offered items into a private list.
 * Clicking an item moves it from that list into _chosen, and OK publishes _chosen as AddedBullets.
 * When closeOnAdd is set, the first click finishes the dialog at once.
 */
using EVVARIO.Models.Charts;
using MITEVEX.Lang.Core;
using MITEVEX.WPF.UI;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SYBENO.Charts.UI
{
    public partial class frmChartSeriesAdder : Window
    {
        private bool _closeOnAdd;
        private ObservableCollection<IBullet> _choosable;
        private ObservableCollection<IBullet> _chosen;
        /// <summary>
        /// Set only in cmdOk_Click, either through the OK button or through a click in close-on-add
        /// mode.
        /// </summary>
        public ObservableCollection<IBullet> AddedBullets;

        public frmChartSeriesAdder(ObservableCollection<IBullet> choosable, bool closeOnAdd)
        {
            InitializeComponent();
            _closeOnAdd = closeOnAdd;
            // Removing picked items from this new collection leaves the caller's collection
            // unchanged.
            _choosable = new ObservableCollection<IBullet>();
            foreach (IBullet item in choosable)
            {
                _choosable.Add(item);
            }
            _chosen = new ObservableCollection<IBullet>();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                lstChoosable.ItemsSource = _choosable;
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError($"{nameof(Window_Loaded)}", ex, LanguageManager.Instance[702], true);
            }
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before the assignment, and the finally block closes the window
            // even if an error is shown.
            DialogResult = true;
            try
            {
                AddedBullets = _chosen;
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError($"{nameof(cmdOk_Click)}", ex, LanguageManager.Instance[702], true);
            }
            finally
            {
                Close();
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The clicked Grid's DataContext is the bound item. If the sender is not a Grid,
                // the resulting exception is caught and displayed.
                IBullet item = (sender as Grid).DataContext as IBullet;
                if (item != null)
                {
                    _chosen.Add(item);
                    _choosable.Remove(item);
                    // MouseButtonEventArgs derives from RoutedEventArgs, so the click arguments
                    // can be passed on to cmdOk_Click.
                    if (_closeOnAdd)
                        cmdOk_Click(sender, e);
                }
                
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError($"{nameof(Grid_MouseDown)}", ex, LanguageManager.Instance[702], true);
            }
        }
    }
}
