// Stand-in for the cloud sign-in backend: the account routes that 004 ApiService.Manager calls, with
// the accounts, refresh tokens and statistics uploads kept in memory. Errors are answered as the
// sign-in service does: HTTP 400 with its error code (EMAIL_EXISTS, EMAIL_NOT_FOUND, INVALID_PASSWORD,
// TOKEN_EXPIRED) in the body, 401 "Unauthorized access!" for a missing or bad id token.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using JWT.Algorithms;
using JWT.Builder;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace AccountServer
{
    /// <summary>
    /// Account record as the client sends and reads it (ApiAccount of 004, same member names).
    /// </summary>
    public class Account
    {
        public string idToken { get; set; }
        public string refreshToken { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public int type { get; set; }
        public string company_name { get; set; }
        public string vat { get; set; }
        public string phone { get; set; }
        public int acceptances { get; set; }
        public string ip_address { get; set; }
        public string result { get; set; }
        public string settings { get; set; }
        public string key { get; set; }
        public string localid { get; set; }
    }

    /// <summary>
    /// Statistics upload (ApiAnalyzerStatistics of 004).
    /// </summary>
    public class Statistics
    {
        public string raw { get; set; }
        public string result { get; set; }
    }

    public class RefreshRequest
    {
        public string refreshToken { get; set; }
    }

    public class AccountBackend
    {
        const string Audience = "account-standin";
        static readonly TimeSpan IdTokenLife = TimeSpan.FromHours(1);

        class User
        {
            public Account Data;
            public string PasswordHash;
            public int Recoveries;
        }

        readonly ConcurrentDictionary<string, User> usersByEmail = new ConcurrentDictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        readonly ConcurrentDictionary<string, string> emailByLocalId = new ConcurrentDictionary<string, string>();
        readonly ConcurrentDictionary<string, string> emailByRefreshToken = new ConcurrentDictionary<string, string>();
        readonly ConcurrentDictionary<string, List<string>> uploadsByEmail = new ConcurrentDictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        readonly RSA rsa = RSA.Create(2048);
        readonly string keyId = Guid.NewGuid().ToString("N");

        public void Map(IEndpointRouteBuilder app)
        {
            // customers/{customer}/user/create and customers/{customer}/user/password-recovery; the
            // customer may be empty ("customers//user/...").
            app.MapPost("/api/{ver}/customers/{**rest}", (string rest, Account body) =>
            {
                if (rest.EndsWith("user/create"))
                    return Create(body);
                if (rest.EndsWith("user/password-recovery"))
                    return Recover(body);
                return Results.NotFound();
            });
            app.MapPost("/api/{ver}/user/login-registry", (Account body) => Login(body));
            app.MapGet("/api/{ver}/user/registry", (HttpRequest req) => WithUser(req, u => Results.Json(Public(u.Data))));
            app.MapPost("/api/{ver}/user/edit", (HttpRequest req, Account body) => WithUser(req, u => Edit(u, body)));
            app.MapPost("/api/{ver}/user/delete", (HttpRequest req) => Delete(req));
            app.MapGet("/api/v1/user/exchange-token", (string refreshToken) => Refresh(refreshToken));
            app.MapPost("/api/v2/user/exchange-token", (RefreshRequest body) => Refresh(body?.refreshToken));
            app.MapPost("/api/{ver}/upload", (HttpRequest req, Statistics body) => WithUser(req, u => Upload(u, body)));
            app.MapGet("/public-ip", (HttpContext ctx) => Results.Json(new { ip = ctx.Connection.RemoteIpAddress?.ToString() }));
        }

        IResult Create(Account body)
        {
            if (string.IsNullOrEmpty(body?.email) || string.IsNullOrEmpty(body.password))
                return Error("MISSING_EMAIL_OR_PASSWORD");
            if (string.IsNullOrEmpty(body.key))
                return Error("Campo chiave della rubrica mancante");

            var user = new User { Data = body, PasswordHash = Hash(body.password) };
            body.password = null;
            body.localid = Guid.NewGuid().ToString("N");
            if (!usersByEmail.TryAdd(body.email, user))
                return Error("EMAIL_EXISTS");
            emailByLocalId[body.localid] = body.email;

            return Results.Json(Public(body, "Ok"));
        }

        IResult Login(Account body)
        {
            if (body?.email == null || !usersByEmail.TryGetValue(body.email, out User user))
                return Error("EMAIL_NOT_FOUND");
            if (Hash(body.password ?? "") != user.PasswordHash)
                return Error("INVALID_PASSWORD");

            string refresh = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            emailByRefreshToken[refresh] = user.Data.email;

            Account res = Public(user.Data, "Ok");
            res.idToken = IssueIdToken(user.Data);
            res.refreshToken = refresh;
            return Results.Json(res);
        }

        IResult Recover(Account body)
        {
            if (body?.email == null || !usersByEmail.TryGetValue(body.email, out User user))
                return Error("EMAIL_NOT_FOUND");
            lock (user)
                user.Recoveries++;
            return Results.Json(new Account { email = user.Data.email, result = "Ok" });
        }

        IResult Edit(User user, Account body)
        {
            lock (user)
            {
                Account d = user.Data;
                d.name = body.name ?? d.name;
                d.company_name = body.company_name;
                d.vat = body.vat;
                d.phone = body.phone;
                d.acceptances = body.acceptances;
                d.ip_address = body.ip_address ?? d.ip_address;
                d.settings = body.settings ?? d.settings;
                if (!string.IsNullOrEmpty(body.password))
                    user.PasswordHash = Hash(body.password);
                return Results.Json(Public(d, "Ok"));
            }
        }

        IResult Delete(HttpRequest req)
        {
            // The delete answers with a result code: "Deleted", or "TOKEN_EXPIRED" when the id token
            // does not hold, so that the client renews it.
            User user = UserOf(req);
            if (user == null)
                return Results.Json(new Account { result = "TOKEN_EXPIRED" });

            usersByEmail.TryRemove(user.Data.email, out _);
            emailByLocalId.TryRemove(user.Data.localid, out _);
            foreach (var pair in emailByRefreshToken)
                if (string.Equals(pair.Value, user.Data.email, StringComparison.OrdinalIgnoreCase))
                    emailByRefreshToken.TryRemove(pair.Key, out _);
            uploadsByEmail.TryRemove(user.Data.email, out _);
            return Results.Json(new Account { email = user.Data.email, result = "Deleted" });
        }

        IResult Refresh(string refreshToken)
        {
            if (refreshToken == null || !emailByRefreshToken.TryGetValue(refreshToken, out string email)
                || !usersByEmail.TryGetValue(email, out User user))
                return Error("TOKEN_EXPIRED");
            return Results.Json(IssueIdToken(user.Data));
        }

        IResult Upload(User user, Statistics body)
        {
            if (string.IsNullOrEmpty(body?.raw))
                return Error("MISSING_RAW");
            List<string> list = uploadsByEmail.GetOrAdd(user.Data.email, _ => new List<string>());
            lock (list)
                list.Add(body.raw);
            return Results.Json(new Statistics { result = "Ok" });
        }

        IResult WithUser(HttpRequest req, Func<User, IResult> action)
        {
            User user = UserOf(req);
            return user == null ? Results.Text("Unauthorized access!", statusCode: StatusCodes.Status401Unauthorized) : action(user);
        }

        /// <summary>
        /// The account of the bearer id token, or null when the token is missing, forged or expired.
        /// </summary>
        User UserOf(HttpRequest req)
        {
            string auth = req.Headers.Authorization.ToString();
            if (!auth.StartsWith("Bearer "))
                return null;
            try
            {
                IDictionary<string, object> claims = JwtBuilder.Create()
                    .WithAlgorithm(new RS256Algorithm(rsa))
                    .MustVerifySignature()
                    .Decode<IDictionary<string, object>>(auth.Substring("Bearer ".Length));
                string localId = claims["user_id"]?.ToString();
                if (localId != null && emailByLocalId.TryGetValue(localId, out string email) && usersByEmail.TryGetValue(email, out User user))
                    return user;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// RS256 id token with the claims the client reads (user_id, email, aud, exp) and the key id in its header.
        /// </summary>
        string IssueIdToken(Account account)
        {
            return JwtBuilder.Create()
                .WithAlgorithm(new RS256Algorithm(rsa, rsa))
                .AddHeader(HeaderName.KeyId, keyId)
                .AddClaim("user_id", account.localid)
                .AddClaim("email", account.email)
                .AddClaim("aud", Audience)
                .AddClaim("iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                .AddClaim("exp", DateTimeOffset.UtcNow.Add(IdTokenLife).ToUnixTimeSeconds())
                .AddClaim("jti", Guid.NewGuid().ToString("N"))
                .Encode();
        }

        static Account Public(Account d, string result = null)
        {
            return new Account
            {
                name = d.name, email = d.email, type = d.type, company_name = d.company_name, vat = d.vat,
                phone = d.phone, acceptances = d.acceptances, ip_address = d.ip_address, settings = d.settings,
                localid = d.localid, result = result,
            };
        }

        static IResult Error(string code)
        {
            return Results.Json(new { error = new { code = 400, message = code } }, statusCode: StatusCodes.Status400BadRequest);
        }

        static string Hash(string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
        }
    }
}
