/*
 * Adds XAdES handling to SOAP message signing and lets an existing SOAP signature be timestamped
 * or upgraded. Almost every property reads or writes the embedded XAdES component FSigner2, and
 * config keys FSigner2 knows take priority over the base signer's. During signing, each overridden
 * hook runs the base step and then passes the same handler to FSigner2, so both stay in step.
 * Timestamp and Upgrade follow their own path: check the inputs, open the signature chosen by
 * SignatureIndex, build a temporary updater linked to FSigner2, run the operation, link the
 * results back, rewrite the document if the signature changed, and free the updater. FSigner2's
 * store and TLS events are passed on to the notifications object.
 */
using System;
using System.IO;
using SBXMLSOAP;

namespace SBXMLEX
{
	[ElementChoice("SOAPSigner", 923, "")]
	public class TElSOAPSigner : TElSOAPBaseSigner
	{
		/// <summary>
		/// Backing delegate for the OnStoreCertificate event; the add and remove accessors combine
		/// handlers into it and remove them from it.
		/// </summary>
		protected TSBSOAPStoreCertificateEvent FOnStoreCertificate;
		protected TSBSOAPStoreCRLEvent FOnStoreCRL;
		protected TSBSOAPStoreOCSPResponseEvent FOnStoreOCSPResponse;
		/// <summary>
		/// XAdES component created in the constructor and freed in DestructInternal. Every XAdES
		/// property is stored here rather than in this class, and its events are wired to the
		/// Internal* methods.
		/// </summary>
		protected TElXAdESSignerComponent FSigner2;
		/// <summary>
		/// Position in FSignatureWrapper of the SOAP signature that Timestamp and Upgrade open. No
		/// check is made when it is set; CheckSourceAndOpenSignature later requires 0 &lt;= index
		/// &lt; SignatureHandlerCount.
		/// </summary>
		protected int FSignatureIndex;
		/// <summary>
		/// False after construction. While it is false, PrepareSigner pushes FSigner2's settings
		/// and returns null, so no XAdES data is added.
		/// </summary>
		protected Boolean FEnableXAdES;

		/// <summary>
		/// Only a TElSOAPSignerNotifications is stored; any other object is ignored and the
		/// previous FNotifications stays. The Internal* relays below cast FNotifications to this
		/// type.
		/// </summary>
		protected override void SetNotifications(Object Notifications)
		{
			if (Notifications is TElSOAPSignerNotifications)
				FNotifications = (TElSOAPSignerNotifications)Notifications;
		}
		
		/// <summary>
		/// ApplySettings runs before the FEnableXAdES check, so settings are pushed even when XAdES
		/// is off. When XAdES is on, the steps are: prepare FSigner2 from the base signer and sign
		/// options, verify, clone, then write into the target document. The caller receives the
		/// clone. If the document update throws, the clone is freed before the exception
		/// propagates, so the caller never gets a half-prepared signer.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner PrepareSigner()
		{
			SBXMLAdESIntf.TElXAdESSigner Result;
			FSigner2.ApplySettings();
			if (!FEnableXAdES)
			{
				Result = null;
				return Result;
			}
			FSigner2.PrepareSig(FSigner, FSignOptions);
			FSigner2.VerifySignature();
			Result = FSigner2.Clone(false);
			try
			{
				FSigner2.UpdateDocument(FTargetDocument);
			}
			catch
			{
				// FreeAndNil takes an Object by ref, so the clone passes through TempObj and the
				// result is read back into Result.
				Object TempObj = Result;
				TElUtils.FreeAndNil(ref TempObj);
				Result = (SBXMLAdESIntf.TElXAdESSigner)TempObj;
				throw;
			}
			// Lets listeners see the prepared XAdES signer under this event name before it is
			// returned.
			TriggerEvent(0, "SOAPSigner.AfterPrepareSigner.XAdESSigner", Result);
			return Result;
		}
		
		/// <summary>
		/// At this stage only the base class acts; FSigner2 is not called, unlike the neighbouring
		/// hooks.
		/// </summary>
		protected override void BeforeSignatureCompletion(SBXMLSig.TElXMLSigner Handler)
		{
			base.BeforeSignatureCompletion(Handler);
		}
		
		/// <summary>
		/// The base step runs first, so FSigner2 sees the handler after the base signer has
		/// prepared it.
		/// </summary>
		protected override void AfterPrepareSigner(SBXMLSig.TElXMLSigner Handler)
		{
			base.AfterPrepareSigner(Handler);
			FSigner2.AfterPrepareSigner(Handler);
		}
		
		/// <summary>
		/// The order is base pre-signing, then FSigner2's own pre-signing step, then SignerUpdated,
		/// so FSigner2 is told about the handler only after both have changed it.
		/// </summary>
		protected override void BeforeSigningInternal(SBXMLSig.TElXMLSigner Handler)
		{
			base.BeforeSigningInternal(Handler);
			FSigner2.BeforeSigningInternal(Handler);
			FSigner2.SignerUpdated(Handler);
		}
		
