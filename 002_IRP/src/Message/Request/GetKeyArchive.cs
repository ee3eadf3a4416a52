/*
 * Requests a key archive, and through the GetPKCS12 subclass also a PKCS#12 file, with both
 * sharing one field layout whose element names depend on MessageType and Version. Three choice
 * properties give XmlSerializer the element name for the archive name, the passphrase and the
 * creation time. ShouldSerializePassphrase drops the passphrase for any message type other than
 * GetKeyArchive. Execute serializes the request, encodes it as UTF-8 and sends it with the long
 * timeout.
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
    [XmlRoot(ElementName = "Message",Namespace="")]
    public class GetKeyArchive : Request<KeyArchive>, IRequestProcessor<KeyArchive>
    {   
        /// <summary>
        /// Only one of these three names is written: the one ArchiveNameType returns.
        /// </summary>
        [XmlChoiceIdentifier("ArchiveNameType")]
        [XmlElement("Archive_Name")]
        [XmlElement("PKCS12_Name")]
        [XmlElement("Pkcs12_Name")]        
        public string ArchiveName
        {
            get;set;
        }

        [XmlChoiceIdentifier("PasswordItemType")]
        [XmlElement("Passphrase")]
        [XmlElement("Password")]        
        public string Passphrase
        {
            get;set;
        }

        [XmlIgnore]
        public DateTime CreationTime { get; set; }
        [XmlChoiceIdentifier("CreatedItemType")]
        [XmlElement(ElementName = "Created")]
        [XmlElement(ElementName = "Creation_Time")]
        public string Creation_Time_Ele
        {
            get
            {
                
                // The value is written as stored, with no conversion to UTC, and the Z is literal
                // text.
                return CreationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

            }
            set
            {
                CreationTime = DateTime.Parse(value);
            }
        }

        [XmlIgnore]
        public ArchiveNameItemChoice ArchiveNameType
        {
            get
            {
                // There are four outcomes. GetKeyArchive with V1_2 gives PKCS12_Name, and
                // GetKeyArchive with any other version gives Archive_Name. Any other message type
                // gives PKCS12_Name for V1_2 and Pkcs12_Name otherwise.
                return MessageType == MessageTypes.Default.GetKeyArchive
                                        ? Version == ProtocolVersion.V1_2
                                                        ? ArchiveNameItemChoice.PKCS12_Name 
                                                        : ArchiveNameItemChoice.Archive_Name
                                        : Version == ProtocolVersion.V1_2 
                                                        ? ArchiveNameItemChoice.PKCS12_Name
                                                        : ArchiveNameItemChoice.Pkcs12_Name;
            }
            set
            { }
        }

        [XmlIgnore]
        public CreationTimeChoice CreatedItemType
        {
            get
            {
                return Version == ProtocolVersion.V1_2 ? CreationTimeChoice.Created : CreationTimeChoice.Creation_Time;
            }
            set
            { }
        }

        [XmlIgnore]
        public CredentialIdChoice PasswordItemType
        {
            get
            {
                // V1_2 names the element Password, and all other versions name it Passphrase.
                return Version == ProtocolVersion.V1_2 ? CredentialIdChoice.Password : CredentialIdChoice.Passphrase;
            }
            set
            { }
        }

        /// <summary>
        /// XmlSerializer calls this method because of its name. Returning false for other message
        /// types, such as GetPKCS12, leaves the passphrase out even when Passphrase is set.
        /// </summary>
        public bool ShouldSerializePassphrase()
        {
            return MessageType == MessageTypes.Default.GetKeyArchive;
        }

        public GetKeyArchive():base(MessageTypes.Default.GetKeyArchive)
        {
        }

        /// <summary>
        /// GetPKCS12 uses this constructor to run the same fields under its own message type.
        /// </summary>
        protected GetKeyArchive(string messageType = "") : base(messageType)
        {
        }

        public KeyArchive Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetKeyArchive>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.LONG_TIMEOUT));
        }
    }


}
