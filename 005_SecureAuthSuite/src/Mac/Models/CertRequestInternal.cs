/*
 * Builds, signs and encodes a PKCS#10 certificate request on top of the library's certificate
 * request class. Generate picks the signature and public key algorithm identifiers. It then either
 * creates and generates new key material for the requested algorithm, or checks that the existing
 * key fits that algorithm, and calls WriteCertificateRequest. That method encodes the request info
 * (version, subject name, subject public key info and attributes), signs those exact bytes with
 * Sign, and wraps the info, signature algorithm and signature into one ASN.1 SEQUENCE. The private
 * fields carry the identifiers, key and signature between these steps, so the Write and Sign
 * methods depend on Generate having set them first.
 */
using System;
using System.Security.Cryptography.X509Certificates;

using SBAlgorithmIdentifier;
using SBASN1Tree;
using SBBaseClasses;
using SBCustomCrypto;
using SBPKCS10;
using SBPublicKeyCrypto;

using Secure.Auth.Suite.Mac.Extensions;

using StringBuilder = System.Text.StringBuilder;

namespace Secure.Auth.Suite.Mac.Models
{
    /// <summary>
    /// Adds request generation and encoding over the library's request class. Once Generate has
    /// copied them, the algorithm identifiers and key are read from the private fields below rather
    /// than from the base properties.
    /// </summary>
    internal class CertRequestInternal : TElCertificateRequest
    {
        #region Constants

        /// <summary>
        /// Universal ASN.1 tag for IA5String; WriteName gives it to the email attribute.
        /// </summary>
        private const byte Asn1Ia5StringTag = 22;
        /// <summary>
        /// Universal ASN.1 tag for UTF8String; WriteName gives it to every attribute other than
        /// email.
        /// </summary>
        private const byte Asn1Utf8StringTag = 12;

        #endregion

        #region Fields

        /// <summary>
        /// Raw signature bytes set by Sign inside WriteCertificateRequest and read afterwards by
        /// WriteSignature, so they are only meaningful once Sign has run.
        /// </summary>
        private byte[] signatureValue;
        private byte[] reservedData;
        private short savedOptions;
        /// <summary>
        /// Working copies of the base identifiers and key, taken at the start of Generate; Sign and
        /// the Write methods read these fields.
        /// </summary>
        private TElAlgorithmIdentifier signatureAlgorithmId;
        private TElAlgorithmIdentifier publicKeyAlgorithmId;
        private TElPublicKeyMaterial keyMaterial;

        #endregion

        #region Properties

