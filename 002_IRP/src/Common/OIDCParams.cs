/*
 * Carries OIDC client settings: the client id, the issuer and a list of additional issuers.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IRP.Common
{
    public class OIDCParams
    {
        public string ClientId;
        public string Issuer;
        public List<string> AdditionalIssuers;
    }
}
