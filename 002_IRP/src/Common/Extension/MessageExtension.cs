using IRP.Common.Enumerator;
using IRP.Message.Request;
using IRP.Message.Response;
using System;
using System.Collections.Generic;
using System.Linq;

using Attribute = IRP.Common.Attribute;
using CertificateProfile = IRP.Message.Response.CertificateProfile;
using FirmwareProfile = IRP.Message.Response.FirmwareProfile;
using Node = IRP.Common.Node;
using Profile = IRP.Common.Profile;
using User = IRP.Common.User;

namespace IRP.Common.Extension
{
    /// <summary>
    /// IRP sharp extension class.
    /// </summary>
    internal static class MessageExtension
    {
        #region Converting between Lib Objects into CSR Response Objects and vice versa

        /// <summary>
        /// Parse
        /// <para>Extension method to parse the IRP Response Profiles object into a list of <see cref="Profile"/> custom object.</para>
        /// </summary>
        /// <param name="profiles">IRP.Message.Response.Profiles object to parse from</param>
        /// <returns>list of parsed Profile custom objects</returns>
        internal static List<Profile> Parse(this IRP.Message.Response.Profiles profiles)
        {
            // Result order is certificate profiles, then archive profiles, then firmware profiles.
            List<Profile> list = new List<Profile>();
            // A null list from the server is skipped instead of throwing.
            IEnumerable<Profile> certProfiles = profiles.CertProfiles?.Select(x => Parse(x));
            IEnumerable<Profile> archiveProfiles = profiles.ArchiveProfiles?.Select(x => Parse(x));
            IEnumerable<Profile> firmwareProfiles = profiles.FirmwareProfiles?.Select(x => Parse(x));

            if (certProfiles != null)
                list.AddRange(certProfiles);

            if (archiveProfiles != null)
                list.AddRange(archiveProfiles);

            if (firmwareProfiles != null)
                list.AddRange(firmwareProfiles);

            return list;
        }

        /// <summary>
        /// Parse
        /// <para>Extension method to parse the IRP Response CertificateProfile object into a custom <see cref="Profile"/> object.</para>
        /// </summary>
        /// <param name="cp">IRP.Message.Response.CertificateProfile object to parse from</param>
        /// <returns>parsed Profile object</returns>
        internal static Profile Parse(this CertificateProfile cp)
        {
            return new Profile()
            {
                ProfileName = cp.ProfileName,
                HierarchyName = cp.HierarchyName,
                AllowRevocation = cp.AllowRevocation,
                Validity = TimeSpan.FromDays(cp.ValidityDays),
                ValidationThreshold = TimeSpan.FromSeconds(cp.ValidationThreshold),
                RenewalThreshold = TimeSpan.FromDays(cp.RenewalThreshold),
                KeyAlgorithm = cp.KeyAlgorithm,
                HashAlgorithm = cp.HashAlgorithm,
                CertType = cp.CertificateType,
                KeyStoreType = cp.KeystoreType,
                KeyStoreName = cp.KeystoreName,
                KeyStoreAuto = cp.KeystoreAuto,
                KeyStorePath = cp.KeystorePath,
                ProfileType = ProfileType.CERTIFICATE,
                OtaUri = cp.OtaUri,
            };
        }

        /// <summary>
        /// Parse
        /// <para>Extension method to parse the IRP Response FirmwareProfile object into a custom <see cref="Profile"/> object.</para>
        /// </summary>
        /// <param name="fp">IRP.Message.Response.FirmwareProfile object to parse from</param>
        /// <returns>parsed Profile object</returns>
        internal static Profile Parse(this FirmwareProfile fp)
        {
            // Every field of the returned profile keeps its default value.
            return new Profile
            {

            };
        }

        /// <summary>
        /// Parse
        /// <para>Extension method to parse the IRP Response ArchiveProfile object into a custom <see cref="Profile"/> object.</para>
        /// </summary>
        /// <param name="ap">IRP.Message.Response.ArchiveProfile object to parse from</param>
        /// <returns>parsed Profile object</returns>
        internal static Profile Parse(this ArchiveProfile ap)
        {
            // Every field of the returned profile keeps its default value.
            return new Profile
            {

            };
        }

