/*
 * Lists node status values whose XmlEnum text is the ordinal, so INACTIVE is written as "0".
 */
using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
    public enum NodeStatus
    {
        [XmlEnum("0")] INACTIVE,
        [XmlEnum("1")] ALLOWED,
        [XmlEnum("2")] PROVISIONED,
        [XmlEnum("3")] BLOCKED,
        [XmlEnum("4")] DEACTIVATED
    }
}
