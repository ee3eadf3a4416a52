/*
 * Lists certificate status values; XmlEnum makes XmlSerializer write each as its ordinal, so
 * UNKNOWN is written as "0".
 */
using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
    public enum CertificateStatus
    {
        [XmlEnum("0")] UNKNOWN,
        [XmlEnum("1")] ISSUED,
        [XmlEnum("2")] RETRIEVED,
        [XmlEnum("3")] REVOKED,
        [XmlEnum("4")] EXPIRED,
        [XmlEnum("5")] REQUESTED
    }
}
