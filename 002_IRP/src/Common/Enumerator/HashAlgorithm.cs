/*
 * Numbers hash algorithms from 1, so each XmlEnum text equals its integer value; no member holds
 * 0.
 */
using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
    public enum HashAlgorithm
    {
        [XmlEnum("1")] SHA256 = 1,
        [XmlEnum("2")] SHA384 = 2,
        [XmlEnum("3")] SHA512 = 3,
        [XmlEnum("4")] SHA3_224 = 4,
        [XmlEnum("5")] SHA3_256 = 5,
        [XmlEnum("6")] SHA3_384 = 6,
        [XmlEnum("7")] SHA3_512 = 7,
        [XmlEnum("8")] SHAKE_128 = 8,
        [XmlEnum("9")] SHAKE_256 = 9,
    }
}
