/*
 * Describes the DH public-key algorithm by its OID and three big-integer parameters, P, G and Q,
 * held as raw byte arrays. LoadParameters reads them from the second field of an identifier tag,
 * which must be a SEQUENCE of INTEGERs. SaveParameters writes them back in the same P, G, Q order,
 * so a loaded identifier re-encodes to the same field layout. The P, Q and G properties and Assign
 * replace the arrays through CloneArray, and Destroy releases all three before the base class
 * cleans up.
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
    /// The class implements the DH algorithm identifier.
    /// </summary>
    public class TElDHAlgorithmIdentifier : TElAlgorithmIdentifier
    {
        /// <summary>
        /// Contents of the first INTEGER in the encoded parameter SEQUENCE.
        /// </summary>
        internal byte[] FP;
        /// <summary>
        /// Q is the third INTEGER in the encoded SEQUENCE, after G, not the second.
        /// </summary>
        internal byte[] FQ;
        /// <summary>
        /// G is the second INTEGER in the encoded SEQUENCE.
        /// </summary>
        internal byte[] FG;

        internal override void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // The tag must hold exactly two fields; any other count throws, including one with no
            // parameters field, so DH parameters are never optional on load.
            if (Tag.Count == 2)
            {
                if (!(Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)))
                {
                    throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
                }
                SBASN1Tree.TElASN1ConstrainedTag V1;
                V1 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1)));
                // At least three INTEGERs are required; any fields beyond the third are accepted
                // and ignored. The field order read below is P, G, Q.
                if ((V1.Count < 3) ||
                    (!V1.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false)) ||
                    (!V1.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false)) ||
                    (!V1.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false)))
                {
                    throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
                }
                FP = SBASN1Tree.__Global.ReadASN1TagData(
                    ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(0))));
                FG = SBASN1Tree.__Global.ReadASN1TagData(
                    ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(1))));
                FQ = SBASN1Tree.__Global.ReadASN1TagData(
                    ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(2))));
            }
            else
            {
                throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
            }
        }

        internal override void SaveParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {

            // AddField(true) appends a constrained field, which is then read back as field 1, so
            // Tag is expected to hold exactly one field already.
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
            // Writes P, G, Q in the order LoadParameters reads them; there is no length or null
            // check here, unlike the DSA identifier, so the arrays are written as they stand.
            SBASN1Tree.__Global.WriteASN1TagData(
                ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(0))), FP);
            SBASN1Tree.__Global.WriteASN1TagData(
                ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(1))), FG);
            SBASN1Tree.__Global.WriteASN1TagData(
                ((SBASN1Tree.TElASN1SimpleTag)(V1.GetField(2))), FQ);
        }

        internal override bool CheckAlgorithmOID(byte[]  OID)
        {

            return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DH);
        }

        internal override bool GetIsSignatureAlgorithm()
        {
            // DH is reported as a public-key and encryption algorithm but never as a signature
            // algorithm, whatever the OID.
            return false;
        }

        internal override bool GetIsPublicKeyAlgorithm()
        {
            return true;
        }

        internal override bool GetIsEncryptionAlgorithm()
        {
            return true;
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
        /// Creates a new TElDHAlgorithmIdentifier component.
        /// </summary>
        public TElDHAlgorithmIdentifier()
        {
            FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_DH;
            FAlgorithm = SBConstants.__Global.SB_ALGORITHM_PKA_DH;
            // All three parameter arrays start at length 0 until they are set or loaded.
            SBUtils.__Global.SetLength(ref FP, 0);
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FG, 0);
        }

        /// <summary>
        /// Destroys the TElDHAlgorithmIdentifier instance.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FP);
            SBUtils.__Global.ReleaseArray(ref FQ);
            SBUtils.__Global.ReleaseArray(ref FG);
            // base.Destroy runs last, after the parameter arrays are released.
            base.Destroy();
        }

        /// <summary>
        /// Assigns the contents of the algorithm identifier together with basic
        /// data (AlgorithmOID and Algorithm) from Source.
        /// </summary>
        /// <param name="Source">DH algorithm identifier object to assign from.</param>
        public override void Assign(TElAlgorithmIdentifier  Source)
        {
            // base.Assign runs before the type check, so whatever it copies has already been
            // applied when a non-DH Source causes the exception.
            base.Assign(Source);
            if (!(Source is TElDHAlgorithmIdentifier))
            {
                throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
            }
            FP = SBUtils.__Global.CloneArray((Source as TElDHAlgorithmIdentifier).FP);
            FQ = SBUtils.__Global.CloneArray((Source as TElDHAlgorithmIdentifier).FQ);
            FG = SBUtils.__Global.CloneArray((Source as TElDHAlgorithmIdentifier).FG);
        }

        /// <summary>
        /// The value for DH P parameter.
        /// </summary>
        public byte[] P
        {
            // The getter returns the stored array itself, so changing its bytes changes what
            // SaveParameters writes; the setter goes through SetP.
            get { return FP; }
            set 
            { 
                this.SetP(value);
            }
        }

        /// <summary>
        /// The value for DH Q parameter.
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
        /// The value for DH G parameter.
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
