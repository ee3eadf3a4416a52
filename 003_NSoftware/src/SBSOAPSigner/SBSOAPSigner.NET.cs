/*
 * Verifies XAdES signatures carried in SOAP messages, and can extend an existing signature with
 * timestamps or validation data and then write the message back out. A TElXAdESVerifierHandler
 * held in FXAdES does the XAdES work. The constructor routes its events through the Do* methods to
 * the owning SOAPVerifier, and most public getters and setters read or write handler properties
 * directly. Verification runs through base-class overrides in order: PrepareVerifier attaches the
 * handler to the current signature, CheckXAdES and VerifyXAdES validate, and FinishVerification
 * ends validation. Each Add* method calls OpenSignature to load the input and select a signature,
 * changes the signature through the handler, then calls SaveDocument, which writes output only
 * after UpdateSignatures has flagged a change.
 */
using System;
using System.IO;

namespace SBSOAPSigner
{
	/// <summary>
	///   The component used to verify XAdES signatures in SOAP messages.
	/// </summary>
	[SBProvider("SOAPVerifier", 924, "")]
	public class TElXAdESSOAPVerifier: TElEnvelopedSOAPVerifier
	{
		/// <summary>
		/// Subscriber lists for the public events declared near the end of the class; their add and
		/// remove accessors combine delegates into these fields.
		/// </summary>
		protected TimestampFoundEventHandler FOnTimestampFound;
		protected TimestampValidatedEventHandler FOnTimestampValidated;
		protected ChainValidatedEventHandler FOnChainValidated;
		protected StoreCertificateEventHandler FOnStoreCertificate;
		protected StoreCRLEventHandler FOnStoreCRL;
		protected StoreOCSPResponseEventHandler FOnStoreOCSPResponse;
		protected RetrieveCertificateEventHandler FOnRetrieveCertificate;
		protected RetrieveCRLEventHandler FOnRetrieveCRL;
		protected RetrieveOCSPResponseEventHandler FOnRetrieveOCSPResponse;
		/// <summary>
		/// Handler that performs all XAdES parsing, validation and extension. It is created in the
		/// constructor and released in Cleanup, and most properties below dereference it, so they
		/// must not run after Cleanup.
		/// </summary>
		protected TElXAdESVerifierHandler FXAdES;
		/// <summary>
		/// Output target for SaveDocument. OpenSignature rejects a non-empty file name combined
		/// with a stream, and when both are unset the result is captured into FOutputBytes.
		/// </summary>
		protected String FOutputFile;
		protected System.IO.Stream FOutputStream;
		/// <summary>
		/// Filled only when SaveDocument writes into its own MemoryStream; it keeps its earlier
		/// value, or null, when output goes to a file or caller stream.
		/// </summary>
		protected byte[] FOutputBytes;
		/// <summary>
		/// Set true by OpenSignature right after LoadDocument and false at the start of
		/// SaveDocument. The Add* methods check it to decide whether to end validation and save.
		/// </summary>
		protected Boolean FMessageLoaded;
		/// <summary>
		/// Only stored and returned through Profile in this class.
		/// </summary>
		protected String FProfile;

		/// <summary>
		/// Construction order matters: the owner is captured before any handler events are wired,
		/// so forwarders that fire later can reach it.
		/// </summary>
		public TElXAdESSOAPVerifier(object Owner, object Context) : base(Owner, Context)
		{
			// Stores Owner only when it is a SOAPVerifier; otherwise FOwner is untouched, and
			// every Do* forwarder does nothing while FOwner is null.
			SetOwner(Owner);
			FXAdES = new TElXAdESVerifierHandler();
			// Each handler event is bound to a Do* method that relays it to the owner, so
			// subscribers on the owner see events raised deep inside validation.
			FXAdES.OnTimestampFound += new XAdESTimestampFoundEvent(this.DoTimestampFound);
			FXAdES.OnTimestampValidated += new XAdESTimestampValidatedEvent(this.DoTimestampValidated);
			FXAdES.OnChainValidated += new XAdESChainValidatedEvent(this.DoChainValidated);
			FXAdES.OnStoreCertificate += new XAdESStoreCertificateEvent(this.DoStoreCertificate);
			FXAdES.OnStoreCRL += new XAdESStoreCRLEvent(this.DoStoreCRL);
			FXAdES.OnStoreOCSPResponse += new XAdESStoreOCSPResponseEvent(this.DoStoreOCSPResponse);
			FXAdES.OnRetrieveCertificate += new XAdESRetrieveCertificateEvent(this.DoRetrieveCertificate);
			FXAdES.OnRetrieveCRL += new XAdESRetrieveCRLEvent(this.DoRetrieveCRL);
			FXAdES.OnRetrieveOCSPResponse += new XAdESRetrieveOCSPResponseEvent(this.DoRetrieveOCSPResponse);
			((TElNetworkHandlerBase)FXAdES).OnTLSCertValidate += new XAdESTLSCertValidateEvent(this.DoTLSCertValidate);
			// A timestamp request is surfaced as a generic owner notification instead of a
			// dedicated event.
			FXAdES.OnTimestampNeeded += new XAdESTimestampNeededEvent(this.DoTimestampNeeded);
			// Empty strings are the "not set" state that the SBRoutines.IsEmptyString checks in
			// OpenSignature and SaveDocument rely on.
			FOutputFile = "";
			FOutputStream = null;
			FProfile = "";
			FMessageLoaded = false;
		}

		/// <summary>
		/// Releases the handler before base cleanup, so base code running afterwards must not
		/// depend on FXAdES.
		/// </summary>
		public override void Cleanup()
		{
			// FreeAndNil takes an object by ref, so the field is routed through an object local
			// and whatever it leaves there is written back into FXAdES.
			object Handler = FXAdES;
			SBRoutines.FreeAndNil(ref Handler);
			FXAdES = (TElXAdESVerifierHandler)Handler;
			base.Cleanup();
		}

