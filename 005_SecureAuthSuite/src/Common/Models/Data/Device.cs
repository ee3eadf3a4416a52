/*
 * Maps a row of the devices table. The int Id is the key, while DeviceId is a separate string
 * column. UserId is an int reference, the product_id column is mapped onto the Product type, and
 * Token and Status hold raw bytes and a DeviceStatus value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Secure.Auth.Suite.Common.Models.Data
{
    [Table("devices")]
    public class Device
    {
        [Column("id")]
        [Key]
        public int Id { get; set; }

        [Column("device_id")]
        public string DeviceId { get; set; }

        [Column("device_name")]
        public string DeviceName { get; set; }

        [Column("user_id")]
        public int UserId { get; set; }

        [Column("product_id")]
        public Product Product { get; set; }

        [Column("token")]
        public byte[] Token { get; set; }

        [Column("status")]
        public DeviceStatus Status { get; set; }

        [Column("created_time")]
        public DateTime CreatedTime { get; set; }

        [Column("modified_time")]
        public DateTime ModifiedTime { get; set; }
    }
}
