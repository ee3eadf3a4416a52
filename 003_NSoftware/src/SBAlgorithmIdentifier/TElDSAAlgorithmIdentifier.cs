/*
 * Describes DSA identifiers, covering both the plain DSA key OIDs and the OIDs that name DSA
 * together with a hash. LoadParameters first rejects a non-NULL parameters field on the eight
 * hash-specific OIDs. Then, only when FAlgorithm is plain DSA, it reads an optional P, Q, G
 * SEQUENCE or accepts NULL. SaveParameters writes that SEQUENCE back only for plain DSA with all
 * three values present, and otherwise adds nothing. The Get overrides classify the algorithm and
 * map each DSA-with-hash variant to its digest, falling back to SHA1.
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
    /// The class implements the DSA algorithm identifier.
    /// </summary>
    public class TElDSAAlgorithmIdentifier : TElAlgorithmIdentifier
    {
        /// <summary>
        /// P, Q and G, stored in the order they appear in the encoded SEQUENCE.
        /// </summary>
        internal byte[] FP;
        internal byte[] FQ;
        internal byte[] FG;

        internal override void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // For the eight hash-specific OIDs the parameters field may be absent or NULL, and
            // anything else throws. SB_OID_DSA and SB_OID_DSA_ALT are not in this list.
            if ((SBUtils.__Global.CompareContent(
                    SBConstants.__Global.SB_OID_DSA_SHA1, FAlgorithmOID) ||
                SBUtils.__Global.CompareContent(
                    SBConstants.__Global.SB_OID_DSA_SHA1_ALT, FAlgorithmOID) ||
                SBUtils.__Global.CompareContent(
                    SBConstants.__Global.SB_OID_DSA_SHA224, FAlgorithmOID) ||
                SBUtils.__Global.CompareContent(
                    SBConstants.__Global.SB_OID_DSA_SHA256, FAlgorithmOID) ||
                SBUtils.__Global.CompareContent(
                    SBConstants.__Global.SB_OID_DSA_SHA3_224_INT, FAlgorithmOID) ||
                SBUtils.__Global.CompareContent(
                    SBConstants.__Global.SB_OID_DSA_SHA3_256_INT, FAlgorithmOID) ||
                SBUtils.__Global.CompareContent(
                    SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT, FAlgorithmOID) ||
                SBUtils.__Global.CompareContent(
                    SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT, FAlgorithmOID)) &&
                (Tag.Count > 1) && (Tag.GetField(1).TagId != SBASN1Tree.__Global.SB_ASN1_NULL))
            {
                throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
            }

            // Parameters are parsed only for plain DSA with exactly two fields. With one field, or
            // with more than two, nothing is read and P, Q and G keep their current values.
            if ((Tag.Count == 2) && (FAlgorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA))
            {
                if ((Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)))
                {
                    SBASN1Tree.TElASN1ConstrainedTag V1;
                    V1 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1)));
                    // Unlike the DH loader, exactly three INTEGERs are required, read as P, Q, G.
                    if ((V1.Count != 3) ||
                        (!V1.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false)) ||
                        (!V1.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false)) ||
                        (!V1.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false)))
                    {
                        throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
                    }
                    FP = SBASN1Tree.__Global.ReadASN1TagData(
                        ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(0))));
                    FQ = SBASN1Tree.__Global.ReadASN1TagData(
                        ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(1))));
                    FG = SBASN1Tree.__Global.ReadASN1TagData(
                        ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(2))));
                } else
                {
                    // The only non-SEQUENCE value accepted is NULL, which leaves P, Q and G
                    // unchanged.
                    if (!(Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_NULL, false)))
                    {
                        throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
                    }
                }
                }
        }

        internal override void SaveParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // All three arrays must be non-null and non-empty, or no parameters field is added at
            // all, not even NULL. For example, a freshly constructed identifier, whose arrays have
            // length 0, leaves Tag exactly as the caller passed it.
            if ((FAlgorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA) &&
                (FP != null && ((Array)FP).Length > 0) && (FQ != null && ((Array)FQ).Length > 0) &&
                (FG != null && ((Array)FG).Length > 0))
            {

                // The new constrained field is read back as field 1, so Tag is expected to hold
                // one field already.
                Tag.AddField(true);
                SBASN1Tree.TElASN1ConstrainedTag V1;
                V1 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1)));
                V1.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
                V1.AddField(false);
                V1.GetField(0).TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
                V1.AddField(false);
                V1.GetField(1).TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
                V1.AddField(false);
                V1.GetField(2).TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
                // The order P, Q, G matches the order LoadParameters reads them in.
                SBASN1Tree.__Global.WriteASN1TagData(
                    ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(0))), FP);
                SBASN1Tree.__Global.WriteASN1TagData(
                    ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(1))), FQ);
                SBASN1Tree.__Global.WriteASN1TagData(
                    ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(2))), FG);
            }
        }

        internal override bool CheckAlgorithmOID(byte[]  OID)
        {

            // Ten OIDs are accepted: SB_OID_DSA, SB_OID_DSA_ALT, and the eight DSA-with-hash OIDs
            // that LoadParameters also lists.
            return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_ALT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1_ALT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA224) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA256) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_224_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_256_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT);
        }

        /// <summary>
        /// Only the seven hash-specific Algorithm values count as signatures. Plain PKA_DSA does
        /// not, and it is the only value GetIsPublicKeyAlgorithm accepts, so the two results are
        /// never both true.
        /// </summary>
        internal override bool GetIsSignatureAlgorithm()
        {
            return (Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA1) ||
                   (Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA224) ||
                   (Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA256) ||
                   (Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA3_224) ||
                   (Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA3_256) ||
                   (Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA_BLAKE2S_224) ||
                   (Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA_BLAKE2S_256);
        }

        internal override bool GetIsPublicKeyAlgorithm()
        {
            return (Algorithm == SBConstants.__Global.SB_ALGORITHM_PKA_DSA);
        }

        internal override bool GetIsEncryptionAlgorithm()
        {
            // DSA is never reported as an encryption algorithm.
            return false;
        }

        internal override int GetSignatureHashAlgorithm()
        {

            // Maps each DSA-with-hash variant to its digest. Any other value, including plain
            // PKA_DSA, yields SHA1: for example, PKA_DSA_SHA3_256 gives DGST_SHA3_256, while
            // PKA_DSA gives DGST_SHA1.
            switch (Algorithm)
            {
                case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA1:
                    return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
                case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA224:
                    return SBConstants.__Global.SB_ALGORITHM_DGST_SHA224;
                case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA256:
                    return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
                case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA3_224:
                    return SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_224;
                case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA3_256:
                    return SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_256;
                case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_BLAKE2S_224:
                    return SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_224;
                case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_BLAKE2S_256:
                    return SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_256;
                default:
                    return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
            }
        }

        internal void SetP(byte[] V)
        {
            FP = SBUtils.__Global.CloneArray(V);
        }

        internal void SetQ(byte[] V)
        {
            FQ = SBUtils.__Global.CloneArray(V);
        }

        internal void SetG(byte[] V)
        {
            FG = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Creates a new TElDSAAlgorithmIdentifier component.
        /// </summary>
        public TElDSAAlgorithmIdentifier()
        {
            // A new identifier starts as plain DSA, the only form SaveParameters writes parameters
            // for, with P, Q and G at length 0 so nothing is written until all three are set.
            FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_DSA;
            FAlgorithm = SBConstants.__Global.SB_ALGORITHM_PKA_DSA;
            SBUtils.__Global.SetLength(ref FP, 0);
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FG, 0);
        }

        /// <summary>
        /// Destroys the TElDSAAlgorithmIdentifier instance.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FP);
            SBUtils.__Global.ReleaseArray(ref FQ);
            SBUtils.__Global.ReleaseArray(ref FG);
            // base.Destroy runs last, after the three parameter arrays are released.
            base.Destroy();
        }

        /// <summary>
        /// Assigns the contents of the algorithm identifier together with basic
        /// data (AlgorithmOID and Algorithm) from Source.
        /// </summary>
        /// <param name="Source">DSA algorithm identifier object to assign from.</param>
        public override void Assign(TElAlgorithmIdentifier  Source)
        {
            // As in the DH identifier, base.Assign runs before the type check, so a non-DSA Source
            // has already passed through base.Assign when the exception is thrown.
            base.Assign(Source);
            if (!(Source is TElDSAAlgorithmIdentifier))
            {
                throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
            }
            FP = SBUtils.__Global.CloneArray((Source as TElDSAAlgorithmIdentifier).FP);
            FQ = SBUtils.__Global.CloneArray((Source as TElDSAAlgorithmIdentifier).FQ);
            FG = SBUtils.__Global.CloneArray((Source as TElDSAAlgorithmIdentifier).FG);
        }

        /// <summary>
        /// The value for DSA P parameter.
        /// </summary>
        public byte[] P
        {
            // Returns the stored array itself, so writing through it alters what SaveParameters
            // emits; the setter goes through SetP.
            get { return FP; }
            set 
            { 
                this.SetP(value);
            }
        }

        /// <summary>
        /// The value for DSA Q parameter.
        /// </summary>
        public byte[] Q
        {
            get { return FQ; }
            set 
            { 
                this.SetQ(value);
            }
        }

        /// <summary>
        /// The value for DSA G parameter.
        /// </summary>
        public byte[] G
        {
            get { return FG; }
            set 
            { 
                this.SetG(value);
            }
        }
    }
}
