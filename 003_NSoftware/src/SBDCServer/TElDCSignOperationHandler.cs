/*
 * Serves raw-signing requests on the server side. IsOperationSupported accepts only dcRawSign
 * requests whose ID is permitted by the accepted-ID list. Process runs the before-sign event,
 * calls Sign and then the completion event, and turns any failure into a TElDCErrorMessage,
 * recording in NoSigningCertificate whether the failure carried one particular error code. Sign
 * returns whatever bytes the OnSignRequest handlers produce. PrepareCertificates chooses a signing
 * certificate from a storage, using either remote-signing parameters or the search criteria, and
 * gathers the chain or all other certificates as requested. AddCertToRDN encodes a certificate and
 * stores it in an RDN.
 */
using System;

namespace SBDCServer
{
	using SBDC;
	using SBRDN;
	using SBCustomCertStorage;
	using SBX509;
	using SBPublicKeyCrypto;
	using SBBaseClasses;
	using SBDumper;
	using System.Diagnostics;

	public  class TElDCSignOperationHandler : TElDCOperationHandler
	{
		#region ElDCSignOperationHandler.cs

		/// <summary>
		/// Chooses between the two selection branches of PrepareCertificates: storage index or
		/// subject match when true, private key plus search criteria when false.
		/// </summary>
		protected internal bool FRemoteSigningMode;

		/// <summary>
		/// Created in the constructor and freed in Destroy. Its CertificateIndex picks the storage
		/// entry directly in remote mode, but only when it lies within 0..Count-1.
		/// </summary>
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;

		/// <summary>
		/// Consulted only in local mode. Destroy frees whatever object this field holds at that
		/// moment.
		/// </summary>
		protected internal TElDCSignCertificateSearchCriteria FCertSearchCriteria;

		/// <summary>
		/// When true, and both the search criteria and SigningCertInfo are empty, local mode
		/// selects no certificate instead of the first one that has a private key.
		/// </summary>
		protected internal bool FRequireDefinedSignCert;

		/// <summary>
		/// Reset at the start of each Process call and set only when that call fails with error
		/// code 131078.
		/// </summary>
		protected internal bool FNoSigningCertificate;

		protected internal TSBDCSignRequestEvent FOnSignRequest;

		protected internal TSBDCBeforeSignRequestEvent FOnBeforeSignRequest;

		protected internal TSBDCSignRequestCompleteEvent FOnSignRequestComplete;

		protected internal TSBDCRemoteSignEvent FOnRemoteSign;

		protected internal TSBDCCertificatesFoundEvent FOnCertificatesFound;

