/*
 * Opens a database context bound to a connection string, and builds a certificate collection by
 * walking the trusted-authority table from an issuer hash up through each issuer's issuer. The
 * context from NewContext is already open, and the caller owns and disposes it.
 */
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.EntityFrameworkCore;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Data;

namespace Secure.Auth.Suite.Mac.Extensions {
    public static class DatabaseExtensions {
        /// <summary>
        /// A context that opens the database with the given connection string.
        /// </summary>
        internal static AppDbContext NewContext(string connectionString)
        {
            var dbCtx = new AppDbContext(false);
            // The connection string must be set before OpenConnection, because the context is
            // created without one.
            dbCtx.Database.SetConnectionString(connectionString);
            dbCtx.Database.OpenConnection();
            return dbCtx;
        }

        /// <summary>
        /// Starts the collection with the first row whose SubjectDNHash matches, then recurses on
        /// that row's IssuerDNHash until a kCARoot row is reached. For example, an intermediate
        /// issued by root hash H2 yields [intermediate, root]. No match or null Content yields an
        /// empty collection.
        /// </summary>
        internal static X509Certificate2Collection GetTrustedAuthorities(this AppDbContext dbCtx, string issuerDnHash)
        {
            var collection = new X509Certificate2Collection();
            var trustedAuthority = dbCtx.TrustedAuthorities.FirstOrDefault(x => x.SubjectDNHash == issuerDnHash);

            if (trustedAuthority?.Content != null)
            {
                var caCert = new X509Certificate2(trustedAuthority.Content);
                collection.Add(caCert);
                if (CertType.kCARoot != trustedAuthority.CertType)
                {
                    collection.AddRange(dbCtx.GetTrustedAuthorities(trustedAuthority.IssuerDNHash));
                }
            }

            return collection;
        }
    }
}
