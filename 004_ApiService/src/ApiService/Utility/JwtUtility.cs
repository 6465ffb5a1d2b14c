/*
 * Validates Firebase ID tokens against Google signing certificates that are cached in one shared
 * instance. JwtIsValid reads the key id from the unverified header and asks
 * GoogleDownloadCertificatesAsync for the certificate map. It then verifies the RS256 signature
 * with the matching certificate and checks the expiry against SNTP time. Downloaded PEM strings
 * are turned into DER bytes keyed by key id by FixCertificatesPubKeysContent. The cache is
 * refreshed only when the requested key id is missing or the expiry has passed, and a failed
 * download keeps the previous cache. JwtDecodeOnly reads the payload with no signature or expiry
 * check.
 */
using ApiService.Models;
using JWT.Algorithms;
using JWT.Builder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;

namespace ApiService.Utility
{
    /// <summary>
    /// Gestisce funzioni di utilità per JWT
    /// </summary>
    public class JwtUtility
    {
        /// <summary>
        /// Url dove vengono recuperate le certificazioni
        /// </summary>
        private static readonly string FirebaseCertificationsUrlNoEncrypted = BaseCryptStrUtils.CryptStrToString("7t9vzO99/EBUcIw/XK1CEQ/ys+8vaRyWKShv4YEZMztNqsh1j/WUzwfDrRWFhjfZgSCYESLIwKoysJ00r/mL39Z3loWhhQ==");

        /// <summary>
        /// Created lazily by Instance, so every caller goes through this one object and its
        /// certificate cache.
        /// </summary>
        private static JwtUtility _Instance;

        /// <summary>
        /// Dizionario KEY ID - certificato
        /// </summary>
        private Dictionary<string, byte[]> _GoogleCert;

        /// <summary>
        /// Rappresenta la scadenza dei certificati Google usati per la verifica del token utilizzato dall'utente
        /// </summary>
        private DateTime _GoogleCertExpiry;


        /// <summary>
        /// Costruttore
        /// </summary>
        private JwtUtility()
        {
            _GoogleCert = new Dictionary<string, byte[]>();
            // MinValue marks the empty cache as already expired.
            _GoogleCertExpiry = DateTime.MinValue;
        }

        /// <summary>
        /// Restituisce l'instanza di JwtUtility
        /// </summary>
        public static JwtUtility Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new JwtUtility();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Download certificati Google
        /// </summary>
        /// <param name="kid"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        private async Task<Dictionary<string, byte[]>> GoogleDownloadCertificatesAsync(string kid, Action<string> logger)
        {
            // An unknown key id forces a download even before the expiry, while a known key id
            // with a future expiry returns the cache as is. A known but expired key id also falls
            // through to the download.
            if (_GoogleCert == null || _GoogleCert.ContainsKey(kid) == false)
            {
                logger?.Invoke("Non trovo il KEY ID: kid=" + kid);
            }
            else if (_GoogleCertExpiry > DateTime.UtcNow)
            {
                logger?.Invoke($"Cache pubKey OK: {_GoogleCert?.Count} - scade il {_GoogleCertExpiry}");
                return _GoogleCert; //ritorno la cache
            }

            var url = FirebaseCertificationsUrlNoEncrypted;
            var link = new UriBuilder(url).ToString();
            using (var httpClient = new HttpClient())
            {
                logger?.Invoke($"Lettura pubKey Google dall'url: {url}");

                var response = await httpClient.GetAsync(link).ConfigureAwait(false);
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(json))
                {
                    logger?.Invoke("Errore lettura pubKey Google: " + response.StatusCode);
                    // The caller then rejects the token because the map is empty or lacks the key
                    // id.
                    return _GoogleCert; //in caso di errore ritorniamo l'ultima cache (che potrebbe essere vuota)
                }

                // For example, max-age=3600 sets the expiry one hour from now. Without the header
                // the old expiry stays, so the next call with a known key id downloads again.
                var maxAge = response.Headers.CacheControl.MaxAge; //header presente solo se la chiamata ha successo
                if (maxAge != null)
                    _GoogleCertExpiry = DateTime.UtcNow.AddSeconds(maxAge.Value.TotalSeconds);
                else
                    logger?.Invoke($"Non trovo la scadenza!");

                // The body is read as a key-id-to-certificate-string map, and the whole cache is
                // replaced, so key ids the server no longer lists drop out.
                _GoogleCert = FixCertificatesPubKeysContent(MITEVEX.Utility.Core.Utility.DeserializeObject<Dictionary<string, string>>(json));
                logger?.Invoke($"Lette o aggiornate {_GoogleCert.Count} pubKey Google, keys [{string.Join(" ; ", _GoogleCert.Keys)}] la loro scadenza è {_GoogleCertExpiry}");

                return _GoogleCert; //ritorno la lista aggiornata
            }
        }

