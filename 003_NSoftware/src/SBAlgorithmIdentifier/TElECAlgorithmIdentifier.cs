/*
 * Converts elliptic-curve key parameters between an ASN.1 tag tree and fields on the object, in
 * both directions. LoadParameters reads field 1 of the given tag, and SaveParameters writes field
 * 1 of it. Field 1 takes one of three forms: an object identifier naming a curve, a NULL that
 * marks an implicit curve, or a SEQUENCE that spells out the curve explicitly. In the explicit
 * form, the field description comes first, then the coefficients with an optional seed, then the
 * base, the order, and optional cofactor and hash entries. EstimateOutputSize chooses between the
 * same three forms as SaveParameters, so the two methods must be changed together.
 */
using System;
using SBConstants;
using SBUtils;
using SBASN1Tree;

namespace SBAlgorithmIdentifier
{
	/// <summary>
	/// Holds the parameters of an elliptic-curve key algorithm identifier. It reports itself as a
	/// public-key algorithm only, not as a signature or encryption algorithm.
	/// </summary>
	public class TElECAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Values for FFieldType. Only FieldTypeFp and FieldTypeF2m select an encoding branch in
		/// SaveParameters and EstimateOutputSize.
		/// </summary>
		private const int FieldTypeUnknown = 24576;
		private const int FieldTypeFp = 24577;
		private const int FieldTypeF2m = 24578;
		/// <summary>
		/// The constructor assigns this to FHashAlgorithm, so a new object writes a hash entry on
		/// save unless the caller sets HashAlgorithm to HashAlgorithmUnknown.
		/// </summary>
		private const int DefaultHashAlgorithm = 28929;
		/// <summary>
		/// When FHashAlgorithm equals this value, SaveParameters leaves out the trailing hash
		/// SEQUENCE.
		/// </summary>
		private const int HashAlgorithmUnknown = 32767;

		internal int FVersion;
		internal byte[] FCurve;
		internal byte[] FFieldID;
		internal int FFieldType;
		internal byte[] FBasis;
		internal int FM;
		internal int FK1;
		internal int FK2;
		internal int FK3;
		internal int FK4;
		internal int FHashAlgorithm;
		/// <summary>
		/// FImplicitCurve takes precedence over FSpecifiedCurve and FCurve when saving.
		/// LoadParameters sets the two flags so that at most one of them is true.
		/// </summary>
		internal bool FSpecifiedCurve;
		internal bool FCompressPoints;
		internal bool FHybridPoints;
		internal bool FImplicitCurve;
		internal byte[] FSeed;
		internal byte[] FP;
		internal byte[] FN;
		internal int FH;
		internal byte[] FA;
		internal byte[] FB;
		internal byte[] FX;
		internal byte[] FY;
		internal byte[] FBase;

		/// <summary>
		/// Parses field 1 of Tag as ASN.1: tag 6 is an object identifier, 48 a SEQUENCE, 2 an
		/// INTEGER, 4 an OCTET STRING, 3 a BIT STRING and 5 a NULL. Any structural mismatch throws
		/// EElAlgorithmIdentifierError. On a throw, fields assigned before that point keep their
		/// new values. FFieldType and the curve values are only changed on the explicit-SEQUENCE
		/// path.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			byte[] Content = null;
			TElASN1ConstrainedTag CurveTag;
			int I;

			Content = new byte[0];

			// Field 0 is not examined here. The parameters are always taken from field 1, so at
			// least two fields are required.
			if (Tag.Count < 2)
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

