/*
 * Holds the data that X.509 certificate validation stores and reuses.
 * TElX509CertificateValidationResult copies a validator's settings and records an outcome
 * (validity, reason bits, time). TElX509CachedCertificate keeps a list of these results, at most
 * one per distinct settings combination when filled through AddValidationResult, and answers
 * lookups by time window and by the first entry's outcome. TElX509ChainEntryValidationResultList
 * collects per-certificate chain results and can skip exact duplicates. TElCTLItem pairs a hash
 * with a property set from which two values are pulled by OID. Each container frees the objects it
 * owns when destroyed.
 */
#region Using directives
using System;
using SBUtils;

using SBConstants;
using SBX509;
using SBRDN;
using SBTypes;
#endregion

namespace SBCertValidator
{

	/// <summary>
	/// One validation outcome together with the validator settings in force when it was produced.
	/// Two results count as the same cache key when all settings match, whatever their outcomes.
	/// </summary>
	public class TElX509CertificateValidationResult : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Outcome fields. The constructor leaves them at their defaults, so the caller sets them
		/// after validating.
		/// </summary>
		protected internal System.DateTime FLastValidatedTime;
		protected internal SBX509.TSBCertificateValidity FValidity;
		protected internal int FReason;

		/// <summary>
		/// Snapshot of the validator's settings. EqualParams compares these fields, and only these.
		/// </summary>
		protected internal bool FIgnoreSystemTrust;
		protected internal bool FUseSystemStorages;
		protected internal int FSystemStoreFlags;
		protected internal bool FCheckCRL;
		protected internal bool FCheckOCSP;
		protected internal bool FCheckValidityPeriodForTrusted;
		protected internal bool FIgnoreCAKeyUsage;
		protected internal bool FIgnoreRevocationKeyUsage;
		protected internal bool FIgnoreSSLKeyUsage;
		protected internal bool FIgnoreBadOCSPChains;
		protected internal bool FIgnoreCRLIssuerKeyID;
		protected internal bool FIgnoreCertIssuerKeyID;
		protected internal bool FIgnoreCABasicConstraints;
		protected internal bool FIgnoreCANameConstraints;
		protected internal bool FIgnoreOCSPNoCheckExtension;
		protected internal bool FMandatoryCRLCheck;
		protected internal bool FMandatoryOCSPCheck;
		protected internal bool FMandatoryRevocationCheck;
		protected internal bool FValidateInvalidCertificates;
		protected internal bool FForceCompleteChainValidationForTrusted;
		protected internal bool FForceRevocationCheckForRoot;
		protected internal bool FOfflineMode;
		protected internal int FRevocationMomentGracePeriod;
		protected internal bool FImplicitlyTrustSelfSignedCertificates;
		protected internal bool FPromoteLongOCSPResponses;
		protected internal TSBX509RevocationCheckPreference FRevocationCheckPreference;
		protected internal bool FLookupCRLByNameIfDPNotPresent;
		protected internal bool FSkipSubjectNameIfAltNameExists;

