/*
 * Describes a user's identity and subject fields: id, name, UPN, email, and organization, region
 * and country details.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IRP.Common
{
    public class User
    {
        public string Id;
        public string Name;
        public string Upn;
        public string EmailAddress;
        public string Organization;
        public string OrganizationUnit;
        public string StateOrProvince;
        public string Locality;
        public string CountryCode;
    }
}
