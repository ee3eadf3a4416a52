/*
 * Looks up certificates, CRLs and signers for the validator, and decides whether a certificate is
 * trusted, blocked, within its validity period or already validated in a cache. FindCertificates
 * and FindCA search sources in a fixed priority order: caller-supplied storage, the shared
 * certificate cache, chain and cached CA certificates, user trusted storages, acquired trusted
 * certificates, system stores and known storages, each in the order that method uses. FindCA can
 * then go online through the certificate's issuer access locations and configured trust lists.
 * Both can stop early under csvsOptimistic. Shared caches are always read between BeginRead and
 * EndRead, and temporary lists and lookups are freed in finally blocks.
 */
using System;
using System.Threading;
using SBX509;
using SBX509Ext;
using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBRDN;
using SBOCSPClient;
using SBCertRetriever;
using SBAppleCertStorage;
using SBStringList;
using SBLists;

namespace SBCertValidator
{
	public partial class TElX509CertificateValidator
	{
		/// <summary>
		/// Returns true only when Cache holds a usable verdict for Certificate at ValidityMoment,
		/// and then Validity and Reason carry that verdict. A null cache or a missing entry gives
		/// false with the ref values untouched. Once a reusable result is picked, Validity and
		/// Reason are written before freshness is decided, so they can change even when false is
		/// returned.
		/// </summary>
		protected internal bool IsCertificateInInterimCache(TElCacheCertStorage Cache, TElX509Certificate Certificate, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref int Reason)
		{
			bool ret = false;
			if (Cache == null)
			{
				return ret;
			}

			Cache.BeginRead();
			try
			{
				int idx = Cache.IndexOf(Certificate);
				if (idx >= 0)
				{
					TElX509CachedCertificate cacheEntry = Cache[idx] as TElX509CachedCertificate;
					// The cache entry's own ValidFrom..ValidTo window must contain the moment,
					// both ends inclusive; otherwise nothing is reused and the ref values stay as
					// they were.
					ret = SBUtils.__Global.DateTimeCompare(cacheEntry.ValidFrom, ValidityMoment) <= 0 && SBUtils.__Global.DateTimeCompare(ValidityMoment, cacheEntry.ValidTo) <= 0;
					if (!ret)
					{
						return ret;
					}

					// A permanent failure or a revocation at this moment holds whatever the
					// current parameters are, so the first stored result is returned without the
					// freshness checks below.
					if (cacheEntry.IsPermanentlyInvalid() || cacheEntry.IsRevoked(ValidityMoment))
					{
						Validity = cacheEntry[0].Validity;
						Reason = cacheEntry[0].Reason;
						ret = true;
						return ret;
					}

					int resIdx = -1;
					// The first stored result whose validation parameters match the current
					// settings wins; later matches are ignored.
					for (int i = 0; i <= cacheEntry.ValidationResultCount - 1; i++)
					{
						if (!ValidationParametersChanged(cacheEntry[i]))
						{
							resIdx = i;
							break;
						}
					}

					if (resIdx < 0)
					{
						ret = false;
						return ret;
					}

					TElX509CertificateValidationResult result = cacheEntry[resIdx];
					Validity = result.Validity;
					Reason = result.Reason;
					// When revocation checking is on now, a result produced without any revocation
					// checking cannot stand in for it, and a result whose revocation parameters
					// differ from the current ones is rejected too.
					if ((CheckCRL || CheckOCSP) || MandatoryRevocationCheck)
					{
						if ((result.CheckCRL || result.CheckOCSP) || result.MandatoryRevocationCheck)
						{
							// After simplifying, the result counts as fresh when ValidityMoment is
							// earlier than LastValidatedTime plus FCacheValidityTime milliseconds;
							// earlier moments, including ones before LastValidatedTime, are
							// accepted. Example: validated at 10:00:00 with 60000 ms gives true up
							// to 10:00:59.999 and false from 10:01:00. An empty LastValidatedTime
							// always gives false.
							ret = !SBUtils.__Global.IsEmptyDateTime(result.LastValidatedTime) && (!(SBUtils.__Global.DateTimeCompare(ValidityMoment, result.LastValidatedTime) < 0 || SBUtils.__Global.DateTimeCompare(ValidityMoment, SBUtils.__Global.DateTimeAddMillis(result.LastValidatedTime, FCacheValidityTime)) >= 0) || SBUtils.__Global.DateTimeCompare(ValidityMoment, result.LastValidatedTime) < 0) && !RevocationBasedValidationParametersChanged(result);
						}
						else
						{
							ret = false;
						}
					}
					else
					{
						// Same freshness window as the revocation branch, without the revocation
						// parameter check.
						ret = !SBUtils.__Global.IsEmptyDateTime(result.LastValidatedTime) && (!(SBUtils.__Global.DateTimeCompare(ValidityMoment, result.LastValidatedTime) < 0 || SBUtils.__Global.DateTimeCompare(ValidityMoment, SBUtils.__Global.DateTimeAddMillis(result.LastValidatedTime, FCacheValidityTime)) >= 0) || SBUtils.__Global.DateTimeCompare(ValidityMoment, result.LastValidatedTime) < 0);
					}
				}
			}
			finally
			{
				Cache.EndRead();
			}
			return ret;
		}

