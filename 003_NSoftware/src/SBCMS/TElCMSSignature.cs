/*
 * Rebuilds the typed view of one CMS signer from the raw attribute lists held by its PKCS#7 signer
 * record, FPKCS7Signer. AdjustSignerInfo first resets the unsigned-attribute holders, walks
 * UnauthenticatedAttributes and routes each attribute by OID into countersignatures, timestamps,
 * certificate and revocation data, validation timestamps or the policy store. It then resets the
 * signed-attribute holders and walks AuthenticatedAttributes the same way. Attributes left
 * unrecognized are copied, OID and values, into FCustomUnsignedAttributes or
 * FCustomSignedAttributes. Parse errors go to DefaultExceptionHandler, whose result decides
 * whether the exception is rethrown or the loop carries on.
 */
using System;
using SBASN1Tree;
using SBBaseClasses;
using SBCMS;
using SBConstants;
using SBCMSUtils;
using SBCustomCertStorage;
using SBCRLStorage;
using SBLists;
using SBPKCS7;
using SBPKCS7Utils;
using SBPKICommon;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;

namespace SBCMS
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElCMSSignature : TSBDisposableBase
	{
		/// <summary>
		/// Needs FPKCS7Signer to already hold its parsed attribute lists. Each call clears its
		/// target collections before filling them again, so calling it twice yields the same result
		/// rather than duplicates.
		/// </summary>
		protected internal void AdjustSignerInfo()
		{
			TElCMSSignature Self = this;

			int AttrCount = 0;
			int AttrIndex = 0;
			int ValueCount = 0;
			int ValueIndex = 0;

			byte[] AttrValue = SBUtils.__Global.EmptyArray();

			int ItemNum = 0;
			TElCMSSignature CMSSignature;
			TElCMSTimestamp Timestamp;
			bool Recognized;

			int AttrValueType = 0;

			TElASN1ConstrainedTag asn1Tag = null;

			TElASN1ConstrainedTag Tag = null;
			TElX509Certificate Cert = null;
			object Obj = null;
			int Size = 0;

			// These resets come before the walk so that results from an earlier call are replaced
			// rather than appended to.
			Self.ClearCountersignatures();
			Self.ClearTimestamps();
			FCertificateRefs.Clear();
			FCertificateValues.Clear();
			FSignaturePolicyStore.Clear();
			// Clear alone is followed by an explicit Included = false, so the store reads as
			// absent unless a policy-store attribute sets it again below.
			FSignaturePolicyStore.Included = false;
			Self.ClearValidationTimestamps();
			// A Count of 0 empties the custom list. Unrecognized attributes are appended below by
			// raising Count one at a time.
			FCustomUnsignedAttributes.Count = 0;
			AttrIndex = 0;
			// The attribute count is read once. The loop reads FPKCS7Signer and never modifies it.
			AttrCount = FPKCS7Signer.UnauthenticatedAttributes.Count;
			while (AttrIndex < AttrCount)
			{
				// Recognized is reset per attribute. It decides at the end of the iteration
				// whether the attribute is kept as a custom one.
				Recognized = false;
				// A countersignature attribute may carry several values. Each value is a full
				// signer encoding and is parsed into its own nested TElCMSSignature, built with
				// this object as its first argument.
				if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_COUNTER_SIGNATURE))
				{
					ValueCount = FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						// Each value is cloned so that parsing works on a private copy. The copy
						// is released after every value, whether or not parsing succeeded.
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]);
						try
						{
							CMSSignature = new TElCMSSignature((object)this, AttrValue);
							FCountersignatures.Add(CMSSignature);
							// Recognized becomes true once any value parses. An attribute with at
							// least one good value is therefore not copied into the custom list,
							// even if other values failed.
							Recognized = true;
						}
						catch (Exception  E)
						{
							// When the handler returns true the exception propagates out of
							// AdjustSignerInfo. Otherwise it is swallowed and the loop moves on to
							// the next value.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw; // Nothing to do - just pass on
						}

						SBUtils.__Global.ReleaseArray(ref AttrValue);
						ValueIndex++;
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN))
				{
					// Timestamp tokens are handled like countersignatures: one TElCMSTimestamp per
					// value, all collected in FTimestamps with no type assigned here.
					ValueCount = FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]);
						try
						{
							Timestamp = new TElCMSTimestamp((object)this, AttrValue);
							FTimestamps.Add(Timestamp);
							Recognized = true;
						}
						catch (Exception  E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw; // Nothing to do - just pass on
						}

						SBUtils.__Global.ReleaseArray(ref AttrValue);
						ValueIndex++;
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_CERTIFICATE_REFS))
				{
					try
					{
						// Single-valued attributes read only value 0. An attribute with no values
						// fails on that index and ends up in the handler below, leaving Recognized
						// false.
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[0]);
						try
						{
							FCertificateRefs.SetValue(AttrValue);
							FCertificateRefs.Included = true;
							Recognized = true;
						}
						finally
						{
							// The finally releases the cloned buffer even when SetValue throws,
							// before the outer catch runs.
							SBUtils.__Global.ReleaseArray(ref AttrValue);
						}
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_CERTIFICATE_VALUES))
				{
					try
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[0]);
						// The certificate-values attribute is expected to be one outer SEQUENCE
						// (tag 0x30) whose elements are each a complete encoded certificate.
						Tag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							if (Tag.LoadFromBuffer(AttrValue))
							{
								// Exactly one top-level element is required. For example, a buffer
								// that decodes to two top-level elements adds no certificates at
								// all.
								if ((Tag.Count == 1) && Tag.GetField(0).CheckType((byte)0x30, true))
								{
									asn1Tag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
									// AttrValue is reused as scratch space for each element's
									// encoding. The clone it held has already been consumed by
									// LoadFromBuffer.
									ValueCount = asn1Tag.Count;
									ValueIndex = 0;
									while (ValueIndex < ValueCount)
									{
										// Size starts at 0 and is passed by ref. The buffer is
										// then resized to the Size that comes back and saved
										// again, so the element's encoding ends up in a buffer of
										// exactly that length.
										Size = 0;
										asn1Tag.GetField(ValueIndex).SaveToBuffer(ref AttrValue, ref Size);
										SBUtils.__Global.SetLength(ref AttrValue, Size);
										asn1Tag.GetField(ValueIndex).SaveToBuffer(ref AttrValue, ref Size);
										SBUtils.__Global.SetLength(ref AttrValue, Size);
										Cert = new TElX509Certificate((TSBComponentBase)null);
										try
										{
											// Each certificate goes through a temporary object
											// that is freed in the finally after being handed to
											// FCertificateValues. A certificate that fails to load
											// is skipped, and the remaining elements are still
											// processed.
											Cert.LoadFromBuffer(AttrValue);
											FCertificateValues.Add(Cert, true);
										}
										catch (Exception  E)
										{
											if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
												throw; // Nothing to do - just pass on
										}
										finally
										{
											Obj = Cert;
											SBUtils.__Global.FreeAndNil(ref Obj);
											Cert = null;
										}

										ValueIndex++;
									}
								}
							}
						}
						finally
						{
							// Frees the ASN.1 tree and the scratch buffer even if decoding throws,
							// before the outer catch decides whether to rethrow.
							Obj = Tag;
							SBUtils.__Global.FreeAndNil(ref Obj);
							Tag = null;
							SBUtils.__Global.ReleaseArray(ref AttrValue);
						}

						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_REVOCATION_REFS))
				{
					try
					{
						// Revocation references mirror certificate references: the first value is
						// parsed by the holder's SetValue and Included is set on success.
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[0]);
						try
						{
							FRevocationRefs.SetValue(AttrValue);
							FRevocationRefs.Included = true;
							Recognized = true;
						}
						finally
						{
							SBUtils.__Global.ReleaseArray(ref AttrValue);
						}
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_REVOCATION_VALUES))
				{
					try
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[0]);
						// There is no inner finally here. If SetValue throws, the buffer is not
						// released in this branch; the error only reaches the handler.
						FRevocationValues.SetValue(AttrValue);
						FRevocationValues.Included = true;
						Recognized = true;
						SBUtils.__Global.ReleaseArray(ref AttrValue);
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_ESCTIMESTAMP))
				{
					// The ESC, certs-and-CRLs, and three archive timestamp kinds all share
					// FValidationTimestamps. The FTimestampType set on each entry is the only
					// thing that tells them apart.
					ValueCount = FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]);
						try
						{
							Timestamp = new TElCMSTimestamp((object)this, AttrValue);
							// The type is assigned after construction. Anything inside the
							// constructor that depends on the type therefore sees its default
							// value.
							Timestamp.FTimestampType = TSBCMSTimestampType.cvtESC;
							FValidationTimestamps.Add(Timestamp);
							Recognized = true;
						}
						catch (Exception  E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw; // Nothing to do - just pass on
						}

						SBUtils.__Global.ReleaseArray(ref AttrValue);
						ValueIndex++;
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_CERTCRLTIMESTAMP))
				{
					ValueCount = FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]);
						try
						{
							Timestamp = new TElCMSTimestamp((object)this, AttrValue);
							Timestamp.FTimestampType = TSBCMSTimestampType.cvtCertsAndCRLs;
							FValidationTimestamps.Add(Timestamp);
							Recognized = true;
						}
						catch (Exception  E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw; // Nothing to do - just pass on
						}

						SBUtils.__Global.ReleaseArray(ref AttrValue);
						ValueIndex++;
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP))
				{
					ValueCount = FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]);
						try
						{
							Timestamp = new TElCMSTimestamp((object)this, AttrValue);
							Timestamp.FTimestampType = TSBCMSTimestampType.cvtArchive;
							FValidationTimestamps.Add(Timestamp);
							Recognized = true;
						}
						catch (Exception  E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw; // Nothing to do - just pass on
						}

						SBUtils.__Global.ReleaseArray(ref AttrValue);
						ValueIndex++;
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP2))
				{
					ValueCount = FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]);
						try
						{
							Timestamp = new TElCMSTimestamp((object)this, AttrValue);
							Timestamp.FTimestampType = TSBCMSTimestampType.cvtArchive2;
							FValidationTimestamps.Add(Timestamp);
							Recognized = true;
							// Archive timestamps of this kind and of the next one switch
							// FPreserveUnsignedAttributes on. The flag is never switched off in
							// this method, so it stays set across later calls.
							FPreserveUnsignedAttributes = true;
						}
						catch (Exception  E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw; // Nothing to do - just pass on
						}

						SBUtils.__Global.ReleaseArray(ref AttrValue);
						ValueIndex++;
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP3))
				{
					ValueCount = FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]);
						try
						{
							Timestamp = new TElCMSTimestamp((object)this, AttrValue);
							Timestamp.FTimestampType = TSBCMSTimestampType.cvtArchive3;
							FValidationTimestamps.Add(Timestamp);
							Recognized = true;
							FPreserveUnsignedAttributes = true;
						}
						catch (Exception  E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw; // Nothing to do - just pass on
						}

						SBUtils.__Global.ReleaseArray(ref AttrValue);
						ValueIndex++;
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNATURE_POLICY_STORE))
				{
					try
					{
						AttrValue = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[0]);
						try
						{
							FSignaturePolicyStore.SetValue(AttrValue);
							FSignaturePolicyStore.Included = true;
							Recognized = true;
						}
						finally
						{
							SBUtils.__Global.ReleaseArray(ref AttrValue);
						}
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}

				if (!Recognized)
				{
					// Grows the list by one and fills the new last slot. For example, with Count 2
					// the new entry lands at ItemNum 2.
					FCustomUnsignedAttributes.Count = FCustomUnsignedAttributes.Count + 1;
					ItemNum = FCustomUnsignedAttributes.Count - 1;
					// The OID and every value are cloned, so the custom list owns copies
					// independent of FPKCS7Signer's buffers.
					FCustomUnsignedAttributes[ItemNum] = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes[AttrIndex]);
					// The new slot's value list is cleared first, so only this attribute's values
					// are kept in it.
					FCustomUnsignedAttributes.get_Values(ItemNum).Clear();
					ValueCount = FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						FCustomUnsignedAttributes.get_Values(ItemNum).Add(SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]));
						ValueIndex++;
					}
				}

				AttrIndex++;
			}

			// The signed-attribute holders are reset only after the unsigned pass, just before the
			// authenticated attributes are read.
			FSigningCertificate.Clear();
			// OA date zero serves as the "no signing time" value when no signing-time attribute is
			// present.
			FSigningTime = SBUtils.__Global.DateTimeFromOADate(0);
			FContentType = SBUtils.__Global.EmptyArray();
			FContentHints.Included = false;
			FContentReference.Included = false;
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FCommitmentTypeIndication.Clear();
			FSignerLocation.Clear();
			FSignerAttributes.Clear();
			FMessageDigest = SBUtils.__Global.EmptyArray();
			FCustomSignedAttributes.Count = 0;

			// Content timestamps are cleared here, not with the other timestamp lists, because
			// they come from the signed attributes.
			Self.ClearContentTimestamps();

			AttrIndex = 0;
			// Second pass: the same dispatch-by-OID scheme, applied to the authenticated (signed)
			// attributes.
			AttrCount = FPKCS7Signer.AuthenticatedAttributes.Count;
			while (AttrIndex < AttrCount)
			{
				Recognized = false;
				if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_CONTENT_TYPE))
				{
					try
					{
						// Signed values are read in place, not cloned. ASN1ReadSimpleValue returns
						// the inner content and reports its ASN.1 tag through AttrValueType.
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						AttrValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(AttrValue, ref AttrValueType);
						// Tag 6 is the ASN.1 OBJECT IDENTIFIER. Any other tag leaves Recognized
						// false, so the attribute is kept as a custom signed attribute.
						if (AttrValueType == 6)
						{
							FContentType = SBUtils.__Global.CloneArray(AttrValue);
							Recognized = true;
						}
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}

					SBUtils.__Global.ReleaseArray(ref AttrValue);
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNING_TIME))
				{
					try
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						AttrValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(AttrValue, ref AttrValueType);
						// Tag 23 is ASN.1 UTCTime and tag 24 is GeneralizedTime. Both are decoded
						// from their byte text into FSigningTime.
						if (AttrValueType == 23)
							FSigningTime = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(AttrValue), false);
						else if (AttrValueType == 24)
							FSigningTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(AttrValue));

						// Recognized is set whatever the tag. With a different tag, FSigningTime
						// keeps the OA-zero value set before the loop.
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}

					SBUtils.__Global.ReleaseArray(ref AttrValue);
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE))
				{
					try
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						// The v1 and v2 signing-certificate attributes share FSigningCertificate.
						// Its type is set before SetValue parses the value, and if both attributes
						// appear, the later one in the list overwrites the earlier.
						FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificate;
						FSigningCertificate.SetValue(AttrValue);
						FSigningCertificate.Included = true;
						FSigningCertificate.Signed = true;
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
						// This runs only when the handler swallows the error. It clears the type
						// and flags already assigned so that no half-filled signing certificate
						// remains.
						FSigningCertificate.Clear();
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNING_CERTIFICATEV2))
				{
					try
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificateV2;
						FSigningCertificate.SetValue(AttrValue);
						FSigningCertificate.Included = true;
						FSigningCertificate.Signed = true;
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
						FSigningCertificate.Clear();
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_CONTENT_HINTS))
				{
					try
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						FContentHints.SetValue(AttrValue);
						FContentHints.Included = true;
						FContentHints.Signed = true;
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_MIME_TYPE))
				{
					try
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						AttrValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(AttrValue, ref AttrValueType);
						// Tag 12 is ASN.1 UTF8String. The decoded text becomes FMimeType only when
						// the tag matches.
						if (AttrValueType == 12)
						{
							FMimeType = SBStrUtils.__Global.UTF8ToStr(AttrValue);
							Recognized = true;
						}
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_CONTENT_IDENTIFIER))
				{
					// This branch has no try, so a malformed content identifier propagates
					// straight out of AdjustSignerInfo.
					AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
					AttrValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(AttrValue, ref AttrValueType);
					// Tag 4 is ASN.1 OCTET STRING. Its raw contents are stored as
					// FContentIdentifier.
					if (AttrValueType == 4)
					{
						FContentIdentifier = SBUtils.__Global.CloneArray(AttrValue);
						Recognized = true;
					}

					SBUtils.__Global.ReleaseArray(ref AttrValue);
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_CONTENT_REFERENCE))
				{
					try
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						FContentReference.SetValue(AttrValue);
						FContentReference.Included = true;
						FContentReference.Signed = true;
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNATURE_POLICY))
				{
					try
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						FSignaturePolicy.SetValue(AttrValue);
						FSignaturePolicy.Included = true;
						FSignaturePolicy.Signed = true;
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_COMMITMENT_TYPE))
				{
					try
					{
						// The whole value list is passed, not just value 0, so several commitment
						// indications in one attribute are all handed to the holder.
						FCommitmentTypeIndication.SetValues(FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex));
						FCommitmentTypeIndication.Included = true;
						FCommitmentTypeIndication.Signed = true;
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNER_LOCATION))
				{
					try
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						FSignerLocation.SetValue(AttrValue);
						FSignerLocation.Included = true;
						FSignerLocation.Signed = true;
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if ((SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTES)) || (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2)))
				{
					try
					{
						// Both signer-attribute OIDs reach this branch. The V2 OID selects
						// saVersion2, and anything else selects saVersion1 before parsing.
						if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2))
							FSignerAttributes.Version = TSBCMSSignerAttributesVersion.saVersion2;
						else
							FSignerAttributes.Version = TSBCMSSignerAttributesVersion.saVersion1;

						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0];
						FSignerAttributes.SetValue(AttrValue);
						FSignerAttributes.Included = true;
						FSignerAttributes.Signed = true;
						Recognized = true;
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_CONTENT_TIMESTAMP))
				{
					// Content timestamps are multi-valued. Each value becomes a TElCMSTimestamp
					// typed cvtContent, and a failing value is skipped.
					ValueCount = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						AttrValue = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[ValueIndex];
						try
						{
							Timestamp = new TElCMSTimestamp((object)this, AttrValue);
							Timestamp.FTimestampType = TSBCMSTimestampType.cvtContent;
							FContentTimestamps.Add(Timestamp);
							Recognized = true;
						}
						catch (Exception  E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw; // Nothing to do - just pass on
						}

						ValueIndex++;
					}
				}
				else if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[AttrIndex], SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
				{
					try
					{
						// UnformatAttributeValue strips the attribute's encoding to yield the
						// digest bytes. The reported tag is not checked.
						FMessageDigest = SBASN1Tree.__Global.UnformatAttributeValue(FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[0], out AttrValueType);
					}
					catch (Exception  E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw; // Nothing to do - just pass on
					}
				}

				// Signed attributes that were not recognized are preserved exactly as the unsigned
				// ones are, with their OID and all values cloned.
				if (!Recognized)
				{
					FCustomSignedAttributes.Count = FCustomSignedAttributes.Count + 1;
					ItemNum = FCustomSignedAttributes.Count - 1;
					FCustomSignedAttributes[ItemNum] = SBUtils.__Global.CloneArray(FPKCS7Signer.AuthenticatedAttributes[AttrIndex]);
					FCustomSignedAttributes.get_Values(ItemNum).Clear();
					ValueCount = FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex).Count;
					ValueIndex = 0;
					while (ValueIndex < ValueCount)
					{
						FCustomSignedAttributes.get_Values(ItemNum).Add(SBUtils.__Global.CloneArray(FPKCS7Signer.AuthenticatedAttributes.get_Values(AttrIndex)[ValueIndex]));
						ValueIndex++;
					}
				}

				AttrIndex++;
			}
		}
		/// <summary>
		/// The parsed PKCS#7 signer whose attribute lists AdjustSignerInfo reads. The method never
		/// modifies it.
		/// </summary>
		protected internal SBPKCS7.TElPKCS7Signer FPKCS7Signer;
		protected internal bool FDestroyPKCS7Signer;
		/// <summary>
		/// Nested TElCMSSignature objects, one for each countersignature value that parsed.
		/// </summary>
		protected internal SBLists.ArrayList FCountersignatures;
		/// <summary>
		/// Timestamps built from timestamp-token attribute values.
		/// </summary>
		protected internal SBLists.ArrayList FTimestamps;
		/// <summary>
		/// Timestamps taken from the signed content-timestamp attribute, each typed cvtContent.
		/// </summary>
		protected internal SBLists.ArrayList FContentTimestamps;
		/// <summary>
		/// ESC, certs-and-CRLs and archive v1 to v3 timestamps, told apart by FTimestampType.
		/// </summary>
		protected internal SBLists.ArrayList FValidationTimestamps;
		/// <summary>
		/// Signed attributes with unmatched OIDs or failed parsing, stored as cloned OID and value
		/// copies.
		/// </summary>
		protected internal SBPKCS7Utils.TElPKCS7Attributes FCustomSignedAttributes;
		/// <summary>
		/// The unsigned counterpart of FCustomSignedAttributes, filled the same way from
		/// UnauthenticatedAttributes.
		/// </summary>
		protected internal SBPKCS7Utils.TElPKCS7Attributes FCustomUnsignedAttributes;
		protected internal object FSubject;
		protected internal TSBCMSSignatureState FState;
		protected internal int FPublicKeyAlgorithm;
		protected internal int FSigningOptions;
		protected internal byte[] FContentType;
		protected internal string FMimeType;
		/// <summary>
		/// Decoded from a UTCTime or GeneralizedTime value. OA date zero means the attribute was
		/// not present.
		/// </summary>
		protected internal System.DateTime FSigningTime;
		protected internal TElCMSSignaturePolicy FSignaturePolicy;
		protected internal TElCMSSigningCertificate FSigningCertificate;
		protected internal TElCMSContentHints FContentHints;
		protected internal byte[] FContentIdentifier;
		protected internal TElCMSContentReference FContentReference;
		protected internal TElCMSCommitmentTypeIndication FCommitmentTypeIndication;
		protected internal TElCMSSignerLocation FSignerLocation;
		protected internal TElCMSCertificateRefs FCertificateRefs;
		/// <summary>
		/// Receives every certificate that loaded from the certificate-values attribute.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertificateValues;
		protected internal TElCMSRevocationRefs FRevocationRefs;
		protected internal TElCMSRevocationValues FRevocationValues;
		/// <summary>
		/// Digest bytes taken from the message-digest signed attribute, or an empty array when it
		/// is absent.
		/// </summary>
		protected internal byte[] FMessageDigest;
		protected internal TElCMSSignerAttributes FSignerAttributes;
		protected internal TElCMSSignaturePolicyStore FSignaturePolicyStore;
		protected internal TSBCMSBeforeSignEvent FOnBeforeSign;
		protected internal TSBCMSBeforeVerifyEvent FOnBeforeVerify;
		protected internal SBCMSUtils.TSBCMSCertificateNeededEvent FOnCertificateNeeded;
		protected internal TSBCMSCertificateTrustedEvent FOnIsCertificateTrusted;
		protected internal SBTypes.TSBProgressEvent FOnProgress;
		protected internal TSBCMSCRLNeededEvent FOnCRLNeeded;
		protected internal TSBCMSOCSPResponseNeededEvent FOnOCSPResponseNeeded;
		protected internal TSBCMSItemValidatedEvent FOnItemValidated;
		protected internal bool FUsePSS;
		protected internal bool FUseCachedDigests;
		protected internal int FFingerprintAlgorithm;
		protected internal SBPKICommon.TSBCMSAdvancedSignatureValidity FLastValidationResult;
		protected internal SBCustomCertStorage.TElCustomCertStorage FInternalCertStorage;
		protected internal SBCustomCertStorage.TElCustomCertStorage FInternalTrustedCertStorage;
		protected internal bool FAuthenticodeMode;
		protected internal bool FLiberalMode;
		/// <summary>
		/// Set when an archive timestamp of type cvtArchive2 or cvtArchive3 is parsed.
		/// </summary>
		protected internal bool FPreserveUnsignedAttributes;
		protected internal SBCustomCertStorage.TElCustomCertStorage FValCertificates;
		protected internal SBCRLStorage.TElMemoryCRLStorage FValCRLs;
		protected internal SBLists.ArrayList FValOCSPs;
		protected internal SBX509.TSBCertificateValidity FValLastValidity;
		protected internal int FValLastReason;
	}
}
