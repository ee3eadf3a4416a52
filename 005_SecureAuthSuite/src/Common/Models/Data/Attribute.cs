/*
 * Maps a row of the attributes table: a name and value pair tied to a device through the int
 * DeviceId. The class name matches System.Attribute, so code outside this namespace that imports
 * both may need to qualify it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Secure.Auth.Suite.Common.Models.Data
{
    [Table("attributes")]
    public class Attribute
    {
        [Column("id")]
        [Key]
        public int Id { get; set; }

        [Column("device_id")]
        public int DeviceId { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("value")]
        public string Value { get; set; }

        [Column("created_time")]
        public DateTime CreatedTime { get; set; }

        [Column("modified_time")]
        public DateTime ModifiedTime { get; set; }
    }
}
