/*
 * Response carrying a CA hierarchy's certificates: the hierarchy name, a list of Certificate
 * elements, and the intermediate certificate name and body. XmlSerializer finds the
 * ShouldSerialize methods by naming convention, so the two intermediate elements are written only
 * for protocol V1_2.
 */
using ProtocolVersion = IRP.Common.Enumerator.ProtocolVersion;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Infrastructure;
    using IRP.Message.Base;
    using Item = IRP.Common.Enumerator.ArchiveItemChoice;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class CACertificates : Response
    {
        [XmlElement(ElementName = "Hierarchy_Name")]
        public string HierarchyName { get; set; }
        [XmlElement(ElementName = "Int_Cert_Name")]
        public string IntCertName { get; set; }
        [XmlElement(ElementName = "Int_Certificate")]
        public string IntCertificate { get; set; }
        [XmlElement(ElementName = "Certificate")]
        public List<string> Certificate { get; set; }

        public bool ShouldSerializeIntCertName()
        {
            return Version == ProtocolVersion.V1_2;
        }

        public bool ShouldSerializeIntCertificate()
        {
            return Version == ProtocolVersion.V1_2;
        }
    }
}