		protected override void SetOwner(object Owner)
		{
			if (Owner is SOAPVerifier)
				FOwner = (SOAPVerifier)Owner;
		}

		/// <summary>
		/// Runs before each verification. Reset clears per-signature handler state, and the extra
		/// clears cover the case of no selected signature, so results from an earlier signature do
		/// not carry over.
		/// </summary>
		protected override void PrepareVerifier()
		{
			base.PrepareVerifier();
			FXAdES.Reset();
			// With no signature handler selected, collected certificates, CRLs, OCSP responses,
			// validation results and qualified info are wiped, and no processor is attached.
			if (FSignatureHandler == null)
			{
				FXAdES.ClearCertificates();
				FXAdES.ClearCRLs();
				FXAdES.ClearValidationResults();
				FXAdES.ClearOCSPs();
				FXAdES.QualifiedInfo.Reset();
				return;
			}
			// Overrides any earlier value. In VerifyXAdES this makes the non-XAdES branch always
			// run chain validation and passes true as the first Validate argument.
			FValidateChain = true;
			// Binds the handler to the XAdES processor of the selected signature. Later calls such
			// as ExtractXAdESInfo and Validate work on that processor.
			FXAdES.AssignVerifier((SBXMLAdESIntf.TElXAdESVerifier)FSignatureHandler.XAdESProcessor);
			// Hook point that gives extensions the attached XAdES verifier before any checks run.
			FireHook(0, "SOAPVerifier.AfterPrepareVerifier.XAdESVerifier", FXAdES.XAdESVerifier);
		}

		protected override void FinishVerification()
		{
			// Closes the validation session. VerifyXAdES and the Add* methods also call
			// EndValidation themselves.
			FXAdES.EndValidation();
		}

		/// <summary>
		/// Non-XAdES signatures pass this check unconditionally. For XAdES ones, properties are
		/// extracted first so Validate has data to work on.
		/// </summary>
		protected override Boolean CheckXAdES()
		{
			if (!XAdESEnabled)
				return true;
			FXAdES.ExtractXAdESInfo();
			// Both flags false, unlike VerifyXAdES, which passes FValidateChain and true.
			return FXAdES.Validate(false, false);
		}

		/// <summary>
		/// Each branch pairs BeginValidation with EndValidation in try/finally, so the handler
		/// leaves its validation state even when Validate or ValidateChain throws.
		/// FSignatureHandler is dereferenced unconditionally, so a signature must have been
		/// prepared first.
		/// </summary>
		protected override void VerifyXAdES()
		{
			if (XAdESEnabled)
			{
				FireHook(0, "SOAPVerifier.BeforeVerifyXAdES.SOAPSignatureHandler", FSignatureHandler);
				FireHook(0, "SOAPVerifier.BeforeVerifyXAdES.XAdESVerifier", FXAdES.XAdESVerifier);
				FXAdES.BeginValidation();
				try
				{
					FXAdES.Validate(FValidateChain, true);
				}
				finally
				{
					FXAdES.EndValidation();
				}
			}
			else if (FValidateChain)
			{
				FXAdES.BeginValidation();
				try
				{
					FXAdES.ValidateChain(FSignatureHandler.SignerCertificate, FSignatureHandler.Certificates);
				}
				finally
				{
					FXAdES.EndValidation();
				}
			}
			// Runs after either branch, and also when neither ran (not XAdES and FValidateChain
			// false), so the signer certificate is always recorded.
			FXAdES.SetSignerCertificate(FSignatureHandler.SignerCertificate);
		}

		protected override SBCustomCertStorage.TElCustomCertStorage GetKnownCertStorage()
		{
			// Refreshes the native store first, so the returned storage reflects the current
			// KnownCertificates collection.
			FXAdES.UpdateNativeKnownCertificates();
			return FXAdES.NativeKnownCertificates;
		}

		/// <summary>
		/// Loads the input and selects the signature for the Add* methods. Checks run in a fixed
		/// order: output conflict, already-opened shortcut, input presence, input conflict, file
		/// existence, load, index range, handler type, then XAdES presence.
		/// </summary>
		protected void OpenSignature()
		{
			// Checked before the FOpened shortcut, so a file-and-stream conflict is reported even
			// on an already opened message.
			if (!SBRoutines.IsEmptyString(FOutputFile) && FOutputStream != null)
				SBRoutines.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
			// When already opened, nothing is reloaded and FMessageLoaded keeps its previous
			// value. After a save it stays false, so the calling Add* method will not save again.
			if (FOpened)
				return;
			// Input counts as present if there is any of: a file name, a stream, or a non-empty
			// byte array. For example, a zero-length FInputBytes with no file or stream raises the
			// error below.
			Boolean NoInput = SBRoutines.IsEmptyString(FInputFile) && FInputStream == null &&
				(FInputBytes == null || FInputBytes.Length == 0);
			if (NoInput)
				SBRoutines.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
			// Only file plus stream is rejected; a byte array alongside either one passes these
			// checks.
			if (!SBRoutines.IsEmptyString(FInputFile) && FInputStream != null)
				SBRoutines.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			if (!SBRoutines.IsEmptyString(FInputFile) && !File.Exists(FInputFile))
				SBRoutines.RaiseError(39845889, "The input file does not exist");
			LoadDocument();
			// Set before the index check, so a failure on the lines below leaves the flag true.
			FMessageLoaded = true;
			// Valid indexes run from 0 to SignatureHandlerCount minus 1. With 2 handlers, 0 and 1
			// pass, while -1 or 2 raise.
			if (FSignatureIndex < 0 || FSignatureIndex >= FMessage.SignatureHandlerCount)
				SBRoutines.RaiseError("Failed to load signature data");
			SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler = FMessage[FSignatureIndex];
			// The handler must be a TElXMLSOAPBaseSignatureHandler, because PrepareVerifier reads
			// its XAdESProcessor and VerifyXAdES reads its certificates.
			if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
				SBRoutines.RaiseError(33554436, "Unsupported signature type");
			FSignatureHandler = Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
			PrepareVerifier();
			// PrepareVerifier must run first, because XAdESEnabled depends on the processor it
			// attaches.
			if (!FXAdES.XAdESEnabled)
				SBRoutines.RaiseError(1048579, "The signature is not a XAdES signature");
			// Populates signature properties such as the policy, roles and timestamps that the
			// Add* operations and getters read.
			FXAdES.ExtractXAdESInfo();
		}

