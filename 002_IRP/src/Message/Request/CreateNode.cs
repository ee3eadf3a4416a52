/*
 * Builds the request that registers a node (its id, naming fields, device identifiers and
 * free-form attributes), serializes itself to XML and sends it over an ITcp client, returning an
 * Acknowledgement. Version decides which node-id element name is written, and protocol V1_2 is
 * refused before anything is sent. Attributes is the real store, and XmlSpecifications is the view
 * of it that the serializer reads and writes.
 */
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using IRP.Net;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;



namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message",Namespace="")]
    public class CreateNode:Request<Acknowledgement>,IRequestProcessor<Acknowledgement>
    {
        
        /// <summary>
        /// XmlSerializer writes this value under whichever name NidType returns: NodeId for V1_2
        /// and Node_Id for every other version.
        /// </summary>
        [XmlElement("Node_Id")]
        [XmlElement("NodeId")]
        [XmlChoiceIdentifier("NidType")]
        public string NodeId { get; set; }

        [XmlElement("Node_Name")]
        public string Name { get; set; }

        [XmlElement("Mac_Id")]
        public string MacId { get; set; }

        [XmlElement("Serial_No")]
        public string SerialNo { get; set; }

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

        [XmlIgnore]
        public Dictionary<string, string> Attributes { get; set; }

        [XmlElement("Attributes")]
        public XmlExtension<string> XmlSpecifications
        {
            get
            {
                // Returning null when there is no dictionary makes the serializer leave the
                // Attributes element out. The lambda reads Attributes when the XML is written
                // rather than taking a copy now.
                return Attributes == null ? null : new XmlExtension<string>(() => Attributes);
            }
            set
            {
                // The dictionary is created only if it is missing, so entries already present are
                // kept and the incoming ones are added to them.
                Attributes = Attributes ?? new Dictionary<string, string>();
                XmlKeyValueListHelper.CopyTo(value, Attributes);
            }
        }

        [XmlIgnore]
        public NodeIdChoice NidType
        {
            get
            {
                return Version == ProtocolVersion.V1_2 ? NodeIdChoice.NodeId : NodeIdChoice.Node_Id;
            }

            // The empty setter drops whatever the serializer assigns on read, so the choice is
            // always recomputed from Version.
            set
            { }
        }

        public Acknowledgement Execute(ITcp client)
        {
            // This check runs before serialization, so a V1_2 request fails with
            // InvalidOperationException before any bytes reach the client.
            if(Version == ProtocolVersion.V1_2)
                throw new InvalidOperationException("Operation not supported");

            var serializer = new MessageSerializer<CreateNode>();
            var requestXml = serializer.Serialize(this);
            // ASCIIEncoding.UTF8 resolves to the inherited Encoding.UTF8, so the payload is UTF-8,
            // not ASCII.
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }

        public CreateNode():base(MessageTypes.Default.CreateNode)
        {
        }

        /// <summary>
        /// Lets a derived request reuse these fields under its own message type.
        /// </summary>
        protected CreateNode(string messageType=""):base(messageType)
        {
        }

    }
}
