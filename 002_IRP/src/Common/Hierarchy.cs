/*
 * Describes a CA hierarchy: its name, its CRL and AIA (OCSP and CA certificate) URIs, contact
 * details and the list of its CA certificates.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace IRP.Common
{
    public class Hierarchy
    {
        public string Name;
        public string CrlDpUri;
        public string AiaOcspUri;
        public string AiaCaCrtUri;
        public string ContactName;
        public string ContactEmail;
        public string ContactPhone;

        public List<X509Certificate2> CaCertificates;
    }
}