		/// <summary>
		/// Copies each setting from Validator at construction time. Later changes to the validator
		/// do not reach this object. Validator must be non-null.
		/// </summary>
		public TElX509CertificateValidationResult(TElX509CertificateValidator Validator)
		{
			FIgnoreSystemTrust = Validator.IgnoreSystemTrust;
			FUseSystemStorages = Validator.UseSystemStorages;
			FSystemStoreFlags = Validator.SystemStoreFlags;
			FCheckCRL = Validator.CheckCRL;
			FCheckOCSP = Validator.CheckOCSP;
			FCheckValidityPeriodForTrusted = Validator.CheckValidityPeriodForTrusted;
			FIgnoreCAKeyUsage = Validator.IgnoreCAKeyUsage;
			FIgnoreRevocationKeyUsage = Validator.IgnoreRevocationKeyUsage;
			FIgnoreSSLKeyUsage = Validator.IgnoreSSLKeyUsage;
			FIgnoreBadOCSPChains = Validator.IgnoreBadOCSPChains;
			FIgnoreCRLIssuerKeyID = Validator.IgnoreCRLIssuerKeyID;
			FIgnoreCertIssuerKeyID = Validator.IgnoreCertIssuerKeyID;
			FIgnoreCABasicConstraints = Validator.IgnoreCABasicConstraints;
			FIgnoreCANameConstraints = Validator.IgnoreCANameConstraints;
			FIgnoreOCSPNoCheckExtension = Validator.IgnoreOCSPNoCheckExtension;
			FMandatoryCRLCheck = Validator.MandatoryCRLCheck;
			FMandatoryOCSPCheck = Validator.MandatoryOCSPCheck;
			FMandatoryRevocationCheck = Validator.MandatoryRevocationCheck;
			FValidateInvalidCertificates = Validator.ValidateInvalidCertificates;
			FForceCompleteChainValidationForTrusted = Validator.ForceCompleteChainValidationForTrusted;
			FForceRevocationCheckForRoot = Validator.ForceRevocationCheckForRoot;
			FOfflineMode = Validator.OfflineMode;
			FRevocationMomentGracePeriod = Validator.RevocationMomentGracePeriod;
			FImplicitlyTrustSelfSignedCertificates = Validator.ImplicitlyTrustSelfSignedCertificates;
			FPromoteLongOCSPResponses = Validator.PromoteLongOCSPResponses;
			FRevocationCheckPreference = Validator.RevocationCheckPreference;
			FLookupCRLByNameIfDPNotPresent = Validator.LookupCRLByNameIfDPNotPresent;
			FSkipSubjectNameIfAltNameExists = Validator.SkipSubjectNameIfAltNameExists;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Compares every settings field with Value's matching property. LastValidatedTime,
		/// Validity and Reason are left out, so results from different runs with the same settings
		/// compare equal. Value must be non-null, since its properties are read directly.
		/// </summary>
		public bool EqualParams(TElX509CertificateValidationResult Value)
		{
			bool result = FIgnoreSystemTrust == Value.IgnoreSystemTrust && FUseSystemStorages == Value.UseSystemStorages && FSystemStoreFlags == Value.SystemStoreFlags && FCheckCRL == Value.CheckCRL && FCheckOCSP == Value.CheckOCSP && FCheckValidityPeriodForTrusted == Value.CheckValidityPeriodForTrusted && FIgnoreCAKeyUsage == Value.IgnoreCAKeyUsage && FIgnoreRevocationKeyUsage == Value.IgnoreRevocationKeyUsage && FIgnoreSSLKeyUsage == Value.IgnoreSSLKeyUsage && FIgnoreBadOCSPChains == Value.IgnoreBadOCSPChains && FIgnoreCRLIssuerKeyID == Value.IgnoreCRLIssuerKeyID && FIgnoreCertIssuerKeyID == Value.IgnoreCertIssuerKeyID && FIgnoreCABasicConstraints == Value.IgnoreCABasicConstraints && FIgnoreCANameConstraints == Value.IgnoreCANameConstraints && FIgnoreOCSPNoCheckExtension == Value.IgnoreOCSPNoCheckExtension && FMandatoryCRLCheck == Value.MandatoryCRLCheck && FMandatoryOCSPCheck == Value.MandatoryOCSPCheck && FMandatoryRevocationCheck == Value.MandatoryRevocationCheck && FValidateInvalidCertificates == Value.ValidateInvalidCertificates && FForceCompleteChainValidationForTrusted == Value.ForceCompleteChainValidationForTrusted && FForceRevocationCheckForRoot == Value.ForceRevocationCheckForRoot && FOfflineMode == Value.OfflineMode && FRevocationMomentGracePeriod == Value.RevocationMomentGracePeriod && FImplicitlyTrustSelfSignedCertificates == Value.ImplicitlyTrustSelfSignedCertificates && FPromoteLongOCSPResponses == Value.PromoteLongOCSPResponses && FRevocationCheckPreference == Value.RevocationCheckPreference && FLookupCRLByNameIfDPNotPresent == Value.LookupCRLByNameIfDPNotPresent && FSkipSubjectNameIfAltNameExists == Value.SkipSubjectNameIfAltNameExists;
			return result;
		}

		//
		// Properties
		//

		public System.DateTime LastValidatedTime
		
{ get { return FLastValidatedTime; } set { FLastValidatedTime = value; } }

		public SBX509.TSBCertificateValidity Validity
		
{ get { return FValidity; } set { FValidity = value; } }

		public int Reason
		
{ get { return FReason; } set { FReason = value; } }

		public bool IgnoreSystemTrust
		
{ get { return FIgnoreSystemTrust; } set { FIgnoreSystemTrust = value; } }

		public bool UseSystemStorages
		
{ get { return FUseSystemStorages; } set { FUseSystemStorages = value; } }

		public int SystemStoreFlags
		
{ get { return FSystemStoreFlags; } set { FSystemStoreFlags = value; } }

		public bool CheckCRL
		
{ get { return FCheckCRL; } set { FCheckCRL = value; } }

		public bool CheckOCSP
		
{ get { return FCheckOCSP; } set { FCheckOCSP = value; } }

		public bool CheckValidityPeriodForTrusted
		
{ get { return FCheckValidityPeriodForTrusted; } set { FCheckValidityPeriodForTrusted = value; } }

		public bool IgnoreCAKeyUsage
		
{ get { return FIgnoreCAKeyUsage; } set { FIgnoreCAKeyUsage = value; } }

		public bool IgnoreRevocationKeyUsage
		
{ get { return FIgnoreRevocationKeyUsage; } set { FIgnoreRevocationKeyUsage = value; } }

		public bool IgnoreSSLKeyUsage
		
{ get { return FIgnoreSSLKeyUsage; } set { FIgnoreSSLKeyUsage = value; } }

		public bool IgnoreBadOCSPChains
		
{ get { return FIgnoreBadOCSPChains; } set { FIgnoreBadOCSPChains = value; } }

		public bool IgnoreCRLIssuerKeyID
		
{ get { return FIgnoreCRLIssuerKeyID; } set { FIgnoreCRLIssuerKeyID = value; } }

		public bool IgnoreCertIssuerKeyID
		
{ get { return FIgnoreCertIssuerKeyID; } set { FIgnoreCertIssuerKeyID = value; } }

		public bool IgnoreCABasicConstraints
		
{ get { return FIgnoreCABasicConstraints; } set { FIgnoreCABasicConstraints = value; } }

		public bool IgnoreCANameConstraints
		
{ get { return FIgnoreCANameConstraints; } set { FIgnoreCANameConstraints = value; } }

		public bool IgnoreOCSPNoCheckExtension
		
{ get { return FIgnoreOCSPNoCheckExtension; } set { FIgnoreOCSPNoCheckExtension = value; } }

		public bool MandatoryCRLCheck
		
{ get { return FMandatoryCRLCheck; } set { FMandatoryCRLCheck = value; } }

		public bool MandatoryOCSPCheck
		
{ get { return FMandatoryOCSPCheck; } set { FMandatoryOCSPCheck = value; } }

		public bool MandatoryRevocationCheck
		
{ get { return FMandatoryRevocationCheck; } set { FMandatoryRevocationCheck = value; } }

		public bool ValidateInvalidCertificates
		
{ get { return FValidateInvalidCertificates; } set { FValidateInvalidCertificates = value; } }

		public bool ForceCompleteChainValidationForTrusted
		
{ get { return FForceCompleteChainValidationForTrusted; } set { FForceCompleteChainValidationForTrusted = value; } }

		public bool ForceRevocationCheckForRoot
		
{ get { return FForceRevocationCheckForRoot; } set { FForceRevocationCheckForRoot = value; } }

		public bool OfflineMode
		
{ get { return FOfflineMode; } set { FOfflineMode = value; } }

		public int RevocationMomentGracePeriod
		
{ get { return FRevocationMomentGracePeriod; } set { FRevocationMomentGracePeriod = value; } }

		public bool ImplicitlyTrustSelfSignedCertificates
		
{ get { return FImplicitlyTrustSelfSignedCertificates; } set { FImplicitlyTrustSelfSignedCertificates = value; } }

		public bool PromoteLongOCSPResponses
		
{ get { return FPromoteLongOCSPResponses; } set { FPromoteLongOCSPResponses = value; } }

		public TSBX509RevocationCheckPreference RevocationCheckPreference
		
{ get { return FRevocationCheckPreference; } set { FRevocationCheckPreference = value; } }

		public bool LookupCRLByNameIfDPNotPresent
		
{ get { return FLookupCRLByNameIfDPNotPresent; } set { FLookupCRLByNameIfDPNotPresent = value; } }

		public bool SkipSubjectNameIfAltNameExists
		
{ get { return FSkipSubjectNameIfAltNameExists; } set { FSkipSubjectNameIfAltNameExists = value; } }
	}

