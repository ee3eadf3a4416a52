/*
 * Validates an X.509 certificate and turns the per-CA results of chain building into one validity,
 * reason and trusted flag. It also sets up and tears down the validator and loads the system
 * certificate storages. Validate resets the per-run state, loads any system storages that are
 * still missing, and hands off to InternalValidate. FilterResults folds a batch of chain-entry
 * results using CrossCertificationValidationStrategy, prunes the list to the entries that should
 * be followed further, and reports whether any remain. The constructor takes references on the
 * CRL, OCSP and certificate-retriever managers, and Destroy releases them.
 */
using System;
using System.IO;

using SBX509;
using SBCustomCertStorage;
using System.Collections.Generic;
using SBX509Common;
using SBStrUtils;
using SBTypes;
using SBBaseClasses;

namespace SBCertValidator
{  
	public partial class TElX509CertificateValidator : TSBControlBase
	{
		/// <summary>
		/// Folds one batch of CA results into the ref outputs and prunes ValidationResults in
		/// place. For example, with the smart strategy, results [Invalid reason 2, Ok trusted
		/// reason 0, ChainUnvalidated reason 4] give Validity cvOk, Reason 0 and Trusted true. With
		/// the pessimistic strategy the same input gives cvInvalid with reason 2. Trusted is only
		/// ever raised on the multi-result path; otherwise it keeps the caller's value.
		/// </summary>
		protected internal void FilterResults(TElX509ChainEntryValidationResultList ValidationResults,
			TElX509Certificate Certificate, bool CompleteChainValidation,
			ref TSBCertificateValidity Validity, ref int Reason, ref bool Trusted, ref bool DoContinue)
		{
			int i;
			// Counts and summed reasons have one slot per validity value and are indexed by
			// (int)Validity, so every validity met here must map to 0..4.
			int[] vTotalCnt = new int[5];
			int[] vTotalRes = new int[5];
			TSBCertificateValidity vTrustedValidity;
			int vTrustedReason;
			bool vTrustedFound;
			string vCertInfo;


			vTrustedValidity = TSBCertificateValidity.cvOk;
			vTrustedFound = false;
			vTrustedReason = 0;

			if (Certificate != null)
				vCertInfo = " for certificate (" + __Global.GetCertIdentifierForLogger(Certificate, false) + ")";
			else
				vCertInfo = "";

			GetDefaultLogger().AddLogEntry("Processing CA validation results" + vCertInfo +
				" and getting cumulative validity figures");

			GetDefaultLogger().AddLogEntry("Total results to process: " +
				SBStrUtils.__Global.IntToStr(ValidationResults.Count));

			if (ValidationResults.Count > 1)
			{
				GetDefaultLogger().AddLogEntry("This is a cross-certification scenario: several different CAs were found");
				GetDefaultLogger().AddLogEntry(__Global.CrossCertificationValidationStrategyToStr(
					CrossCertificationValidationStrategy) + " strategy will be applied to construct the final validation" +
					" result if conflicting intermediary results are encountered");

				if (CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification)
					GetDefaultLogger().AddLogEntry("As cross certification validation strategy is set to 'no cross certification'," +
						" only the first CA validation result will be considered, and the rest will be discarded");
			}
			else if (ValidationResults.Count == 0)
				GetDefaultLogger().AddLogEntry("The provided list is empty, meaning no CAs were found");

			// With the no-cross-certification strategy the first result is copied as is, and the
			// list is not pruned or filtered.
			if ((ValidationResults.Count >= 1) && (CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification))
			{
				Validity = ValidationResults[0].Validity;
				Reason = ValidationResults[0].Reason;
				Trusted = ValidationResults[0].Trusted;
				DoContinue = ValidationResults[0].DoContinue;

				GetDefaultLogger().AddLogEntry("Cumulative validity for this set of results is " +
					GetDefaultLogger().GetValidityString(Validity) + ", reason: " + GetDefaultLogger().GetValidityReasonString(Reason) +
					", trusted: " + __Global.BoolToStr(Trusted, true) + ", continuing: " + __Global.BoolToStr(DoContinue, true));
				return;
			}

			// This is a preset for an empty list. For the strategies in the switch below, both
			// values are replaced: with all counts at zero, the result is cvStorageError with
			// reason 0.
			if (ValidationResults.Count == 0)
			{
				Validity = TSBCertificateValidity.cvChainUnvalidated;
				Reason = 32;
			}

			for (TSBCertificateValidity vValidity = TSBCertificateValidity.cvOk; vValidity <= TSBCertificateValidity.cvChainUnvalidated; vValidity++)
			{
				vTotalCnt[(int)vValidity] = 0;
				vTotalRes[(int)vValidity] = 0;
			}

			// Tallies how many results carry each validity and the sum of their reasons, and
			// remembers the first entry that is both cvOk and Trusted.
			for (i = 0;  i <= ValidationResults.Count - 1; i++)
			{
				vTotalCnt[(int)(ValidationResults[i].Validity)]++;
				vTotalRes[(int)(ValidationResults[i].Validity)] = vTotalRes[(int)(ValidationResults[i].Validity)] + ValidationResults[i].Reason ;
				if (ValidationResults[i].Validity == TSBCertificateValidity.cvOk && ValidationResults[i].Trusted && !vTrustedFound)
				{
					vTrustedFound = true;
					vTrustedValidity = ValidationResults[i].Validity;
					vTrustedReason = ValidationResults[i].Reason;
				}
			}      

			switch (CrossCertificationValidationStrategy)
			{
				case TSBX509CrossCertificationValidationStrategy.csvsSmart:
				case TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
				{
					// Optimistic order: any single Ok result wins, then Invalid, SelfSigned and
					// ChainUnvalidated. StorageError is the fallback when none of these appear.
					if(vTotalCnt[(int)(TSBCertificateValidity.cvOk)] > 0)
						Validity = TSBCertificateValidity.cvOk;
					else if(vTotalCnt[(int)(TSBCertificateValidity.cvInvalid)] > 0)
						Validity = TSBCertificateValidity.cvInvalid;
					else if(vTotalCnt[(int)(TSBCertificateValidity.cvSelfSigned)] > 0)
						Validity = TSBCertificateValidity.cvSelfSigned;
					else if(vTotalCnt[(int)(TSBCertificateValidity.cvChainUnvalidated)] > 0)
						Validity = TSBCertificateValidity.cvChainUnvalidated;
					else
						Validity = TSBCertificateValidity.cvStorageError;

					// Reason is the sum of the reasons of every result that shares the chosen
					// validity, e.g. two SelfSigned results with reasons 1 and 4 give 5.
					Reason = vTotalRes[(int)(Validity)];

					// Unless the whole chain must be validated, only cvOk branches are kept for
					// further walking. The index advances only when nothing was removed, so the
					// shifted entry is not skipped.
					if (!CompleteChainValidation)
						for (i = 0; i < ValidationResults.Count; )
							if (ValidationResults[i].Validity != TSBCertificateValidity.cvOk)
								ValidationResults.Remove(i);
							else
								i++;
				}
				break;
				case TSBX509CrossCertificationValidationStrategy.csvsPessimistic:
				{
					// Pessimistic order: any Invalid result wins. Ok is chosen only when no other
					// validity occurs at all.
					if (vTotalCnt[(int)(TSBCertificateValidity.cvInvalid)] > 0)
						Validity = TSBCertificateValidity.cvInvalid;
					else if (vTotalCnt[(int)(TSBCertificateValidity.cvSelfSigned)] > 0)
						Validity = TSBCertificateValidity.cvSelfSigned;
					else if (vTotalCnt[(int)(TSBCertificateValidity.cvChainUnvalidated)] > 0)
						Validity = TSBCertificateValidity.cvChainUnvalidated;
					else if (vTotalCnt[(int)(TSBCertificateValidity.cvStorageError)] > 0)
						Validity = TSBCertificateValidity.cvStorageError;
					else if (vTotalCnt[(int)(TSBCertificateValidity.cvOk)] > 0)
						Validity = TSBCertificateValidity.cvOk;
					else
						Validity = TSBCertificateValidity.cvStorageError;

					Reason = vTotalRes[(int)(Validity)];

					// A failed pessimistic verdict drops every branch unless complete chain
					// validation was requested.
					if ((Validity != TSBCertificateValidity.cvOk) && !(CompleteChainValidation))
						ValidationResults.Clear();
				}
				break;
			}

			// The first trusted Ok entry overrides the summed reason with its own. Because it was
			// chosen only among cvOk entries, Validity itself stays cvOk.
			if ((Validity == TSBCertificateValidity.cvOk) && vTrustedFound)
			{
				Trusted = true;
				Validity = vTrustedValidity;
				Reason = vTrustedReason;
			}

			// Drops every entry whose DoContinue is false. The caller is told to continue only if
			// at least one entry survives.
			DoContinue = false;
			i = 0;
			while(i < ValidationResults.Count)
			{
				if(!ValidationResults[i].DoContinue)
					ValidationResults.Remove(i);
				else
				{
					i++;
					DoContinue = true;
				}
			}

			GetDefaultLogger().AddLogEntry("Validation results processing finished, leaving " + SBStrUtils.__Global.IntToStr(ValidationResults.Count) +
				" next-level CA entries");

			GetDefaultLogger().AddLogEntry("Cumulative validity for this batch " +
				GetDefaultLogger().GetValidityString(Validity) + ", reason: " + GetDefaultLogger().GetValidityReasonString(Reason) +
				", trusted: " + __Global.BoolToStr(Trusted, true) + ", continuing: " + __Global.BoolToStr(DoContinue, true));
		}

