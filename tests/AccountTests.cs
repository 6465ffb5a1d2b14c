/*
 * Exercises the account calls of ApiService's Manager end to end against an AccountServer run in
 * process on a loopback port. The class fixture starts that server once for all tests of
 * AccountTests, points the static API_ROOT and API_ROOT_GALRELIA at it and initialises Manager, so
 * every test shares that static state. Each test registers its own account under a random email,
 * so tests do not collide on the server's records. Tests that change an ApiConstants root either
 * restore it or point it at the same server.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ApiService;
using ApiService.Models;
using ApiService.Utility;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the sign-in stand-in (stubs/AccountServer) on a free loopback port and points the
    /// backend roots of ApiService at it.
    /// </summary>
    public sealed class AccountServerFixture : IAsyncLifetime
    {
        WebApplication app;
        public string Root { get; private set; }

        public async Task InitializeAsync()
        {
            // Port 0 lets the system pick a free port. The real address is only known after
            // StartAsync, which is why Root is read from app.Urls afterwards.
            app = AccountServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            Root = app.Urls.First();
            // Both backend roots lead to the same server. Because these are statics seen by every
            // later test, a test that overwrites one must set it back to Root.
            ApiConstants.API_ROOT = Root;
            ApiConstants.API_ROOT_GALRELIA = Root;
            // Runs once per fixture, after the roots are set. The tests then work through
            // Manager.Instance.
            Manager.Init(e_AppProjectId.SYBENO);
        }

        public async Task DisposeAsync()
        {
            // Stops the server once all tests of the class are done.
            await app.StopAsync();
        }
    }

    public class AccountTests : IClassFixture<AccountServerFixture>
    {
        /// <summary>
        /// Customer id passed to create, delete and the failing recover call, used exactly as
        /// written.
        /// </summary>
        const string Customer = "YOUR_COMPANY_ID";
        readonly AccountServerFixture server;

        public AccountTests(AccountServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Registers a new account and then logs in with the same email and password. It returns
        /// the account from the login, whose idToken and refreshToken the other tests use. The "N"
        /// format gives 32 hex digits with no hyphens, so each call gets an unused email. The
        /// mandatory acceptance is raised before the account is created.
        /// </summary>
        static async Task<ApiAccount> RegisterAndLogin(string password = "secret-pw1")
        {
            var account = new ApiAccount { name = "Tester", email = Guid.NewGuid().ToString("N") + "@example.test", password = password, phone = "0123456789" };
            account.AcceptanceUp(e_Acceptance.MandatoryLOPD);
            await Manager.Instance.CreateAccountAsyncV2(Customer, account, account.keygen());
            return await Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = password });
        }

        [Fact]
        public async Task Register_ThenLogin_GivesIdTokenOfTheAccount()
        {
            ApiAccount user = await RegisterAndLogin();

            Assert.False(string.IsNullOrEmpty(user.refreshToken));
            string log = null;
            // The decode callback stores its message in log, which then serves as the assertion
            // text, so a failed decode shows its reason.
            Assert.True(JwtUtility.Instance.JwtDecodeOnly(user.idToken, out string localId, out string email, out _, m => log = m), log);
            Assert.Equal(user.email, email);
            Assert.Equal(user.localid, localId);
        }

        [Fact]
        public async Task Register_TakenEmail_RefusedWithEmailExists()
        {
            ApiAccount user = await RegisterAndLogin();
            var again = new ApiAccount { email = user.email, password = "other-pw1" };

            // A second registration with the same email must fail with an ApiException whose
            // description contains EX_FIRE_EMAIL_EXISTS.
            var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.CreateAccountAsyncV2(Customer, again, again.keygen()));
            Assert.Contains(ApiConstants.EX_FIRE_EMAIL_EXISTS, ex.HttpErrorDescription);
        }

        [Fact]
        public async Task Login_WrongPassword_RefusedWithInvalidPassword()
        {
            ApiAccount user = await RegisterAndLogin();

            var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = user.email, password = "wrong-pw1" }));
            Assert.Equal(HttpStatusCode.BadRequest, ex.HttpErrorCode);
            Assert.Contains(ApiConstants.EX_FIRE_INVALID_PASSWORD, ex.HttpErrorDescription);
        }

        [Fact]
        public async Task RecoverPassword_KnownEmailAnswers_UnknownEmailGivesEmailNotFound()
        {
            ApiAccount user = await RegisterAndLogin();

            // The known email is sent with an empty customer and only needs a non-null answer. The
            // unknown email goes with Customer and must report EX_FIRE_EMAIL_NOT_FOUND.
            Assert.NotNull(await Manager.Instance.RecoverPasswordAsyncV2("", new ApiAccount { email = user.email }));
            var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.RecoverPasswordAsyncV2(Customer, new ApiAccount { email = "nobody@example.test" }));
            Assert.Contains(ApiConstants.EX_FIRE_EMAIL_NOT_FOUND, ex.HttpErrorDescription);
        }

        [Fact]
        public async Task Edit_ThenLoad_GivesEditedAccountAndARenewedIdToken()
        {
            ApiAccount user = await RegisterAndLogin();
            // The edit raises two acceptances but never MandatoryTerms, so the loaded account must
            // show that one as inactive.
            var edit = new ApiAccount { name = user.email, email = user.email, company_name = "ACME", vat = "IT123", phone = "0999888777" };
            edit.AcceptanceUp(e_Acceptance.MandatoryLOPD);
            edit.AcceptanceUp(e_Acceptance.OptionalCommercial);

            ApiAccount edited = await Manager.Instance.EditAccountAsyncV2(edit, user.idToken, user.refreshToken);
            // The load uses the id token returned by the edit, not the one from login.
            ApiAccount loaded = await Manager.Instance.LoadAccountAsyncV2(true, edited.idToken, user.refreshToken);

            Assert.Equal("ACME", loaded.company_name);
            Assert.Equal("0999888777", loaded.phone);
            Assert.True(loaded.AcceptanceIsActive(e_Acceptance.OptionalCommercial));
            Assert.False(loaded.AcceptanceIsActive(e_Acceptance.MandatoryTerms));
            Assert.False(string.IsNullOrEmpty(loaded.idToken));
        }

        [Fact]
        public async Task Load_WithUnknownRefreshToken_GivesSessionException()
        {
            ApiAccount user = await RegisterAndLogin();

            // An unknown refresh token must surface as SessionException, not as ApiException.
            await Assert.ThrowsAsync<SessionException>(() => Manager.Instance.LoadAccountAsyncV2(true, user.idToken, "not-a-refresh-token"));
        }

        [Fact]
        public async Task Delete_GivesDeleteOk_AndTheAccountIsGone()
        {
            ApiAccount user = await RegisterAndLogin();

            ApiAccount ret = await Manager.Instance.DeleteAccountAsyncV2(Customer, user.idToken, user.refreshToken);

            Assert.Equal(ApiConstants.DELETE_OK, ret.result);
            // After deletion, logging in with the original password must report
            // EX_FIRE_EMAIL_NOT_FOUND.
            var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = user.email, password = "secret-pw1" }));
            Assert.Contains(ApiConstants.EX_FIRE_EMAIL_NOT_FOUND, ex.HttpErrorDescription);
        }

        [Fact]
        public async Task UploadStats_IsAccepted_AndReturnsTheRenewedIdToken()
        {
            ApiAccount user = await RegisterAndLogin();

            ApiAnalyzerStatistics res = await Manager.Instance.UploadStatsAsyncV2(new ApiAnalyzerStatistics { raw = "AAECAwQ=" }, user.idToken, user.refreshToken);

            Assert.Equal(ApiConstants.API_RES_SUCCESS, res.result);
            Assert.False(string.IsNullOrEmpty(res.IdToken));
            // The upload must hand back a new id token that differs from the one sent.
            Assert.NotEqual(user.idToken, res.IdToken);
        }

        [Fact]
        public async Task PublicIp_IsReadFromTheConfiguredService()
        {
            // Sends the public IP lookup to the same server's /public-ip path, which must answer
            // with the loopback address.
            ApiConstants.API_PUBLIC_IP = server.Root + "/public-ip";

            ApiPublicIP ip = await Manager.Instance.GetPublicIp();

            Assert.Equal("127.0.0.1", ip.ip);
        }

        [Fact]
        public async Task ServerDown_GivesApiExceptionRequestTimeout()
        {
            // Binding to port 0 and stopping at once gives a port that is free and has no
            // listener, so the connection fails. The test expects that failure to arrive as
            // RequestTimeout.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            try
            {
                ApiConstants.API_ROOT_GALRELIA = "http://127.0.0.1:" + port;

                var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = "a@example.test", password = "secret-pw1" }));
                Assert.Equal(HttpStatusCode.RequestTimeout, ex.HttpErrorCode);
            }
            finally
            {
                // Restored in finally, so later tests still reach the server even when the
                // assertions above fail.
                ApiConstants.API_ROOT_GALRELIA = server.Root;
            }
        }
    }
}
