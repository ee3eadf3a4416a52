/*
 * Builds the unsigned attributes and signer-info encoding of a CMS signature, creates its
 * signing-certificate attribute, signs it and checks it. SaveUnsignedAttributes rebuilds the
 * unauthenticated attribute list in a fixed order from custom attributes, countersignatures,
 * timestamps and reference and value attributes. BeforeSave either calls it or, when unsigned
 * attributes are preserved, writes only new or updated archive v2/v3 timestamps into the existing
 * list. Save encodes the signer after BeforeSave has run, and countersignatures and timestamps go
 * through the same BeforeSave-then-Save pair. InternalSign gathers certificates and attributes
 * before SignSubject and then marks the state signed; InternalValidate requires that state before
 * it compares digests and verifies with the signer's public key.
 */
using System;
using System.Runtime.CompilerServices;
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using SBError;
using SBHashFunction;
using SBMessages;
using SBPKCS7;
using SBPKCS7Utils;
using SBPKICommon;
using SBPublicKeyCrypto;
using SBRDN;
using SBSignedCMSMessageV2;
using SBStrUtils;
using SBTSPClient;
using SBX509;
using SBX509Ext;
using SBCustomCertStorage;
using SBCMSUtils;
using SBTypes;
using SBBaseClasses;
using SBDC;
using SBCryptoProv;
using static SBConstants.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBX509.__Global;
using static SBPKCS7.__Global;