	/// <summary>
	/// A certificate that also carries cached validation results, so repeated checks under the same
	/// settings can reuse an earlier outcome.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(false)]
	internal class TElX509CachedCertificate : TElX509Certificate
	{
		/// <summary>
		/// Owned list of TElX509CertificateValidationResult objects. Destroy and
		/// RemoveValidationResult free the entries it holds.
		/// </summary>
		protected internal SBLists.ArrayList FValidationResults;

		protected internal int GetValidationResultCount()
		{
			int result = FValidationResults.Count;
			return result;
		}

		/// <summary>
		/// Returns null for an index outside 0..Count-1 instead of failing. The indexer and the
		/// lookup methods below all read through this.
		/// </summary>
		protected internal TElX509CertificateValidationResult GetValidationResult(int Index)
		{
			TElX509CertificateValidationResult result;
			if (Index >= 0 && Index < FValidationResults.Count)
				result = FValidationResults[Index] as TElX509CertificateValidationResult;
			else
				result = null;
			return result;
		}

		public TElX509CachedCertificate(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
			FValidationResults = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			TElX509CertificateValidationResult Val;
			int i;
			int stop;
			object tmpObj;

			// Each stored result is freed before the list itself, because the list owns them.
			stop = FValidationResults.Count - 1;
			for (i = 0; i <= stop; ++i)
			{
				Val = FValidationResults[i] as TElX509CertificateValidationResult;
				tmpObj = Val;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				Val = (TElX509CertificateValidationResult)tmpObj;
			}
			tmpObj = FValidationResults;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FValidationResults = (SBLists.ArrayList)tmpObj;
			base.Destroy();
		}