		/// <summary>
		/// Copies every Piece entry that has a certificate into Total, together with its validation
		/// stack. Entries with a null Certificate are skipped.
		/// </summary>
		protected internal void AppendResults(TElX509ChainEntryValidationResultList Piece,
			TElX509ChainEntryValidationResultList Total)
		{
			int i, j, k;

			for (i = 0; i <= Piece.Count - 1; i++)
				if (Piece[i].Certificate != null)
				{
					// Add returns the new entry's index, which is used to reach the entry and fill
					// its validation stack.
					j = Total.Add(Piece[i].Certificate, Piece[i].Validity, Piece[i].Reason,
						Piece[i].Trusted, Piece[i].DoContinue, true);
					for (k = 0; k <= Piece[i].ValidationStack.Count - 1; k++)
						Total[j].ValidationStack.Add(Piece[i].ValidationStack[k]);
				}
		}

		/// <summary>
		/// Merges two validity/reason pairs. Invalid beats everything. StorageError and Ok yield to
		/// the other value, and ChainUnvalidated beats the remaining mismatches. For example,
		/// Ok+SelfSigned gives SelfSigned, StorageError+ChainUnvalidated gives ChainUnvalidated,
		/// and SelfSigned+ChainUnvalidated gives ChainUnvalidated. Reasons are always summed, e.g.
		/// 4 and 8 give 12.
		/// </summary>
		protected internal void GetCumulativeValidity(TSBCertificateValidity Validity1, int Reason1,
			TSBCertificateValidity Validity2, int Reason2, ref TSBCertificateValidity TotalValidity,
			ref int TotalReason)
		{
			if ((Validity1 == TSBCertificateValidity.cvInvalid) || (Validity2 == TSBCertificateValidity.cvInvalid))
				TotalValidity = TSBCertificateValidity.cvInvalid;
			else if ((Validity1 == TSBCertificateValidity.cvOk) && (Validity2 == TSBCertificateValidity.cvOk))
				TotalValidity = TSBCertificateValidity.cvOk;
			else if (Validity1 == Validity2)
				TotalValidity = Validity1;
			else if (Validity1 == TSBCertificateValidity.cvStorageError)
				TotalValidity = Validity2;
			else if (Validity2 == TSBCertificateValidity.cvStorageError)
				TotalValidity = Validity1;
			else if (Validity1 == TSBCertificateValidity.cvOk)
				TotalValidity = Validity2;
			else if (Validity2 == TSBCertificateValidity.cvOk)
				TotalValidity = Validity1;
			else if ((Validity1 == TSBCertificateValidity.cvChainUnvalidated) || (Validity2 == TSBCertificateValidity.cvChainUnvalidated))
				TotalValidity = TSBCertificateValidity.cvChainUnvalidated;
			else
				TotalValidity = Validity1;

			TotalReason = Reason1 + Reason2;
		}

