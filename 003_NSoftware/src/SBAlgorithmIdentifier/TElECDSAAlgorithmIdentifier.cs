/*
 * Describes ECDSA signature identifiers and keeps a digest id, FHashAlgorithm, in step with the
 * algorithm. Setting the OID derives the digest from the resulting Algorithm. Setting
 * HashAlgorithm goes the other way and picks the matching Algorithm, except for the recommended
 * and specified forms, whose OID does not carry the hash. For the specified form the digest
 * travels in the parameters field as a hash OID, which LoadParameters reads and SaveParameters
 * writes; every other form carries NULL or no parameters. The identifier always reports a
 * signature algorithm, never a public-key or encryption one.
 */
using System;
using SBASN1;
using SBEncodedData;
using SBAlgorithm;
using SBConstants;
using SBUtils;
using SBX509;

namespace SBAlgorithmIdentifier
{
    /// <summary>
    /// The class implements the ECDSA algorithm identifier.
    /// </summary>
    public class TElECDSAAlgorithmIdentifier : TElAlgorithmIdentifier
    {
        /// <summary>
        /// Digest id used for signing. For the specified form it comes from the encoded parameters;
        /// otherwise it is derived from Algorithm in SetAlgorithmOID or chosen through
        /// SetHashAlgorithm.
        /// </summary>
        internal int FHashAlgorithm;

