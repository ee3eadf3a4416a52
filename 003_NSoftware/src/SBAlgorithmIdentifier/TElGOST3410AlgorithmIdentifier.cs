/*
 * Holds GOST R 34.10 algorithm identifiers and reads and writes their ASN.1 parameters, an
 * optional SEQUENCE of two or three OIDs naming the public key, digest and encryption parameter
 * sets. The constructor fills all three sets with defaults. LoadParameters replaces them from a
 * parsed tag. SaveParameters writes them after the algorithm OID that the tag already holds. The
 * three byte-array fields are the shared state: the setters, Assign and SaveParameters copy arrays
 * with CloneArray, while the getters return the stored arrays themselves.
 */
using System;


using SBConstants;
using SBUtils;
using SBASN1Tree;

namespace SBAlgorithmIdentifier
{
	public class TElGOST3410AlgorithmIdentifier : TElAlgorithmIdentifier
	{
		internal byte[] FPublicKeyParamSet;
		internal byte[] FDigestParamSet;
		internal byte[] FEncryptionParamSet;
		
		/// <summary>
		/// A missing second field, or a NULL (tag 5) there, leaves the current parameter sets
		/// unchanged. Anything other than a constructed SEQUENCE (tag 48) of two or three OIDs (tag
		/// 6) throws.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			if ((Tag.Count < 2) || (Tag.GetField(1).CheckType(5, false)))
			{
				return;
			}
			if (Tag.GetField(1).CheckType(48, true))
			{
				TElASN1ConstrainedTag ParamsTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1)));
				if ((ParamsTag.Count < 2) || (ParamsTag.Count > 3) || (!ParamsTag.GetField(0).CheckType(6, false)) || (!ParamsTag.GetField(1).CheckType(6, false)))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				if ((ParamsTag.Count == 3) && (!ParamsTag.GetField(2).CheckType(6, false)))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				// Stores the tags' Content arrays without calling CloneArray. When only two OIDs
				// are present, the encryption set falls back to the CP_A default, so an object
				// saved with an empty EncryptionParamSet reads back holding that default.
				FPublicKeyParamSet = ((SBASN1Tree.TElASN1SimpleTag)(ParamsTag.GetField(0))).Content;
				FDigestParamSet = ((SBASN1Tree.TElASN1SimpleTag)(ParamsTag.GetField(1))).Content;
				if (ParamsTag.Count == 3)
				{
					FEncryptionParamSet = ((SBASN1Tree.TElASN1SimpleTag)(ParamsTag.GetField(2))).Content;
				}
				else
				{
					FEncryptionParamSet = SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
				}
			}
			else
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
		}

		/// <summary>
		/// Writes nothing when either the public key set or the digest set is null or empty, so no
		/// NULL placeholder is emitted. Tag must hold only the algorithm OID at index 0, because
		/// the new SEQUENCE is fetched back as field 1.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			if ((FPublicKeyParamSet?.Length > 0) && (FDigestParamSet?.Length > 0))
			{
				Tag.AddField(true);
				TElASN1ConstrainedTag ParamsTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1)));
				ParamsTag.TagId = 48;
				ParamsTag.AddField(false);
				ParamsTag.GetField(0).TagId = 6;
				((SBASN1Tree.TElASN1SimpleTag)(ParamsTag.GetField(0))).Content = SBUtils.__Global.CloneArray(FPublicKeyParamSet);
				ParamsTag.AddField(false);
				ParamsTag.GetField(1).TagId = 6;
				((SBASN1Tree.TElASN1SimpleTag)(ParamsTag.GetField(1))).Content = SBUtils.__Global.CloneArray(FDigestParamSet);
				// Omitted when null or empty; LoadParameters then restores the CP_A default.
				if (FEncryptionParamSet?.Length > 0)
				{
					ParamsTag.AddField(false);
					ParamsTag.GetField(2).TagId = 6;
					((SBASN1Tree.TElASN1SimpleTag)(ParamsTag.GetField(2))).Content = SBUtils.__Global.CloneArray(FEncryptionParamSet);
				}
			}
        }

		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			bool result = (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_1994)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_2001));
			return result;
		}

		internal override void SetAlgorithmOID(byte[] Value)
		{
			base.SetAlgorithmOID(Value);
		}
		
		internal override bool GetIsPublicKeyAlgorithm()
		{
			bool result = true;
			return result;
		}

		internal void SetPublicKeyParamSet(byte[] V)
		{
			FPublicKeyParamSet = SBUtils.__Global.CloneArray(V);
		}

		internal void SetDigestParamSet(byte[] V)
		{
			FDigestParamSet = SBUtils.__Global.CloneArray(V);
		}

		internal void SetEncryptionParamSet(byte[] V)
		{
			FEncryptionParamSet = SBUtils.__Global.CloneArray(V);
		}

        public byte[] PublicKeyParamSet
        {
            get { return FPublicKeyParamSet; }
            set
            {
                TElGOST3410AlgorithmIdentifier SelfInstance = this;
                SelfInstance.SetPublicKeyParamSet(value);
            }
        }

        public byte[] DigestParamSet
        {
            get { return FDigestParamSet; }
            set
            {
                TElGOST3410AlgorithmIdentifier SelfInstance = this;
                SelfInstance.SetDigestParamSet(value);
            }
        }

        public byte[] EncryptionParamSet
        {
            get { return FEncryptionParamSet; }
            set
            {
                TElGOST3410AlgorithmIdentifier SelfInstance = this;
                SelfInstance.SetEncryptionParamSet(value);
            }
        }
		
		/// <summary>
		/// Starts as the 1994 variant with all three default parameter sets, so SaveParameters
		/// emits three OIDs unless a set is cleared.
		/// </summary>
		public TElGOST3410AlgorithmIdentifier() : base()
		{
			FAlgorithmOID = SBConstants.__Global.SB_OID_GOST_R3410_1994;
			FAlgorithm = 29700;
			FPublicKeyParamSet = SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
			FDigestParamSet = SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
			FEncryptionParamSet = SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FPublicKeyParamSet, ref FDigestParamSet, ref FEncryptionParamSet);
			base.Destroy();
		}
		
		/// <summary>
		/// base.Assign runs before the type check, so a Source of another class throws only after
		/// the base fields have been copied.
		/// </summary>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (!(Source is TElGOST3410AlgorithmIdentifier))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}
			FPublicKeyParamSet = SBUtils.__Global.CloneArray(((TElGOST3410AlgorithmIdentifier)Source).PublicKeyParamSet);
			FDigestParamSet = SBUtils.__Global.CloneArray(((TElGOST3410AlgorithmIdentifier)Source).DigestParamSet);
			FEncryptionParamSet = SBUtils.__Global.CloneArray(((TElGOST3410AlgorithmIdentifier)Source).EncryptionParamSet);
		}
	}
}