        /// <summary>
        /// Parse
        /// <para>Extension method to parse the IRP Response User object into a custom <see cref="User"/> object.</para>
        /// </summary>
        /// <param name="user">IRP.Message.Response.User object to parse from</param>
        /// <returns>parsed User object</returns>
        internal static User Parse(this IRP.Message.Response.User user)
        {
            return new User()
            {
                Id = user.UserId,
                Name = user.Name,
                EmailAddress = user.Email,
                Upn = user.Upn,
                Organization = user.Organization,
                OrganizationUnit = user.OrgUnit,
                StateOrProvince = user.StateOrProvince,
                Locality = user.Locality,
                CountryCode = user.Country
            };
        }

        /// <summary>
        /// Parse
        /// <para>Extension method to parse the IRP Response Node object into a custom <see cref="Node"/> object.</para>
        /// </summary>
        /// <param name="node">IRP.Message.Response.Node object to parse from</param>
        /// <returns>parsed Node object</returns>
        internal static Node Parse(this IRP.Message.Response.Node node)
        {
            return new Node()
            {
                Id = node.NodeId,
                Name = node.Name,
                MacId = node.MacId,
                SerialNumber = node.SerialNo,
                Status = node.NodeStatus,
                Organization = node.Organization,
                OrganizationUnit = node.OrgUnit,
                StateOrProvince = node.StateOrProvince,
                CountryCode = node.Country,
                Attributes = node.Attributes?.Select(x => new Attribute { Name = x.Key, Value = x.Value }).ToList()
            };
        }
        #endregion

        #region Converting from CSR Response Objects into CSR Request Objects

        /// <summary>
        /// ParseForCreate
        /// <para>Extension method to parse the Responsive CSR <see cref="Node"/> object into CreateNode Request object.</para>
        /// </summary>
        /// <param name="node">CSR Node to parse</param>
        /// <returns>parsed CreateNode object</returns>
        internal static CreateNode ParseForCreate(this Node node)
        {
            return new CreateNode
            {
                NodeId = node.Id,
                Name = node.Name,
                MacId = node.MacId,
                SerialNo = node.SerialNumber,
                OrgUnit = node.OrganizationUnit,
                Organization = node.Organization,
                StateOrProvince = node.StateOrProvince,
                Country = node.CountryCode,
                Attributes = node.Attributes?.ToDictionary(x => x.Name, x => x.Value) ?? new Dictionary<string, string>()
            };
        }

        /// <summary>
        /// ParseForUpdate
        /// <para>Extension method to parse the Responsive CSR <see cref="Node"/> object into a UpdateNode Request object.</para>
        /// </summary>
        /// <param name="node">CSR Node to parse</param>
        /// <returns>parsed UpdateNode object</returns>
        internal static UpdateNode ParseForUpdate(this Node node)
        {
            return new UpdateNode
            {
                NodeId = node.Id,
                Name = node.Name,
                MacId = node.MacId,
                SerialNo = node.SerialNumber,
                OrgUnit = node.OrganizationUnit,
                Organization = node.Organization,
                StateOrProvince = node.StateOrProvince,
                Country = node.CountryCode,
                Attributes = node.Attributes?.ToDictionary(x => x.Name, x => x.Value) ?? new Dictionary<string, string>()
            };

        }
        #endregion

        #region Converting from CSR Response Objects into Xsd lib Objects
        /// <summary>
        /// The capability kind is not read from the reply; the caller supplies it in cap and only
        /// the token is copied.
        /// </summary>
        internal static EntityCapability Parse(this IRP.Message.Response.EntityCapability ec, EntityCapabilities cap)
        {
            return new EntityCapability
            {
                Token = ec.Token,
                Feature = cap,
            };
        }
        #endregion
    }
}