		protected override void LoadDocument()
		{
			base.LoadDocument();
			// A freshly loaded message counts as unchanged; SaveDocument writes nothing until
			// UpdateSignatures marks it.
			FXAdES.SignatureUpdated = false;
		}

		/// <summary>
		/// Clears FMessageLoaded even when it writes nothing. Resetting SignatureUpdated before
		/// writing means a second call without a new update does nothing.
		/// </summary>
		protected override void SaveDocument()
		{
			FMessageLoaded = false;
			if (!FXAdES.SignatureUpdated)
				return;
			try
			{
				FXAdES.SignatureUpdated = false;
				FireHook(0, "SOAPSigner.BeforeSaveMessage.SOAPMessage", FMessage);
				FireHook(0, "SOAPSigner.BeforeSaveDocument.XMLDocument", FDocument);
				// A file name takes precedence; otherwise output goes to the caller's stream, or
				// to a temporary MemoryStream whose contents become OutputBytes.
				if (!SBRoutines.IsEmptyString(FOutputFile))
					FDocument.SaveToFile(FOutputFile, 0, FSaveOptions);
				else
				{
					System.IO.Stream Output;
					if (FOutputStream == null)
						Output = new MemoryStream();
					else
						Output = FOutputStream;
					try
					{
						FDocument.SaveToStream(Output, 0, FSaveOptions);
						if (FOutputStream == null)
							FOutputBytes = SBMiscUtils.StreamToBytes(Output);
					}
					finally
					{
						// Only the temporary MemoryStream is released; a caller-supplied stream is
						// left open for the caller to manage.
						if (Output != FOutputStream)
						{
							object Temp = Output;
							SBRoutines.FreeAndNil(ref Temp);
						}
					}
				}
			}
			catch (Exception E)
			{
				// Any error from the hooks or the save is rethrown with this message, so callers
				// see a save failure rather than the raw exception alone.
				SBMiscUtils.ReraiseWithMessage(E, "Failed to save the message");
			}
		}

		/// <summary>
		/// Runs the base update, then marks the signature as changed so the next SaveDocument
		/// writes output.
		/// </summary>
		protected override void UpdateSignatures(int[] Indexes)
		{
			base.UpdateSignatures(Indexes);
			FXAdES.SignatureUpdated = true;
		}

		/// <summary>
		/// This forwarder and the ones after it relay handler events to the owning SOAPVerifier
		/// unchanged, and do nothing when there is no owner.
		/// </summary>
		protected void DoChainValidated(String SubjectRDN, Int32 ValidationResult, Int32 ValidationDetails)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireChainValidated(SubjectRDN, ValidationResult, ValidationDetails);
		}

