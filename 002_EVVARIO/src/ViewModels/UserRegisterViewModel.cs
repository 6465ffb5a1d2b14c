/*
 * Drives a screen that either registers a new account or edits the logged-in user's account, and
 * also offers logout, account deletion and a password-reset request. Prepare sets the editing flag
 * from the navigation parameter. ViewAppearing then either loads the remote account in the
 * background or fills a blank form with the stored login email, and in both cases records the
 * public IP that later account payloads carry. RegisterOrUpdate validates the bound fields, builds
 * an ApiAccount with its acceptance flags, calls the edit or create API and then closes the view.
 * Each remote action sets Busy around its call, and most send session failures to
 * LogoutToRefreshSession and show other failures in an alert.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows.Input;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using ApiService;
using ApiService.Extensions;
using ApiService.Models;
using ApiService.Utility;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using MvvmCross.ViewModels;
using SQLite;
using MITEVEX.Utility.Core;

namespace EVVARIO.ViewModels
{
    public class UserRegisterViewModel : BaseContentViewModel<RegisterParameter>
    {
        /// <summary>
        /// Passed to the create, delete and password-recovery calls; the load and edit calls do not
        /// take it.
        /// </summary>
        private const string CompanyId = "YOUR_COMPANY_ID";

        /// <summary>
        /// Set to true in the constructor and overwritten by Prepare from the navigation parameter.
        /// EditMode also needs a logged-in session, so an editing request without a session behaves
        /// as a registration.
        /// </summary>
        private bool _editingAccount;
        /// <summary>
        /// Public IP taken in ViewAppearing and sent as ip_address in created or edited accounts.
        /// It stays null until that lookup succeeds.
        /// </summary>
        private string _paysIP;
        /// <summary>
        /// Task.Run over an async void method completes at that method's first await, so this task
        /// does not follow the account load to its end.
        /// </summary>
        private Task _getMyAccountTask;

        public UserRegisterViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            FooterVisibled = true;
            _editingAccount = true;
            _LoginPages = true;
        }

        /// <summary>
        /// Both conditions must hold. With _editingAccount true and no session, validation, payload
        /// and button text all follow the registration path.
        /// </summary>
        public bool EditMode => _editingAccount && _SessionService.IsLogged;

        public override void Prepare(RegisterParameter parameter)
        {
            // The header uses text 3149 when editing and 3158 when registering. The header depends
            // only on the parameter, not on the session check in EditMode.
            _editingAccount = parameter.EditingAccount;
            if (_editingAccount)
                HeaderText = LanguageManager.Instance[3149];
            else
                HeaderText = LanguageManager.Instance[3158];
        }

        /// <summary>
        /// Runs each time the view appears, so a registration form is reset to blank values on
        /// every appearance. Exceptions are logged and not shown, because async void leaves no
        /// caller to observe them.
        /// </summary>
        public override async void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();

                NavBarText = null;
                NavBarIcon = null;

                // In edit mode the fields are filled by GetMyAccount on a pool thread, and this
                // method continues to the IP lookup without waiting.
                if (EditMode)
                    _getMyAccountTask = Task.Run(GetMyAccount);
                else
                {
                    // Registration starts from the last login email saved in preferences. Every
                    // other field and acceptance flag starts cleared.
                    UserEmail = _Prefs.Get<Prefs.API_LOGIN_EMAIL>();

                    UserCompany = "";
                    UserVAT = "";
                    UserPhone = "";

                    UserPrivacy1 = false;
                    UserPrivacy2 = false;
                    UserPrivacy3 = false;

                    UserCommercial = false;

                    // The bound properties are plain auto-properties without change notification,
                    // so the view sees these values only through this call.
                    await RaiseAllPropertiesChanged();
                }

                // Runs in both modes after the branch, and in edit mode it overlaps the account
                // load. Only the IP is kept; the country is only logged.
                var ipAndCountry = await ApiUtility.GeneratePublicIp();
                _paysIP = ipAndCountry.publicIp;
                if (!string.IsNullOrWhiteSpace(ipAndCountry.publicCountry))
                    Logger_W("ipAndCountry " + ipAndCountry.publicCountry);
            }
            catch (Exception ex)
            {
                Logger_E("ViewAppearing", ex);
            }
        }

        /// <summary>
        /// Loads the current account with the stored access and refresh tokens, copies its fields
        /// and acceptance states into the bound properties, and refreshes the bindings. A session
        /// failure forces a logout to renew the session; other failures show an alert. Busy is
        /// cleared on every path.
        /// </summary>
        private async void GetMyAccount()
        {
            try
            {
                Busy = true;

                var account = await ApiService.Manager.Instance.LoadAccountAsyncV2(true, _Prefs.Get<Prefs.API_LOGIN_TOKEN_ACC>(), _Prefs.Get<Prefs.API_LOGIN_TOKEN_REF>());
                Logger_D("GetMyAccount " + account.email);

                UserEmail = account.email;
                UserCompany = account.company_name;
                UserVAT = account.vat;
                UserPhone = account.phone;
                // Each acceptance type maps to one flag: the LOPD acceptance to UserPrivacy1,
                // terms to UserPrivacy2, conditions to UserPrivacy3 and commercial consent to
                // UserCommercial.
                UserPrivacy1 = account.AcceptanceIsActive(e_Acceptance.MandatoryLOPD);
                UserPrivacy2 = account.AcceptanceIsActive(e_Acceptance.MandatoryTerms);
                UserPrivacy3 = account.AcceptanceIsActive(e_Acceptance.MandatoryConditions);
                UserCommercial = account.AcceptanceIsActive(e_Acceptance.OptionalCommercial);

                // Keeps the existing token unless the response carries a new one.
                if (!string.IsNullOrEmpty(account.idToken))
                    _SessionService.IdToken = account.idToken;

                Busy = false;

                await RaiseAllPropertiesChanged();
            }
            catch (SessionException ex)
            {
                Logger_E("SessionException", ex);
                Busy = false;
                await LogoutToRefreshSession(ex.Message);
            }
            catch (ApiException ex)
            {
                Logger_E("API_ex", ex);
                Busy = false;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                    ApiExceptionMessage(ex), LanguageManager.Instance[180]));
            }
            catch (Exception ex)
            {
                Logger_E("Ex", ex);
                Busy = false;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                    ex.Message, LanguageManager.Instance[180]));
            }
        }

        public ICommand RegisterOrUpdateCommand => new MvxCommand(RegisterOrUpdate);
        /// <summary>
        /// Validates the form, then edits or creates the account, then closes the view. Any
        /// validation failure shows one alert and returns with the view left open.
        /// </summary>
        private async void RegisterOrUpdate()
        {
            try
            {
                Logger_D("RegisterOrUpdate " + UserEmail);

                // Collects every field error first so that one alert lists them all. In edit mode,
                // email and password are not required here.
                var errors = new List<string>();
                if (!EditMode && string.IsNullOrEmpty(UserEmail))
                    errors.Add(LanguageManager.Instance[3150]);
                if (!EditMode && string.IsNullOrEmpty(UserPassword))
                    errors.Add(LanguageManager.Instance[3153]);
                // VAT is checked only when the UI language short code is ES. The pattern accepts
                // only letters and digits, so "B12345678" passes, "B-123" fails and an empty
                // string passes.
                if (UserVATVisible)
                {
                    if (UserVAT == null || !Regex.Match(UserVAT, @"^[a-zA-Z0-9]*$").Success)
                        errors.Add(LanguageManager.Instance[3154]);
                }
                // The phone is required and needs at least 8 characters: "12345678" passes and
                // "1234567" fails.
                if (string.IsNullOrEmpty(UserPhone) || UserPhone.Length <= 7)
                    errors.Add(LanguageManager.Instance[3155]);
                // Only the first privacy acceptance is mandatory; the terms, conditions and
                // commercial flags are optional here.
                if (!UserPrivacy1)
                    errors.Add(LanguageManager.Instance[3161]);
                if (errors.Count > 0)
                {
                    // Prefixes the errors with text 3160 and puts each error on its own line.
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                        LanguageManager.Instance[3160] + Environment.NewLine + string.Join(Environment.NewLine, errors), LanguageManager.Instance[180]));
                    return;
                }

                if (!EditMode)
                {
                    if (!Regex.Match(UserEmail, @"[^@]+@[^\.]+\..+").Success)
                    {
                        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                            LanguageManager.Instance[4002], LanguageManager.Instance[180]));
                        return;
                    }
                }
                // An empty password is allowed only when editing; any other password needs 8 or
                // more characters. For example, "abc12345" passes and "abc1234" fails. The
                // confirmation must then equal it exactly. In registration the password is never
                // empty here, because the earlier check returned.
                if ((EditMode && string.IsNullOrEmpty(UserPassword)) || UserPassword.Length >= 8)
                {
                    if (UserPassword != UserPasswordAgain)
                    {
                        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                            LanguageManager.Instance[4006], LanguageManager.Instance[180]));
                        return;
                    }
                }
                else
                {
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                        LanguageManager.Instance[4003], LanguageManager.Instance[180]));
                    return;
                }

                if (EditMode)
                {
                    try
                    {
                        Busy = true;

                        // The email is saved to preferences before the call, so it is kept even if
                        // the call fails.
                        _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);

                        // The edit payload carries no password, and both name and email come from
                        // UserEmail.
                        var apiAccount = new ApiAccount
                        {
                            name = UserEmail,
                            email = UserEmail,
                            type = 0,
                            ip_address = _paysIP,
                            company_name = UserCompany,
                            vat = UserVAT,
                            phone = UserPhone,
                        };
                        // Only checked flags are added; an unchecked flag is absent from the
                        // payload rather than sent as declined.
                        if (UserPrivacy1)
                            apiAccount.AcceptanceUp(e_Acceptance.MandatoryLOPD);
                        if (UserPrivacy2)
                            apiAccount.AcceptanceUp(e_Acceptance.MandatoryTerms);
                        if (UserPrivacy3)
                            apiAccount.AcceptanceUp(e_Acceptance.MandatoryConditions);
                        if (UserCommercial)
                            apiAccount.AcceptanceUp(e_Acceptance.OptionalCommercial);

                        // Uses the session's tokens, not the stored preference tokens that
                        // GetMyAccount uses.
                        var editedAccount = await ApiService.Manager.Instance.EditAccountAsyncV2(apiAccount, _SessionService.IdToken, _SessionService.RefreshToken);
                        Logger_D("successEditingAccount " + UserEmail);

                        if (!string.IsNullOrWhiteSpace(editedAccount?.idToken))
                            _SessionService.IdToken = editedAccount.idToken;

                        AppCenterUtils.TrackEvent("RegistrationEdited");

                        Busy = false;
                    }
                    catch (SessionException ex)
                    {
                        // This catch has no return, so after the forced logout the method goes on
                        // to close the view.
                        Logger_E("SessionException", ex);
                        Busy = false;
                        await LogoutToRefreshSession(ex.Message);
                    }
                    catch (ApiException ex)
                    {
                        Logger_E("API_ex", ex);
                        Busy = false;
                        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                            ApiExceptionMessage(ex), LanguageManager.Instance[180]));
                        // Returning keeps the view open so the user can correct the data and
                        // retry.
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger_E("API_ex", ex);
                        Busy = false;
                        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                            ex.Message, LanguageManager.Instance[180]));
                        return;
                    }
                }
                else
                {
                    try
                    {
                        Busy = true;

                        _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);

                        // Same payload as the edit branch, plus the password.
                        var newAccount = new ApiAccount
                        {
                            name = UserEmail,
                            email = UserEmail,
                            password = UserPassword,
                            type = 0,
                            ip_address = _paysIP,
                            company_name = UserCompany,
                            vat = UserVAT,
                            phone = UserPhone,
                        };
                        if (UserPrivacy1)
                            newAccount.AcceptanceUp(e_Acceptance.MandatoryLOPD);
                        if (UserPrivacy2)
                            newAccount.AcceptanceUp(e_Acceptance.MandatoryTerms);
                        if (UserPrivacy3)
                            newAccount.AcceptanceUp(e_Acceptance.MandatoryConditions);
                        if (UserCommercial)
                            newAccount.AcceptanceUp(e_Acceptance.OptionalCommercial);

                        // The password is saved to preferences only after the create call
                        // succeeds.
                        await ApiService.Manager.Instance.CreateAccountAsyncV2(CompanyId, newAccount, newAccount.keygen());
                        _Prefs.Set<Prefs.API_LOGIN_PASSWORD>(UserPassword);
                        Logger_D("successCreatingAccountAndSend");

                        AppCenterUtils.TrackEvent("RegistrationCreated");

                        Busy = false;
                    }
                    catch (SessionException ex)
                    {
                        // Only logged: Busy is not reset and the method continues to close the
                        // view.
                        Logger_E("SessionException", ex);
                    }
                    catch (ApiException ex)
                    {
                        Logger_E("API_ex", ex);
                        Busy = false;
                        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                            ApiExceptionMessage(ex), LanguageManager.Instance[180]));
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger_E("API_ex", ex);
                        Busy = false;
                        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                            ex.Message, LanguageManager.Instance[180]));
                        return;
                    }
                }

                // Reached after a successful edit or create, and after a session failure in either
                // branch.
                await NavigationService.Close(this);
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner blocks, such as validation or alert errors,
                // and uses title 702 instead of 2900.
                Logger_E("RegisterOrUpdate", ex);
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],
                    ex.Message, LanguageManager.Instance[180]));
            }
        }

        public string UserEmail { get; set; }
        public string UserPassword { get; set; }
        public string UserPasswordAgain { get; set; }
        public string UserCompany { get; set; }
        /// <summary>
        /// Tied to the UI language, not to the account's country, and it also switches the VAT
        /// check in RegisterOrUpdate on or off.
        /// </summary>
        public bool UserVATVisible => LanguageManager.Instance.ISOCodeShort == "ES";
        public string UserVAT { get; set; }
        public string UserPhone { get; set; }

        public bool UserPrivacy1 { get; set; }
        private bool UserPrivacy2 { get; set; }
        private bool UserPrivacy3 { get; set; }
        
        public bool UserCommercial { get; set; }

        /// <summary>
        /// Edit mode uses text 47 and registration uses text 3151.
        /// </summary>
        public string SaveButtonText => EditMode ? LanguageManager.Instance[47] : LanguageManager.Instance[3151];
        
        /// <summary>
        /// The Before, Link and After properties each pass the same localized text to Delinker with
        /// a different flag set.
        /// </summary>
        public string PrivacyTextBefore => LanguageManager.Instance[3156, true].Delinker(true, false, false, false);
        public string PrivacyTextLink => LanguageManager.Instance[3156, true].Delinker(false, true, false, false);

        public string PrivacyTextAfter => LanguageManager.Instance[3156, true].Delinker(false, false, false, true);

        public IMvxCommand<string> PrivacyUrlClickCommand => new MvxCommand<string>(DoPrivacyClick);
        /// <summary>
        /// The tapped URL is ignored, and the same privacy screen always opens.
        /// </summary>
        private async void DoPrivacyClick(string urlIsIgnore)
        {
            try
            {
                await NavigateTo<PrivacyViewModel>();
            }
            catch (Exception ex)
            {
                Logger_E("DoPrivacyClick", ex);
            }
        }

        /// <summary>
        /// Same split as the privacy text, built from text 3157.
        /// </summary>
        public string MarketingTextBefore => LanguageManager.Instance[3157, true].Delinker(true, false, false, false);
        public string MarketingTextLink => LanguageManager.Instance[3157, true].Delinker(false, true, false, false);
        public string MarketingTextAfter => LanguageManager.Instance[3157, true].Delinker(false, false, false, true);

        public IMvxCommand<string> MarketingUrlClickCommand => new MvxCommand<string>(DoMarketingClick);
        /// <summary>
        /// Ignores the URL and always opens the marketing screen.
        /// </summary>
        private async void DoMarketingClick(string urlIsIgnore)
        {
            try
            {
                await NavigateTo<MarketingViewModel>();
            }
            catch (Exception ex)
            {
                Logger_E("DoMarketingClick", ex);
            }
        }

        /// <summary>
        /// CallerMemberName fills info with the calling member, so Logger_D("x") from
        /// RegisterOrUpdate writes "RegisterOrUpdate] x". The REG_ defaults apply only when no
        /// member name is supplied. Debug messages are written at info level.
        /// </summary>
        private void Logger_D(string message, [System.Runtime.CompilerServices.CallerMemberName]string info = "REG_I")
        {
            Logger.I(info + "] " + message, @"UserRegisterViewModel.cs");
        }

        private void Logger_W(string message, [System.Runtime.CompilerServices.CallerMemberName]string info = "REG_W")
        {
            Logger.W(info + "] " + message, @"UserRegisterViewModel.cs");
        }

        private void Logger_E(string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName]string info = "REG_E")
        {
            Logger.E(info + "] " + message, ex, @"UserRegisterViewModel.cs");
        }

        public ICommand DisconnectCommand => new MvxCommand(DoDisconnect);
        /// <summary>
        /// Only ends the session; this method does no navigation of its own.
        /// </summary>
        private void DoDisconnect()
        {            
            try
            {
                Logger_D(@"DoDisconnect");
                _SessionService.Logout();
            }
            catch (Exception ex)
            {
                Logger_E(@"DoDisconnect", ex);
            }
        }

        public ICommand DeleteCommand => new MvxCommand(DoDelete);
        /// <summary>
        /// Asks for confirmation with the email shown, then asks the API to delete the account.
        /// Only a DELETE_OK result logs out and returns to login from the master page.
        /// DELETE_TOKEN, any other result and a null response all show the same failure alert, text
        /// 4216.
        /// </summary>
        private async void DoDelete()
        {
            try
            {
                var confirm = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228],
                    string.Format(LanguageManager.Instance[4305], UserEmail),
                    LanguageManager.Instance[4306], LanguageManager.Instance[4252]));
                if (!confirm)
                    return;

                Busy = true;

                Logger_D(@"DeleteAccount");
                // Uses the session's tokens; a SessionException from this call leads to the forced
                // logout below.
                var ret = await ApiService.Manager.Instance.DeleteAccountAsyncV2(CompanyId, _SessionService.IdToken, _SessionService.RefreshToken);
                Logger_D(@"DeleteAccount.result:" + ret?.result);

                Busy = false;

                if (ret?.result == ApiService.Utility.ApiConstants.DELETE_OK)
                {
                    _SessionService.Logout();
                    await _Dialog.NavigateFromMaster<UserLoginViewModel>(NavigationService);
                }
                else if (ret?.result == ApiService.Utility.ApiConstants.DELETE_TOKEN)
                {
                    //renew token
                    if (!string.IsNullOrEmpty(ret?.idToken))
                        _SessionService.IdToken = ret.idToken;
                    // The token is renewed, but the account is not deleted. The user sees the
                    // failure text and must start the deletion again.
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228],
                        LanguageManager.Instance[4216], LanguageManager.Instance[4217]));
                }
                else
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228],
                        LanguageManager.Instance[4216], LanguageManager.Instance[4217]));
            }
            catch (SessionException ex)
            {
                Logger_E("DoDelete SessionException", ex);
                Busy = false;
                await LogoutToRefreshSession(ex.Message);
            }
            catch (ApiException ex)
            {
                Logger_E("DoDelete API_ex", ex);
                Busy = false;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228],
                    ApiExceptionMessage(ex), LanguageManager.Instance[4217]));
            }
            catch (Exception ex)
            {
                Logger_E("DoDelete Ex", ex);
                Busy = false;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228],
                    ex.Message, LanguageManager.Instance[4217]));
            }
        }

        public ICommand ChangePasswordCommand => new MvxCommand(DoChangePassword);
        /// <summary>
        /// Sends a password-recovery request for the email in the form. This needs no session, so
        /// the command also works from the registration form.
        /// </summary>
        private async void DoChangePassword()
        {
            try
            {
                var errors = new List<string>();
                if (string.IsNullOrEmpty(UserEmail))
                    errors.Add(LanguageManager.Instance[3150]);
                if (errors.Count > 0)
                {
                    // Unlike RegisterOrUpdate, this alert adds a colon after the heading and a "-
                    // " before each error.
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                        LanguageManager.Instance[3160] + ":" + Environment.NewLine + "- " + string.Join(Environment.NewLine + "- ", errors), LanguageManager.Instance[180]));
                    return;
                }

                // Same unanchored email pattern as in RegisterOrUpdate.
                var match = Regex.Match(UserEmail, @"[^@]+@[^\.]+\..+");
                if (!match.Success)
                {
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                            LanguageManager.Instance[4002], LanguageManager.Instance[180]));
                    return;
                }

                Busy = true;

                _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);

                // The request carries only the email.
                var account = new ApiAccount
                {
                    email = UserEmail
                };
                var result = await ApiService.Manager.Instance.RecoverPasswordAsyncV2(CompanyId, account);

                // A null result counts as failure and shows text 4004; any other result shows the
                // confirmation, text 4102.
                if (result == null)
                {
                    Logger_E("USER FORGET PASS " + UserEmail);
                    Busy = false;
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                        LanguageManager.Instance[4004], LanguageManager.Instance[180]));
                }
                else
                {
                    Busy = false;
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                        LanguageManager.Instance[4102], LanguageManager.Instance[180]));
                }
            }
            catch (SessionException ex)
            {
                // Only logged: Busy stays as it was and no alert is shown.
                Logger_E("SessionException", ex);
            }
            catch (ApiException ex)
            {
                Logger_E("DoChangePassword API_ex", ex);
                Busy = false;
                // An error description containing the email-not-found constant shows text 4148
                // with the email filled in. A null description falls through to the generic API
                // message.
                if (ex.HttpErrorDescription?.Contains(ApiService.Utility.ApiConstants.EX_FIRE_EMAIL_NOT_FOUND) ?? false)
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                        string.Format(LanguageManager.Instance[4148], UserEmail), LanguageManager.Instance[180]));
                else
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                        ApiExceptionMessage(ex), LanguageManager.Instance[180]));
            }
            catch (Exception ex)
            {
                Logger_E("DoChangePassword Ex", ex);
                Busy = false;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                    ex.Message, LanguageManager.Instance[180]));
            }
        }
    }
}
