/*
 * Runs the login screen. It checks the email and password, calls the API login service, and stores
 * the returned id and refresh tokens on the static BaseContentViewModel._SessionService, which
 * every view model deriving from that base shares. After a successful login it publishes
 * MessageUserLogonChanged and hands routing to HardwareLogin. When UtilInfo.Windows7TLSBug is set,
 * ViewAppeared skips the form and logs in with the credentials saved in preferences, then reaches
 * HardwareLogin whether or not that login worked. Otherwise it fills the fields from preferences
 * and waits for the bound login, registration, password recovery and software update commands.
 */
namespace EVVARIO.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using EVVARIO.Functions;
    using EVVARIO.ViewModels.WPF;
    using ApiService.Models;
    using ApiService.Utility;

    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using MvvmCross.Plugin.Messenger;

    using Microsoft.Extensions.Logging;

    using MITEVEX.Lang.Core;
    using MITEVEX.Utility.Core;

    using AppCenterUtils = EVVARIO.Functions.AppCenterUtils;

    /// <summary>
    /// <see cref="UserLoginViewModel"/>
    /// </summary>
    public class UserLoginViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Backing field for AutoLogin. The constructor sets it directly, so no change notification
        /// fires during construction. Later changes go through SetProperty, unlike the email and
        /// password fields.
        /// </summary>
        private bool _AutoLogin;

        /// <summary>
        /// Plain backing fields whose setters raise no change notification, so code that fills them
        /// has to raise PropertyChanged itself, as ViewAppeared does.
        /// </summary>
        private string _UserEmail;
        private string _UserPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserLoginViewModel"/> class.
        /// </summary>
        public UserLoginViewModel(ILoggerFactory logP, Interfaces.IUtilInfo util,
            IMvxNavigationService navigation, IMvxMessenger messenger,
            Services.IPrefService prefs, Interfaces.IUIDialog dialog,
            Services.IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            // With the Windows7TLSBug flag set, the header stays empty. In every other case it
            // gets the localized entry.
            if (util.Windows7TLSBug)
            {
                this.HeaderText = string.Empty;
            }
            else
            {
                this.HeaderText = LanguageManager.Instance[3162]; //  "User Access";
            }

            this.FooterVisibled = true;

            // Stays false until ViewAppearing decides whether to turn it on.
            this._AutoLogin = false;

            this._LoginPages = true;
        }

        /// <summary>
        /// Views the appearing.
        /// </summary>
        public override void ViewAppearing()
        {
            // This runs before base.ViewAppearing, so the no-history setting is already in place
            // when the base handler runs.
            this._Dialog.TopPageHasNoHistorySet(true);

            base.ViewAppearing();

            // The nav bar text and icon are cleared after the base handler, so they replace
            // whatever the base set.
            this.NavBarText = null;
            this.NavBarIcon = null;

            // In flag mode the busy indicator is cleared and AutoLogin stays false. Otherwise
            // AutoLogin becomes true, and SetProperty notifies bindings of the change.
            if (this._UtilInfo.Windows7TLSBug)
            {
                this.Busy = false;
            }
            else
            {
                this.AutoLogin = true;
            }
        }

        /// <summary>
        /// Views the appeared.
        /// </summary>
        public override async void ViewAppeared()
        {
            // The method is async void, so an exception escaping it would not reach the caller.
            // The outer try therefore catches and logs anything not handled inside.
            base.ViewAppeared();

            try
            {
                // Flag mode needs no user input: it logs in from the stored email and password and
                // then always continues to routing.
                if (this._UtilInfo.Windows7TLSBug)
                {
                    try
                    {
                        // An empty stored email is thrown as an ApiException carrying
                        // HttpStatusCode.OK. The ApiException handler below then clears the
                        // tokens, and the finally block still publishes and routes.
                        if (string.IsNullOrEmpty(this._Prefs.Get<Prefs.API_LOGIN_EMAIL>(string.Empty, true)))
                        {
                            throw new ApiException(HttpStatusCode.OK, "User isn't logged previously");
                        }

                        ApiAccount p_LauncherData = new ApiAccount()
                        {
                            email = this._Prefs.Get<Prefs.API_LOGIN_EMAIL>(string.Empty, true),
                            password = this._Prefs.Get<Prefs.API_LOGIN_PASSWORD>(string.Empty, true),
                        };

                        ApiAccount _User = await ApiService.Manager.Instance.LoginAnalyzersAsyncV2(p_LauncherData);

                        // A null response, or one missing either token, becomes a generic
                        // Exception. That sends control to the last catch, which empties both
                        // tokens.
                        if (string.IsNullOrEmpty(_User?.idToken)
                            || string.IsNullOrEmpty(_User?.refreshToken))
                        {
                            throw new Exception("Null value issue");
                        }

                        BaseContentViewModel._SessionService.IdToken = _User.idToken;
                        BaseContentViewModel._SessionService.RefreshToken = _User.refreshToken;

                        this.Log("Success", "VIEW_APPEARED");
                    }
                    catch (SessionException ex)
                    {
                        // A SessionException is only logged. Unlike the other two handlers, it
                        // leaves the session tokens as they were.
                        this.Error("l_analyzer", ex, "VIEW_APPEARED");
                    }
                    catch (ApiException ex)
                    {
                        this.Error("l_analyzer", ex, "VIEW_APPEARED");

                        // On an API failure both tokens are set to empty strings, so a partly
                        // filled earlier session does not remain.
                        BaseContentViewModel._SessionService.IdToken = string.Empty;
                        BaseContentViewModel._SessionService.RefreshToken = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        this.Error("l_analyzer", ex, "VIEW_APPEARED");

                        BaseContentViewModel._SessionService.IdToken = string.Empty;
                        BaseContentViewModel._SessionService.RefreshToken = string.Empty;
                    }
                    finally
                    {
                        // The finally block runs after success and after every handled failure.
                        // Subscribers always hear about the logon state, and HardwareLogin always
                        // picks the next page.
                        this._Messenger.Publish(new MessageUserLogonChanged(this));

                        await this.HardwareLogin();
                    }
                }
                else
                {
                    // Normal mode logs the current IsLogged state, then copies the stored email
                    // and password into the form fields.
                    this.Log(
                        $"IsLogged:{BaseContentViewModel._SessionService.IsLogged}",
                        "VIEW_APPEARED"
                    );

                    this.UserEmail = this._Prefs.Get<Prefs.API_LOGIN_EMAIL>(
                        string.Empty,
                        true
                    );

                    // This notification is needed because the UserEmail setter raises none.
                    // Without it, a bound field would keep showing its old value.
                    await this.RaisePropertyChanged(() => this.UserEmail);

                    this.UserPassword = this._Prefs.Get<Prefs.API_LOGIN_PASSWORD>(
                        string.Empty,
                        true
                    );

                    await this.RaisePropertyChanged(() => this.UserPassword);
                }
            }
            catch (Exception ex)
            {
                // Whichever step failed, the failure is logged under the name HardwareLogin.
                this.Error(nameof(this.HardwareLogin), ex, "VIEW_APPEARED");
            }
        }

        /// <summary>
        /// Gets or sets the user email.
        /// </summary>
        public string UserEmail
        {
            get
            {
                return this._UserEmail;
            }

            set
            {
                // No PropertyChanged is raised here. Anything that assigns this from code must
                // notify separately for the view to update.
                this._UserEmail = value;
            }
        }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        public string UserPassword
        {
            get
            {
                return this._UserPassword;
            }

            set
            {
                // Same as UserEmail: a plain assignment with no notification.
                this._UserPassword = value;
            }
        }

        /// <summary>
        /// Auto Login Flag.
        /// </summary>
        public bool AutoLogin
        {
            get
            {
                return this._AutoLogin;
            }

            set
            {
                // MvvmCross SetProperty stores the value and raises PropertyChanged only when the
                // value actually changes.
                this.SetProperty(ref this._AutoLogin, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [allow back].
        /// </summary>
        public bool ShowBack
        {
            get
            {
                // Computed on every read from the shared session. This class raises no
                // notification for it, so a binding sees the value as of when it is evaluated.
                return BaseContentViewModel._SessionService.IsLogged;
            }
        }

        /// <summary>
        /// Gets the login user command.
        /// </summary>
        public ICommand LoginUserCommand =>
            new MvxCommand(this.LoginUserCommand_Handler, null);

        /// <summary>
        /// Gets the register user command.
        /// </summary>
        public ICommand RegisterUserCommand =>
            new MvxCommand(this.RegisterUserCommand_Handler, null);

        /// <summary>
        /// Gets the recover password command.
        /// </summary>
        public ICommand PasswordRecoveryCommand =>
            new MvxCommand(this.PasswordRecoveryCommand_Handler, null);

        /// <summary>
        /// Gets the sw update command.
        /// </summary>
        public ICommand SwUpdateCommand =>
            new MvxAsyncCommand(this.SwUpdateCommand_Handler, null);

        /// <summary>
        /// Stores the email and navigates to the user registration.
        /// </summary>
        private async Task RegisterUser()
        {
            try
            {
                // The typed email is saved to preferences before navigating, even when it is
                // empty. The registration page is opened in non-editing mode.
                this._Prefs.Set<Prefs.API_LOGIN_EMAIL>(this.UserEmail);

                await this.NavigateTo<UserRegisterViewModel, RegisterParameter>(
                    new RegisterParameter() { EditingAccount = false });
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no prompt.
                this.Error("User Register", ex);
            }
        }

        /// <summary>
        /// Validates the fields and logs the user in.
        /// </summary>
        private async Task LoginUser()
        {
            try
            {
                // The compiler fills callerName with the calling member's name, so this writes
                // "LoginUser: " followed by the email.
                this.Log(this.UserEmail);

                #region Validators

                // ############################
                // ### Field Validation ###
                // ############################

                List<string> _emptyFieldList = new List<string>();

                // Every missing field is collected, so one alert lists them all. With both fields
                // empty, the message is the localized header followed by two names, each on its
                // own line.
                if (string.IsNullOrEmpty(this.UserEmail))
                {
                    _emptyFieldList.Add(LanguageManager.Instance[3150]); //   "Username (Email)"
                }

                if (string.IsNullOrEmpty(this.UserPassword))
                {
                    _emptyFieldList.Add(LanguageManager.Instance[3153]); //   "Password"
                }

                if (_emptyFieldList.Count > 0)
                {
                    await this.PromptDisplayOnMainThread(
                        new Models.AlertMessage(
                            LanguageManager.Instance[2900],  // Error
                            LanguageManager.Instance[3160] + Environment.NewLine + string.Join(Environment.NewLine, _emptyFieldList),
                            LanguageManager.Instance[180],
                            false)); // OK

                    return;
                }

                // The format check runs only once both fields are known to be non-empty, so
                // Regex.Match never receives null.
                if (!Regex.Match(this.UserEmail, Constants.EMAIL_PATTERN).Success)
                {
                    await this.PromptDisplayOnMainThread(
                        new Models.AlertMessage(
                            LanguageManager.Instance[2900],  // Error
                            LanguageManager.Instance[4002],
                            LanguageManager.Instance[180],
                            false)); // OK - "Invalid Email Address Format";

                    return;
                }

                // Passwords shorter than 8 characters are rejected before any network call. A
                // 7-character password stops here, while one of exactly 8 characters passes.
                if (this.UserPassword.Length < 8)
                {
                    await this.PromptDisplayOnMainThread(
                        new Models.AlertMessage(
                            LanguageManager.Instance[2900],  // Error
                            LanguageManager.Instance[4003],
                            LanguageManager.Instance[180],
                            false)); // OK - "Password Too Small !"

                    return;
                }

                #endregion

                // ############################
                // ### Send login user data to server ###
                // ############################
                this.Busy = true;

                // Only the email is saved, and it is saved before the call, so it survives a
                // failed login. The password stays in memory only.
                this._Prefs.Set<Prefs.API_LOGIN_EMAIL>(this.UserEmail);

                ApiAccount _LoginData = new ApiAccount()
                {
                    email = this.UserEmail,
                    password = this.UserPassword,
                };

                ApiAccount _User =
                    await ApiService.Manager.Instance.LoginAnalyzersAsyncV2(_LoginData);

                // The same token check as in flag mode. A missing token throws, and the generic
                // catch shows its message, "Null value issue".
                if (string.IsNullOrEmpty(_User?.idToken)
                    || string.IsNullOrEmpty(_User?.refreshToken))
                {
                    throw new Exception("Null value issue");
                }

                // Both tokens are stored before the logon-changed message goes out, so subscribers
                // see the new session when they react.
                BaseContentViewModel._SessionService.IdToken = _User.idToken;
                BaseContentViewModel._SessionService.RefreshToken = _User.refreshToken;
                this._Messenger.Publish(new MessageUserLogonChanged(this));

                // Log response data
                string displayToken = BaseContentViewModel._SessionService.IdToken;
                string displayRefreshToken = BaseContentViewModel._SessionService.RefreshToken;

                // Tokens are cut to their first 12 characters before logging. A 40-character token
                // logs as its first 12 plus "...", while a token of 12 characters or fewer, or an
                // empty one, is logged whole.
                this.Warn($"User logged from UI: [{(string.IsNullOrEmpty(displayToken) || displayToken.Length <= 12 ? displayToken : $"{ displayToken.Substring(0, 12)}..." )}");
                this.Warn($"RefreshToken: [{(string.IsNullOrEmpty(displayRefreshToken) || displayRefreshToken.Length <= 12 ? displayRefreshToken : $"{ displayRefreshToken.Substring(0, 12)}..." )}");

                // Busy is cleared before routing, so the next page does not start with the
                // indicator already on.
                this.Busy = false;

                await this.HardwareLogin();
            }
            catch (SessionException ex)
            {
                // A SessionException is logged without any prompt to the user.
                this.Error("User Session", ex);
            }
            catch (ApiException ex)
            {
                this.Error("Fail", ex);
                this.Busy = false;

                // On an API failure the session is logged out before the alert appears. The alert
                // text comes from ApiExceptionMessage.
                BaseContentViewModel._SessionService.Logout(true);

                await this.PromptDisplayOnMainThread(
                    new Models.AlertMessage(
                        LanguageManager.Instance[2900],  // Error
                        this.ApiExceptionMessage(ex),
                        LanguageManager.Instance[180],
                        false)); // OK
            }
            catch (Exception ex)
            {
                // Any other failure shows the exception's own message. The session is not logged
                // out here.
                this.Error("Fail", ex);
                this.Busy = false;

                await this.PromptDisplayOnMainThread(
                    new Models.AlertMessage(
                        LanguageManager.Instance[2900],  // Error
                        ex.Message,
                        LanguageManager.Instance[180],
                        false)); // OK
            }
            finally
            {
                // The stored password is overwritten with an empty string after every attempt,
                // including ones that stopped at validation. A later ViewAppeared in normal mode
                // therefore fills an empty password field.
                this._Prefs?.Set<Prefs.API_LOGIN_PASSWORD>(string.Empty);
            }
        }

        /// <summary>
        /// <see cref="HardwareLogin"/>
        /// </summary>
        private async Task HardwareLogin()
        {
            try
            {
                // If preferences hold a paired device address, control passes to the concrete
                // SessionService's Main with a device built from that address. The cast fails with
                // InvalidCastException if the shared service is another type; the catch below logs
                // that.
                if (BaseContentViewModel._SessionService.IsPairedPrefs(out string address))
                {
                    await ((Services.SessionService)BaseContentViewModel._SessionService).Main(
                        this.NavigationService, Models.Device.CreateFromScanInfo(address)
                    );
                }
                else if (this._UtilInfo.RuntimePlatform != Interfaces.e_RuntimePlatform.Windows)
                {
                    await this.NavigateTo<SummaryMenuViewModel>();
                }
                else
                {
                    await this.NavigateTo<FindViewModel>();
                }
            }
            catch (Exception ex)
            {
                // Routing failures are logged under "Iconostas" and leave the user on this page.
                this.Error("Iconostas", ex);
            }
        }

        /// <summary>
        /// Logs an information message.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="callerName">Name of the caller.</param>
        private void Log(string text, [CallerMemberName] string callerName = "LOGIN_I")
        {
            // Every message takes the form "caller: text", using the compiler-supplied caller name
            // unless one is passed explicitly.
            Logger.I(callerName + ": " + text);
        }

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="callerName">Name of the caller.</param>
        private void Warn(string text, [CallerMemberName] string callerName = "LOGIN_W")
        {
            Logger.W(callerName + ": " + text);
        }

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="ex">The exception.</param>
        /// <param name="callerName">Name of the caller.</param>
        private void Error(string text, Exception ex = null, [CallerMemberName] string callerName = "LOGIN_E")
        {
            // ex is optional, so a text-only error can be logged with a null exception.
            Logger.E(callerName + ": " + text, ex);
        }

        /// <summary>
        /// Called when [login user command handler].
        /// </summary>
        private async void LoginUserCommand_Handler()
        {
            // MvxCommand takes a void action, so this async void wrapper awaits LoginUser, which
            // catches its own exceptions.
            await this.LoginUser();
        }

        /// <summary>
        /// Called when [register user command handler].
        /// </summary>
        private async void RegisterUserCommand_Handler()
        {
            await this.RegisterUser();
        }

        /// <summary>
        /// Called when [password recovery command handler].
        /// </summary>
        private async void PasswordRecoveryCommand_Handler()
        {
            try
            {
                // errorMessage holds the text for the next alert, and error holds a log line for
                // the not-found case.
                string error = null;
                string errorMessage = null;

                // ############################
                // ### Field Validation ###
                // ############################
                List<string> _emptyFieldList = new List<string>();

                // Recovery needs only the email. A missing email produces the header, a colon,
                // then "- " before the field name on a new line.
                if (string.IsNullOrEmpty(this.UserEmail))
                {
                    _emptyFieldList.Add(LanguageManager.Instance[3150]); //   "Username (Email)"
                }

                if (_emptyFieldList.Count > 0)
                {
                    await this.PromptDisplayOnMainThread(
                        new Models.AlertMessage(
                            LanguageManager.Instance[2900],  // Error
                            LanguageManager.Instance[3160] + ":" + Environment.NewLine + "- " + string.Join(Environment.NewLine + "- ", _emptyFieldList),
                            LanguageManager.Instance[180],
                            false)); // OK

                    return;
                }

                // The email must match the same EMAIL_PATTERN used at login before any request is
                // sent.
                if (!Regex.Match(this.UserEmail, Constants.EMAIL_PATTERN).Success)
                {
                    errorMessage = LanguageManager.Instance[4002];

                    await this.PromptDisplayOnMainThread(
                        new Models.AlertMessage(
                            LanguageManager.Instance[2900],  // Error
                            errorMessage,
                            LanguageManager.Instance[180],
                            false)); // OK

                    return;
                }

                this.Busy = true;

                // ############################
                // ### Send email and check return ###
                // ############################
                this._Prefs.Set<Prefs.API_LOGIN_EMAIL>(this.UserEmail);

                // Only the email is filled in; no password is sent for recovery.
                ApiAccount p_LauncherData = new ApiAccount()
                {
                    email = this.UserEmail,
                };

                // The first argument is passed as an empty string. A null result is treated as no
                // matching user: it is logged, Busy is cleared and a localized alert is shown.
                ApiAccount _Account = await ApiService.Manager.Instance.RecoverPasswordAsyncV2(
                    "", p_LauncherData);
                if (_Account == null)
                {
                    error = $"Cannot recover user email for {this.UserEmail}";

                    this.Error(error);

                    this.Busy = false;

                    errorMessage = LanguageManager.Instance[4004]; //  "There is no user record corresponding to this identifier. The user may have been deleted."

                    await this.PromptDisplayOnMainThread(
                        new Models.AlertMessage(
                            LanguageManager.Instance[2900],  // Error
                            errorMessage,
                            LanguageManager.Instance[180],
                            false)); // OK

                    return;
                }

                // A non-null result clears Busy and shows the recovery confirmation text.
                this.Busy = false;

                errorMessage = LanguageManager.Instance[4102]; // "Password recovery instructions has been sent to your email..."

                await this.PromptDisplayOnMainThread(
                    new Models.AlertMessage(
                        LanguageManager.Instance[2900],  // Error
                        errorMessage,
                        LanguageManager.Instance[180],
                        false)); // OK
            }
            catch (SessionException ex)
            {
                this.Error("Session", ex);
            }
            catch (ApiException ex)
            {
                this.Error("Recover API", ex);
                this.Busy = false;

                // A missing HttpErrorDescription falls back to false through ??, leading to the
                // generic API message. If the description contains EX_FIRE_EMAIL_NOT_FOUND, the
                // user instead sees a localized message formatted with the entered email.
                if (ex.HttpErrorDescription?.Contains(ApiService.Utility.ApiConstants.EX_FIRE_EMAIL_NOT_FOUND) ?? false)
                {
                    await this.PromptDisplayOnMainThread(
                        new Models.AlertMessage(
                            LanguageManager.Instance[2900],  // Error
                            string.Format(LanguageManager.Instance[4148], this.UserEmail),
                            LanguageManager.Instance[180],
                            false)); // OK
                }
                else
                {
                    await this.PromptDisplayOnMainThread(
                        new Models.AlertMessage(
                            LanguageManager.Instance[2900],  // Error
                            this.ApiExceptionMessage(ex),
                            LanguageManager.Instance[180],
                            false)); // OK
                }
            }
            catch (Exception ex)
            {
                // Other failures clear Busy and show the raw exception message.
                this.Error("Fail", ex);
                this.Busy = false;

                await this.PromptDisplayOnMainThread(
                    new Models.AlertMessage(
                        LanguageManager.Instance[2900],  // Error
                        ex.Message,
                        LanguageManager.Instance[180],
                        false)); // OK
            }
        }

        /// <summary>
        /// Called when [sw update command handler].
        /// </summary>
        private async Task SwUpdateCommand_Handler()
        {
            try
            {
                // The abort is logged and tracked as the SW_UPDATE event before navigating.
                // MvxAsyncCommand awaits the returned Task.
                this.Log("User Aborts Login - Navigate to Software Update", "SW_UPDATE");
                AppCenterUtils.TrackEvent("SW_UPDATE");

                await this.NavigateTo<J1SoftwareUpdateViewModel>();
            }
            catch (Exception ex2)
            {
                // Navigation failures are logged under SW_UPDATE and leave the user on the login
                // page.
                this.Error("NAVIGATE_SW", ex2, "SW_UPDATE");
            }
        }
    }
}
