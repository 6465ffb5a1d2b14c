/*
 * Routes MvvmCross show, close and presentation-hint requests into named Frame regions inside the
 * root content control. Show maps the view model to its view type and first pushes a
 * hamburger-toggle hint through ChangePresentation. For views with a region attribute it may
 * redirect to login; otherwise it swaps visibility and back stacks between the PageContent and
 * FullScreenContent frames and navigates the target frame to the new view. Frames and images are
 * found by name in the visual tree on every call, with nothing cached. Close and
 * ChangePresentation hand back-stack work to a RootView when it is the control's content, and
 * always end in the base presenter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVVARIO.Functions;
using static EVVARIO.Functions.MvvmExtension;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Services;
using EVVARIO.ViewModels;
using SYBENO.Views;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Presenters;
using MvvmCross.Views;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MITEVEX.Utility.Core;
using MITEVEX.J1Comm;
using MvvmCross.Exceptions;

namespace SYBENO.Mvvm
{
    public class MvxMultiRegionWpfViewPresenter : MvxWpfViewPresenter
    {
        /// <summary>
        /// The window-level control whose visual tree holds every region frame; it is searched by
        /// name on each request.
        /// </summary>
        private readonly ContentControl _contentControl;

        public MvxMultiRegionWpfViewPresenter(ContentControl contentControl) : base(contentControl)
        {
            _contentControl = contentControl;
        }

        public async override Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request);

            // This hint takes the hamburger branch of ChangePresentation; if its body carries
            // "False" under the master-enable key, the check there sends it to the fade-out path.
            var hamburgerHint = new MvxHamburgerTogglePresentationHint();
            hamburgerHint.SetPresentationHints(e_MvxAction.ToggleMasterMenu, 0, (bool.FalseString));
            await ChangePresentation(hamburgerHint);

            if (viewType.HasRegionAttribute())
            {
                string regionName = viewType.GetRegionName();
                FrameworkElement view = null;
                var loader = Mvx.IoCProvider.Resolve<IMvxWpfViewLoader>();
                // The redirect needs all three conditions: no stored login token, a PageContent or
                // FullScreenContent target, and a view outside the five exempt screens. When it
                // fires, the requested view is never created and the caller gets the login
                // navigation's result instead.
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IPrefService>().Get<API_LOGIN_TOKEN_ACC>("", true)) &&
                    (regionName == "PageContent" || regionName == "FullScreenContent") &&
                    viewType != typeof(UserLoginView) && viewType != typeof(UserRegisterView) && viewType != typeof(PrivacyView) && viewType != typeof(MarketingView) && viewType != typeof(J1SoftwareUpdateView))
                {
                    Logger.W($"Login Required for viewType:{viewType}", GetType().Name);
                    return await Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>().Navigate<UserLoginViewModel>();
                }
                else
                {
                    view = loader.CreateView(request);

                    // FindChild returns null when no frame has that name, so region can be null
                    // here; content is always the PageContent frame.
                    var region = FindChild<Frame>(_contentControl, regionName);
                    var content = FindChild<Frame>(_contentControl, "PageContent");
                    // Only one of the two main frames stays visible. Leaving PageContent empties
                    // its back stack by repeated GoBack, so returning later does not resume old
                    // pages.
                    if (regionName != "PageContent")
                    {
                        content.Visibility = Visibility.Hidden;
                        while (content.CanGoBack)
                            content.NavigationService.GoBack();
                        if (region != null)
                            region.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Showing a PageContent view clears and hides the full-screen frame in the
                        // same way.
                        var fullscreen = FindChild<Frame>(_contentControl, "FullScreenContent");
                        while (fullscreen.CanGoBack)
                            fullscreen.NavigationService.GoBack();
                        fullscreen.Visibility = Visibility.Hidden;
                        content.Visibility = Visibility.Visible;
                    }

                    // The frame's empty first page (RootView.xaml) is navigated to at a low priority: let it land first.
                    if (regionName == "FullScreenContent" && region?.Content == null)
                        await region.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ContextIdle);
                    // With no frame matching the region name, the request falls through to the
                    // base presenter below.
                    if (region != null)
                        return region.Navigate(view);
                }
            }

            // Reached by views without a region attribute and by region views whose frame was not
            // found.
            return await base.Show(request);
        }

        /// <summary>
        /// Searches the visual tree under parent for an element of type T with the given name, or
        /// for the first T when the name is empty. Non-T children are searched at once, depth
        /// first. T children with the wrong name are queued and their subtrees are only searched
        /// after all siblings are checked. For example, with children [Frame "A" → Frame
        /// "PageContent", Grid → Frame "PageContent"], the Grid's frame is the one returned.
        /// Returns null for a null parent or when nothing matches.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent, string childName)
            where T : DependencyObject
        {
            if (parent == null)
                return null;

            T foundChild = null;
            List<DependencyObject> notMatchList = new List<DependencyObject>();
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var typedChild = child as T;

                if (typedChild == null)
                {
                    foundChild = FindChild<T>(child, childName);
                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                    else
                    {
                        // Deferred rather than searched now, so a matching sibling at this level
                        // wins over a match nested inside a wrongly named T.
                        notMatchList.Add(child);
                        continue;
                    }
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }

            if (foundChild == null)
            {
                // Second pass over the deferred T children, in their original child order.
                foreach (var item in notMatchList)
                {
                    foundChild = FindChild<T>(item, childName);
                    if (foundChild != null)
                        break;
                }
            }

            return foundChild;
        }

        public async override Task<bool> Close(IMvxViewModel toClose)
        {
            // Both the full-screen and content-page stacks are stepped back before the base close
            // runs; without a RootView only the base close happens.
            if (_contentControl.Content is RootView root)
            {
                root.GoBackFullScreen();
                root.GoBackContentPage(null);
            }
            return await base.Close(toClose);
        }

        public async override Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            // Hint precedence: a pop-to-root hint type, then in a hamburger hint the pop-to-root
            // key, the full-screen go-back key, the content-page go-back key (with its depth
            // string), and otherwise the master-menu toggle.
            if (hint is MvxPanelPopToRootPresentationHint popToRootHint)
            {
                if (_contentControl.Content is RootView root)
                    root?.PopToRoot();
            }
            else if (hint is MvxHamburgerTogglePresentationHint toggleHint)
            {
                // All four keys are read by indexer with no presence check, so the hint body is
                // expected to carry each of them; an empty or whitespace value counts as unset.
                string popToRootHintBodyStringValue = hint.Body.Data[MvvmExtension.MVVM_POP_TO_ROOT];
                string goBackToFullscreenHintBodyStringValue = hint.Body.Data[MvvmExtension.MVVM_GO_BACK_FULLSCREEN_HINT_KEY];
                string goBackToContentPageBodyStringValue = hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_HINT_KEY];
                string goBackToContentPageDepthBodyStringValue = hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY];
                bool isPopToRoot = !string.IsNullOrWhiteSpace(popToRootHintBodyStringValue);
                if (isPopToRoot)
                {
                    if (_contentControl.Content is RootView root)
                        root?.PopToRoot();
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(goBackToFullscreenHintBodyStringValue))
                    {
                        if (_contentControl.Content is RootView root)
                            root?.GoBackFullScreen();
                    }
                    else if (!string.IsNullOrWhiteSpace(goBackToContentPageBodyStringValue))
                    {
                        if (_contentControl.Content is RootView root)
                            root?.GoBackContentPage(goBackToContentPageDepthBodyStringValue);
                    }
                    else
                    {
                        // The toggle needs both the menu frame and its tag image; if either is
                        // missing, nothing changes visually.
                        var region = FindChild<Frame>(_contentControl, "FullscreenRegion");
                        var image = FindChild<Image>(_contentControl, "MenuTag");
                        if (region != null && image != null)
                        {
                            string isEnableFullScreenMaster = hint.Body.Data[MvvmExtension.MVVM_MASTER_ENABLE_HINT_KEY];
                            // Fades in unless the region is fully opaque or the enable value is
                            // "False". An animation holds its final value by default, so after a
                            // fade-in Opacity reads 1 and the next toggle fades out. A toggle
                            // during a running fade-in (Opacity 0.4, say) restarts the fade-in
                            // from 0.
                            if (region.Opacity != 1 && isEnableFullScreenMaster != false.ToString())
                            {
                                region.Opacity = 0;
                                region.Visibility = Visibility.Visible;

                                var ani = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.2)));
                                // AccelerationRatio 1 makes the 0.2 s fade speed up across its
                                // whole duration.
                                ani.AccelerationRatio = 1;
                                region.BeginAnimation(UIElement.OpacityProperty, ani);
                                image.Source = new BitmapImage(new Uri("img/master_page_disable.png", UriKind.Relative));
                            }
                            else
                            {
                                var ani = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.2)));
                                ani.AccelerationRatio = 1;
                                // Collapsing waits for the animation to finish, so the fade-out
                                // stays visible before the region leaves the layout.
                                ani.Completed += ((object sender, EventArgs e) =>
                                {
                                    region.Visibility = Visibility.Collapsed;
                                });
                                region.BeginAnimation(UIElement.OpacityProperty, ani);
                                image.Source = new BitmapImage(new Uri("img/master_page_enable.png", UriKind.Relative));
                            }
                        }
                    }
                }
            }

            // Every hint, handled here or not, is also passed to the base presenter.
            return await base.ChangePresentation(hint);

        }


        /// <summary>
        /// Asks the registered views container for the view type mapped to the request's view model
        /// type.
        /// </summary>
        private Type GetViewType(MvxViewModelRequest request)
        {
            var viewFinder = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
            return viewFinder.GetViewType(request.ViewModelType);
        }
    }
}
