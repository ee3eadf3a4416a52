/*
 * Describes a row of the profiles table: certificate issuance settings owned by a user. These
 * cover certificate type, renewal and validation thresholds, validity in days, key and hash
 * algorithm choices, revocation permission, an OTA URI, and keystore type, name, path, PIN and
 * auto flag. Unlike the other entities here, the property names are given through DataMember
 * rather than Column, using the same snake_case spellings. HierarchyName is a plain string, as in
 * TrustedAuthority.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using IRP.Common.Enumerator;

namespace Secure.Auth.Suite.Common.Models.Data
{
    [Table("profiles")]
    public class Profile
    {
        [DataMember(Name = "id")]
        [Key]
        public int Id { get; set; }

        [DataMember(Name = "user_id")]
        public int UserId { get; set; }

        [DataMember(Name = "profile_name")]
        public string ProfileName { get; set; }

        [DataMember(Name = "hierarchy_name")]
        public string HierarchyName { get; set; }

        [DataMember(Name = "certificate_type")]
        public CertificateType CertificateType { get; set; }

        [DataMember(Name = "renewal_threshold")]
        public int RenewalThreshold { get; set; }

        [DataMember(Name = "validation_threshold")]
        public int ValidationThreshold { get; set; }

        [DataMember(Name = "allow_revocation")]
        public bool AllowRevocation { get; set; }

        [DataMember(Name = "validity_days")]
        public int ValidityDays { get; set; }

        [DataMember(Name = "key_algorithm")]
        public KeyAlgorithm KeyAlgorithm { get; set; }

        /// <summary>
        /// System.Security.Cryptography is not imported here, so this HashAlgorithm type resolves
        /// from the imported namespaces rather than to the cryptography class.
        /// </summary>
        [DataMember(Name = "hash_algorithm")]
        public HashAlgorithm HashAlgorithm { get; set; }

        [DataMember(Name = "keystore_type")]
        public KeyStoreType KeystoreType { get; set; }

        [DataMember(Name = "keystore_name")]
        public string KeystoreName { get; set; }

        [DataMember(Name = "keystore_auto")]
        public bool KeystoreAuto { get; set; }

        [DataMember(Name = "keystore_path")]
        public string KeystorePath { get; set; }

        [DataMember(Name = "keystore_pin")]
        public string KeystorePin { get; set; }

        [DataMember(Name = "ota_uri")]
        public string OtaUri { get; set; }

        [DataMember(Name = "created_time")]
        public DateTime CreatedTime { get; set; }

        [DataMember(Name = "modified_time")]
        public DateTime ModifiedTime { get; set; }
    }
}
