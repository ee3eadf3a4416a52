/*
 * Maps a row of the certificates table, linking a certificate to a device and to a profile by int
 * keys. Content holds the encoded certificate bytes that GetX509Certificate2 loads. The serial
 * number, validity dates and issuer-name hash sit in separate columns, alongside the
 * CertificateStatus value and the token bytes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Secure.Auth.Suite.Common.Models.Data
{
    [Table("certificates")]
    public class Certificate
    {
        [Column("id")]
        [Key]
        public int Id { get; set; }

        [Column("device_id")]
        public int DeviceId { get; set; }

        [Column("profile_id")]
        public int ProfileId { get; set; }

        [Column("serial_number")]
        public string SerialNumber { get; set; }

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

        [Column("token_id")]
        public byte[] TokenId { get; set; }

        [Column("created_time")]
        public DateTime CreatedTime { get; set; }

        [Column("modified_time")]
        public DateTime ModifiedTime { get; set; }
    }
}
