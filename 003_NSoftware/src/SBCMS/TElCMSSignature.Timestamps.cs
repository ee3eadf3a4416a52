/*
 * Adds and removes the timestamps, countersignatures and validation data attached to a CMS
 * signature, and exposes its signing, validation and asynchronous-signing entry points. A
 * timestamp request hashes one of three inputs: the signature value, the enclosing message's
 * content, or a validation imprint. The TSP client sends that hash, and the reply is stored in one
 * of three lists: signature, content or validation timestamps. Validation data is built either in
 * one pass from a certificate chain or item by item into the certificate and revocation ref and
 * value collections. Several methods walk FSubject links upward to reach the enclosing signed
 * message or a signing certificate. Validate with a validator exposes temporary certificate
 * storages through fields only while it runs.
 */
using System;
using SBBaseClasses;
using SBCertValidator;
using SBCMSUtils;
using SBCRL;
using SBCRLStorage;
using SBCryptoProv;
using SBDC;
using SBDCSec;
using SBHashFunction;
using SBLists;
using SBOCSPClient;
using SBPKCS7;
using SBPKCS7Utils;
using SBPKICommon;
using SBRDN;
using SBStrUtils;
using SBTSPClient;
using SBUtils;
using SBX509;
using SBCustomCertStorage;

namespace SBCMS
{
	public partial class TElCMSSignature : TSBDisposableBase
	{
		/// <summary>
		/// Timestamps the signature value: a copy of the signer's encrypted digest is hashed with
		/// the TSP client's hash algorithm, and that digest is sent as the request. Returns the
		/// index in FTimestamps, or -1 when the reply is empty and nothing is added. A nonzero
		/// client error code throws error 9265.
		/// </summary>
		public int AddTimestamp(TElCustomTSPClient TSPClient)
		{
			int result = 0;
			TElHashFunction hashFunction = null;
			int errorCode = 0;
			int serverResult = 0;
			byte[] reply = null;
			TElCMSTimestamp timestamp = null;
			byte[] digest = null, encryptedDigest = null;
			int failureInfo = 0;
			result = -1;
			if (1 - SBUtils.__Global.GetTimeLen() != 0) {
				__Global.TickCounter();
			}
			// The encrypted digest is read below, so a signature that is not in the signed state
			// is rejected first with 9251.
			if (State != TSBCMSSignatureState.cssSigned) {
				throw new EElCMSError(9251, "No signed data found");
			}
			try {
				hashFunction = new TElHashFunction(TSPClient.HashAlgorithm, (TElCustomCryptoProvider)null);
				try {
					encryptedDigest = SBUtils.__Global.CloneArray(FPKCS7Signer.EncryptedDigest);
					hashFunction.Update(encryptedDigest, 0, ((encryptedDigest != null) ? encryptedDigest.Length : 0));
					digest = hashFunction.Finish();
				} finally {
					// The hash object is freed through an object reference, and the result is
					// copied back so the local matches it after the finally.
					object hashObj = hashFunction;
					SBUtils.__Global.FreeAndNil(ref hashObj);
					hashFunction = (TElHashFunction)hashObj;
				}
				// serverResult and failureInfo are filled in, but only errorCode decides failure
				// here.
				errorCode = TSPClient.Timestamp(digest, ref serverResult, ref failureInfo, ref reply);
				if (errorCode != 0) {
					throw new EElCMSError(9265, errorCode, "Failed to timestamp signature (error {0})", errorCode);
				}
				if (((reply != null) ? reply.Length : 0) > 0) {
					timestamp = new TElCMSTimestamp(this, reply);
					result = FTimestamps.Add(timestamp);
				}
			} finally {
				// The temporary arrays are released whether the request succeeds or throws.
				SBUtils.__Global.ReleaseArray(ref encryptedDigest);
				SBUtils.__Global.ReleaseArray(ref digest);
				SBUtils.__Global.ReleaseArray(ref reply);
			}
			return result;
		}

		/// <summary>
		/// Wraps an already obtained timestamp token and appends it to the signature timestamps,
		/// returning its index. Unlike the TSP overload, it does not check the signature state.
		/// </summary>
		public int AddTimestamp(byte[] Timestamp)
		{
			TElCMSTimestamp timestamp = new TElCMSTimestamp(this, Timestamp);
			int result = FTimestamps.Add(timestamp);
			return result;
		}

