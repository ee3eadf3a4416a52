/*
 * Lists protocol versions; V1_3 and V1_3_Short both write "1.3" in XML but keep distinct integer
 * values, 16 and 256.
 */
using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
    public enum ProtocolVersion
    {
        [XmlEnum(Name = "1.2")]
        V1_2 = 1,

        [XmlEnum(Name = "1.3")]
        V1_3 = 16,

        [XmlEnum(Name = "1.3")]
        V1_3_Short = 256
    }
}
