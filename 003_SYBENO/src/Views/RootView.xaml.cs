/*
 * Root view for RootViewModel that holds two frames: PageContent for ordinary pages and
 * FullScreenContent shown over them. Public methods let callers step PageContent back by a given
 * depth or all the way to its start. Another method steps FullScreenContent back, hiding it and
 * showing PageContent again once it returns to its first entry. The constructor's Navigating
 * handler does the same hide when the frame's own back navigation lands on a plain Page. The
 * update button asks the user through the view model and, on a yes, starts the updater.
 */
using EVVARIO.ViewModels;
using SYBENO.Mvvm;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using MITEVEX.Lang.Core;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for RootView.xaml
    /// </summary>
    [MvxContentPresentation]
    [MvxViewFor(typeof(RootViewModel))]
    public partial class RootView : MvxWpfView
    {
        /// <summary>
        /// Null until a RootViewModel is set as the DataContext.
        /// </summary>
        RootViewModel VM {
            get {
                return DataContext as RootViewModel;
            }
        }

        public RootView()
        {
            this.InitializeComponent();
            // Back to the frame's empty first page (its own back button too): the frame hides and the page shows again.
            this.FullScreenContent.Navigating += (s, e) => {
                if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back && e.Content?.GetType() == typeof(Page)) {
                    this.FullScreenContent.Visibility = System.Windows.Visibility.Hidden;
                    this.PageContent.Visibility = System.Windows.Visibility.Visible;
                }
            };
        }

        /// <summary>
        /// Calls GoBack until the journal reports nothing left, leaving PageContent on its first
        /// entry.
        /// </summary>
        public void PopToRoot()
        {
            var tFrame = this.PageContent;
            while (tFrame.CanGoBack) {
                tFrame.GoBack();
            }
        }

        public void GoBackFullScreen()
        {
            try {
                var tFrame = this.FullScreenContent;
                // A single entry in the back stack means we go back to the first page: hide the frame.
                int tCount = 0;
                if (tFrame.BackStack != null) {
                    foreach (var _ in tFrame.BackStack) {
                        tCount++;
                    }
                }
                // The frame is hidden before GoBack runs, so it is already out of view when it
                // reaches the first entry.
                if (tCount == 1) {
                    tFrame.Visibility = System.Windows.Visibility.Hidden;
                    this.PageContent.Visibility = System.Windows.Visibility.Visible;
                }
                if (tFrame.CanGoBack) {
                    tFrame.GoBack();
                }
            } catch (Exception ex) {
                Logger.E(LanguageManager.Instance[2403, false], ex, LanguageManager.Instance[515]);
            }
        }

        public void GoBackContentPage(string depthString)
        {
            try {
                // Depth defaults to 1, and TryParse writes 0 on failure, so it is reset. Examples:
                // null or "x" go back once, "3" up to three times, and "0" or "-2" not at all.
                int tDepth = 1;
                if (String.IsNullOrWhiteSpace(depthString) == false) {
                    bool rc = int.TryParse(depthString, out tDepth);
                    if (rc == false) {
                        tDepth = 1;
                    }
                }
                var tFrame = this.PageContent;
                for (int i = 0; i < tDepth; i++) {
                    // Steps past the start of the journal are skipped, so a large depth stops at
                    // the first page.
                    if (tFrame.CanGoBack) {
                        tFrame.GoBack();
                    }
                }
            } catch (Exception ex) {
                Logger.E($"RootView.GoBackContentPage({depthString}) failed!", ex, LanguageManager.Instance[2477]);
            }
        }

        private async void UpdateSoft_Click(object sender, RoutedEventArgs e)
        {
            try {
                // Only a true result from the prompt launches update.exe from
                // VM.UpdateAvailablePath, and any failure, such as a missing file, is logged
                // rather than escaping this async void handler.
                var tDecision = await this.VM.PromptDisplayOnMainThread(
                                    new EVVARIO.Models.AlertMessage(LanguageManager.Instance[2900, false], LanguageManager.Instance[3245, false], LanguageManager.Instance[957, false], LanguageManager.Instance[3143, false], false));
                if (tDecision) {
                    Process.Start(System.IO.Path.Combine(VM.UpdateAvailablePath, @"update.exe"));
                }
            } catch (Exception ex) {
                Logger.E("RootView.UpdateSoft_Click failed!", ex, LanguageManager.Instance[2476]);
            }
        }

        private void cmdTestGRPCstrct_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
