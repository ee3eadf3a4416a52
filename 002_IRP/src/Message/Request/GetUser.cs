/*
 * Looks up a user by UserId. Version picks UserID for V1_2 and User_Id otherwise as the element
 * name. Execute sends the XML, encoded as UTF-8, with the short timeout and returns a User
 * response.
 */
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using System;
using System.Text;
using System.Xml.Serialization;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName="Message",Namespace="")]
    public class GetUser:Request<Response.User>,IRequestProcessor<Response.User>
    {
        [XmlElement("User_Id")]
        [XmlElement("UserID")]
        [XmlChoiceIdentifier("UserItemType")]
        public string UserId { get; set; }

        [XmlIgnore]
        public UserIdChoice UserItemType
        {
            get
            {
                return Version == ProtocolVersion.V1_2 ? UserIdChoice.UserID : UserIdChoice.User_Id;
            }
            // The setter ignores its input, so the element name is always recomputed from Version.
            set
            { }
        }

        public GetUser():base(MessageTypes.Default.GetUser)
        {
        }

        public Response.User Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetUser>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }
    }
}
