/*
 * Returns certificate profiles. For V1_2 it sends no profile request: it fetches the hierarchy and
 * turns each colon-separated CertTypes entry into a CertificateProfile. For other versions it
 * serializes itself with ProfileType and ProfileName and sends that with the short timeout.
 */
using IRP.Common;
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName="Message",Namespace="")]
    public class GetProfiles:Request<Response.Profiles>,IRequestProcessor<Response.Profiles>
    {
        [XmlElement("Profile_Type")]
        public ProfileType ProfileType { get; set; }

        [XmlElement("Profile_Name")]
        public string ProfileName { get; set; }

        public GetProfiles():base(MessageTypes.Default.GetProfiles)
        {
        }


        public Response.Profiles Execute(IRP.Net.ITcp client)
        {
            if(Version == ProtocolVersion.V1_2)
            {
                var getHierarchy = new GetHierarchy();
                var hierarchyRequest = getHierarchy.Execute(client);
                var certProfile = new List<CertificateProfile>();

                foreach(var hierarchy in hierarchyRequest.CertTypes)
                {
                    // Each entry is read as type:years:keystore. An entry with fewer than three
                    // parts throws IndexOutOfRangeException below.
                    var certDetail = hierarchy.Split(':');

                    // The TryParse results are not checked, so an unrecognised name leaves the
                    // enum at its default value, and that default is what the EnumMapping lookups
                    // receive.
                    Enum.TryParse(certDetail[0], out CertificateTypeV2 certType);
                    Enum.TryParse(certDetail[2], out KeyStoreTypeV2 keystoreType);

                    // The hash and key algorithms are fixed. Validity is the year count times 365,
                    // so "2" gives 730 days, and a non-numeric count makes Convert.ToInt32 throw
                    // FormatException. ProfileName takes the raw type text.
                    var profile = new CertificateProfile()
                    {
                        HashAlgorithm = HashAlgorithm.SHA256,
                        KeyAlgorithm = KeyAlgorithm.RSA2048,
                        HierarchyName=hierarchyRequest.HierarchyName,
                        ValidityDays=Convert.ToInt32(certDetail[1])*365,
                        ProfileName=certDetail[0],
                        RenewalThreshold=hierarchyRequest.RenewalDays,
                        ValidationThreshold=hierarchyRequest.ValidationFrequency,
                        AllowRevocation= hierarchyRequest.UserRevocation,
                        CertificateType=(CertificateType) EnumMapping.ToCertType[certType],
                        KeystoreType = (KeyStoreType)EnumMapping.ToKeyStoreType[keystoreType],
                        KeystoreName = keystoreType.ToString()

                    };

                    certProfile.Add(profile);
                }

                // Only CertProfiles is filled in on the returned Profiles.
                return new Profiles()
                {
                    CertProfiles = certProfile
                };
            }

            var serializer = new MessageSerializer<GetProfiles>();
            {
                var requestXml = serializer.Serialize(this);
                {
                    var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);
                    return Execute(client, requestPayload, TimeSpan.FromSeconds(Constants.SHORT_TIMEOUT));
                }
            }

        }
    }
}
