using Microsoft.EntityFrameworkCore;
using Secure.Auth.Suite.Mac.Data;

namespace Secure.Auth.Suite.Common
{
    internal static class App
    {
        /// <summary>
        /// The connection string of the app's database, as AppDbContext builds it (path and
        /// passphrase).
        /// </summary>
        internal static string ConnectionString
        {
            get
            {
                using (var dbCtx = new AppDbContext(false))
                    return dbCtx.Database.GetConnectionString();
            }
        }
    }
}
