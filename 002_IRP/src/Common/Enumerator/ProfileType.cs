using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
    /// <summary>
    /// Lists profile kinds written as XmlEnum ordinals; Parse on a certificate profile sets
    /// CERTIFICATE.
    /// </summary>
    public enum ProfileType
    {
        [XmlEnum("0")] UNKNOWN,
        [XmlEnum("1")] CERTIFICATE,
        [XmlEnum("2")] FIRMWARE,
        [XmlEnum("3")] ARCHIVE
    }
}
