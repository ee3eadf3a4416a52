/*
 * Numbers key store types from 1 with matching XmlEnum text; the internal V2 enum below starts its
 * XML text at "0" instead.
 */
using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
    public enum KeyStoreType
    {
        [XmlEnum("1")] FILE = 1,
        [XmlEnum("2")] SYSTEM_STORE = 2,
        [XmlEnum("3")] PKCS11 = 3,
        [XmlEnum("4")] MSCNG = 4,
        [XmlEnum("5")] TPM2 = 5
    }

    internal enum KeyStoreTypeV2
    {
        [XmlEnum("0")] kAOSStore,
        [XmlEnum("1")] kCSP
    }
}