			// Named-curve form: the raw object identifier bytes are stored in FCurve and no curve
			// values are touched.
			if (Tag.GetField(1).CheckType(6, false))
			{
				FCurve = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
				FSpecifiedCurve = false;
				FImplicitCurve = false;
			}
			else if (Tag.GetField(1).CheckType(48, true))
			{
				// The explicit curve must have at least five fields in order: INTEGER version,
				// field-ID SEQUENCE, curve SEQUENCE, OCTET STRING base and INTEGER order. Further
				// fields are optional and handled by the loop below.
				CurveTag = (TElASN1ConstrainedTag)Tag.GetField(1);
				if (CurveTag.Count < 5 ||
					(!CurveTag.GetField(0).CheckType(2, false)) ||
					(!CurveTag.GetField(1).CheckType(48, true)) ||
					(!CurveTag.GetField(2).CheckType(48, true)) ||
					(!CurveTag.GetField(3).CheckType(4, false)) ||
					(!CurveTag.GetField(4).CheckType(2, false)))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

				FSpecifiedCurve = true;
				FImplicitCurve = false;
				FVersion = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1CustomTag)CurveTag.GetField(0));
				// Only versions 1 to 3 are accepted. The version also decides below whether the
				// seed is mandatory.
				if ((Version < 1) || (Version > 3))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

				if (!CurveTag.GetField(1).CheckType(48, true))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				CurveTag = (TElASN1ConstrainedTag)CurveTag.GetField(1);

				// The field-ID SEQUENCE must be exactly an OID followed by one parameter. The OID
				// decides how that parameter is read.
				if ((CurveTag.Count != 2) || (!CurveTag.GetField(0).CheckType(6, false)))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

				Content = ((TElASN1SimpleTag)CurveTag.GetField(0)).Content;
				if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
				{
					if (!CurveTag.GetField(1).CheckType(2, false))
						throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

					// Leading zero bytes are trimmed from the INTEGER content. For example, a
					// content of 00 FF 01 gives FP = FF 01.
					FP = SBUtils.__Global.TrimLeadingZeros(((TElASN1SimpleTag)CurveTag.GetField(1)).Content);
					FFieldType = FieldTypeFp;
				}
				else
				{
					if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
					{
						if (!CurveTag.GetField(1).CheckType(48, true))
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");


						CurveTag = (TElASN1ConstrainedTag)CurveTag.GetField(1);
						// For the F2M field type, the parameter is a three-element SEQUENCE:
						// INTEGER m, a basis OID and a basis-specific parameter.
						if ((CurveTag.Count != 3) ||
							(!CurveTag.GetField(0).CheckType(2, false)) ||
							(!CurveTag.GetField(1).CheckType(6, false)))
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

						FM = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1CustomTag)CurveTag.GetField(0));
						if (SBUtils.__Global.CompareContent(((TElASN1SimpleTag)CurveTag.GetField(1)).Content, SBConstants.__Global.SB_OID_FLD_BASIS_N))
						{
							throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
						}
						else if (SBUtils.__Global.CompareContent(((TElASN1SimpleTag)CurveTag.GetField(1)).Content, SBConstants.__Global.SB_OID_FLD_BASIS_T))
						{
							if (!CurveTag.GetField(2).CheckType(2, false))
								throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

							// With the BASIS_T OID, only FK1 comes from the data. FP is emptied
							// and the other K values are zeroed, so that SaveParameters picks the
							// BASIS_T encoding again.
							FP = SBUtils.__Global.EmptyArray();
							FK1 = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1CustomTag)CurveTag.GetField(2));
							FK2 = 0;
							FK3 = 0;
							FK4 = 0;
							FFieldType = FieldTypeF2m;
						}
						else if (SBUtils.__Global.CompareContent(((TElASN1SimpleTag)CurveTag.GetField(1)).Content, SBConstants.__Global.SB_OID_FLD_BASIS_P))
						{
							if (!CurveTag.GetField(2).CheckType(48, true))
								throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

							CurveTag = (TElASN1ConstrainedTag)CurveTag.GetField(2);
							// The BASIS_P parameter needs at least three INTEGERs. Only the first
							// three are read into FK1 to FK3.
							if ((CurveTag.Count < 3) || (!CurveTag.GetField(0).CheckType(2, false)) ||
								(!CurveTag.GetField(1).CheckType(2, false)) || (!CurveTag.GetField(2).CheckType(2, false)))
								throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

							FP = SBUtils.__Global.EmptyArray();
							FK1 = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1CustomTag)CurveTag.GetField(0));
							FK2 = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1CustomTag)CurveTag.GetField(1));
							FK3 = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1CustomTag)CurveTag.GetField(2));
							FK4 = 0;
							// The three values must be positive and strictly increasing. For
							// example, 1, 2, 3 passes, while 2, 2, 5 and 0, 1, 2 are rejected.
							if ((this.K1 <= 0) || (this.K2 <= this.K1) || (this.K3 <= this.K2))
								throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

							FFieldType = FieldTypeF2m;
						}
						else
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
					}
					else
					{
						throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
					}
				}

				// CurveTag was moved into the nested field-ID structure above, so the curve
				// SEQUENCE at index 2 is fetched again from the top-level parameters.
				CurveTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)Tag.GetField(1)).GetField(2));
				// The curve SEQUENCE holds two OCTET STRINGs, a and b, optionally followed by a
				// BIT STRING seed. Versions 2 and 3 require the seed.
				if ((CurveTag.Count < 2) || (CurveTag.Count > 3) || (!CurveTag.GetField(0).CheckType(4, false)) || (!CurveTag.GetField(1).CheckType(4, false)))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

				if ((this.Version > 1) && (CurveTag.Count != 3))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

				if ((CurveTag.Count == 3) &&
					(!CurveTag.GetField(2).CheckType(3, false)))
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");

				// FA and FB are stored as the raw OCTET STRING content, without the leading-zero
				// trimming applied to FP and FN.
				FA = ((TElASN1SimpleTag)CurveTag.GetField(0)).Content;
				FB = ((TElASN1SimpleTag)CurveTag.GetField(1)).Content;
				// The seed BIT STRING's leading unused-bits byte is not part of the seed.
				if (CurveTag.Count == 3)
					this.Seed = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)CurveTag.GetField(2)).Content, 1, int.MaxValue);

				// Goes back to the top-level explicit SEQUENCE to read the base at index 3 and the
				// order at index 4. Their types were already checked at the start of this branch.
				CurveTag = (TElASN1ConstrainedTag)Tag.GetField(1);
				FBase = ((TElASN1SimpleTag)CurveTag.GetField(3)).Content;
				FN = SBUtils.__Global.TrimLeadingZeros(((TElASN1SimpleTag)CurveTag.GetField(4)).Content);

				// Each trailing field from index 5 on must be an INTEGER or a SEQUENCE, otherwise
				// parsing fails. If several INTEGERs appear, the last one is kept in FH.
				for (I = 5; I <= CurveTag.Count - 1; I++)
				{
					if (CurveTag.GetField(I).CheckType(2, false))
					{
						FH = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1CustomTag)CurveTag.GetField(I));
					}
					else if (CurveTag.GetField(I).CheckType(48, true))
					{
						// A SEQUENCE only updates FHashAlgorithm when its first element is an OID.
						// An empty SEQUENCE, or one with a different first element, is skipped,
						// and the previous hash value stays.
						if ((((TElASN1ConstrainedTag)CurveTag.GetField(I)).Count > 0) &&
							(((TElASN1ConstrainedTag)CurveTag.GetField(I)).GetField(0).CheckType(6, false)))
						{
							FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)((TElASN1ConstrainedTag)CurveTag.GetField(I)).GetField(0)).Content);
						}
					}
					else
						throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
			}
			else if (Tag.GetField(1).CheckType(5, false))
			{
				// NULL form: only the flags change, and all stored curve values keep whatever they
				// held before.
				FImplicitCurve = true;
				FSpecifiedCurve = false;
			}
			else
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
		}

		/// <summary>
		/// Appends the parameters as field 1 of Tag. It indexes the new field as GetField(1), so
		/// Tag must already hold exactly one field when this is called. The form is chosen in this
		/// order: implicit, then named, then explicit.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag CurveTag;
			if (FImplicitCurve)
			{
				Tag.AddField(false);
				Tag.GetField(1).TagId = 5;
			}
			else if ((!FSpecifiedCurve) && (FCurve != null && FCurve.Length > 0))
			{
				// The named form is used only when FSpecifiedCurve is false and FCurve is
				// non-empty. Otherwise the explicit SEQUENCE is written even when FSpecifiedCurve
				// is false.
				Tag.AddField(false);
				Tag.GetField(1).TagId = 6;
				((TElASN1SimpleTag)Tag.GetField(1)).Content = FCurve;
			}
			else
			{
				Tag.AddField(true);
				Tag.GetField(1).TagId = 48;
				CurveTag = (TElASN1ConstrainedTag)Tag.GetField(1);
				CurveTag.AddField(false);
				// Version 1 is written whatever FVersion holds. As a result, the seed stays
				// optional for LoadParameters when it reads this output back.
				SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)CurveTag.GetField(0), 1);

				CurveTag.AddField(true);
				CurveTag = (TElASN1ConstrainedTag)CurveTag.GetField(1);
				CurveTag.TagId = 48;
				CurveTag.AddField(false);
				((TElASN1CustomTag)CurveTag.GetField(0)).TagId = 6;
				// FP is written through WriteASN1TagData, while FM and the K values go through
				// ASN1WriteInteger.
				if (this.FieldType == FieldTypeFp)
				{
					((TElASN1SimpleTag)CurveTag.GetField(0)).Content = SBConstants.__Global.SB_OID_FLD_TYPE_FP;
					CurveTag.AddField(false);
					((TElASN1CustomTag)CurveTag.GetField(1)).TagId = 2;
					SBAlgorithmIdentifier.__Global.WriteASN1TagData((TElASN1SimpleTag)CurveTag.GetField(1), FP);
				}
				else
				{
					if (this.FieldType == FieldTypeF2m)
					{
						((TElASN1SimpleTag)CurveTag.GetField(0)).Content = SBConstants.__Global.SB_OID_FLD_TYPE_F2M;
						CurveTag.AddField(true);
						CurveTag.GetField(1).TagId = 48;
						CurveTag = (TElASN1ConstrainedTag)CurveTag.GetField(1);
						CurveTag.AddField(false);
						SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)CurveTag.GetField(0), FM);
						CurveTag.AddField(false);
						CurveTag.GetField(1).TagId = 6;
						// The choice of basis mirrors LoadParameters. If K2 or K3 is zero, the
						// BASIS_T form is written with FK1 alone. Otherwise the BASIS_P form is
						// written with FK1, FK2 and FK3. FK4 is never written.
						if (this.K2 == 0 || this.K3 == 0)
						{
							((TElASN1SimpleTag)CurveTag.GetField(1)).Content = SBConstants.__Global.SB_OID_FLD_BASIS_T;
							CurveTag.AddField(false);
							SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)CurveTag.GetField(2), FK1);
						}
						else
						{
							((TElASN1SimpleTag)CurveTag.GetField(1)).Content = SBConstants.__Global.SB_OID_FLD_BASIS_P;
							CurveTag.AddField(true);
							CurveTag.GetField(2).TagId = 48;
							CurveTag = (TElASN1ConstrainedTag)CurveTag.GetField(2);
							CurveTag.AddField(false);
							CurveTag.AddField(false);
							CurveTag.AddField(false);
							SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)CurveTag.GetField(0), FK1);
							SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)CurveTag.GetField(1), FK2);
							SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)CurveTag.GetField(2), FK3);
						}
					}
					else
						return;
				}

				// Back at the explicit SEQUENCE, the curve SEQUENCE is added at index 2, after the
				// version and the field ID.
				CurveTag = (TElASN1ConstrainedTag)Tag.GetField(1);
				CurveTag.AddField(true);
				CurveTag.GetField(2).TagId = 48;
				CurveTag = (TElASN1ConstrainedTag)CurveTag.GetField(2);
				CurveTag.AddField(false);
				CurveTag.GetField(0).TagId = 4;
				((TElASN1SimpleTag)CurveTag.GetField(0)).Content = FA;
				CurveTag.AddField(false);
				CurveTag.GetField(1).TagId = 4;
				((TElASN1SimpleTag)CurveTag.GetField(1)).Content = FB;
				// A zero byte is put in front of FSeed to form the BIT STRING content.
				// LoadParameters drops that first byte again, so the seed round-trips. The seed
				// field is left out when FSeed is empty.
				if (this.Seed != null && this.Seed.Length > 0)
				{
					CurveTag.AddField(false);
					CurveTag.GetField(2).TagId = 3;
					((TElASN1SimpleTag)CurveTag.GetField(2)).Content = SBUtils.__Global.SBConcatArrays((byte)0, FSeed);
				}

				// Base and order go at indexes 3 and 4, which are the positions LoadParameters
				// expects.
				CurveTag = (TElASN1ConstrainedTag)Tag.GetField(1);
				CurveTag.AddField(false);
				((TElASN1CustomTag)CurveTag.GetField(3)).TagId = 4;
				((TElASN1SimpleTag)CurveTag.GetField(3)).Content = FBase;

				CurveTag.AddField(false);
				((TElASN1CustomTag)CurveTag.GetField(4)).TagId = 2;
				SBAlgorithmIdentifier.__Global.WriteASN1TagData((TElASN1SimpleTag)CurveTag.GetField(4), FN);

				// The cofactor is written only when H is positive, so the hash SEQUENCE lands at
				// index 5 or 6. GetField(Count - 1) below always addresses the SEQUENCE that was
				// just added.
				if (this.H > 0)
				{
					CurveTag.AddField(false);
					SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)CurveTag.GetField(5), FH);
				}

				// Writes SEQUENCE { hash OID, NULL }. LoadParameters reads back only the OID.
				if (FHashAlgorithm != HashAlgorithmUnknown)
				{
					CurveTag.AddField(true);
					((TElASN1ConstrainedTag)CurveTag.GetField(CurveTag.Count - 1)).TagId = 48;
					((TElASN1ConstrainedTag)CurveTag.GetField(CurveTag.Count - 1)).AddField(false);
					((TElASN1ConstrainedTag)CurveTag.GetField(CurveTag.Count - 1)).AddField(false);
					((TElASN1CustomTag)((TElASN1ConstrainedTag)CurveTag.GetField(CurveTag.Count - 1)).GetField(0)).TagId = 6;
					((TElASN1SimpleTag)((TElASN1ConstrainedTag)CurveTag.GetField(CurveTag.Count - 1)).GetField(0)).Content = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
					((TElASN1CustomTag)((TElASN1ConstrainedTag)CurveTag.GetField(CurveTag.Count - 1)).GetField(1)).TagId = 5;
				}
			}
		}

		/// <summary>
		/// Accepts only an OID whose bytes match SB_OID_EC_KEY, which is the same value the
		/// constructor assigns to AlgorithmOID.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			bool Result = SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_KEY);
			return Result;
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			bool Result = false;
			return Result;
		}

		internal override bool GetIsPublicKeyAlgorithm()
		{
			bool Result = true;
			return Result;
		}

		internal override bool GetIsEncryptionAlgorithm()
		{
			bool Result = false;
			return Result;
		}

		/// <summary>
		/// Each byte-array setter stores the result of CloneArray on the given value. The matching
		/// property getters return the stored field itself.
		/// </summary>
		internal void SetCurve(byte[] V)
		{
			FCurve = SBUtils.__Global.CloneArray(V);
		}

		internal void SetFieldID(byte[] V)
		{
			FFieldID = SBUtils.__Global.CloneArray(V);
		}

		internal void SetBasis(byte[] V)
		{
			FBasis = SBUtils.__Global.CloneArray(V);
		}

		internal void SetSeed(byte[] V)
		{
			FSeed = SBUtils.__Global.CloneArray(V);
		}

		internal void SetP(byte[] V)
		{
			FP = SBUtils.__Global.CloneArray(V);
		}

		internal void SetN(byte[] V)
		{
			FN = SBUtils.__Global.CloneArray(V);
		}

		internal void SetA(byte[] V)
		{
			FA = SBUtils.__Global.CloneArray(V);
		}

		internal void SetB(byte[] V)
		{
			FB = SBUtils.__Global.CloneArray(V);
		}

		internal void SetX(byte[] V)
		{
			FX = SBUtils.__Global.CloneArray(V);
		}

		internal void SetY(byte[] V)
		{
			FY = SBUtils.__Global.CloneArray(V);
		}

		internal void SetBase(byte[] V)
		{
			FBase = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Starts in the explicit-curve save path, because both flags are false and FCurve is
		/// empty. FFieldType is unknown, so SaveParameters writes no field-specific parameters
		/// until a field type is set.
		/// </summary>
		public TElECAlgorithmIdentifier()
		{
			FVersion = 1;
			FCurve = SBUtils.__Global.EmptyArray();
			FFieldID = SBUtils.__Global.EmptyArray();
			FFieldType = FieldTypeUnknown;
			FBasis = SBUtils.__Global.EmptyArray();
			FM = 0;
			FK1 = 0;
			FK2 = 0;
			FK3 = 0;
			FK4 = 0;
			// A new object therefore includes a hash entry when saved.
			FHashAlgorithm = DefaultHashAlgorithm;
			FSpecifiedCurve = false;
			FCompressPoints = false;
			FHybridPoints = false;
			FImplicitCurve = false;
			FSeed = SBUtils.__Global.EmptyArray();
			FP = SBUtils.__Global.EmptyArray();
			FN = SBUtils.__Global.EmptyArray();
			FH = 0;
			FA = SBUtils.__Global.EmptyArray();
			FB = SBUtils.__Global.EmptyArray();
			FX = SBUtils.__Global.EmptyArray();
			FY = SBUtils.__Global.EmptyArray();
			FBase = SBUtils.__Global.EmptyArray();
			AlgorithmOID = SBConstants.__Global.SB_OID_EC_KEY;
		}

		/// <summary>
		/// Each byte-array field is released through ReleaseArray before the base class is
		/// destroyed.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FCurve);
			SBUtils.__Global.ReleaseArray(ref FFieldID);
			SBUtils.__Global.ReleaseArray(ref FBasis);
			SBUtils.__Global.ReleaseArray(ref FSeed);
			SBUtils.__Global.ReleaseArray(ref FP);
			SBUtils.__Global.ReleaseArray(ref FN);
			SBUtils.__Global.ReleaseArray(ref FA);
			SBUtils.__Global.ReleaseArray(ref FB);
			SBUtils.__Global.ReleaseArray(ref FX);
			SBUtils.__Global.ReleaseArray(ref FY);
			SBUtils.__Global.ReleaseArray(ref FBase);
			base.Destroy();
		}

		 /// <summary>
		 /// The base state is copied before the type check, so a source of another type throws only
		 /// after base.Assign has already run. Byte arrays are taken through CloneArray, while
		 /// numbers and flags are assigned directly.
		 /// </summary>
		 public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (!(Source is TElECAlgorithmIdentifier))
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");

			FVersion = ((TElECAlgorithmIdentifier)Source).FVersion;
			FCurve = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FCurve);
			FFieldID = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FFieldID);
			FFieldType = ((TElECAlgorithmIdentifier)Source).FFieldType;
			FBasis = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FBasis);
			FM = ((TElECAlgorithmIdentifier)Source).FM;
			FK1 = ((TElECAlgorithmIdentifier)Source).FK1;
			FK2 = ((TElECAlgorithmIdentifier)Source).FK2;
			FK3 = ((TElECAlgorithmIdentifier)Source).FK3;
			FK4 = ((TElECAlgorithmIdentifier)Source).FK4;
			FHashAlgorithm = ((TElECAlgorithmIdentifier)Source).FHashAlgorithm;
			FSpecifiedCurve = ((TElECAlgorithmIdentifier)Source).FSpecifiedCurve;
			FCompressPoints = ((TElECAlgorithmIdentifier)Source).FCompressPoints;
			FHybridPoints = ((TElECAlgorithmIdentifier)Source).FHybridPoints;
			FImplicitCurve = ((TElECAlgorithmIdentifier)Source).FImplicitCurve;
			FSeed = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FSeed);
			FP = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FP);
			FN = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FN);
			FH = ((TElECAlgorithmIdentifier)Source).FH;
			FA = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FA);
			FB = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FB);
			FX = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FX);
			FY = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FY);
			FBase = SBUtils.__Global.CloneArray(((TElECAlgorithmIdentifier)Source).FBase);
		}

		/// <summary>
		/// Returns an approximate byte count for the saved parameters, built from fixed allowances
		/// plus the lengths of the stored arrays. The form is chosen with the same precedence as
		/// SaveParameters. For example, an implicit curve gives 32 + 2 + 64 = 98, and a named curve
		/// with a 9-byte OID gives 32 + 2 + 9 + 64 = 107.
		/// </summary>
		public int EstimateOutputSize()
		{
			int Result = 0;
			Result += 32;
			if (this.ImplicitCurve)
				Result += 2;
			else if ((!this.SpecifiedCurve) && (this.Curve != null && this.Curve.Length > 0))
				Result += 2 + ((this.Curve != null) ? this.Curve.Length : 0);
			else
			{
				// For the explicit form, a field type other than Fp or F2m adds nothing for the
				// field-ID part. The coefficients, seed, base, order and fixed overheads below are
				// added whatever the field type.
				Result += 10;
				if (this.FieldType == FieldTypeFp)
					Result += 2 + 14 + ((this.P != null) ? this.P.Length : 0);
				else if (this.FieldType == FieldTypeF2m)
				{
					Result += 30;
					if (this.K2 == 0 || this.K3 == 0)
						Result += 4 + 14 + 4 + 2;
					else
						Result += 4 + 22 + 4 + 4 + 16 + 2;
				}

				Result += 8 + ((this.A != null) ? this.A.Length : 0) + 4 + ((this.B != null)? this.B.Length : 0) + 4 + ((this.Seed != null) ? this.Seed.Length : 0) + 4 + ((this.Base != null) ? this.Base.Length : 0) + 4 + ((this.N != null) ? this.N.Length : 0) + 8 + 4 + 32;
			}

			// This fixed 64 is added to every form.
			Result += 64;

			return Result;
		}

		public int Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}

		public byte[] Curve
		{
			get { return FCurve; }
			set { SetCurve(value); }
		}

		public byte[] FieldID
		{
			get { return FFieldID; }
			set { SetFieldID(value); }
		}

		public int FieldType
		{
			get { return FFieldType; }
			set { FFieldType = value; }
		}

		public byte[] Basis
		{
			get { return FBasis; }
			set { SetBasis(value); }
		}

		public int M
		{
			get { return FM; }
			set { FM = value; }
		}

		public int K1
		{
			get { return FK1; }
			set { FK1 = value; }
		}

		public int K2
		{
			get { return FK2; }
			set { FK2 = value; }
		}

		public int K3
		{
			get { return FK3; }
			set { FK3 = value; }
		}

		public int K4
		{
			get { return FK4; }
			set { FK4 = value; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		public bool SpecifiedCurve
		{
			get { return FSpecifiedCurve; }
			set { FSpecifiedCurve = value; }
		}

		public bool CompressPoints
		{
			get { return FCompressPoints; }
			set { FCompressPoints = value; }
		}

		public bool HybridPoints
		{
			get { return FHybridPoints; }
			set { FHybridPoints = value; }
		}

		public bool ImplicitCurve
		{
			get { return FImplicitCurve; }
			set { FImplicitCurve = value; }
		}

		public byte[] Seed
		{
			get { return FSeed; }
			set { SetSeed(value); }
		}

		public byte[] P
		{
			get { return FP; }
			set { SetP(value); }
		}

		public byte[] N
		{
			get { return FN; }
			set { SetN(value); }
		}

		public int H
		{
			get { return FH; }
			set { FH = value; }
		}

		public byte[] A
		{
			get { return FA; }
			set { SetA(value); }
		}

		public byte[] B
		{
			get { return FB; }
			set { SetB(value); }
		}

		public byte[] X
		{
			get { return FX; }
			set { SetX(value); }
		}

		public byte[] Y
		{
			get { return FY; }
			set { SetY(value); }
		}

		public byte[] Base
		{
			get { return FBase; }
			set { SetBase(value); }
		}
	}
}