		protected override void AfterSigningInternal(SBXMLSig.TElXMLSigner Handler)
		{
			base.AfterSigningInternal(Handler);
			FSigner2.AfterSigningInternal(Handler);
		}
		
		/// <summary>
		/// Stops FSigner2 only; the base StopSigner is not called from here.
		/// </summary>
		protected override void StopSigner()
		{
			FSigner2.StopSigner();
		}
		
		/// <summary>
		/// Receives FSigner2's OnStoreCertificate. When no notifications object is set, the data is
		/// dropped silently. The two relays below work the same way for CRLs and OCSP responses.
		/// </summary>
		protected void InternalStoreCertificate(Byte[] Cert, String[] Querypath)
		{
			if (FNotifications != null)
				(FNotifications as TElSOAPSignerNotifications).FireStoreCertificate(Cert, Querypath);
		}
		
		protected void InternalStoreCRL(Byte[] CRL, String[] Querypath)
		{
			if (FNotifications != null)
				(FNotifications as TElSOAPSignerNotifications).FireStoreCRL(CRL, Querypath);
		}
		
		protected void InternalStoreOCSPResponse(Byte[] OCSP, String[] Querypath)
		{
			if (FNotifications != null)
				(FNotifications as TElSOAPSignerNotifications).FireStoreOCSPResponse(OCSP, Querypath);
		}
		
		/// <summary>
		/// Arrays are reference types, so any element a notification handler changes in Validate is
		/// visible to the component that raised the event after this call returns.
		/// </summary>
		protected void InternalTLSCertValidate(String Subject, String IPAddress, Boolean[] Validate)
		{
			if (FNotifications != null)
				(FNotifications as TElSOAPSignerNotifications).FireTLSCertValidate(Subject, IPAddress, Validate);
		}
		
		/// <summary>
		/// Fired by FSigner2 during signing and by updaters during Timestamp and Upgrade. It always
		/// raises the TimestampRequest notification first. For an updater sender, it then copies
		/// FSigner2's TimestampResponse config value into the updater, so a value stored in
		/// FSigner2 by that point reaches the updater. Nothing happens when no notifications object
		/// is set.
		/// </summary>
		protected void InternalTimestampNeeded(TElXAdESBase Sender, String Message)
		{
			if (FNotifications != null)
			{
				FNotifications.FireNotification("TimestampRequest", Message);
				if (Sender is TElXAdESUpdaterComponent)
				{
					(Sender as TElXAdESUpdaterComponent).SetConfigValue("TimestampResponse", FSigner2.GetConfigValue("TimestampResponse"));
				}
			}
		}
		
		public int GetSignatureIndex()
		{
			int Result = FSignatureIndex;
			return Result;
		}
		
		/// <summary>
		/// No range check is done here; an out-of-range index fails only later, in
		/// CheckSourceAndOpenSignature.
		/// </summary>
		public void SetSignatureIndex(int Value)
		{
			FSignatureIndex = Value;
		}
		
		public Boolean GetEnableXAdES()
		{
			Boolean Result = FEnableXAdES;
			return Result;
		}
		
		public void SetEnableXAdES(Boolean Value)
		{
			FEnableXAdES = Value;
		}
		
		/// <summary>
		/// From here down to the Get/SetConfigValueInternal pair, the accessors keep no state of
		/// their own. Each one reads or writes the same-named member of FSigner2.
		/// </summary>
		public int GetXAdESVersion()
		{
			int Result = FSigner2.XAdESVersion;
			return Result;
		}
		
		public void SetXAdESVersion([XmlSerializable("XAdESVersionEnum")] int Value)
		{
			FSigner2.XAdESVersion = Value;
		}
		
		public int GetXAdESForm()
		{
			int Result = FSigner2.XAdESForm;
			return Result;
		}
		
		public void SetXAdESForm([XmlSerializable("XAdESFormEnum")] int Value)
		{
			FSigner2.XAdESForm = Value;
		}
		
		public String GetClaimedSigningTime()
		{
			String Result = FSigner2.ClaimedSigningTime;
			return Result;
		}
		
		public void SetClaimedSigningTime(String Value)
		{
			FSigner2.ClaimedSigningTime = Value;
		}
		
		public String GetTimestampServer()
		{
			String Result = FSigner2.TimestampServer;
			return Result;
		}
		
		public void SetTimestampServer(String Value)
		{
			FSigner2.TimestampServer = Value;
		}
		
		public Boolean GetOfflineMode()
		{
			Boolean Result = FSigner2.OfflineMode;
			return Result;
		}
		
		public void SetOfflineMode(Boolean Value)
		{
			FSigner2.OfflineMode = Value;
		}
		
		public Boolean GetIgnoreChainValidationErrors()
		{
			Boolean Result = FSigner2.IgnoreChainValidationErrors;
			return Result;
		}
		
		public void SetIgnoreChainValidationErrors(Boolean Value)
		{
			FSigner2.IgnoreChainValidationErrors = Value;
		}
		
		public int GetRevocationCheck()
		{
			int Result = FSigner2.RevocationCheck;
			return Result;
		}
		