		/// <summary>
		/// Linear scan of a mixed-type stack. Entries that are not certificates are ignored, and a
		/// null stack yields false.
		/// </summary>
		protected internal bool CertificatePresentInStack(TElX509Certificate Cert, SBLists.ArrayList Stack)
		{
			int i;
			bool Result = false;
			if (Stack == null)
				return Result;

			for (i = 0; i <= Stack.Count - 1; i++)
				if (Stack[i] is TElX509Certificate && (Stack[i] as TElX509Certificate).Equals(Cert))
				{
					Result = true;
					break;
				}
			return Result;
		}

		/// <summary>
		/// Same scan as for certificates, but it matches CRL entries with Equals.
		/// </summary>
		protected internal bool CRLPresentInStack(SBCRL.TElAbstractCRL CRL, SBLists.ArrayList Stack)
		{
			int i;
			bool Result = false;
			if (Stack == null)
				return Result;

			for (i = 0; i <= Stack.Count - 1; i++)
				if (Stack[i] is SBCRL.TElAbstractCRL && (Stack[i] as SBCRL.TElAbstractCRL).Equals(CRL))
				{
					Result = true;
					break;
				}
			return Result;
		}

		/// <summary>
		/// Same scan, but OCSP responses are compared with EqualsTo instead of Equals.
		/// </summary>
		protected internal bool OCSPResponsePresentInStack(SBOCSPClient.TElOCSPResponse Resp, SBLists.ArrayList Stack)
		{
			int i;
			bool Result = false;
			if (Stack == null)
				return Result;

			for (i = 0; i <= Stack.Count - 1; i++)
				if (Stack[i] is SBOCSPClient.TElOCSPResponse && (Stack[i] as SBOCSPClient.TElOCSPResponse).EqualsTo(Resp))
				{
					Result = true;
					break;
				}
			return Result;
		}

