/*
 * Encodes and decodes the CMS signer-attributes property, choosing its object identifier and ASN.1
 * layout from the version field. GetValue builds a SEQUENCE from the claimed attributes, certified
 * attribute bytes, attribute certificate type and signed assertions. It caches that SEQUENCE in
 * FValue and returns a copy, or only returns a copy of the cached bytes when FRecalculateValue is
 * false. SetValue clears all fields, parses a buffer back into them under the current version and
 * turns recalculation off, so Version must be set before loading. Version 1 holds either claimed
 * or certified attributes, while version 2 can hold all three optional parts in tag order [0],
 * [1], [2].
 */
using System;
using SBASN1Tree;
using SBCMS;
using SBCMSStructures;
using SBConstants;
using SBPKCS7Utils;
using SBTypes;
using SBUtils;

namespace SBCMS
{
	/// <summary>
	/// A CMS signer attributes property.
	/// </summary>
	public class TElCMSSignerAttributes : TElCMSProperty
	{
		/// <summary>
		/// Selects both the OID returned by GetObjectID and the layout used by GetValue and
		/// SetValue; the constructor starts it at version 1.
		/// </summary>
		protected internal TSBCMSSignerAttributesVersion FVersion;

		/// <summary>
		/// Certified attributes kept as one already encoded element, header included; an empty
		/// array means none, and GetValue then omits the part or, in version 1, falls back to
		/// claimed attributes.
		/// </summary>
		protected internal byte[] FCertifiedAttributesBinary;

		protected internal SBPKCS7Utils.TElPKCS7Attributes FClaimedAttributes;

		protected internal SBPKCS7Utils.TElPKCS7Attributes FSignedAssertions;

		/// <summary>
		/// Attribute certificate type as raw OID content bytes without tag or length; empty means
		/// no type, which selects the simpler [0] form for certified attributes in version 2.
		/// </summary>
		protected internal byte[] FAttributeCertificateType;

		protected internal override byte[] GetObjectID()
		{
			byte[] Result;
			if (FVersion == TSBCMSSignerAttributesVersion.saVersion2)
				Result = SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2;
			else
				Result = SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTES;
			return Result;
		}

		/// <summary>
		/// Returns a fresh copy each time, so callers can change the result without touching the
		/// cache in FValue.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			SBASN1Tree.TElASN1ConstrainedTag nullTag = null;
			SBASN1Tree.TElASN1ConstrainedTag subTag = null;
			SBASN1Tree.TElASN1ConstrainedTag subTag1 = null;
			SBASN1Tree.TElASN1ConstrainedTag subTag2 = null;
			SBASN1Tree.TElASN1SimpleTag util = null;
			int I;
			byte[] Buffer = null;

