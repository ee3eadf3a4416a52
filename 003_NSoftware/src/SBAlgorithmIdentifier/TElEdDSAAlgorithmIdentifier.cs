/*
 * Maps an EdDSA algorithm identifier to and from its ASN.1 form and tracks which EdDSA variant it
 * names. The identifier takes one of two OIDs: the public-key OID carries a one-byte parameter
 * selecting the variant, and the signature OID carries no parameters. LoadParameters turns that
 * byte into FVariant and FAlgorithm, and SaveParameters writes FVariant back as the same byte, so
 * a loaded value saves to the same code. A new instance holds the public-key OID with Ed25519.
 */
using System;

using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using static SBConstants.__Global;
using static SBUtils.__Global;

namespace SBAlgorithmIdentifier
{
	// Describes the EdDSA AlgorithmIdentifier element.
	public class TElEdDSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// The variant used to pick the parameter byte in SaveParameters; only LoadParameters,
		/// SetVariant and Assign change it.
		/// </summary>
		internal TSBEdDSAAlgorithmVariant FVariant;

		/// <summary>
		/// Field 1 of Tag is read as the parameters field, so a Count below 2 means the parameters
		/// are absent.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			if (CompareContent(FAlgorithmOID, SB_OID_EDDSA_PUBLIC_KEY))
			{
				// A public-key identifier without parameters is rejected, because the variant
				// cannot be known.
				if (Tag.Count < 2)
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

				// The parameters field must have tag type 10 before its content is read as a
				// simple tag.
				if (!(Tag.GetField(1).CheckType(10, false)))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

				byte[] cont = ((TElASN1SimpleTag)(Tag.GetField(1))).Content;
				bool ok = true;

				// A null or multi-byte content skips the switch and is rejected in the same way as
				// an unknown code.
				if ((cont) != null && ((System.Array)cont).Length == 1)
				{
					// Each code sets both the variant and FAlgorithm. For example, content {0x03}
					// yields edvEd448 with FAlgorithm 89, and content {0x02} yields edvEd25519ph
					// with FAlgorithm 90.
					switch (cont[0])
					{
						case 1:
							FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;
							FAlgorithm = 88;
							break;

						case 2:
							FVariant = TSBEdDSAAlgorithmVariant.edvEd25519ph;
							FAlgorithm = 90;
							break;

						case 3:
							FVariant = TSBEdDSAAlgorithmVariant.edvEd448;
							FAlgorithm = 89;
							break;

						case 4:
							FVariant = TSBEdDSAAlgorithmVariant.edvEd448ph;
							FAlgorithm = 91;
							break;

						default:
							ok = false;
							break;
					}
				}
				else
				{
					ok = false;
				}

				// Only codes 1 to 4 in a single byte get past this check.
				if (!(ok))
					throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
			}
			else if (CompareContent(FAlgorithmOID, SB_OID_EDDSA_SIGNATURE))
			{
				// The signature OID must come with no parameters field at all.
				if (Tag.Count != 1)
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
			else
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
		}

		/// <summary>
		/// Only the public-key OID writes a parameters field; for the signature OID Tag is left
		/// unchanged, which matches the Count == 1 that LoadParameters demands.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			if (CompareContent(FAlgorithmOID, SB_OID_EDDSA_PUBLIC_KEY))
			{
				// This appends the field at index 1, which the lines below then fill in.
				Tag.AddField(false);

				byte id;
				// These codes are the reverse of the switch in LoadParameters, so edvEd448 saves
				// as 3 and loads back as edvEd448.
				switch (FVariant)
				{
					case TSBEdDSAAlgorithmVariant.edvEd25519:
						id = 1;
						break;

					case TSBEdDSAAlgorithmVariant.edvEd448:
						id = 3;
						break;

					case TSBEdDSAAlgorithmVariant.edvEd25519ph:
						id = 2;
						break;

					case TSBEdDSAAlgorithmVariant.edvEd448ph:
						id = 4;
						break;

					default:
						id = 0;
						break;
				}

				Tag.GetField(1).TagId = 10;
				((TElASN1SimpleTag)(Tag.GetField(1))).Content = GetByteArrayFromByte(id);
			}
		}

		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return (CompareContent(OID, SB_OID_EDDSA_PUBLIC_KEY) || CompareContent(OID, SB_OID_EDDSA_SIGNATURE));
		}

		internal override void SetAlgorithmOID(byte[] Value)
		{
			base.SetAlgorithmOID(Value);
		}

		internal void SetVariant(TSBEdDSAAlgorithmVariant Value)
		{
			FVariant = Value;
		}

		/// <summary>
		/// Which OID is held decides whether the identifier counts as a signature or a public-key
		/// algorithm.
		/// </summary>
		internal override bool GetIsSignatureAlgorithm()
		{
			return CompareContent(FAlgorithmOID, SB_OID_EDDSA_SIGNATURE);
		}

		internal override bool GetIsPublicKeyAlgorithm()
		{
			return CompareContent(FAlgorithmOID, SB_OID_EDDSA_PUBLIC_KEY);
		}

		internal override bool GetIsEncryptionAlgorithm()
		{
			return false;
		}

		internal override int GetSignatureHashAlgorithm()
		{
			return 32767;
		}

		/// <summary>
		/// The defaults are the public-key OID with Ed25519, so SaveParameters on a new instance
		/// writes code 1.
		/// </summary>
		public TElEdDSAAlgorithmIdentifier()
			: base()
		{
			AlgorithmOID = SB_OID_EDDSA_PUBLIC_KEY;
			FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			// Only another EdDSA identifier supplies a variant to copy; any other type raises an
			// error once base.Assign has run.
			if (Source is TElEdDSAAlgorithmIdentifier)
			{
				FVariant = ((TElEdDSAAlgorithmIdentifier)Source).FVariant;
			}
			else
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
		}

		/// <summary>
		/// Determines the EdDSA algorithm variant used.
		/// </summary>
		public TSBEdDSAAlgorithmVariant Variant
		{
			get { return FVariant; }
			set { SetVariant(value); }
		}
	}
}
