/*
 * Request that uploads a key archive as bytes, with a name, a creation time and a passphrase. The
 * passphrase is written only for the PutKeyArchive message type. Element names depend on both the
 * protocol version and MessageType. Subclasses that pass another message type to the protected
 * constructor therefore reuse these members but change the wire names. Execute serializes the
 * object and sends it with the long timeout.
 */
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using IRP.Net;
using System;
using System.Text;
using System.Xml.Serialization;
using Enum = IRP.Common.Enumerator;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class PutKeyArchive : Request<Acknowledgement>, IRequestProcessor<Acknowledgement>
    {
        /// <summary>
        /// Three spellings are possible, and ArchiveNameType decides which one is written.
        /// </summary>
        [XmlChoiceIdentifier("ArchiveNameType")]
        [XmlElement(ElementName = "PKCS12_Name", Type = typeof(string))]
        [XmlElement(ElementName = "Pkcs12_Name", Type = typeof(string))]
        [XmlElement(ElementName = "Archive_Name", Type = typeof(string))]
        public string ArchiveName { get; set; }

        /// <summary>
        /// Written as Password under V1_2 and as Passphrase otherwise, and left out entirely unless
        /// ShouldSerializePassphrase returns true.
        /// </summary>
        [XmlChoiceIdentifier("PasswordItemType")]
        [XmlElement(ElementName = "Password", Type = typeof(string))]
        [XmlElement(ElementName = "Passphrase", Type = typeof(string))]
        public string Passphrase { get; set; }

        [XmlIgnore]
        public DateTime CreationTime { get; set; }

        [XmlChoiceIdentifier("CreatedItemType")]
        [XmlElement(ElementName = "Created", Type = typeof(string))]
        [XmlElement(ElementName = "Creation_Time", Type = typeof(string))]
        public string Creation_Time_Ele
        {
            get => CreationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            set => CreationTime = DateTime.Parse(value);
        }

        [XmlIgnore]
        public Enum.ArchiveNameItemChoice ArchiveNameType
        {
            get
            {
                // For the GetKeyArchive message type the name is PKCS12_Name under V1_2 and
                // Archive_Name otherwise. Any other message type gets PKCS12_Name or Pkcs12_Name.
                if (MessageType == MessageTypes.Default.GetKeyArchive)
                {
                    return Version == Enum.ProtocolVersion.V1_2 ? Enum.ArchiveNameItemChoice.PKCS12_Name : Enum.ArchiveNameItemChoice.Archive_Name;
                }
                else
                {
                    return Version == Enum.ProtocolVersion.V1_2 ? Enum.ArchiveNameItemChoice.PKCS12_Name : Enum.ArchiveNameItemChoice.Pkcs12_Name;
                }
            }
            set { }
        }

        [XmlIgnore]
        public Enum.CreationTimeChoice CreatedItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.CreationTimeChoice.Created : Enum.CreationTimeChoice.Creation_Time; set { } }

        [XmlIgnore]
        public Enum.CredentialIdChoice PasswordItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.CredentialIdChoice.Password : Enum.CredentialIdChoice.Passphrase; set { } }

        [XmlIgnore]
        public Enum.ArchiveItemChoice ArchiveType
        {
            get
            {
                // GetKeyArchive selects KeyArchive or Key_Archive, and every other message type
                // selects PKCS12 or Pkcs12. In each pair V1_2 takes the first name.
                if (MessageType == MessageTypes.Default.GetKeyArchive)
                {
                    return Version == Enum.ProtocolVersion.V1_2 ? Enum.ArchiveItemChoice.KeyArchive : Enum.ArchiveItemChoice.Key_Archive;
                }
                else
                {
                    return Version == Enum.ProtocolVersion.V1_2 ? Enum.ArchiveItemChoice.PKCS12 : Enum.ArchiveItemChoice.Pkcs12;
                }
            }
            set { }
        }

        /// <summary>
        /// XmlSerializer writes the byte array as base64 text under whichever of the four names
        /// ArchiveType returns.
        /// </summary>
        [XmlChoiceIdentifier("ArchiveType")]
        [XmlElement(ElementName = "PKCS12", Type = typeof(byte[]))]
        [XmlElement(ElementName = "Pkcs12", Type = typeof(byte[]))]
        [XmlElement(ElementName = "KeyArchive", Type = typeof(byte[]))]
        [XmlElement(ElementName = "Key_Archive", Type = typeof(byte[]))]
        public byte[] Archive { get; set; }

        /// <summary>
        /// XmlSerializer calls a ShouldSerialize method named after a property before writing that
        /// property. Returning false for any message type other than PutKeyArchive omits the
        /// passphrase element.
        /// </summary>
        public bool ShouldSerializePassphrase()
        {
            return MessageType == MessageTypes.Default.PutKeyArchive;
        }

        public PutKeyArchive() : base(MessageTypes.Default.PutKeyArchive)
        {
        }

        /// <summary>
        /// Lets subclasses supply their own message type, which then drives ArchiveNameType,
        /// ArchiveType and ShouldSerializePassphrase.
        /// </summary>
        protected PutKeyArchive(string messageType = "") : base(messageType)
        {
        }

        /// <summary>
        /// Execute the Request type and return the response
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public new Acknowledgement Execute(ITcp client)
        {
            MessageSerializer<PutKeyArchive> messageSerializer = new MessageSerializer<PutKeyArchive>();
            string request = messageSerializer.Serialize(this);
            byte[] req = Encoding.UTF8.GetBytes(request);
            // Archive uploads wait up to LONG_TIMEOUT.
            return Execute(client, req, TimeSpan.FromSeconds(Common.Constants.LONG_TIMEOUT));

        }
    }
}
