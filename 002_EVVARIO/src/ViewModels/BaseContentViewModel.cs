/*
 * Generic variants of the content view model base that let MvvmCross navigation hand a parameter,
 * and optionally expect a result, to a screen. Both variants only forward their constructor
 * arguments to the non-generic BaseContentViewModel and force derived classes to implement
 * Prepare.
 */
using AASW08_Lib.Core;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// NAVIGATING RESULT
    /// </summary>
    /// <typeparam name="TParameter"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    public abstract class BaseContentViewModel<TParameter, TResult> : BaseContentViewModel, IMvxViewModel<TParameter, TResult>
        where TParameter : class
        where TResult : class
    {
        /// <summary>
        /// Passes every dependency and the toolbar flag through unchanged; showToolbar defaults to
        /// true.
        /// </summary>
        public BaseContentViewModel(Microsoft.Extensions.Logging.ILoggerFactory logP, IMvxNavigationService navigation, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService, bool showToolbar = true) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, showToolbar)
        {
        }

        /// <summary>
        /// Derived view models receive the navigation parameter here; TParameter must be a
        /// reference type.
        /// </summary>
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>
    /// NAVIGATING
    /// </summary>
    /// <typeparam name="TParameter"></typeparam>
    public abstract class BaseContentViewModel<TParameter> : BaseContentViewModel, IMvxViewModel<TParameter>
        where TParameter : class
    {
        public BaseContentViewModel(Microsoft.Extensions.Logging.ILoggerFactory logP, IMvxNavigationService navigation, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService, bool showToolbar = true) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, showToolbar)
        {
        }

        /// <summary>
        /// Same contract as the result-returning variant, for navigation that carries a parameter
        /// but no result.
        /// </summary>
        public abstract void Prepare(TParameter parameter);
    }
}