        public bool JwtIsValid(string jwt, out string localId, out string email, out string audience, Action<string> logger)
        {
            try
            {
                var jwtBuilder = new JwtBuilder();

                // The header is decoded without verification only to learn which certificate to
                // use. Only the key id drives the lookup.
                var unverifiedHeader = jwtBuilder.DecodeHeader<JwtHeader>(jwt);
                var type = unverifiedHeader.Type;
                var algorithm = unverifiedHeader.Algorithm;
                var kid = unverifiedHeader.KeyId;

                // Blocks on the async download. The ConfigureAwait(false) calls inside keep its
                // continuations off the caller's context, so blocking here does not wait on that
                // context.
                var googleCert = GoogleDownloadCertificatesAsync(kid, logger).GetAwaiter().GetResult();

                // An empty map means no download has succeeded yet or the last one yielded no
                // usable entries.
                if (googleCert.Count == 0)
                {
                    throw new Exception(@"Impossibile recuperare i certificati di verifica Google");
                }

                if (googleCert.ContainsKey(kid) == false)
                {
                    throw new Exception(@"kid: Non trovo la chiave in Google " + kid);
                }

                // The bytes are the DER certificate built by FixCertificatesPubKeysContent, and
                // its public key checks the RS256 signature.
                var certificate = new X509Certificate2(googleCert[kid]);  //pubLic key del certificato Google scelto in base al KID del JWT

                // Decode throws on a signature mismatch, which reaches the catch and yields false.
                FireCx509 verifiedDecodedPayload = new JwtBuilder()
                    .WithAlgorithm(new RS256Algorithm(certificate))
                    .MustVerifySignature()
                    .Decode<FireCx509>(jwt);

                localId = verifiedDecodedPayload?.user_id;
                email = verifiedDecodedPayload?.email;
                audience = verifiedDecodedPayload?.aud;
                // Both identity values are required, while audience may stay null.
                if (string.IsNullOrEmpty(localId) || string.IsNullOrEmpty(email))
                {
                    throw new Exception(@"Email or localId is empty.");
                }
                // exp holds Unix seconds as text, so a missing or non-numeric value fails
                // validation.
                if (!uint.TryParse(verifiedDecodedPayload?.exp, out uint tokExp))
                {
                    throw new Exception(@"Unable to deserialize iat or exp.");
                }
                // Current time comes from SNTP rather than the local clock, and failing to get it
                // rejects the token.
                if (!SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint unixSecondsNow, null, null))
                {
                    throw new Exception(@"Unable to get SNTPCurrentTimestampUnixSeconds.");
                }
                
                // The token must stay valid for the safety margin past now. With a 300 s margin
                // and exp 10000, now 9699 passes and 9700 fails. A false result here still leaves
                // the decoded out values set.
                return (unixSecondsNow + (ApiConstants.FIRE_IDTOKEN_SAFE_MARGIN_TIME)) < tokExp;
            }
            catch (Exception ex)
            {
                // Any failure, from a malformed token to a network or parsing error, logs a
                // trimmed token and clears all three outputs.
                logger?.Invoke(@"Invalid Firebase ID token: JWT: " + Logger.TrimToken(jwt) + @" - EX: " + ex?.Message);
                localId = null;
                email = null;
                audience = null;
                return false;
            }
        }

        /// <summary>
        /// Verifica la validità del JWT senza restituire le informazioni del payload
        /// </summary>
        /// <param name="jwt"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public bool JwtIsValid(string jwt, Action<string> logger = null)
        {
            // Same result as the full overload, with the payload values discarded.
            return JwtIsValid(jwt, out string localId, out string email, out string audience, logger);
        }

        /// <summary>
        /// JWT token validity and retrieving info from JWT's payload (no signature or exp check)
        /// </summary>
        /// <param name="jwt"></param>
        /// <param name="localId"></param>
        /// <param name="email"></param>
        /// <param name="audience"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public bool JwtDecodeOnly(string jwt, out string localId, out string email, out string audience, Action<string> logger)
        {
            try
            {
                var jwtBuilder = new JwtBuilder();
                // Only parses the payload; no certificate is fetched, so the result says nothing
                // about who signed the token.
                var decodedPayload = jwtBuilder.DoNotVerifySignature().Decode<FireCx509>(jwt);
                
                localId = decodedPayload?.user_id;
                email = decodedPayload?.email;
                audience = decodedPayload?.aud;
                // True even when user_id or email is absent, in which case those outputs are null.
                return true;
            }
            catch (Exception ex)
            {
                logger?.Invoke(@"Invalid Firebase ID token: JWT: " + Logger.TrimToken(jwt) + @" - EX: " + ex?.Message);
                localId = null;
                email = null;
                audience = null;
                return false;
            }
        }

        /// <summary>
        /// Converte il dizionario...
        /// </summary>
        /// <param name="publicKeys"></param>
        /// <returns></returns>
        private Dictionary<string, byte[]> FixCertificatesPubKeysContent(Dictionary<string, string> publicKeys)
        {
            Dictionary<string, byte[]> certificates = new Dictionary<string, byte[]>();
            // A null map throws here, and JwtIsValid turns that into a false result.
            foreach (KeyValuePair<string, string> pair in publicKeys)
            {
                // Entries with an empty key id or certificate text are dropped rather than failing
                // the whole map.
                if (string.IsNullOrEmpty(pair.Key))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(pair.Value))
                {
                    continue;
                }
                // The verbatim @"\n" matches a backslash followed by n, not a line break. Real
                // line breaks pass through because FromBase64String ignores white space, and text
                // that is still not Base64 throws FormatException.
                var certData = Convert.FromBase64String(
                    pair.Value.Replace(@"-----BEGIN CERTIFICATE-----", "").Replace(@"-----END CERTIFICATE-----", "")
                        .Replace(@"\n", ""));
                // Keys come from a dictionary, so Add never meets a duplicate.
                certificates.Add(pair.Key, certData);
            }

            return certificates;
        }
    }
}
