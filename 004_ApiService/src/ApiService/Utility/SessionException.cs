using System;
using System.Net;
using MITEVEX.Lang.Core;

namespace ApiService.Utility
{
    /// <summary>
    /// Exception per le eccezioni legate a problemi di Session Management (errori di sessione)
    /// </summary>
    public class SessionException : Exception
    {
        /// <summary>
        /// Tipo eccezione
        /// </summary>
        private readonly e_SessionExceptionType _ExceptionType;

        /// <summary>
        /// Errore ritornato via HTTP dalla Login iOT (chiamata ApiSession)
        /// </summary>
        private readonly HttpStatusCode _errorCodeHttp;
        private readonly string _errorDescriptionHttp;

        /// <summary>
        /// Tipo eccezione
        /// </summary>
        public e_SessionExceptionType ExceptionType
        {
            get
            {
                return this._ExceptionType;
            }
        }

        /// <summary>
        /// Errore ritornato via HTTP dalla chiamata ApiSession
        /// </summary>
        public HttpStatusCode HttpErrorCode
        {
            get
            {
                return this._errorCodeHttp;
            }
        }

        public string HttpErrorDescription
        {
            get
            {
                return this._errorDescriptionHttp;
            }
        }

        /// <summary>
        /// Descrive l'errore
        /// </summary>
        public override string Message
        {
            get
            {
                return LanguageManager.Instance[(int) this.ExceptionType];
            }
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        public SessionException(HttpStatusCode errorCodeHttp, string errorDescriptionHttp)
        {
            this._errorCodeHttp = errorCodeHttp;
            this._errorDescriptionHttp = errorDescriptionHttp;
            this._ExceptionType = this.GetSessionExpiredTokenEnumBasedOnProject();
        }

        /// <summary>
        /// Gestisce il messaggio di errore
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return @"Eccezione WService - HTTPerrCode: " + this.HttpErrorCode.ToString() + " - Desc: " + this.HttpErrorDescription;
        }

        /// <summary>
        /// Metodo che genera l'eccezione in caso di scadienza sessione (TokenID scaduto)
        /// </summary>
        /// <param name="errorCodeHttp"></param>
        /// <param name="errorDescriptionHttp"></param>
        public static bool ToThrowSessionException(HttpStatusCode errorCodeHttp, string errorDescriptionHttp)
        {
            switch (errorCodeHttp)
            {
                case HttpStatusCode.BadRequest:
                    if (errorDescriptionHttp != null && (
                        errorDescriptionHttp.Contains(ApiConstants.EX_FIRE_TOKEN_EXPIRED) ||
                        errorDescriptionHttp.Contains(ApiConstants.EX_FIRE_INVALID_ID_TOKEN) ||
                        errorDescriptionHttp.Contains(ApiConstants.EX_FIRE_CREDENTIAL_TOO_OLD_LOGIN_AGAIN)))
                    {
                        //token firebase scaduto - lanciamo un'eccezione specifica
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Metodo su costante...
        /// </summary>
        /// <returns></returns>
        private e_SessionExceptionType GetSessionExpiredTokenEnumBasedOnProject()
        {
            if (Manager.Instance.ProjectId == Customers.CustomersConstants.ProjectGalreliaAASW18)
            {
                return e_SessionExceptionType.FireTokenExpiredAASW18;
            }
            return e_SessionExceptionType.FireTokenExpired;
        }
    }
}
