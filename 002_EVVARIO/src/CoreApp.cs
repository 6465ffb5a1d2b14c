/*
 * Bootstraps the app for MvvmCross. It registers every creatable type whose name ends in Service,
 * Manager or Repository as a lazy singleton under its interfaces, then resolves some of these to
 * set up languages, licensing and the API service, and finally makes AppStart the first navigation
 * step. The order matters, because the later Resolve calls need the registrations made first.
 */
using EVVARIO.Functions;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using SW.ACL;

namespace EVVARIO
{
    public class CoreApp : MvxApplication
    {
        public override void Initialize()
        {
            try
            {
                Logger.D(Constants.CODETABLE, Constants.CODE000);

                // Failures while printing device info are swallowed so that diagnostics never stop
                // startup.
                try
                {
                    Mvx.IoCProvider.Resolve<IBugReporterService>().PrintDeviceInfo();
                }
                catch { }

                //// register services and managers with IoC container
                var allCreatableTypes = base.CreatableTypes()
                    .EndingWith("Service")
                    .AsInterfaces();
                // Lazy singletons are created on their first Resolve, so this only records
                // interface mappings, and one instance per interface is then shared.
                allCreatableTypes.RegisterAsLazySingleton();

                base.CreatableTypes()
                    .EndingWith("Manager")
                    .AsInterfaces()
                    .RegisterAsLazySingleton();

                base.CreatableTypes()
                    .EndingWith("Repository")
                    .AsInterfaces()
                    .RegisterAsLazySingleton();

                //Init language strings
                LanguageManager.Instance.Init(
                    Mvx.IoCProvider
                        .Resolve<IPrefService>()
                        .Get<Prefs.APP_LANGUAGE_OVERRIDE>(CultureInfo.CurrentCulture.Name, false),
                    new List<Language>()
                    {
                        new Language(e_Languages.EN),
                        new Language(e_Languages.IT),
                        new Language(e_Languages.FR),
                        new Language(e_Languages.TR),
                        new Language(e_Languages.ES),
                        new Language(e_Languages.DE),
                        new Language(e_Languages.UK)
                    },
                    "");

                // When no key is saved, the empty-string default is passed on to the license
                // manager.
                var licenseKey = Mvx.IoCProvider.Resolve<IPrefService>().Get<Prefs.APP_LICENSE_KEY>("", true);

                var prefs = Mvx.IoCProvider.Resolve<IUtilInfo>();

                //Init License Manager
                if (Mvx.IoCProvider.TryResolve(out ISystemInfo infoProvide))
                {
                    // Runs only when an ISystemInfo is registered; otherwise licensing is left
                    // uninitialized and startup continues. The product code is chosen by the
                    // runtime platform from IUtilInfo.
                    LicenseLevelManager.Instance.Init(infoProvide,
                        licenseKey,
                        Constants.PRODUCT_CODE(prefs.RuntimePlatform));
                }

                //Initialize API Service
                Mvx.IoCProvider.Resolve<IUIDialog>().InitApiService();

                //Create Start ViewModel and Register it
                RegisterCustomAppStart<AppStart>();
            }
            catch (Exception ex)
            {
                // Errors are only logged, not rethrown, so steps after the failing one are
                // skipped, including RegisterCustomAppStart.
                Logger.E(ex, Constants.CODE000);
            }
        }
    }
}