		/// <summary>
		/// Returns the usable CRL with the latest ThisUpdate among the storage's matches for this
		/// certificate and distribution point, or null when none qualifies. The temporary list is
		/// freed in every case.
		/// </summary>
		protected internal TElAbstractCRL FindMatchingCRL(TElX509Certificate Certificate, TElDistributionPoint DistributionPoint, TElCustomCRLStorage Storage, DateTime ValidityMoment)
		{
			ArrayList crls = new ArrayList();
			try
			{
				TElAbstractCRL ret = null;
				Storage.FindMatchingCRLs(Certificate, DistributionPoint, crls);
				for (int i = 0; i <= crls.Count - 1; i++)
				{
					TElAbstractCRL crl = crls[i] as TElAbstractCRL;
					bool found = true;
					// A CRL with a critical extension among the entries indexed below OtherCount
					// is skipped whole.
					for (int j = 0; j <= crl.Extensions.OtherCount - 1; j++)
					{
						if (crl.Extensions[j].Critical)
						{
							found = false;
							break;
						}
					}

					if (!found)
					{
						continue;
					}

					// Only CRLs whose NextUpdate is not before the moment count. Example: two CRLs
					// with NextUpdate after the moment and ThisUpdate values of day 1 and day 3
					// give the day 3 one. A tie on ThisUpdate keeps the one found first, because
					// the comparison is strict.
					if (crl.NextUpdate >= ValidityMoment)
					{
						if (ret == null || (ret != null && ret.ThisUpdate < crl.ThisUpdate))
						{
							ret = crl;
						}
					}
				}

				return ret;
			}
			finally
			{
				object tmp = crls;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// Checks the trust sources in this fixed order: user trusted storages, acquired trusted
		/// certificates, then the system stores. System stores are used only when
		/// FUseSystemStorages is set and FIgnoreSystemTrust is off.
		/// </summary>
		protected internal bool CheckIfTrusted(TElX509Certificate Certificate)
		{
			// Returns on the first storage that contains an equal certificate. CTL-found CAs reach
			// FAcquiredTrustedCertificates through FindCA, so they are trusted here afterwards.
			bool ret = false;
			int idx;

			for (int i = 0; i <= FTrustedCertificates.Count - 1; i++)
			{
				// FindCertificateInStorage reads Storage.Count directly, so each entry of
				// FTrustedCertificates must be a non-null storage.
				idx = FindCertificateInStorage(Certificate, FTrustedCertificates[i] as TElCustomCertStorage);
				if (idx > -1)
				{
					ret = true;
					return ret;
				}
			}

			idx = FindCertificateInStorage(Certificate, FAcquiredTrustedCertificates);
			if (idx > -1)
			{
				ret = true;
				return ret;
			}

			// Bit 1 of FSystemStoreFlags enables the Windows trust store and bit 2 the Apple one.
			// Both also need FUseSystemStorages set and FIgnoreSystemTrust off.
			if ((FUseSystemStorages && (FSystemStoreFlags & 1) == 1) && (!FIgnoreSystemTrust))
			{
				idx = FindCertificateInStorage(Certificate, FWinStorageTrust);
				if (idx > -1)
				{
					ret = true;
					return ret;
				}
			}

			if ((FUseSystemStorages && (FSystemStoreFlags & 2) == 2) && (!FIgnoreSystemTrust))
			{
				idx = FindCertificateInStorage(Certificate, FAppleStorageTrust);
				if (idx > -1)
				{
					ret = true;
					return ret;
				}
			}

			// The NetStd trust store is not gated by a flag bit, only by FIgnoreSystemTrust.
			if (FUseSystemStorages && (!FIgnoreSystemTrust))
			{
				idx = FindCertificateInStorage(Certificate, FNetStdStorageTrust);
				if (idx > -1)
				{
					ret = true;
					return ret;
				}
			}

			return ret;
		}

		/// <summary>
		/// Returns false when the moment falls outside ValidFrom..ValidTo, both ends inclusive.
		/// Reason is OR-ed rather than overwritten, so bits set by earlier checks survive. Validity
		/// is changed only on failure.
		/// </summary>
		protected internal bool CheckValidityPeriod(TElX509Certificate Certificate, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref int Reason)
		{
			double tmp;
			bool ret = true;
			tmp = SBUtils.__Global.DateTimeToOADate(ValidityMoment);
			
			// A moment whose OLE Automation date value is zero is replaced by the current UTC
			// time, so an unset moment checks against now.
			if (tmp == 0)
			{
				tmp = SBUtils.__Global.DateTimeToOADate(SBUtils.__Global.DateTimeUtcNow());
			}

			// The two tests are independent. A certificate whose ValidTo is earlier than its
			// ValidFrom can get both 4 and 8 for a single moment.
			if (tmp < SBUtils.__Global.DateTimeToOADate(Certificate.ValidFrom))
			{
				Reason |= 4;
				Validity = TSBCertificateValidity.cvInvalid;
				ret = false;
			}

			if (SBUtils.__Global.DateTimeToOADate(Certificate.ValidTo) < tmp)
			{
				Reason |= 8;
				Validity = TSBCertificateValidity.cvInvalid;
				ret = false;
			}
 
			return ret;
		}

		/// <summary>
		/// Finds one certificate whose subject matches Signer through FindCertificate, preferring a
		/// trusted match. Trusted is reset to false first, so it stays false when nothing is found.
		/// </summary>
		protected internal TElX509Certificate FindSignerCertificate(TElCustomCertStorage AdditionalCertificates, 
			TElRelativeDistinguishedName Signer, byte[] SignerKeyIdentifier, ref bool Trusted)
		{
			TElX509Certificate ret = null;
			Trusted = false;
			TElCertificateLookup lookup = new TElCertificateLookup(null);
			try
			{
				lookup.SubjectRDN.Assign(Signer);
				lookup.Criteria = 2;
				lookup.Options = 1;
				// A null or empty key identifier leaves the lookup on subject name alone. A
				// non-empty one adds its criterion and option bits to the name criterion.
				if ((SignerKeyIdentifier != null ? SignerKeyIdentifier.Length : 0) > 0)
				{
					lookup.SubjectKeyIdentifier = SignerKeyIdentifier;
					lookup.Criteria |= 128;
					lookup.Options |= 2;
				}
				ret = FindCertificate(AdditionalCertificates, lookup, ref Trusted);
			}
			finally
			{
				object tmp = lookup;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			return ret;
		}

		/// <summary>
		/// Same lookup as FindSignerCertificate, but every match is appended to Res through
		/// FindCertificates. Res is not cleared, so earlier entries stay.
		/// </summary>
		protected internal void FindSignerCertificates(TElCustomCertStorage AdditionalCertificates, 
			TElRelativeDistinguishedName Signer, byte[] SignerKeyIdentifier, 
			TElX509CACertificateList Res)
		{
			TElCertificateLookup lookup = new TElCertificateLookup(null);
			try
			{
				lookup.SubjectRDN.Assign(Signer);
				lookup.Criteria = 2;
				lookup.Options = 1;
				if ((SignerKeyIdentifier != null ? SignerKeyIdentifier.Length : 0) > 0)
				{
					lookup.SubjectKeyIdentifier = SignerKeyIdentifier;
					lookup.Criteria |= 128;
					lookup.Options |= 2;
				}
				FindCertificates(AdditionalCertificates, lookup, Res);
			}
			finally
			{
				object tmp = lookup;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// Uses the signer certificate embedded in the OCSP response when there is one. Otherwise
		/// it searches the validator's sources by the responder's key hash, its name, or both.
		/// </summary>
		protected internal TElX509Certificate FindOCSPSigner(TElOCSPResponse Response)
		{
			TElX509Certificate ret;
			bool trusted;
			TElCertificateLookup lookup;
			ret = Response.GetSignerCertificate();
			
			if (ret == null)
			{
				lookup = new TElCertificateLookup(null);
				try
				{
					lookup.Criteria = 0;
					lookup.Options = 2;

					// A key hash and a name are both added to the lookup when present. Neither one
					// leaves Criteria at 0.
					if ((Response.ResponderID.SHA1KeyHash != null ? Response.ResponderID.SHA1KeyHash.Length : 0) > 0)
					{
						lookup.Criteria |= 2048;
						lookup.PublicKeyHash = Response.ResponderID.SHA1KeyHash;
						lookup.PublicKeyHashAlgorithm = 28929;
					}
					if (Response.ResponderID.Name.Count > 0)
					{
						lookup.Criteria |= 2;
						lookup.SubjectRDN.Assign(Response.ResponderID.Name);
					}
					trusted = false;
					// No extra storage is passed, so only the validator's own sources are
					// searched; whether the found certificate is trusted is discarded.
					ret = FindCertificate(null, lookup, ref trusted);
				}
				finally
				{
					object tmp = lookup;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
			}

			return ret;
		}

		/// <summary>
		/// Collects every match, then returns the first one marked trusted. If none is trusted it
		/// returns the first match found. Trusted reports the flag of the chosen entry and is left
		/// unchanged when there is no match.
		/// </summary>
		protected internal TElX509Certificate FindCertificate(TElCustomCertStorage AdditionalCertificates, TElCertificateLookup Lookup, ref bool Trusted)
		{
			TElX509CACertificateList res;
			int i;
			TElX509Certificate ret = null;
			res = new TElX509CACertificateList();
			try
			{
				FindCertificates(AdditionalCertificates, Lookup, res);
				if (res.Count > 0)
				{
					for (i = 0; i <= res.Count - 1; i++)
					{
						if (res[i].Trusted)
						{
							ret = res[i].Certificate;
							Trusted = res[i].Trusted;
							break;
						}
					}

					if (ret == null)
					{
						// Res is filled in source priority order, so this fallback is the match
						// from the highest-priority source.
						ret = res[0].Certificate;
						Trusted = res[0].Trusted;
					}
				}
			}
			finally
			{
				object tmp = res;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			return ret;
		}

		/// <summary>
		/// Collects matches into Res in store priority order. Under csvsOptimistic the search
		/// stops at the first source that yields anything.
		/// </summary>
		protected internal void FindCertificates(TElCustomCertStorage AdditionalCertificates, TElCertificateLookup Lookup, TElX509CACertificateList Res)
		{
			int i;
			// The context record carries the lookup, the result list and this validator to
			// AddCertificatesToStoreLocal for every source. Res is appended to, never cleared.
			TFindCertificatesContext recDOA = default(TFindCertificatesContext);
			recDOA.Lookup = Lookup;
			recDOA.Res = Res;
			recDOA.Validator = this;
			if (AdditionalCertificates != null)
			{
				AddCertificatesToStoreLocal(ref recDOA, AdditionalCertificates, false);
			}
			// Under csvsOptimistic the same check follows every source, so the first source that
			// adds anything ends the search. Other strategies scan every source.
			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
			{
				return;
			}

			TElMemoryCertStorage storage = __Global.GetCertificateCache();
			storage.BeginRead();
			try
			{
				recDOA.SearchResult = storage.FindFirst(recDOA.Lookup);
				while (recDOA.SearchResult != -1)
				{
					TElX509CachedCertificate cachedCert = storage[recDOA.SearchResult] as TElX509CachedCertificate;
					// Cached entries are taken only if their stored result for
					// FCurrentValidityMoment, within FCacheValidityTime, is cvOk with Reason 0.
					// FCurrentValidityMoment must therefore be set before this runs.
					TElX509CertificateValidationResult result = cachedCert.FindResultByValidityMoment(FCurrentValidityMoment, FCacheValidityTime);
					if (result != null && result.Validity == TSBCertificateValidity.cvOk && result.Reason == 0)
					{
						// Certificates coming from the shared cache with a clean result are added
						// as trusted.
						recDOA.Res.Add(storage[recDOA.SearchResult], true, true);
					}
					// Under csvsOptimistic the loop ends after the first cache hit added to Res.
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
					{
						return;
					}
					// The read lock is held across the whole FindFirst/FindNext walk. The finally
					// block releases it on the early return as well.
					recDOA.SearchResult = storage.FindNext(recDOA.Lookup);
				}
			}
			finally
			{
				storage.EndRead();
			}
			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
			{
				return;
			}
			
			AddCertificatesToStoreLocal(ref recDOA, FChainCertificates, false);
			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
			{
				return;
			}
			AddCertificatesToStoreLocal(ref recDOA, FCachedCACertificates, false);
			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
			{
				return;
			}
			for (i = 0; i <= FTrustedCertificates.Count - 1; i++)
			{
				// User trusted storages and acquired trusted certificates pass true as the trust
				// flag. Chain, cached CA and known storages pass false.
				AddCertificatesToStoreLocal(ref recDOA, FTrustedCertificates[i] as TElCustomCertStorage, true);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}
			}
			AddCertificatesToStoreLocal(ref recDOA, FAcquiredTrustedCertificates, true);
			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
			{
				return;
			}

			if (FUseSystemStorages && (FSystemStoreFlags & 1) == 1)
			{
				// System trust stores pass !FIgnoreSystemTrust, so their certificates are still
				// found when system trust is ignored, just not marked trusted. The CA stores
				// always pass false.
				AddCertificatesToStoreLocal(ref recDOA, FWinStorageTrust, !FIgnoreSystemTrust);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				AddCertificatesToStoreLocal(ref recDOA, FWinStorageCA, false);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}
			}

			if (FUseSystemStorages && (FSystemStoreFlags & 2) == 2)
			{
				AddCertificatesToStoreLocal(ref recDOA, FAppleStorageTrust, !FIgnoreSystemTrust);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				AddCertificatesToStoreLocal(ref recDOA, FAppleStorageCA, false);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}
			}

			// The NetStd stores depend only on FUseSystemStorages, not on a FSystemStoreFlags bit.
			if (FUseSystemStorages)
			{
				AddCertificatesToStoreLocal(ref recDOA, FNetStdStorageTrust, !FIgnoreSystemTrust);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				AddCertificatesToStoreLocal(ref recDOA, FNetStdStorageCA, false);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}
			}

			for (i = 0; i <= FKnownCertificates.Count - 1; i++)
			{
				AddCertificatesToStoreLocal(ref recDOA, FKnownCertificates[i] as TElCustomCertStorage, false);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Wraps the list form of FindCA and picks the first trusted candidate, or the first
		/// candidate when none is trusted. Trusted is only reset to false here and is not set from
		/// the chosen entry.
		/// </summary>
		protected internal TElX509Certificate FindCA(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, ref bool Trusted)
		{
			Trusted = false;
			TElX509CACertificateList res;
			int i;
			TElX509Certificate ret = null;
			res = new TElX509CACertificateList();
			try
			{
				FindCA(AdditionalCertificates, Certificate, res);
				if (res.Count > 0)
				{
					for (i = 0; i <= res.Count - 1; i++)
					{
						if (res[i].Trusted)
						{
							ret = res[i].Certificate;
							break;
						}
					}

					if (ret == null)
					{
						ret = res[0].Certificate;
					}
				}
			}
			finally
			{
				object tmp = res;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			return ret;
		}

		/// <summary>
		/// Fills Res with issuer candidates for Certificate, clearing it first. Local sources come
		/// first; only when none of them yields a candidate does it try issuer access locations
		/// online and then trust lists. The order of local sources differs from FindCertificates:
		/// known storages come before cached CA and acquired trusted certificates.
		/// </summary>
		protected internal void FindCA(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509CACertificateList Res)
		{
			int i;
			int cnt;
			TElAccessDescription dpoint;
			TElGeneralName point;
			string pointStr;
			TElCustomCertificateRetriever retriever;
			TElCustomCertificateRetriever tmpRetriever;
			TElRDNConverter rdnConverter = null;
			TElMemoryCertStorage storage;
			TElX509CertificateValidationResult result;
			TElX509CachedCertificate cachedCert;
			ArrayList arr;

			arr = new ArrayList();
			TElX509Certificate curr;
			TFindCAContext recDOA = default(TFindCAContext);
			recDOA.Certificate = Certificate;
			recDOA.Validator = this;
			recDOA.Res = Res;

			recDOA.Res.Clear();
			GetDefaultLogger().AddLogEntry("Looking for CAs for the certificate (" + __Global.GetCertIdentifierForLogger(recDOA.Certificate, false) + ")");
			try
			{
				AddCertificatesToStoreLocal(ref recDOA, AdditionalCertificates, false);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				storage = __Global.GetCertificateCache();
				storage.BeginRead();
				try
				{
					// The cache is asked for issuers of the certificate rather than running a
					// lookup. Its candidates are added untrusted, unlike the cache hits in
					// FindCertificates, and only when their stored result is cvOk with Reason 0.
					storage.GetIssuerCertificates(recDOA.Certificate, arr, true);
					for (i = 0; i <= arr.Count - 1; i++)
					{
						cachedCert = arr[i] as TElX509CachedCertificate;
						result = cachedCert.FindResultByValidityMoment(FCurrentValidityMoment, FCacheValidityTime);
						if (result != null && result.Validity == TSBCertificateValidity.cvOk && result.Reason == 0)
						{
							recDOA.Res.Add(cachedCert, false, true);
						}
					}
				}
				finally
				{
					storage.EndRead();
				}
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				AddCertificatesToStoreLocal(ref recDOA, FChainCertificates, false);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				// Unlike FindCertificates, every trusted storage (and every known storage below)
				// is scanned before the csvsOptimistic check.
				for (i = 0; i <= FTrustedCertificates.Count - 1; i++)
				{
					AddCertificatesToStoreLocal(ref recDOA, FTrustedCertificates[i] as TElCustomCertStorage, true);
				}
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				for (i = 0; i <= FKnownCertificates.Count - 1; i++)
				{
					AddCertificatesToStoreLocal(ref recDOA, FKnownCertificates[i] as TElCustomCertStorage, false);
				}
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				AddCertificatesToStoreLocal(ref recDOA, FCachedCACertificates, false);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				AddCertificatesToStoreLocal(ref recDOA, FAcquiredTrustedCertificates, true);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				// Each system store pair is scanned whole before the csvsOptimistic check, so a
				// hit in the trust store does not skip the CA store.
				if (FUseSystemStorages && (FSystemStoreFlags & 1) == 1)
				{
					AddCertificatesToStoreLocal(ref recDOA, FWinStorageTrust, !FIgnoreSystemTrust);
					AddCertificatesToStoreLocal(ref recDOA, FWinStorageCA, false);
				}
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				if (FUseSystemStorages && (FSystemStoreFlags & 2) == 2)
				{
					AddCertificatesToStoreLocal(ref recDOA, FAppleStorageTrust, !FIgnoreSystemTrust);
					AddCertificatesToStoreLocal(ref recDOA, FAppleStorageCA, false);
				}
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}
				
				if (FUseSystemStorages)
				{
					AddCertificatesToStoreLocal(ref recDOA, FNetStdStorageTrust, !FIgnoreSystemTrust);
					AddCertificatesToStoreLocal(ref recDOA, FNetStdStorageCA, false);
				}
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic && recDOA.Res.Count > 0)
				{
					return;
				}

				// The online and trust-list steps run only when every local source came up empty,
				// whatever the strategy.
				if (recDOA.Res.Count > 0)
				{
					return;
				}

				GetDefaultLogger().AddLogEntry("Failed to find any CA certificates locally, checking for its availability online");
				// The issuer access list is read only when bit 8192 of Extensions.Included is set.
				// Of its entries, only those whose access method equals
				// SB_OID_ACCESS_METHOD_CAISSUER are tried, in list order.
				if ((recDOA.Certificate.Extensions.Included & 8192) == 8192)
				{
					cnt = recDOA.Certificate.Extensions.AuthorityInformationAccess.Count;
					if (cnt > 0)
					{
						for (i = 0; i <= cnt - 1; i++)
						{
							dpoint = recDOA.Certificate.Extensions.AuthorityInformationAccess[i];
							if (SBUtils.__Global.CompareContent(dpoint.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_CAISSUER))
							{
								point = dpoint.AccessLocation;
								if (point != null)
								{
									switch (point.NameType)
									{
										case TSBGeneralName.gnUniformResourceIdentifier:
											pointStr = point.UniformResourceIdentifier;
											break;
										// A directory name is turned into a comma-separated DN
										// string with no leading separator, and the converter is
										// freed even if conversion throws. Other name types give
										// an empty string and are skipped.
										case TSBGeneralName.gnDirectoryName:
											rdnConverter = new TElRDNConverter();
											rdnConverter.Separator = ",";
											rdnConverter.InsertSeparatorPrefix = false;
											try
											{
												pointStr = rdnConverter.SaveToDNString(point.DirectoryName);
											}
											finally
											{
												object tmp = rdnConverter;
												SBUtils.__Global.FreeAndNil(ref tmp);
												rdnConverter = null;
											}
											break;
										default:
											pointStr = "";
											break;
									}
									
									GetDefaultLogger().AddLogEntry("Online CA distribution point found: " + pointStr);
									// A location listed in FIgnoredCAURLList is blanked, and the
									// empty string check below then skips it.
									if (FIgnoredCAURLList.IndexOf(pointStr) >= 0)
									{
										GetDefaultLogger().AddLogEntry("The point is included in the ignored locations list, skipping it");
										pointStr = "";
									}
									if (pointStr != "")
									{
										curr = null;
										retriever = GetCertificateRetriever(point.NameType, pointStr);
										try
										{
											tmpRetriever = retriever;
											// The event handler may replace the retriever or set
											// it to null. A null result means this location is
											// skipped and only logged.
											TriggerBeforeCertificateRetrieverUse(recDOA.Certificate, point.NameType, pointStr, ref tmpRetriever);
											if (tmpRetriever != null)
											{
												GetDefaultLogger().AddLogEntry("Retrieving CA certificate from " + pointStr);
												try
												{
													curr = tmpRetriever.RetrieveCertificate(recDOA.Certificate, point.NameType, pointStr);
													if (curr != null)
													{
														GetDefaultLogger().AddLogEntry("CA certificate retrieved successfully");
														// A retrieved certificate goes into
														// FCachedCACertificates, so later lookups find it
														// locally without another download. It also goes
														// into Res as untrusted.
														FCachedCACertificates.Add(curr, false);
														recDOA.Res.Add(curr, false, true);
													}
												}
												catch (Exception E)
												{
													GetDefaultLogger().AddLogEntry("Failed to retrieve CA certificate due to exception: " + E.Message);
													// Retrieval errors are logged and swallowed, and the
													// loop moves to the next location, unless
													// DefaultExceptionHandler returns true, in which
													// case the exception is rethrown.
													if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
													{
														throw;
													}
												}
											}
											else
											{
												GetDefaultLogger().AddLogEntry("Could not find a proper retriever for location type, CA certificate can't be retrieved");
											}

										}
										finally
										{
											if (retriever != null)
											{
												// The retriever from GetCertificateRetriever, not
												// any replacement set by the event, is handed to
												// FCertificateRetrievers whether or not retrieval
												// succeeded.
												FCertificateRetrievers.Add(retriever);
											}
										}
										if (curr != null)
										{
											GetDefaultLogger().AddLogEntry("CA certificate (" + __Global.GetCertIdentifierForLogger(curr, false) + ") retrieved successfully from the distribution point " + pointStr);
											TriggerCACertificateRetrieved(recDOA.Certificate, point.NameType, pointStr, curr);
											// The first location that yields a certificate ends
											// the search. The remaining locations and the trust
											// lists are not tried.
											return;
										}
									}
								}
							}
						}
					}
				}

				if (recDOA.Res.Count > 0)
				{
					return;
				}
				// Trust lists are tried only if at least one is configured, through FKnownCTLs or
				// FUseMicrosoftCTL, and only when FOfflineMode is off.
				if (!(!FUseMicrosoftCTL && FKnownCTLs.Count == 0))
				{
					if (!FOfflineMode)
					{
						GetDefaultLogger().AddLogEntry("Failed to find any CA certificates locally and online, trying the configured trust lists:");
						TElStringList lists = new TElStringList();
						try
						{
							lists.Assign(FKnownCTLs);
							TElMemoryCertStorage pinnedStorage;
							// With FUseMicrosoftCTL set, one built-in list location is appended to
							// a copy of FKnownCTLs and FPinnedMSCTLCert is passed as the pinned
							// storage. Without it no pinned storage is passed.
							if (FUseMicrosoftCTL)
							{
								lists.Add("http://ctldl.windowsupdate.com/msdownload/update/v3/static/trustedr/en/");
								pinnedStorage = FPinnedMSCTLCert;
							}
							else
							{
								pinnedStorage = null;
							}
							for (i = 0; i <= lists.Count - 1; i++)
							{
								GetDefaultLogger().AddLogEntry("- " + lists[i]);
							}
							ArrayList cas = new ArrayList();
							try
							{
								__Global.GetCTLManager().FindCACertificate(lists, recDOA.Certificate, cas, this, pinnedStorage);
								for (i = 0; i <= cas.Count - 1; i++)
								{
									curr = cas[i] as TElX509Certificate;

									// CAs found through trust lists are marked trusted. They are
									// also stored once in FAcquiredTrustedCertificates, with the
									// IndexOf check preventing duplicates, which makes
									// CheckIfTrusted and later searches treat them as trusted.
									recDOA.Res.Add(curr, true, true);
									if (FAcquiredTrustedCertificates.IndexOf(curr) < 0)
									{
										FAcquiredTrustedCertificates.Add(curr, false);
									}
								}
							}
							finally
							{
								object tmp = cas;
								SBUtils.__Global.FreeAndNil(ref tmp);
							}
						}
						finally
						{
							object tmp = lists;
							SBUtils.__Global.FreeAndNil(ref tmp);
						}
					}
				}
				
			}
			finally
			{
				object tmp = arr;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// Linear scan with Certificate.Equals that returns the index of the first equal entry, or
		/// -1. Storage must not be null.
		/// </summary>
		protected internal int FindCertificateInStorage(TElX509Certificate Certificate, TElCustomCertStorage Storage)
		{
			int ret = -1;
			for (int i = 0; i <= Storage.Count - 1; i++)
			{
				if (Certificate.Equals(Storage[i]))
				{
					ret = i;
					return ret;
				}
			}

			return ret;
		}

		/// <summary>
		/// Same scan as FindCertificateInStorage but over CertificateList under the cache's read
		/// lock. The finally block releases the lock on the early return too.
		/// </summary>
		protected internal int FindCertificateInCache(TElX509Certificate Certificate, TElMemoryCertStorage Storage)
		{
			int ret = -1;
			Storage.BeginRead();
			try
			{
				int cnt = Storage.Count;
				
				for (int i = 0; i <= cnt - 1; i++)
				{
					if (Certificate.Equals((Storage.CertificateList[i] as TElX509Certificate)))
					{
						ret = i;
						return ret;
					}
				}
			}
			finally
			{
				Storage.EndRead();
			}
			return ret;
		}

		/// <summary>
		/// Handler for OCSP certificate requests that resolves the lookup through the validator's
		/// own sources. The trust flag is discarded and Cert becomes null when nothing matches.
		/// </summary>
		protected internal void HandleOCSPCertNeeded(object Sender, TElCertificateLookup Lookup, ref TElX509Certificate Cert)
		{
			bool trusted = false;
			Cert = FindCertificate(null, Lookup, ref trusted);
		}

		/// <summary>
		/// Returns true when the certificate is in a user blocked storage or in the Windows blocked
		/// store. Otherwise, on non-iOS builds, it may return the result of a system trust
		/// evaluation on Apple stores.
		/// </summary>
		protected internal bool CertificateIsBlocked(TElX509Certificate Certificate)
		{
			int i, idx;
			TElAppleCertStorage storage, caStorage;
			TElX509CertificateValidator def;

			bool ret = false;
			for (i = 0; i <= FBlockedCertificates.Count - 1; i++)
			{
				if (FindCertificateInStorage(Certificate, FBlockedCertificates[i] as TElCustomCertStorage) != -1)
				{
					ret = true;
					return ret;
				}
			}

			// The Windows blocked store is consulted when it exists and flag bit 1 is set, even if
			// FUseSystemStorages is off.
			if (FWinStorageBlocked != null && (FSystemStoreFlags & 1) == 1 && FindCertificateInStorage(Certificate, FWinStorageBlocked) != -1)
			{
				ret = true;
				return ret;
			}

			if (!IntIsAppleKeychainIOS())
			{
				// Perform TrustEvaluation and pick up the right result in so doing.
				if (FUseSystemStorages && (FSystemStoreFlags & 2) == 2)
				{
					storage = null;
					caStorage = null;
					// Check if both apple storages are accessible
					if (FAppleStorageTrust is TElAppleCertStorage)
					{
						storage = FAppleStorageTrust as TElAppleCertStorage;
					}

					if (FAppleStorageCA is TElAppleCertStorage)
					{
						caStorage = FAppleStorageCA as TElAppleCertStorage;
					}

					// If not, try grabbing pre-configured storages
					if (__Global.G_UseSharedSystemStorages && ((storage == null) || (caStorage == null)))
					{
						def = __Global.GetCertificateValidatorTpl();
						if (def != this)
						{
							if (storage == null)
							{
								if (def.FAppleStorageTrust is TElAppleCertStorage)
								{
									storage = def.FAppleStorageTrust as TElAppleCertStorage;
								}
							}

							if (caStorage == null)
							{
								if (def.FAppleStorageCA is TElAppleCertStorage)
								{
									caStorage = def.FAppleStorageCA as TElAppleCertStorage;
								}
							}
						}
					}

					// Only the first Apple store that contains the certificate is evaluated, and
					// its outcome is returned at once. A certificate in the trust store is
					// therefore never evaluated against the CA store.
					if (storage != null)
					{
						idx = FindCertificateInStorage(Certificate, storage);
						if (idx != -1)
						{
							// FLastEvResult is set to -1 before the evaluation starts, and the
							// loop then polls every millisecond until it changes. A value of 1
							// means not blocked, 0 means blocked, and any other value leaves ret
							// false.
							FLastEvResult = -1;
							storage.EvaluateTrust(idx, false, AppleStorageEvResult);
							do
							{
								Thread.Sleep(1);
							} while (FLastEvResult == -1);

							if (FLastEvResult == 1)
							{
								ret = false;
							}
							else if (FLastEvResult == 0)
							{
								ret = true;
							}
							return ret;
						}
					}

					if (caStorage != null)
					{
						idx = FindCertificateInStorage(Certificate, caStorage);
						if (idx != -1)
						{
							// Same evaluation and polling as for the trust store, applied to the
							// CA store when only it contains the certificate.
							FLastEvResult = -1;
							caStorage.EvaluateTrust(idx, false, AppleStorageEvResult);
							do
							{
								Thread.Sleep(1);
							} while (FLastEvResult == -1);

							if (FLastEvResult == 1)
							{
								ret = false;
							}
							else if (FLastEvResult == 0)
							{
								ret = true;
							}
							return ret;
						}
					}
				}
			}
			return ret;
        }
	}
}