namespace SBCMS
{
	public partial class TElCMSSignature : TSBDisposableBase
	{
		/// <summary>
		/// Rebuilds Attrs in a fixed order: custom attributes, one attribute per countersignature,
		/// per timestamp, certificate refs, revocation refs, certificate values, revocation values,
		/// ESC and cert-CRL validation timestamps, then archive timestamps. attrIndex is the next
		/// free slot, and each append grows Count by one before writing the OID and the single
		/// encoded value.
		/// </summary>
		protected internal void SaveUnsignedAttributes(TElPKCS7Attributes Attrs)
		{
			TElCMSSignature eLCMSSignature = this;
			// Count is sized to the custom attributes so each slot can be written by index; each
			// slot's values are cleared before copying so a repeated save does not duplicate them.
			Attrs.Count = FCustomUnsignedAttributes.Count;
			int k;
			int last = FCustomUnsignedAttributes.Count - 1;
			int i = 0;
			// Loop pattern used throughout: if i <= last, last becomes an exclusive bound and the
			// do-while runs until i reaches it; with zero items last is -1 and the body is
			// skipped.
			if (i <= last)
			{
				last++;
				do
				{
					Attrs[i] = FCustomUnsignedAttributes[i];
					Attrs.get_Values(i).Clear();
					int lastValue = FCustomUnsignedAttributes.get_Values(i).Count - 1;
					k = 0;
					if (k <= lastValue)
					{
						lastValue++;
						do
						{
							Attrs.get_Values(i).Add(FCustomUnsignedAttributes.get_Values(i)[k]);
							k++;
						}
						while (k != lastValue);
					}
					i++;
				}
				while (i != last);
			}
			// Appends start after the copied custom attributes; e.g. with 2 custom attributes and
			// 1 countersignature, the countersignature goes to index 2 and attrIndex becomes 3.
			int attrIndex = Attrs.Count;
			last = eLCMSSignature.CountersignatureCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					// Each countersignature is prepared with BeforeSave and then encoded with
					// Save, and the bytes become the only value of a countersignature attribute.
					eLCMSSignature[i].BeforeSave();
					byte[] encoded = eLCMSSignature[i].Save();
					Attrs.Count = attrIndex + 1;
					Attrs[attrIndex] = (byte[])SB_OID_COUNTER_SIGNATURE;
					Attrs.get_Values(attrIndex).Add(encoded);
					attrIndex++;
					i++;
				}
				while (i != last);
			}
			last = eLCMSSignature.TimestampCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					eLCMSSignature.get_Timestamps(i).BeforeSave();
					byte[] encoded = eLCMSSignature.get_Timestamps(i).Save();
					Attrs.Count = attrIndex + 1;
					Attrs[attrIndex] = (byte[])SB_OID_TIMESTAMP_TOKEN;
					Attrs.get_Values(attrIndex).Add(encoded);
					attrIndex++;
					i++;
				}
				while (i != last);
			}
			// Refs are written only when marked Included and non-empty; an Included set with zero
			// IDs adds nothing.
			if (FCertificateRefs.Included && FCertificateRefs.CertIDCount > 0)
			{
				byte[] encoded = FCertificateRefs.GetValue();
				Attrs.Count = attrIndex + 1;
				Attrs[attrIndex] = (byte[])SB_OID_CERTIFICATE_REFS;
				Attrs.get_Values(attrIndex).Add(encoded);
				attrIndex++;
			}
			if (FRevocationRefs.Included && FRevocationRefs.RefCount > 0)
			{
				// Bit 512 of FSigningOptions sets the refs encoder to write explicit tags for
				// empty records and to write OCSP refs if present; these settings stay on
				// FRevocationRefs after this call.
				if ((FSigningOptions & 512) == 512)
				{
					FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
					FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
				}
				byte[] encoded = FRevocationRefs.GetValue();
				Attrs.Count = attrIndex + 1;
				Attrs[attrIndex] = (byte[])SB_OID_REVOCATION_REFS;
				Attrs.get_Values(attrIndex).Add(encoded);
				attrIndex++;
			}
			// Certificate values have no Included flag; any non-empty storage is encoded through
			// SaveCertValuesAttribute.
			if (FCertificateValues.Count > 0)
			{
				byte[] encoded = eLCMSSignature.SaveCertValuesAttribute(FCertificateValues);
				Attrs.Count = attrIndex + 1;
				Attrs[attrIndex] = (byte[])SB_OID_CERTIFICATE_VALUES;
				Attrs.get_Values(attrIndex).Add(encoded);
				attrIndex++;
			}
			// Revocation values count as non-empty if there is at least one CRL, one OCSP
			// response, or non-empty other-revocation data.
			if (FRevocationValues.Included && (FRevocationValues.GetCRLCount() > 0 || FRevocationValues.GetOCSPResponseCount() > 0 || (FRevocationValues.FOtherRevType != null && FRevocationValues.FOtherRevType.Length > 0)))
			{
				byte[] encoded = FRevocationValues.GetValue();
				Attrs.Count = attrIndex + 1;
				Attrs[attrIndex] = (byte[])SB_OID_REVOCATION_VALUES;
				Attrs.get_Values(attrIndex).Add(encoded);
				attrIndex++;
			}
			// Validation timestamps are scanned twice: this pass appends only ESC and cert-CRL
			// types and the next only archive types, so archive timestamps are appended after all
			// other attributes whatever their order in the list.
			last = eLCMSSignature.ValidationTimestampCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					TSBCMSTimestampType timestampType = eLCMSSignature.get_ValidationTimestamps(i).TimestampType;
					if (timestampType == TSBCMSTimestampType.cvtESC || timestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
					{
						eLCMSSignature.get_ValidationTimestamps(i).BeforeSave();
						byte[] encoded = eLCMSSignature.get_ValidationTimestamps(i).Save();
						Attrs.Count = attrIndex + 1;
						if (eLCMSSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC)
						{
							Attrs[attrIndex] = (byte[])SB_OID_ESCTIMESTAMP;
						}
						else
						{
							Attrs[attrIndex] = (byte[])SB_OID_CERTCRLTIMESTAMP;
						}
						Attrs.get_Values(attrIndex).Add(encoded);
						attrIndex++;
					}
					i++;
				}
				while (i != last);
			}
			last = eLCMSSignature.ValidationTimestampCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					TSBCMSTimestampType timestampType = eLCMSSignature.get_ValidationTimestamps(i).TimestampType;
					if (timestampType == TSBCMSTimestampType.cvtArchive || timestampType == TSBCMSTimestampType.cvtArchive2 || timestampType == TSBCMSTimestampType.cvtArchive3)
					{
						// Unless bit 2048 is set, the attributes collected so far are sorted
						// before each archive timestamp is prepared, so the list is in sorted
						// order when that timestamp's BeforeSave and Save run.
						if ((eLCMSSignature.SigningOptions & 2048) == 0)
						{
							Attrs.SortLexicographically();
						}
						eLCMSSignature.get_ValidationTimestamps(i).BeforeSave();
						byte[] encoded = eLCMSSignature.get_ValidationTimestamps(i).Save();
						Attrs.Count = attrIndex + 1;
						if (eLCMSSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive)
						{
							Attrs[attrIndex] = (byte[])SB_OID_ARCHIVETIMESTAMP;
						}
						else if (eLCMSSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2)
						{
							Attrs[attrIndex] = (byte[])SB_OID_ARCHIVETIMESTAMP2;
						}
						else
						{
							Attrs[attrIndex] = (byte[])SB_OID_ARCHIVETIMESTAMP3;
						}
						Attrs.get_Values(attrIndex).Add(encoded);
						attrIndex++;
					}
					i++;
				}
				while (i != last);
			}
			// The final sort is skipped when bit 64 or bit 2048 is set. BeforeSave sorts again
			// when bit 64 is set and 2048 is not, so bit 64 only defers the sort, while 2048 turns
			// off every sort in these methods.
			if ((eLCMSSignature.SigningOptions & 64) != 64 && (eLCMSSignature.SigningOptions & 2048) != 2048)
			{
				Attrs.SortLexicographically();
			}
		}

		/// <summary>
		/// Prepares FPKCS7Signer's unauthenticated attributes for encoding. Without
		/// FPreserveUnsignedAttributes the whole list is regenerated. With it the existing list is
		/// kept, and only archive v2/v3 timestamps flagged FNew or FUpdated are written, either
		/// replacing a matching attribute or being appended.
		/// </summary>
		protected internal void BeforeSave()
		{
			TElCMSSignature eLCMSSignature = this;
			if (!FPreserveUnsignedAttributes)
			{
				eLCMSSignature.SaveUnsignedAttributes(FPKCS7Signer.UnauthenticatedAttributes);
			}
			else
			{
				// The preserved list is sorted before any archive timestamp is prepared; entries
				// appended below are placed by the final sort at the end of this method.
				if ((FSigningOptions & 2048) != 2048)
				{
					FPKCS7Signer.UnauthenticatedAttributes.SortLexicographically();
				}
				int last = eLCMSSignature.ValidationTimestampCount - 1;
				int i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// Only archive v2 and v3 timestamps are handled here; other timestamp
						// types and unchanged ones stay as they already are in the preserved list.
						if ((eLCMSSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2 || eLCMSSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive3) && (eLCMSSignature.get_ValidationTimestamps(i).FNew || eLCMSSignature.get_ValidationTimestamps(i).FUpdated))
						{
							eLCMSSignature.get_ValidationTimestamps(i).BeforeSave();
							byte[] encoded = eLCMSSignature.get_ValidationTimestamps(i).Save();
							if (eLCMSSignature.get_ValidationTimestamps(i).FUpdated)
							{
								// For an updated timestamp, the first timestamp-type attribute
								// whose first value parses as a TSP token and matches by OID and
								// time has its values replaced with the new encoding.
								bool found = false;
								int lastAttr = FPKCS7Signer.UnauthenticatedAttributes.Count - 1;
								int attrIndex = 0;
								if (attrIndex <= lastAttr)
								{
									lastAttr++;
									do
									{
										if (eLCMSSignature.IsTimestampAttribute(FPKCS7Signer.UnauthenticatedAttributes[attrIndex]))
										{
											// Any exception while parsing or comparing is
											// swallowed, so that attribute simply does not match
											// and the search moves on to the next one.
											try
											{
												TElClientTSPInfo tspInfo = new TElClientTSPInfo();
												try
												{
													tspInfo.ParseCMS(FPKCS7Signer.UnauthenticatedAttributes.get_Values(attrIndex)[0]);
													if (eLCMSSignature.TimestampsMatch(eLCMSSignature.get_ValidationTimestamps(i), FPKCS7Signer.UnauthenticatedAttributes[attrIndex], tspInfo))
													{
														FPKCS7Signer.UnauthenticatedAttributes.get_Values(attrIndex).Clear();
														FPKCS7Signer.UnauthenticatedAttributes.get_Values(attrIndex).Add(encoded);
														found = true;
														break;
													}
												}
												finally
												{
													tspInfo.Dispose();
												}
											}
											catch (Exception)
											{
											}
										}
										attrIndex++;
									}
									while (attrIndex != lastAttr);
								}
								// When nothing matched, the updated timestamp is treated as new
								// and appended below.
								if (!found)
								{
									eLCMSSignature.get_ValidationTimestamps(i).FNew = true;
								}
							}
							if (eLCMSSignature.get_ValidationTimestamps(i).FNew)
							{
								// The list grows by one and the new attribute is written at the
								// old Count; e.g. a list of 5 attributes gets it at index 5.
								int count = FPKCS7Signer.UnauthenticatedAttributes.Count;
								FPKCS7Signer.UnauthenticatedAttributes.Count = count + 1;
								if (eLCMSSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2)
								{
									FPKCS7Signer.UnauthenticatedAttributes[count] = (byte[])SB_OID_ARCHIVETIMESTAMP2;
								}
								else
								{
									FPKCS7Signer.UnauthenticatedAttributes[count] = (byte[])SB_OID_ARCHIVETIMESTAMP3;
								}
								FPKCS7Signer.UnauthenticatedAttributes.get_Values(count).Add(encoded);
							}
							// Both flags are cleared so a later BeforeSave does not write the same
							// timestamp again.
							eLCMSSignature.get_ValidationTimestamps(i).FNew = false;
							eLCMSSignature.get_ValidationTimestamps(i).FUpdated = false;
						}
						i++;
					}
					while (i != last);
				}
			}
			// When attributes are preserved, this places the appended timestamps. When they are
			// regenerated, it runs only if bit 64 deferred the sort inside SaveUnsignedAttributes.
			if ((FPreserveUnsignedAttributes || (eLCMSSignature.SigningOptions & 0x40) == 0x40) && (eLCMSSignature.SigningOptions & 0x800) != 0x800)
			{
				FPKCS7Signer.UnauthenticatedAttributes.SortLexicographically();
			}
		}

		/// <summary>
		/// Encodes FPKCS7Signer through SaveSignerInfo and returns the bytes. It does not call
		/// BeforeSave, so the unsigned attributes must already have been prepared.
		/// </summary>
		protected internal byte[] Save()
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			byte[] result = null;
			try
			{
				SaveSignerInfo(tag, FPKCS7Signer);
				int size;
				size = 0;
				// Two-pass sizing: the first call, with size 0, reports the required size, the
				// buffer is sized, the second call fills it, and SetLength trims it to the bytes
				// written.
				tag.SaveToBuffer(ref result, ref size);
				SBUtils.__Global.SetLength(ref result, size);
				tag.SaveToBuffer(ref result, ref size);
				SBUtils.__Global.SetLength(ref result, size);
			}
			finally
			{
				tag.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Adds one cert ID for Cert to FSigningCertificate, holding its original serial number,
		/// its issuer as a directory name, and a digest of its encoding under
		/// FFingerprintAlgorithm. It then marks the attribute Included.
		/// </summary>
		protected internal void AddSigningCertificateAttribute(TElX509Certificate Cert)
		{
			TElCMSSignature eLCMSSignature = this;
			int size;
			byte[] encodedCert = null;
			byte[] digest = null;
			try
			{
				int index = FSigningCertificate.AddCertID();
				TElCMSSignerIdentifier identifier = FSigningCertificate[index];
				identifier.FSerialNumber = GetOriginalSerialNumber(Cert);
				identifier.FHash.HashAlgorithm = FFingerprintAlgorithm;
				// The identifier and attribute types depend on the algorithm and options: the
				// value 28929 selects the ESS v1 types, otherwise bit 128 selects ESS v2, and
				// anything else uses the other-cert-ID types.
				if (FFingerprintAlgorithm == 28929)
				{
					identifier.SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
					FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificate;
				}
				else if ((eLCMSSignature.SigningOptions & 128) == 128)
				{
					identifier.SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
					FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificateV2;
				}
				else
				{
					identifier.SignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
					FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctOtherSigningCertificate;
				}
				size = 0;
				// The certificate is encoded with the same two-pass sizing, and the hash then
				// covers exactly size bytes of that encoding.
				Cert.SaveToBuffer(ref encodedCert, ref size);
				SBUtils.__Global.SetLength(ref encodedCert, size);
				Cert.SaveToBuffer(ref encodedCert, ref size);
				SBUtils.__Global.SetLength(ref encodedCert, size);
				TElHashFunction hashFunction = new TElHashFunction(identifier.FHash.HashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
					hashFunction.Update(encodedCert, 0, size);
					digest = hashFunction.Finish();
				}
				finally
				{
					hashFunction.Dispose();
				}
				// The digest is copied because both digest and encodedCert are released in the
				// finally block.
				identifier.FHash.FHashValue = CloneArray(digest);
				// Add creates one general name, and entry 0 is filled with the certificate's
				// issuer name.
				identifier.FIssuer.Add();
				identifier.FIssuer[0].NameType = TSBGeneralName.gnDirectoryName;
				identifier.FIssuer[0].DirectoryName.Assign(Cert.IssuerRDN);
				FSigningCertificate.Included = true;
			}
			finally
			{
				ReleaseArray(ref digest);
				ReleaseArray(ref encodedCert);
			}
		}

		/// <summary>
		/// Builds a SEQUENCE (tag 48) with one field per certificate in FCertificateValues. Each
		/// field holds that certificate's full encoding with WriteHeader off, so it is emitted as
		/// is without a second header.
		/// </summary>
		protected internal byte[] SaveCertValuesAttribute(TElCustomCertStorage Storage)
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			byte[] buffer = null;
			try
			{
				tag.TagId = 48;
				int last = FCertificateValues.Count - 1;
				int i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// size is reset for each certificate so its two-pass sizing starts fresh;
						// buffer is reused, and CloneArray gives each field its own copy.
						int size = 0;
						FCertificateValues[i].SaveToBuffer(ref buffer, ref size);
						SBUtils.__Global.SetLength(ref buffer, size);
						FCertificateValues[i].SaveToBuffer(ref buffer, ref size);
						SBUtils.__Global.SetLength(ref buffer, size);
						TElASN1SimpleTag field = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
						field.WriteHeader = false;
						field.Content = CloneArray(buffer);
						i++;
					}
					while (i != last);
				}
				// The same buffer then receives the encoding of the whole sequence, which is the
				// return value.
				int totalSize = 0;
				tag.SaveToBuffer(ref buffer, ref totalSize);
				SBUtils.__Global.SetLength(ref buffer, totalSize);
				tag.SaveToBuffer(ref buffer, ref totalSize);
				SBUtils.__Global.SetLength(ref buffer, totalSize);
			}
			finally
			{
				tag.Dispose();
			}
			return buffer;
		}

		/// <summary>
		/// Returns true to continue and false to cancel. The handler sets its ref flag to true to
		/// ask for cancellation; with no handler the flag stays false and the result is true.
		/// </summary>
		protected internal bool DoProgress(long Total, long Current)
		{
			bool result = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref result);
			}
			return !result;
		}

		protected internal void RaiseCancelledByUserException()
		{
			throw new EElCMSError("Cancelled by user");
		}

		/// <summary>
		/// Recognizes seven timestamp-related OIDs by byte comparison; BeforeSave uses it to pick
		/// candidate attributes for replacement.
		/// </summary>
		protected internal bool IsTimestampAttribute(byte[] OID)
		{
			bool result = CompareContent(OID, SB_OID_ARCHIVETIMESTAMP) || CompareContent(OID, SB_OID_ARCHIVETIMESTAMP2) || CompareContent(OID, SB_OID_ARCHIVETIMESTAMP3) || CompareContent(OID, SB_OID_TIMESTAMP_TOKEN) || CompareContent(OID, SB_OID_CONTENT_TIMESTAMP) || CompareContent(OID, SB_OID_ESCTIMESTAMP);
			return result || CompareContent(OID, SB_OID_CERTCRLTIMESTAMP);
		}

		/// <summary>
		/// A non-empty OID must equal the OID of the object's timestamp type, and the object's info
		/// time must equal TspInfo.Time. A null or empty OID skips the type check, so only the
		/// times are compared.
		/// </summary>
		protected internal bool TimestampsMatch(TElCMSTimestamp TimestampObj, byte[] OID, TElClientTSPInfo TspInfo)
		{
			bool result = false;
			if (OID != null && OID.Length > 0 && !CompareContent(OID, global::SBCMS.__Global.GetTimestampTypeOID(TimestampObj.TimestampType)))
			{
				return result;
			}
			if (TimestampObj.Info.Time != TspInfo.Time)
			{
				return result;
			}
			return true;
		}

		/// <summary>
		/// Needs a certificate with a private key unless Remote is set, and a subject signature
		/// must already be signed. It adds certificates to the signed data without duplicates,
		/// rebuilds the signing-certificate attribute if asked, adjusts attributes and signs.
		/// </summary>
		protected internal void InternalSign(TElX509Certificate Cert, TElCustomCertStorage Chain, bool Remote, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param)
		{
			TElCMSSignature eLCMSSignature = this;
			if (SBUtils.__Global.GetTimeLen() != 1u)
			{
				global::SBCMS.__Global.TickCounter();
			}
			if (!Remote && (Cert == null || !Cert.PrivateKeyExists))
			{
				throw new EElCMSError(9249, "Private key not found");
			}
			if (FSubject is TElCMSSignature && (FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned)
			{
				throw new EElCMSError(9251, "No signed data found");
			}
			IElPKCS7SignedDataCommon signedData = eLCMSSignature.GetSignedData();
			if (signedData != null)
			{
				// Cert is added only under bit 0x10, while every Chain certificate is added;
				// IndexOf skips ones already present.
				if ((FSigningOptions & 0x10) == 0x10 && signedData.Certificates.IndexOf(Cert) < 0)
				{
					signedData.Certificates.Add(Cert, true);
				}
				if (Chain != null)
				{
					int num = Chain.Count - 1;
					int i = 0;
					if (i <= num)
					{
						num++;
						do
						{
							if (signedData.Certificates.IndexOf(Chain[i]) < 0)
							{
								signedData.Certificates.Add(Chain[i], true);
							}
							i++;
						}
						while (i != num);
					}
				}
			}
			// Under bit 0x20 the signing-certificate attribute is cleared and rebuilt, so it holds
			// only the cert ID for Cert.
			if ((FSigningOptions & 0x20) == 0x20)
			{
				FSigningCertificate.Clear();
				eLCMSSignature.AddSigningCertificateAttribute(Cert);
			}
			// AdjustAttributes runs after the signing-certificate attribute is built and before
			// SignSubject computes the signature.
			eLCMSSignature.AdjustAttributes();
			TElDCAsyncState asyncState = null;
			// FState becomes signed only if SignSubject returns without throwing.
			eLCMSSignature.SignSubject(Cert, Remote, SignCallback, ExternalHashCalculation, Param, false, null, new byte[0], ref asyncState);
			FState = TSBCMSSignatureState.cssSigned;
		}

		/// <summary>
		/// Returns csvGeneralFailure without checking anything unless FState is signed. Otherwise
		/// it digests the subject, compares that digest with the message-digest attribute, finds
		/// the signer certificate, and verifies EncryptedDigest over the digest of the sorted
		/// authenticated attributes, or over the content digest when there are none.
		/// </summary>
		protected internal TSBCMSSignatureValidity InternalValidate(TSBCMSCertificateNeededEvent CertNeededHandler)
		{
			byte[] signature = null;
			byte[] attrDigest = null;
			byte[] contentDigest = null;
			byte[] sortedAttrDigest;
			int pssHashAlgorithm = 0;
			int saltSize = 0;
			int mgfAlgorithm = 0;
			int mgfHashAlgorithm = 0;
			int trailerField = 0;
			TSBCMSSignatureValidity validity = TSBCMSSignatureValidity.csvGeneralFailure;
			TElCMSSignature eLCMSSignature = this;
			if (FState != TSBCMSSignatureState.cssSigned)
			{
				return validity;
			}
			try
			{
				// What is digested depends on the subject: a signature's EncryptedDigest, a
				// timestamp's TSTInfo, or a signed message's content. Any other subject leaves
				// contentDigest null.
				if (FSubject is TElCMSSignature)
				{
					contentDigest = eLCMSSignature.CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
				}
				else if (FSubject is TElCMSTimestamp)
				{
					contentDigest = eLCMSSignature.CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSTimestamp).FTSTInfo);
				}
				else if (FSubject is TElSignedCMSMessage)
				{
					// With FUseCachedDigests the message's hash cache is tried first. An empty
					// result, or caching turned off, makes the digest be computed from FContent
					// and stored in the cache if it is non-empty.
					if (FUseCachedDigests)
					{
						contentDigest = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false));
					}
					else
					{
						SBUtils.__Global.SetLength(ref contentDigest, 0);
					}
					if ((contentDigest != null ? contentDigest.Length : 0) == 0)
					{
						contentDigest = eLCMSSignature.CalculateDigest((FSubject as TElSignedCMSMessage).FContent);
						if ((contentDigest != null ? contentDigest.Length : 0) > 0)
						{
							(FSubject as TElSignedCMSMessage).FContentHash.SetHash(GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), contentDigest);
						}
					}
				}
				// Only the first message-digest attribute is used. If it has no values the digest
				// compared is empty, and if there is no such attribute attrDigest stays null.
				if (FPKCS7Signer.AuthenticatedAttributes.Count > 0)
				{
					int num = FPKCS7Signer.AuthenticatedAttributes.Count - 1;
					int index = 0;
					if (index <= num)
					{
						num++;
						do
						{
							if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[index], SB_OID_MESSAGE_DIGEST))
							{
								if (FPKCS7Signer.AuthenticatedAttributes.get_Values(index).Count > 0)
								{
									attrDigest = CloneArray(FPKCS7Signer.AuthenticatedAttributes.get_Values(index)[0]);
								}
								else
								{
									attrDigest = SBUtils.__Global.EmptyArray();
								}
								break;
							}
							index++;
						}
						while (index != num);
					}
					// A mismatch returns csvInvalid before any key operation is done.
					if (!CompareContent(UnwrapOctetString(attrDigest), contentDigest))
					{
						validity = TSBCMSSignatureValidity.csvInvalid;
						return validity;
					}
					// Both the stored order and the sorted order of the attributes are digested.
					// The sorted digest is verified first, and the stored-order digest is used
					// only for the liberal-mode retry.
					attrDigest = eLCMSSignature.CalculateDigest(FPKCS7Signer.DigestAlgorithm, FPKCS7Signer.AuthenticatedAttributesPlain);
					sortedAttrDigest = eLCMSSignature.CalculateDigest(FPKCS7Signer.DigestAlgorithm, FPKCS7Signer.SortedAuthenticatedAttributesPlain);
				}
				else
				{
					// Without authenticated attributes, both digests are the content digest
					// itself.
					attrDigest = CloneArray(contentDigest);
					sortedAttrDigest = CloneArray(contentDigest);
				}
				TElX509Certificate signerCertificate = eLCMSSignature.FindSigningCertificate(CertNeededHandler);
				if (signerCertificate == null)
				{
					validity = TSBCMSSignatureValidity.csvSignerNotFound;
					return validity;
				}
				TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
				TElPublicKeyCrypto crypto;
				object obj;
				try
				{
					// An explicit signature-algorithm OID selects the crypto. Otherwise the
					// algorithm is FPublicKeyAlgorithm, or the certificate's own algorithm when
					// that field holds 32767.
					if ((FPKCS7Signer.DigestEncryptionAlgorithm != null ? FPKCS7Signer.DigestEncryptionAlgorithm.Length : 0) > 0)
					{
						crypto = factory.CreateInstance(FPKCS7Signer.DigestEncryptionAlgorithm);
						if (crypto == null)
						{
							throw new EElCMSError(9248, "Unsupported algorithm: {0}", OIDToStr(FPKCS7Signer.DigestEncryptionAlgorithm));
						}
					}
					else
					{
						int algorithm;
						if (FPublicKeyAlgorithm == 32767)
						{
							algorithm = signerCertificate.PublicKeyAlgorithm;
						}
						else
						{
							algorithm = FPublicKeyAlgorithm;
						}
						// For the normalized value 29698, the digest algorithm must equal the hash
						// algorithm in the certificate's key material.
						if (NormalizeAlgorithmConstant(algorithm) == 29698 && GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm) != (signerCertificate.KeyMaterial as TElDSAKeyMaterial).HashAlgorithm)
						{
							throw new EElCMSError(9223, "Invalid hash algorithm");
						}
						// The value 21 is mapped to a signature algorithm using the digest's hash
						// algorithm.
						if (algorithm == 21)
						{
							algorithm = global::SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(algorithm, GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm));
						}
						crypto = factory.CreateInstance(algorithm);
						if (crypto == null)
						{
							throw new EElCMSError(9248, "Unsupported algorithm: {0}", algorithm);
						}
					}
					try
					{
						crypto.KeyMaterial = signerCertificate.KeyMaterial;
						// InputIsHash makes VerifyDetached take the already computed digests as
						// input.
						crypto.InputIsHash = true;
						crypto.HashAlgorithm = GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false);
						// In Authenticode mode the RSA algorithm prefix is used for every subject
						// except a signature; the ISO 9796 RIPEMD-160 OID then turns the prefix
						// off.
						if (crypto is TElRSAPublicKeyCrypto && eLCMSSignature.AuthenticodeMode)
						{
							(crypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = !(FSubject is TElCMSSignature);
						}
						if (CompareContent(FPKCS7Signer.DigestEncryptionAlgorithm, SB_OID_RSASIGNATURE_RIPEMD160_ISO9796))
						{
							(crypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = false;
						}
						if (crypto is TElRSAPublicKeyCrypto && CompareContent(FPKCS7Signer.DigestEncryptionAlgorithm, SB_OID_RSAPSS))
						{
							// For RSA-PSS the parameters are read into the key material. If they
							// cannot be read, the method returns csvGeneralFailure, and the
							// finally blocks still free the crypto and the factory.
							if (!TElRSAKeyMaterial.MetaClass.Instance.ReadPSSParams(FPKCS7Signer.DigestEncryptionAlgorithmParams, 0, (FPKCS7Signer.DigestEncryptionAlgorithmParams != null ? FPKCS7Signer.DigestEncryptionAlgorithmParams.Length : 0), ref pssHashAlgorithm, ref saltSize, ref mgfAlgorithm, ref mgfHashAlgorithm, ref trailerField))
							{
								return validity;
							}
							(crypto.KeyMaterial as TElRSAKeyMaterial).SaltSize = saltSize;
							(crypto.KeyMaterial as TElRSAKeyMaterial).HashAlgorithm = pssHashAlgorithm;
							(crypto.KeyMaterial as TElRSAKeyMaterial).TrailerField = trailerField;
							(crypto.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = mgfAlgorithm;
							FUsePSS = true;
						}
						// FOnBeforeVerify receives the fully configured crypto and can still
						// change it before verification.
						if (FOnBeforeVerify != null)
						{
							FOnBeforeVerify(this, crypto);
						}
						signature = CloneArray(FPKCS7Signer.EncryptedDigest);
						TSBPublicKeyVerificationResult verificationResult = crypto.VerifyDetached(sortedAttrDigest, 0, (sortedAttrDigest != null ? sortedAttrDigest.Length : 0), signature, 0, (signature != null ? signature.Length : 0));
						switch (verificationResult)
						{
						case TSBPublicKeyVerificationResult.pkvrSuccess:
							validity = TSBCMSSignatureValidity.csvValid;
							break;
						case TSBPublicKeyVerificationResult.pkvrInvalidSignature:
							validity = TSBCMSSignatureValidity.csvInvalid;
							break;
						case TSBPublicKeyVerificationResult.pkvrKeyNotFound:
							validity = TSBCMSSignatureValidity.csvSignerNotFound;
							break;
						case TSBPublicKeyVerificationResult.pkvrFailure:
							validity = TSBCMSSignatureValidity.csvGeneralFailure;
							break;
						}
						// In FLiberalMode an invalid result is retried over the stored-order
						// digest, but only when it differs from the sorted digest; the second
						// result replaces the first.
						if (validity == TSBCMSSignatureValidity.csvInvalid && FLiberalMode && !CompareContent(attrDigest, sortedAttrDigest))
						{
							verificationResult = crypto.VerifyDetached(attrDigest, 0, (attrDigest != null ? attrDigest.Length : 0), signature, 0, (signature != null ? signature.Length : 0));
							switch (verificationResult)
							{
							case TSBPublicKeyVerificationResult.pkvrSuccess:
								validity = TSBCMSSignatureValidity.csvValid;
								break;
							case TSBPublicKeyVerificationResult.pkvrInvalidSignature:
								validity = TSBCMSSignatureValidity.csvInvalid;
								break;
							case TSBPublicKeyVerificationResult.pkvrKeyNotFound:
								validity = TSBCMSSignatureValidity.csvSignerNotFound;
								break;
							case TSBPublicKeyVerificationResult.pkvrFailure:
								validity = TSBCMSSignatureValidity.csvGeneralFailure;
								break;
							}
						}
					}
					finally
					{
						// FreeAndNil takes an object reference, hence the copy through obj and the
						// cast back.
						obj = crypto;
						SBUtils.__Global.FreeAndNil(ref obj);
						crypto = (TElPublicKeyCrypto)obj;
					}
				}
				finally
				{
					obj = factory;
					SBUtils.__Global.FreeAndNil(ref obj);
					factory = (TElPublicKeyCryptoFactory)obj;
				}
			}
			finally
			{
				// This also runs on the early returns inside the try, such as csvInvalid after a
				// digest mismatch.
				SBUtils.__Global.ReleaseArrays(ref contentDigest, ref signature, ref attrDigest);
			}
			return validity;
		}
	}
}