		/// <summary>
		/// Stores a result, merging by settings. If an existing entry has equal parameters, its
		/// Validity, Reason and LastValidatedTime are overwritten from Res and -1 is returned; Res
		/// is then not stored in the list. Otherwise Res is appended, the list takes ownership, and
		/// its new index is returned.
		/// </summary>
		public int AddValidationResult(TElX509CertificateValidationResult Res)
		{
			int i;
			int stop;
			int result = -1;
			stop = FValidationResults.Count - 1;
			for (i = 0; i <= stop; ++i)
			{
				// Res.EqualParams is called with each stored entry as the argument, so Res must be
				// non-null.
				if (Res.EqualParams(FValidationResults[i] as TElX509CertificateValidationResult))
				{
					this[i].Validity = Res.Validity;
					this[i].Reason = Res.Reason;
					this[i].LastValidatedTime = Res.LastValidatedTime;
					return result;
				}
			}
			result = FValidationResults.Add(Res);
			return result;
		}

		/// <summary>
		/// Takes the entry out of the list before freeing it, so the list never holds a freed
		/// object. An out-of-range index does nothing.
		/// </summary>
		public void RemoveValidationResult(int Index)
		{
			TElX509CertificateValidationResult Val;
			object tmpObj;

			if (Index >= 0 && Index < FValidationResults.Count)
			{
				Val = FValidationResults[Index] as TElX509CertificateValidationResult;
				FValidationResults.RemoveAt(Index);
				tmpObj = Val;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				Val = (TElX509CertificateValidationResult)tmpObj;
			}
		}