        internal override void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // The specified form requires a parameters field, holding either a bare hash OID or a
            // SEQUENCE with exactly one OID. Both shapes set FHashAlgorithm from that OID, and any
            // other shape throws.
            if (SBUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED))
            {
                if (Tag.Count < 2)
                {
                    throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
                }
                if (Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false))
                {
                    FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(
                        ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(1))).Content);
                }
                else if (Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) &&
                    ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).Count == 1 &&
                    ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1)))
                    .GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false))
                {
                    FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((SBASN1Tree.TElASN1SimpleTag)(
                        ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content);
                }
                else
                {
                    throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
                }
            }
            else if ((Tag.Count == 2) && (!Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_NULL, false)))
            {
                throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
            }
        }

        internal override void SaveParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // A primitive field is always appended, so every saved ECDSA identifier carries
            // parameters, unlike the DSA identifier, which can omit them.
            Tag.AddField(false);
            if (SBUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED))
            {
                // Always writes the bare OID form, even when the loaded input used the one-element
                // SEQUENCE form, so such an input does not re-encode byte for byte.
                Tag.GetField(1).TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
                ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(1))).Content =
                        SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
            }
            else
            {
                // Every form other than the specified one gets an explicit NULL.
                Tag.GetField(1).TagId = SBASN1Tree.__Global.SB_ASN1_NULL;
            }

        }

        internal override bool CheckAlgorithmOID(byte[]  OID)
        {

            // Twenty-four OIDs are accepted: five SHA-1/SHA-2 OIDs in each of the two families,
            // four SHA3, four BLAKE2S and four BLAKE2B, plus the recommended and specified forms.
            return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA224) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED);
        }

        internal override void SetAlgorithmOID(byte[]  Value)
        {
            // base.SetAlgorithmOID must run first, since the switch reads Algorithm as it stands
            // after that call.
            base.SetAlgorithmOID(Value);
            switch (Algorithm)
            {
                // Each PKA_ECDSA and PKA_ECDSA_PLAIN pair shares one digest. For example, an OID
                // that leaves Algorithm at PKA_ECDSA_PLAIN_SHA384 gives DGST_SHA384.
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA1:
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_PLAIN_SHA1:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA224:
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_PLAIN_SHA224:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA224;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA256:
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_PLAIN_SHA256:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA384:
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_PLAIN_SHA384:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA512:
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_PLAIN_SHA512:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA3_224:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_224;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA3_256:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_256;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA3_384:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_384;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA3_512:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_512;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2S_128:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_128;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2S_160:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_160;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2S_224:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_224;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2S_256:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_256;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2B_160:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_160;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2B_256:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_256;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2B_384:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_384;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2B_512:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_512;
                    break;
                // The recommended form defaults to SHA1; HashAlgorithm can later change it without
                // touching the OID.
                case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_RECOMMENDED:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
                    break;
                // Any other Algorithm value leaves the digest as SB_ALGORITHM_UNKNOWN until
                // HashAlgorithm is set or, for the specified form, LoadParameters reads it.
                default:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
                    break;
            }
        }

        internal void SetHashAlgorithm(int Value)
        {
            // The value is stored before the checks below, so it is kept even for the two forms
            // that return early.
            FHashAlgorithm = Value;
            // The recommended and specified forms keep their OID, since their hash is not part of
            // the OID, so only the stored value changes.
            if ((Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_RECOMMENDED) ||
                SBUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED))
            {
                return;
            }
            // Each digest selects the non-PLAIN ECDSA algorithm, so a PLAIN flavour is not kept.
            // For example, with Algorithm at PKA_ECDSA_PLAIN_SHA256, setting DGST_SHA384 changes
            // Algorithm to PKA_ECDSA_SHA384.
            switch (FHashAlgorithm)
            {
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA1:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA1;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA224:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA224;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA256:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA256;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA384:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA384;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA512:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA512;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_224:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA3_224;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_256:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA3_256;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_384:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA3_384;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_512:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA3_512;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_128:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2S_128;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_160:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2S_160;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_224:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2S_224;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_256:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2S_256;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_160:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2B_160;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_256:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2B_256;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_384:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2B_384;
                    break;
                case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_512:
                    Algorithm = SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_BLAKE2B_512;
                    break;
                // A digest with no ECDSA counterpart is replaced by SHA1 rather than stored, and
                // the OID itself, not Algorithm, is reset to ECDSA with SHA1.
                default:
                    FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
                    AlgorithmOID = (byte[])SBConstants.__Global.SB_OID_ECDSA_SHA1;
                    break;
            }
        }

        internal override bool GetIsSignatureAlgorithm()
        {
            // ECDSA identifiers always report a signature algorithm, never a public-key or
            // encryption one.
            return true;
        }

        internal override bool GetIsPublicKeyAlgorithm()
        {
            return false;
        }

        internal override bool GetIsEncryptionAlgorithm()
        {
            return false;
        }

        internal override int GetSignatureHashAlgorithm()
        {
            // Goes through the HashAlgorithm getter, so the specified form reports the digest read
            // from its parameters, and the recommended form reports SHA1 unless HashAlgorithm was
            // changed.
            return HashAlgorithm;
        }

        /// <summary>
        /// Creates a new TElECDSAAlgorithmIdentifier component.
        /// </summary>
        public TElECDSAAlgorithmIdentifier()
        {
            // The OID is set first and FHashAlgorithm is then set directly, so a new identifier
            // holds SHA1 whatever the OID assignment left in it.
            AlgorithmOID = (byte[])SBConstants.__Global.SB_OID_ECDSA_SHA1;
            FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
        }

        /// <summary>
        /// Assigns the contents of the algorithm identifier together with basic
        /// data (AlgorithmOID and Algorithm) from Source.
        /// </summary>
        /// <param name="Source">ECDSA algorithm identifier object to assign from.</param>
        public override void Assign(TElAlgorithmIdentifier  Source)
        {
            // base.Assign runs before the type checks, so an unsupported Source has already passed
            // through it when the exception is thrown.
            base.Assign(Source);
            if (Source is TElECDSAAlgorithmIdentifier)
            {
                // The digest is copied straight into the field, bypassing SetHashAlgorithm, so
                // Algorithm and OID stay as base.Assign left them and no SHA1 fallback is applied.
                FHashAlgorithm = (Source as TElECDSAAlgorithmIdentifier).FHashAlgorithm;

            }
            else if ((Source is TElECAlgorithmIdentifier))
            {
                // A TElECAlgorithmIdentifier source is also accepted, and it contributes its
                // HashAlgorithm the same direct way.
                FHashAlgorithm = (Source as TElECAlgorithmIdentifier).HashAlgorithm;
            }
            else
            {
                throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
            }
        }

        /// <summary>
        /// Specifies the cryptographic hash algorithms associated with this object.
        /// </summary>
        public int HashAlgorithm
        {
            get { return FHashAlgorithm; }
            set 
            { 
                // Setting HashAlgorithm can change Algorithm, or reset the OID to ECDSA with SHA1,
                // through SetHashAlgorithm.
                this.SetHashAlgorithm(value);
            }
        }
    }
}