		public void SetRevocationCheck(int Value)
		{
			FSigner2.RevocationCheck = Value;
		}
		
		public TElX509CertificateCollection GetTrustedCertificates()
		{
			TElX509CertificateCollection Result = FSigner2.TrustedCertificates;
			return Result;
		}
		
		public void SetTrustedCertificates(TElX509CertificateCollection Value)
		{
			FSigner2.TrustedCertificates = Value;
		}
		
		public TElX509CertificateCollection GetKnownCertificates()
		{
			TElX509CertificateCollection Result = FSigner2.KnownCertificates;
			return Result;
		}
		
		public void SetKnownCertificates(TElX509CertificateCollection Value)
		{
			FSigner2.KnownCertificates = Value;
		}
		
		public TElX509CertificateCollection GetBlockedCertificates()
		{
			TElX509CertificateCollection Result = FSigner2.BlockedCertificates;
			return Result;
		}
		
		public void SetBlockedCertificates(TElX509CertificateCollection Value)
		{
			FSigner2.BlockedCertificates = Value;
		}
		
		public TElCustomCRLCollection GetKnownCRLs()
		{
			TElCustomCRLCollection Result = FSigner2.KnownCRLs;
			return Result;
		}
		
		/// <summary>
		/// The setter writes through the TElXAdESCustomComponent view of FSigner2, while the getter
		/// reads FSigner2's own property. SetKnownOCSPs and SetTLSClientChain use the same pattern.
		/// </summary>
		public void SetKnownCRLs(TElCustomCRLCollection Value)
		{
			((TElXAdESCustomComponent)FSigner2).KnownCRLs = Value;
		}
		
		public TElCustomOCSPResponseCollection GetKnownOCSPs()
		{
			TElCustomOCSPResponseCollection Result = FSigner2.KnownOCSPs;
			return Result;
		}
		
		public void SetKnownOCSPs(TElCustomOCSPResponseCollection Value)
		{
			((TElXAdESCustomComponent)FSigner2).KnownOCSPs = Value;
		}
		
		/// <summary>
		/// Read-only. The value is whatever FSigner2 reports, and no setter exists.
		/// ChainValidationDetails and ValidationLog work the same way.
		/// </summary>
		public int GetChainValidationResult()
		{
			int Result = FSigner2.ChainValidationResult;
			return Result;
		}
		
		public int GetChainValidationDetails()
		{
			int Result = FSigner2.ChainValidationDetails;
			return Result;
		}
		
		public String GetValidationLog()
		{
			String Result = FSigner2.ValidationLog;
			return Result;
		}
		
		/// <summary>
		/// Proxy, socket and TLS settings have no setter. They can only be configured through the
		/// object FSigner2 returns.
		/// </summary>
		public TElSOAPProxySettings GetProxy()
		{
			TElSOAPProxySettings Result = FSigner2.Proxy;
			return Result;
		}
		
		public TElSOAPSocketSettings GetSocketSettings()
		{
			TElSOAPSocketSettings Result = FSigner2.SocketSettings;
			return Result;
		}
		
		public TElSOAPTLSSettings GetTLSSettings()
		{
			TElSOAPTLSSettings Result = FSigner2.TLSSettings;
			return Result;
		}
		
		public TElX509CertificateCollection GetTLSClientChain()
		{
			TElX509CertificateCollection Result = FSigner2.TLSClientChain;
			return Result;
		}
		
		public void SetTLSClientChain(TElX509CertificateCollection Value)
		{
			((TElXAdESNetComponent)FSigner2).TLSClientChain = Value;
		}
		
		public TElX509CertificateCollection GetTLSServerChain()
		{
			TElX509CertificateCollection Result = FSigner2.TLSServerChain;
			return Result;
		}
		
		public String GetProfile()
		{
			String Result = FSigner2.Profile;
			return Result;
		}
		
		public void SetProfile(String Value)
		{
			FSigner2.Profile = Value;
		}
		
		public String GetXAdESPrefix()
		{
			String Result = FSigner2.XAdESPrefix;
			return Result;
		}
		
		public void SetXAdESPrefix(String Value)
		{
			FSigner2.XAdESPrefix = Value;
		}
		
		public String GetXAdESV141Prefix()
		{
			String Result = FSigner2.XAdESV141Prefix;
			return Result;
		}
		
		public void SetXAdESV141Prefix(String Value)
		{
			FSigner2.XAdESV141Prefix = Value;
		}
		
		public String GetQualifyingPropertiesID()
		{
			String Result = FSigner2.QualifyingPropertiesID;
			return Result;
		}
		
		public void SetQualifyingPropertiesID(String Value)
		{
			FSigner2.QualifyingPropertiesID = Value;
		}
		
		public String GetSignedPropertiesID()
		{
			String Result = FSigner2.SignedPropertiesID;
			return Result;
		}
		
		public void SetSignedPropertiesID(String Value)
		{
			FSigner2.SignedPropertiesID = Value;
		}
		
		public String GetSignedSignaturePropertiesID()
		{
			String Result = FSigner2.SignedSignaturePropertiesID;
			return Result;
		}
		
