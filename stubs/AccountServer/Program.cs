// Stand-in for the cloud sign-in backend (API_ROOT / API_ROOT_GALRELIA of 004 ApiService) that the
// analyzer program's account calls reach: register, login, password recovery, load, edit, delete,
// id-token refresh, statistics upload (and the public-IP lookup of the register screen).
// Accounts, tokens and uploads are kept in memory. Start: dotnet run --project stubs/AccountServer -- --urls http://127.0.0.1:5080
using Microsoft.AspNetCore.Builder;

namespace AccountServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The server with its routes; the listening address comes from the arguments (--urls).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            WebApplication app = builder.Build();
            new AccountBackend().Map(app);
            return app;
        }
    }
}