		/// <summary>
		/// Timestamps the message content rather than the signature value, and stores the result in
		/// FContentTimestamps. Returns -1 when the reply is empty, and throws 9265 on a client
		/// error.
		/// </summary>
		public int AddContentTimestamp(TElCustomTSPClient TSPClient)
		{
			int result = 0;
			TElHashFunction hashFunction = null;
			int errorCode = 0;
			int serverResult = 0;
			byte[] reply = null;
			if (1 - SBUtils.__Global.GetTimeLen() != 0) {
				__Global.TickCounter();
			}
			TElCMSTimestamp timestamp = null;
			object subject = null;
			byte[] digest = null;
			int failureInfo = 0;
			result = -1;
			subject = FSubject;
			// Climbs FSubject links through enclosing signatures until a TElSignedCMSMessage is
			// reached. For example, a countersignature's subject is a signature, and that
			// signature's subject is the message. Any other subject type ends the walk with null,
			// which throws 9251.
			while (!(subject is TElSignedCMSMessage)) {
				if (subject is TElCMSSignature) {
					subject = ((subject as TElCMSSignature).FSubject);
				} else {
					subject = null;
				}
				if (subject == null) {
					break;
				}
			}
			if (subject == null) {
				throw new EElCMSError(9251, "No signed data found");
			}
			try {
				hashFunction = new TElHashFunction(TSPClient.HashAlgorithm, (TElCustomCryptoProvider)null);
				try {
					// The content is fed through AddToDigest, with bit 16384 of SigningOptions
					// passed as its flag.
					AddToDigest(hashFunction, (subject as TElSignedCMSMessage).FContent, (16384 & SigningOptions) == 16384);
					digest = hashFunction.Finish();
				} finally {
					object hashObj = hashFunction;
					SBUtils.__Global.FreeAndNil(ref hashObj);
					hashFunction = (TElHashFunction)hashObj;
				}
				errorCode = TSPClient.Timestamp(digest, ref serverResult, ref failureInfo, ref reply);
				if (errorCode != 0) {
					throw new EElCMSError(9265, errorCode, "Failed to timestamp signature (error {0})", errorCode);
				}
				if (((reply != null) ? reply.Length : 0) > 0) {
					timestamp = new TElCMSTimestamp(this, reply);
					// Marked as a content timestamp so it is kept apart from signature timestamps.
					timestamp.FTimestampType = TSBCMSTimestampType.cvtContent;
					result = FContentTimestamps.Add(timestamp);
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref digest);
				SBUtils.__Global.ReleaseArray(ref reply);
			}
			return result;
		}

		/// <summary>
		/// Wraps an already obtained token as a content timestamp without contacting a server, and
		/// returns its index in FContentTimestamps.
		/// </summary>
		public int AddContentTimestamp(byte[] Timestamp)
		{
			TElCMSTimestamp timestamp = new TElCMSTimestamp(this, Timestamp);
			timestamp.FTimestampType = TSBCMSTimestampType.cvtContent;
			int result = FContentTimestamps.Add(timestamp);
			return result;
		}