		/// <summary>
		/// Validate and Reject are arrays, so values the owner writes into their elements are
		/// visible to the handler that raised the event.
		/// </summary>
		protected void DoTimestampFound(String Id, byte[] Timestamp, byte[] TimestampedData, Boolean Validated, Boolean[] Validate, Boolean[] Reject)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireTimestampFound(Id, Timestamp, TimestampedData, Validated, Validate, Reject);
		}

		protected void DoTimestampValidated(String Id, byte[] Timestamp, byte[] TimestampedData, String Time, Int32 ValidationResult, Int32 ChainValidationResult, Int32 ChainValidationDetails)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireTimestampValidated(Id, Timestamp, TimestampedData, Time, ValidationResult, ChainValidationResult, ChainValidationDetails);
		}

		protected void DoStoreCertificate(byte[] Cert, String[] URI)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireStoreCertificate(Cert, URI);
		}

		protected void DoStoreCRL(byte[] CRL, String[] URI)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireStoreCRL(CRL, URI);
		}

		protected void DoStoreOCSPResponse(byte[] OCSPResponse, String[] URI)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireStoreOCSPResponse(OCSPResponse, URI);
		}

		protected void DoRetrieveCertificate(String URI)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireRetrieveCertificate(URI);
		}

		protected void DoRetrieveCRL(String URI)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireRetrieveCRL(URI);
		}

		protected void DoRetrieveOCSPResponse(String URI)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireRetrieveOCSPResponse(URI);
		}

		/// <summary>
		/// Accept is an array, so the owner's decision written into it reaches the handler
		/// performing the TLS connection.
		/// </summary>
		protected void DoTLSCertValidate(String ServerHost, String ServerIP, Boolean[] Accept)
		{
			if (FOwner != null)
				(FOwner as SOAPVerifier).FireTLSCertValidate(ServerHost, ServerIP, Accept);
		}

		/// <summary>
		/// Only Details is passed on, under the notification name "TimestampRequest"; the Request
		/// object is not handed to the owner.
		/// </summary>
		protected void DoTimestampNeeded(TElTimestampRequest Request, String Details)
		{
			if (FOwner != null)
				FOwner.FireNotification("TimestampRequest", Details);
		}

		/// <summary>
		///   The desired output file (the state of the document after signing).
		/// </summary>
		public String GetOutputFile()
		{
			return this.FOutputFile;
		}

		public void SetOutputFile(String Value)
		{
			this.FOutputFile = Value;
		}


		/// <summary>
		///  The output stream to which the resulting document will be written.
		/// </summary>
		public System.IO.Stream GetOutputStream()
		{
			return this.FOutputStream;
		}

		public void SetOutputStream(System.IO.Stream Value)
		{
			this.FOutputStream = Value;
		}


		/// <summary>
		///   The produced output in binary form.
		/// </summary>
		public byte[] GetOutputBytes()
		{
			// Null until SaveDocument has written into its own MemoryStream.
			return this.FOutputBytes;
		}


		/// <summary>
		///   Allows to specify a moment of time intended for certificate chain validation.
		/// </summary>
		public String GetValidationMoment()
		{
			// Validation settings such as this one live on the handler, so they apply to the next
			// Validate, ValidateChain or Add* call.
			return this.FXAdES.ValidationMoment;
		}

		public void SetValidationMoment(String Value)
		{
			this.FXAdES.ValidationMoment = Value;
		}


		/// <summary>
		///  Enables or disables the offline mode.
		/// </summary>
		public Boolean GetOfflineMode()
		{
			return this.FXAdES.OfflineMode;
		}

		public void SetOfflineMode(Boolean Value)
		{
			this.FXAdES.OfflineMode = Value;
		}


		/// <summary>
		///   Indicates the grace period that determines whether the certificate or its chain were revoked a short time after the signing time specified by the signer.
		/// </summary>
		public Int32 GetGracePeriod()
		{
			return this.FXAdES.GracePeriod;
		}

		public void SetGracePeriod(Int32 Value)
		{
			this.FXAdES.GracePeriod = Value;
		}


		/// <summary>
		///   Forces validation of the complete certificate chain.
		/// </summary>
		public Boolean GetForceCompleteChainValidation()
		{
			return this.FXAdES.ForceCompleteChainValidation;
		}

		public void SetForceCompleteChainValidation(Boolean Value)
		{
			this.FXAdES.ForceCompleteChainValidation = Value;
		}


		/// <summary>
		///   Enables or disables the different information revocation methods.
		/// </summary>
		public Int32 GetRevocationCheck()
		{
			return this.FXAdES.RevocationCheck;
		}

		public void SetRevocationCheck([SBEnum("RevocationCheckOption")] Int32 Value)
		{
			this.FXAdES.RevocationCheck = Value;
		}


		/// <summary>
		///   If True, the outcome of the chain validation process will be ignored.
		/// </summary>
		public Boolean GetIgnoreChainValidationErrors()
		{
			return this.FXAdES.IgnoreChainValidationErrors;
		}

		public void SetIgnoreChainValidationErrors(Boolean Value)
		{
			this.FXAdES.IgnoreChainValidationErrors = Value;
		}


		/// <summary>
		///   Contains a list of the trusted certificates that will be used in the signing chain verification process.
		/// </summary>
		public TElX509CertificateCollection GetTrustedCertificates()
		{
			return this.FXAdES.TrustedCertificates;
		}

		public void SetTrustedCertificates(TElX509CertificateCollection Value)
		{
			this.FXAdES.TrustedCertificates = Value;
		}


		/// <summary>
		///  Contains a list of known certificates that will be used in the certificate chain validation.
		/// </summary>
		public TElX509CertificateCollection GetKnownCertificates()
		{
			return this.FXAdES.KnownCertificates;
		}

		public void SetKnownCertificates(TElX509CertificateCollection Value)
		{
			this.FXAdES.KnownCertificates = Value;
		}


		/// <summary>
		///   Contains the list of certificates that are blocked.
		/// </summary>
		public TElX509CertificateCollection GetBlockedCertificates()
		{
			return this.FXAdES.BlockedCertificates;
		}

		public void SetBlockedCertificates(TElX509CertificateCollection Value)
		{
			this.FXAdES.BlockedCertificates = Value;
		}


		/// <summary>
		///  Contains a list of known CRLs that will be used in the certificate chain validation.
		/// </summary>
		public TElCRLContainer GetKnownCRLs()
		{
			return this.FXAdES.KnownCRLs;
		}

		public void SetKnownCRLs(TElCRLContainer Value)
		{
			((TElXAdESHandlerBase)this.FXAdES).KnownCRLs = Value;
		}


		/// <summary>
		///  Contains a list of known OCSP responses that will be used in the certificate chain validation.
		/// </summary>
		public TElOCSPContainer GetKnownOCSPs()
		{
			return this.FXAdES.KnownOCSPs;
		}

		public void SetKnownOCSPs(TElOCSPContainer Value)
		{
			((TElXAdESHandlerBase)this.FXAdES).KnownOCSPs = Value;
		}


		/// <summary>
		///   The property indicates if the signature handler XADES features enabled.
		/// </summary>
		public Boolean GetXAdESEnabled()
		{
			// Reflects the processor attached by PrepareVerifier; OpenSignature raises an error
			// when this is false.
			return this.FXAdES.XAdESEnabled;
		}


		/// <summary>
		///   Specifies the version of the XAdES features used by the signature.
		/// </summary>
		public Int32 GetXAdESVersion()
		{
			return this.FXAdES.XAdESVersion;
		}

		public void SetXAdESVersion([SBEnum("XAdESVersionEnum")] Int32 Value)
		{
			this.FXAdES.XAdESVersion = Value;
		}


		/// <summary>
		///  Indicates the XAdES form used in the signature.
		/// </summary>
		public Int32 GetXAdESForm()
		{
			return this.FXAdES.XAdESForm;
		}


		/// <summary>
		///   The signing time claimed by the signer in the signature.
		/// </summary>
		public String GetClaimedSigningTime()
		{
			return this.FXAdES.ClaimedSigningTime;
		}


		/// <summary>
		///   Specifies the claimed signing time validated by an external timestamp or archive timestamps present in the signature
		/// </summary>
		public String GetValidatedSigningTime()
		{
			return this.FXAdES.ValidatedSigningTime;
		}


		/// <summary>
		///   Specifies the time when the signature has been last archived (protected with Archive timestamps).
		/// </summary>
		public String GetLastArchivalTime()
		{
			return this.FXAdES.LastArchivalTime;
		}


		/// <summary>
		///  Contains detailed information on the certificate validation progress.
		/// </summary>
		public String GetValidationLog()
		{
			return this.FXAdES.ValidationLog;
		}


		/// <summary>
		///   Reflects the result of the chain validation performed when a signature was verified.
		/// </summary>
		public Int32 GetChainValidationResult()
		{
			return this.FXAdES.ChainValidationResult;
		}


		/// <summary>
		///   Provides additional details regarding the chain validation result.
		/// </summary>
		public Int32 GetChainValidationDetails()
		{
			return this.FXAdES.ChainValidationDetails;
		}


		/// <summary>
		///   Indicates the computed qualified status of the main (signer) certificate.
		/// </summary>
		public Int32 GetQualified()
		{
			// Read from QualifiedInfo, which PrepareVerifier resets when no signature is selected.
			return this.FXAdES.QualifiedInfo.Qualified;
		}


		/// <summary>
		///   Provides acces to the list of the certificates embedded in the XAdES/CAdES signature.
		/// </summary>
		public TElX509CertificateCollection GetCertificates()
		{
			return this.FXAdES.Certificates;
		}


		/// <summary>
		///   Provides access to the list of CRLs incorporated into the XAdES signature.
		/// </summary>
		public TElCRLContainer GetCRLs()
		{
			return this.FXAdES.CRLs;
		}


		/// <summary>
		///   Provides access to the list of the OCSP responses incorporated to the signature.
		/// </summary>
		public TElOCSPContainer GetOCSPs()
		{
			return this.FXAdES.OCSPs;
		}


		/// <summary>
		///   Provides access to the TSA certificate used to generate the timestamp (when present).
		/// </summary>
		public TElX509Certificate GetTSACertificate()
		{
			return this.FXAdES.TSACertificate;
		}


		/// <summary>
		///   Specifies whether the signature has been time-stamped.
		/// </summary>
		public Boolean GetTimestamped()
		{
			return this.FXAdES.Timestamped;
		}


		/// <summary>
		///   Contains information about an RFC 3161 timestamp obtained for the signature.
		/// </summary>
		public TTimestampInfo GetTimestamp()
		{
			return this.FXAdES.Timestamp;
		}

		/// <summary>
		/// Values from here through GetClaimedRolesXML come from the signature that
		/// ExtractXAdESInfo last processed.
		/// </summary>
		public String GetProductionPlace()
		{
			return this.FXAdES.ProductionPlace;
		}

		public String GetSigPolicyID()
		{
			return this.FXAdES.SigPolicyID;
		}

		public byte[] GetSigPolicyHash()
		{
			return this.FXAdES.SigPolicyHash;
		}

		public String GetSigPolicyHashAlgorithm()
		{
			return this.FXAdES.SigPolicyHashAlgorithm;
		}

		public String GetSigPolicyURI()
		{
			return this.FXAdES.SigPolicyURI;
		}

		public String GetSigPolicyExplicitText()
		{
			return this.FXAdES.SigPolicyExplicitText;
		}

		public String GetSigPolicyNoticeNumbers()
		{
			return this.FXAdES.SigPolicyNoticeNumbers;
		}

		public String GetSigPolicyNoticeOrganization()
		{
			return this.FXAdES.SigPolicyNoticeOrganization;
		}

		public String GetClaimedRoleText()
		{
			return this.FXAdES.ClaimedRoleText;
		}

		public String GetClaimedRolesXML()
		{
			return this.FXAdES.ClaimedRolesXML;
		}

		/// <summary>
		/// Detail strings read and written here are handler settings, as opposed to results.
		/// </summary>
		public String GetValidationDataRefsDetails()
		{
			return this.FXAdES.ValidationDataRefsDetails;
		}

		public void SetValidationDataRefsDetails(String Value)
		{
			this.FXAdES.ValidationDataRefsDetails = Value;
		}

		public String GetValidationDataValuesDetails()
		{
			return this.FXAdES.ValidationDataValuesDetails;
		}

		public void SetValidationDataValuesDetails(String Value)
		{
			this.FXAdES.ValidationDataValuesDetails = Value;
		}

		public String GetTimestampValidationDataDetails()
		{
			return this.FXAdES.TimestampValidationDataDetails;
		}

		public void SetTimestampValidationDataDetails(String Value)
		{
			this.FXAdES.TimestampValidationDataDetails = Value;
		}


		/// <summary>
		///  Keeps proxy server settings.
		/// </summary>
		public TElProxySettings GetProxy()
		{
			return this.FXAdES.Proxy;
		}


		/// <summary>
		///  Contains settings for network socket operations.
		/// </summary>
		public TElSocketSettings GetSocketSettings()
		{
			return this.FXAdES.SocketSettings;
		}


		/// <summary>
		///   Contains TLS settings applied when outgoing HTTP connections are established (e.g. for timestamping or validation data retrieval).
		/// </summary>
		public TElTLSSettings GetTLSSettings()
		{
			return this.FXAdES.TLSSettings;
		}


		/// <summary>
		///   Contains a list of client certificates associated with the class.
		/// </summary>
		public TElX509CertificateCollection GetTLSClientChain()
		{
			return this.FXAdES.TLSClientChain;
		}

		public void SetTLSClientChain(TElX509CertificateCollection Value)
		{
			((TElNetworkHandlerBase)this.FXAdES).TLSClientChain = Value;
		}


		/// <summary>
		///   Contains a list of server certificates associated with the class.
		/// </summary>
		public TElX509CertificateCollection GetTLSServerChain()
		{
			return this.FXAdES.TLSServerChain;
		}


		/// <summary>
		///  Sets or returns the profile used by the signer.
		/// </summary>
		public String GetProfile()
		{
			return this.FProfile;
		}

		public void SetProfile(String Value)
		{
			this.FProfile = Value;
		}

		/// <summary>
		/// With no document loaded this returns true, and SetWriteBOM has no effect. For example,
		/// setting false before loading and then reading gives true.
		/// </summary>
		public Boolean GetWriteBOM()
		{
			Boolean Result = false;
			if (this.FDocument != null)
				Result = this.FDocument.WriteBOM;
			else
				Result = true;
			return Result;
		}

		public void SetWriteBOM(Boolean Value)
		{
			if (this.FDocument != null)
				this.FDocument.WriteBOM = Value;
		}

		/// <summary>
		/// Lookup order: handler configuration settings first, then WriteBOM and RemoveSignature
		/// handled here, then the base class. A handler setting with one of these two names would
		/// therefore win.
		/// </summary>
		protected override String GetConfigValue(String Name)
		{
			String Result;
			if (FXAdES.IsConfigSetting(Name))
				Result = FXAdES.GetConfigSetting(Name);
			else if (SBStrUtils.__Global.StringEquals(Name, "WriteBOM", true))
				Result = XAdESSOAPVerifierFactory.Instance.BoolToString(WriteBOM);
			else if (SBStrUtils.__Global.StringEquals(Name, "RemoveSignature", true))
				Result = XAdESSOAPVerifierFactory.Instance.BoolToString(FRemoveSignature);
			else
				Result = base.GetConfigValue(Name);
			return Result;
		}

		/// <summary>
		/// Mirrors GetConfigValue's order. Boolean values are converted through the factory, and
		/// the current value is passed as the second argument.
		/// </summary>
		protected override void SetConfigValue(String Name, String Value)
		{
			if (FXAdES.IsConfigSetting(Name))
				FXAdES.SetConfigSetting(Name, Value);
			else if (SBStrUtils.__Global.StringEquals(Name, "WriteBOM", true))
				WriteBOM = XAdESSOAPVerifierFactory.Instance.StringToBool(Value, WriteBOM);
			else if (SBStrUtils.__Global.StringEquals(Name, "RemoveSignature", true))
				FRemoveSignature = XAdESSOAPVerifierFactory.Instance.StringToBool(Value, FRemoveSignature);
			else
				base.SetConfigValue(Name, Value);
		}

		/// <summary>
		/// Unlike the three Add* methods below, it does not call BeginValidation before the
		/// operation, although it calls EndValidation before saving.
		/// </summary>
		[SBMethod("AddTimestamp")]
		public void AddTimestamp(Int32 TimestampType, String TimestampServer)
		{
			// OpenSignature must succeed before the handler can extend the signature. Saving
			// happens only if this call left FMessageLoaded true.
			OpenSignature();
			FXAdES.AddTimestamp(TimestampType, TimestampServer);
			if (FMessageLoaded)
			{
				// Validation is ended before saving, and SaveDocument writes only if
				// UpdateSignatures flagged the signature as changed.
				FXAdES.EndValidation();
				SaveDocument();
			}
		}

		/// <summary>
		/// Wraps the operation in a validation session that EndValidation closes only when the
		/// message is loaded and about to be saved.
		/// </summary>
		[SBMethod("AddValidationDataRefs")]
		public void AddValidationDataRefs()
		{
			OpenSignature();
			FXAdES.BeginValidation();
			FXAdES.AddValidationDataRefs();
			if (FMessageLoaded)
			{
				FXAdES.EndValidation();
				SaveDocument();
			}
		}

		/// <summary>
		/// Follows the same open, begin, add, end, save sequence as AddValidationDataRefs.
		/// </summary>
		[SBMethod("AddValidationDataValues")]
		public void AddValidationDataValues()
		{
			OpenSignature();
			FXAdES.BeginValidation();
			FXAdES.AddValidationDataValues();
			if (FMessageLoaded)
			{
				FXAdES.EndValidation();
				SaveDocument();
			}
		}

		/// <summary>
		/// Follows the same open, begin, add, end, save sequence as AddValidationDataRefs.
		/// </summary>
		[SBMethod("AddTimestampValidationData")]
		public void AddTimestampValidationData()
		{
			OpenSignature();
			FXAdES.BeginValidation();
			FXAdES.AddTimestampValidationData();
			if (FMessageLoaded)
			{
				FXAdES.EndValidation();
				SaveDocument();
			}
		}

		/// <summary>
		/// This property and the protected ones after it are wrappers marked SBHiddenProperty that
		/// route to the Get/Set methods above. WriteBOM is the one the config methods use.
		/// </summary>
		[SBHiddenProperty]
		protected String ProductionPlace
		{
			get { return GetProductionPlace(); }
		}

		[SBHiddenProperty]
		protected String SigPolicyID
		{
			get { return GetSigPolicyID(); }
		}

		[SBHiddenProperty]
		protected byte[] SigPolicyHash
		{
			get { return GetSigPolicyHash(); }
		}

		[SBHiddenProperty]
		protected String SigPolicyHashAlgorithm
		{
			get { return GetSigPolicyHashAlgorithm(); }
		}

		[SBHiddenProperty]
		protected String SigPolicyURI
		{
			get { return GetSigPolicyURI(); }
		}

		[SBHiddenProperty]
		protected String SigPolicyExplicitText
		{
			get { return GetSigPolicyExplicitText(); }
		}

		[SBHiddenProperty]
		protected String SigPolicyNoticeNumbers
		{
			get { return GetSigPolicyNoticeNumbers(); }
		}

		[SBHiddenProperty]
		protected String SigPolicyNoticeOrganization
		{
			get { return GetSigPolicyNoticeOrganization(); }
		}

		[SBHiddenProperty]
		protected String ClaimedRoleText
		{
			get { return GetClaimedRoleText(); }
		}

		[SBHiddenProperty]
		protected String ClaimedRolesXML
		{
			get { return GetClaimedRolesXML(); }
		}

		[SBHiddenProperty]
		protected String ValidationDataRefsDetails
		{
			get { return GetValidationDataRefsDetails(); }
			set { SetValidationDataRefsDetails(value); }
		}

		[SBHiddenProperty]
		protected String ValidationDataValuesDetails
		{
			get { return GetValidationDataValuesDetails(); }
			set { SetValidationDataValuesDetails(value); }
		}

		[SBHiddenProperty]
		protected String TimestampValidationDataDetails
		{
			get { return GetTimestampValidationDataDetails(); }
			set { SetTimestampValidationDataDetails(value); }
		}

		[SBHiddenProperty]
		protected Int32 GracePeriod
		{
			get { return GetGracePeriod(); }
			set { SetGracePeriod(value); }
		}

		[SBHiddenProperty]
		protected Boolean ForceCompleteChainValidation
		{
			get { return GetForceCompleteChainValidation(); }
			set { SetForceCompleteChainValidation(value); }
		}

		[SBHiddenProperty]
		protected Boolean WriteBOM
		{
			get { return GetWriteBOM(); }
			set { SetWriteBOM(value); }
		}

		/// <summary>
		/// Public properties from here on delegate to the Get/Set methods, most of which forward to
		/// the handler. Setters are present only where a Set method exists.
		/// </summary>
		public String OutputFile
		{
			get { return GetOutputFile(); }
			set { SetOutputFile(value); }
		}

		public System.IO.Stream OutputStream
		{
			get { return GetOutputStream(); }
			set { SetOutputStream(value); }
		}

		public byte[] OutputBytes
		{
			get { return GetOutputBytes(); }
		}

		public Boolean XAdESEnabled
		{
			get { return GetXAdESEnabled(); }
		}

		[SBEnum("XAdESVersionEnum")]
		public Int32 XAdESVersion
		{
			get { return GetXAdESVersion(); }
			set { SetXAdESVersion(value); }
		}

		[SBEnum("XAdESFormEnum")]
		public Int32 XAdESForm
		{
			get { return GetXAdESForm(); }
		}

		public String ClaimedSigningTime
		{
			get { return GetClaimedSigningTime(); }
		}

		public String ValidatedSigningTime
		{
			get { return GetValidatedSigningTime(); }
		}

		public String LastArchivalTime
		{
			get { return GetLastArchivalTime(); }
		}

		public String ValidationMoment
		{
			get { return GetValidationMoment(); }
			set { SetValidationMoment(value); }
		}

		public Boolean OfflineMode
		{
			get { return GetOfflineMode(); }
			set { SetOfflineMode(value); }
		}

		public Boolean IgnoreChainValidationErrors
		{
			get { return GetIgnoreChainValidationErrors(); }
			set { SetIgnoreChainValidationErrors(value); }
		}

		[SBEnum("RevocationCheckOption")]
		public Int32 RevocationCheck
		{
			get { return GetRevocationCheck(); }
			set { SetRevocationCheck(value); }
		}

		public TElX509CertificateCollection TrustedCertificates
		{
			get { return GetTrustedCertificates(); }
			set { SetTrustedCertificates(value); }
		}

		public TElX509CertificateCollection KnownCertificates
		{
			get { return GetKnownCertificates(); }
			set { SetKnownCertificates(value); }
		}

		public TElX509CertificateCollection BlockedCertificates
		{
			get { return GetBlockedCertificates(); }
			set { SetBlockedCertificates(value); }
		}

		public TElCRLContainer KnownCRLs
		{
			get { return GetKnownCRLs(); }
			set { SetKnownCRLs(value); }
		}

		public TElOCSPContainer KnownOCSPs
		{
			get { return GetKnownOCSPs(); }
			set { SetKnownOCSPs(value); }
		}

		[SBEnum("ChainValidity")]
		public Int32 ChainValidationResult
		{
			get { return GetChainValidationResult(); }
		}

		public Int32 ChainValidationDetails
		{
			get { return GetChainValidationDetails(); }
		}

		[SBEnum("QualifiedStatus")]
		public String ValidationLog
		{
			get { return GetValidationLog(); }
		}

		public Int32 Qualified
		{
			get { return GetQualified(); }
		}

		public TElX509CertificateCollection Certificates
		{
			get { return GetCertificates(); }
		}

		public TElCRLContainer CRLs
		{
			get { return GetCRLs(); }
		}

		public TElOCSPContainer OCSPs
		{
			get { return GetOCSPs(); }
		}

		public TElX509Certificate TSACertificate
		{
			get { return GetTSACertificate(); }
		}

		public Boolean Timestamped
		{
			get { return GetTimestamped(); }
		}

		public TTimestampInfo Timestamp
		{
			get { return GetTimestamp(); }
		}

		public TElProxySettings Proxy
		{
			get { return GetProxy(); }
		}

		public TElSocketSettings SocketSettings
		{
			get { return GetSocketSettings(); }
		}

		public TElTLSSettings TLSSettings
		{
			get { return GetTLSSettings(); }
		}

		public TElX509CertificateCollection TLSClientChain
		{
			get { return GetTLSClientChain(); }
			set { SetTLSClientChain(value); }
		}

		public TElX509CertificateCollection TLSServerChain
		{
			get { return GetTLSServerChain(); }
		}

		public String Profile
		{
			get { return GetProfile(); }
			set { SetProfile(value); }
		}

		/// <summary>
		/// Each event accessor pair combines or removes a delegate in its backing field; removing
		/// the last subscriber leaves the field null.
		/// </summary>
		[SBEvent("TimestampFound")]
		public event TimestampFoundEventHandler OnTimestampFound
		{
			add { FOnTimestampFound = Delegate.Combine(FOnTimestampFound, value) as TimestampFoundEventHandler; }
			remove { FOnTimestampFound = Delegate.Remove(FOnTimestampFound, value) as TimestampFoundEventHandler; }
		}

		[SBEvent("TimestampValidated")]
		public event TimestampValidatedEventHandler OnTimestampValidated
		{
			add { FOnTimestampValidated = Delegate.Combine(FOnTimestampValidated, value) as TimestampValidatedEventHandler; }
			remove { FOnTimestampValidated = Delegate.Remove(FOnTimestampValidated, value) as TimestampValidatedEventHandler; }
		}

		[SBEvent("ChainValidated")]
		public event ChainValidatedEventHandler OnChainValidated
		{
			add { FOnChainValidated = Delegate.Combine(FOnChainValidated, value) as ChainValidatedEventHandler; }
			remove { FOnChainValidated = Delegate.Remove(FOnChainValidated, value) as ChainValidatedEventHandler; }
		}

		[SBEvent("StoreCertificate")]
		public event StoreCertificateEventHandler OnStoreCertificate
		{
			add { FOnStoreCertificate = Delegate.Combine(FOnStoreCertificate, value) as StoreCertificateEventHandler; }
			remove { FOnStoreCertificate = Delegate.Remove(FOnStoreCertificate, value) as StoreCertificateEventHandler; }
		}

		[SBEvent("StoreCRL")]
		public event StoreCRLEventHandler OnStoreCRL
		{
			add { FOnStoreCRL = Delegate.Combine(FOnStoreCRL, value) as StoreCRLEventHandler; }
			remove { FOnStoreCRL = Delegate.Remove(FOnStoreCRL, value) as StoreCRLEventHandler; }
		}

		[SBEvent("StoreOCSPResponse")]
		public event StoreOCSPResponseEventHandler OnStoreOCSPResponse
		{
			add { FOnStoreOCSPResponse = Delegate.Combine(FOnStoreOCSPResponse, value) as StoreOCSPResponseEventHandler; }
			remove { FOnStoreOCSPResponse = Delegate.Remove(FOnStoreOCSPResponse, value) as StoreOCSPResponseEventHandler; }
		}

		[SBEvent("RetrieveCertificate")]
		public event RetrieveCertificateEventHandler OnRetrieveCertificate
		{
			add { FOnRetrieveCertificate = Delegate.Combine(FOnRetrieveCertificate, value) as RetrieveCertificateEventHandler; }
			remove { FOnRetrieveCertificate = Delegate.Remove(FOnRetrieveCertificate, value) as RetrieveCertificateEventHandler; }
		}

		[SBEvent("RetrieveCRL")]
		public event RetrieveCRLEventHandler OnRetrieveCRL
		{
			add { FOnRetrieveCRL = Delegate.Combine(FOnRetrieveCRL, value) as RetrieveCRLEventHandler; }
			remove { FOnRetrieveCRL = Delegate.Remove(FOnRetrieveCRL, value) as RetrieveCRLEventHandler; }
		}

		[SBEvent("RetrieveOCSPResponse")]
		public event RetrieveOCSPResponseEventHandler OnRetrieveOCSPResponse
		{
			add { FOnRetrieveOCSPResponse = Delegate.Combine(FOnRetrieveOCSPResponse, value) as RetrieveOCSPResponseEventHandler; }
			remove { FOnRetrieveOCSPResponse = Delegate.Remove(FOnRetrieveOCSPResponse, value) as RetrieveOCSPResponseEventHandler; }
		}

		/// <summary>
		/// Returns the shared factory, which the config methods also use to convert booleans to and
		/// from strings.
		/// </summary>
		public override SBComponent.ComponentFactory GetFactory()
		{
			return XAdESSOAPVerifierFactory.Instance;
		}

		/// <summary>
		/// Singleton factory that reports this component type and builds instances of it.
		/// </summary>
		public class XAdESSOAPVerifierFactory : TElEnvelopedSOAPVerifier.SOAPVerifierFactory
		{
			/// <summary>
			/// Assigned once in the static constructor, so every caller shares the same instance.
			/// </summary>
			public static readonly XAdESSOAPVerifierFactory Instance;

			/// <summary>
			/// Protected, so instances come only from the static constructor or from subclasses.
			/// </summary>
			protected XAdESSOAPVerifierFactory()
			{
			}

			static XAdESSOAPVerifierFactory()
			{
				Instance = new XAdESSOAPVerifierFactory();
			}

			public override System.Type GetComponentType()
			{
				return typeof(TElXAdESSOAPVerifier);
			}

			/// <summary>
			/// Passes Owner and Context straight to the constructor, which keeps the owner only if
			/// it is a SOAPVerifier.
			/// </summary>
			public override object CreateComponent(object Owner, object Context)
			{
				return new TElXAdESSOAPVerifier(Owner, Context);
			}
		}
	}
}
