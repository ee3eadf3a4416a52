/*
 * Response listing certificate, firmware and archive profiles, each as repeated elements directly
 * under Message. The lists start out null, and a null list writes no elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Common.Enumerator;
    using IRP.Common.Interface;
    using IRP.Infrastructure;
    using IRP.Message.Base;
    using Item = Common.Enumerator.ArchiveItemChoice;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class Profiles : Response
    {
        [XmlElement(ElementName = "Certificate_Profile")]
        public List<CertificateProfile> CertProfiles { get; set; }
        [XmlElement(ElementName = "Firmware_Profile")]
        public List<FirmwareProfile> FirmwareProfiles { get; set; }
        [XmlElement(ElementName = "Archive_Profile")]
        public List<ArchiveProfile> ArchiveProfiles { get; set; }
    }
}