		/// <summary>
		/// Returns the first cached result whose validation time window contains ValidityMoment, or
		/// null. The lookup ignores settings; it matches only on time.
		/// </summary>
		public TElX509CertificateValidationResult FindResultByValidityMoment(System.DateTime ValidityMoment, int CacheValidityTime)
		{
			int i;
			int stop;
			TElX509CertificateValidationResult result = null;
			stop = FValidationResults.Count - 1;
			for (i = 0; i <= stop; ++i)
			{
				// Window is [LastValidatedTime, LastValidatedTime + CacheValidityTime ms). For
				// example, validated at 10:00:00 with CacheValidityTime 60000: a moment of
				// 10:00:30 matches, while 10:01:00 and 09:59:59 do not. Entries with an empty time
				// never match.
				if (!SBUtils.__Global.IsEmptyDateTime(this[i].LastValidatedTime) && SBUtils.__Global.DateTimeCompare(ValidityMoment, this[i].LastValidatedTime) >= 0 && SBUtils.__Global.DateTimeCompare(ValidityMoment, SBUtils.__Global.DateTimeAddMillis(this[i].LastValidatedTime, CacheValidityTime)) < 0)
				{
					result = this[i];
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Looks only at the first cached result. It is true when that result is cvInvalid, has
		/// reason bit 2 set, and was recorded strictly before ValidityMoment. There must be at
		/// least one entry, because this[0] is null on an empty list.
		/// </summary>
		public bool IsRevoked(System.DateTime ValidityMoment)
		{
			bool result = this[0].Validity == SBX509.TSBCertificateValidity.cvInvalid && SBUtils.__Global.DateTimeCompare(this[0].LastValidatedTime, ValidityMoment) < 0 && (this[0].Reason & 2) != 0;
			return result;
		}

		/// <summary>
		/// True only when exactly one result is cached, and that result is cvInvalid with reason
		/// bit 1 set. With zero or several results it returns false.
		/// </summary>
		public bool IsPermanentlyInvalid()
		{
			bool result = ValidationResultCount == 1 && this[0].Validity == SBX509.TSBCertificateValidity.cvInvalid && (this[0].Reason & 1) != 0;
			return result;
		}

		/// <summary>
		/// Read-only access through GetValidationResult, so an out-of-range index yields null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ValidationResults")]
		public TElX509CertificateValidationResult this[int Index] 
{ get { return GetValidationResult(Index); } }

		public int ValidationResultCount 
{ get { return GetValidationResultCount(); } }

		/// <summary>
		/// Returns the shared MetaClass singleton, letting generic code create and identify this
		/// subclass through its metaclass.
		/// </summary>
		public override TElX509Certificate.MetaClass GetMetaClass()
		{
			return TElX509CachedCertificate.MetaClass.Instance;
		}

		/// <summary>
		/// Metaclass for TElX509CachedCertificate. The static constructor creates the single
		/// Instance, and the protected constructor keeps other code from making more.
		/// </summary>
		public new class MetaClass : SBX509.TElX509Certificate.MetaClass
		{

			public static readonly TElX509CachedCertificate.MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElX509CachedCertificate.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElX509CachedCertificate);
			}

			/// <summary>
			/// Factory that lets metaclass-driven code construct a cached certificate with the
			/// given owner.
			/// </summary>
			public object @new(SBBaseClasses.TSBComponentBase AOwner)
			{
				return new TElX509CachedCertificate(AOwner);
			}
		}
	}

	/// <summary>
	/// Pairs a CA certificate with a trusted flag. It stores only the reference and does not free
	/// the certificate.
	/// </summary>
	public class TElX509CACertificateListEntry : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElX509Certificate FCertificate;
		protected internal bool FTrusted;

		public TElX509CACertificateListEntry(TElX509Certificate Certificate, bool Trusted)
		{
			FCertificate = Certificate;
			FTrusted = Trusted;
		}

		//
		// Properties
		//

		public TElX509Certificate Certificate 
{ get { return FCertificate; } }

		public bool Trusted 
{ get { return FTrusted; } }
	}

	/// <summary>
	/// Owned list of TElX509ChainEntryValidationResult objects. Remove, Clear and Destroy dispose
	/// the entries they drop.
	/// </summary>
	public class TElX509ChainEntryValidationResultList : SBBaseClasses.TSBDisposableBase
	{
		protected SBLists.ArrayList FList;