		public void SetSignedSignaturePropertiesID(String Value)
		{
			FSigner2.SignedSignaturePropertiesID = Value;
		}
		
		public String GetSignedPropertiesReferenceID()
		{
			String Result = FSigner2.SignedPropertiesReferenceID;
			return Result;
		}
		
		public void SetSignedPropertiesReferenceID(String Value)
		{
			FSigner2.SignedPropertiesReferenceID = Value;
		}
		
		public String GetProductionPlace()
		{
			String Result = FSigner2.ProductionPlace;
			return Result;
		}
		
		public void SetProductionPlace(String Value)
		{
			FSigner2.ProductionPlace = Value;
		}
		
		public String GetSigPolicyID()
		{
			String Result = FSigner2.SigPolicyID;
			return Result;
		}
		
		public void SetSigPolicyID(String Value)
		{
			FSigner2.SigPolicyID = Value;
		}
		
		public Byte[] GetSigPolicyHash()
		{
			Byte[] Result = FSigner2.SigPolicyHash;
			return Result;
		}
		
		public void SetSigPolicyHash(Byte[] Value)
		{
			FSigner2.SigPolicyHash = Value;
		}
		
		public String GetSigPolicyHashAlgorithm()
		{
			String Result = FSigner2.SigPolicyHashAlgorithm;
			return Result;
		}
		
		public void SetSigPolicyHashAlgorithm(String Value)
		{
			FSigner2.SigPolicyHashAlgorithm = Value;
		}
		
		public String GetSigPolicyURI()
		{
			String Result = FSigner2.SigPolicyURI;
			return Result;
		}
		
		public void SetSigPolicyURI(String Value)
		{
			FSigner2.SigPolicyURI = Value;
		}
		
		public String GetSigPolicyExplicitText()
		{
			String Result = FSigner2.SigPolicyExplicitText;
			return Result;
		}
		
		public void SetSigPolicyExplicitText(String Value)
		{
			FSigner2.SigPolicyExplicitText = Value;
		}
		
		public String GetSigPolicyNoticeNumbers()
		{
			String Result = FSigner2.SigPolicyNoticeNumbers;
			return Result;
		}
		
		public void SetSigPolicyNoticeNumbers(String Value)
		{
			FSigner2.SigPolicyNoticeNumbers = Value;
		}
		
		public String GetSigPolicyNoticeOrganization()
		{
			String Result = FSigner2.SigPolicyNoticeOrganization;
			return Result;
		}
		
		public void SetSigPolicyNoticeOrganization(String Value)
		{
			FSigner2.SigPolicyNoticeOrganization = Value;
		}
		
		public String GetClaimedRoleText()
		{
			String Result = FSigner2.ClaimedRoleText;
			return Result;
		}
		
		public void SetClaimedRoleText(String Value)
		{
			FSigner2.ClaimedRoleText = Value;
		}
		
		public String GetClaimedRolesXML()
		{
			String Result = FSigner2.ClaimedRolesXML;
			return Result;
		}
		
		public void SetClaimedRolesXML(String Value)
		{
			FSigner2.ClaimedRolesXML = Value;
		}
		
		public String GetRefsTimestampType()
		{
			String Result = FSigner2.RefsTimestampType;
			return Result;
		}
		
		public void SetRefsTimestampType(String Value)
		{
			FSigner2.RefsTimestampType = Value;
		}
		
		public String GetValidationDataRefsDetails()
		{
			String Result = FSigner2.ValidationDataRefsDetails;
			return Result;
		}
		
		public void SetValidationDataRefsDetails(String Value)
		{
			FSigner2.ValidationDataRefsDetails = Value;
		}
		
		public String GetValidationDataValuesDetails()
		{
			String Result = FSigner2.ValidationDataValuesDetails;
			return Result;
		}
		
		public void SetValidationDataValuesDetails(String Value)
		{
			FSigner2.ValidationDataValuesDetails = Value;
		}
		
		public String GetTimestampValidationDataDetails()
		{
			String Result = FSigner2.TimestampValidationDataDetails;
			return Result;
		}
		
		public void SetTimestampValidationDataDetails(String Value)
		{
			FSigner2.TimestampValidationDataDetails = Value;
		}
		
		public int GetGracePeriod()
		{
			int Result = FSigner2.GracePeriod;
			return Result;
		}
		
		public void SetGracePeriod(int Value)
		{
			FSigner2.GracePeriod = Value;
		}
		
		public Boolean GetIgnoreTimestampFailure()
		{
			Boolean Result = FSigner2.IgnoreTimestampFailure;
			return Result;
		}
		
		public void SetIgnoreTimestampFailure(Boolean Value)
		{
			FSigner2.IgnoreTimestampFailure = Value;
		}
		
		public Boolean GetForceCompleteChainValidation()
		{
			Boolean Result = FSigner2.ForceCompleteChainValidation;
			return Result;
		}
		
		public void SetForceCompleteChainValidation(Boolean Value)
		{
			FSigner2.ForceCompleteChainValidation = Value;
		}
		
