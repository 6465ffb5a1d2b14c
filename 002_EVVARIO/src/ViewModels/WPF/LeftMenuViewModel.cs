/*
 * Builds and maintains the left navigation menu. The constructor fills an observable list with the
 * items that are always visible. It also creates further items that are only kept in fields. Each
 * item carries a command that logs, usually returns to the root content page and then navigates to
 * a page or opens a browser URL, and MenuClickCommand is the single entry point the view uses to
 * run an item's command. Session stage messages (SessionChangedBase) and license messages
 * (OnLicenseChanged, subscribed in ViewAppearing) insert and remove the field-held items, so the
 * visible list follows the session stage, license level and remembered dealer. Every list change
 * runs inside UISafe, and every command catches and logs its own exceptions through LEFT_I and
 * LEFT_E.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Microsoft.Extensions.Logging;
using SW.ACL;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using EVVARIO.ViewModels.WPF.K0;
using EVVARIO.ViewModels.WPF.K2;
using EVVARIO.ViewModels.WPF.K6;
using EVVARIO.ViewModels.WPF.J1;

namespace EVVARIO.ViewModels.WPF
{
    /// <summary>
    /// Master Page
    /// </summary>
    public class LeftMenuViewModel : BaseContentViewModel
    {
        #region Fields

        /// <summary>
        /// Item `Sensors`
        /// </summary>
        private MainMasterPageMenuItem _cSensors;

        /// <summary>
        /// Item `Dealer Mgmt`
        /// </summary>
        private MainMasterPageMenuItem _cDealerMgmt;

        /// <summary>
        /// Item `Serv Archive`
        /// </summary>
        private MainMasterPageMenuItem _cServArchive;

        /// <summary>
        /// Item analyzer `Serv Archive`
        /// </summary>
        private MainMasterPageMenuItem _cServArchAnalyzer;

        /// <summary>
        /// Item analyzer `Serv Settings`
        /// </summary>
        private MainMasterPageMenuItem _cServSettAnalyzer;

        /// <summary>
        /// Item `Find us`
        /// </summary>
        private MainMasterPageMenuItem _cFindUs;

        /// <summary>
        /// Item `Maintenance`
        /// </summary>
        private MainMasterPageMenuItem _cMaintenance;

        /// <summary>
        /// Items not related to session
        /// </summary>
        private MainMasterPageMenuItem _cTutorial;

        /// <summary>
        /// Menu items.
        /// </summary>
        private ObservableCollection<MainMasterPageMenuItem> _menuItems;

        #endregion

        #region LifeCycle

        public LeftMenuViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs,
            IUIDialog dialog, IMvxNavigationService navigation, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            // Builds the list in position order: each item receives MenuItems.Count at the moment
            // it is created as its number, so an item created but not added shares the number of
            // the next added item. Traced through, the visible list starts as Home 0, Archive 1,
            // Find us 2, Tutorial 3, Settings 4, CSV import 5, About 6. The archive analyzer,
            // settings analyzer and sensors items get 2, and the dealer and maintenance items get
            // 6.
            UISafe(() =>
            {
                // Setup menu items.
                MenuItems = new ObservableCollection<MainMasterPageMenuItem>();
                MenuItems.Add(new MainMasterPageMenuItem(MenuItems.Count, LanguageManager.Instance[3102], HomeCommand,
                    "ic_home.png"));
                
                // The archive label comes from CustomizationUtility with Nortadex rather than from
                // a fixed language entry.
                _cServArchive = new MainMasterPageMenuItem(MenuItems.Count,
                    CustomizationUtility.GetArchiveTranslation(Nortadex), ArchiveCommand, "ic_Archive.png");

                MenuItems.Add(_cServArchive);
                // Created but not added here; SessionChangedBase inserts this item and the
                // settings analyzer item only when the session stage is active and H2AnyKind is
                // false.
                _cServArchAnalyzer = new MainMasterPageMenuItem(MenuItems.Count,
                    LanguageManager.Instance[3314], ArchiveAnalyzerCommand,
                    "ic_import" + Constants.KxSquare + ".png");
                _cServSettAnalyzer = new MainMasterPageMenuItem(MenuItems.Count,
                    LanguageManager.Instance[3291], SettingsAnalyzerCommand,
                    "ic_import" + Constants.KxSquare + ".png");

                // Kept in a field only; SessionChangedBase inserts it right after Home while the
                // stage is between Pinging and FatalBlockingError.
                _cSensors = new MainMasterPageMenuItem(MenuItems.Count,
                    LanguageManager.Instance[150], SensorsCommand, "ic_sonde_menu.png");
                _cFindUs = new MainMasterPageMenuItem(MenuItems.Count, LanguageManager.Instance[3239], FindUsCommand,
                    "ic_locate.png");
                // Find us is the anchor that SessionChangedBase uses to put the tutorial item back
                // directly after it.
                MenuItems.Add(_cFindUs);
                // Label and icon suffix come from Constants functions instead of language entries;
                // SessionChangedBase may remove this item again depending on the remembered
                // dealer.
                _cTutorial = new MainMasterPageMenuItem(MenuItems.Count, Constants.TUTORIAL_TEXT(), TutorialCommand,
                    "ic_Archive" + Constants.TUTORIAL_ICON() + ".png");
                MenuItems.Add(_cTutorial);

                MenuItems.Add(new MainMasterPageMenuItem(MenuItems.Count, LanguageManager.Instance[17], SettingsCommand,
                    "ic_settings.png"));
                MenuItems.Add(new MainMasterPageMenuItem(MenuItems.Count,
                    LanguageManager.Instance[3311], CSVImportCommand, "ic_import.png"));

                // Dealer and maintenance items are not added here; OnLicenseChanged inserts them
                // just before the last item when the license level allows it.
                _cDealerMgmt = new MainMasterPageMenuItem(MenuItems.Count,
                    LanguageManager.Instance[856], DealerManufCommand, "menu_dealer.png");
                _cMaintenance = new MainMasterPageMenuItem(MenuItems.Count,
                    LanguageManager.Instance[950], MaintenanceCommand, "menu_maintenance.png");

                // About is added last and the other handlers insert in front of it, so it stays
                // the final item, which OnLicenseChanged relies on when inserting at
                // MenuItems.Count - 1.
                MenuItems.Add(new MainMasterPageMenuItem(MenuItems.Count,
                    LanguageManager.Instance[800], AboutCommand, "about_link.png"));
            }, false);
        }

        /// <summary>
        /// Override subscription of messages.
        /// </summary>
        public override void ViewAppearing()
        {
            // Base appearing logic runs before this view adds its own subscription.
            base.ViewAppearing();

            // License change messages are routed to OnLicenseChanged on the main thread, so the
            // dealer and maintenance items follow the current license level.
            SubscribeOnMainThread<MessageLicenseChanged>((jv) => OnLicenseChanged(jv));
        }

        #endregion

        #region Bindings

        /// <summary>
        /// The view binds to this collection; items are added and removed in place, and in this
        /// class the setter is only called from the constructor.
        /// </summary>
        public ObservableCollection<MainMasterPageMenuItem> MenuItems
        {
            get { return _menuItems; }
            set { _menuItems = value; }
        }

        public IMvxCommand<MainMasterPageMenuItem> MenuClickCommand
        {
            get
            {
                // A new MvxCommand is created on every read of this property; its parameter is the
                // clicked menu item.
                return new MvxCommand<MainMasterPageMenuItem>(jw =>
                {
                    try
                    {
                        // The log text includes the item and its Icon; any exception here or in
                        // the item's command is caught below and logged with the item's text
                        // instead of reaching the view.
                        LEFT_I($"{jw} item command [{jw.Icon}]", "MenuClickCommand");
                        // Runs the item's own command with no parameter; an item whose Command is
                        // null does nothing.
                        jw?.Command?.Execute(null);
                    }
                    catch (Exception e)
                    {
                        LEFT_E("MenuClickCommand: " + jw?.ToString(), e, "MenuClickCommand");
                    }
                });
            }
        }

        /// <summary>
        /// Go to home -> measure page.
        /// </summary>
        public System.Windows.Input.ICommand HomeCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    // The second argument replaces the caller name in the log prefix, so this
                    // writes "ic_home.png - HomeCommand".
                    LEFT_I("HomeCommand", "ic_home.png");
                    // Home only returns to the root content page and opens no further page.
                    GoBackToRootContentPageCommand.Execute();
                }
                catch (Exception e)
                {
                    LEFT_E("HomeCommand", e, "ic_home.png");
                }
            });

        /// <summary>
        /// Archive command.
        /// </summary>
        public System.Windows.Input.ICommand ArchiveCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    string logPre = "ArchiveCommand";
                    string softKeyName = "ic_Archive.png";
                    if (true)
                    {
                        LEFT_I(logPre, softKeyName);
                        // Records a tracking event named after the command before any navigation.
                        AppCenterUtils.TrackEvent("ArchiveCommand");
                        // The root page is restored first and the target page is opened
                        // afterwards; the other page commands keep this same two-step order.
                        GoBackToRootContentPageCommand.Execute();
                    }
                    NavigateTo(typeof(AnalysisArchiveViewModel));
                }
                catch (Exception e)
                {
                    LEFT_E("ArchiveCommand", e, "ic_Archive.png");
                }
            });

        /// <summary>
        /// Archive analyser command.
        /// </summary>
        public System.Windows.Input.ICommand ArchiveAnalyzerCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    string logP = "ArchiveAnalyzerCommand";
                    string softKeyName = "ic_import.png";
                    if (true)
                    {
                        LEFT_I(logP, softKeyName);
                        AppCenterUtils.TrackEvent("ArchiveAnalyzerCommand");
                        GoBackToRootContentPageCommand.Execute();
                    }
                    // Opens the analyses import page, the same for every analyzer family.
                    NavigateTo(typeof(AnalysesImportViewModel));
                }
                catch (Exception e)
                {
                    LEFT_E("ArchiveAnalyzerCommand", e, "ic_import.png");
                }
            });

        /// <summary>
        /// Settings analyzer command.
        /// </summary>
        public System.Windows.Input.ICommand SettingsAnalyzerCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    string logP = "SettingsAnalyzerCommand";
                    string softKeyName = "ic_import.png";
                    if (true)
                    {
                        LEFT_I(logP, softKeyName);
                        AppCenterUtils.TrackEvent("SettingsAnalyzerCommand");
                        GoBackToRootContentPageCommand.Execute();
                    }

                    // The target page depends on the analyzer family of the current session; a
                    // null session service, null analyzer service or any other family falls to the
                    // default branch.
                    switch (_SessionService?.AnaSrv?.Family)
                    {
                        case e_AnalyzerType.K0:
                            // Each family has its own MeasuresListViewModel in a separate
                            // namespace, so every type is fully qualified.
                            NavigateTo(typeof(EVVARIO.ViewModels.WPF.K0.MeasuresListViewModel));
                            break;
                        case e_AnalyzerType.K2:
                            NavigateTo(typeof(EVVARIO.ViewModels.WPF.K2.MeasuresListViewModel));
                            break;
                        case e_AnalyzerType.K6:
                            NavigateTo(typeof(EVVARIO.ViewModels.WPF.K6.MeasuresListViewModel));
                            break;
                        case e_AnalyzerType.J1:
                            NavigateTo(typeof(EVVARIO.ViewModels.WPF.J1.MeasuresListViewModel));
                            break;
                        default:
                            // Without a matching family the user only gets a toast, and the root
                            // page has already been restored above.
                            _Dialog.PromptToast(LanguageManager.Instance[3244]);
                            break;
                    }
                }
                catch (Exception e)
                {
                    LEFT_E("SettingsAnalyzerCommand", e, "ic_import.png");
                }
            });

        /// <summary>
        /// Find us command.
        /// </summary>
        public System.Windows.Input.ICommand FindUsCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    // The assistance URL is built from DealerOrLocale, so the page opened varies
                    // with the dealer or locale.
                    string url = Constants.URL_ASSISTANCE(DealerOrLocale);
                    if (true)
                    {
                        LEFT_I("URL (Assistance)=" + url, "ic_locate.png");
                        AppCenterUtils.TrackEvent("ic_locate.png");
                    }
                    // Opens the browser without returning to the root page or navigating inside
                    // the app.
                    _Dialog.OpenBrowserAsync(url);
                }
                catch (Exception e)
                {
                    LEFT_E("FindUsCommand", e, "ic_locate.png");
                }
            });

        /// <summary>
        /// Get De/Customized Tutorial. 
        /// </summary>
        public System.Windows.Input.ICommand TutorialCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    // Like Find us, the tutorial URL is built from DealerOrLocale and only opened
                    // in the browser.
                    string url = Constants.URL_TUTORIAL(DealerOrLocale);
                    if (true)
                    {
                        LEFT_I("URL (Tutorial)=" + url, "TutorialCommand");
                        AppCenterUtils.TrackEvent("TutorialCommand");
                    }
                    _Dialog.OpenBrowserAsync(url);
                }
                catch (Exception e)
                {
                    LEFT_E("URL (Tutorial)", e, "TutorialCommand");
                }
            });

        /// <summary>
        /// Settings command.
        /// </summary>
        public System.Windows.Input.ICommand SettingsCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    string logPre = "SettingsCommand";
                    string softKeyName = "ic_settings.png";
                    if (true)
                    {
                        LEFT_I(logPre, softKeyName);
                        // The tracking event name here is "SettingsPage", not the command name.
                        AppCenterUtils.TrackEvent("SettingsPage");
                        GoBackToRootContentPageCommand.Execute();
                    }
                    NavigateTo(typeof(SettingsViewModel));
                }
                catch (Exception e)
                {
                    LEFT_E("SettingsCommand", e, "ic_settings.png");
                }
            });

        /// <summary>
        /// CSVImport command.
        /// </summary>
        public System.Windows.Input.ICommand CSVImportCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    string logPre = "CSVImportCommand";
                    string softKeyName = "ic_import.png";
                    if (true)
                    {
                        LEFT_I(logPre, softKeyName);
                        // CSV import records no tracking event, unlike archive and settings.
                        GoBackToRootContentPageCommand.Execute();
                    }
                    NavigateTo(typeof(CSVMappingViewModel));
                }
                catch (Exception e)
                {
                    LEFT_E("CSVImportCommand", e, "ic_import.png");
                }
            });

        /// <summary>
        /// Sensors command.
        /// </summary>
        public System.Windows.Input.ICommand SensorsCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    string logPre = "GotoSensorsPage";
                    string softKeyName = "ic_sonde_menu.png";
                    if (true)
                    {
                        LEFT_I(logPre, softKeyName);
                        GoBackToRootContentPageCommand.Execute();
                    }
                    // Sensors is reachable from the menu only while SessionChangedBase has
                    // inserted its item.
                    NavigateTo(typeof(SensorsViewModel));
                }
                catch (Exception e)
                {
                    LEFT_E("GotoSensorsPage", e, "ic_sonde_menu.png");
                }
            });

        /// <summary>
        /// About command.
        /// </summary>
        public System.Windows.Input.ICommand AboutCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    string logPre = "GotoAboutPage";
                    string softKeyName = "about_link.png";
                    if (true)
                    {
                        LEFT_I(logPre, softKeyName);
                    }
                    // For About, Dealer and Maintenance the return to root is outside the logging
                    // block; the order is still root first, then navigation.
                    GoBackToRootContentPageCommand.Execute();
                    NavigateTo(typeof(AboutViewModel));
                }
                catch (Exception e)
                {
                    LEFT_E("GotoAboutPage", e, "about_link.png");
                }
            });

        /// <summary>
        /// Dealer Manufacturer command.
        /// </summary>
        public System.Windows.Input.ICommand DealerManufCommand =>
            new MvxCommand(() =>
            {
                try
                {
                    string logPre = "DealerManufCommand";
                    string softKeyName = "kx.png";
                    if (true)
                    {
                        LEFT_I(logPre, softKeyName);
                    }
                    GoBackToRootContentPageCommand.Execute();
                    // Reachable from the menu only when OnLicenseChanged has inserted the dealer
                    // item.
                    NavigateTo(typeof(DealerManufViewModel));
                }
                catch (Exception e)
                {
                    LEFT_E("DealerManufCommand", e, "kx.png");
                }
            });

        /// <summary>
        /// Opens the maintenance page, reachable from the menu only when OnLicenseChanged has
        /// inserted the maintenance item.
        /// </summary>
        public System.Windows.Input.ICommand MaintenanceCommand =>
           new MvxCommand(() =>
           {
               try
               {
                   string logPre = "MaintenanceCommand";
                   string softKeyName = "menu_maintenance.png";
                   if (true)
                   {
                       LEFT_I(logPre, softKeyName);
                   }
                   GoBackToRootContentPageCommand.Execute();
                   NavigateTo(typeof(MaintenanceViewModel));
               }
               catch (Exception e)
               {
                   LEFT_E("MaintenanceCommand", e, "menu_maintenance.png");
               }
           });


        /// <summary>
        /// License changed.
        /// </summary>
        /// <param name="jv"></param>
        private void OnLicenseChanged(MessageLicenseChanged jv)
        {
            try
            {
                UISafe(() =>
                {
                    // Both items are removed first, so repeated license messages do not add
                    // duplicates; Remove on an item that is not in the list just returns false.
                    MenuItems.Remove(_cDealerMgmt);
                    MenuItems.Remove(_cMaintenance);

                    // The items come back only for a license level of retailer or above; otherwise
                    // they stay removed.
                    if (LicenseLevelManager.Instance.IsRetailerOrMore)
                    {
                        // The dealer item is skipped when J1 is true, while the maintenance item
                        // is still added.
                        if (!J1)
                        {
                            // Inserting at Count - 1 places the item before About. With 7 items
                            // the dealer item goes to index 6 and the list grows to 8, then
                            // maintenance goes to index 7, giving "…, dealer, maintenance, About".
                            MenuItems.Insert(MenuItems.Count - 1, _cDealerMgmt);
                        }

                        MenuItems.Insert(MenuItems.Count - 1, _cMaintenance);
                    }

                }, true);
            }
            catch (Exception e)
            {
                LEFT_E("MessageLicenseChanged", e, "OnLicenseChanged");
            }
        }

        /// <summary>
        /// Inherit directly override.
        /// </summary>
        /// <param name="m"></param>
        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            // Base handling of the stage change runs first, then the menu is reshaped for the new
            // stage.
            base.SessionChangedBase(m);

            try
            {
                UISafe(() =>
                {
                    Action DoSafeAction = () =>
                    {
                        // Skipped while either item is still null, so nothing is inserted or
                        // removed before the constructor has assigned them.
                        if (_cDealerMgmt != null && _cMaintenance != null)
                        {
                            // An active stage is Pinging or later but before FatalBlockingError;
                            // in that range the license rules in OnLicenseChanged decide, and
                            // outside it both items are hidden whatever the license.
                            if (m.Stage >= e_SessionStage.Pinging
                                && m.Stage < e_SessionStage.FatalBlockingError)
                            {
                                OnLicenseChanged(new MessageLicenseChanged(this));
                            }
                            else
                            {
                                MenuItems.Remove(_cDealerMgmt);
                                MenuItems.Remove(_cMaintenance);
                            }
                        }

                        if (_cServArchive != null && _cServArchAnalyzer != null && _cSensors != null && _cTutorial != null)
                        {
                            // Removing these items first makes the rebuild independent of what the
                            // previous stage left in the list.
                            MenuItems.Remove(_cServArchive);
                            MenuItems.Remove(_cServArchAnalyzer);
                            MenuItems.Remove(_cServSettAnalyzer);
                            MenuItems.Remove(_cSensors);

                            if (m.Stage >= e_SessionStage.Pinging
                                && m.Stage < e_SessionStage.FatalBlockingError)
                            {
                                // Everything is inserted at index 1, right after Home, so the last
                                // insert ends up first. With an active stage and H2AnyKind false,
                                // the order becomes Home, Archive, archive analyzer, settings
                                // analyzer, Sensors, Find us and then the rest.
                                MenuItems.Insert(1, _cSensors);
                            }

                            // When H2AnyKind is true, no archive or analyzer item is shown, and
                            // only Sensors is added for an active stage.
                            if (!H2AnyKind)
                            {
                                if (m.Stage >= e_SessionStage.Pinging
                                    && m.Stage < e_SessionStage.FatalBlockingError)
                                {
                                    MenuItems.Insert(1, _cServSettAnalyzer);
                                    MenuItems.Insert(1, _cServArchAnalyzer);
                                }
                                // Archive is shown for every stage as long as H2AnyKind is false,
                                // while the two analyzer items also need an active stage.
                                MenuItems.Insert(1, _cServArchive);
                            }

                            // For these two remembered dealer values the tutorial item is removed
                            // and the rebuild stops; the return leaves only this lambda.
                            if (PrefProvider.Instance.DealerLastRemember == DEALER_ENUM.Galdarix
                                || PrefProvider.Instance.DealerLastRemember == DEALER_ENUM.Jallevik)
                            {
                                MenuItems.Remove(_cTutorial);
                                return;
                            }
                            else if (MenuItems.Contains(_cTutorial))
                            {
                                //Dont add it if already there (we recreate each time)
                                return;
                            }

                            // Otherwise the tutorial is put back right after Find us; if Find us
                            // were absent, IndexOf returns -1 and the tutorial would go to index
                            // 0.
                            int idx = MenuItems.IndexOf(_cFindUs);
                            MenuItems.Insert(idx + 1, _cTutorial);
                        }
                    };

                    // The action runs at once inside UISafe, and its early returns end only the
                    // action, not the method.
                    DoSafeAction();
                }, true);
            }
            catch (Exception e)
            {
                LEFT_E("MessageSessionStageChanged", e, "SessionChangedBase");
            }
        }

        /// <summary>
        /// Hides the base method with new and writes "caller - message" at info level; caller
        /// defaults to the calling member name, but each call in this class passes its own label,
        /// such as an icon file name.
        /// </summary>
        protected new void LEFT_I(string message, [CallerMemberName] string caller = "LEFT_I")
        {

            Logger.I($"{caller} - {message}");
        }

        /// <summary>
        /// Same "caller - message" prefix at error level with the exception passed along; each call
        /// in this class supplies an explicit label as caller.
        /// </summary>
        protected new void LEFT_E(string message, Exception ex = null, [CallerMemberName] string caller = "LEFT_E")
        {

            Logger.E($"{caller} - {message}", ex);
        }


        #endregion
    }
}