			if (FRecalculateValue) {
				Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try {
					Tag.TagId = ((byte) 48);
					if (FVersion == TSBCMSSignerAttributesVersion.saVersion2) {
						// Each version 2 part is written only when it has content, as an explicit
						// context tag [0], [1] or [2] wrapping one inner element, which is the
						// shape SetValue checks for.
						if (FClaimedAttributes.Count > 0) {
							nullTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
							nullTag.TagId = ((byte) 160);

							subTag = ((SBASN1Tree.TElASN1ConstrainedTag)(nullTag.GetField(nullTag.AddField(true))));
							// SaveAttributes fills subTag as a SEQUENCE (0x30) of the attributes.
							SBPKCS7Utils.__Global.SaveAttributes(subTag, FClaimedAttributes, 0x30);
						}

						if ((FCertifiedAttributesBinary != null ? FCertifiedAttributesBinary.Length : 0) > 0) {
							nullTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
							nullTag.TagId = ((byte) 161);
							subTag = ((SBASN1Tree.TElASN1ConstrainedTag)(nullTag.GetField(nullTag.AddField(true))));
							subTag.TagId = ((byte) 48);
							// With no attribute certificate type, certified attributes go under an
							// implicit [0] with the stored bytes as content. Otherwise they go
							// under [1] wrapping a SEQUENCE of the type as an OID (tag 6), then
							// the stored certified bytes written as they are.
							if ((FAttributeCertificateType != null ? FAttributeCertificateType.Length : 0) == 0) {
								util = ((SBASN1Tree.TElASN1SimpleTag)(subTag.GetField(subTag.AddField(false))));
								util.TagId = ((byte) 160);
								util.Content = FCertifiedAttributesBinary;
							}
							else {
								subTag1 = ((SBASN1Tree.TElASN1ConstrainedTag)(subTag.GetField(subTag.AddField(true))));
								subTag1.TagId = ((byte) 161);
								subTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(subTag1.GetField(subTag1.AddField(true))));
								subTag2.TagId = ((byte) 48);

								util = ((SBASN1Tree.TElASN1SimpleTag)(subTag2.GetField(subTag2.AddField(false))));
								util.TagId = ((byte) 6);
								util.Content = FAttributeCertificateType;

								util = ((SBASN1Tree.TElASN1SimpleTag)(subTag2.GetField(subTag2.AddField(false))));
								// With WriteHeader off, the stored certified bytes, which already
								// carry their own tag and length, go into the SEQUENCE unchanged
								// after the OID.
								util.WriteHeader = false;
								util.Content = FCertifiedAttributesBinary;
							}
						}

						if (FSignedAssertions.Count > 0) {
							nullTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
							nullTag.TagId = ((byte) 162);
							subTag = ((SBASN1Tree.TElASN1ConstrainedTag)(nullTag.GetField(nullTag.AddField(true))));
							SBPKCS7Utils.__Global.SaveAttributes(subTag, FSignedAssertions, 0x30);
						}
					}
					else {
						// Version 1 holds exactly one choice: certified bytes when present, as the
						// content of [1], otherwise the claimed attributes under [0], written even
						// when that collection is empty.
						if ((FCertifiedAttributesBinary != null ? FCertifiedAttributesBinary.Length : 0) > 0) {
							util = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
							util.TagId = ((byte) 161);
							util.Content = FCertifiedAttributesBinary;
						}
						else {
							nullTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
							nullTag.TagId = ((byte) 160);
							subTag = ((SBASN1Tree.TElASN1ConstrainedTag)(nullTag.GetField(nullTag.AddField(true))));
							SBPKCS7Utils.__Global.SaveAttributes(subTag, FClaimedAttributes, 0x30);
						}
					}
					// The first SaveToBuffer call, made with an empty buffer, reports the needed
					// length in I; the buffer is sized to it, the second call writes the encoding,
					// and the last SetLength trims to the written length.
					I = 0;
					Tag.SaveToBuffer(ref Buffer, ref I);
					SBUtils.__Global.SetLength(ref Buffer, I);
					Tag.SaveToBuffer(ref Buffer, ref I);
					SBUtils.__Global.SetLength(ref Buffer, I);
				}
				finally {
					object TempObjectP = Tag;
					SBUtils.__Global.FreeAndNil(ref TempObjectP);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag) TempObjectP;
				}
				// The cache keeps its own copy, so later changes to the returned array leave
				// FValue intact.
				FValue = SBUtils.__Global.CloneArray(Buffer);
			}
			else
				Buffer = SBUtils.__Global.CloneArray(FValue);
			return Buffer;
		}

		/// <summary>
		/// Parsing depends on FVersion, so the version must be chosen before this runs; existing
		/// contents are cleared first, and a structure mismatch raises EElCMSError 9240.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			SBASN1Tree.TElASN1ConstrainedTag F = null;
			SBASN1Tree.TElASN1ConstrainedTag N = null;
			SBASN1Tree.TElASN1ConstrainedTag D = null;
			int I;
			int J;

			Clear();
			base.SetValue(Value);
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!Tag.LoadFromBuffer(Value))
					throw new EElCMSError(9240, "Invalid signer attributes");
				// The buffer must hold exactly one top-level SEQUENCE.
				if ((Tag.Count != 1) || (!Tag.GetField(0).CheckType(((byte) 48), true)))
					throw new EElCMSError(9240, "Invalid signer attributes");
				F = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));

				if (FVersion == TSBCMSSignerAttributesVersion.saVersion2) {
					I = 0;
					if ((I < F.Count) && F.GetField(I).CheckType(((byte) 160), true)) {
						// A [0] without exactly one SEQUENCE inside is passed over without error;
						// a nonzero result from ProcessAttributes means the attributes could not
						// be read.
						if ((((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).Count == 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).GetField(0).CheckType(((byte) 48), true))) {
							N = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).GetField(0)));
							if (SBPKCS7Utils.__Global.ProcessAttributes(N, FClaimedAttributes) != ((byte) 0))
								throw new EElCMSError(9240, "Invalid signer attributes");
						}
						I++;
					}
					if ((I < F.Count) && F.GetField(I).CheckType(((byte) 161), true)) {
						if ((((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I))).Count == 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I))).GetField(0).CheckType(((byte) 48), true))) {
							N = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I))).GetField(0)));
							if (N.Count > 0) {
								// Certified attributes come in two forms: [0] holding the element
								// directly, or [1] holding a SEQUENCE of the type OID followed by
								// the element; in both, the element's full encoding is stored.
								if ((N.GetField(0).CheckType(((byte) 160), true)) && (((SBASN1Tree.TElASN1ConstrainedTag)(N.GetField(0))).Count > 0)) {
									SBASN1Tree.TElASN1CustomTag V = ((SBASN1Tree.TElASN1ConstrainedTag)(N.GetField(0))).GetField(0);
									J = 0;
									V.SaveToBuffer(ref FCertifiedAttributesBinary, ref J);
									SBUtils.__Global.SetLength(ref FCertifiedAttributesBinary, J);
									V.SaveToBuffer(ref FCertifiedAttributesBinary, ref J);
									SBUtils.__Global.SetLength(ref FCertifiedAttributesBinary, J);
								}
								else
									if ((N.GetField(0).CheckType(((byte) 161), true)) && (((SBASN1Tree.TElASN1ConstrainedTag)(N.GetField(0))).Count > 0) && (((SBASN1Tree.TElASN1ConstrainedTag)(N.GetField(0))).GetField(0).CheckType(((byte) 48), true))) {
									D = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(N.GetField(0))).GetField(0)));
									// The type is taken only when the SEQUENCE starts with a
									// primitive OID (tag 6); the certified element after it is
									// optional.
									if ((D.Count > 0) && (D.GetField(0).CheckType(((byte) 6), false))) {
										FAttributeCertificateType = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)(D.GetField(0))).Content);
										if (D.Count > 1) {
											SBASN1Tree.TElASN1CustomTag V = D.GetField(1);
											J = 0;
											V.SaveToBuffer(ref FCertifiedAttributesBinary, ref J);
											SBUtils.__Global.SetLength(ref FCertifiedAttributesBinary, J);
											V.SaveToBuffer(ref FCertifiedAttributesBinary, ref J);
											SBUtils.__Global.SetLength(ref FCertifiedAttributesBinary, J);
										}
									}
								}
							}
						}
						I++;
					}
					if ((I < F.Count) && F.GetField(I).CheckType(((byte) 162), true)) {
						if ((((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I))).Count == 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I))).GetField(0).CheckType(((byte) 48), true))) {
							N = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I))).GetField(0)));
							if (SBPKCS7Utils.__Global.ProcessAttributes(N, FSignedAssertions) != ((byte) 0))
								throw new EElCMSError(9240, "Invalid signer attributes");
						}
					}
				}
				else {
					// Version 1 requires exactly one element: either [0] with one SEQUENCE of
					// claimed attributes, or [1] with one element of certified attributes.
					if (F.Count != 1)
						throw new EElCMSError(9240, "Invalid signer attributes");
					if ((F.GetField(0).CheckType(((byte) 160), true)) && (((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).Count == 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).GetField(0).CheckType(((byte) 48), true))) {
						N = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).GetField(0)));
						if (SBPKCS7Utils.__Global.ProcessAttributes(N, FClaimedAttributes) != ((byte) 0))
							throw new EElCMSError(9240, "Invalid signer attributes");
					}
					else
						if ((F.GetField(0).CheckType(((byte) 161), true)) && (((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).Count == 1)) {
						// The single element inside [1] is stored with its header, and GetValue
						// writes it back as the content of [1], so loading and saving give the
						// same structure.
						I = 0;
						((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).GetField(0).SaveToBuffer(ref FCertifiedAttributesBinary, ref I);
						SBUtils.__Global.SetLength(ref FCertifiedAttributesBinary, I);
						((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(0))).GetField(0).SaveToBuffer(ref FCertifiedAttributesBinary, ref I);
						SBUtils.__Global.SetLength(ref FCertifiedAttributesBinary, I);
					}
					else
						throw new EElCMSError(9240, "Invalid signer attributes");
				}
			}
			finally {
				object TempObjectP = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObjectP);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) TempObjectP;
			}
			// With recalculation off, GetValue returns copies of FValue instead of re-encoding the
			// fields.
			FRecalculateValue = false;
		}

		protected internal void SetCertifiedAttributesBinary(byte[] V)
		{
			// Stores a copy, so later changes to the caller's array do not reach this object.
			FCertifiedAttributesBinary = SBUtils.__Global.CloneArray(V);
		}

		public TElCMSSignerAttributes() : base()
		{
			FClaimedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FSignedAssertions = new SBPKCS7Utils.TElPKCS7Attributes();
			FVersion = TSBCMSSignerAttributesVersion.saVersion1;
			FAttributeCertificateType = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			// Frees both attribute collections and releases the certified bytes before the base
			// cleanup, leaving the collection fields null.
			object TempObjectP = FClaimedAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObjectP);
			FClaimedAttributes = (SBPKCS7Utils.TElPKCS7Attributes) TempObjectP;
			TempObjectP = FSignedAssertions;
			SBUtils.__Global.FreeAndNil(ref TempObjectP);
			FSignedAssertions = (SBPKCS7Utils.TElPKCS7Attributes) TempObjectP;
			SBUtils.__Global.ReleaseArray(ref FCertifiedAttributesBinary);
			base.Destroy();
		}

		public void Clear()
		{
			// Resets every part to empty but leaves FVersion and FRecalculateValue as they are.
			FCertifiedAttributesBinary = SBUtils.__Global.EmptyArray();
			FClaimedAttributes.Count = 0;
			FSignedAssertions.Count = 0;
			FAttributeCertificateType = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// A collection containing claimed signer attributes.
		/// </summary>
		public SBPKCS7Utils.TElPKCS7Attributes ClaimedAttributes
		{
			get { return FClaimedAttributes; }
		}

		/// <summary>
		/// Binary-encoded certified signer attributes.
		/// </summary>
		public byte[] CertifiedAttributesBinary
		{
			get { return FCertifiedAttributesBinary; }
			set { SetCertifiedAttributesBinary(value); }
		}

		/// <summary>
		/// A collection containing signed assertions.
		/// </summary>
		public SBPKCS7Utils.TElPKCS7Attributes SignedAssertions
		{
			get { return FSignedAssertions; }
		}

		/// <summary>
		/// Determines the version of signer attributes encoding.
		/// </summary>
		public TSBCMSSignerAttributesVersion Version { get { return FVersion; } set { FVersion = value; } }

		/// <summary>
		/// The attribute certificate type.
		/// </summary>
		public byte[] AttributeCertificateType { get { return FAttributeCertificateType; } set { FAttributeCertificateType = value; } }
	}
}
