using ApiService.Models;
using System;
using System.Net;

namespace ApiService.Utility
{
    /// <summary>
    /// Exception per le eccezioni a seguito di chiamate HTTP alle Firebase APIs
    /// </summary>
    public class FireException : Exception
    {
        /// <summary>
        /// Errore ritornato Firebase
        /// </summary>
        private readonly FireError InternalFireError;

        /// <summary>
        /// Codice eccezione http
        /// </summary>
        private readonly HttpStatusCode InternalHttpErrorCode;

        /// <summary>
        /// Errore ritornato Firebase
        /// </summary>
        public FireError FireError => InternalFireError;

        /// <summary>
        /// Codice eccezione http
        /// </summary>
        public HttpStatusCode HttpErrorCode => InternalHttpErrorCode;

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="error"></param>
        public FireException(FireError error)
        {
            InternalFireError = error;
            try
            {
                if (int.TryParse(error.code, out int codeResult))
                    InternalHttpErrorCode = (HttpStatusCode)codeResult;
                else
                    InternalHttpErrorCode = HttpStatusCode.BadRequest;
            }
            catch
            {
                InternalHttpErrorCode = HttpStatusCode.BadRequest;
            }
        }

        /// <summary>
        /// Descrive l'errore
        /// </summary>
        public override string Message => "FIREBASE error: Code: " + FireError?.code + " Message: " + FireError?.message + " Status: " + FireError?.status;
    }
}
