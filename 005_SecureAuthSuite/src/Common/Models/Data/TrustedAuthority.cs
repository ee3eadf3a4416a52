/*
 * Maps a row of the trustedauthorities table, which holds an authority certificate's encoded bytes
 * together with fields read out for lookup. These fields are the hierarchy name, serial number,
 * validity dates, and hashes of both the subject and issuer names. Status reuses
 * CertificateStatus, and CertType is a separate enum column.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Secure.Auth.Suite.Common.Models.Data
{
    [Table("trustedauthorities")]
    public class TrustedAuthority
    {
        [Column("id")]
        [Key]
        public int Id { get; set; }

        [Column("hierarchy_name")]
        public string HierarchyName { get; set; }

        [Column("serial_number")]
        public string SerialNumber { get; set; }

        [Column("subjectDN_hash")]
        public string SubjectDNHash { get; set; }

        [Column("issuerDN_hash")]
        public string IssuerDNHash { get; set; }

        [Column("content")]
        public byte[] Content { get; set; }

        [Column("valid_from")]
        public DateTime ValidFrom { get; set; }

        [Column("valid_to")]
        public DateTime ValidTo { get; set; }

        [Column("status")]
        public CertificateStatus Status { get; set; }

        [Column("cert_type")]
        public CertType CertType { get; set; }

        [Column("created_time")]
        public DateTime CreatedTime { get; set; }

        [Column("modified_time")]
        public DateTime ModifiedTime { get; set; }
    }
}
