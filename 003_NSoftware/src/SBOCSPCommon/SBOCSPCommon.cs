/*
 * OCSP delegates: a status lookup that receives issuer hashes and a serial and returns status,
 * reason and three times through ref parameters, a certificate-needed hook, and a
 * signature-validation hook.
 */
using System;
using SBX509;
using SBCustomCertStorage;

namespace SBOCSPCommon
{
    public delegate void TSBCertificateOCSPCheckEvent(object Sender, byte[] HashAlgOID, byte[] IssuerNameHash,
        byte[] IssuerKeyHash, byte[] CertificateSerial, ref short CertStatus, ref int Reason, ref DateTime RevocationTime,
        ref DateTime ThisUpdate, ref DateTime NextUpdate);
    public delegate void TSBOCSPCertificateNeededEvent(object Sender, ref TElX509Certificate Certificate);
    public delegate void TSBOCSPSignatureValidateEvent(object Sender, ref bool Valid);
}
