/*
 * Extends the Office document signer base sbx200ds with XAdES support. A single sbx200kw helper
 * holds the XAdES, timestamp, policy, chain-validation and TLS settings, and the paired Get/Set
 * methods and properties read and write it directly. The constructor subscribes to the helper's
 * store, TLS and timestamp events, and the Handle methods pass them on to the host that a3 stores
 * in cfv. During signing, a4 builds a XAdES signer only when EnableXAdES is set, and a5 delegates
 * to the helper. Timestamp and Upgrade reopen the signature chosen by SignatureIndex, run a
 * short-lived sbx200kz verifier over it and rewrite the signature only when the verifier reports a
 * change.
 */
using System;

using SBXMLAdESIntf;
using SBOffice;
using SBOfficeSecurity;
using SBUtils;
using SBStorage;

#pragma warning disable

namespace SBXMLAdES
{
	[sbx200jc("OfficeSigner", 4355, "")]
	public partial class OfficeSigner : sbx200ds
	{
		/// <summary>
		/// Delegate lists kept by the OnStoreCertificate, OnStoreCRL and OnStoreOCSPResponse event
		/// accessors near the end of the class, one field per event.
		/// </summary>
		protected sbx200kt storeCertificateHandler;
		protected sbx200ku storeCRLHandler;
		protected sbx200kv storeOCSPResponseHandler;
		/// <summary>
		/// Created once in the constructor and read by nearly every accessor. cj passes it to
		/// sbx200jo.a and stores back the result before the base cj runs.
		/// </summary>
		protected sbx200kw xadesHelper;
		/// <summary>
		/// Position in cez of the signature that Timestamp and Upgrade work on. It defaults to 0
		/// and is range-checked only when one of those methods runs.
		/// </summary>
		protected int signatureIndex;
		/// <summary>
		/// Read only by a4. When false, which is the default, a4 returns null, so signing produces
		/// no XAdES signer. Timestamp and Upgrade do not consult it.
		/// </summary>
		protected bool enableXAdES;
		/// <summary>
		/// Kept in this class rather than in the helper. It defaults to an empty string and is only
		/// read back through GetProfile.
		/// </summary>
		protected string profile;
		/// <summary>
		/// Stores the host only if it is an sbx200dt. Any other object, including null, leaves cfv
		/// as it was, so the Handle methods keep their earlier target or stay silent.
		/// </summary>
		protected override void a3(object A_0)
		{
			if (A_0 is sbx200dt)
			{
				cfv = (sbx200dt) A_0;
			}
		}
		/// <summary>
		/// Builds the XAdES signer for a signing run. xadesHelper.ce is called before the
		/// EnableXAdES test, so it runs even when null is returned. With XAdES on, the helper
		/// receives cga and cgb, cf runs, and a(false) creates the signer. l(cge) is applied next;
		/// if it throws, the new signer is passed to sbx200jo.a and the exception is rethrown, so
		/// the caller never receives that signer. On success the signer is passed to a with the key
		/// OfficeSigner.AfterPrepareSigner.XAdESSigner and then returned.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner a4()
		{
			OfficeSigner signer = this;
			xadesHelper.ce();
			SBXMLAdESIntf.TElXAdESSigner xadesSigner;
			if (! enableXAdES)
			{
				xadesSigner = null;
				return xadesSigner;
			}
			xadesHelper.a(cga, cgb);
			xadesHelper.cf();
			xadesSigner = xadesHelper.a(false);
			try
			{
				xadesHelper.l(cge);
			}
			catch (System.Exception)
			{
				// The signer travels through an object variable because sbx200jo.a takes a ref
				// object. The result is cast back before rethrowing.
				object signerObject = xadesSigner;
				sbx200jo.a(ref signerObject);
				xadesSigner = (SBXMLAdESIntf.TElXAdESSigner) signerObject;
				throw ;
			}
			signer.a(0, "OfficeSigner.AfterPrepareSigner.XAdESSigner", (object) xadesSigner);
			return xadesSigner;
		}
		/// <summary>
		/// Overrides the base hook and does nothing except call xadesHelper.cn.
		/// </summary>
		protected override void a5()
		{
			xadesHelper.cn();
		}
		/// <summary>
		/// Subscribed to the helper's OnStoreCertificate in the constructor. It forwards data and
		/// parameters unchanged to the host's FireStoreCertificate and drops them when cfv is null.
		/// </summary>
		protected void HandleStoreCertificate(byte[] data, string[] parameters)
		{
			if (cfv != null)
			{
				((sbx200dt) cfv).FireStoreCertificate(data, parameters);
			}
		}
		/// <summary>
		/// Same forwarding as HandleStoreCertificate, but for the helper's CRL store event.
		/// </summary>
		protected void HandleStoreCRL(byte[] data, string[] parameters)
		{
			if (cfv != null)
			{
				((sbx200dt) cfv).FireStoreCRL(data, parameters);
			}
		}
		/// <summary>
		/// Same forwarding as HandleStoreCertificate, but for the helper's OCSP response store
		/// event.
		/// </summary>
		protected void HandleStoreOCSPResponse(byte[] data, string[] parameters)
		{
			if (cfv != null)
			{
				((sbx200dt) cfv).FireStoreOCSPResponse(data, parameters);
			}
		}
		/// <summary>
		/// Attached to the helper and to every verifier that Timestamp and Upgrade create. The
		/// accept array is handed over as it is, so the host answers by writing into it. With no
		/// host, the array keeps whatever value the caller put there.
		/// </summary>
		protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (cfv != null)
			{
				((sbx200dt) cfv).FireTLSCertValidate(serverHost, serverIP, accept);
			}
		}
		/// <summary>
		/// Fires a TimestampRequest notification to the host, carrying the request. If the sender
		/// is an sbx200kz, it then sets the sender's TimestampResponse to whatever xadesHelper
		/// holds under that name at that moment. A value stored under that name while the
		/// notification runs is therefore what the verifier gets. Other sender types receive
		/// nothing, and with cfv null neither step happens.
		/// </summary>
		protected void HandleTimestampNeeded(sbx200s sender, string request)
		{
			if (cfv != null)
			{
				cfv.FireNotification("TimestampRequest", request);
				if (sender is sbx200kz)
				{
					((sbx200kz) sender).cm("TimestampResponse", xadesHelper.cl("TimestampResponse"));
				}
			}
		}
		/// <summary>
		/// No bounds check here: -1 or 7 is stored as given and only rejected when Timestamp or
		/// Upgrade compares it against cez.SignatureHandlerCount.
		/// </summary>
		public int GetSignatureIndex()
		{
			int result = signatureIndex;
			return result;
		}
		public void SetSignatureIndex(int value)
		{
			signatureIndex = value;
		}
		public bool GetEnableXAdES()
		{
			bool result = enableXAdES;
			return result;
		}
		public void SetEnableXAdES(bool value)
		{
			enableXAdES = value;
		}
		/// <summary>
		/// From here on, the accessors read and write the helper's property of the same name
		/// directly, so a value set before a run is the one the helper sees during it.
		/// </summary>
		public int GetXAdESVersion()
		{
			int result = xadesHelper.XAdESVersion;
			return result;
		}
		/// <summary>
		/// The integer belongs to the set named XAdESVersionEnum in the attribute and is not
		/// range-checked here. XAdESForm and RevocationCheck follow the same pattern.
		/// </summary>
		public void SetXAdESVersion([sbx200jl("XAdESVersionEnum")] int value)
		{
			xadesHelper.XAdESVersion = value;
		}
		public int GetXAdESForm()
		{
			int result = xadesHelper.XAdESForm;
			return result;
		}
		public void SetXAdESForm([sbx200jl("XAdESFormEnum")] int value)
		{
			xadesHelper.XAdESForm = value;
		}
		public string GetClaimedSigningTime()
		{
			string result = xadesHelper.ClaimedSigningTime;
			return result;
		}
		public void SetClaimedSigningTime(string value)
		{
			xadesHelper.ClaimedSigningTime = value;
		}
		/// <summary>
		/// Timestamp and Upgrade also read this value, through the TimestampServer property, and
		/// pass it to the verifier.
		/// </summary>
		public string GetTimestampServer()
		{
			string result = xadesHelper.TimestampServer;
			return result;
		}
		public void SetTimestampServer(string value)
		{
			xadesHelper.TimestampServer = value;
		}
		public bool GetOfflineMode()
		{
			bool result = xadesHelper.OfflineMode;
			return result;
		}
		public void SetOfflineMode(bool value)
		{
			xadesHelper.OfflineMode = value;
		}
		public bool GetIgnoreChainValidationErrors()
		{
			bool result = xadesHelper.IgnoreChainValidationErrors;
			return result;
		}
		public void SetIgnoreChainValidationErrors(bool value)
		{
			xadesHelper.IgnoreChainValidationErrors = value;
		}
		public int GetRevocationCheck()
		{
			int result = xadesHelper.RevocationCheck;
			return result;
		}
		public void SetRevocationCheck([sbx200jl("RevocationCheckOption")] int value)
		{
			xadesHelper.RevocationCheck = value;
		}
		/// <summary>
		/// The three certificate lists are separate helper properties. Setting one replaces it in
		/// the helper and does not touch the other two.
		/// </summary>
		public sbx200u GetTrustedCertificates()
		{
			sbx200u result = xadesHelper.TrustedCertificates;
			return result;
		}
		public void SetTrustedCertificates(sbx200u value)
		{
			xadesHelper.TrustedCertificates = value;
		}
		public sbx200u GetKnownCertificates()
		{
			sbx200u result = xadesHelper.KnownCertificates;
			return result;
		}
		public void SetKnownCertificates(sbx200u value)
		{
			xadesHelper.KnownCertificates = value;
		}
		public sbx200u GetBlockedCertificates()
		{
			sbx200u result = xadesHelper.BlockedCertificates;
			return result;
		}
		public void SetBlockedCertificates(sbx200u value)
		{
			xadesHelper.BlockedCertificates = value;
		}
		public sbx200ac GetKnownCRLs()
		{
			sbx200ac result = xadesHelper.KnownCRLs;
			return result;
		}
		/// <summary>
		/// Assigns through the sbx200kx view of the helper, while the getter reads through
		/// sbx200kw. The same holds for KnownOCSPs below.
		/// </summary>
		public void SetKnownCRLs(sbx200ac value)
		{
			((sbx200kx) xadesHelper).KnownCRLs = value;
		}
		public sbx200ad GetKnownOCSPs()
		{
			sbx200ad result = xadesHelper.KnownOCSPs;
			return result;
		}
		public void SetKnownOCSPs(sbx200ad value)
		{
			((sbx200kx) xadesHelper).KnownOCSPs = value;
		}
		/// <summary>
		/// ChainValidationResult, ChainValidationDetails and ValidationLog have getters only. This
		/// class never writes them, so they show whatever the helper currently holds.
		/// </summary>
		public int GetChainValidationResult()
		{
			int result = xadesHelper.ChainValidationResult;
			return result;
		}
		public int GetChainValidationDetails()
		{
			int result = xadesHelper.ChainValidationDetails;
			return result;
		}
		public string GetValidationLog()
		{
			string result = xadesHelper.ValidationLog;
			return result;
		}
		public string GetProductionPlace()
		{
			string result = xadesHelper.ProductionPlace;
			return result;
		}
		public void SetProductionPlace(string value)
		{
			xadesHelper.ProductionPlace = value;
		}
		public string GetSigPolicyID()
		{
			string result = xadesHelper.SigPolicyID;
			return result;
		}
		public void SetSigPolicyID(string value)
		{
			xadesHelper.SigPolicyID = value;
		}
		/// <summary>
		/// The byte array goes to the helper as given. Both getter and setter pass null through
		/// without a check.
		/// </summary>
		public byte[] GetSigPolicyHash()
		{
			byte[] result = xadesHelper.SigPolicyHash;
			return result;
		}
		public void SetSigPolicyHash(byte[] value)
		{
			xadesHelper.SigPolicyHash = value;
		}
		public string GetSigPolicyHashAlgorithm()
		{
			string result = xadesHelper.SigPolicyHashAlgorithm;
			return result;
		}
		public void SetSigPolicyHashAlgorithm(string value)
		{
			xadesHelper.SigPolicyHashAlgorithm = value;
		}
		public string GetSigPolicyURI()
		{
			string result = xadesHelper.SigPolicyURI;
			return result;
		}
		public void SetSigPolicyURI(string value)
		{
			xadesHelper.SigPolicyURI = value;
		}
		public string GetSigPolicyExplicitText()
		{
			string result = xadesHelper.SigPolicyExplicitText;
			return result;
		}
		public void SetSigPolicyExplicitText(string value)
		{
			xadesHelper.SigPolicyExplicitText = value;
		}
		public string GetSigPolicyNoticeNumbers()
		{
			string result = xadesHelper.SigPolicyNoticeNumbers;
			return result;
		}
		public void SetSigPolicyNoticeNumbers(string value)
		{
			xadesHelper.SigPolicyNoticeNumbers = value;
		}
		public string GetSigPolicyNoticeOrganization()
		{
			string result = xadesHelper.SigPolicyNoticeOrganization;
			return result;
		}
		public void SetSigPolicyNoticeOrganization(string value)
		{
			xadesHelper.SigPolicyNoticeOrganization = value;
		}
		public string GetClaimedRoleText()
		{
			string result = xadesHelper.ClaimedRoleText;
			return result;
		}
		public void SetClaimedRoleText(string value)
		{
			xadesHelper.ClaimedRoleText = value;
		}
		public string GetClaimedRolesXML()
		{
			string result = xadesHelper.ClaimedRolesXML;
			return result;
		}
		public void SetClaimedRolesXML(string value)
		{
			xadesHelper.ClaimedRolesXML = value;
		}
		/// <summary>
		/// Upgrade does not pass this string to its verifier; it passes the helper's
		/// RefsTimestampTypeNative.
		/// </summary>
		public string GetRefsTimestampType()
		{
			string result = xadesHelper.RefsTimestampType;
			return result;
		}
		public void SetRefsTimestampType(string value)
		{
			xadesHelper.RefsTimestampType = value;
		}
		public string GetValidationDataRefsDetails()
		{
			string result = xadesHelper.ValidationDataRefsDetails;
			return result;
		}
		public void SetValidationDataRefsDetails(string value)
		{
			xadesHelper.ValidationDataRefsDetails = value;
		}
		public string GetValidationDataValuesDetails()
		{
			string result = xadesHelper.ValidationDataValuesDetails;
			return result;
		}
		public void SetValidationDataValuesDetails(string value)
		{
			xadesHelper.ValidationDataValuesDetails = value;
		}
		public string GetTimestampValidationDataDetails()
		{
			string result = xadesHelper.TimestampValidationDataDetails;
			return result;
		}
		public void SetTimestampValidationDataDetails(string value)
		{
			xadesHelper.TimestampValidationDataDetails = value;
		}
		public int GetGracePeriod()
		{
			int result = xadesHelper.GracePeriod;
			return result;
		}
		public void SetGracePeriod(int value)
		{
			xadesHelper.GracePeriod = value;
		}
		public bool GetIgnoreTimestampFailure()
		{
			bool result = xadesHelper.IgnoreTimestampFailure;
			return result;
		}
		public void SetIgnoreTimestampFailure(bool value)
		{
			xadesHelper.IgnoreTimestampFailure = value;
		}
		public bool GetForceCompleteChainValidation()
		{
			bool result = xadesHelper.ForceCompleteChainValidation;
			return result;
		}
		public void SetForceCompleteChainValidation(bool value)
		{
			xadesHelper.ForceCompleteChainValidation = value;
		}
		/// <summary>
		/// Proxy, SocketSettings and TLSSettings have getters only, so no replacement object can be
		/// assigned through this class.
		/// </summary>
		public sbx200ae GetProxy()
		{
			sbx200ae result = xadesHelper.Proxy;
			return result;
		}
		public sbx200af GetSocketSettings()
		{
			sbx200af result = xadesHelper.SocketSettings;
			return result;
		}
		public sbx200ag GetTLSSettings()
		{
			sbx200ag result = xadesHelper.TLSSettings;
			return result;
		}
		public sbx200u GetTLSClientChain()
		{
			sbx200u result = xadesHelper.TLSClientChain;
			return result;
		}
		/// <summary>
		/// Assigns through the sbx200k2 view of the helper, matching the cast used when
		/// OnTLSCertValidate is subscribed.
		/// </summary>
		public void SetTLSClientChain(sbx200u value)
		{
			((sbx200k2) xadesHelper).TLSClientChain = value;
		}
		/// <summary>
		/// Getter only, unlike TLSClientChain, which can also be set.
		/// </summary>
		public sbx200u GetTLSServerChain()
		{
			sbx200u result = xadesHelper.TLSServerChain;
			return result;
		}
		public string GetProfile()
		{
			string result = profile;
			return result;
		}
		public void SetProfile(string value)
		{
			profile = value;
		}
		/// <summary>
		/// Looks up a setting by name. Names the helper accepts through ck are answered by its cl,
		/// and all others go to the base. A name the helper claims therefore hides any base setting
		/// of the same name.
		/// </summary>
		protected override string cb(string A_0)
		{
			string result;
			if (xadesHelper.ck(A_0))
			{
				result = xadesHelper.cl(A_0);
			}
			else
			{
				result = base.cb(A_0);
			}
			return result;
		}
		/// <summary>
		/// Writes a setting by name with the same routing as cb: the helper's cm takes names that
		/// ck accepts, and the base takes the rest.
		/// </summary>
		protected override void cc(string A_0, string A_1)
		{
			if (xadesHelper.ck(A_0))
			{
				xadesHelper.cm(A_0, A_1);
			}
			else
			{
				base.cc(A_0, A_1);
			}
		}
		/// <summary>
		/// The protected properties marked sbx200ji, from here to ForceCompleteChainValidation,
		/// wrap the matching Get/Set pair and add no checks of their own.
		/// </summary>
		[sbx200ji]
		protected string ProductionPlace
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetProductionPlace();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetProductionPlace(value);
			}
		}
		[sbx200ji]
		protected string SigPolicyID
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSigPolicyID();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetSigPolicyID(value);
			}
		}
		[sbx200ji]
		protected byte[] SigPolicyHash
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSigPolicyHash();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetSigPolicyHash(value);
			}
		}
		[sbx200ji]
		protected string SigPolicyHashAlgorithm
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSigPolicyHashAlgorithm();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetSigPolicyHashAlgorithm(value);
			}
		}
		[sbx200ji]
		protected string SigPolicyURI
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSigPolicyURI();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetSigPolicyURI(value);
			}
		}
		[sbx200ji]
		protected string SigPolicyExplicitText
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSigPolicyExplicitText();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetSigPolicyExplicitText(value);
			}
		}
		[sbx200ji]
		protected string SigPolicyNoticeNumbers
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSigPolicyNoticeNumbers();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetSigPolicyNoticeNumbers(value);
			}
		}
		[sbx200ji]
		protected string SigPolicyNoticeOrganization
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSigPolicyNoticeOrganization();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetSigPolicyNoticeOrganization(value);
			}
		}
		[sbx200ji]
		protected string ClaimedRoleText
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetClaimedRoleText();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetClaimedRoleText(value);
			}
		}
		[sbx200ji]
		protected string ClaimedRolesXML
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetClaimedRolesXML();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetClaimedRolesXML(value);
			}
		}
		[sbx200ji]
		protected string RefsTimestampType
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetRefsTimestampType();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetRefsTimestampType(value);
			}
		}
		[sbx200ji]
		protected string ValidationDataRefsDetails
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetValidationDataRefsDetails();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetValidationDataRefsDetails(value);
			}
		}
		[sbx200ji]
		protected string ValidationDataValuesDetails
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetValidationDataValuesDetails();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetValidationDataValuesDetails(value);
			}
		}
		[sbx200ji]
		protected string TimestampValidationDataDetails
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetTimestampValidationDataDetails();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetTimestampValidationDataDetails(value);
			}
		}
		[sbx200ji]
		protected bool IgnoreTimestampFailure
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetIgnoreTimestampFailure();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetIgnoreTimestampFailure(value);
			}
		}
		[sbx200ji]
		protected int GracePeriod
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetGracePeriod();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetGracePeriod(value);
			}
		}
		[sbx200ji]
		protected bool ForceCompleteChainValidation
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetForceCompleteChainValidation();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetForceCompleteChainValidation(value);
			}
		}
		/// <summary>
		/// Creates the helper and subscribes this object to five of its events, then sets the
		/// defaults: signature index 0, XAdES off and an empty profile. The OnTLSCertValidate
		/// subscription uses the sbx200k2 view of the helper; the other four use sbx200kw.
		/// </summary>
		public OfficeSigner(object A_0, object A_1) : base(A_0, A_1)
		{
			xadesHelper = new sbx200kw();
			xadesHelper.OnStoreCertificate += new sbx200k3(this.HandleStoreCertificate);
			xadesHelper.OnStoreCRL += new sbx200k4(this.HandleStoreCRL);
			xadesHelper.OnStoreOCSPResponse += new sbx200k5(this.HandleStoreOCSPResponse);
			((sbx200k2) xadesHelper).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
			xadesHelper.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
			signatureIndex = 0;
			enableXAdES = false;
			profile = "";
		}
		/// <summary>
		/// The helper is passed to sbx200jo.a and replaced by the returned value before base.cj
		/// runs, so it is handled ahead of anything the base does.
		/// </summary>
		public override void cj()
		{
			object helperObject = xadesHelper;
			sbx200jo.a(ref helperObject);
			xadesHelper = (sbx200kw) helperObject;
			base.cj();
		}
		/// <summary>
		/// Runs the verifier's a with timestampType and TimestampServer on the signature selected
		/// by SignatureIndex. The signature is written back only when the verifier reports that it
		/// changed.
		/// </summary>
		[sbx200jg("Timestamp")]
		public void Timestamp(int timestampType)
		{
			OfficeSigner signer = this;
			bool noInput;
			// noInput can be true only when sbx200jo.y(cfb) holds and cfd is null, and then only
			// if cfc is null or has length 0. A 10-byte cfc, or a cfb for which y is false, leaves
			// it false.
			if (! sbx200jo.y(cfb) ? false : cfd == null)
			{
				byte[] inputBytes = cfc;
				int inputLength;
				if (inputBytes != null)
				{
					inputLength = ((System.Array) inputBytes).Length;
				}
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
			{
				noInput = false;
			}
			if (noInput)
			{
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			// Raises an error when y(cfb) is false and cfd is also set, so both sources cannot be
			// given together.
			if (sbx200jo.y(cfb) ? false : !(cfd == null))
			{
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			// When y(cfb) is false, cfb is used as a path and must name an existing file.
			if (sbx200jo.y(cfb) ? false : !System.IO.File.Exists(cfb))
			{
				sbx200jo.b(24117249, "The input file does not exist");
			}
			// Applies the same either-or rule to cfx and cfy, the output pair.
			if (sbx200jo.y(cfx) ? false : !(cfy == null))
			{
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			SBOffice.TElOfficeCustomSignatureHandler handler;
			sbx200kz verifier;
			SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryHandler;
			SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
			SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
			// updated records whether UpdateSignature ran. cw is called before the try, so once it
			// has returned, l always receives this flag in the finally block, even when a later
			// step throws.
			bool updated = false;
			signer.cw();
			try
			{
				// Rejects an index below 0 or at or above cez.SignatureHandlerCount. With 2
				// handlers, 0 and 1 pass while -1 and 2 fail. l(false) still runs afterwards.
				if (signatureIndex >= 0 ? signatureIndex >= cez.SignatureHandlerCount : true)
				{
					sbx200jo.x("Failed to load signature data");
				}
				// The verifier exists only for this call. It gets the TLS and timestamp callbacks
				// and is passed to xadesHelper.a before any work. The inner finally hands it to
				// sbx200jo.a whether or not a step fails.
				verifier = new sbx200kz();
				try
				{
					((sbx200k2) verifier).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
					verifier.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
					xadesHelper.a((sbx200kx) verifier);
					// Binds the verifier to the selected handler's XAdESProcessor. The three
					// handler types are tested in order, and any other type stops with the
					// Unsupported signature type error.
					handler = cez[signatureIndex];
					if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
					{
						openXmlHandler = (SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) handler;
						verifier.a((SBXMLAdESIntf.TElXAdESVerifier) (object) openXmlHandler.XAdESProcessor);
					}
					else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
					{
						binaryHandler = (SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) handler;
						verifier.a((SBXMLAdESIntf.TElXAdESVerifier) (object) binaryHandler.XAdESProcessor);
					}
					else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
					{
						openOfficeHandler = (SBOfficeSecurity.TElOpenOfficeSignatureHandler) handler;
						verifier.a((SBXMLAdESIntf.TElXAdESVerifier) (object) openOfficeHandler.XAdESProcessor);
					}
					else
					{
						sbx200jo.x("Unsupported signature type");
					}
					// A processor without XAdESEnabled stops the call with an error before the
					// signature can change.
					if (! verifier.XAdESEnabled)
					{
						sbx200jo.b(1048579, "The signature is not a XAdES signature");
					}
					verifier.a(timestampType, signer.TimestampServer);
					// xadesHelper.b receives the verifier right after its work and before any
					// rewrite takes place.
					xadesHelper.b((sbx200kx) verifier);
					// The same three-way type test selects which UpdateSignature to call. The
					// rewrite happens only when SignatureUpdated is set; otherwise updated stays
					// false.
					if (verifier.SignatureUpdated)
					{
						if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
						{
							openXmlHandler = (SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) handler;
							openXmlHandler.UpdateSignature();
						}
						else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
						{
							binaryHandler = (SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) handler;
							binaryHandler.UpdateSignature();
						}
						else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
						{
							openOfficeHandler = (SBOfficeSecurity.TElOpenOfficeSignatureHandler) handler;
							openOfficeHandler.UpdateSignature();
						}
						updated = true;
					}
				}
				finally
				{
					object verifierObject = verifier;
					sbx200jo.a(ref verifierObject);
					verifier = (sbx200kz) verifierObject;
				}
			}
			finally
			{
				// Runs on success and failure alike, and receives true only after UpdateSignature
				// has completed.
				signer.l(updated);
			}
		}
		/// <summary>
		/// Follows the same input checks, index check, verifier setup and rewrite as Timestamp.
		/// Only the verifier call differs.
		/// </summary>
		[sbx200jg("Upgrade")]
		public void Upgrade(int toForm)
		{
			OfficeSigner signer = this;
			bool noInput;
			if (! sbx200jo.y(cfb) ? false : cfd == null)
			{
				byte[] inputBytes = cfc;
				int inputLength;
				if (inputBytes != null)
				{
					inputLength = ((System.Array) inputBytes).Length;
				}
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
			{
				noInput = false;
			}
			if (noInput)
			{
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (sbx200jo.y(cfb) ? false : !(cfd == null))
			{
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (sbx200jo.y(cfb) ? false : !System.IO.File.Exists(cfb))
			{
				sbx200jo.b(24117249, "The input file does not exist");
			}
			if (sbx200jo.y(cfx) ? false : !(cfy == null))
			{
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			SBOffice.TElOfficeCustomSignatureHandler handler;
			sbx200kz verifier;
			SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryHandler;
			SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
			SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
			bool updated = false;
			signer.cw();
			try
			{
				// Same bounds rule as in Timestamp: the index must be at least 0 and below
				// cez.SignatureHandlerCount.
				if (signatureIndex >= 0 ? signatureIndex >= cez.SignatureHandlerCount : true)
				{
					sbx200jo.x("Failed to load signature data");
				}
				verifier = new sbx200kz();
				try
				{
					((sbx200k2) verifier).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
					verifier.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
					xadesHelper.a((sbx200kx) verifier);
					handler = cez[signatureIndex];
					if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
					{
						openXmlHandler = (SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) handler;
						verifier.a((SBXMLAdESIntf.TElXAdESVerifier) (object) openXmlHandler.XAdESProcessor);
					}
					else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
					{
						binaryHandler = (SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) handler;
						verifier.a((SBXMLAdESIntf.TElXAdESVerifier) (object) binaryHandler.XAdESProcessor);
					}
					else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
					{
						openOfficeHandler = (SBOfficeSecurity.TElOpenOfficeSignatureHandler) handler;
						verifier.a((SBXMLAdESIntf.TElXAdESVerifier) (object) openOfficeHandler.XAdESProcessor);
					}
					else
					{
						sbx200jo.x("Unsupported signature type");
					}
					if (! verifier.XAdESEnabled)
					{
						sbx200jo.b(1048579, "The signature is not a XAdES signature");
					}
					// toForm is passed as given, along with TimestampServer and the helper's
					// RefsTimestampTypeNative. This class does not check toForm against
					// XAdESFormEnum.
					verifier.a(toForm, signer.TimestampServer, xadesHelper.RefsTimestampTypeNative);
					xadesHelper.b((sbx200kx) verifier);
					if (verifier.SignatureUpdated)
					{
						if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
						{
							openXmlHandler = (SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) handler;
							openXmlHandler.UpdateSignature();
						}
						else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
						{
							binaryHandler = (SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) handler;
							binaryHandler.UpdateSignature();
						}
						else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
						{
							openOfficeHandler = (SBOfficeSecurity.TElOpenOfficeSignatureHandler) handler;
							openOfficeHandler.UpdateSignature();
						}
						updated = true;
					}
				}
				finally
				{
					object verifierObject = verifier;
					sbx200jo.a(ref verifierObject);
					verifier = (sbx200kz) verifierObject;
				}
			}
			finally
			{
				// As in Timestamp, l is told whether a rewrite happened, even when an earlier step
				// threw.
				signer.l(updated);
			}
		}
		/// <summary>
		/// The public properties from here to TLSServerChain each call the matching Get or Set
		/// method and add no checks of their own.
		/// </summary>
		public int SignatureIndex
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSignatureIndex();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetSignatureIndex(value);
			}
		}
		public bool EnableXAdES
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetEnableXAdES();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetEnableXAdES(value);
			}
		}
		[sbx200jl("XAdESVersionEnum")]
		public int XAdESVersion
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetXAdESVersion();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetXAdESVersion(value);
			}
		}
		[sbx200jl("XAdESFormEnum")]
		public int XAdESForm
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetXAdESForm();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetXAdESForm(value);
			}
		}
		public string ClaimedSigningTime
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetClaimedSigningTime();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetClaimedSigningTime(value);
			}
		}
		public string TimestampServer
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetTimestampServer();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetTimestampServer(value);
			}
		}
		public bool OfflineMode
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetOfflineMode();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetOfflineMode(value);
			}
		}
		public bool IgnoreChainValidationErrors
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetIgnoreChainValidationErrors();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetIgnoreChainValidationErrors(value);
			}
		}
		[sbx200jl("RevocationCheckOption")]
		public int RevocationCheck
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetRevocationCheck();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetRevocationCheck(value);
			}
		}
		public sbx200u TrustedCertificates
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetTrustedCertificates();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetTrustedCertificates(value);
			}
		}
		public sbx200u KnownCertificates
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetKnownCertificates();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetKnownCertificates(value);
			}
		}
		public sbx200u BlockedCertificates
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetBlockedCertificates();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetBlockedCertificates(value);
			}
		}
		public sbx200ac KnownCRLs
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetKnownCRLs();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetKnownCRLs(value);
			}
		}
		public sbx200ad KnownOCSPs
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetKnownOCSPs();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetKnownOCSPs(value);
			}
		}
		/// <summary>
		/// Getter only. The attribute names ChainValidity as the value set this integer belongs to.
		/// </summary>
		[sbx200jl("ChainValidity")]
		public int ChainValidationResult
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetChainValidationResult();
			}
		}
		public int ChainValidationDetails
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetChainValidationDetails();
			}
		}
		public string ValidationLog
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetValidationLog();
			}
		}
		public string Profile
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetProfile();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetProfile(value);
			}
		}
		public sbx200ae Proxy
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetProxy();
			}
		}
		public sbx200af SocketSettings
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetSocketSettings();
			}
		}
		public sbx200ag TLSSettings
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetTLSSettings();
			}
		}
		public sbx200u TLSClientChain
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetTLSClientChain();
			}
			set
			{
				OfficeSigner signer = this;
				signer.SetTLSClientChain(value);
			}
		}
		public sbx200u TLSServerChain
		{
			get
			{
				OfficeSigner signer = this;
				return signer.GetTLSServerChain();
			}
		}
		/// <summary>
		/// Each accessor combines into or removes from its stored delegate field with
		/// Delegate.Combine or Delegate.Remove. Removing a handler that was never added leaves the
		/// list unchanged.
		/// </summary>
		[sbx200jj("StoreCertificate")]
		public event sbx200kt OnStoreCertificate
		{
			add
			{
				storeCertificateHandler = (sbx200kt) Delegate.Combine(storeCertificateHandler, value);
			}
			remove
			{
				storeCertificateHandler = (sbx200kt) Delegate.Remove(storeCertificateHandler, value);
			}
		}
		[sbx200jj("StoreCRL")]
		public event sbx200ku OnStoreCRL
		{
			add
			{
				storeCRLHandler = (sbx200ku) Delegate.Combine(storeCRLHandler, value);
			}
			remove
			{
				storeCRLHandler = (sbx200ku) Delegate.Remove(storeCRLHandler, value);
			}
		}
		[sbx200jj("StoreOCSPResponse")]
		public event sbx200kv OnStoreOCSPResponse
		{
			add
			{
				storeOCSPResponseHandler = (sbx200kv) Delegate.Combine(storeOCSPResponseHandler, value);
			}
			remove
			{
				storeOCSPResponseHandler = (sbx200kv) Delegate.Remove(storeOCSPResponseHandler, value);
			}
		}
		/// <summary>
		/// Returns the shared ClassInfo instance rather than creating a new one.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return OfficeSigner.ClassInfo.Instance;
		}
		/// <summary>
		/// Describes OfficeSigner to the base framework: ce returns its type, and cf builds a new
		/// instance from the same two arguments the public constructor takes. The static
		/// constructor creates Instance once, and the protected constructor keeps outside code from
		/// making more.
		/// </summary>
		public class ClassInfo : sbx200ds.nq
		{
			public static readonly OfficeSigner.ClassInfo Instance;
			protected ClassInfo()
			{
			}
			static ClassInfo()
			{
				Instance = new OfficeSigner.ClassInfo();
			}
			public override Type ce()
			{
				return typeof(OfficeSigner);
			}
			public override object cf(object A_0, object A_1)
			{
				return new OfficeSigner(A_0, A_1);
			}
		}
	}
}
