/*
 * Maps a row of the accounts table through data annotations, with Id as the key and snake_case
 * column names given explicitly. Token is kept as raw bytes, Status uses the AccountStatus enum,
 * IsDefault maps to the column named default, and CreatedTime and ModifiedTime are DateTime
 * columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Secure.Auth.Suite.Common.Models.Data
{
    [Table("accounts")]
    public class Account
    {
        [Column("id")]
        [Key]
        public int Id { get; set; }

        [Column("user_id")]
        public string UserId { get; set; }

        [Column("email")]
        public string Email { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("organization")]
        public string Organization { get; set; }

        [Column("domain")]
        public string Domain { get; set; }

        [Column("token")]
        public byte[] Token { get; set; }

        [Column("contact_name")]
        public string ContactName { get; set; }

        [Column("contact_email")]
        public string ContactEmail { get; set; }

        [Column("contact_phone")]
        public string ContactPhone { get; set; }

        [Column("status")]
        public AccountStatus Status { get; set; }

        [Column("default")]
        public bool IsDefault { get; set; }

        [Column("created_time")]
        public DateTime CreatedTime { get; set; }

        [Column("modified_time")]
        public DateTime ModifiedTime { get; set; }
    }
}
