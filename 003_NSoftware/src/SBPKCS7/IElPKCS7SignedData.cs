/*
 * Common contract for PKCS#7 signed-data objects, and the list of PKCS#7 content types. Each Get
 * method has a matching property of the same type, with ContentType readable and writable in both
 * forms.
 */
namespace SBPKCS7
{
    using SBCRLStorage;
    using SBCustomCertStorage;
    using SBOCSPStorage;
    using System;

    public interface IElPKCS7SignedDataCommon
    {
        byte[] GetContentType();
        void SetContentType(byte[] V);
        TElPKCS7Signer GetSigner(int Index);
        int GetSignerCount();
        TElMemoryCertStorage GetCertificates();
        TElMemoryCRLStorage GetCRLs();
        TElOCSPResponseStorage GetOCSPs();
        byte[] GetEncodedCertificates();
        byte[] GetEncodedCRLs();
        byte[] GetEnvelopedContentPrefix();
        byte[] GetEnvelopedContentPostfix();
        byte[] GetEnvelopedContentPrefixDER();
        /// <summary>
        /// The two flags choose separately whether the content and whether the certificates and
        /// CRLs are serialized.
        /// </summary>
        void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls);
        
        byte[] ContentType { get; set; }
        int SignerCount { get; }
        TElMemoryCertStorage Certificates { get; }
        TElMemoryCRLStorage CRLs { get; }
        TElOCSPResponseStorage OCSPs { get; }
        byte[] EncodedCertificates { get; }
        byte[] EncodedCRLs { get; }
        byte[] EnvelopedContentPrefix { get; }
        byte[] EnvelopedContentPostfix { get; }
        byte[] EnvelopedContentPrefixDER { get; }
    }

    public enum TSBPKCS7ContentType
    {
        ctData,
        ctSignedData,
        ctEnvelopedData,
        ctSignedAndEnvelopedData,
        ctDigestedData,
        ctEncryptedData,
        ctAuthenticatedData,
        ctCompressedData,
        ctTimestampedData,
        ctAuthEnvelopedData,
        /// <summary>
        /// ctUnknown is last, so it takes the value 10.
        /// </summary>
        ctUnknown
    }
}