		/// <summary>
		/// Requests a validation timestamp of the given type over an imprint computed by
		/// CalculateValidationTimestampImprint. The token is stored in FValidationTimestamps marked
		/// as new, and its index is returned; an empty reply returns -1. The signature must be
		/// signed, and cvtGeneric is refused.
		/// </summary>
		public int AddValidationTimestamp(TElCustomTSPClient TSPClient, TSBCMSTimestampType TimestampType)
		{
			int result = -1;
			int errorCode = 0;
			int serverResult = 0;
			int failureInfo = 0;
			byte[] reply = null;
			byte[] imprint = null;
			byte[] alternateImprint = null;
			byte[] alternateArchiveImprint = null;
			byte[] hashIndex = null;
			// hashIndex starts empty and is filled by the imprint calculation; it is only used for
			// archive V3 tokens.
			SBUtils.__Global.SetLength(ref hashIndex, 0);
			if (1 - SBUtils.__Global.GetTimeLen() != 0) {
				__Global.TickCounter();
			}
			if (State != TSBCMSSignatureState.cssSigned) {
				throw new EElCMSError(9251, "No signed data found");
			}
			if (TimestampType == TSBCMSTimestampType.cvtGeneric) {
				throw new EElCMSError(9228, "Invalid timestamp type");
			}
			// Once the signature carries a loaded (not new) archive V2 timestamp, only archive V2
			// or V3 timestamps can be added. Any other type throws 9228.
			if ((TimestampType != TSBCMSTimestampType.cvtArchive2) && (TimestampType != TSBCMSTimestampType.cvtArchive3)) {
				int count = ValidationTimestampCount;
				for (int i = 0; i < count; i++) {
					if ((get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2) && (!get_ValidationTimestamps(i).FNew)) {
						throw new EElCMSError(9228, "Only validation timestamps of archival timestamp V2 type can be added to a signature that already contains archival timestamp(s) V2");
					}
				}
			}
			try {
				// Archive types cover the serialized signed data, so the signature, its signer and
				// the message are first brought to their saved form. PreSerialize is then told
				// whether the message is new and whether any archive or archive V2 timestamp
				// already exists.
				if ((TimestampType == TSBCMSTimestampType.cvtArchive2) || (TimestampType == TSBCMSTimestampType.cvtArchive3)) {
					BeforeSave();
					FPKCS7Signer.Recalculate();
					GetMessage().BeforeSave();
					bool messageIsNew = GetMessage().FNew;
					bool noArchiveTimestamps = true;
					int count = ValidationTimestampCount;
					for (int i = 0; i < count; i++) {
						if ((get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive) || (get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2)) {
							noArchiveTimestamps = false;
							break;
						}
					}
					IElPKCS7SignedDataCommon signedData = GetSignedData();
					if (signedData != null) {
						signedData.PreSerialize(messageIsNew, noArchiveTimestamps);
					}
				}
				// Validation data is included in the imprint only for archive V2, ESC and
				// certs-and-CRLs timestamps.
				bool includeValidationData = (TimestampType == TSBCMSTimestampType.cvtArchive2) || (TimestampType == TSBCMSTimestampType.cvtESC) || (TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs);
				imprint = CalculateValidationTimestampImprint(TimestampType, TSPClient.HashAlgorithm, -1, includeValidationData, ref alternateImprint, ref alternateArchiveImprint, SBUtils.__Global.DateTimeFromOADate(0.0), ref hashIndex);
				bool useAlternateImprint = (TimestampType == TSBCMSTimestampType.cvtArchive2) || (TimestampType == TSBCMSTimestampType.cvtESC) || (TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs);
				// For those same three types, the alternate imprint replaces the primary one
				// unless bit 256 of SigningOptions is set.
				if (useAlternateImprint) {
					if ((256 & SigningOptions) == 0) {
						imprint = SBUtils.__Global.CloneArray(alternateImprint);
					}
				}
				// For archive V2, bit 2048 selects the alternate archive imprint. This check runs
				// after the previous one, so it takes precedence.
				if (TimestampType == TSBCMSTimestampType.cvtArchive2) {
					if ((2048 & SigningOptions) == 2048) {
						imprint = SBUtils.__Global.CloneArray(alternateArchiveImprint);
					}
				}
				result = -1;
				errorCode = TSPClient.Timestamp(imprint, ref serverResult, ref failureInfo, ref reply);
				if (errorCode != 0) {
					throw new EElCMSError(9265, errorCode, "Failed to timestamp signature (error {0})", errorCode);
				}
				if (((reply != null) ? reply.Length : 0) > 0) {
					// An archive V3 token is reopened, the hash index is appended as an unsigned
					// attribute of its first signer, and the message is re-encoded into reply. A
					// token that fails to load or has no signer throws 9229.
					if (TimestampType == TSBCMSTimestampType.cvtArchive3) {
						TElPKCS7Message message = new TElPKCS7Message();
						try {
							int loadResult = message.LoadFromBuffer(reply);
							if (loadResult == 0) {
								byte[] attributeOID;
								// Bit 32768 of SigningOptions chooses which of the two hash-index
								// attribute OIDs is written.
								if ((32768 & SigningOptions) == 32768) {
									attributeOID = (byte[])SBConstants.__Global.SB_OID_ATSHASHINDEX;
								} else {
									attributeOID = (byte[])SBConstants.__Global.SB_OID_ATSHASHINDEXV2;
								}
								int size = 0;
								if ((message.ContentType == TSBPKCS7ContentType.ctSignedData) && (message.SignedData.SignerCount > 0)) {
									// Raising Count by one appends an empty attribute slot; its
									// type and its single value are set on the next lines.
									int attributeIndex = message.SignedData[0].UnauthenticatedAttributes.Count;
									message.SignedData[0].UnauthenticatedAttributes.Count = attributeIndex + 1;
									message.SignedData[0].UnauthenticatedAttributes[attributeIndex] = attributeOID;
									message.SignedData[0].UnauthenticatedAttributes.get_Values(attributeIndex).Add(hashIndex);
									// The first save starts with size zero. The buffer is then set
									// to the size reported, the message is saved again into it,
									// and the length is trimmed to the final size.
									size = 0;
									message.SaveToBuffer(ref reply, ref size);
									SBUtils.__Global.SetLength(ref reply, size);
									message.SaveToBuffer(ref reply, ref size);
									SBUtils.__Global.SetLength(ref reply, size);
								} else if ((message.ContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData) && (message.SignedAndEnvelopedData.SignerCount > 0)) {
									int attributeIndex = message.SignedAndEnvelopedData.get_Signers(0).UnauthenticatedAttributes.Count;
									message.SignedAndEnvelopedData.get_Signers(0).UnauthenticatedAttributes.Count = attributeIndex + 1;
									message.SignedAndEnvelopedData.get_Signers(0).UnauthenticatedAttributes[attributeIndex] = attributeOID;
									message.SignedAndEnvelopedData.get_Signers(0).UnauthenticatedAttributes.get_Values(attributeIndex).Add(hashIndex);
									size = 0;
									message.SaveToBuffer(ref reply, ref size);
									SBUtils.__Global.SetLength(ref reply, size);
									message.SaveToBuffer(ref reply, ref size);
									SBUtils.__Global.SetLength(ref reply, size);
								} else {
									throw new EElCMSError(9229, "Invalid timestamp");
								}
							} else {
								throw new EElCMSError(9229, loadResult, "Invalid timestamp");
							}
						} finally {
							object messageObj = message;
							SBUtils.__Global.FreeAndNil(ref messageObj);
							message = (TElPKCS7Message)messageObj;
						}
					}
					TElCMSTimestamp timestamp = new TElCMSTimestamp(this, reply);
					timestamp.FTimestampType = TimestampType;
					// FNew marks a timestamp added in this session; the archive V2 rule above and
					// RemoveValidationTimestamp both rely on it.
					timestamp.FNew = true;
					result = FValidationTimestamps.Add(timestamp);
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref imprint);
				SBUtils.__Global.ReleaseArray(ref reply);
				SBUtils.__Global.ReleaseArray(ref alternateImprint);
				SBUtils.__Global.ReleaseArray(ref alternateArchiveImprint);
			}
			return result;
		}

