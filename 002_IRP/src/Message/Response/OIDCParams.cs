/*
 * Response carrying OIDC parameters: a client id written as Client_Id or ClientID according to
 * ItemType, the issuer, and additional issuers as repeated elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Common.Enumerator;
    using IRP.Common.Interface;
    using IRP.Infrastructure;
    using IRP.Message.Base;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class OIDCParams : Response
    {
        [XmlIgnore]
        public ClientIdChoice ItemType;
        [XmlChoiceIdentifier("ItemType")]
        [XmlElement(ElementName = "Client_Id")]
        [XmlElement(ElementName = "ClientID")]
        public string ClientId { get; set; }
        [XmlElement(ElementName = "Issuer")]
        public string Issuer { get; set; }
        [XmlElement(ElementName = "AdditionalIssuers")]
        public List<string> AdditionalIssuers { get; set; }
    }
}
