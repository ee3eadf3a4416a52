/*
 * Holds the reply to a user lookup: identity, naming and address fields plus a repeatable Contact
 * list. The id may arrive as User_Id or UserID, and UidType uses Version to tell the serializer
 * which name to write.
 */
using IRP.Common.Enumerator;
using IRP.Infrastructure;
using IRP.Message.Base;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    [XmlRoot(ElementName="Message",Namespace="")]
    public class User:Base.Response
    {
        [XmlElement("User_Id")]
        [XmlElement("UserID")]
        [XmlChoiceIdentifier("UidType")]
        public string UserId { get; set; }

        [XmlElement("Upn")]
        public string Upn { get; set; }

        [XmlElement("Sip_Uri")]
        public string SipUri { get; set; }

        [XmlElement("Common_Name")]
        public string Name { get; set; }

        [XmlElement("Email_Address")]
        public string Email { get; set; }

        [XmlElement("Organization_Unit")]
        public string OrgUnit { get; set; }

        [XmlElement("Organization")]
        public string Organization { get; set; }

        [XmlElement("Locality")]
        public string Locality { get; set; }

        [XmlElement("StateOrProvince")]
        public string StateOrProvince { get; set; }

        [XmlElement("Country_Code")]
        public string Country { get; set; }

        [XmlElement("Address")]
        public string Address { get; set; }

        [XmlElement("Timezone")]
        public string Timezone { get; set; }

        /// <summary>
        /// Each Contact element in the message becomes one list entry, and there is no wrapping
        /// element around them.
        /// </summary>
        [XmlElement("Contact")]
        public List<string> Contact { get; set; }

        [XmlIgnore]
        public UserIdChoice UidType
        {
            get
            {
                return Version == ProtocolVersion.V1_2 ? UserIdChoice.UserID : UserIdChoice.User_Id;
            }

            // Because the value read is ignored, the element name seen on input is not kept, but
            // UserId is filled from either spelling.
            set
            { }
        }
    }

}
