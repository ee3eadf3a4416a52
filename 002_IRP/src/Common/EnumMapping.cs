/*
 * Static lookup tables that translate the V2 certificate-type and key-store enums into the current
 * enums. Because they are non-generic Hashtables, a lookup returns object and needs a cast, and a
 * missing key gives null instead of throwing.
 */
using System.Collections;
using IRP.Common.Enumerator;

namespace IRP.Common
{
    class EnumMapping
    {
        public EnumMapping()
        {
        }

        /// <summary>
        /// Several V2 values collapse to one result: both kALL and kSMIME map to SMIMEDUAL, so the
        /// table cannot be inverted without losing information.
        /// </summary>
        public static Hashtable ToCertType = new Hashtable()
        {
            {CertificateTypeV2.kUnknown, CertificateType.UNKNOWN },
            {CertificateTypeV2.kALL, CertificateType.SMIMEDUAL },
            {CertificateTypeV2.kCLIENTAUTH, CertificateType.TLSCLIENTAUTH },
            {CertificateTypeV2.kEndEntityServer, CertificateType.TLSSERVERAUTH },
            {CertificateTypeV2.kSMIMESIGN, CertificateType.SMIMESIGNING},
            {CertificateTypeV2.kSMIMEENC, CertificateType.SMIMEENCRYPTION},
            {CertificateTypeV2.kSMIME, CertificateType.SMIMEDUAL},
            {CertificateTypeV2.kSCARDAUTH, CertificateType.SCARDAUTH},
            {CertificateTypeV2.kCodeSign, CertificateType.CODESIGNING},
            {CertificateTypeV2.kDocSign, CertificateType.DOCSIGNING},
            {CertificateTypeV2.kDeviceAuth, CertificateType.DEVICEAUTH},
            {CertificateTypeV2.kOCSPSign, CertificateType.OCSPSIGNING},
            {CertificateTypeV2.kVMC, CertificateType.VMC },
            {CertificateTypeV2.kTimeStamp, CertificateType.TIMESTAMPING}
        };

        /// <summary>
        /// Only two key-store values are covered; any other V2 key-store value looks up to null.
        /// </summary>
        public static Hashtable ToKeyStoreType = new Hashtable()
        {
            {KeyStoreTypeV2.kAOSStore, KeyStoreType.SYSTEM_STORE },
            {KeyStoreTypeV2.kCSP, KeyStoreType.MSCNG}
        };
    }
}
