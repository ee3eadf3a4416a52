/*
 * User credential request that sends a user ID, credential and domain and returns the server's
 * Acknowledgement. Under V1_2 the elements are UserID and Password, otherwise User_Id and
 * Credential, while Domain keeps one name. Execute serializes the object and sends it with the
 * long timeout.
 */
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using IRP.Net;
using System;
using System.Xml.Serialization;
using Enum = IRP.Common.Enumerator;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class UPA : Request<Acknowledgement>, IRequestProcessor<Acknowledgement>
    {
        /// <summary>
        /// The element name comes from UserItemType, which depends only on Version.
        /// </summary>
        [XmlChoiceIdentifier("UserItemType")]
        [XmlElement(ElementName = "UserID", Type = typeof(string))]
        [XmlElement(ElementName = "User_Id", Type = typeof(string))]
        public string UserId { get; set; }

        [XmlChoiceIdentifier("CredItemType")]
        [XmlElement(ElementName = "Credential", Type = typeof(string))]
        [XmlElement(ElementName = "Password", Type = typeof(string))]
        public string Credential { get; set; }

        [XmlElement(ElementName = "Domain", Type = typeof(string))]
        public string Domain { get; set; }

        [XmlIgnore]
        public Enum.UserIdChoice UserItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.UserIdChoice.UserID : Enum.UserIdChoice.User_Id; set { } }

        /// <summary>
        /// Password under V1_2 and Credential otherwise. The empty setter means any value set
        /// during deserialization is dropped.
        /// </summary>
        [XmlIgnore]
        public Enum.CredentialIdChoice CredItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.CredentialIdChoice.Password : Enum.CredentialIdChoice.Credential; set { } }

        public UPA() : base(MessageTypes.Default.Upa)
        {
        }

        /// <summary>
        /// Execute the Request type and return the response
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public new Acknowledgement Execute(ITcp client)
        {
            MessageSerializer<UPA> messageSerializer = new MessageSerializer<UPA>();
            string request = messageSerializer.Serialize(this);
            byte[] req = System.Text.Encoding.UTF8.GetBytes(request);
            // This request waits up to LONG_TIMEOUT instead of the default SHORT_TIMEOUT.
            return Execute(client, req, TimeSpan.FromSeconds(Common.Constants.LONG_TIMEOUT));

        }
    }
}