		/// <summary>
		/// Always returns a message: a TElDCOperationResponseMessage when signing succeeds,
		/// otherwise a TElDCErrorMessage carrying the exception text. The only exception is a
		/// failure that DefaultExceptionHandler claims, which is rethrown instead.
		/// </summary>
		protected internal override TElDCBaseMessage Process(TElDCOperationRequestMessage Msg)
		{
			TElDCOperationResponseMessage Resp = default(TElDCOperationResponseMessage);
			TElDCBaseMessage Result = default(TElDCBaseMessage);
			bool Cont = default(bool);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump && Msg != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg Operation: " + SBStrUtils.__Global.IntToStr((int)(Msg.Operation)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg OperationID: " + Msg.OperationID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg Source:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", Msg.Source, 0, (Msg.Source != null) ? ((Array)Msg.Source).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg HashAlgorithm:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", Msg.HashAlgorithm, 0, (Msg.HashAlgorithm != null) ? ((Array)Msg.HashAlgorithm).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg TransactionID: " + Msg.TransactionID);
			}
			// Cleared first so that the flag describes only the current request.
			FNoSigningCertificate = false;
			Resp = null;
			try
			{
				Resp = new TElDCOperationResponseMessage(Msg);
				Resp.Operation = Msg.Operation;
				Cont = true;
				// Before-sign handlers may fill the response's KeysRDN and Pars, or set Cont to
				// false to refuse the request. A refusal throws, so it ends as an error message
				// like any other failure.
				if (FOnBeforeSignRequest != null)
				{
					FOnBeforeSignRequest(this, Msg.Source, Msg.HashAlgorithm, Msg.RequestedCertificates, Msg.SigningCertInfo, Msg.Pars, Resp.KeysRDN, Resp.Pars, ref Cont);
				}
				if (!Cont)
				{
					throw new EElDCServerError("Operation interrupted by user");
				}
				// The bytes from Sign become the operation result; a null result is not rejected
				// at this point.
				Resp.OperationResult = Sign(Msg.Source, Msg.HashAlgorithm, Msg.RequestedCertificates, Msg.SigningCertInfo, Msg.Pars, Resp.KeysRDN, Resp.Pars);
				if (FOnSignRequestComplete != null)
				{
					// Raised only on the success path, after OperationResult has been set.
					FOnSignRequestComplete(this, Msg.Source, Msg.HashAlgorithm, Msg.RequestedCertificates, Msg.SigningCertInfo, Msg.Pars, Resp.KeysRDN, Resp.Pars, Resp.OperationResult);
				}
				Result = Resp;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
				// Only an EElDCServerError with exactly this code sets the flag; any other failure
				// leaves it false.
				FNoSigningCertificate = (E is EElDCServerError && ((EElDCServerError)E).ErrorCode == 131078);
				object RespObj = Resp;
				// The partly built response is freed and replaced by the error message, so the
				// caller never sees a half-filled response.
				SBUtils.__Global.FreeAndNil(ref RespObj);
				Resp = (TElDCOperationResponseMessage)RespObj;
				Result = new TElDCErrorMessage(Msg);
				((TElDCErrorMessage)Result).ErrorMessage = E.Message;
				// Errors of the library's base error type pass their ErrorCode through, and any
				// other exception is reported with code -1.
				if (E is SBBaseClasses.ESecureBlackboxError)
				{
					((TElDCErrorMessage)Result).Code = ((SBBaseClasses.ESecureBlackboxError)E).ErrorCode;
				}
				else
				{
					((TElDCErrorMessage)Result).Code = -1;
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Result ID: " + Result.ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Result Name: " + Result.Name);
			}
			return Result;
		}

