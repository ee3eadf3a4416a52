/*
 * Numbers key algorithms 1 to 10 with matching XmlEnum text; the RSA, DSA and ECC sizes each take
 * a contiguous range.
 */
using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
    public enum KeyAlgorithm
    {
        [XmlEnum("1")] RSA2048 = 1,
        [XmlEnum("2")] RSA3072 = 2,
        [XmlEnum("3")] RSA4096 = 3,
        [XmlEnum("4")] DSA2048 = 4,
        [XmlEnum("5")] DSA3072 = 5,
        [XmlEnum("6")] DSA4096 = 6,
        [XmlEnum("7")] ECCP224 = 7,
        [XmlEnum("8")] ECCP256 = 8,
        [XmlEnum("9")] ECCP384 = 9,
        [XmlEnum("10")] ECCP521 = 10,
    }
}
