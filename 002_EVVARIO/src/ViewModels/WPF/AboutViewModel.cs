/*
 * View model for the about screen: it shows program name, version, protocol, build, localized
 * company address lines and the current license level, and it lets the user enter a license key to
 * unlock a level. When the view appears it subscribes to license-changed messages, and Unlock
 * publishes that same message after a successful change, so the level text refreshes for this view
 * and any other subscriber. IsBusy is raised for the length of an unlock attempt.
 */
using System;
using Microsoft.Extensions.Logging;
using EVVARIO.Functions;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Commands;
using MITEVEX.Lang;
using MvvmCross.Navigation;
using EVVARIO.Interfaces;
using MvvmCross.Plugin.Messenger;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using SW.ACL;
using System.Linq.Expressions;

namespace EVVARIO.ViewModels.WPF
{
	public class AboutViewModel : BaseContentViewModel
	{

		private bool _isBusy = false;

		public AboutViewModel(ILoggerFactory logP,
							  IUtilInfo util,
							  IMvxMessenger messenger,
							  IPrefService prefs,
							  IUIDialog dialog,
							  IMvxNavigationService navigation,
							  IVComService vcomService)
			: base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
		{
		}

		public override void ViewAppearing()
		{
			base.ViewAppearing();

			// The handler runs on the main thread, so the property change it raises reaches the
			// bound UI on its own thread.
			SubscribeOnMainThread<MessageLicenseChanged>(HandleLicenseChanged);
		}

		private void HandleLicenseChanged(MessageLicenseChanged obj)
		{
			RaisePropertyChanged(() => LicenseLevelCurrent);
		}

		#region #################### Properties

		public string AppCode { get { return LicenseLevelManager.Instance.AppCode; } }

		private string _licenseKey;
		/// <summary>
		/// The setter raises no change notification, so Unlock raises it by hand after clearing the
		/// key to empty the input box.
		/// </summary>
		public string LicenseKey
		{
			get { return _licenseKey; }
			set { _licenseKey = value; }
		}

		public string LicenseLevelCurrent
		{
			get
			{
				// Any license value other than Demo or Full, Open included, falls through to the
				// open-level text.
				switch (LicenseLevelManager.Instance.License)
				{
					case LicenseType.Demo: return LanguageManager.Instance[LangCore.WPF_ABOUT_LEVEL_DEMO];
					case LicenseType.Full: return LanguageManager.Instance[LangCore.WPF_ABOUT_LEVEL_FULL];
					case LicenseType.Open:
					default: return LanguageManager.Instance[LangCore.WPF_ABOUT_LEVEL_OPEN];
				}
			}
		}

		public bool IsBusy
		{
			get { return _isBusy; }
			set { SetProperty(ref _isBusy, value); }
		}

		public string Program { get { return LanguageManager.Instance[LangCore.BINARCH_PROGRAM]; } }
		/// <summary>
		/// The version number gets a "V" prefix, so a returned 2.3 becomes "V2.3".
		/// </summary>
		public string SWV { get { return "V" + _UtilInfo.GetVersionNumber(); } }
		public string Protocol { get { return Constants.PROTOCOL_NUMBER; } }
		public string Build { get { return Constants.SVN_NUMBER; } }

		/// <summary>
		/// Each S line looks up its language entry through CompanyAddress, passing DealerOrLocale
		/// cast to a nullable byte.
		/// </summary>
		public string S1 { get { return LangConsts.CompanyAddress(LangCore.UD_ABOUT1_S1_SYSTEMS, (byte?)DealerOrLocale); } }
		public string S2 { get { return LangConsts.CompanyAddress(LangCore.UD_ABOUT1_S2_LANGUAGE_2, (byte?)DealerOrLocale); } }
		public string S3 { get { return LangConsts.CompanyAddress(LangCore.UD_ABOUT1_S3_CREATOR, (byte?)DealerOrLocale); } }
		public string S4 { get { return LangConsts.CompanyAddress(LangCore.UD_ABOUT1_S4_VERSION, (byte?)DealerOrLocale); } }
		public string S5 { get { return LangConsts.CompanyAddress(LangCore.UD_ABOUT1_S5_PROTOKOLL, (byte?)DealerOrLocale); } }

		#endregion  #################### Properties


		#region ########## Commands

		/// <summary>
		/// Each read of this property builds a new command object.
		/// </summary>
		public IMvxCommand UnlockCommand => new MvxCommand(Unlock);

		private void Unlock()
		{
			try
			{
				IsBusy = true;

				// Only a key accepted by ChangeLicense is stored in prefs and broadcast; a
				// rejected key leaves prefs untouched and shows the not-changed toast.
				if (LicenseLevelManager.Instance.ChangeLicense(LicenseKey))
				{
					_Prefs.Set<APP_LICENSE_KEY>(LicenseKey);
					_Messenger.Publish(new MessageLicenseChanged(this));

					PromptToast(LanguageManager.Instance[LangCore.TOAST_LICENSE_LEVEL_SET]);
				}
				else
					PromptToast(LanguageManager.Instance[LangCore.TOAST_LICENSE_NOT_CHANGED]);

				// The entered key is cleared whether it was accepted or not.
				LicenseKey = string.Empty;

				RaisePropertyChanged(() => LicenseKey);
			}
			catch (Exception ex)
			{
				// Exceptions are only logged, not shown, and the finally block still clears
				// IsBusy.
				Logger.E("Cmd", ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion  ########## Commands
		
	}
}