		/// <summary>
		/// No range check is made here; the index goes straight to the underlying list.
		/// </summary>
		protected TElX509ChainEntryValidationResult GetValidationResult(int Index)
		{
			TElX509ChainEntryValidationResult result = FList[Index] as TElX509ChainEntryValidationResult;
			return result;
		}

		protected int GetCount()
		{
			int result = FList.Count;
			return result;
		}

		public TElX509ChainEntryValidationResultList() : base()
		{
			FList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Clear runs first so each entry is disposed before the list holding them is freed.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object tmpObj_ = FList;
			SBUtils.__Global.FreeAndNil(ref tmpObj_);
			FList = (SBLists.ArrayList)tmpObj_;
			base.Destroy();
		}

		/// <summary>
		/// Returns the index of the result for this certificate. With CheckPresence, an existing
		/// entry is reused only if certificate (by SameCertificate), Validity, Reason, DoContinue
		/// and Trusted all match. For example, the same certificate with a different Reason still
		/// appends a new entry. Without CheckPresence every call appends.
		/// </summary>
		public int Add(SBX509.TElX509Certificate Certificate, SBX509.TSBCertificateValidity Validity, int Reason, bool Trusted, bool DoContinue, bool CheckPresence)
		{
			int i;
			int stop;
			int result;
			result = -1;
			if (CheckPresence)
			{
				stop = Count - 1;
				for (i = 0; i <= stop; ++i)
				{
					// Entries whose Certificate is null are skipped, so they never count as
					// duplicates.
					if (this[i].Certificate != null && this[i].Certificate.SameCertificate(Certificate) && this[i].Validity == Validity && this[i].Reason == Reason && this[i].DoContinue == DoContinue && this[i].Trusted == Trusted)
					{
						result = i;
						break;
					}
				}
			}
			if (result == -1)
				result = FList.Add(new TElX509ChainEntryValidationResult(Certificate, Validity, Reason, Trusted, DoContinue));
			return result;
		}

		/// <summary>
		/// Disposes the entry before removing it from the list. Index must be in range.
		/// </summary>
		public void Remove(int Index)
		{
			(FList[Index] as TElX509ChainEntryValidationResult).Dispose();
			FList.RemoveAt(Index);
		}

		/// <summary>
		/// Disposes every entry, then empties the list, so the list never keeps references to
		/// disposed objects.
		/// </summary>
		public void Clear()
		{
			int i;
			int stop;

			stop = FList.Count - 1;
			for (i = 0; i <= stop; ++i)
				(FList[i] as TElX509ChainEntryValidationResult).Dispose();
			FList.Clear();
		}

		//
		// Properties
		//

		[System.Runtime.CompilerServices.IndexerName("ValidationResults")]
		public TElX509ChainEntryValidationResult this[int Index] 
{ get { return GetValidationResult(Index); } }

		public int Count 
{ get { return GetCount(); } }
	}

	/// <summary>
	/// Result of validating one certificate in a chain, plus an owned ValidationStack list.
	/// DoContinue records whether chain processing was to go on after this entry.
	/// </summary>
	public class TElX509ChainEntryValidationResult : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElX509Certificate FCertificate;
		protected internal SBX509.TSBCertificateValidity FValidity;
		protected internal int FReason;
		protected internal bool FTrusted;
		protected internal bool FDoContinue;
		protected internal SBLists.ArrayList FValidationStack;

		public TElX509ChainEntryValidationResult(TElX509Certificate Certificate, SBX509.TSBCertificateValidity Validity, int Reason, bool Trusted, bool DoContinue)
		{
			FCertificate = Certificate;
			FValidity = Validity;
			FReason = Reason;
			FTrusted = Trusted;
			FDoContinue = DoContinue;
			FValidationStack = new SBLists.ArrayList();
		}

		/// <summary>
		/// Frees only the ValidationStack list; the certificate reference is not freed here.
		/// </summary>
		public override void Destroy()
		{
			object tmpObj_ = FValidationStack;
			SBUtils.__Global.FreeAndNil(ref tmpObj_);
			FValidationStack = (SBLists.ArrayList)tmpObj_;
			base.Destroy();
		}