        private short RequestOptions
        {
            get => Options;
            set => Options = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Produces a signed request from a public key algorithm code, a key size in Bits and a
        /// signature algorithm code. When PreserveKeyMaterial is false, a new key of the matching
        /// class is created and generated. When it is true, the current key must exist, hold its
        /// secret part and be of the class the code requires, otherwise EElCertificateRequestError
        /// is thrown.
        /// </summary>
        public void Generate(int PublicKeyAlgorithm, int Bits, int SignatureAlgorithm)
        {
            signatureAlgorithmId = SignatureAlgorithmIdentifier;
            publicKeyAlgorithmId = PublicKeyAlgorithmIdentifier;
            keyMaterial = KeyMaterial;
            // Captured here and used below to choose between generating a new key and reusing and
            // checking the current one.
            var preserveKeyMaterial = PreserveKeyMaterial;
            reservedData = new byte[0];
            savedOptions = Options;
            // The license check runs before any key work; a set license key without the needed
            // package aborts with EElLicenseError.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
                throw new EElLicenseError(
                    "Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            // Declared outside the try so the finally block releases it whether encoding succeeds
            // or throws.
            byte[] requestData = null;
            try
            {
                TElPublicKeyMaterial clonedKeyMaterial;
                // Old identifiers are freed before being replaced by ones built from the requested
                // codes.
                if (signatureAlgorithmId != null)
                {
                    signatureAlgorithmId.FreeAndNil();
                }

                if (publicKeyAlgorithmId != null)
                {
                    publicKeyAlgorithmId.FreeAndNil();
                }

                // For DSA the signature code may be changed by AdjustDSASignatureAlgorithm
                // according to Bits, so the signature identifier below is built from the adjusted
                // value.
                if (PublicKeyAlgorithm == SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA)
                    SignatureAlgorithm = AdjustDSASignatureAlgorithm(Bits, SignatureAlgorithm);
                signatureAlgorithmId = TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithm);
                publicKeyAlgorithmId = TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);
                // New-key path: the current key is freed, a key object of the class selected by
                // PublicKeyAlgorithm is created, and that key is generated with Bits at the end of
                // this branch.
                if (!preserveKeyMaterial)
                {
                    if (keyMaterial != null)
                    {
                        keyMaterial.FreeAndNil();
                    }

                    // RSA encryption and code 11 both produce RSA key material.
                    if (PublicKeyAlgorithm == SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION || PublicKeyAlgorithm == 11)
                    {
                        keyMaterial = new TElRSAKeyMaterial();
                    }
                    else
                        switch (PublicKeyAlgorithm)
                        {
                            case SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA:
                                keyMaterial = new TElDSAKeyMaterial();
                                break;
                            // Code 21 selects EC key material, with the curve chosen from Bits by
                            // upper bound. For example, 192 or less gives secp192r1, 256 gives
                            // secp256r1, 300 falls to secp384r1, and anything above 384 gives
                            // secp521r1.
                            case 21:
                                keyMaterial = new TElECKeyMaterial();
                                if (Bits <= 192)
                                    (keyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP192R1;
                                else if (Bits <= 224)
                                    (keyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP224R1;
                                else if (Bits <= 256)
                                    (keyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP256R1;
                                else if (Bits <= 384)
                                    (keyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP384R1;
                                else
                                    (keyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP521R1;
                                break;
                            default:
                            {
                                // EdDSA codes require signature code 93, otherwise the request is
                                // rejected before any key is created. Codes 88, 90, 89 and 91
                                // select Ed25519, Ed25519ph, Ed448 and Ed448ph, and any other
                                // EdDSA code falls back to Ed25519.
                                if (SBX509.__Global.IsEDDSAPublicKeyAlgorithm(PublicKeyAlgorithm))
                                {
                                    if (SignatureAlgorithm != 93)
                                        throw new EElCertificateRequestError("Invalid signature algorithm");
                                    keyMaterial = new TElEdDSAKeyMaterial();
                                    switch (PublicKeyAlgorithm)
                                    {
                                        case 88:
                                            (keyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd25519;
                                            break;
                                        case 90:
                                            (keyMaterial as TElEdDSAKeyMaterial).Variant =
                                                TSBEdDSAAlgorithmVariant.edvEd25519ph;
                                            break;
                                        case 89:
                                            (keyMaterial as TElEdDSAKeyMaterial).Variant =
                                                TSBEdDSAAlgorithmVariant.edvEd448;
                                            break;
                                        case 91:
                                            (keyMaterial as TElEdDSAKeyMaterial).Variant =
                                                TSBEdDSAAlgorithmVariant.edvEd448ph;
                                            break;
                                        default:
                                            (keyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd25519;
                                            break;
                                    }
                                }
                                else
                                {
                                    // Remaining codes: 23 gives GOST 94 key material, the GOST
                                    // 2001 constant gives GOST 2001 key material, and anything
                                    // else throws "Invalid public key algorithm".
                                    switch (PublicKeyAlgorithm)
                                    {
                                        case 23:
                                            keyMaterial = new TElGOST94KeyMaterial();
                                            break;
                                        case SBConstants.__Global.SB_CERT_ALGORITHM_ID_GOST2001:
                                            keyMaterial = new TElGOST2001KeyMaterial();
                                            break;
                                        default:
                                            throw new EElCertificateRequestError("Invalid public key algorithm");
                                    }
                                }

                                break;
                            }
                        }

                    // Key generation runs once here, for whichever key class the switch created.
                    keyMaterial.Generate(Bits);
                }
                else
                {
                    // Reuse path: Sign needs the private part, so a missing key or one without its
                    // secret part is rejected. Each check below rejects a key whose class does not
                    // fit PublicKeyAlgorithm; for example, an RSA key with the DSA code throws.
                    if (keyMaterial == null)
                        throw new EElCertificateRequestError("Private key is not available");
                    if (keyMaterial != null && !keyMaterial.SecretKey)
                        throw new EElCertificateRequestError("Private key is not available");
                    if (PublicKeyAlgorithm == SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION || PublicKeyAlgorithm == 11)
                    {
                        if (!(keyMaterial is TElRSAKeyMaterial))
                            throw new EElCertificateRequestError("Invalid public key algorithm");
                    }

                    if (PublicKeyAlgorithm == SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA)
                    {
                        if (!(keyMaterial is TElDSAKeyMaterial))
                            throw new EElCertificateRequestError("Invalid public key algorithm");
                    }

                    if (PublicKeyAlgorithm == 21)
                    {
                        if (!(keyMaterial is TElECKeyMaterial))
                            throw new EElCertificateRequestError("Invalid public key algorithm");
                    }

                    if (SBX509.__Global.IsEDDSAPublicKeyAlgorithm(PublicKeyAlgorithm)
                        && !(keyMaterial is TElEdDSAKeyMaterial))
                        throw new EElCertificateRequestError("Invalid public key algorithm");
                    if (PublicKeyAlgorithm == 23)
                    {
                        if (!(keyMaterial is TElGOST94KeyMaterial))
                            throw new EElCertificateRequestError("Invalid public key algorithm");
                    }

                    if (PublicKeyAlgorithm == SBConstants.__Global.SB_CERT_ALGORITHM_ID_GOST2001)
                    {
                        if (!(keyMaterial is TElGOST2001KeyMaterial))
                            throw new EElCertificateRequestError("Invalid public key algorithm");
                    }
                }

                // The key's parameters are written into the public key identifier before encoding,
                // so the subject public key info carries them.
                keyMaterial.SaveParameters(publicKeyAlgorithmId);
                // Extensions are set up before WriteCertificateRequest, because that method
                // serializes the object's current state.
                SetupExtensions();
                requestData = WriteCertificateRequest();
                // A clone of the key is taken before LoadFromBuffer reloads this object from the
                // encoded bytes. The original is then freed, and the clone becomes both the field
                // value and, through SetKeyMaterial, the base key material.
                clonedKeyMaterial = keyMaterial.Clone() as TElPublicKeyMaterial;
                LoadFromBuffer(requestData);
                if (keyMaterial != null)
                {
                    keyMaterial.FreeAndNil();
                }

                keyMaterial = clonedKeyMaterial;
                SetKeyMaterial(keyMaterial);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref requestData);
            }
        }

        /// <summary>
        /// PKCS#10 CertificationRequest: a SEQUENCE of request info, signature algorithm and
        /// signature BIT STRING. Sign must run after the info is encoded and before WriteSignature,
        /// because WriteSignature reads the signatureValue that Sign stores; the signature covers
        /// exactly the bytes in parts[0].
        /// </summary>
        protected byte[] WriteCertificateRequest()
        {
            byte[][] parts = null;
            SBUtils.__Global.SetLength(ref parts, 3);
            parts[0] = WriteCertificationRequestInfo();
            signatureValue = Sign(parts[0]);
            parts[1] = WriteSignatureAlgorithm();
            parts[2] = WriteSignature();
            return SBASN1.__Global.WriteArraySequence(parts);
        }

        /// <summary>
        /// Request info is a SEQUENCE of version integer, subject name, subject public key info and
        /// attributes, in that order.
        /// </summary>
        protected byte[] WriteCertificationRequestInfo()
        {
            byte[][] parts = null;
            SBUtils.__Global.SetLength(ref parts, 4);
            parts[0] = SBASN1.__Global.WriteInteger(Version, 2);
            parts[1] = WriteName(Subject);
            parts[2] = WriteSubjectPublicKeyInfo();
            parts[3] = WriteAttributes();
            return SBASN1.__Global.WriteArraySequence(parts);
        }

        /// <summary>
        /// Returns an empty array when no signature identifier is set. Otherwise the identifier is
        /// saved twice: the first call sets size, the buffer is resized to it, and the second call
        /// writes into it. If the reported size is 0, the buffer is returned after the first resize
        /// without a second write.
        /// </summary>
        protected byte[] WriteSignatureAlgorithm()
        {
            if (signatureAlgorithmId == null)
                return SBUtils.__Global.EmptyArray();
            var size = 0;
            byte[] buffer = null;
            signatureAlgorithmId.SaveToBuffer(ref buffer, ref size);
            SBUtils.__Global.SetLength(ref buffer, size);
            if (size > 0)
            {
                signatureAlgorithmId.SaveToBuffer(ref buffer, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
            }

            return buffer;
        }

        protected byte[] WriteSignature()
        {
            return SBASN1.__Global.WriteBitString(signatureValue);
        }

        /// <summary>
        /// Encodes a distinguished name. When the 4 bit of Options is set, every attribute's string
        /// tag is rewritten first, on the passed Name object itself: the email OID gets IA5String
        /// and all others get UTF8String. An empty name skips the loop, and a failed SaveToTag
        /// returns the empty array.
        /// </summary>
        protected byte[] WriteName(SBRDN.TElRelativeDistinguishedName Name)
        {
            byte[] buffer;
            TElASN1ConstrainedTag tag;
            if ((Options & 4) != 0)
            {
                var lastIndex = Name.Count - 1;
                var index = 0;
                if (index <= lastIndex)
                    do
                    {
                        if (SBUtils.__Global.CompareContent(Name.get_OIDs(index), SBConstants.__Global.SB_CERT_OID_EMAIL))
                            Name.set_Tags(index, Asn1Ia5StringTag);
                        else
                            Name.set_Tags(index, Asn1Utf8StringTag);
                        index++;
                    } while (index != lastIndex + 1);
            }

            buffer = SBUtils.__Global.EmptyArray();
            // The tag object is freed in finally on every path, including the early return.
            tag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (Name.SaveToTag(tag))
                {
                    var size = 0;
                    tag.SaveToBuffer(ref buffer, ref size);
                    SBUtils.__Global.SetLength(ref buffer, size);
                    tag.SaveToBuffer(ref buffer, ref size);
                    SBUtils.__Global.SetLength(ref buffer, size);
                    return buffer;
                }

                return buffer;
            }
            finally
            {
                tag.FreeAndNil();
            }
        }

        /// <summary>
        /// Builds SubjectPublicKeyInfo as a SEQUENCE of the public key algorithm identifier and the
        /// public key wrapped in a BIT STRING; returns an empty array when no public key identifier
        /// is set.
        /// </summary>
        protected byte[] WriteSubjectPublicKeyInfo()
        {
            byte[][] parts = null;
            byte[] publicKeyData = null;
            byte[] algorithmData = null;
            if (publicKeyAlgorithmId == null)
                return SBUtils.__Global.EmptyArray();
            try
            {
                // RSA key material is switched to raw public key output before SavePublic is
                // called.
                if (keyMaterial is TElRSAKeyMaterial)
                    (keyMaterial as TElRSAKeyMaterial).RawPublicKey = true;
                var size = 0;
                // Same size-then-fill double call as for the identifiers: the first call sets
                // size, and the second writes into the resized buffer.
                keyMaterial.SavePublic(ref publicKeyData, 0, ref size);
                SBUtils.__Global.SetLength(ref publicKeyData, size);
                keyMaterial.SavePublic(ref publicKeyData, 0, ref size);
                SBUtils.__Global.SetLength(ref publicKeyData, size);
                publicKeyData = SBASN1.__Global.WriteBitString(publicKeyData);
                size = 0;
                publicKeyAlgorithmId.SaveToBuffer(ref algorithmData, ref size);
                SBUtils.__Global.SetLength(ref algorithmData, size);
                publicKeyAlgorithmId.SaveToBuffer(ref algorithmData, ref size);
                SBUtils.__Global.SetLength(ref algorithmData, size);
                SBUtils.__Global.SetLength(ref parts, 2);
                parts[0] = algorithmData;
                parts[1] = publicKeyData;
                return SBASN1.__Global.WriteArraySequence(parts);
            }
            finally
            {
                // The intermediate key and identifier buffers are released on both normal return
                // and exception.
                SBUtils.__Global.ReleaseArrays(ref publicKeyData, ref algorithmData);
                parts = null;
            }
        }

        /// <summary>
        /// Signs S with the request's signature identifier and key. Throws when either is missing,
        /// when the identifier is not a signature algorithm, or when the factory returns no crypto
        /// object for it.
        /// </summary>
        protected byte[] Sign(byte[] S)
        {
            if (signatureAlgorithmId == null || keyMaterial == null)
                throw new EElCertificateRequestError("Private key is not available");
            if (!signatureAlgorithmId.IsSignatureAlgorithm)
                throw new EElCertificateRequestError("Invalid signature algorithm");
            // The factory is only needed to create the crypto object, so it is freed right after,
            // even if creation throws.
            TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory(null);
            TElPublicKeyCrypto crypto;
            try
            {
                crypto = factory.CreateInstance(signatureAlgorithmId.Algorithm);
            }
            finally
            {
                factory.FreeAndNil();
            }

            if (crypto == null)
                throw new EElCertificateRequestError("Invalid public key algorithm");
            try
            {
                crypto.KeyMaterial = keyMaterial;
                // With InputIsHash false, S is treated as the data and hashed by the crypto object
                // using the identifier's hash algorithm.
                crypto.InputIsHash = false;
                crypto.HashAlgorithm = signatureAlgorithmId.SignatureHashAlgorithm;
                // RSA identifiers turn on the algorithm prefix, and RSA-PSS identifiers load their
                // parameters into the crypto object.
                if (signatureAlgorithmId is TElRSAAlgorithmIdentifier)
                    (crypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
                if (signatureAlgorithmId is TElRSAPSSAlgorithmIdentifier)
                    crypto.LoadParameters(signatureAlgorithmId);
                var size = 0;
                byte[] signature = null;
                // Two-pass signing: the first call sets size, and the second fills the resized
                // buffer.
                crypto.SignDetached(S, 0, S != null ? S.Length : 0, ref signature, 0, ref size);
                SBUtils.__Global.SetLength(ref signature, size);
                crypto.SignDetached(S, 0, S != null ? S.Length : 0, ref signature, 0, ref size);
                SBUtils.__Global.SetLength(ref signature, size);
                return signature;
            }
            finally
            {
                // The crypto object is freed on both success and failure of signing.
                crypto.FreeAndNil();
            }
        }

        #endregion
    }
}