		/// <summary>
		/// True only when the certificate has extensions, the extension bit mask is set in
		/// Included, and the validity period check at ValidityMoment leaves vValidity at cvOk.
		/// </summary>
		protected internal bool HasOCSPNoCheckExtension(TElX509Certificate Cert, DateTime ValidityMoment)
		{
			int vReason = 0;
			TSBCertificateValidity vValidity = TSBCertificateValidity.cvOk;
			CheckValidityPeriod(Cert, ValidityMoment, ref vValidity, ref vReason);

			bool Result = (Cert.Extensions != null) && ((Cert.Extensions.Included & 16777216) == 16777216)
				&& (vValidity == TSBCertificateValidity.cvOk);

			return Result;
		}

		/// <summary>
		/// Records the outcome of an Apple trust evaluation in FLastEvResult: 1 for Proceed or
		/// Unspecified, and 0 for any other result type.
		/// </summary>
		protected internal void AppleStorageEvResult(object Sender, string res, SBAppleCommon.SB_SecTrustResultType resType, IntPtr trust)
		{
			if (resType == SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultProceed
				|| resType == SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultUnspecified)
				FLastEvResult = 1;
			else
				FLastEvResult = 0;
		}

		/// <summary>
		/// Returns a new memory storage holding Source's certificates. A null Source gives an empty
		/// storage. The read bracket is closed in finally, so an exception while copying still ends
		/// the read.
		/// </summary>
		protected internal TElMemoryCertStorage CopyCertificatesToMemory(TElCustomCertStorage Source)
		{
			int i;
			TElMemoryCertStorage Result = new TElMemoryCertStorage(null);
			if (Source != null)
			{
				Source.BeginRead();
				try
				{
					for (i = 0; i <= Source.Count - 1; i++)
						Result.Add(Source[i], false);
				}
				finally
				{
					Source.EndRead();
				}
			}
			return Result;
		}

