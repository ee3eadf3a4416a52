/*
 * Represents the GOST 34.11 with GOST 34.10 signature identifier, which accepts either the 1994 or
 * the 2001 signature OID. Loading accepts parameters that are absent or an ASN.1 NULL; saving
 * writes no parameters field.
 */
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using static SBConstants.__Global;
using static SBUtils.__Global;

namespace SBAlgorithmIdentifier
{
	// Describes the GOST 3411 with GOST 3410 AlgorithmIdentifier element.
	public class TElGOST3411WithGOST3410AlgorithmIdentifier : TElAlgorithmIdentifier
	{
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			// This passes only in two cases: Count 1, with no parameters, or Count 2 where field 1
			// is an ASN.1 NULL.
			if ((Tag.Count != 1 && (Tag.Count != 2 || !(Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_NULL, false)))))
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
		}

		/// <summary>
		/// No field is added, so the saved form is the OID alone, which LoadParameters accepts.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
		}

		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return (CompareContent(OID, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994) || CompareContent(OID, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001));
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}

		internal override int GetSignatureHashAlgorithm()
		{
			return 28940;
		}

		public TElGOST3411WithGOST3410AlgorithmIdentifier()
			: base()
		{
			// The defaults are the 1994 OID and algorithm 25, even though CheckAlgorithmOID also
			// accepts the 2001 OID.
			FAlgorithmOID = SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994;
			FAlgorithm = 25;
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
		}
	}
}
