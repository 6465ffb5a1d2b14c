/*
 * Wraps an HTTP failure as an exception that classifies itself into an e_ApiExceptionType when
 * built and turns that type into localized text on request. The constructor stores the status code
 * and response description, then ApiExceptionMessage picks the type from them. Message later reads
 * that type and the current project ID from Manager.Instance to choose the language-table entry.
 * ToString shows only the raw code and description, not the localized message.
 */
using System;
using System.Net;
using ApiService.Customers;
using MITEVEX.Lang.Core;

namespace ApiService.Utility
{
    public class ApiException : Exception
    {
        readonly e_ApiExceptionType apiExceptionType;
        public e_ApiExceptionType ApiExceptionType { get { return this.apiExceptionType; } }

        readonly HttpStatusCode httpErrorCode;
        public HttpStatusCode HttpErrorCode { get { return this.httpErrorCode; } }

        readonly string httpErrorDescription;
        public string HttpErrorDescription { get { return this.httpErrorDescription; } }

        public override string Message
        {
            get
            {

                // For these two project IDs, account-related types get one shared term plus the
                // numeric type, e.g. AccountLoginError shows that term, a space and its integer
                // value; all other types are translated through
                // ApiUtility.ApiExceptionMessageToAASW18.
                if (Manager.Instance.ProjectId == CustomersConstants.ProjectGalreliaAASW18 ||
                Manager.Instance.ProjectId == CustomersConstants.ProjectGalreliaAASW19)
                {
                    // The range test relies on the enum's numeric order, so every member declared
                    // between AccountCreationError and AccountRefreshTokenError falls in this
                    // branch.
                    if (
                        (int)ApiExceptionType >= (int)e_ApiExceptionType.AccountCreationError &&
                        (int)ApiExceptionType <= (int)e_ApiExceptionType.AccountRefreshTokenError)
                        return LanguageManager.Instance[4216]
                            + " " + (int)ApiExceptionType;

                    return LanguageManager.Instance[ApiUtility.ApiExceptionMessageToAASW18(ApiExceptionType)];
                }

                // Outside those projects, every type from CommunicationError through
                // AccountRefreshTokenError shows the CommunicationError text followed by its own
                // number; any other type uses its integer value directly as the language-table
                // key.
                if (
                    (int)ApiExceptionType >= (int)e_ApiExceptionType.CommunicationError &&
                    (int)ApiExceptionType <= (int)e_ApiExceptionType.AccountRefreshTokenError)
                    return LanguageManager.Instance[(int)e_ApiExceptionType.CommunicationError]
                        + " " + (int)ApiExceptionType;

                return LanguageManager.Instance[(int)ApiExceptionType];
            }
        }

        public ApiException(System.Net.HttpStatusCode errorCodeHttp, string errorDescriptionHttp)
        {
            this.httpErrorCode = errorCodeHttp;
            this.httpErrorDescription = errorDescriptionHttp;
            // ApiExceptionMessage reads the HttpErrorDescription and HttpErrorCode properties, so
            // both fields have to be assigned before this call.
            this.apiExceptionType = ApiExceptionMessage(this.HttpErrorDescription);
        }

        public override string ToString()
        {
            return "Code: " + HttpErrorCode.ToString() + ", Description: " + HttpErrorDescription;
        }

        e_ApiExceptionType ApiExceptionMessage(string descriptionHttp)
        {
            // With a null or empty description only the status code decides: five codes have their
            // own type and any other code, such as 500, becomes CommunicationError.
            if (String.IsNullOrEmpty(HttpErrorDescription))
            {
                switch (HttpErrorCode)
                {
                    case HttpStatusCode.BadRequest:
                        return e_ApiExceptionType.RequestError;

                    case HttpStatusCode.Unauthorized:
                        return e_ApiExceptionType.WrongUserOrPassword;

                    case HttpStatusCode.Forbidden:
                        return e_ApiExceptionType.CheckLoginData;

                    case HttpStatusCode.NotFound:
                        return e_ApiExceptionType.ResourceNotFound;

                    case HttpStatusCode.RequestTimeout:
                        return e_ApiExceptionType.RequestTimeout;

                    default:
                        return e_ApiExceptionType.CommunicationError;
                }
            }

            // Checks are substring tests run in this order and the first match wins, so a
            // description containing both a no-internet and a user-exists marker is classed as
            // NoInternet.
            if (HttpErrorDescription.Contains(ApiConstants.EX_NO_INTERNET_0) || HttpErrorDescription.Contains(ApiConstants.EX_NO_INTERNET_1))
                return e_ApiExceptionType.NoInternet;

            if (HttpErrorDescription.Contains(ApiConstants.EX_USER_EXIST_0) || HttpErrorDescription.Contains(ApiConstants.EX_USER_EXIST_1))
                return e_ApiExceptionType.EmailNotAvailable;

            if (HttpErrorDescription.Contains(ApiConstants.EX_USER_UNAUTHORIZED))
                return e_ApiExceptionType.WrongUserOrPassword;

            if (HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_PAIRED_0) || HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_PAIRED_1))
                return e_ApiExceptionType.DeviceAlreadyLinked;

            if (HttpErrorDescription.Contains(ApiConstants.EX_USER_INVALID_0) || HttpErrorDescription.Contains(ApiConstants.EX_USER_INVALID_1))
                return e_ApiExceptionType.NoAccountWitThisEmail;

            if (HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_0) || HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_1) ||
                HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_2) || HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_3) ||
                HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_4))
                return e_ApiExceptionType.ThermostatNotExistsForThisUSer;

            if (HttpErrorDescription.Contains(ApiConstants.EX_FIRE_USER_DISABLED))
                return e_ApiExceptionType.FireUserDisabled;

            //AASW18
            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.AccountCreationError))
                return e_ApiExceptionType.AccountCreationError;

            // Each of these markers is EX_IOT_ERROR with the enum member's integer value appended,
            // so renumbering e_ApiExceptionType changes which descriptions are recognized.
            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.AccountLoginError))
                return e_ApiExceptionType.AccountLoginError;

            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.AccountLoadError))
                return e_ApiExceptionType.AccountLoadError;

            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.AccountEditError))
                return e_ApiExceptionType.AccountEditError;

            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.AccountResetPwError))
                return e_ApiExceptionType.AccountResetPwError;

            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.InviteGetListError))
                return e_ApiExceptionType.InviteGetListError;

            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.InviteSendError))
                return e_ApiExceptionType.InviteSendError;

            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.InviteAcceptError))
                return e_ApiExceptionType.InviteAcceptError;

            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.AccountSetFCMTokenError))
                return e_ApiExceptionType.AccountSetFCMTokenError;

            if (HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + (int)e_ApiExceptionType.AccountRefreshTokenError))
                return e_ApiExceptionType.AccountRefreshTokenError;

            // A description that matches none of the markers falls back to CommunicationError,
            // just as an unlisted status code does.
            return e_ApiExceptionType.CommunicationError;
        }
    }
}