		/// <summary>
		/// Builds the empty collections and sets the option defaults. The system storages stay null
		/// until one of the Initialize methods fills them on demand from Validate.
		/// </summary>
		public TElX509CertificateValidator()
		{
			FTrustedCertificates = new SBLists.ArrayList();
			FBlockedCertificates = new SBLists.ArrayList();
			FKnownCertificates = new SBLists.ArrayList();
			FKnownCRLs = new SBLists.ArrayList();
			FKnownOCSPResponses = new SBLists.ArrayList();
			FChainCertificates = new TElMemoryCertStorage();
			FCachedCACertificates = new TElMemoryCertStorage();
			FUsedCertificates = new TElMemoryCertStorage();
			FUsedCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			FUsedOCSPResponses = new SBLists.ArrayList();
			FCRLRetrievers = new SBLists.ArrayList();
			FOCSPClients = new SBLists.ArrayList();
			FCertificateRetrievers = new SBLists.ArrayList();
			FAcquiredTrustedCertificates = new TElMemoryCertStorage(null);
			

            // This list starts with one preloaded entry.
            FIgnoredCAURLList = new SBStringList.TElStringList();
            FIgnoredCAURLList.Add("http://x.ss2.us/x.cer");

			FAllowedNestedSubdomainRoots = new SBStringList.TElStringList();

			FCheckCRL = true;
			FCheckOCSP = true;
			FMandatoryCRLCheck = true;
			FMandatoryOCSPCheck = true;
			FMandatoryRevocationCheck = true;
 			FCheckValidityPeriodForTrusted = true;
			FIgnoreCAKeyUsage = false;
			FIgnoreCABasicConstraints = false;
			FIgnoreCANameConstraints = false;
			FIgnoreRevocationKeyUsage = false;
			FIgnoreSSLKeyUsage = false;
			FIgnoreBadOCSPChains = false;
			FIgnoreCRLIssuerKeyID = false;
			FIgnoreCertIssuerKeyID = false;
			FIgnoreOCSPNoCheckExtension = false;
			FWeakAlgorithmHandlingMode = TSBWeakAlgorithmHandlingMode.wahIgnore;
			FValidateInvalidCertificates = false;
			FForceCompleteChainValidationForTrusted = true;
			FForceRevocationCheckForRoot = true;
			FOfflineMode = false;
			FRevocationCheckPreference = TSBX509RevocationCheckPreference.rcpCheckBoth;
			FLookupCRLByNameIfDPNotPresent = false;
			FSystemStoreFlags = 0;
			FIgnoreSystemTrust = false;
			FUseSystemStorages = false;
			// On macOS the property setter is used and bit 2 is set, which makes Validate call
			// InitializeAppleStorages.
			if (SBUtils.__Global.IsMacOS())
			{
				this.UseSystemStorages = true;
				FSystemStoreFlags |= 2;
			}
			FUseSystemStorages = true;
			// Bit 1 gates InitializeWinStorages in Validate.
			FSystemStoreFlags |= 1;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCertValidator", "TElX509CertificateValidator", "Create", "UseSystemStorages: " + SBUtils.__Global.SBBoolToStr(FUseSystemStorages));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCertValidator", "TElX509CertificateValidator", "Create", "SystemStoreFlags: " + SBStrUtils.__Global.IntToStr(FSystemStoreFlags));
			}
            fxg = false;
			// These manager references are taken once per instance, and Destroy releases them in
			// the same order.
			FCRLManager = SBCRLStorage.__Global.CRLManagerAddRef();
			FOCSPClientManager = SBOCSPClient.__Global.OCSPClientManagerAddRef();
			FCertRetrieverManager = SBCertRetriever.__Global.CertificateRetrieverManagerAddRef();
			FRevocationMomentGracePeriod = 60;
			FImplicitlyTrustSelfSignedCertificates = false;

			FPromoteLongOCSPResponses = false;
			FSkipSubjectNameIfAltNameExists = true;

			FLogger = null;
			// FLogger stays null while the internal logger is always created here; Destroy frees
			// the internal one.
			FInternalLogger = new TElX509CertificateValidatorLogger();

			FCacheValidityTime = 300000;
			FCacheValidationResults = true;
			FMaxValidationTime = 0;
			// Smart is the default strategy, and it behaves like the optimistic one in
			// FilterResults.
			FCrossCertificationValidationStrategy = TSBX509CrossCertificationValidationStrategy.csvsSmart;
			FKnownCTLs = new SBStringList.TElStringList();
			FUseMicrosoftCTL = true;
			FPinnedMSCTLCert = new TElMemoryCertStorage(null);
			// FPinnedMSCTLCert must exist before LoadPinnedMSCTLCert runs.
			LoadPinnedMSCTLCert();

