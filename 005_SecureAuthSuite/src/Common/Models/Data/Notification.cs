/*
 * Maps a row of the notifications table: a message tied to a certificate and to a user by int
 * keys. TriggerTime is stored as a long, unlike the DateTime created and modified columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Secure.Auth.Suite.Common.Models.Data
{
    [Table("notifications")]
    public class Notification
    {
        [Column("id")]
        [Key]
        public int Id { get; set; }

        [Column("certificate_id")]
        public int CertificateId { get; set; }

        [Column("user_id")]
        public int UserId { get; set; }

        [Column("message")]
        public string Message { get; set; }

        [Column("trigger_time")]
        public long TriggerTime { get; set; }

        [Column("created_time")]
        public DateTime CreatedTime { get; set; }

        [Column("modified_time")]
        public DateTime ModifiedTime { get; set; }
    }
}