		/// <summary>
		/// Builds complete certificate and revocation references, and optionally values, by walking
		/// Chain from the signer's issuer up to a self-signed root. Revocation refs and values are
		/// reset first. Certificate refs and values already present are kept and appended to.
		/// </summary>
		public void AddCompleteValidationData(TElCustomCertStorage Chain, TElMemoryCRLStorage CRLs, ArrayList OCSPResponses, bool ReferencesOnly = true)
		{
			FRevocationRefs.Clear();
			FRevocationValues.Clear();
			FRevocationRefs.Included = false;
			FRevocationValues.Included = false;
			ArrayList chainCerts = new ArrayList();
			ArrayList crlLists = new ArrayList();
			ArrayList ocspLists = new ArrayList();
			ArrayList items;
			int certIndex, issuerIndex, refIndex;
			TElX509Certificate issuerCert;
			object obj;
			try {
				// Finds the signer's issuer in Chain by subject name; if it is absent, error 9284
				// is thrown.
				TElCertificateLookup lookup = new TElCertificateLookup(null);
				try {
					lookup.Options = 2;
					lookup.SubjectRDN.Assign(Signer.Issuer);
					lookup.Criteria = 2;
					certIndex = Chain.FindFirst(lookup);
				} finally {
					obj = lookup;
					SBUtils.__Global.FreeAndNil(ref obj);
					lookup = (TElCertificateLookup)obj;
				}
				if (certIndex < 0) {
					throw new EElCMSError(9284, "Certificate chain is not complete");
				}
				// Entry 0 of crlLists and ocspLists describes the signer's own certificate: CRLs
				// from its issuer, and OCSP responses matching the signer with that issuer
				// certificate.
				items = new ArrayList();
				for (int i = 0; i < CRLs.Count; i++) {
					if (SBRDN.__Global.CompareRDN(CRLs[i].Issuer, Signer.Issuer)) {
						items.Add(CRLs[i]);
					}
				}
				crlLists.Add(items);
				items = new ArrayList();
				for (int i = 0; i < OCSPResponses.Count; i++) {
					if ((OCSPResponses[i] as TElOCSPResponse).FindResponse(Signer, Chain[certIndex]) >= 0) {
						items.Add(OCSPResponses[i]);
					}
				}
				ocspLists.Add(items);
				ArrayList visited = new ArrayList();
				try {
					// Each step appends one chain certificate and one CRL/OCSP list pair. A
					// missing issuer throws 9284 on the next pass. A repeated certificate throws
					// 9283, which stops cycles in the chain.
					while (true) {
						if (certIndex < 0) {
							throw new EElCMSError(9284, "Certificate chain is not complete");
						}
						if (visited.IndexOf(Chain[certIndex]) >= 0) {
							throw new EElCMSError(9283, "Bad certificate chain");
						}
						chainCerts.Add(Chain[certIndex]);
						visited.Add(Chain[certIndex]);
						items = new ArrayList();
						for (int i = 0; i < CRLs.Count; i++) {
							if (SBRDN.__Global.CompareRDN(CRLs[i].Issuer, Chain[certIndex].IssuerRDN)) {
								items.Add(CRLs[i]);
							}
						}
						crlLists.Add(items);
						issuerIndex = Chain.GetIssuerCertificate(Chain[certIndex]);
						if (issuerIndex >= 0) {
							issuerCert = Chain[issuerIndex];
						} else {
							// With no issuer in Chain, OCSP responses are matched with a null
							// issuer certificate.
							issuerCert = null;
						}
						items = new ArrayList();
						for (int i = 0; i < OCSPResponses.Count; i++) {
							if ((OCSPResponses[i] as TElOCSPResponse).FindResponse(Chain[certIndex], issuerCert) >= 0) {
								items.Add(OCSPResponses[i]);
							}
						}
						ocspLists.Add(items);
						if (Chain[certIndex].SelfSigned) {
							break;
						}
						certIndex = issuerIndex;
					}
				} finally {
					obj = visited;
					SBUtils.__Global.FreeAndNil(ref obj);
					visited = (ArrayList)obj;
				}
				FCertificateRefs.Included = true;
				FRevocationRefs.Included = true;
				refIndex = FRevocationRefs.Add();
				FRevocationRefs[refIndex].Import(crlLists[0] as ArrayList, ocspLists[0] as ArrayList);
				for (int i = 0; i < chainCerts.Count; i++) {
					refIndex = FCertificateRefs.Add();
					FCertificateRefs[refIndex].Import(chainCerts[i] as TElX509Certificate, 28929);
					refIndex = FRevocationRefs.Add();
					FRevocationRefs[refIndex].Import(crlLists[i + 1] as ArrayList, ocspLists[i + 1] as ArrayList);
				}
				// When full values are wanted, each chain certificate is added together with the
				// CRLs and OCSP responses at the same list index.
				if (!ReferencesOnly) {
					FRevocationValues.Included = true;
					for (int i = 0; i < chainCerts.Count; i++) {
						FCertificateValues.Add(chainCerts[i] as TElX509Certificate, true);
						items = crlLists[i] as ArrayList;
						for (int j = 0; j < items.Count; j++) {
							refIndex = FRevocationValues.AddCRL();
							FRevocationValues[refIndex].Assign(items[j] as TElAbstractCRL);
						}
						items = ocspLists[i] as ArrayList;
						for (int j = 0; j < items.Count; j++) {
							refIndex = FRevocationValues.AddOCSPResponse();
							FRevocationValues.get_OCSPResponses(refIndex).Assign(items[j] as TElOCSPResponse);
						}
					}
				}
			} finally {
				// The working lists are freed whether or not the chain walk throws.
				obj = chainCerts;
				SBUtils.__Global.FreeAndNil(ref obj);
				chainCerts = (ArrayList)obj;
				obj = crlLists;
				SBUtils.__Global.FreeAndNil(ref obj);
				crlLists = (ArrayList)obj;
				obj = ocspLists;
				SBUtils.__Global.FreeAndNil(ref obj);
				ocspLists = (ArrayList)obj;
			}
		}