			FUseOCSPAlgorithmFallback = true;
			FIsAppleKeychainIOSFlag = 0;
		}

		/// <summary>
		/// Each field goes through an object temporary because FreeAndNil takes a ref object. The
		/// casts write back the nulled value, so every freed field ends up null.
		/// </summary>
		public override void Destroy()
		{
			System.Object tempObject;
			tempObject = FWinStorageTrust;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FWinStorageTrust = (TElCustomCertStorage)tempObject;
			tempObject = FWinStorageCA;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FWinStorageCA = (TElCustomCertStorage)tempObject;
			tempObject = FWinStorageBlocked;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FWinStorageBlocked = (TElCustomCertStorage)tempObject;
			tempObject = FAppleStorageCA;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAppleStorageCA = (TElCustomCertStorage)tempObject;
			tempObject = FAppleStorageTrust;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAppleStorageTrust = (TElCustomCertStorage)tempObject;
			tempObject = FNetStdStorageTrust;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FNetStdStorageTrust = (TElCustomCertStorage)tempObject;
			tempObject = FNetStdStorageCA;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FNetStdStorageCA = (TElCustomCertStorage)tempObject;
			tempObject = FNetStdStorageBlocked;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FNetStdStorageBlocked = (TElCustomCertStorage)tempObject;
			// The system storage copies are freed first, then the Delete helpers run for storages,
			// CRL retrievers, OCSP clients and certificate retrievers.
			DeleteStorages();
			DeleteCRLRetrievers();
			DeleteOCSPClients();
			DeleteCertificateRetrievers();

			// ClearUsedValidationInfo runs while FUsedCertificates, FUsedCRLs and
			// FUsedOCSPResponses still exist, before they are freed below.
			ClearUsedValidationInfo();

			tempObject = FUsedCertificates;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FUsedCertificates = (TElMemoryCertStorage)tempObject;

			tempObject = FUsedCRLs;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FUsedCRLs = (SBCRLStorage.TElMemoryCRLStorage)tempObject;

			tempObject = FUsedOCSPResponses;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FUsedOCSPResponses = (SBLists.ArrayList)tempObject;

			// These balance the AddRef calls made in the constructor.
			SBCRLStorage.__Global.CRLManagerRelease();
			SBOCSPClient.__Global.OCSPClientManagerRelease();
			SBCertRetriever.__Global.CertificateRetrieverManagerRelease();
			tempObject = FInternalLogger;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FInternalLogger = (TElX509CertificateValidatorLogger)tempObject;
			tempObject = FKnownCTLs;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FKnownCTLs = (SBStringList.TElStringList)tempObject;
			tempObject = FPinnedMSCTLCert;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FPinnedMSCTLCert = (TElMemoryCertStorage)tempObject;

			tempObject = FAcquiredTrustedCertificates;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAcquiredTrustedCertificates = (TElMemoryCertStorage)tempObject;

			tempObject = FIgnoredCAURLList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FIgnoredCAURLList = (SBStringList.TElStringList)tempObject;

			tempObject = FAllowedNestedSubdomainRoots;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAllowedNestedSubdomainRoots = (SBStringList.TElStringList)tempObject;

			// Base destruction runs last, after all owned objects are released.
			base.Destroy();
		}

		/// <summary>
		/// Fills the trust, CA and blocked storages from the system stores only when bit 1 of
		/// FSystemStoreFlags is set. Fields that are already set are kept, so repeated Validate
		/// calls load each storage once.
		/// </summary>
		public void InitializeWinStorages()
		{
			if ((FSystemStoreFlags & 1) != 1)
				return;

			// Use shared system certificate storages if allowed
			if (__Global.G_UseSharedSystemStorages)
			{
				// Any instance other than the template gets memory copies of the template's
				// storages and returns. The template itself falls through and loads the real
				// stores.
				TElX509CertificateValidator Tpl = __Global.GetCertificateValidatorTpl();
				if (Tpl != this)
				{
					if (FWinStorageTrust == null)
						FWinStorageTrust = CopyCertificatesToMemory(Tpl.FWinStorageTrust);
					if (FWinStorageCA == null)
						FWinStorageCA = CopyCertificatesToMemory(Tpl.FWinStorageCA);
					if (FWinStorageBlocked == null)
						FWinStorageBlocked = CopyCertificatesToMemory(Tpl.FWinStorageBlocked);

					return;
				}
			}

			// If the shared storages are not used, or this instance has
			// failed to use them - load all the storages
			if (FWinStorageTrust == null)
			{
				// Read-only storage over several system stores. The store list is changed inside
				// BeginUpdate/EndUpdate, and the certificates are then preloaded.
				FWinStorageTrust = new SBWinCertStorage.TElWinCertStorage();
				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).ReadOnly = true;
				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).SystemStores.BeginUpdate();

				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).SystemStores.Add("Root");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).SystemStores.Add("Trust");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).SystemStores.Add("TrustedPublisher");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).SystemStores.Add("AuthRoot");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).SystemStores.Add("TrustedPeople");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).SystemStores.EndUpdate();
				((SBWinCertStorage.TElWinCertStorage)FWinStorageTrust).PreloadCertificates();
			}
			// If it is allowed to take CA storages from the system -
			// do this only if we are not using the shared storage, as it
			// already contains them
			if (FWinStorageCA == null)
			{
				// CA storage built from the intermediate stores.
				FWinStorageCA = new SBWinCertStorage.TElWinCertStorage();
				((SBWinCertStorage.TElWinCertStorage)FWinStorageCA).ReadOnly = true;
				((SBWinCertStorage.TElWinCertStorage)FWinStorageCA).SystemStores.BeginUpdate();
				((SBWinCertStorage.TElWinCertStorage)FWinStorageCA).SystemStores.Add("CA");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageCA).SystemStores.Add("UserDS");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageCA).SystemStores.Add("ADDRESSBOOK");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageCA).SystemStores.EndUpdate();
				((SBWinCertStorage.TElWinCertStorage)FWinStorageCA).PreloadCertificates();
			}
			if (FWinStorageBlocked == null)
			{
				// The Disallowed store feeds the blocked storage.
				FWinStorageBlocked = new SBWinCertStorage.TElWinCertStorage();
				((SBWinCertStorage.TElWinCertStorage)FWinStorageBlocked).ReadOnly = true;
				((SBWinCertStorage.TElWinCertStorage)FWinStorageBlocked).SystemStores.BeginUpdate();
				((SBWinCertStorage.TElWinCertStorage)FWinStorageBlocked).SystemStores.Add("Disallowed");
				((SBWinCertStorage.TElWinCertStorage)FWinStorageBlocked).SystemStores.EndUpdate();
				((SBWinCertStorage.TElWinCertStorage)FWinStorageBlocked).PreloadCertificates();
			}
		}

		/// <summary>
		/// Apple counterpart gated by bit 2. Only trust and CA storages are built here; there is no
		/// blocked storage.
		/// </summary>
		public void InitializeAppleStorages()
		{
			if ((FSystemStoreFlags & 2) != 2)
				return;

			// Use shared system certificate storages if allowed
			if (__Global.G_UseSharedSystemStorages)
			{
				TElX509CertificateValidator Tpl = __Global.GetCertificateValidatorTpl();
				if (Tpl != this)
				{
					if (FAppleStorageTrust == null)
						FAppleStorageTrust = CopyCertificatesToMemory(Tpl.FAppleStorageTrust);
					if (FAppleStorageCA == null)
						FAppleStorageCA = CopyCertificatesToMemory(Tpl.FAppleStorageCA);
					return;
				}
			}

			// The trust storage reads the system keychain and the system root keychain.
			if (FAppleStorageTrust == null)
			{
				FAppleStorageTrust = new SBAppleCertStorage.TElAppleCertStorage();
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageTrust).ReadOnly = true;
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageTrust).Keychains.BeginUpdate();
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageTrust).Keychains.Add("/Library/Keychains/System.keychain");
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageTrust).Keychains.Add("/System/Library/Keychains/SystemRootCertificates.keychain");
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageTrust).Keychains.EndUpdate();
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageTrust).PreloadCertificates();
			}
			if (FAppleStorageCA == null)
			{
				FAppleStorageCA = new SBAppleCertStorage.TElAppleCertStorage();
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageCA).ReadOnly = true;
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageCA).Keychains.BeginUpdate();
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageCA).Keychains.Add("/Library/Keychains/apsd.keychain");
				// The system CA keychain is added only if the file exists on this machine.
				if (File.Exists("/System/Library/Keychains/SystemCACertificates.keychain"))
				{
					((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageCA).Keychains.Add("/System/Library/Keychains/SystemCACertificates.keychain");
				}
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageCA).Keychains.EndUpdate();
				((SBAppleCertStorage.TElAppleCertStorage)FAppleStorageCA).PreloadCertificates();
			}
		}

		/// <summary>
		/// Unlike the Windows and Apple variants, this checks no flag bit; Validate calls it
		/// whenever UseSystemStorages is true.
		/// </summary>
		public void InitializeNetStandardStorages()
		{
			// Use shared system certificate storages if allowed
			if (__Global.G_UseSharedSystemStorages)
			{
				TElX509CertificateValidator Tpl = __Global.GetCertificateValidatorTpl();
				if (Tpl != this)
				{
					if (FNetStdStorageTrust == null)
						FNetStdStorageTrust = CopyCertificatesToMemory(Tpl.FNetStdStorageTrust);
					if (FNetStdStorageCA == null)
						FNetStdStorageCA = CopyCertificatesToMemory(Tpl.FNetStdStorageCA);
					if (FNetStdStorageBlocked == null)
						FNetStdStorageBlocked = CopyCertificatesToMemory(Tpl.FNetStdStorageBlocked);

					return;
				}
			}

			// Each storage starts as an empty memory storage and is then handed to gcc with the
			// matching store name: Root, CertificateAuthority or Disallowed.
			if (FNetStdStorageTrust == null)
			{
				FNetStdStorageTrust = new TElMemoryCertStorage();
				gcc(FNetStdStorageTrust, System.Security.Cryptography.X509Certificates.StoreName.Root);
			}
			if (FNetStdStorageCA == null)
			{
				FNetStdStorageCA = new TElMemoryCertStorage();
				gcc(FNetStdStorageCA, System.Security.Cryptography.X509Certificates.StoreName.CertificateAuthority);
			}
			if (FNetStdStorageBlocked == null)
			{
				FNetStdStorageBlocked = new TElMemoryCertStorage();
				gcc(FNetStdStorageBlocked, System.Security.Cryptography.X509Certificates.StoreName.Disallowed);
			}
		}

		/// <summary>
		/// Entry point for one validation run. ValidityMoment is stored in FCurrentValidityMoment
		/// for later checks, and Validity and Reason start at cvOk and 0 before InternalValidate
		/// fills them.
		/// </summary>
		public void Validate(TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates,
			bool CompleteChainValidation, DateTime ValidityMoment, ref TSBCertificateValidity Validity,
			ref int Reason)
		{
			FCurrentValidityMoment = ValidityMoment;

			// The system storages are loaded lazily here, before any chain building uses them.
			if (UseSystemStorages && (FSystemStoreFlags & 1) == 1)
				InitializeWinStorages();
			if (UseSystemStorages && (FSystemStoreFlags & 2) == 2)
				InitializeAppleStorages();
			if (UseSystemStorages)
				InitializeNetStandardStorages();

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			Validity = TSBCertificateValidity.cvOk;
			Reason = 0;

			// Chain certificates and used validation info from any earlier run are cleared, so
			// results do not carry over between calls.
			FChainCertificates.Clear();
			ClearUsedValidationInfo();

			// The start tick is recorded just before InternalValidate runs.
			FValidationStart = SBUtils.__Global.GetTickCount();
			InternalValidate(Certificate, AdditionalCertificates, CompleteChainValidation,
				ValidityMoment, null, ref Validity, ref Reason);
		}

		/// <summary>
		/// Validates at the current UTC time with no additional certificates and without complete
		/// chain validation.
		/// </summary>
		public void Validate(TElX509Certificate Certificate, ref TSBCertificateValidity Validity,
			ref int Reason)
		{
			Validate(Certificate, null, false, System.DateTime.UtcNow, ref Validity, ref Reason);
		}

	}
}