		/// <summary>
		/// Key lookup checks FSigner2 first. A key FSigner2 reports through HasConfigValue is read
		/// from FSigner2 even if the base signer also knows it; only other keys fall through to the
		/// base.
		/// </summary>
		protected override String GetConfigValueInternal(String Key)
		{
			String Result;
			if (FSigner2.HasConfigValue(Key))
				Result = FSigner2.GetConfigValue(Key);
			else
				Result = base.GetConfigValueInternal(Key);
			return Result;
		}
		
		/// <summary>
		/// Uses the same priority as the getter. A key known to FSigner2 is written only to
		/// FSigner2, never to the base.
		/// </summary>
		protected override void SetConfigValueInternal(String Key, String Value)
		{
			if (FSigner2.HasConfigValue(Key))
				FSigner2.SetConfigValue(Key, Value);
			else
				base.SetConfigValueInternal(Key, Value);
		}
		
		/// <summary>
		/// Creates FSigner2 and wires five of its events to the Internal* relays. The TLS
		/// validation event is reached through the TElXAdESNetComponent view. XAdES starts
		/// disabled, so PrepareSigner returns null until EnableXAdES is set.
		/// </summary>
		public TElSOAPSigner(Object AOwner, Object AParams) : base(AOwner, AParams)
		{
			this.FSigner2 = new TElXAdESSignerComponent();
			this.FSigner2.OnStoreCertificate += new TSBXAdESStoreCertificateEvent(this.InternalStoreCertificate);
			this.FSigner2.OnStoreCRL += new TSBXAdESStoreCRLEvent(this.InternalStoreCRL);
			this.FSigner2.OnStoreOCSPResponse += new TSBXAdESStoreOCSPResponseEvent(this.InternalStoreOCSPResponse);
			((TElXAdESNetComponent)this.FSigner2).OnTLSCertValidate += new TSBXAdESTLSCertValidateEvent(this.InternalTLSCertValidate);
			this.FSigner2.OnTimestampNeeded += new TSBXAdESTimestampNeededEvent(this.InternalTimestampNeeded);
			this.FEnableXAdES = false;
		}
		
		/// <summary>
		/// FSigner2 is freed before the base destruction runs.
		/// </summary>
		public override void DestructInternal()
		{
			Object TempObj = this.FSigner2;
			TElUtils.FreeAndNil(ref TempObj);
			this.FSigner2 = (TElXAdESSignerComponent)TempObj;
			base.DestructInternal();
		}
		
