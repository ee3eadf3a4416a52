/*
 * Keeps a device row in memory together with its attributes and certificate wrappers, built from a
 * single context. Certificates stays null for a device with no certificates, and
 * GetLatestCertificate and ActiveCertificate handle that case. UpdateStatus writes the status to
 * both the cached row and the database. The attribute methods insert or update by name and then
 * reload the device's full attribute list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IRP.Common;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Attribute = Secure.Auth.Suite.Common.Models.Data.Attribute;
using Certificate = Secure.Auth.Suite.Common.Models.Data.Certificate;

namespace Secure.Auth.Suite.Mac.Models;

internal class SessionDevice
{
    internal Device Device;
    internal List<Attribute> Attributes;
    internal List<SessionCertificate> Certificates;

    /// <summary>
    /// Setting Status changes only the cached row. UpdateStatus is the path that persists it.
    /// </summary>
    internal DeviceStatus Status { get => Device.Status; set => Device.Status = value; }
    internal string DeviceId => Device.DeviceId;
    internal int Id => Device.Id;
    internal Product ProductId => Device.Product;

    /// <summary>
    /// The latest certificate while it is valid or expiring, otherwise null.
    /// </summary>
    internal SessionCertificate ActiveCertificate => GetLatestCertificate() is { } c &&
        (c.Certificate.Status == CertificateStatus.VALID || c.Certificate.Status == CertificateStatus.EXPIRING) ? c : null;

    private SessionDevice()
    {

    }
    
    internal static SessionDevice Build(AppDbContext dbCtx, Device device)
    {
        var sessDevi = new SessionDevice
        {
            Device = device,
            Attributes = dbCtx.Attributes.Where(x => x.DeviceId == device.Id).ToList()
        };

        var certs = dbCtx.Certificates.Where(x => x.DeviceId == device.Id).ToList();
        // An empty result leaves Certificates null instead of an empty list. AddCertificate
        // creates the list when it is first needed.
        if (certs.IsNotNullNorEmpty())
        {
            sessDevi.Certificates = new List<SessionCertificate>();
            foreach (var cert in certs)
                sessDevi.Certificates.Add(SessionCertificate.Build(dbCtx, cert));
        }

        return sessDevi;
    }

    /// <summary>
    /// Replaces only the cached row. Attributes and certificates are not reloaded.
    /// </summary>
    internal void UpdateDevice(Device device)
    {
        Device = device;
    }

    internal void UpdateStatus(DeviceStatus status, AppDbContext dbCtx = null)
    {
        Device.Status = status;

        var disposeDbCtx = false;
        if (dbCtx == null)
        {
            disposeDbCtx = true;
            dbCtx = new AppDbContext();
        }
        
        // The device row must still exist, otherwise FirstOrDefault returns null and the next line
        // throws.
        var dbDevice = dbCtx.Devices.Where(x => x.Id == Device.Id).FirstOrDefault();
        dbDevice.Status = status;
        dbDevice.ModifiedTime = DateTime.UtcNow;

        dbCtx.SaveChanges();
        
        dbCtx.DisposeInternal(disposeDbCtx);
    }
    
    internal SessionCertificate GetLatestCertificate()
    {
        // Picks the certificate with the newest CreatedTime, so of two created at 10:00 and 12:00
        // the 12:00 one wins. On a tie, the ordering is stable and the first one in list order
        // wins. The result is null when the list is null or empty.
        return Certificates?.OrderByDescending(x => x.Certificate.CreatedTime).FirstOrDefault();
    }

    internal void AddCertificate(Certificate c, AppDbContext dbCtx)
    {
        // The row is saved before it is wrapped. If SaveChanges throws, Certificates is left
        // unchanged.
        dbCtx.Certificates.Add(c);
        dbCtx.SaveChanges();
        
        Certificates ??= new List<SessionCertificate>();
        Certificates.Add(SessionCertificate.Build(dbCtx, c));
    }
    
    /// <summary>
    /// Matches by device id and name. For a stored "os"="13", an incoming "13" leaves the row
    /// untouched, and "14" updates Value and ModifiedTime. Lookups query the database, which does
    /// not yet hold rows added earlier in this loop, so two incoming attributes with the same new
    /// name are both added.
    /// </summary>
    internal void AddOrUpdateAttributes(List<IRP.Common.Attribute> attributes, AppDbContext dbCtx)
    {
        foreach (var attr in attributes)
        {
            var dbAttr = dbCtx.Attributes.Where(x => x.DeviceId == Id && x.Name == attr.Name).FirstOrDefault();
            if (dbAttr != null)
            {
                if (dbAttr.Value != attr.Value)
                {
                    dbAttr.Value = attr.Value;
                    dbAttr.ModifiedTime = DateTime.UtcNow;
                }
                
                continue;
            }
            
            // New attributes are converted and bound to this device's Id.
            dbCtx.Attributes.Add(attr.ToDbModel(Id));
        }

        dbCtx.SaveChanges();
        
        // Reloading after the save makes the cache match the database, including newly inserted
        // rows.
        Attributes = dbCtx.Attributes.Where(x => x.DeviceId == Id).ToList();
    }
    
    internal void AddOrUpdateAttributes(List<Attribute> attributes, AppDbContext dbCtx)
    {
        foreach (var attr in attributes)
        {
            var dbAttr = dbCtx.Attributes.Where(x => x.DeviceId == Id && x.Name == attr.Name).FirstOrDefault();
            if (dbAttr != null)
            {
                if (dbAttr.Value != attr.Value)
                {
                    dbAttr.Value = attr.Value;
                    dbAttr.ModifiedTime = DateTime.UtcNow;
                }
                
                continue;
            }
            
            // The entity is added as given, so its DeviceId must already equal Id, or the reload
            // below will not include it.
            dbCtx.Attributes.Add(attr);
        }

        dbCtx.SaveChanges();
        
        Attributes = dbCtx.Attributes.Where(x => x.DeviceId == Id).ToList();
    }
}
