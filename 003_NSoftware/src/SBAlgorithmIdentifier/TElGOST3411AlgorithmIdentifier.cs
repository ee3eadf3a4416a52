/*
 * Represents the GOST R 34.11-94 hash algorithm identifier, which accepts exactly one OID. Setting
 * the OID looks up the matching hash algorithm, and saving writes an explicit ASN.1 NULL as the
 * parameters field.
 */
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using static SBConstants.__Global;
using static SBUtils.__Global;

namespace SBAlgorithmIdentifier
{
	// Describes the GOST 3411 AlgorithmIdentifier element.
	public class TElGOST3411AlgorithmIdentifier : TElAlgorithmIdentifier
	{
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			base.LoadParameters(Tag);
		}

		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			// This appends the parameters field at index 1 and marks it as an ASN.1 NULL with no
			// content.
			Tag.AddField(false);
			Tag.GetField(1).TagId = SBASN1Tree.__Global.SB_ASN1_NULL;
		}

		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return CompareContent(OID, SB_OID_GOST_R3411_1994);
		}

		internal override void SetAlgorithmOID(byte[] Value)
		{
			// An OID other than the GOST hash OID is ignored without any error, so the current OID
			// and algorithm are kept.
			if (!(CheckAlgorithmOID(Value)))
				return;

			// The algorithm number is taken from the OID lookup rather than set as a constant.
			int alg = GetHashAlgorithmByOID(Value);

			FAlgorithmOID = CloneArray(Value);
			FAlgorithm = alg;
		}

		internal override bool GetIsHashAlgorithm()
		{
			return true;
		}

		public TElGOST3411AlgorithmIdentifier()
			: base()
		{
			// The constructor goes through SetAlgorithmOID so that FAlgorithm is filled by the
			// same lookup.
			SetAlgorithmOID(SB_OID_GOST_R3411_1994);
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (!(Source is TElGOST3411AlgorithmIdentifier))
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
		}
	}
}
