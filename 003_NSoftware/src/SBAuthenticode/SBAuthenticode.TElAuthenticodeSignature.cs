/*
 * Represents one Authenticode signature belonging to an owning manager, and moves it between three
 * forms: descriptive fields, a signed CMS message, and encoded bytes. Load parses a CMS message
 * from a stream and checks the indirect-data content tag by tag. It then reads the digests, opus
 * info, statement type and any timestamp, and sets Validity by comparing the owner's current file
 * digest with the signed one. CalcSignature reads the values Init stores, builds the indirect-data
 * content and signs it. Save re-encodes the message together with nested signatures and
 * certificates. Timestamping takes two steps: StartTimestamp yields a request, CompleteTimestamp
 * attaches the server's response, and RemoveTimestamp undoes it.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBASN1Tree;
using SBPKCS7Utils;
using SBCMS;
using SBCustomCertStorage;
using SBLists;
using SBX509;
namespace SBAuthenticode{
	public partial class TElAuthenticodeSignature : TSBDisposableBase {
		
		/// <summary>
		/// Digest the owner computes over the file as it is now; Load compares it with FFileDigest
		/// to tell a valid signature from a changed file.
		/// </summary>
		protected internal byte[] FActualDigest;
		
		/// <summary>
		/// Working certificate set; Save copies it into the message, so adding or removing
		/// certificates here changes what is written out.
		/// </summary>
		protected internal TElMemoryCertStorage FCertificates;
		
		protected internal String FDescription;
		
		/// <summary>
		/// Error code and message are recorded by ProcessError even when the error is not thrown,
		/// so a non-root signature can report why it was marked corrupted.
		/// </summary>
		protected internal int FErrorCode;
		
		protected internal String FErrorMessage;
		
		/// <summary>
		/// Digest of the file as recorded in the signed content, written by CalcSignature or read
		/// by Load.
		/// </summary>
		protected internal byte[] FFileDigest;
		
		protected internal TSBAuthenticodeDigestAlgorithm FFileDigestAlgorithm;
		
		protected internal byte[] FFileDigestOID;
		
		protected internal TElSignedCMSMessage FMessage;
		
		/// <summary>
		/// Stream last passed to Load; Clear frees it, so that stream belongs to this object once
		/// loaded.
		/// </summary>
		protected internal Stream FMessageStream;
		
		protected internal TElAuthenticodeManager FOwner;
		
		/// <summary>
		/// Message digest of the CMS signature itself, copied from the first signature after
		/// signing or loading.
		/// </summary>
		protected internal byte[] FSignatureDigest;
		
		protected internal int FSignatureDigestAlgorithm;
		
		protected internal byte[] FSignatureDigestOID;
		
		protected internal TElX509Certificate FSigningCertificate;
		
		protected internal DateTime FSigningTime;
		
		protected internal byte[] FStatementOID;
		
		protected internal TSBAuthenticodeStatementType FStatementType;
		
		protected internal TElAuthenticodeTimestamp FTimestamp;
		
		/// <summary>
		/// Set only after StartTimestamp has produced a non-empty request, and cleared by
		/// CompleteTimestamp or CancelTimestamp; CompleteTimestamp refuses to run without it.
		/// </summary>
		protected internal bool FTimestampPending;
		
		protected internal TSBAuthenticodeTimestampType FTimestampPendingType;
		
		protected internal String FURL;
		
		/// <summary>
		/// Extra unsigned attributes that Save copies into the first signature's unsigned
		/// attributes on every save.
		/// </summary>
		protected internal TElPKCS7Attributes FUnsignedAttributes;
		
		protected internal TSBAuthenticodeValidity FValidity;

		/// <summary>
		/// Builds the DER-encoded indirect-data content: an outer SEQUENCE holding a SEQUENCE of
		/// the PE image data OID and its value, followed by a digest SEQUENCE of an algorithm
		/// identifier (FFileDigestOID with NULL parameters) and an OCTET STRING carrying
		/// FileDigest. If any AddField returns an unexpected index, the method stops and returns an
		/// empty array.
		/// </summary>
		protected internal byte[] AssembleAuthenticodeData() {
			byte[] Result = SBUtils.__Global.EmptyArray();
			TElASN1ConstrainedTag Procs = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Tag 48 is the ASN.1 SEQUENCE; later tags 6, 3, 4 and 5 are OID, BIT STRING,
				// OCTET STRING and NULL.
				Procs.TagId = 48;
				if (Procs.AddField(true) != 0) return Result;
				TElASN1ConstrainedTag Proc = (TElASN1ConstrainedTag) Procs.GetField(0);
				Proc.TagId = 48;
				if (Proc.AddField(false) != 0) return Result;
				TElASN1SimpleTag OID = (TElASN1SimpleTag) Proc.GetField(0);
				OID.TagId = 6;
				OID.Content = (byte[]) SBConstants.__Global.SB_OID_SPC_PE_IMAGE_DATA;
				// The second field of the PE image data pair is a SEQUENCE of a flags BIT STRING
				// and a context-tagged [0] wrapper.
				if (Proc.AddField(true) != 1) return Result;
				TElASN1CustomTag ProcValue = Proc.GetField(1);
				ProcValue.TagId = 48;
				if (((TElASN1ConstrainedTag) ProcValue).AddField(false) != 0) return Result;
				OID = (TElASN1SimpleTag) ((TElASN1ConstrainedTag) ProcValue).GetField(0);
				OID.TagId = 3;
				// The flags BIT STRING content is a single zero byte; Load rejects flags whose
				// first byte is non-zero.
				OID.Content = SBUtils.__Global.BytesOfString("" + ((char) 0));
				if (((TElASN1ConstrainedTag) ProcValue).AddField(true) != 1) return Result;
				ProcValue = ((TElASN1ConstrainedTag) ProcValue).GetField(1);
				// Tags 160, 162 and 128 are context-specific [0] constructed, [2] constructed and
				// [0] primitive, giving [0] { [2] { [0] empty } }, which Load's 162/128 branch
				// accepts because an empty stamp is allowed.
				ProcValue.TagId = 160;
				if (((TElASN1ConstrainedTag) ProcValue).AddField(true) != 0) return Result;
				ProcValue = ((TElASN1ConstrainedTag) ProcValue).GetField(0);
				ProcValue.TagId = 162;
				if (((TElASN1ConstrainedTag) ProcValue).AddField(false) != 0) return Result;
				ProcValue = ((TElASN1ConstrainedTag) ProcValue).GetField(0);
				ProcValue.TagId = 128;
				((TElASN1SimpleTag) ProcValue).Content = SBUtils.__Global.EmptyArray();
				if (Procs.AddField(true) != 1) return Result;
				Proc = (TElASN1ConstrainedTag) Procs.GetField(1);
				Proc.TagId = 48;
				if (Proc.AddField(true) != 0) return Result;
				ProcValue = Proc.GetField(0);
				ProcValue.TagId = 48;
				if (((TElASN1ConstrainedTag) ProcValue).AddField(false) != 0) return Result;
				OID = (TElASN1SimpleTag) ((TElASN1ConstrainedTag) ProcValue).GetField(0);
				OID.TagId = 6;
				OID.Content = FFileDigestOID;
				if (((TElASN1ConstrainedTag) ProcValue).AddField(false) != 1) return Result;
				OID = (TElASN1SimpleTag) ((TElASN1ConstrainedTag) ProcValue).GetField(1);
				OID.TagId = 5;
				OID.Content = SBUtils.__Global.EmptyArray();
				// The digest OCTET STRING sits beside the algorithm SEQUENCE, so FileDigest must
				// already be set, as CalcSignature does before calling this method.
				if (Proc.AddField(false) != 1) return Result;
				OID = (TElASN1SimpleTag) Proc.GetField(1);
				OID.TagId = 4;
				OID.Content = FileDigest;
				int I = 0;
				Result = SBUtils.__Global.EmptyArray();
				// Two-pass encoding: the first SaveToBuffer call on an empty buffer only reports
				// the needed size in I, the buffer is then grown to that size and the second call
				// writes the bytes.
				Procs.SaveToBuffer(ref Result, ref I);
				SBUtils.__Global.SetLength(ref Result, I);
				if (!Procs.SaveToBuffer(ref Result, ref I)) return Result;
				SBUtils.__Global.SetLength(ref Result, I);
			}
			finally
			{
				// The ASN.1 tree is freed whether encoding succeeded or returned early.
				Object Temp = Procs;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Procs = (TElASN1ConstrainedTag) Temp;
			}
			return Result;
		}
		
		/// <summary>
		/// Signs the file: fetches the file digest from the owner, wraps it in the indirect-data
		/// content, creates a single CMS signature in Authenticode mode with the opus info and
		/// optional statement type as signed attributes, signs with FSigningCertificate, then
		/// merges certificates and records the resulting validity.
		/// </summary>
		protected internal void CalcSignature() {
			SBUtils.__Global.ReleaseArray(ref FFileDigest);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
			FFileDigest = FOwner.GetDigest(FFileDigestAlgorithm);
			// The actual digest is a copy of the file digest, so a freshly made signature never
			// reports a changed file.
			FActualDigest = SBUtils.__Global.CloneArray(FFileDigest);
			byte[] Data = AssembleAuthenticodeData();
			try
			{
				// The content is given as offset plus length, with a null buffer treated as length
				// zero.
				FMessage.CreateNew(Data, 0, (Data != null) ? Data.Length : 0);
				FMessage.ContentType = SBUtils.__Global.CloneArray((byte[]) SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA);
				FMessage.ContentVersion = 1;
				SBUtils.__Global.ReleaseArray(ref Data);
				TElCMSSignature Signature = FMessage[FMessage.AddSignature()];
				Signature.AuthenticodeMode = true;
				Signature.ContentType = SBUtils.__Global.CloneArray((byte[]) SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA);
				Signature.DigestAlgorithm = FSignatureDigestAlgorithm;
				// Signing-options flag 2 is set only when a signing time is known and cleared
				// otherwise, so an empty time is never written; flag 32 is cleared in every case.
				if (SBUtils.__Global.IsEmptyDateTime(FSigningTime))
					Signature.SigningOptions = Signature.SigningOptions & ~2;
				else {
					Signature.SigningTime = FSigningTime;
					Signature.SigningOptions = Signature.SigningOptions | 2;
				}
				Signature.SigningOptions = Signature.SigningOptions & ~32;
				int J;
			
				// Growing Count by one appends an empty attribute slot at index J, which is then
				// given its OID and one value; the statement-type attribute below is appended the
				// same way.
				J = Signature.CustomSignedAttributes.Count;
				Signature.CustomSignedAttributes.Count = J + 1;
				Signature.CustomSignedAttributes[J] = (byte[]) SBConstants.__Global.SB_OID_SPC_SP_OPUS_INFO;
				Data = FormatOpusInfo();
				Signature.CustomSignedAttributes.get_Values(J).Add(Data);
				SBUtils.__Global.ReleaseArray(ref Data);
				// With acsUnknown no statement-type attribute is written; any type other than
				// acsCommercial is written as the individual key purpose.
				if (FStatementType != TSBAuthenticodeStatementType.acsUnknown) {
					J = Signature.CustomSignedAttributes.Count;
					Signature.CustomSignedAttributes.Count = J + 1;
					Signature.CustomSignedAttributes[J] = (byte[]) SBConstants.__Global.SB_OID_SPC_STATEMENT_TYPE;
					byte[] V;
					if (FStatementType == TSBAuthenticodeStatementType.acsCommercial) {
						V = SBASN1Tree.__Global.FormatAttributeValue(6, (byte[]) SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE);
					} else {
						V = SBASN1Tree.__Global.FormatAttributeValue(6, (byte[]) SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE);
					}
					// The key-purpose OID is wrapped in a SEQUENCE before being stored as the
					// attribute value, the same layout LoadStatementType reads back.
					Data = SBASN1.__Global.WritePrimitive(48, V);
					SBUtils.__Global.ReleaseArray(ref V);
					Signature.CustomSignedAttributes.get_Values(J).Add(Data);
					SBUtils.__Global.ReleaseArray(ref Data);
				}
				Signature.Sign(FSigningCertificate, null);
				TElX509Certificate AdditionalCertificate;
				// Certificates that signing placed in the message are added to FCertificates
				// unless already present, because Save rebuilds the message's certificates from
				// FCertificates.
				for (J = 0; J < FMessage.Certificates.Count; J++) {
					AdditionalCertificate = FMessage.Certificates[J];
					if (!FCertificates.IsPresent(AdditionalCertificate)) {
						FCertificates.Add(AdditionalCertificate, true);
					}
				}
				// The signing certificate is looked up again in the merged set by issuer and
				// serial number, so it refers to the stored copy or becomes null if none matches.
				FSigningCertificate = FindSigningCertificate(FCertificates);
				FSignatureDigest = SBUtils.__Global.CloneArray(Signature.MessageDigest);
				// Any outcome other than valid, invalid or signer-not-found is reported as
				// corrupted.
				switch (Signature.Validate())
				{
					case SBPKICommon.TSBCMSSignatureValidity.csvValid:
						FValidity = TSBAuthenticodeValidity.acvValid;
						break;
					case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
						FValidity = TSBAuthenticodeValidity.acvInvalid;
						break;
					case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
						FValidity = TSBAuthenticodeValidity.acvNoSigner;
						break;
					default:
						FValidity = TSBAuthenticodeValidity.acvCorrupted;
						break;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		
		/// <summary>
		/// Guards changes: the owner's own read-only check runs first, and a signature that already
		/// has a timestamp cannot be changed until the timestamp is removed.
		/// </summary>
		protected internal void CheckReadOnly() {
			if (FOwner != null)
				FOwner.CheckReadOnly();
			if (FTimestamp != null)
				throw new EElAuthenticodeError(9226, "Cannot change a timestamped signature, remove the timestamp first");
		}
		
		/// <summary>
		/// Resets every parsed or computed value to its empty state and frees the timestamp and the
		/// stored message stream, while keeping the certificate storage, attribute list and message
		/// objects for reuse.
		/// </summary>
		protected internal void Clear() {
			SBUtils.__Global.ReleaseArray(ref FActualDigest);
			SBUtils.__Global.ReleaseString(ref FDescription);
			SBUtils.__Global.ReleaseArray(ref FFileDigest);
			SBUtils.__Global.ReleaseArray(ref FFileDigestOID);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigestOID);
			SBUtils.__Global.ReleaseArray(ref FStatementOID);
			SBUtils.__Global.ReleaseString(ref FURL);
			FFileDigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown;
			FStatementType = TSBAuthenticodeStatementType.acsUnknown;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
			FSigningCertificate = null;
			FSigningTime = SBUtils.__Global.EmptyDateTime();
			FCertificates.Clear();
			FUnsignedAttributes.Clear();
			Object Temp = FTimestamp;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FTimestamp = (TElAuthenticodeTimestamp) Temp;
			FMessage.Clear();
			Temp = FMessageStream;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FMessageStream = (Stream) Temp;
		}
		
		/// <summary>
		/// Attaches a legacy timestamp: the response is Base64 text of a signed CMS message, whose
		/// first signature's content becomes a countersignature on this signature. The stamp's
		/// certificates are added to the message and to FCertificates, each marked with Tag 13398
		/// so RemoveTimestamp can find them.
		/// </summary>
		protected internal TElAuthenticodeTimestamp CompleteLegacyTimestamp(byte[] Response) {
			byte[] Data;
			TElSignedCMSMessage TimestampingMessage;
			MemoryStream Storage;
			int StampIndex;
			int CountNum;
			TElX509Certificate CurrentCert;
			TElAuthenticodeTimestamp Result = null;
			// Empty input, or input that Base64-decodes to nothing, is rejected with the same
			// error before anything is changed.
			if (Response == null || Response.Length == 0)
				throw new EElAuthenticodeError(9228, "Invalid response from timestamp server");
			Data = SBEncoding.__Global.Base64DecodeBinary(Response);
			if (Data == null || Data.Length == 0)
				throw new EElAuthenticodeError(9228, "Invalid response from timestamp server");
			TElCMSSignature Signature;
			Signature = FMessage[0];
			Storage = new MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(Storage, Data);
				SBStreams.__Global.StreamRewind(Storage);
				SBUtils.__Global.ReleaseArray(ref Data);
				TimestampingMessage = new TElSignedCMSMessage();
				try
				{
					TimestampingMessage.Open(Storage, null, 0, 0);
					if (TimestampingMessage.SignatureCount == 0)
						throw new EElAuthenticodeError(9228, "Invalid response from timestamp server");
					// StampIndex is the position of the new countersignature; it is needed both to
					// load the timestamp and to remove it again on failure.
					StampIndex = Signature.AddCountersignature(TimestampingMessage[0].Content);
					for (CountNum = 0; CountNum < TimestampingMessage.Certificates.Count; CountNum++) {
						CurrentCert = TimestampingMessage.Certificates[CountNum];
						// Only certificates not already present are added, and the tag is set on
						// the stored copy fetched back by index rather than on the certificate
						// from the response.
						if (!FMessage.Certificates.IsPresent(CurrentCert)) {
							int CertIndex = FMessage.Certificates.Count;
							FMessage.Certificates.Add(CurrentCert, false);
							CurrentCert = FMessage.Certificates[CertIndex];
							CurrentCert.Tag = 13398;
						}
					}
					Result = new TElAuthenticodeTimestamp(this, TSBAuthenticodeTimestampType.actLegacy);
					try {
						Result.LoadLegacy(Signature[StampIndex], Signature.EncryptedDigest);
						Result.FData = Signature[StampIndex];
					}
					catch (Exception) {
						Object Temp = Result;
						SBUtils.__Global.FreeAndNil(ref Temp);
						Result = (TElAuthenticodeTimestamp) Temp;
						Signature.RemoveCountersignature(StampIndex);
						CountNum = 0;
						while (CountNum < FMessage.Certificates.Count) {
							CurrentCert = FMessage.Certificates[CountNum];
							if (object.Equals(CurrentCert.Tag, 13398)) {
								FMessage.Certificates.Remove(CountNum);
							}else {
								CountNum++;
							}
						}
						throw;
					}
					for (CountNum = 0; CountNum < TimestampingMessage.Certificates.Count; CountNum++) {
						CurrentCert = TimestampingMessage.Certificates[CountNum];
						if (!FCertificates.IsPresent(CurrentCert)) {
							// StampIndex is reused here only to hold the index of the certificate
							// just added.
							StampIndex = FCertificates.Count;
							FCertificates.Add(CurrentCert, false);
							CurrentCert = FCertificates[StampIndex];
							CurrentCert.Tag = 13398;
						}
					}
					// The timestamp resolves its signing certificate only after its certificates
					// have been added to FCertificates.
					Result.FindSigningCertificate(FCertificates);
				}
				finally
				{
					Object Temp = TimestampingMessage;
					SBUtils.__Global.FreeAndNil(ref Temp);
					TimestampingMessage = (TElSignedCMSMessage) Temp;
				}
			}
			finally
			{
				Object Temp = Storage;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Storage = (MemoryStream) Temp;
			}
			return Result;
		}
		
		/// <summary>
		/// Attaches an RFC 3161 timestamp. LoadTrusted runs first, so a response that fails to load
		/// leaves the message untouched; only then is the raw response appended as a value of the
		/// RFC 3161 timestamp unsigned attribute, creating that attribute if absent.
		/// </summary>
		protected internal TElAuthenticodeTimestamp CompleteTrustedTimestamp(byte[] Response) {
			int StampIndex;
			TElAuthenticodeTimestamp Result = new TElAuthenticodeTimestamp(this, TSBAuthenticodeTimestampType.actTrusted);
			try {
				Result.LoadTrusted(FMessage[0], Response, FCertificates);
			}
			catch (Exception) {
				Object Temp = Result;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Result = (TElAuthenticodeTimestamp) Temp;
				throw ;
			}
			StampIndex = FMessage[0].CustomUnsignedAttributes.FindAttribute((byte[]) SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
			if (StampIndex < 0) {
				StampIndex = FMessage[0].CustomUnsignedAttributes.Count;
				FMessage[0].CustomUnsignedAttributes.Count = FMessage[0].CustomUnsignedAttributes.Count + 1;
				FMessage[0].CustomUnsignedAttributes[StampIndex] = (byte[]) SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP;
			}
			FMessage[0].CustomUnsignedAttributes.get_Values(StampIndex).Add(Response);
			return Result;
		}
		
		/// <summary>
		/// Builds a legacy timestamp request as SEQUENCE { timestamp-request OID, SEQUENCE { PKCS#7
		/// data OID, [0] { OCTET STRING of the first signature's encrypted digest } } }, then
		/// Base64-encodes it and appends CR LF (bytes 13 and 10).
		/// </summary>
		protected internal byte[] CreateLegacyTimestampRequest() {
			byte[] Data = null;
			byte[] Result = SBUtils.__Global.EmptyArray();
			TElASN1ConstrainedTag Procs = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Procs.TagId = 48;
				if (Procs.AddField(false) != 0) return Result;
				TElASN1SimpleTag OID = (TElASN1SimpleTag) Procs.GetField(0);
				OID.TagId = 6;
				OID.Content = (byte[]) SBConstants.__Global.SB_OID_SPC_TIMESTAMP_REQUEST;
				if (Procs.AddField(true) != 1) return Result;
				TElASN1ConstrainedTag ProcValue = (TElASN1ConstrainedTag) Procs.GetField(1);
				ProcValue.TagId = 48;
				if (ProcValue.AddField(false) != 0) return Result;
				OID = (TElASN1SimpleTag) ProcValue.GetField(0);
				OID.TagId = 6;
				OID.Content = (byte[]) SBConstants.__Global.SB_OID_PKCS7_DATA;
				if (ProcValue.AddField(true) != 1) return Result;
				ProcValue = (TElASN1ConstrainedTag) ProcValue.GetField(1);
				ProcValue.TagId = 160;
				if (ProcValue.AddField(false) != 0) return Result;
				OID = (TElASN1SimpleTag) ProcValue.GetField(0);
				OID.TagId = 4;
				OID.Content = FMessage[0].EncryptedDigest;
				int I = 0;
				SBUtils.__Global.SetLength(ref Data, 0);
				Procs.SaveToBuffer(ref Data, ref I);
				// If the size pass reports zero bytes, the empty result is returned, which
				// StartTimestamp turns into a request-generation error.
				if (I == 0) return Result;
				SBUtils.__Global.SetLength(ref Data, I);
				Procs.SaveToBuffer(ref Data, ref I);
				SBUtils.__Global.SetLength(ref Data, I);
			}
			finally
			{
				Object Temp = Procs;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Procs = (TElASN1ConstrainedTag) Temp;
			}
		
			
			// This runs after the finally block, so Data must hold the complete encoding by this
			// point.
			Result = SBEncoding.__Global.Base64EncodeBinary(Data, true);
			SBUtils.__Global.ReleaseArray(ref Data);
			int CountNum;
			CountNum = (Result != null) ? Result.Length : 0;
			SBUtils.__Global.SetLength(ref Result, CountNum + 2);
			Result[CountNum] = 13;
			Result[CountNum + 1] = 10;
			return Result;
		}
		
		/// <summary>
		/// The trusted request material is the first signature's encrypted digest hashed with the
		/// signature digest algorithm.
		/// </summary>
		protected internal byte[] CreateTrustedTimestampRequest() {
			return __Global.HashBuffer(FSignatureDigestAlgorithm, FMessage[0].EncryptedDigest);
		}
		
		/// <summary>
		/// Returns the first certificate whose issuer RDN and serial number both match the signer
		/// of the first CMS signature, or null when the storage is null, empty or has no match.
		/// </summary>
		protected internal TElX509Certificate FindSigningCertificate(TElCustomCertStorage Certificates) {
			TElPKCS7Issuer Issuer;
			int i;
			TElX509Certificate CurrentCert;
			if ((Certificates != null) && (Certificates.Count > 0)) {
				Issuer = GetSigner();
				for (i = 0; i < Certificates.Count; i++) {
					CurrentCert = Certificates[i];
					if (SBRDN.__Global.CompareRDN(Issuer.Issuer, CurrentCert.IssuerRDN) && SBUtils.__Global.CompareContent(Issuer.SerialNumber, CurrentCert.SerialNumber))
						return CurrentCert;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Position of this signature in the owner's list, or -1 when there is no owner.
		/// </summary>
		protected internal int GetIndex() {
			int Result;
			if (FOwner == null)
				Result = -1;
			else
				Result = FOwner.FSignatures.IndexOf(this);
			return Result;
		}
		
		protected internal TElPKCS7Issuer GetSigner() {
			TElPKCS7Issuer Result = FMessage[0].Signer;
			return Result;
		}
		
		/// <summary>
		/// Stores the parameters for a new signature ahead of CalcSignature. The signature digest
		/// OID starts as a copy of the file digest OID, and an empty claimed signing time is
		/// replaced with the current UTC time, so CalcSignature always writes a signing time for
		/// signatures set up here.
		/// </summary>
		protected internal void Init(TSBAuthenticodeDigestAlgorithm ADigestAlgorithm, TElX509Certificate ASigningCertificate, TSBAuthenticodeStatementType AStatementType, String ADescription, String AURL, DateTime ClaimedSigningTime) {
			FDescription = ADescription;
			FFileDigestAlgorithm = ADigestAlgorithm;
			FFileDigestOID = __Global.GetDigestAlgorithmOID(ADigestAlgorithm);
			FSignatureDigestAlgorithm = __Global.GetDigestAlgorithm(ADigestAlgorithm);
			FSignatureDigestOID = SBUtils.__Global.CloneArray(FFileDigestOID);
			FSigningCertificate = ASigningCertificate;
			FStatementType = AStatementType;
			FStatementOID = __Global.GetStatementTypeOID(AStatementType);
			FURL = AURL;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
			if (SBUtils.__Global.IsEmptyDateTime(ClaimedSigningTime))
				FSigningTime = SBUtils.__Global.DateTimeUtcNow();
			else
				FSigningTime = ClaimedSigningTime;
		}
		
		/// <summary>
		/// Without an owner, setting the index does nothing.
		/// </summary>
		protected internal void SetIndex(int Value) {
			if (FOwner != null)
				FOwner.MoveSignature(this, Value);
		}
		
		/// <summary>
		/// Parses a signature from a stream. Each structural problem goes through ProcessError: for
		/// the root signature it throws, otherwise it only marks the signature corrupted and
		/// parsing continues. Loading reads the indirect-data content, the digests, signed
		/// attributes and validity, then a trusted timestamp or, failing that, a legacy
		/// countersignature.
		/// </summary>
		protected internal void Load(Stream Stream, bool IsRoot) {
			byte[] Data = null;
			int TagCounter;
			TElCMSSignature Signature;
			TElCMSSignature Countersignature;
			Clear();
			// The content type must be the indirect-data OID.
			FMessage.Open(Stream, null, 0, 0);
			if (!SBUtils.__Global.CompareContent(FMessage.ContentType, SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA)) {
				ProcessError(9223, "Invalid authenticode content type", IsRoot);
			}
			// The whole encapsulated content is read into memory so it can be parsed as an ASN.1
			// tree.
			SBUtils.__Global.SetLength(ref Data, (int) FMessage.Content.Size);
			FMessage.Content.Read(ref Data, 0, (Data != null) ? Data.Length : 0, 0);
			TElASN1ConstrainedTag TSTInfo = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				TElASN1ConstrainedTag Proc;
				TElASN1SimpleTag Value;
				TElASN1CustomTag Field;
				TElASN1CustomTag Temp;
				try
				{
					if (!TSTInfo.LoadFromBuffer(Data))
					{
						ProcessError(9223, "Invalid authenticode signed data", IsRoot);
					}
					SBUtils.__Global.ReleaseArray(ref Data);
				}
				catch (EElAuthenticodeError) {
					throw;
				}
				catch (Exception EX) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(EX, InternalObjectID))
						throw ;
					ProcessError(9223, "Invalid authenticode signed data", IsRoot);
				}
				if (TSTInfo.Count == 0) {
					ProcessError(9223, "Invalid authenticode signed data", IsRoot);
				}
				Field = TSTInfo.GetField(0);
				if ((Field == null) || !(Field.IsConstrained)) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				// From here TSTInfo refers to the outer SEQUENCE of the content, which must hold
				// at least the image-data pair and the digest pair.
				TSTInfo = (TElASN1ConstrainedTag) Field;
				if (TSTInfo.Count < 2) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				Temp = TSTInfo.GetField(0);
				if ((Temp == null) || !(Temp.IsConstrained)) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				Proc = (TElASN1ConstrainedTag) Temp;
				if (Proc.Count < 2) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				Temp = Proc.GetField(0);
				if ((Temp == null) || (Temp.TagId != 6)) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag) Temp).Content, SBConstants.__Global.SB_OID_SPC_PE_IMAGE_DATA)) {
					ProcessError(9223, "Invalid PE image data OID", IsRoot);
				}
				Temp = Proc.GetField(1);
				// The image-data value must be a SEQUENCE of exactly two fields: the flags BIT
				// STRING and a [0] wrapper holding one field.
				if ((Temp == null) || !(Temp.IsConstrained) || (((TElASN1ConstrainedTag) Temp).Count != 2)) {
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				}
				Field = ((TElASN1ConstrainedTag) Temp).GetField(0);
				if ((Field == null) || Field.IsConstrained || (Field.TagId != 3)) {
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				}
				Value = (TElASN1SimpleTag) Field;
				// A flags BIT STRING whose first byte is non-zero is rejected with its own error
				// code; empty flags are allowed.
				if (((Value.Content != null) ? Value.Content.Length : 0) != 0 && (Value.Content[0] != 0)) {
					ProcessError(9230, "PE image data flags are not supported", IsRoot);
				}
				Temp = ((TElASN1ConstrainedTag) Temp).GetField(1);
				if ((Temp == null) || !(Temp.IsConstrained) || (Temp.TagId != 160) || (((TElASN1ConstrainedTag) Temp).Count != 1)) {
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				}
				Temp = ((TElASN1ConstrainedTag) Temp).GetField(0);
				if ((Temp == null) || !(Temp.IsConstrained)) {
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				}
				// Inside the [0] wrapper, tag 160 is accepted as is and 161 must hold two fields.
				// For 162 the inner primitive field must be 128 or 129, and when non-empty it must
				// equal the matching stamp constant.
				switch (Temp.TagId)
				{
					case 160:
						break;
					case 161:
						if (((TElASN1ConstrainedTag) Temp).Count != 2) {
							ProcessError(9223, "Invalid PE image data structure", IsRoot);
						}
						break;
					case 162:
						Temp = ((TElASN1ConstrainedTag) Temp).GetField(0);
						if ((Temp == null) || Temp.IsConstrained) {
							ProcessError(9223, "Invalid PE image data structure", IsRoot);
						}
						switch (Temp.TagId)
						{
							case 128:
								Value = (TElASN1SimpleTag) Temp;
								if (((Value.Content != null) ? Value.Content.Length : 0) != 0 && !SBUtils.__Global.CompareContent(Value.Content, __Global.SB_AUTHENTICODE_PE_IMAGE_DATA_UNICODE_STAMP)) {
									ProcessError(9223, "Invalid PE image stamp", IsRoot);
								}
								break;
							case 129:
								Value = (TElASN1SimpleTag) Temp;
								if (((Value.Content != null) ? Value.Content.Length : 0) != 0 && !SBUtils.__Global.CompareContent(Value.Content, __Global.SB_AUTHENTICODE_PE_IMAGE_DATA_ASCII_STAMP)) {
									ProcessError(9223, "Invalid PE image stamp", IsRoot);
								}
								break;
							default:
								ProcessError(9223, "Invalid PE image data structure", IsRoot);
								break;
						}
						break;
				}
				// The second top-level field holds the algorithm SEQUENCE (exactly two fields, the
				// first an OID) and the digest as an OCTET STRING.
				Temp = TSTInfo.GetField(1);
				if ((Temp == null) || !(Temp.IsConstrained)) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				Proc = (TElASN1ConstrainedTag) Temp;
				if (Proc.Count < 2) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				Temp = Proc.GetField(0);
				if ((Temp == null) || !(Temp.IsConstrained)) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				if (((TElASN1ConstrainedTag) Temp).Count != 2) {
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				}
				Temp = ((TElASN1ConstrainedTag) Temp).GetField(0);
				if ((Temp == null) || (Temp.TagId != 6)) {
					ProcessError(9223, "Cannot get signed digest", IsRoot);
				}
				FFileDigestOID = SBUtils.__Global.CloneArray(((TElASN1SimpleTag) Temp).Content);
				FFileDigestAlgorithm = __Global.GetAuthenticodeDigestAlgorithm(FFileDigestOID);
				Temp = Proc.GetField(1);
				if ((Temp == null) || (Temp.TagId != 4)) {
					ProcessError(9223, "Cannot get signed digest", IsRoot);
				}
				FFileDigest = SBUtils.__Global.CloneArray(((TElASN1SimpleTag) Temp).Content);
				// The owner computes the digest of the current file with the algorithm named in
				// the signature, which is later compared with the signed digest.
				FActualDigest = FOwner.GetDigest(FFileDigestAlgorithm);
			}
			finally
			{
				Object Temp = TSTInfo;
				SBUtils.__Global.FreeAndNil(ref Temp);
				TSTInfo = (TElASN1ConstrainedTag) Temp;
			}
			// The working certificate set is replaced by a copy of the message's certificates.
			FCertificates.Clear();
			__Global.CopyCertificates(FMessage.Certificates, FCertificates);
			if (FMessage.SignatureCount == 0) {
				ProcessError(9222, "No authenticode signature", IsRoot);
			}
			Signature = FMessage[0];
			FSignatureDigestAlgorithm = Signature.DigestAlgorithm;
			FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
			FSignatureDigest = SBUtils.__Global.CloneArray(Signature.MessageDigest);
			FSigningTime = Signature.SigningTime;
			FSigningCertificate = FindSigningCertificate(FCertificates);
			// Opus info and statement type are read only when signed attributes exist, and only
			// from the first value of each attribute.
			if (Signature.SignedAttributesPresent) {
				TagCounter = Signature.CustomSignedAttributes.FindAttribute((byte[]) SBConstants.__Global.SB_OID_SPC_SP_OPUS_INFO);
				if ((TagCounter >= 0) && (Signature.CustomSignedAttributes.get_Values(TagCounter) != null) && (Signature.CustomSignedAttributes.get_Values(TagCounter).Count != 0)) {
					LoadOpusInfo(Signature.CustomSignedAttributes.get_Values(TagCounter)[0]);
				}
				TagCounter = Signature.CustomSignedAttributes.FindAttribute((byte[]) SBConstants.__Global.SB_OID_SPC_STATEMENT_TYPE);
				if ((TagCounter >= 0) && (Signature.CustomSignedAttributes.get_Values(TagCounter) != null) && (Signature.CustomSignedAttributes.get_Values(TagCounter).Count != 0)) {
					LoadStatementType(Signature.CustomSignedAttributes.get_Values(TagCounter)[0]);
				}
			}
			Signature.AuthenticodeMode = true;
			// A cryptographically valid signature is downgraded to acvFileChanged when the current
			// file digest differs from the signed one.
			switch (Signature.Validate())
			{
				case SBPKICommon.TSBCMSSignatureValidity.csvValid:
					if (SBUtils.__Global.CompareMem(FActualDigest, FFileDigest)) {
						FValidity = TSBAuthenticodeValidity.acvValid;
					}else {
						FValidity = TSBAuthenticodeValidity.acvFileChanged;
					}
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
					FValidity = TSBAuthenticodeValidity.acvInvalid;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
					FValidity = TSBAuthenticodeValidity.acvNoSigner;
					break;
				default:
					FValidity = TSBAuthenticodeValidity.acvCorrupted;
					break;
			}
			// An RFC 3161 timestamp in the unsigned attributes takes precedence; if it fails to
			// load it is dropped, and the exception is swallowed unless the default handler asks
			// to rethrow.
			TagCounter = Signature.CustomUnsignedAttributes.FindAttribute((byte[]) SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
			if (TagCounter >= 0) {
				FTimestamp = new TElAuthenticodeTimestamp(this, TSBAuthenticodeTimestampType.actTrusted);
				try {
					FTimestamp.LoadTrusted(Signature, Signature.CustomUnsignedAttributes.get_Values(TagCounter)[0], FCertificates);
				}
				catch (Exception E) {
					Object Temp = FTimestamp;
					SBUtils.__Global.FreeAndNil(ref Temp);
					FTimestamp = (TElAuthenticodeTimestamp) Temp;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw ;
				}
			}
		
			// Legacy countersignatures are examined only when no trusted timestamp loaded;
			// countersignatures without a signing time are skipped, and the first that loads
			// becomes the timestamp.
			if ((FTimestamp == null) && (Signature.CountersignatureCount != 0)) {
				for (TagCounter = 0; TagCounter < Signature.CountersignatureCount; TagCounter++) {
					Countersignature = Signature[TagCounter];
					if (SBUtils.__Global.IsEmptyDateTime(Countersignature.SigningTime))
						continue;
					FTimestamp = new TElAuthenticodeTimestamp(this, TSBAuthenticodeTimestampType.actLegacy);
					try {
						FTimestamp.LoadLegacy(Countersignature, Signature.EncryptedDigest);
						FTimestamp.FData = Countersignature;
						FTimestamp.FindSigningCertificate(FCertificates);
						break;
					}
					catch (Exception E) {
						Object Temp = FTimestamp;
						SBUtils.__Global.FreeAndNil(ref Temp);
						FTimestamp = (TElAuthenticodeTimestamp) Temp;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw ;
					}
				}
			}
			// The stream is kept so that Clear and Destroy free it later.
			FMessageStream = Stream;
		}
		
		/// <summary>
		/// Reads the optional [0] program name and [1] URL from the opus info SEQUENCE. Any missing
		/// or malformed piece ends parsing silently, leaving the values read so far.
		/// </summary>
		protected internal void LoadOpusInfo(byte[] Buffer) {
			if (((Buffer != null) ? Buffer.Length : 0) == 0)
				return;
			TElASN1ConstrainedTag OpusInfo = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!OpusInfo.LoadFromBuffer(Buffer))
					return;
				if (OpusInfo.Count == 0)
					return;
				TElASN1CustomTag Temp = OpusInfo.GetField(0);
				if (!(Temp.IsConstrained) || (Temp.TagId != 48))
					return;
				TElASN1ConstrainedTag Proc = (TElASN1ConstrainedTag) Temp;
				byte[] Temp2;
				int TagCounter = 0;
				Temp = Proc.GetField(TagCounter);
				if ((Temp == null) || !(Temp.IsConstrained))
					return;
				// TagCounter moves to 1 only when the description is present, so the URL is looked
				// for in the next field.
				if (Temp.TagId == 160) {
					TagCounter++;
					Temp = ((TElASN1ConstrainedTag) Temp).GetField(0);
					if (Temp == null)
						return;
					Temp2 = ((TElASN1SimpleTag) Temp).Content;
					// Swapping each 16-bit unit turns the big-endian text into the little-endian
					// order that Encoding.Unicode expects.
					SBUtils.__Global.SwapBigEndianWords(ref Temp2);
					FDescription = System.Text.Encoding.Unicode.GetString(Temp2, 0, Temp2.Length);
				}
				Temp = Proc.GetField(TagCounter);
				if ((Temp == null) || !(Temp.IsConstrained))
					return;
				if (Temp.TagId == 161) {
					Temp = ((TElASN1ConstrainedTag) Temp).GetField(0);
					if (Temp == null)
						return;
					FURL = SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag) Temp).Content);
				}
			}
			finally
			{
				Object Temp = OpusInfo;
				SBUtils.__Global.FreeAndNil(ref Temp);
				OpusInfo = (TElASN1ConstrainedTag) Temp;
			}
		}
		
		/// <summary>
		/// Takes the first element of the statement SEQUENCE as the statement OID; an OID other
		/// than the individual or commercial key purpose is stored but leaves StatementType
		/// unchanged.
		/// </summary>
		protected internal void LoadStatementType(byte[] Buffer) {
			if (((Buffer != null) ? Buffer.Length : 0) == 0)
				return;
			TElASN1ConstrainedTag StatementType = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!StatementType.LoadFromBuffer(Buffer))
					return;
				if (StatementType.Count == 0)
					return;
				TElASN1CustomTag Content = StatementType.GetField(0);
				if (!(Content.IsConstrained) || (Content.TagId != 48))
					return;
				Content = ((TElASN1ConstrainedTag) Content).GetField(0);
				if (Content == null)
					return;
				FStatementOID = SBUtils.__Global.CloneArray(((TElASN1SimpleTag) Content).Content);
				if (SBUtils.__Global.CompareContent(FStatementOID, SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE)) {
					FStatementType = TSBAuthenticodeStatementType.acsIndividual;
				}else {
					if (SBUtils.__Global.CompareContent(FStatementOID, SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE)) {
						FStatementType = TSBAuthenticodeStatementType.acsCommercial;
					}
				}
			}
			finally
			{
				Object Temp = StatementType;
				SBUtils.__Global.FreeAndNil(ref Temp);
				StatementType = (TElASN1ConstrainedTag) Temp;
			}
		}
		
		/// <summary>
		/// Critical errors throw; otherwise the code and message are only recorded and the
		/// signature is marked corrupted.
		/// </summary>
		protected internal void ProcessError(int ErrCode, String ErrMessage, bool Critical) {
			FErrorCode = ErrCode;
			FErrorMessage = ErrMessage;
			if (Critical)
				throw new EElAuthenticodeError(ErrCode, ErrMessage);
			else
				FValidity = TSBAuthenticodeValidity.acvCorrupted;
		}
		
		/// <summary>
		/// Encodes the first signature's message for writing. Any earlier nested-signature
		/// attribute is replaced by NestedSignatures (or dropped when that list is empty), the
		/// extra unsigned attributes are copied in, and the message certificates are rebuilt from
		/// FCertificates.
		/// </summary>
		protected internal byte[] Save(TElByteArrayList NestedSignatures, bool AddPadding) {
			MemoryStream Storage;
			byte[] Padding = null;
			Storage = new MemoryStream();
			try
			{
				int TagCounter;
				TagCounter = FMessage[0].CustomUnsignedAttributes.FindAttribute((byte[]) SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE);
				if (TagCounter >= 0)
					FMessage[0].CustomUnsignedAttributes.Remove(TagCounter);
				if ((NestedSignatures != null) && (NestedSignatures.Count != 0)) {
					TagCounter = FMessage[0].CustomUnsignedAttributes.Count;
					FMessage[0].CustomUnsignedAttributes.Count = TagCounter + 1;
					FMessage[0].CustomUnsignedAttributes[TagCounter] = (byte[]) SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE;
					FMessage[0].CustomUnsignedAttributes.get_Values(TagCounter).Assign(NestedSignatures);
				}
				if (FUnsignedAttributes.Count != 0)
					FUnsignedAttributes.Copy(FMessage[0].CustomUnsignedAttributes);
				FMessage.Certificates.Clear();
				__Global.CopyCertificates(FCertificates, FMessage.Certificates);
				// The content is embedded and definite lengths are used.
				FMessage.UseImplicitContent = true;
				FMessage.UseUndefSize = false;
				FMessage.Save(Storage);
				if (AddPadding) {
					// Padding length is 8 - (size + 8) % 8: for a size of 1003, (1011 % 8) = 3,
					// giving 5 bytes and 1008 in total; a size of 1000 gives 8 bytes.
					SBUtils.__Global.SetLength(ref Padding, (int) (8 - (SBStreams.__Global.StreamSize(Storage) + 8) % 8));
					if ((Padding != null) && (Padding.Length != 0))
						SBUtils.__Global.FillChar(Padding, 0, (byte) Padding.Length, 0);
					SBStreams.__Global.StreamWrite(Storage, Padding);
				}
				SBStreams.__Global.StreamRewind(Storage);
				return SBStreams.__Global.StreamReadAll(Storage);
			}
			finally
			{
				Object Temp = Storage;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Storage = (MemoryStream) Temp;
			}
			
		}
		
		/// <summary>
		/// Starts with empty arrays and strings, unknown enum states, no timestamp and a fresh
		/// message, certificate storage and attribute list, all owned by this object.
		/// </summary>
		public TElAuthenticodeSignature(TElAuthenticodeManager AOwner) : base() {
			FOwner = AOwner;
			FActualDigest = SBUtils.__Global.EmptyArray();
			FCertificates = new TElMemoryCertStorage((Component) null);
			FDescription = SBStrUtils.__Global.EmptyString;
			FErrorCode = 0;
			FErrorMessage = SBStrUtils.__Global.EmptyString;
			FFileDigest = SBUtils.__Global.EmptyArray();
			FFileDigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown;
			FFileDigestOID = SBUtils.__Global.EmptyArray();
			FMessage = new TElSignedCMSMessage();
			FMessageStream = null;
			FSignatureDigest = SBUtils.__Global.EmptyArray();
			FSignatureDigestAlgorithm = 0;
			FSignatureDigestOID = SBUtils.__Global.EmptyArray();
			FSigningCertificate = null;
			FSigningTime = SBUtils.__Global.EmptyDateTime();
			FStatementOID = SBUtils.__Global.EmptyArray();
			FStatementType = TSBAuthenticodeStatementType.acsUnknown;
			FTimestamp = null;
			FTimestampPending = false;
			FTimestampPendingType = TSBAuthenticodeTimestampType.actLegacy;
			FUnsignedAttributes = new TElPKCS7Attributes();
			FURL = SBStrUtils.__Global.EmptyString;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
		}
		
		/// <summary>
		/// Clear frees the timestamp and the stream; the owned message, certificate storage and
		/// attribute list are freed afterwards, and the owner link is dropped without freeing the
		/// owner.
		/// </summary>
		public override void Destroy() {
			Clear();
			Object Temp = FUnsignedAttributes;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FUnsignedAttributes = (TElPKCS7Attributes) Temp;
			Temp = FMessage;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FMessage = (TElSignedCMSMessage) Temp;
			Temp = FCertificates;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCertificates = (TElMemoryCertStorage) Temp;
			FOwner = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Unlike the Index setter, this calls the owner without checking for null.
		/// </summary>
		public void Move(int NewIndex) {
			FOwner.MoveSignature(this, NewIndex);
		}
		
		public void Remove() {
			if (FOwner != null)
				FOwner.RemoveSignature(this);
		}
		
		/// <summary>
		/// First step of timestamping. The pending flag is cleared before the request is built, so
		/// an invalid type or an empty request leaves nothing pending; the returned bytes go to a
		/// timestamp server, and its answer goes to CompleteTimestamp.
		/// </summary>
		public byte[] StartTimestamp(TSBAuthenticodeTimestampType TimestampType) {
			byte[] Result;
			if (FTimestamp != null) {
				throw new EElAuthenticodeError(9226, "Cannot change a timestamped signature, remove the timestamp first");
			}
			FTimestampPending = false;
			switch (TimestampType)
			{
				case TSBAuthenticodeTimestampType.actLegacy:
					Result = CreateLegacyTimestampRequest();
					break;
				case TSBAuthenticodeTimestampType.actTrusted:
					Result = CreateTrustedTimestampRequest();
					break;
				default:
					throw new EElAuthenticodeError(9217, "Invalid argument value");
			}
			if ((Result == null) || (Result.Length == 0)) {
				throw new EElAuthenticodeError(9227, "Failed to generate a timestamp request");
			}
			FTimestampPending = true;
			FTimestampPendingType = TimestampType;
			return Result;
		}
		
		/// <summary>
		/// Second step: requires that StartTimestamp succeeded and no timestamp exists yet, then
		/// attaches the response in the form chosen when the request was made. An exception from
		/// attaching leaves the request pending.
		/// </summary>
		public void CompleteTimestamp(byte[] TimestampResponse) {
			if (FTimestamp != null) {
				throw new EElAuthenticodeError(9226, "Cannot change a timestamped signature, remove the timestamp first");
			}
			if (!FTimestampPending) {
				throw new EElAuthenticodeError(9229, "No pending timestamp; call StartTimestamp method first");
			}
			switch (FTimestampPendingType)
			{
				case TSBAuthenticodeTimestampType.actLegacy:
					FTimestamp = CompleteLegacyTimestamp(TimestampResponse);
					break;
				case TSBAuthenticodeTimestampType.actTrusted:
					FTimestamp = CompleteTrustedTimestamp(TimestampResponse);
					break;
			}
			FTimestampPending = false;
		}
		
		/// <summary>
		/// Only drops the pending state; it changes nothing in the message.
		/// </summary>
		public void CancelTimestamp() {
			FTimestampPending = false;
		}
		
		/// <summary>
		/// Removes the timestamp from the message: a legacy stamp by finding its countersignature
		/// by reference, a trusted stamp by dropping the RFC 3161 attribute. Afterwards it frees
		/// the timestamp object and deletes every certificate in FCertificates tagged 13398, which
		/// leaves the message's certificates to be rebuilt on the next Save.
		/// </summary>
		public void RemoveTimestamp() {
			if (FTimestamp == null)
				return;
			int i;
			if (FTimestamp.TimestampType == TSBAuthenticodeTimestampType.actLegacy) {
				for (i = 0; i < FMessage[0].CountersignatureCount; i++) {
					if ((object) FMessage[0][i] == FTimestamp.FData) {
						FMessage[0].RemoveCountersignature(i);
						break;
					}
				}
			}else {
				if (FTimestamp.TimestampType == TSBAuthenticodeTimestampType.actTrusted) {
					i = FMessage[0].CustomUnsignedAttributes.FindAttribute((byte[]) SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
					if (i >= 0)
						FMessage[0].CustomUnsignedAttributes.Remove(i);
				}
			}
			TElX509Certificate StampCertificate;
			Object Temp = FTimestamp;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FTimestamp = (TElAuthenticodeTimestamp) Temp;
			i = 0;
			// The index advances only when nothing was removed, because removal shifts later
			// certificates down.
			while (i < FCertificates.Count) {
				StampCertificate = FCertificates[i];
				if (object.Equals(StampCertificate.Tag, 13398)) {
					FCertificates.Remove(i);
				}else {
					i++;
				}
			}
		}
		
		public byte[] ActualDigest {
			get {
				return FActualDigest;
			}
		}
	
		public TElMemoryCertStorage Certificates {
			get {
				return FCertificates;
			}
		}
	
		public String Description {
			get {
				return FDescription;
			}
		}
	
		public int ErrorCode {
			get {
				return FErrorCode;
			}
		}
	
		public String ErrorMessage {
			get {
				return FErrorMessage;
			}
		}
	
		public byte[] FileDigest {
			get {
				return FFileDigest;
			}
		}
	
		public TSBAuthenticodeDigestAlgorithm FileDigestAlgorithm {
			get {
				return FFileDigestAlgorithm;
			}
		}
	
		public byte[] FileDigestOID {
			get {
				return FFileDigestOID;
			}
		}
	
		/// <summary>
		/// Reads -1 without an owner; setting it asks the owner to move this signature.
		/// </summary>
		public int Index {
			get {
				return GetIndex();
			}
			set {
				SetIndex(value);
			}
		}
	
		public byte[] SignatureDigest {
			get {
				return FSignatureDigest;
			}
		}
	
		public int SignatureDigestAlgorithm {
			get {
				return FSignatureDigestAlgorithm;
			}
		}
	
		public byte[] SignatureDigestOID {
			get {
				return FSignatureDigestOID;
			}
		}
	
		/// <summary>
		/// Read from the first CMS signature each time, so the message must hold at least one
		/// signature.
		/// </summary>
		public TElPKCS7Issuer Signer {
			get {
				return GetSigner();
			}
		}
	
		public TElX509Certificate SigningCertificate {
			get {
				return FSigningCertificate;
			}
		}
	
		public DateTime SigningTime {
			get {
				return FSigningTime;
			}
		}
	
		public byte[] StatementOID {
			get {
				return FStatementOID;
			}
		}
	
		public TSBAuthenticodeStatementType StatementType {
			get {
				return FStatementType;
			}
		}
	
		public TElAuthenticodeTimestamp Timestamp {
			get {
				return FTimestamp;
			}
		}
	
		public TElPKCS7Attributes UnsignedAttributes {
			get {
				return FUnsignedAttributes;
			}
		}
	
		public String URL {
			get {
				return FURL;
			}
		}
	
		/// <summary>
		/// One of unknown, valid, file changed, invalid, no signer or corrupted, set by Load,
		/// CalcSignature or a non-critical ProcessError.
		/// </summary>
		public TSBAuthenticodeValidity Validity {
			get {
				return FValidity;
			}
		}
	}
}
