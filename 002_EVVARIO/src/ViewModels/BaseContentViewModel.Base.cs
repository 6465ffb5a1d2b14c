using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Messages;
using EVVARIO.Models;
using EVVARIO.Resources;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using ApiService.Utility;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// Base of the content pages: the services every page uses, the header/footer state, the prompts,
    /// the navigation helpers and the messenger subscriptions that end when the page goes away.
    /// </summary>
    public abstract class BaseContentViewModel : MvxViewModel
    {
        /// <summary>
        /// The session of the analyzer, one for the whole app (static: used from static helpers too); the IoC container holds it.
        /// </summary>
        public static ISessionService _SessionService => Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve(out ISessionService session) ? session : null;

        protected readonly IUtilInfo _UtilInfo;
        protected readonly IMvxMessenger _Messenger;
        protected readonly IPrefService _Prefs;
        protected readonly IUIDialog _Dialog;
        protected readonly IVComService _VComService;

        /// <summary>
        /// The report settings of the pages that print or export (they load them from the preferences).
        /// </summary>
        protected AASW08_Lib.Core.Report.ReportSettings _ReportSettings;

        private readonly List<MvxMessageSubscriber> _subscribers = new List<MvxMessageSubscriber>();

        private bool _busy, _footerVisibled, _isChanged, _qrMode, _logoVisible, _multiPurposeHeaderIconVisible;
        private string _headerText, _navBarText, _navBarIcon, _multiPurposeHeaderIcon;
        private int _progress;

        public BaseContentViewModel(ILoggerFactory logP, IMvxNavigationService navigation, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService, bool showToolbar = true)
        {
            LoggerFactory = logP;
            NavigationService = navigation;
            _UtilInfo = util;
            _Messenger = messenger;
            _Prefs = prefs;
            _Dialog = dialog;
            _VComService = vcomService;
            ShowToolbar = showToolbar;
        }

        public ILoggerFactory LoggerFactory { get; }

        /// <summary>
        /// This page's instance, as the logs tell it apart.
        /// </summary>
        public int OBJECTID => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public IMvxNavigationService NavigationService { get; }

        /// <summary>
        /// The page shows the toolbar (header).
        /// </summary>
        public bool ShowToolbar { get; }

        #region page state

        public bool Busy
        {
            get => _busy;
            set => SetProperty(ref _busy, value);
        }

        public string HeaderText
        {
            get => _headerText;
            set => SetProperty(ref _headerText, value);
        }

        public bool FooterVisibled
        {
            get => _footerVisibled;
            set => SetProperty(ref _footerVisibled, value);
        }

        /// <summary>
        /// The page holds changes not yet saved.
        /// </summary>
        public virtual bool IsChanged
        {
            get => _isChanged;
            set => SetProperty(ref _isChanged, value);
        }

        /// <summary>
        /// 0-100
        /// </summary>
        public int Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public string NavBarText
        {
            get => _navBarText;
            set => SetProperty(ref _navBarText, value);
        }

        public string NavBarIcon
        {
            get => _navBarIcon;
            set => SetProperty(ref _navBarIcon, value);
        }

        public virtual IMvxCommand NavBarIconCommand => new MvxCommand(() => { });

        public bool QrMode
        {
            get => _qrMode;
            set => SetProperty(ref _qrMode, value);
        }

        public bool LogoVisible
        {
            get => _logoVisible;
            set => SetProperty(ref _logoVisible, value);
        }

        public string MultiPurposeHeaderIcon
        {
            get => _multiPurposeHeaderIcon;
            set => SetProperty(ref _multiPurposeHeaderIcon, value);
        }

        public bool MultiPurposeHeaderIconVisible
        {
            get => _multiPurposeHeaderIconVisible;
            set => SetProperty(ref _multiPurposeHeaderIconVisible, value);
        }

        /// <summary>
        /// What the multi-purpose header icon does.
        /// </summary>
        public IMvxCommand MultiPurposeHeaderCommand { get; set; }

        /// <summary>
        /// The page is one of the account pages (login, register).
        /// </summary>
        protected bool _LoginPages;

        /// <summary>
        /// Pair when no analyzer is paired, else unpair.
        /// </summary>
        public string PairButtonText => (_SessionService?.IsPaired ?? false) ? Res.MAIN_SIGNOUT : Res.MAIN_SIGNIN;

        #endregion

        #region analyzer facts

        public bool J1 => _SessionService?.AnaSrv?.J1 ?? false;

        public bool H2AnyKind => _SessionService?.AnaSrv?.H2AnyKind ?? false;

        public bool H20010 => _SessionService?.AnaSrv?.H20010 ?? false;

        public bool H20020 => _SessionService?.AnaSrv?.H20020 ?? false;

        public bool H20021 => _SessionService?.AnaSrv?.H20021 ?? false;

        /// <summary>
        /// A K2 analyzer or an H2 one (the pages show their own sensor columns).
        /// </summary>
        public bool K2_OR_H2 => Family == e_AnalyzerType.K2 || H2AnyKind;

        public e_AnalyzerType Family => _SessionService?.AnaSrv?.Family ?? default(e_AnalyzerType);

        /// <summary>
        /// Dealer of the analyzer paired last.
        /// </summary>
        public DEALER_ENUM? Dealer => PrefProvider.Instance.DealerLast;

        /// <summary>
        /// Dealer of the analyzer paired last, else the one remembered from before.
        /// </summary>
        public DEALER_ENUM? DealerOrLocale => PrefProvider.Instance.DealerLast ?? PrefProvider.Instance.DealerLastRemember;

        /// <summary>
        /// The Nortadex customization (another dealer's build: its own texts and icons) is not this product's.
        /// </summary>
        public bool Nortadex => false;

        /// <summary>
        /// The link to the analyzer is alive.
        /// </summary>
        public bool Connected => _SessionService?.AnaSrv?.IsAlive ?? false;

        public virtual bool PrintSupportedByAna => _SessionService?.PrintSupportedByAna ?? false;

        #endregion

        #region navigation

        /// <summary>
        /// Back by depth content pages (1 when null).
        /// </summary>
        public virtual IMvxCommand<int?> GoBackContentPageCommand => new MvxCommand<int?>(depth => ChangePresentation(MvvmExtension.e_MvxAction.GoBackContentPage, depth ?? 1));

        public virtual IMvxCommand GoBackToRootContentPageCommand => new MvxCommand(() => ChangePresentation(MvvmExtension.e_MvxAction.PopToRoot, 0));

        private void ChangePresentation(MvvmExtension.e_MvxAction action, int depth)
        {
            try
            {
                var hints = Mvx.IoCProvider.Resolve<MvxPresentationHint>();
                hints.SetPresentationHints(action, depth);
                NavigationService.ChangePresentation(hints);
            }
            catch (Exception ex)
            {
                Logger.E(ex, action.ToString());
            }
        }

        public Task<bool> NavigateTo<TViewModel>() where TViewModel : IMvxViewModel
            => NavigationService.Navigate<TViewModel>();

        public Task<bool> NavigateTo<TViewModel, TParameter>(TParameter parameter) where TViewModel : IMvxViewModel<TParameter>
            => NavigationService.Navigate<TViewModel, TParameter>(parameter);

        public Task<TResult> NavigateTo<TViewModel, TParameter, TResult>(TParameter parameter) where TViewModel : IMvxViewModel<TParameter, TResult>
            => NavigationService.Navigate<TViewModel, TParameter, TResult>(parameter);

        public Task<bool> NavigateTo(Type viewModelType)
            => NavigationService.Navigate(viewModelType);

        public Task<bool> NavigateTo(IMvxViewModel viewModel)
            => NavigationService.Navigate(viewModel);

        /// <summary>
        /// The account session can no longer be refreshed: logs out, tells why (prompt) and goes back to the login.
        /// </summary>
        public async Task LogoutToRefreshSession(string message, bool prompt = true)
        {
            _SessionService.Logout();
            if (prompt)
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], message, LanguageManager.Instance[180], true));
            await NavigateTo<UserLoginViewModel>();
        }

        #endregion

        #region prompts

        public Task<bool> PromptDisplayOnMainThread(AlertMessage message)
            => _Dialog.PromptDisplayOnMainThread(message);

        public void PromptDisplayNonBlocking(AlertMessage message)
            => _Dialog.PromptDisplayNonBlocking(message);

        public void PromptToast(string message)
            => _Dialog.PromptToast(message);

        /// <summary>
        /// The text of an account server error, in the user's language.
        /// </summary>
        public string ApiExceptionMessage(ApiException ex)
            => ex?.Message;

        /// <summary>
        /// Runs the action on the UI thread; wait: the caller waits until it has run.
        /// </summary>
        public Task UISafe(Action action, bool wait = false)
        {
            try
            {
                if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve(out IMvxMainThreadAsyncDispatcher dispatcher) && !dispatcher.IsOnMainThread)
                {
                    var task = dispatcher.ExecuteOnMainThreadAsync(() => { action(); return Task.CompletedTask; });
                    if (wait)
                        task.GetAwaiter().GetResult();
                    return task;
                }

                action();
            }
            catch (Exception ex)
            {
                Logger.E(ex, GetType().Name);
            }
            return Task.CompletedTask;
        }

        #endregion

        #region messenger

        /// <summary>
        /// Subscribes once per message type and tag. nested: the subscription stays while other pages cover
        /// this one; otherwise it ends when the page disappears.
        /// </summary>
        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, string tag = null, bool nested = true)
            where TMessage : MvxMessage
        {
            lock (_subscribers)
            {
                var existing = _subscribers.FirstOrDefault(s => s.Message == typeof(TMessage).Name && s.TokenMsg == tag);
                if (existing != null)
                    return existing.PublishMessageToken;

                var token = _Messenger.SubscribeOnMainThread(deliveryAction, MvxReference.Weak, tag);
                _subscribers.Add(new MvxMessageSubscriber(token, nested, tag, typeof(TMessage).Name));
                return token;
            }
        }

        /// <summary>
        /// all: ends every subscription, else only those that end with the page.
        /// </summary>
        public void UnsubscribeMessengers(bool all)
        {
            lock (_subscribers)
            {
                foreach (var s in _subscribers.Where(s => all || !s.Subscribed).ToList())
                {
                    s.Unsubscribe();
                    _subscribers.Remove(s);
                }
            }
        }

        protected virtual void SessionChangedBase(MessageSessionStageChanged m)
        {
            RaisePropertyChanged(() => PairButtonText);
            RaisePropertyChanged(() => PrintSupportedByAna);
        }

        protected virtual void UserLogonChangedBase(MessageUserLogonChanged m)
        {
        }

        #endregion

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            SubscribeOnMainThread<MessageSessionStageChanged>(SessionChangedBase, nameof(BaseContentViewModel));
            SubscribeOnMainThread<MessageUserLogonChanged>(UserLogonChangedBase, nameof(BaseContentViewModel));
        }

        public override void ViewDisappeared()
        {
            UnsubscribeMessengers(false);
            base.ViewDisappeared();
        }
    }
}
