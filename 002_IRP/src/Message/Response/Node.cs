/*
 * Response describing a node: identifiers, subject-style fields such as organization and country,
 * and its status. Free-form attributes are kept in the Attributes dictionary and reach the XML
 * through XmlSpecifications, an XmlExtension wrapper. NidType chooses the spelling of the node id
 * element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IRP.Message.Response
{

    using IRP.Common.Enumerator;
    using IRP.Common.Extension;
    using IRP.Common.Interface;
    using IRP.Infrastructure;
    using IRP.Message.Base;
    using Item = IRP.Common.Enumerator.ArchiveItemChoice;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class Node : Response
    {
        [XmlChoiceIdentifier("NidType")]
        [XmlElement(ElementName = "Node_Id")]
        [XmlElement(ElementName = "NodeId")]
        public string NodeId { get; set; }
        [XmlElement(ElementName = "Node_Name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "Mac_Id")]
        public string MacId { get; set; }
        [XmlElement(ElementName = "Serial_No")]
        public string SerialNo { get; set; }
        [XmlElement(ElementName = "Organization_Unit")]
        public string OrgUnit { get; set; }
        [XmlElement(ElementName = "Organization")]
        public string Organization { get; set; }
        [XmlElement(ElementName = "Locality")]
        public string Locality { get; set; }
        [XmlElement(ElementName = "StateOrProvince")]
        public string StateOrProvince { get; set; }
        [XmlElement(ElementName = "Country_Code")]
        public string Country { get; set; }
        [XmlElement(ElementName = "Node_Status")]
        public NodeStatus NodeStatus { get; set; }
        [XmlIgnore]
        public Dictionary<string, string> Attributes { get; set; }
        [XmlElement(ElementName = "Attributes")]
        public XmlExtension<string> XmlSpecifications
        {
            get
            {
                // A null dictionary writes no Attributes element. Otherwise the wrapper receives a
                // delegate that returns the current dictionary.
                return Attributes == null ? null : new XmlExtension<string>(() => Attributes);
            }
            set
            {
                // Incoming entries are merged into the existing dictionary, which is created first
                // if it is null, rather than replacing it.
                var dict = Attributes ?? new Dictionary<string, string>();
                Attributes = dict;
                value.CopyTo(dict);
            }
        }

        [XmlIgnore]
        public NodeIdChoice NidType;
    }
}
