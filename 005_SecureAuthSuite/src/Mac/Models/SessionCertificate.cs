/*
 * Holds one stored certificate row together with its parsed X.509 form, its owning profile and the
 * trusted authorities for its issuer, all loaded through a given context. Build is the only way to
 * create an instance. UpdateStatus changes the status both in memory and in the database.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;

namespace Secure.Auth.Suite.Mac.Models;

internal class SessionCertificate
{
    internal Certificate Certificate;
    internal X509Certificate2 XCertificate;
    internal Profile Profile;
    internal X509Certificate2Collection TrustedAuthorities;

    internal DateTime ValidTo => Certificate.ValidTo;
    
    private SessionCertificate()
    {

    }

    internal static SessionCertificate Build(AppDbContext dbCtx, Certificate certificate)
    {
        _ = dbCtx.GetTrustedAuthorities(certificate.IssuerDNHash);
            
        var sessCert = new SessionCertificate
        {
            Certificate = certificate,
            Profile = dbCtx.Profiles.Where(x => x.Id == certificate.ProfileId).FirstOrDefault(),
            XCertificate = certificate.Content?.ToXCert(),
            TrustedAuthorities = dbCtx.GetTrustedAuthorities(certificate.IssuerDNHash)
        };

        return sessCert;
    }

    /// <summary>
    /// Call this after the stored trusted authorities change, because the collection is only read
    /// when Build runs or when this method is called.
    /// </summary>
    internal void RebuildTrustedAuthorities(AppDbContext dbCtx)
    {
        TrustedAuthorities = dbCtx.GetTrustedAuthorities(Certificate.IssuerDNHash);
    }

    /// <summary>
    /// Without a context, a new one is created here, and the flag passed to DisposeInternal marks
    /// it as owned by this call.
    /// </summary>
    internal void UpdateStatus(CertificateStatus status, AppDbContext dbCtx = null)
    {
        Certificate.Status = status;

        var disposeDbCtx = false;
        if (dbCtx == null)
        {
            disposeDbCtx = true;
            dbCtx = new AppDbContext();
        }
        
        var dbCert = dbCtx.Certificates.Where(x => x.Id == Certificate.Id).FirstOrDefault();
        // The row must still exist. A missing id gives null, and this assignment then throws.
        dbCert.Status = status;
        dbCert.ModifiedTime = DateTime.UtcNow;

        dbCtx.SaveChanges();
        
        dbCtx.DisposeInternal(disposeDbCtx);
    }
}