		//
		// Properties
		//

		public TElX509Certificate Certificate 
{ get { return FCertificate; } }

		public SBX509.TSBCertificateValidity Validity 
{ get { return FValidity; } }

		public int Reason 
{ get { return FReason; } }

		public bool Trusted 
{ get { return FTrusted; } }

		public bool DoContinue 
{ get { return FDoContinue; } }

		/// <summary>
		/// Exposes the owned list itself, so callers add to or read from the same instance that
		/// Destroy frees.
		/// </summary>
		public SBLists.ArrayList ValidationStack 
{ get { return FValidationStack; } }
	}

	/// <summary>
	/// One item of a certificate trust list: a hash, a property set of OID/value pairs, an optional
	/// certificate, and two values taken from the properties by ExtractKnownProps.
	/// </summary>
	public class TElCTLItem : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FHash;
		protected internal SBRDN.TElRelativeDistinguishedName FProps;
		protected internal SBX509.TElX509Certificate FCert;
		protected internal byte[] FKeyID;
		protected internal byte[] FSubjectMD5Hash;

		/// <summary>
		/// Rebuilds KeyID and SubjectMD5Hash from Props. Both are first reset to empty arrays, so a
		/// missing property leaves its field empty rather than stale. If an OID occurs more than
		/// once, the last occurrence wins. It must be called again after Props changes.
		/// </summary>
		protected internal void ExtractKnownProps()
		{
			FSubjectMD5Hash = SBUtils.__Global.EmptyArray();
			FKeyID = SBUtils.__Global.EmptyArray();
			int i;
			int stop;
			stop = FProps.Count - 1;
			for (i = 0; i <= stop; ++i)
			{
				// Only the two known OIDs are taken; any other property is ignored.
				if (SBUtils.__Global.CompareContent(FProps.get_OIDs(i), SBConstants.__Global.SB_OID_CERT_KEY_IDENTIFIER_PROP_ID))
				{
					FKeyID = FProps[i];
				}
				else if (SBUtils.__Global.CompareContent(FProps.get_OIDs(i), SBConstants.__Global.SB_OID_CERT_SUBJECT_NAME_MD5_HASH_PROP_ID))
				{
					FSubjectMD5Hash = FProps[i];
				}
			}
		}

		/// <summary>
		/// Starts with empty byte arrays, so Hash, KeyID and SubjectMD5Hash are never null before
		/// any values are set.
		/// </summary>
		public TElCTLItem() : base()
		{
			FHash = SBUtils.__Global.EmptyArray();
			FCert = null;
			FProps = new SBRDN.TElRelativeDistinguishedName();
			FSubjectMD5Hash = SBUtils.__Global.EmptyArray();
			FKeyID = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// The item owns both Props and Cert. Cert is freed only when present.
		/// </summary>
		public override void Destroy()
		{
			object tmpObj_ = FProps;
			SBUtils.__Global.FreeAndNil(ref tmpObj_);
			FProps = (SBRDN.TElRelativeDistinguishedName)tmpObj_;
			if (FCert != null)
			{
				tmpObj_ = FCert;
				SBUtils.__Global.FreeAndNil(ref tmpObj_);
				FCert = (SBX509.TElX509Certificate)tmpObj_;
			}
			base.Destroy();
		}

		//
		// Properties
		//

		public byte[] Hash
		{
			get { return FHash; }
			// Stores the given array reference as is.
			set { FHash = value; }
		}

		/// <summary>
		/// The owned property set; after editing it, call ExtractKnownProps to refresh KeyID and
		/// SubjectMD5Hash.
		/// </summary>
		public SBRDN.TElRelativeDistinguishedName Props 
{ get { return FProps; } }

		public SBX509.TElX509Certificate Cert 
{ get { return FCert; } }

		/// <summary>
		/// Value captured by the most recent ExtractKnownProps call; it is empty until then.
		/// </summary>
		public byte[] KeyID 
{ get { return FKeyID; } }

		public byte[] SubjectMD5Hash 
{ get { return FSubjectMD5Hash; } }
	}
}