		/// <summary>
		/// Incremental form of AddCompleteValidationData. Call it first with a null Cert to record
		/// the signer's revocation data, then once per chain certificate. Each call appends one
		/// revocation ref and, when Cert is given, one certificate ref.
		/// </summary>
		public void AddCompleteValidationDataItem(TElX509Certificate Cert, TElMemoryCRLStorage CRLs, ArrayList OCSPResponses, bool ReferencesOnly = true)
		{
			FCertificateRefs.Included = true;
			FRevocationRefs.Included = true;
			FRevocationValues.Included = !ReferencesOnly;
			// While no refs exist yet, a non-null Cert throws 9224. This keeps the first
			// revocation ref reserved for the signer itself.
			if (((FCertificateRefs.CertIDCount == 0) && (FRevocationRefs.RefCount == 0)) && (Cert != null)) {
				throw new EElCMSError(9224, "Empty certificate object is expected on the first call to this method");
			}
			int index = FRevocationRefs.Add();
			FRevocationRefs[index].Import2(CRLs, OCSPResponses);
			if (Cert != null) {
				index = FCertificateRefs.Add();
				FCertificateRefs[index].Import(Cert, 28929);
			}
			if (!ReferencesOnly) {
				FRevocationValues.Included = true;
				if (Cert != null) {
					FCertificateValues.Add(Cert, true);
				}
				// Every CRL and OCSP response passed in is also stored as a value, not only
				// referenced.
				for (int i = 0; i < CRLs.Count; i++) {
					index = FRevocationValues.AddCRL();
					FRevocationValues[index].Assign(CRLs[i]);
				}
				for (int i = 0; i < OCSPResponses.Count; i++) {
					index = FRevocationValues.AddOCSPResponse();
					FRevocationValues.get_OCSPResponses(index).Assign(OCSPResponses[i] as TElOCSPResponse);
				}
			}
		}