		/// <summary>
		/// Examples: with the list {"A","B"}, an ID of "A" is accepted and "C" is rejected. With an
		/// empty list, an empty ID is accepted but "A" is rejected, because a non-empty ID must
		/// always appear in the list. Every operation other than dcRawSign is rejected.
		/// </summary>
		protected internal override bool IsOperationSupported(TSBDCOperation Operation, string OperationID)
		{
			bool Result = default(bool);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "IsOperationSupported", "Operation: " + SBStrUtils.__Global.IntToStr((int)(Operation)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "IsOperationSupported", "OperationID: " + OperationID);
			}
			Result = Operation == TSBDCOperation.dcRawSign;
			if (Result)
			{
				if (OperationID != null && OperationID.Length > 0)
				{
					Result = FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
				}
				else
				{
					Result = FAcceptedOperationIDs.Count == 0 || FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "IsOperationSupported", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			return Result;
		}

		/// <summary>
		/// Result starts as null and only OnSignRequest can set it, so without subscribers or an
		/// override this returns null. With several subscribers, each receives the same ref Result,
		/// and the value left by the last one is returned.
		/// </summary>
		protected internal virtual byte[] Sign(byte[] Data, byte[] HashAlg, TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, TElRelativeDistinguishedName InputPars, TElRelativeDistinguishedName Keys, TElRelativeDistinguishedName OutputPars)
		{
			byte[] Result = default(byte[]);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", Data, 0, (Data != null) ? ((Array)Data).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "HashAlg:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", HashAlg, 0, (HashAlg != null) ? ((Array)HashAlg).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "RequestedCertificates: " + SBStrUtils.__Global.IntToStr((int)(RequestedCertificates)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "SigningCertInfo Count: " + SBStrUtils.__Global.IntToStr(SigningCertInfo.Count));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "InputPars Count: " + SBStrUtils.__Global.IntToStr(InputPars.Count));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "Keys Count: " + SBStrUtils.__Global.IntToStr(Keys.Count));
			}
			Result = null;
			if (FOnSignRequest != null)
			{
				FOnSignRequest(this, Data, HashAlg, RequestedCertificates, SigningCertInfo, InputPars, Keys, OutputPars, ref Result);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "Result:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", Result, 0, (Result != null) ? ((Array)Result).Length : 0);
			}
			return Result;
		}

		/// <summary>
		/// Sets SigningCert, or leaves it null when nothing matches, and refills OtherCerts
		/// according to RequestedCertificates. It raises OnCertificatesFound only when a
		/// certificate was chosen and extra certificates were requested.
		/// </summary>
		protected internal void PrepareCertificates(TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, TElCustomCertStorage Storage, ref TElX509Certificate SigningCert, TElCustomCertStorage OtherCerts)
		{
			TElX509Certificate Cert = default(TElX509Certificate);
			TElX509Certificate Parent = default(TElX509Certificate);
			int Index = default(int);
			int i = default(int);
            string _fingerprint = default(string);
			string _fingerprint160 = default(string);
			string _fingerprint256 = default(string);
			bool Ms256 = default(bool);
			int j = default(int);
			// Outputs are reset first, so every early return leaves no certificate and an empty
			// OtherCerts.
			SigningCert = null;
			OtherCerts.Clear();
			if (FRemoteSigningMode)
			{
				if (Storage != null)
				{
					// An in-range index wins. Otherwise the first certificate whose subject
					// contains SigningCertInfo is chosen, or simply the first certificate when
					// SigningCertInfo is empty. No private key is required in this mode.
					if (FRemoteSigningParams.CertificateIndex >= 0 && FRemoteSigningParams.CertificateIndex < Storage.Count)
					{
						SigningCert = Storage[FRemoteSigningParams.CertificateIndex];
						Index = FRemoteSigningParams.CertificateIndex;
					}
					else
					{
						Index = -1;
						// Loop idiom used throughout: i becomes Count and j runs from 0 to
						// Count-1; the loop is skipped entirely when the storage is empty.
						i = Storage.Count - 1;
						j = 0;
						if (j <= i)
						{
							i++;
							do
							{
								if (SigningCertInfo.Count == 0 || Storage[j].SubjectRDN.Contains(SigningCertInfo, true))
								{
									SigningCert = Storage[j];
									Index = j;
									break;
								}
								j++;
							}
							while (!(j == i));
						}
					}
				}
				else
				{
					// With no storage, nothing is selected and the method returns at the
					// SigningCert check below.
					Index = -1;
				}
			}
			else
			{
				if (FRequireDefinedSignCert && FCertSearchCriteria.Empty() && SigningCertInfo.Count == 0)
				{
					return;
				}
				Index = -1;
				i = Storage.Count - 1;
				j = 0;
				if (j <= i)
				{
					i++;
					do
					{
						Cert = Storage[j];
						// Local mode only considers certificates that hold a private key.
						if (Cert.PrivateKeyExists)
						{
							// With empty criteria, the first private-key certificate that matches
							// SigningCertInfo wins. Otherwise the criteria act as alternatives,
							// and any single one matching selects the certificate.
							if (FCertSearchCriteria.Empty() && (SigningCertInfo.Count == 0 || Cert.SubjectRDN.Contains(SigningCertInfo, true)))
							{
								SigningCert = Cert;
								Index = j;
								break;
							}
							// Ms256 accumulates the criteria in order: common name, fingerprint,
							// key ID, key usage. Once one of them is true, the later ones are not
							// evaluated.
							Ms256 = false;
							if (!Ms256 && !SBStrUtils.__Global.StringIsEmpty(Cert.SubjectName.CommonName))
							{
								Ms256 = SBStrUtils.__Global.StringEquals(Cert.SubjectName.CommonName, FCertSearchCriteria.CommonName);
							}
							if (!Ms256 && !SBStrUtils.__Global.StringIsEmpty(FCertSearchCriteria.Fingerprint))
							{
								_fingerprint = SBUtils.__Global.DigestToStr128(Cert.GetHashMD5(), true);
								_fingerprint160 = SBUtils.__Global.DigestToStr160(Cert.GetHashSHA1(), true);
								_fingerprint256 = SBUtils.__Global.DigestToStr256(Cert.GetHashSHA256(), true);
								// The fingerprint criterion is compared with the MD5, SHA-1 and
								// SHA-256 digest strings, so any one of the three digests can
								// identify the certificate.
								Ms256 = SBStrUtils.__Global.StringEquals(_fingerprint, FCertSearchCriteria.Fingerprint, true) || SBStrUtils.__Global.StringEquals(_fingerprint160, FCertSearchCriteria.Fingerprint, true) || SBStrUtils.__Global.StringEquals(_fingerprint256, FCertSearchCriteria.Fingerprint, true);
							}
							if (!Ms256 && !SBStrUtils.__Global.StringIsEmpty(FCertSearchCriteria.KeyID))
							{
								Ms256 = SBStrUtils.__Global.StringEquals(SBUtils.__Global.BinaryToString(Cert.Extensions.SubjectKeyIdentifier.Value), FCertSearchCriteria.KeyID, true);
							}
							if (!Ms256 && !SBStrUtils.__Global.StringIsEmpty(FCertSearchCriteria.KeyUsage))
							{
								// A malformed KeyUsage criterion throws from CheckKeyUsage, which
								// ends the whole search rather than just skipping this
								// certificate.
								Ms256 = __Global.CheckKeyUsage(Cert, FCertSearchCriteria.KeyUsage);
							}
							if (Ms256)
							{
								SigningCert = Cert;
								Index = j;
								break;
							}
						}
						j++;
					}
					while (!(j == i));
				}
			}
			// rcoNone and rcoSigningOnly return here with OtherCerts left empty.
			if (SigningCert == null || RequestedCertificates == TSBDCRequestedCertificatesOption.rcoNone || RequestedCertificates == TSBDCRequestedCertificatesOption.rcoSigningOnly)
			{
				return;
			}
			// Walks up the issuers, adding each one found, until an issuer is missing or the
			// certificate just added is self-signed. For leaf → intermediate → self-signed root,
			// OtherCerts ends up as [intermediate, root].
			if (RequestedCertificates == TSBDCRequestedCertificatesOption.rcoChain)
			{
				Parent = SigningCert;
				do
				{
					Index = Storage.GetIssuerCertificate(Parent);
					if (Index >= 0)
					{
						Parent = Storage[Index];
						OtherCerts.Add(Parent, false);
					}
					else
					{
						Parent = null;
					}
				}
				while (!(Parent == null || Parent.SelfSigned));
			}
			else
			{
				if (RequestedCertificates == TSBDCRequestedCertificatesOption.rcoAllAvailable)
				{
					i = Storage.Count - 1;
					j = 0;
					if (j <= i)
					{
						i++;
						do
						{
							// Index still holds the signing certificate's position from the
							// selection step, so every other entry is added and the signer itself
							// is skipped.
							if (j != Index)
							{
								OtherCerts.Add(Storage[j], false);
							}
							j++;
						}
						while (!(j == i));
					}
				}
			}
			// For RequestedCertificates values not handled above, the event is still raised, with
			// OtherCerts left empty.
			if (FOnCertificatesFound != null)
			{
				FOnCertificatesFound(this, SigningCert, OtherCerts);
			}
		}

		/// <summary>
		/// The first SaveToBuffer call runs with a null buffer and sets EncCertLen. The buffer is
		/// then sized to that length for the second call, which writes the encoding. The result is
		/// trimmed and added under OID.
		/// </summary>
		protected internal void AddCertToRDN(TElX509Certificate Cert, TElRelativeDistinguishedName Rdn, byte[] OID)
		{
			byte[] EncCert = null;
			int EncCertLen = 0;
			Cert.SaveToBuffer(ref EncCert, ref EncCertLen);
			SBUtils.__Global.SetLength(ref EncCert, EncCertLen);
			Cert.SaveToBuffer(ref EncCert, ref EncCertLen);
			SBUtils.__Global.SetLength(ref EncCert, EncCertLen);
			Rdn.Add(OID, EncCert, 4);
			SBUtils.__Global.ReleaseArray(ref EncCert);
		}

		/// <summary>
		/// Creates the owned criteria and remote parameters. Local mode, an optional signing
		/// certificate and a cleared flag are the defaults.
		/// </summary>
		public TElDCSignOperationHandler() : base()
		{
			FCertSearchCriteria = new TElDCSignCertificateSearchCriteria();
			FRemoteSigningMode = false;
			FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
			FRequireDefinedSignCert = false;
			FNoSigningCertificate = false;
		}

		/// <summary>
		/// Frees both owned objects before the base class releases the accepted-ID list.
		/// </summary>
		public override void Destroy()
		{
			object Obj = FRemoteSigningParams;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRemoteSigningParams = (SBPublicKeyCrypto.TElRemoteSigningParams)Obj;
			Obj = FCertSearchCriteria;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertSearchCriteria = (TElDCSignCertificateSearchCriteria)Obj;
			base.Destroy();
		}
		#endregion

		#region Public functions

		/// <summary>
		/// Assigning a new object replaces the current one without freeing it; the handler frees
		/// only whichever object it holds at Destroy.
		/// </summary>
		public TElDCSignCertificateSearchCriteria CertSearchCriteria
		{
			get { return FCertSearchCriteria; }
			set { FCertSearchCriteria = value; }
		}

		public bool RemoteSigningMode
		{
			get { return FRemoteSigningMode; }
			set { FRemoteSigningMode = value; }
		}

		public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
		{
			get { return FRemoteSigningParams; }
		}

		/// <summary>
		/// Subscribers are combined, so several handlers may each see, and overwrite, the ref
		/// result passed by Sign.
		/// </summary>
		public event TSBDCSignRequestEvent OnSignRequest
		{
			add 
			{ 
				FOnSignRequest = (TSBDCSignRequestEvent)Delegate.Combine(FOnSignRequest, value);
			}
			remove 
			{
				FOnSignRequest = (TSBDCSignRequestEvent)Delegate.Remove(FOnSignRequest, value);
			}
		}

		public event TSBDCRemoteSignEvent OnRemoteSign
		{
			add 
			{
				FOnRemoteSign = (TSBDCRemoteSignEvent)Delegate.Combine(FOnRemoteSign, value);
			}
			remove 
			{
				FOnRemoteSign = (TSBDCRemoteSignEvent)Delegate.Remove(FOnRemoteSign, value);
			}
		}

		public event TSBDCBeforeSignRequestEvent OnBeforeSignRequest
		{
			add 
			{
				FOnBeforeSignRequest = (TSBDCBeforeSignRequestEvent)Delegate.Combine(FOnBeforeSignRequest, value);
			}
			remove 
			{
				FOnBeforeSignRequest = (TSBDCBeforeSignRequestEvent)Delegate.Remove(FOnBeforeSignRequest, value);
			}
		}

		public event TSBDCSignRequestCompleteEvent OnSignRequestComplete
		{
			add 
			{
				FOnSignRequestComplete = (TSBDCSignRequestCompleteEvent)Delegate.Combine(FOnSignRequestComplete, value);
			}
			remove 
			{
				FOnSignRequestComplete = (TSBDCSignRequestCompleteEvent)Delegate.Remove(FOnSignRequestComplete, value);
			}
		}

		public event TSBDCCertificatesFoundEvent OnCertificatesFound
		{
			add 
			{
				FOnCertificatesFound = (TSBDCCertificatesFoundEvent)Delegate.Combine(FOnCertificatesFound, value);
			}
			remove 
			{
				FOnCertificatesFound = (TSBDCCertificatesFoundEvent)Delegate.Remove(FOnCertificatesFound, value);
			}
		}

		public bool RequireDefinedSignCert
		{
			get { return FRequireDefinedSignCert; }
			set { FRequireDefinedSignCert = value; }
		}

		/// <summary>
		/// Read-only view of the flag that Process sets, valid for the most recent request.
		/// </summary>
		public bool NoSigningCertificate 
		{
			get { return FNoSigningCertificate; }
		}

		#endregion
	}
}
