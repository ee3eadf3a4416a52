/*
 * Holds the settings for certificate-chain validation and applies them to a certificate validator.
 * Trusted, blocked and known certificates, CRLs and OCSP responses each have a public collection
 * backed by an owned storage object, plus a separate native store. a(validator) pushes the flags
 * and the native stores into a validator. cf, cg, ch and ci pair the storages with their native
 * stores, and cn empties the native stores. The last validation result and log are reset by ce,
 * ck, cl and cm give name-based access to twelve flags, and cj releases everything.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public partial class sbx200kx : sbx200s
	{
		/// <summary>
		/// Each public collection field (trustedCertificates, blockedCertificates,
		/// knownCertificates, knownCRLs, knownOCSPs) either refers to its matching ...Storage
		/// object or is null; the setters and cj keep that rule.
		/// </summary>
		protected sbx200u trustedCertificatesStorage;

		protected sbx200u trustedCertificates;

		protected sbx200u blockedCertificatesStorage;

		protected sbx200u blockedCertificates;

		protected sbx200u knownCertificatesStorage;

		protected sbx200u knownCertificates;

		protected sbx200ac knownCRLsStorage;

		protected sbx200ac knownCRLs;

		protected sbx200ad knownOCSPsStorage;

		protected sbx200ad knownOCSPs;

		/// <summary>
		/// The native stores are the ones handed to the validator in a(validator); they are
		/// separate objects from the public collections.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage nativeTrustedCertificates;

		protected SBCustomCertStorage.TElMemoryCertStorage nativeBlockedCertificates;

		protected SBCustomCertStorage.TElMemoryCertStorage nativeKnownCertificates;

		protected SBCRLStorage.TElMemoryCRLStorage nativeKnownCRLs;

		protected SBOCSPStorage.TElOCSPResponseStorage nativeKnownOCSPs;

		/// <summary>
		/// Starts at 0 and can be changed through the GracePeriod config name or property.
		/// </summary>
		protected int gracePeriod;

		/// <summary>
		/// Starts at 1 and is passed unchanged to sbx200kj.a; it has no config name in ck, cl or cm
		/// and is reachable only through RevocationCheck.
		/// </summary>
		protected int revocationCheck;

		protected bool offlineMode;

		protected bool forceCompleteChainValidation;

		protected bool tolerateMinorChainIssues;

		protected bool ignoreChainValidationErrors;

		protected bool useSystemCertificates;

		protected bool ignoreSystemTrust;

		protected bool useMsCtl;

		protected bool implicitlyTrustSelfSignedCertificates;

		protected bool ignoreOCSPNoCheckExtension;

		protected bool promoteLongOCSPResponses;

		protected bool checkValidityPeriodForTrusted;

		protected bool forceCompleteChainValidationForTrusted;

		protected bool useValidationCache;

		protected sbx200ae proxy;

		protected sbx200af socketSettings;

		protected sbx200ag tlsSettings;

		/// <summary>
		/// Built in the constructor from the same proxy, socketSettings and tlsSettings objects
		/// this class exposes.
		/// </summary>
		protected sbx200k1 certValidatorTuner;

		/// <summary>
		/// Starts at 3 and is set back to 3 by ce; chainValidationDetails likewise starts and
		/// resets at 0.
		/// </summary>
		protected int chainValidationResult;

		protected int chainValidationDetails;

		protected string validationLog;

		/// <summary>
		/// The same pattern as every collection setter below. Reassigning the current reference is
		/// ignored. A non-null value is given to the storage's c and the field then points at the
		/// storage. Null clears the storage and leaves the property returning null until a non-null
		/// value is set.
		/// </summary>
		protected void SetBlockedCertificates(sbx200u value)
		{
			if (value != blockedCertificates)
			{
				if (value != null)
				{
					blockedCertificatesStorage.c((sbx200jp)value);
					blockedCertificates = blockedCertificatesStorage;
				}
				else
				{
					blockedCertificatesStorage.Clear();
					blockedCertificates = null;
				}
			}
		}

		protected void SetKnownCertificates(sbx200u value)
		{
			if (value != knownCertificates)
			{
				if (value != null)
				{
					knownCertificatesStorage.c((sbx200jp)value);
					knownCertificates = knownCertificatesStorage;
				}
				else
				{
					knownCertificatesStorage.Clear();
					knownCertificates = null;
				}
			}
		}

		/// <summary>
		/// CRL variant of the same pattern, using knownCRLsStorage.
		/// </summary>
		protected void SetKnownCRLs(sbx200ac value)
		{
			if (value != knownCRLs)
			{
				if (value != null)
				{
					knownCRLsStorage.c((sbx200jp)value);
					knownCRLs = knownCRLsStorage;
				}
				else
				{
					knownCRLsStorage.Clear();
					knownCRLs = null;
				}
			}
		}

		/// <summary>
		/// OCSP variant of the same pattern, using knownOCSPsStorage.
		/// </summary>
		protected void SetKnownOCSPs(sbx200ad value)
		{
			if (value != knownOCSPs)
			{
				if (value != null)
				{
					knownOCSPsStorage.c((sbx200jp)value);
					knownOCSPs = knownOCSPsStorage;
				}
				else
				{
					knownOCSPsStorage.Clear();
					knownOCSPs = null;
				}
			}
		}

		protected void SetTrustedCertificates(sbx200u value)
		{
			if (value != trustedCertificates)
			{
				if (value != null)
				{
					trustedCertificatesStorage.c((sbx200jp)value);
					trustedCertificates = trustedCertificatesStorage;
				}
				else
				{
					trustedCertificatesStorage.Clear();
					trustedCertificates = null;
				}
			}
		}

		public sbx200kx()
		{
			trustedCertificatesStorage = new sbx200u();
			blockedCertificatesStorage = new sbx200u();
			knownCertificatesStorage = new sbx200u();
			knownCRLsStorage = new sbx200ac();
			knownOCSPsStorage = new sbx200ad();
			// Each public collection starts as its storage object, so the getters return non-null
			// objects before anything is assigned.
			trustedCertificates = trustedCertificatesStorage;
			blockedCertificates = blockedCertificatesStorage;
			knownCertificates = knownCertificatesStorage;
			knownCRLs = knownCRLsStorage;
			knownOCSPs = knownOCSPsStorage;
			nativeTrustedCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
			nativeBlockedCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
			nativeKnownCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
			nativeKnownCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			nativeKnownOCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
			gracePeriod = 0;
			revocationCheck = 1;
			offlineMode = false;
			forceCompleteChainValidation = true;
			tolerateMinorChainIssues = false;
			ignoreChainValidationErrors = false;
			useSystemCertificates = true;
			ignoreSystemTrust = false;
			useMsCtl = false;
			implicitlyTrustSelfSignedCertificates = false;
			ignoreOCSPNoCheckExtension = false;
			promoteLongOCSPResponses = false;
			checkValidityPeriodForTrusted = true;
			forceCompleteChainValidationForTrusted = true;
			proxy = new sbx200ae();
			socketSettings = new sbx200af();
			tlsSettings = new sbx200ag();
			// The tuner is given the same three settings objects created just above, so it works
			// with the instances the Proxy, SocketSettings and TLSSettings getters return.
			certValidatorTuner = new sbx200k1(socketSettings, proxy, tlsSettings);
			chainValidationResult = 3;
			chainValidationDetails = 0;
			validationLog = "";
			useValidationCache = true;
		}

		public override void cj()
		{
			// The tuner goes first, before the settings objects it was built with. Each object is
			// passed through sbx200jo.a by reference and the result is stored back. The public
			// collection references are nulled only after their storages have been handled.
			object obj = certValidatorTuner;
			sbx200jo.a(ref obj);
			certValidatorTuner = (sbx200k1)obj;
			obj = nativeTrustedCertificates;
			sbx200jo.a(ref obj);
			nativeTrustedCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = nativeBlockedCertificates;
			sbx200jo.a(ref obj);
			nativeBlockedCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = nativeKnownCertificates;
			sbx200jo.a(ref obj);
			nativeKnownCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = nativeKnownCRLs;
			sbx200jo.a(ref obj);
			nativeKnownCRLs = (SBCRLStorage.TElMemoryCRLStorage)obj;
			obj = nativeKnownOCSPs;
			sbx200jo.a(ref obj);
			nativeKnownOCSPs = (SBOCSPStorage.TElOCSPResponseStorage)obj;
			obj = trustedCertificatesStorage;
			sbx200jo.a(ref obj);
			trustedCertificatesStorage = (sbx200u)obj;
			obj = blockedCertificatesStorage;
			sbx200jo.a(ref obj);
			blockedCertificatesStorage = (sbx200u)obj;
			obj = knownCertificatesStorage;
			sbx200jo.a(ref obj);
			knownCertificatesStorage = (sbx200u)obj;
			obj = knownCRLsStorage;
			sbx200jo.a(ref obj);
			knownCRLsStorage = (sbx200ac)obj;
			obj = knownOCSPsStorage;
			sbx200jo.a(ref obj);
			knownOCSPsStorage = (sbx200ad)obj;
			trustedCertificates = null;
			blockedCertificates = null;
			knownCertificates = null;
			knownCRLs = null;
			knownOCSPs = null;
			obj = proxy;
			sbx200jo.a(ref obj);
			proxy = (sbx200ae)obj;
			obj = socketSettings;
			sbx200jo.a(ref obj);
			socketSettings = (sbx200af)obj;
			obj = tlsSettings;
			sbx200jo.a(ref obj);
			tlsSettings = (sbx200ag)obj;
			base.cj();
		}

		public void a(SBCertValidator.TElX509CertificateValidator validator)
		{
			// The fourth argument is tolerateMinorChainIssues OR ignoreChainValidationErrors; for
			// example, Tolerate true with Ignore false still passes true. The validator gets the
			// native stores rather than the public collections.
			sbx200kj.a(validator, revocationCheck, offlineMode, !tolerateMinorChainIssues ? ignoreChainValidationErrors : true, gracePeriod, useSystemCertificates, ignoreSystemTrust, useMsCtl, nativeTrustedCertificates, nativeKnownCertificates, nativeKnownCRLs, nativeKnownOCSPs, nativeBlockedCertificates);
			validator.ImplicitlyTrustSelfSignedCertificates = implicitlyTrustSelfSignedCertificates;
			validator.IgnoreOCSPNoCheckExtension = ignoreOCSPNoCheckExtension;
			validator.PromoteLongOCSPResponses = promoteLongOCSPResponses;
			validator.CheckValidityPeriodForTrusted = checkValidityPeriodForTrusted;
			validator.ForceCompleteChainValidationForTrusted = forceCompleteChainValidationForTrusted;
			validator.CacheValidationResults = useValidationCache;
		}

		/// <summary>
		/// Passes the client together with the same socket, proxy and TLS settings objects the
		/// tuner uses.
		/// </summary>
		public void b(SBHTTPSClient.TElHTTPSClient client)
		{
			sbx200o5.a(client, socketSettings, proxy, tlsSettings);
		}

		public virtual bool ck(string name)
		{
			// Each negated conditional folds into an OR, so the result is true exactly when the
			// name equals one of these twelve; RevocationCheck, OfflineMode and
			// IgnoreChainValidationErrors are not among them.
			return !(!(!(!(!(!(!(!(!(!(!SBStrUtils.__Global.StringEquals(name, "GracePeriod", true) ? SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidation", true) : true) ? SBStrUtils.__Global.StringEquals(name, "TolerateMinorChainIssues", true) : true) ? SBStrUtils.__Global.StringEquals(name, "UseSystemCertificates", true) : true) ? SBStrUtils.__Global.StringEquals(name, "IgnoreSystemTrust", true) : true) ? SBStrUtils.__Global.StringEquals(name, "UseMicrosoftCTL", true) : true) ? SBStrUtils.__Global.StringEquals(name, "ImplicitlyTrustSelfSignedCertificates", true) : true) ? SBStrUtils.__Global.StringEquals(name, "IgnoreOCSPNoCheckExtension", true) : true) ? SBStrUtils.__Global.StringEquals(name, "PromoteLongOCSPResponses", true) : true) ? SBStrUtils.__Global.StringEquals(name, "CheckValidityPeriodForTrusted", true) : true) ? SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidationForTrusted", true) : true) ? SBStrUtils.__Global.StringEquals(name, "UseValidationCache", true) : true;
		}

		/// <summary>
		/// Reads the twelve flags by name, with UseMicrosoftCTL mapping to UseMsCtl. An unknown
		/// name goes to sbx200jo.x with the name in the message, and result is left at its default
		/// null.
		/// </summary>
		public virtual string cl(string name)
		{
			sbx200kx thisValue = this;
			string result = default(string);
			if (SBStrUtils.__Global.StringEquals(name, "GracePeriod", true))
			{
				result = sbx200t.lj.akm.a((long)thisValue.GracePeriod);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidation", true))
			{
				result = sbx200t.lj.akm.a(thisValue.ForceCompleteChainValidation);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TolerateMinorChainIssues", true))
			{
				result = sbx200t.lj.akm.a(thisValue.TolerateMinorChainIssues);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseSystemCertificates", true))
			{
				result = sbx200t.lj.akm.a(thisValue.UseSystemCertificates);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreSystemTrust", true))
			{
				result = sbx200t.lj.akm.a(thisValue.IgnoreSystemTrust);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseMicrosoftCTL", true))
			{
				result = sbx200t.lj.akm.a(thisValue.UseMsCtl);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ImplicitlyTrustSelfSignedCertificates", true))
			{
				result = sbx200t.lj.akm.a(thisValue.ImplicitlyTrustSelfSignedCertificates);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreOCSPNoCheckExtension", true))
			{
				result = sbx200t.lj.akm.a(thisValue.IgnoreOCSPNoCheckExtension);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "PromoteLongOCSPResponses", true))
			{
				result = sbx200t.lj.akm.a(thisValue.PromoteLongOCSPResponses);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CheckValidityPeriodForTrusted", true))
			{
				result = sbx200t.lj.akm.a(thisValue.CheckValidityPeriodForTrusted);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidationForTrusted", true))
			{
				result = sbx200t.lj.akm.a(thisValue.ForceCompleteChainValidationForTrusted);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseValidationCache", true))
			{
				result = sbx200t.lj.akm.a(thisValue.UseValidationCache);
			}
			else
			{
				sbx200jo.x("Unknown config property name: " + name);
			}
			return result;
		}

		/// <summary>
		/// Each branch hands akm.a the text together with the property's current value and stores
		/// whatever comes back. Unknown names go to the same sbx200jo.x path as cl.
		/// </summary>
		public virtual void cm(string name, string value)
		{
			sbx200kx thisValue = this;
			if (SBStrUtils.__Global.StringEquals(name, "GracePeriod", true))
			{
				thisValue.GracePeriod = sbx200t.lj.akm.a(value, thisValue.GracePeriod);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidation", true))
			{
				thisValue.ForceCompleteChainValidation = sbx200t.lj.akm.a(value, thisValue.ForceCompleteChainValidation);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TolerateMinorChainIssues", true))
			{
				thisValue.TolerateMinorChainIssues = sbx200t.lj.akm.a(value, thisValue.TolerateMinorChainIssues);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseSystemCertificates", true))
			{
				thisValue.UseSystemCertificates = sbx200t.lj.akm.a(value, thisValue.UseSystemCertificates);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreSystemTrust", true))
			{
				thisValue.IgnoreSystemTrust = sbx200t.lj.akm.a(value, thisValue.IgnoreSystemTrust);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseMicrosoftCTL", true))
			{
				thisValue.UseMsCtl = sbx200t.lj.akm.a(value, thisValue.UseMsCtl);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ImplicitlyTrustSelfSignedCertificates", true))
			{
				thisValue.ImplicitlyTrustSelfSignedCertificates = sbx200t.lj.akm.a(value, thisValue.ImplicitlyTrustSelfSignedCertificates);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreOCSPNoCheckExtension", true))
			{
				thisValue.IgnoreOCSPNoCheckExtension = sbx200t.lj.akm.a(value, thisValue.IgnoreOCSPNoCheckExtension);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "PromoteLongOCSPResponses", true))
			{
				thisValue.PromoteLongOCSPResponses = sbx200t.lj.akm.a(value, thisValue.PromoteLongOCSPResponses);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CheckValidityPeriodForTrusted", true))
			{
				thisValue.CheckValidityPeriodForTrusted = sbx200t.lj.akm.a(value, thisValue.CheckValidityPeriodForTrusted);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidationForTrusted", true))
			{
				thisValue.ForceCompleteChainValidationForTrusted = sbx200t.lj.akm.a(value, thisValue.ForceCompleteChainValidationForTrusted);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseValidationCache", true))
			{
				thisValue.UseValidationCache = sbx200t.lj.akm.a(value, thisValue.UseValidationCache);
			}
			else
			{
				sbx200jo.x("Unknown config property name: " + name);
			}
		}

		/// <summary>
		/// Restores the result state to the constructor values: empty log, result 3, details 0.
		/// </summary>
		public void ce()
		{
			validationLog = "";
			chainValidationResult = 3;
			chainValidationDetails = 0;
		}

		/// <summary>
		/// Only the native stores are emptied; the public collections and their storages keep their
		/// contents.
		/// </summary>
		public virtual void cn()
		{
			nativeTrustedCertificates.Clear();
			nativeBlockedCertificates.Clear();
			nativeKnownCertificates.Clear();
			nativeKnownCRLs.Clear();
			nativeKnownOCSPs.Clear();
		}

		public void cf()
		{
			// Pairs all five storages with their native stores in turn through sbx200kk.a; cg, ch
			// and ci do the same for the known certificates, known CRLs and known OCSP responses
			// one at a time.
			sbx200kk.a(trustedCertificatesStorage, nativeTrustedCertificates, true);
			sbx200kk.a(blockedCertificatesStorage, nativeBlockedCertificates, true);
			sbx200kk.a(knownCertificatesStorage, nativeKnownCertificates, true);
			sbx200kk.a(knownCRLsStorage, nativeKnownCRLs, true);
			sbx200kk.a(knownOCSPsStorage, nativeKnownOCSPs, true);
		}

		public void cg()
		{
			sbx200kk.a(knownCertificatesStorage, nativeKnownCertificates, true);
		}

		public void ch()
		{
			sbx200kk.a(knownCRLsStorage, nativeKnownCRLs, true);
		}

		public void ci()
		{
			sbx200kk.a(knownOCSPsStorage, nativeKnownOCSPs, true);
		}

		/// <summary>
		/// Returns the same instance a(validator) passes to the validator, so changes made through
		/// it affect later validator setups.
		/// </summary>
		public SBCustomCertStorage.TElMemoryCertStorage NativeTrustedCertificates
		{
			get
			{
				return nativeTrustedCertificates;
			}
		}

		public SBCustomCertStorage.TElMemoryCertStorage NativeBlockedCertificates
		{
			get
			{
				return nativeBlockedCertificates;
			}
		}

		public SBCustomCertStorage.TElMemoryCertStorage NativeKnownCertificates
		{
			get
			{
				return nativeKnownCertificates;
			}
		}

		public SBCRLStorage.TElMemoryCRLStorage NativeKnownCRLs
		{
			get
			{
				return nativeKnownCRLs;
			}
		}

		public SBOCSPStorage.TElOCSPResponseStorage NativeKnownOCSPs
		{
			get
			{
				return nativeKnownOCSPs;
			}
		}

		public sbx200k1 CertValidatorTuner
		{
			get
			{
				return certValidatorTuner;
			}
		}

		/// <summary>
		/// Returns trustedCertificatesStorage, or null after a null assignment or after cj; the
		/// other collection getters behave the same way.
		/// </summary>
		public sbx200u TrustedCertificates
		{
			get
			{
				return trustedCertificates;
			}
			set
			{
				sbx200kx thisValue = this;
				thisValue.SetTrustedCertificates(value);
			}
		}

		public sbx200u BlockedCertificates
		{
			get
			{
				return blockedCertificates;
			}
			set
			{
				sbx200kx thisValue = this;
				thisValue.SetBlockedCertificates(value);
			}
		}

		public sbx200u KnownCertificates
		{
			get
			{
				return knownCertificates;
			}
			set
			{
				sbx200kx thisValue = this;
				thisValue.SetKnownCertificates(value);
			}
		}

		public sbx200ac KnownCRLs
		{
			get
			{
				return knownCRLs;
			}
			set
			{
				sbx200kx thisValue = this;
				thisValue.SetKnownCRLs(value);
			}
		}

		public sbx200ad KnownOCSPs
		{
			get
			{
				return knownOCSPs;
			}
			set
			{
				sbx200kx thisValue = this;
				thisValue.SetKnownOCSPs(value);
			}
		}

		public int RevocationCheck
		{
			get
			{
				return revocationCheck;
			}
			set
			{
				revocationCheck = value;
			}
		}

		public bool OfflineMode
		{
			get
			{
				return offlineMode;
			}
			set
			{
				offlineMode = value;
			}
		}

		public bool IgnoreChainValidationErrors
		{
			get
			{
				return ignoreChainValidationErrors;
			}
			set
			{
				ignoreChainValidationErrors = value;
			}
		}

		public sbx200ae Proxy
		{
			get
			{
				return proxy;
			}
		}

		public sbx200af SocketSettings
		{
			get
			{
				return socketSettings;
			}
		}

		public sbx200ag TLSSettings
		{
			get
			{
				return tlsSettings;
			}
		}

		/// <summary>
		/// The class's own result fields; sbx200k2 writes its TLS results to its connectionInfo
		/// object, not to these.
		/// </summary>
		public int ChainValidationResult
		{
			get
			{
				return chainValidationResult;
			}
			set
			{
				chainValidationResult = value;
			}
		}

		public int ChainValidationDetails
		{
			get
			{
				return chainValidationDetails;
			}
			set
			{
				chainValidationDetails = value;
			}
		}

		public string ValidationLog
		{
			get
			{
				return validationLog;
			}
			set
			{
				validationLog = value;
			}
		}

		public int GracePeriod
		{
			get
			{
				return gracePeriod;
			}
			set
			{
				gracePeriod = value;
			}
		}

		public bool ForceCompleteChainValidation
		{
			get
			{
				return forceCompleteChainValidation;
			}
			set
			{
				forceCompleteChainValidation = value;
			}
		}

		public bool TolerateMinorChainIssues
		{
			get
			{
				return tolerateMinorChainIssues;
			}
			set
			{
				tolerateMinorChainIssues = value;
			}
		}

		public bool UseSystemCertificates
		{
			get
			{
				return useSystemCertificates;
			}
			set
			{
				useSystemCertificates = value;
			}
		}

		public bool IgnoreSystemTrust
		{
			get
			{
				return ignoreSystemTrust;
			}
			set
			{
				ignoreSystemTrust = value;
			}
		}

		public bool UseMsCtl
		{
			get
			{
				return useMsCtl;
			}
			set
			{
				useMsCtl = value;
			}
		}

		public bool ImplicitlyTrustSelfSignedCertificates
		{
			get
			{
				return implicitlyTrustSelfSignedCertificates;
			}
			set
			{
				implicitlyTrustSelfSignedCertificates = value;
			}
		}

		public bool IgnoreOCSPNoCheckExtension
		{
			get
			{
				return ignoreOCSPNoCheckExtension;
			}
			set
			{
				ignoreOCSPNoCheckExtension = value;
			}
		}

		public bool PromoteLongOCSPResponses
		{
			get
			{
				return promoteLongOCSPResponses;
			}
			set
			{
				promoteLongOCSPResponses = value;
			}
		}

		public bool CheckValidityPeriodForTrusted
		{
			get
			{
				return checkValidityPeriodForTrusted;
			}
			set
			{
				checkValidityPeriodForTrusted = value;
			}
		}

		public bool ForceCompleteChainValidationForTrusted
		{
			get
			{
				return forceCompleteChainValidationForTrusted;
			}
			set
			{
				forceCompleteChainValidationForTrusted = value;
			}
		}

		public bool UseValidationCache
		{
			get
			{
				return useValidationCache;
			}
			set
			{
				useValidationCache = value;
			}
		}
	}
}