		/// <summary>
		/// Frees the countersignature before dropping it from the list, so the list never holds a
		/// freed object; Index must be valid.
		/// </summary>
		public void RemoveCountersignature(int Index)
		{
			(FCountersignatures[Index] as TElCMSSignature).Free();
			FCountersignatures.RemoveAt(Index);
		}

		public void RemoveTimestamp(int Index)
		{
			(FTimestamps[Index] as TElCMSTimestamp).Free();
			FTimestamps.RemoveAt(Index);
		}

		public void RemoveContentTimestamp(int Index)
		{
			(FContentTimestamps[Index] as TElCMSTimestamp).Free();
			FContentTimestamps.RemoveAt(Index);
		}

		/// <summary>
		/// Removing a validation timestamp that was loaded, rather than added in this session,
		/// clears FPreserveUnsignedAttributes.
		/// </summary>
		public void RemoveValidationTimestamp(int Index)
		{
			if (!(FValidationTimestamps[Index] as TElCMSTimestamp).FNew) {
				FPreserveUnsignedAttributes = false;
			}
			(FValidationTimestamps[Index] as TElCMSTimestamp).Free();
			FValidationTimestamps.RemoveAt(Index);
		}

		/// <summary>
		/// Frees each countersignature from index 0 to Count-1, then empties the list. The do-while
		/// is skipped when the list is empty.
		/// </summary>
		public void ClearCountersignatures()
		{
			int index = 0;
			int last = FCountersignatures.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					(FCountersignatures[index] as TElCMSSignature).Free();
					index++;
				} while (!(index == last));
			}
			FCountersignatures.Clear();
		}

		/// <summary>
		/// Frees each signature timestamp, then empties FTimestamps; an empty list skips the loop.
		/// </summary>
		public void ClearTimestamps()
		{
			int index = 0;
			int last = FTimestamps.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					(FTimestamps[index] as TElCMSTimestamp).Free();
					index++;
				} while (!(index == last));
			}
			FTimestamps.Clear();
		}

		/// <summary>
		/// Frees each content timestamp, then empties FContentTimestamps; an empty list skips the
		/// loop.
		/// </summary>
		public void ClearContentTimestamps()
		{
			int index = 0;
			int last = FContentTimestamps.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					(FContentTimestamps[index] as TElCMSTimestamp).Free();
					index++;
				} while (!(index == last));
			}
			FContentTimestamps.Clear();
		}

		public void ClearValidationTimestamps()
		{
			// FPreserveUnsignedAttributes is cleared unconditionally, even for an empty list or
			// one holding only new timestamps.
			FPreserveUnsignedAttributes = false;
			int index = 0;
			int last = FValidationTimestamps.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					(FValidationTimestamps[index] as TElCMSTimestamp).Free();
					index++;
				} while (!(index == last));
			}
			FValidationTimestamps.Clear();
		}

		/// <summary>
		/// Local signing path: InternalSign runs with the remote flag off and no callback.
		/// </summary>
		public void Sign(TElX509Certificate Cert, TElCustomCertStorage Chain = null)
		{
			InternalSign(Cert, Chain, false, null, false, null);
		}

		public void SignRemote(TElX509Certificate Cert, TSBCMSRemoteSignCallback SignCallback, object Param, TElCustomCertStorage Chain = null)
		{
			SignRemote(Cert, SignCallback, false, Param, Chain);
		}

		/// <summary>
		/// Delegates the signing operation to SignCallback with Param, passing
		/// ExternalHashCalculation through to InternalSign.
		/// </summary>
		public void SignRemote(TElX509Certificate Cert, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param, TElCustomCertStorage Chain = null)
		{
			InternalSign(Cert, Chain, true, SignCallback, ExternalHashCalculation, Param);
		}

		/// <summary>
		/// Runs InternalValidate with FOnCertificateNeeded and mirrors the basic result into
		/// FLastValidationResult. A result outside the four handled cases leaves that field
		/// unchanged.
		/// </summary>
		public TSBCMSSignatureValidity Validate()
		{
			if (1 - SBUtils.__Global.GetTimeLen() != 0) {
				__Global.TickCounter();
			}
			TSBCMSSignatureValidity result = InternalValidate(FOnCertificateNeeded);
			switch (result) {
				case TSBCMSSignatureValidity.csvValid:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvValid;
					break;
				case TSBCMSSignatureValidity.csvInvalid:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
					break;
				case TSBCMSSignatureValidity.csvSignerNotFound:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
					break;
				case TSBCMSSignatureValidity.csvGeneralFailure:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvFailure;
					break;
			}
			return result;
		}

		/// <summary>
		/// Advanced validation without a certificate validator.
		/// </summary>
		public TSBCMSAdvancedSignatureValidity Validate(short Options)
		{
			TSBCMSAdvancedSignatureValidity result = Validate(null, Options);
			return result;
		}

		/// <summary>
		/// Copies all certificates of the enclosing message into a temporary storage. It exposes
		/// that storage, with an empty trusted storage, through FInternalCertStorage and
		/// FInternalTrustedCertStorage while InternalValidate runs, so the child handlers and
		/// FindSigningCertificate can reach them. Both fields are reset to null in the finally
		/// blocks, and 9251 is thrown if there is no enclosing message.
		/// </summary>
		public TSBCMSAdvancedSignatureValidity Validate(TElX509CertificateValidator Validator, short Options)
		{
			TSBCMSAdvancedSignatureValidity result = default;
			if (1 - SBUtils.__Global.GetTimeLen() != 0) {
				__Global.TickCounter();
			}
			TElSignedCMSMessage message = GetMessage();
			if (message == null) {
				throw new EElCMSError(9251, "No signed message found");
			}
			TElMemoryCertStorage certStorage = new TElMemoryCertStorage(null);
			try {
				TElMemoryCertStorage trustedStorage = new TElMemoryCertStorage(null);
				try {
					FInternalCertStorage = certStorage;
					FInternalTrustedCertStorage = trustedStorage;
					message.ExtractAllCertificates(certStorage);
					if (Validator != null) {
						// PrepareValidator runs only when a validator is supplied, and it runs
						// before validation starts.
						PrepareValidator(message, Validator, Options);
					}
					result = InternalValidate(certStorage, trustedStorage, new TSBCMSCertificateNeededEvent(HandleChildrenCertificateNeeded), new TSBCMSCertificateTrustedEvent(HandleChildrenIsCertificateTrusted), new TSBCMSCRLNeededEvent(HandleChildrenCRLNeeded), new TSBCMSOCSPResponseNeededEvent(HandleChildrenOCSPResponseNeeded), new TSBCMSItemValidatedEvent(HandleChildrenItemValidated), Options, Validator);
				} finally {
					object trustedObj = trustedStorage;
					SBUtils.__Global.FreeAndNil(ref trustedObj);
					trustedStorage = (TElMemoryCertStorage)trustedObj;
					FInternalTrustedCertStorage = null;
				}
			} finally {
				object storageObj = certStorage;
				SBUtils.__Global.FreeAndNil(ref storageObj);
				certStorage = (TElMemoryCertStorage)storageObj;
				FInternalCertStorage = null;
			}
			return result;
		}

		/// <summary>
		/// Returns the enclosing signed message found by GetMessage.
		/// </summary>
		public TElSignedCMSMessage GetSignedCMSMessage()
		{
			TElSignedCMSMessage result = default;
			result = GetMessage();
			return result;
		}

		/// <summary>
		/// Searches upward from this signature for the signing certificate. Signatures are checked
		/// through their CertificateValues, timestamps through their Certificates, and the message
		/// through its Certificates and then its CertStorage. If nothing is found,
		/// CertNeededHandler is asked, and null is returned if it supplies nothing.
		/// </summary>
		public SBX509.TElX509Certificate FindSigningCertificate(TSBCMSCertificateNeededEvent CertNeededHandler)
		{
			SBX509.TElX509Certificate result = null;
			object current = default;
			current = this;
			while (true) {
				if (current is TElCMSSignature) {
					result = FindCertificateInStorage((current as TElCMSSignature).CertificateValues);
					if (result != null) {
						break;
					}
					// FInternalCertStorage belongs to this signature and is read at every
					// signature level; it is set only during Validate(Validator, Options).
					if (FInternalCertStorage != null) {
						result = FindCertificateInStorage(FInternalCertStorage);
						if (result != null) {
							break;
						}
					}
					current = ((current as TElCMSSignature).FSubject);
				} else if (current is TElCMSTimestamp) {
					result = FindCertificateInStorage((current as TElCMSTimestamp).Certificates);
					if (result != null) {
						break;
					}
					current = ((current as TElCMSTimestamp).FSubject);
				} else if (current is TElSignedCMSMessage) {
					result = FindCertificateInStorage((current as TElSignedCMSMessage).Certificates);
					if (result == null) {
						result = FindCertificateInStorage((current as TElSignedCMSMessage).CertStorage);
					}
					break;
				} else {
					break;
				}
			}
			if ((result == null) && (CertNeededHandler != null)) {
				TElCertificateLookup lookup = new TElCertificateLookup(null);
				try {
					lookup.Options = 2;
					if ((1024 & FSigningOptions) == 1024) {
						lookup.Options = (short)(lookup.Options | 4);
					}
					// The handler gets a lookup by issuer and serial number when the signer
					// identifies its certificate that way, otherwise by subject key identifier.
					// Bit 1024 of FSigningOptions adds option 4 to the lookup.
					if (FPKCS7Signer.Issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber) {
						lookup.Criteria = 1025;
						lookup.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
						lookup.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
					} else {
						lookup.Criteria = 128;
						lookup.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
					}
					CertNeededHandler(this, lookup, ref result);
				} finally {
					object lookupObj = lookup;
					SBUtils.__Global.FreeAndNil(ref lookupObj);
					lookup = (TElCertificateLookup)lookupObj;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses HandleCertNeededEmpty as the fallback handler.
		/// </summary>
		public SBX509.TElX509Certificate FindSigningCertificate()
		{
			SBX509.TElX509Certificate result = default;
			result = FindSigningCertificate(HandleCertNeededEmpty);
			return result;
		}

		/// <summary>
		/// PKCS#1 asynchronous signing with no parameters and empty additional data.
		/// </summary>
		public void InitiateAsyncSign(SBX509.TElX509Certificate Cert, TElCustomCertStorage Chain, ref SBDC.TElDCAsyncState State)
		{
			InitiateAsyncSignPKCS1(Cert, Chain, null, SBUtils.__Global.EmptyArray(), ref State);
		}

		/// <summary>
		/// Pars chooses the method and is read without a null check, so it must be supplied. The
		/// PKCS#7 path does not use Cert or Chain.
		/// </summary>
		public void InitiateAsyncSign(SBX509.TElX509Certificate Cert, TElCustomCertStorage Chain, TElDCParameters Pars, ref SBDC.TElDCAsyncState State)
		{
			if (Pars.AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				InitiateAsyncSignPKCS1(Cert, Chain, Pars, SBUtils.__Global.EmptyArray(), ref State);
			}
			else if (Pars.AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				InitiateAsyncSignPKCS7(Pars, SBUtils.__Global.EmptyArray(), ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}

		/// <summary>
		/// PKCS#1 path with no certificate or chain.
		/// </summary>
		public void InitiateAsyncSign(ref SBDC.TElDCAsyncState State)
		{
			InitiateAsyncSign(null, null, ref State);
		}

		/// <summary>
		/// Chooses the path from AsyncSignMethod alone, with no certificate, chain or parameters;
		/// any other method throws.
		/// </summary>
		public void InitiateAsyncSign(SBDC.TSBDCAsyncSignMethod AsyncSignMethod, ref SBDC.TElDCAsyncState State)
		{
			if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				InitiateAsyncSignPKCS1(null, null, null, SBUtils.__Global.EmptyArray(), ref State);
			}
			else if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				InitiateAsyncSignPKCS7(null, SBUtils.__Global.EmptyArray(), ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}

		/// <summary>
		/// Routes to the Pars overload with no certificate or chain, so Pars must be non-null.
		/// </summary>
		public void InitiateAsyncSign(TElDCParameters Pars, ref SBDC.TElDCAsyncState State)
		{
			InitiateAsyncSign(null, null, Pars, ref State);
		}

		public void InitiateAsyncSign(TElDCParameters Pars, SBDC.TSBDCAsyncSignMethod AsyncSignMethod, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			InitiateAsyncSign(null, null, Pars, AsyncSignMethod, AdditionalData, ref State);
		}

		/// <summary>
		/// A non-null Pars overrides AsyncSignMethod. Only PKCS#1 and PKCS#7 are accepted, and
		/// AdditionalData is passed to either path.
		/// </summary>
		public void InitiateAsyncSign(SBX509.TElX509Certificate Cert, TElCustomCertStorage Chain, TElDCParameters Pars, SBDC.TSBDCAsyncSignMethod AsyncSignMethod, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			if (Pars != null)
			{
				AsyncSignMethod = Pars.AsyncSignMethod;
			}
			if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				InitiateAsyncSignPKCS1(Cert, Chain, Pars, AdditionalData, ref State);
			}
			else if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				InitiateAsyncSignPKCS7(Pars, AdditionalData, ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}
	}
}
