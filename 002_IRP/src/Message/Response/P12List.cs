/*
 * Response listing PKCS#12 archives in one of two shapes, depending on protocol version. V1_2
 * writes only PKCS12_Name strings; every other version writes only full KeyArchive entries as
 * Pkcs12 elements.
 */
using ProtocolVersion = IRP.Common.Enumerator.ProtocolVersion;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Common.Enumerator;
    using IRP.Common.Interface;
    using IRP.Infrastructure;
    using IRP.Message.Base;
    using Item = IRP.Common.Enumerator.ArchiveItemChoice;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class P12List : Response
    {
        [XmlElement(ElementName = "Pkcs12")]
        public List<KeyArchive> KeyArchiveList { get; set; }
        [XmlElement(ElementName = "PKCS12_Name")]
        public List<string> Pkcs12List { get; set; }

        public P12List()
        {
            // Both lists start empty, so the shape not in use serializes nothing and callers can
            // add items without a null check.
            KeyArchiveList = new List<KeyArchive>();
            Pkcs12List = new List<string>();
        }

        public bool ShouldSerializeKeyArchiveList()
        {
            return Version != ProtocolVersion.V1_2;
        }

        public bool ShouldSerializePkcs12List()
        {
            return Version == ProtocolVersion.V1_2;
        }
    }
}