		/// <summary>
		/// Validates the input and output sources, then picks the signature to update. Step 1: with
		/// no input file and no input stream, a null or zero-length FInputBytes raises an error.
		/// Step 2: setting both an input file and a stream raises an error, as does a named input
		/// file that does not exist. Step 3: setting both an output file and a stream raises an
		/// error. Input bytes alongside a file or stream are not rejected. Setting FOpenedSignature
		/// here is required before CreateUpdater.
		/// </summary>
		private void CheckSourceAndOpenSignature()
		{
			Boolean TempA;
			// TempA ends true only when all three input sources are absent: no file name, no
			// stream, and bytes that are null or of length 0.
			if (TElUtils.IsEmpty(FInputFile)
			 && (FInputStream == null))
			{
				Byte[] InputBytes = FInputBytes;
				int InputLength;
				if (InputBytes != null)
					InputLength = InputBytes.Length;
				else
					InputLength = 0;
				TempA = InputLength == 0;
			}
			else
			{
				TempA = false;
			}
			if (TempA)
			{
				TElUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
			}
			if ((!TElUtils.IsEmpty(FInputFile))
			 && (FInputStream != null))
			{
				TElUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if ((!TElUtils.IsEmpty(FInputFile))
			 && (!File.Exists(FInputFile)))
			{
				TElUtils.RaiseError(33554433, "The input file does not exist");
			}
			if ((!TElUtils.IsEmpty(FOutputFile))
			 && (FOutputStream != null))
			{
				TElUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// The document is created and canonicalized before the index check, so
			// FSignatureWrapper is read only after this step.
			this.FDocument = TElUtils.CreateDocument();
			this.CanonicalizeDocumentIfNeccessary();
			// With three handlers, only indexes 0, 1 and 2 pass; -1 or 3 raise "Failed to load
			// signature data".
			if ((FSignatureIndex < 0)
			 || (FSignatureIndex >= FSignatureWrapper.SignatureHandlerCount))
			{
				TElUtils.RaiseError("Failed to load signature data");
			}
			TElXMLSOAPCustomSignatureHandler TempSignatureHandler = FSignatureWrapper[FSignatureIndex];
			// Only TElXMLSOAPBaseSignatureHandler instances expose the XAdESProcessor that
			// CreateUpdater needs; other handler types are rejected.
			if (!(TempSignatureHandler is TElXMLSOAPBaseSignatureHandler))
			{
				TElUtils.RaiseError(33554436, "Unsupported signature type");
			}
			this.FOpenedSignature = (TempSignatureHandler as TElXMLSOAPBaseSignatureHandler);
		}
		
		/// <summary>
		/// Builds the updater used by Timestamp and Upgrade. Only the TLS and timestamp-needed
		/// events are wired, so store events are not raised from updaters. The updater is linked to
		/// FSigner2's settings, bound to the opened signature, and rejected unless that signature
		/// is XAdES. Any failure inside the try frees the updater before rethrowing, so callers
		/// receive either a ready updater or an exception.
		/// </summary>
		private TElXAdESUpdaterComponent CreateUpdater()
		{
			TElXAdESUpdaterComponent LSigner = new TElXAdESUpdaterComponent();
			try
			{
				((TElXAdESNetComponent)LSigner).OnTLSCertValidate += new TSBXAdESTLSCertValidateEvent(this.InternalTLSCertValidate);
				LSigner.OnTimestampNeeded += new TSBXAdESTimestampNeededEvent(this.InternalTimestampNeeded);
				FSigner2.Assign((TElXAdESCustomComponent)LSigner);
				// The explicit cast throws InvalidCastException if the processor is not a
				// TElXAdESVerifier. The catch below then frees the updater.
				LSigner.SetSignature((SBXMLAdESIntf.TElXAdESVerifier)FOpenedSignature.XAdESProcessor);
				if (!LSigner.XAdESEnabled)
				{
					TElUtils.RaiseError(1048579, "The signature is not a XAdES signature");
				}
			}
			catch
			{
				FreeUpdater(LSigner);
				throw;
			}
			return LSigner;
		}
		
		/// <summary>
		/// The updater's state is linked back to FSigner2 first. The document is rewritten only
		/// when the updater reports a changed signature, so an operation that changed nothing
		/// leaves the document alone.
		/// </summary>
		private void FinishUpdate(TElXAdESUpdaterComponent LSigner)
		{
			FSigner2.AssignBack((TElXAdESCustomComponent)LSigner);
			if (LSigner.SignatureUpdated)
				this.UpdateDocument();
		}
		
		/// <summary>
		/// TempObj is a local, so the caller's LSigner variable still holds the reference after the
		/// free. Callers do not use it afterwards.
		/// </summary>
		private static void FreeUpdater(TElXAdESUpdaterComponent LSigner)
		{
			Object TempObj = LSigner;
			TElUtils.FreeAndNil(ref TempObj);
		}
		
		/// <summary>
		/// The SignatureIndex property selects which SOAP signature is opened. This parameter is
		/// passed on to the updater's Timestamp call, and TimestampServer names the server it uses.
		/// </summary>
		[ComponentMethod("Timestamp")]
		public void Timestamp(int SignatureIndex)
		{
			CheckSourceAndOpenSignature();
			// CreateUpdater frees its own object when it throws, and the try below has not been
			// entered yet, so the updater is never freed twice.
			TElXAdESUpdaterComponent LSigner = CreateUpdater();
			try
			{
				LSigner.Timestamp(SignatureIndex, this.TimestampServer);
				FinishUpdate(LSigner);
			}
			finally
			{
				FreeUpdater(LSigner);
			}
		}
		
		[ComponentMethod("Upgrade")]
		public void Upgrade(int SignatureIndex)
		{
			CheckSourceAndOpenSignature();
			TElXAdESUpdaterComponent LSigner = CreateUpdater();
			try
			{
				// Unlike the string RefsTimestampType property, the native form of the value is
				// read from FSigner2 here.
				LSigner.Upgrade(SignatureIndex, this.TimestampServer, FSigner2.RefsTimestampTypeNative);
				FinishUpdate(LSigner);
			}
			finally
			{
				FreeUpdater(LSigner);
			}
		}
		
		public int SignatureIndex
		{
			get {
				return GetSignatureIndex();
			}
			set {
				SetSignatureIndex(value);
			}
		}
		
		public Boolean EnableXAdES
		{
			get {
				return GetEnableXAdES();
			}
			set {
				SetEnableXAdES(value);
			}
		}
		
		[XmlSerializable("XAdESVersionEnum")]
		public int XAdESVersion
		{
			get {
				return GetXAdESVersion();
			}
			set {
				SetXAdESVersion(value);
			}
		}
		
		[XmlSerializable("XAdESFormEnum")]
		public int XAdESForm
		{
			get {
				return GetXAdESForm();
			}
			set {
				SetXAdESForm(value);
			}
		}
		
		public String ClaimedSigningTime
		{
			get {
				return GetClaimedSigningTime();
			}
			set {
				SetClaimedSigningTime(value);
			}
		}
		
		/// <summary>
		/// Read by both Timestamp and Upgrade when they call the updater.
		/// </summary>
		public String TimestampServer
		{
			get {
				return GetTimestampServer();
			}
			set {
				SetTimestampServer(value);
			}
		}
		
		public Boolean OfflineMode
		{
			get {
				return GetOfflineMode();
			}
			set {
				SetOfflineMode(value);
			}
		}
		
		public Boolean IgnoreChainValidationErrors
		{
			get {
				return GetIgnoreChainValidationErrors();
			}
			set {
				SetIgnoreChainValidationErrors(value);
			}
		}
		
		[XmlSerializable("RevocationCheckOption")]
		public int RevocationCheck
		{
			get {
				return GetRevocationCheck();
			}
			set {
				SetRevocationCheck(value);
			}
		}
		
		public TElX509CertificateCollection TrustedCertificates
		{
			get {
				return GetTrustedCertificates();
			}
			set {
				this.SetTrustedCertificates(value);
			}
		}
		
		public TElX509CertificateCollection KnownCertificates
		{
			get {
				return GetKnownCertificates();
			}
			set {
				SetKnownCertificates(value);
			}
		}
		
		public TElX509CertificateCollection BlockedCertificates
		{
			get {
				return GetBlockedCertificates();
			}
			set {
				SetBlockedCertificates(value);
			}
		}
		
		public TElCustomCRLCollection KnownCRLs
		{
			get {
				return GetKnownCRLs();
			}
			set {
				this.SetKnownCRLs(value);
			}
		}
		
		public TElCustomOCSPResponseCollection KnownOCSPs
		{
			get {
				return GetKnownOCSPs();
			}
			set {
				this.SetKnownOCSPs(value);
			}
		}
		
		[XmlSerializable("ChainValidity")]
		public int ChainValidationResult
		{
			get {
				return GetChainValidationResult();
			}
		}
		
		public int ChainValidationDetails
		{
			get {
				return GetChainValidationDetails();
			}
		}
		
		public String ValidationLog
		{
			get {
				return GetValidationLog();
			}
		}
		
		public TElSOAPProxySettings Proxy
		{
			get {
				return GetProxy();
			}
		}
		
		public TElSOAPSocketSettings SocketSettings
		{
			get {
				return GetSocketSettings();
			}
		}
		
		public TElSOAPTLSSettings TLSSettings
		{
			get {
				return GetTLSSettings();
			}
		}
		
		public TElX509CertificateCollection TLSClientChain
		{
			get {
				return GetTLSClientChain();
			}
			set {
				this.SetTLSClientChain(value);
			}
		}
		
		public TElX509CertificateCollection TLSServerChain
		{
			get {
				return GetTLSServerChain();
			}
		}
		
		public String Profile
		{
			get {
				return GetProfile();
			}
			set {
				SetProfile(value);
			}
		}
		
		/// <summary>
		/// These members are protected, so only the class and its subclasses can use them, but they
		/// carry XmlProperty. Like the public properties, they store nothing here and forward to
		/// FSigner2.
		/// </summary>
		[XmlProperty]
		protected String XAdESPrefix
		{
			get {
				return GetXAdESPrefix();
			}
			set {
				this.SetXAdESPrefix(value);
			}
		}
		
		[XmlProperty]
		protected String XAdESV141Prefix
		{
			get {
				return GetXAdESV141Prefix();
			}
			set {
				this.SetXAdESV141Prefix(value);
			}
		}
		
		[XmlProperty]
		protected String SignedPropertiesReferenceID
		{
			get {
				return GetSignedPropertiesReferenceID();
			}
			set {
				this.SetSignedPropertiesReferenceID(value);
			}
		}
		
		[XmlProperty]
		protected String SignedPropertiesID
		{
			get {
				return GetSignedPropertiesID();
			}
			set {
				this.SetSignedPropertiesID(value);
			}
		}
		
		[XmlProperty]
		protected String SignedSignaturePropertiesID
		{
			get {
				return GetSignedSignaturePropertiesID();
			}
			set {
				this.SetSignedSignaturePropertiesID(value);
			}
		}
		
		[XmlProperty]
		protected String QualifyingPropertiesID
		{
			get {
				return GetQualifyingPropertiesID();
			}
			set {
				this.SetQualifyingPropertiesID(value);
			}
		}
		
		[XmlProperty]
		protected String ProductionPlace
		{
			get {
				return GetProductionPlace();
			}
			set {
				this.SetProductionPlace(value);
			}
		}
		
		[XmlProperty]
		protected String SigPolicyID
		{
			get {
				return GetSigPolicyID();
			}
			set {
				this.SetSigPolicyID(value);
			}
		}
		
		[XmlProperty]
		protected Byte[] SigPolicyHash
		{
			get {
				return GetSigPolicyHash();
			}
			set {
				this.SetSigPolicyHash(value);
			}
		}
		
		[XmlProperty]
		protected String SigPolicyHashAlgorithm
		{
			get {
				return GetSigPolicyHashAlgorithm();
			}
			set {
				this.SetSigPolicyHashAlgorithm(value);
			}
		}
		
		[XmlProperty]
		protected String SigPolicyURI
		{
			get {
				return GetSigPolicyURI();
			}
			set {
				this.SetSigPolicyURI(value);
			}
		}
		
		[XmlProperty]
		protected String SigPolicyExplicitText
		{
			get {
				return GetSigPolicyExplicitText();
			}
			set {
				this.SetSigPolicyExplicitText(value);
			}
		}
		
		[XmlProperty]
		protected String SigPolicyNoticeNumbers
		{
			get {
				return GetSigPolicyNoticeNumbers();
			}
			set {
				this.SetSigPolicyNoticeNumbers(value);
			}
		}
		
		[XmlProperty]
		protected String SigPolicyNoticeOrganization
		{
			get {
				return GetSigPolicyNoticeOrganization();
			}
			set {
				this.SetSigPolicyNoticeOrganization(value);
			}
		}
		
		[XmlProperty]
		protected String ClaimedRoleText
		{
			get {
				return GetClaimedRoleText();
			}
			set {
				this.SetClaimedRoleText(value);
			}
		}
		
		[XmlProperty]
		protected String ClaimedRolesXML
		{
			get {
				return GetClaimedRolesXML();
			}
			set {
				this.SetClaimedRolesXML(value);
			}
		}
		
		[XmlProperty]
		protected String RefsTimestampType
		{
			get {
				return GetRefsTimestampType();
			}
			set {
				this.SetRefsTimestampType(value);
			}
		}
		
		[XmlProperty]
		protected String ValidationDataRefsDetails
		{
			get {
				return GetValidationDataRefsDetails();
			}
			set {
				this.SetValidationDataRefsDetails(value);
			}
		}
		
		[XmlProperty]
		protected String ValidationDataValuesDetails
		{
			get {
				return GetValidationDataValuesDetails();
			}
			set {
				this.SetValidationDataValuesDetails(value);
			}
		}
		
		[XmlProperty]
		protected String TimestampValidationDataDetails
		{
			get {
				return GetTimestampValidationDataDetails();
			}
			set {
				this.SetTimestampValidationDataDetails(value);
			}
		}
		
		[XmlProperty]
		protected Boolean IgnoreTimestampFailure
		{
			get {
				return GetIgnoreTimestampFailure();
			}
			set {
				SetIgnoreTimestampFailure(value);
			}
		}
		
		[XmlProperty]
		protected int GracePeriod
		{
			get {
				return GetGracePeriod();
			}
			set {
				SetGracePeriod(value);
			}
		}
		
		[XmlProperty]
		protected Boolean ForceCompleteChainValidation
		{
			get {
				return GetForceCompleteChainValidation();
			}
			set {
				SetForceCompleteChainValidation(value);
			}
		}
		
		/// <summary>
		/// Delegate.Combine with a null field returns just the new handler. Delegate.Remove returns
		/// null once the last handler is gone and leaves the list unchanged for a handler that was
		/// never added. Both operands share the delegate type, so the as cast does not yield null
		/// for a non-null result.
		/// </summary>
		[ComponentEvent("StoreCertificate")]
		public event TSBSOAPStoreCertificateEvent OnStoreCertificate
		{
			add {
				FOnStoreCertificate = System.Delegate.Combine(FOnStoreCertificate, value) as TSBSOAPStoreCertificateEvent;
			}
			remove {
				FOnStoreCertificate = System.Delegate.Remove(FOnStoreCertificate, value) as TSBSOAPStoreCertificateEvent;
			}
		}
		
		[ComponentEvent("StoreCRL")]
		public event TSBSOAPStoreCRLEvent OnStoreCRL
		{
			add {
				FOnStoreCRL = System.Delegate.Combine(FOnStoreCRL, value) as TSBSOAPStoreCRLEvent;
			}
			remove {
				FOnStoreCRL = System.Delegate.Remove(FOnStoreCRL, value) as TSBSOAPStoreCRLEvent;
			}
		}
		
		[ComponentEvent("StoreOCSPResponse")]
		public event TSBSOAPStoreOCSPResponseEvent OnStoreOCSPResponse
		{
			add {
				FOnStoreOCSPResponse = System.Delegate.Combine(FOnStoreOCSPResponse, value) as TSBSOAPStoreOCSPResponseEvent;
			}
			remove {
				FOnStoreOCSPResponse = System.Delegate.Remove(FOnStoreOCSPResponse, value) as TSBSOAPStoreOCSPResponseEvent;
			}
		}
		
		/// <summary>
		/// Returns the shared factory, so creation by type goes through
		/// TElSOAPSignerFactory.CreateInstance.
		/// </summary>
		public override TElCustomComponent.TElComponentFactory GetClassFactory()
		{
			return TElSOAPSigner.TElSOAPSignerFactory.Instance;
		}
		
		public class TElSOAPSignerFactory : TElSOAPBaseSigner.TElSOAPBaseSignerFactory
		{
			/// <summary>
			/// Set once by the static constructor. The constructor is protected, so outside code
			/// uses this instance rather than creating new factories.
			/// </summary>
			public static readonly TElSOAPSignerFactory Instance;
			
			protected TElSOAPSignerFactory()
			{
			}
			
			static TElSOAPSignerFactory()
			{
				Instance = new TElSOAPSignerFactory();
			}
			
			public override System.Type GetComponentType()
			{
				return typeof(TElSOAPSigner);
			}
			
			public override Object CreateInstance(Object AOwner, Object AParams)
			{
				return new TElSOAPSigner(AOwner, AParams);
			}
		}
	}
}
