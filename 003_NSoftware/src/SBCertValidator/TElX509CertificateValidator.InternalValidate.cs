/*
 * Validates one certificate by walking its possible issuer chains breadth-first, one tree level
 * per pass of the main loop. oldEntries holds the certificates of the current level. Each one is
 * checked against the caches, the block list, trust, key strength and its validity period. Its CA
 * candidates are then found in a merged storage or requested through an event, and each candidate
 * gets a signature and revocation check. The candidate sub-entries are reduced by FilterResults
 * and become the next level's entries, while per-level results are folded into the ref Validity
 * and Reason. A trusted intermediate may record crossValidity, which the chosen
 * cross-certification strategy can apply after the loop, and results go through an interim cache
 * into the main cache.
 */
using System;
using System.Runtime;
using System.Security;
using SBConstants;
using SBThreading;
using SBTypes;
using SBUtils;
using SBVCLUtils;
using SBSRS;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBSymmetricCrypto;
using SBSHA;
using SBBlat;
using SBMD;
using SBEdwardsCurve;
using SBECNamedCurvesHelpers;
using SBRandom;
using SBECNamedCurves;
using SBEncryptedPrivateKeyInfo;
using SBPublicKeyCrypto;
using SBRSA;
using SBPrivateKeyInfo;
using SBMath;
using SBDSA;
using SBPKCS5;
using SBPFX;
using SBPEM;
using SBBlowfish;
using SBCustomCertStorage;
using SBX509Utils;
using SBRDN;
using SBInteger; 
using SBRegistry;
using SBDigestInfo;
using SBCMSAttributes;
using SBPKCS9;
using SBAlgConnectComp;
using SBBaseClasses;
using SBLists;
using SBStrUtils;
using SBHTTPCommon;
using SBHTTPConnectionOwner;
using SBHTTPDefaultTransport;
using SBHTTPSConnection;
using SBHTTPSParser;
using SBCertValidatorUtils;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBCertValidator.__Global;

namespace SBCertValidator
{
	public partial class TElX509CertificateValidator : TSBControlBase
	{
		/// <summary>
		/// Writes its outcome to Validity and Reason. Several paths OR bits into the caller's
		/// incoming Reason instead of replacing it, so callers should pass an initialised value.
		/// ValidationStack holds the certificates already being validated by outer calls.
		/// </summary>
		protected internal void InternalValidate(TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates,
			bool CompleteChainValidation, DateTime ValidityMoment, ArrayList ValidationStack, 
			ref TSBCertificateValidity Validity, ref int Reason)
		{
			PathEntry lEntry;
			TElX509Certificate cert;
			bool isTrusted;
			bool selfSigned;
			TSBCertificateValidity validity;
			int reason;
			TSBCertificateValidity cvgen;
			int genReason;
			TSBCertificateValidity crossValidity;
			int crossReason;
			bool forceStop;
			bool chainStop;
			bool caStop;
			bool stopValidation;
			TSBCertificateValidity tempValidity;
			int tempReason;
			TElX509ChainEntryValidationResultList oldEntries;
			TElX509ChainEntryValidationResultList newEntries;
			TElX509ChainEntryValidationResultList subEntries;
			TElX509ChainEntryValidationResultList listValues;
			TElX509CACertificateList caCertificates;
			bool cacheBasedShouldStop;
			string debugString;
			TElMemoryCertStorage mergedCerts;
			TElCacheCertStorage interimCache;
			TElX509Certificate cloned;
			object obj;

			// lEntry carries the current tree depth and certificate, and is passed by ref to the
			// key-strength and CA-signing checks.
			lEntry = new PathEntry(this);
			lEntry.CurrPathLen = 0;
			selfSigned = false;
			chainStop = false;
			isTrusted = false;
			validity = TSBCertificateValidity.cvOk;
			reason = 0;
			cvgen = TSBCertificateValidity.cvOk;
			genReason = 0;

			// A null certificate yields cvStorageError and leaves Reason untouched.
			if (Certificate == null)
			{
				Validity = TSBCertificateValidity.cvStorageError;
				return;
			}

			// Guards against re-entry for a certificate already under validation in an outer call:
			// the result is cvChainUnvalidated with bit 8192 added to the existing Reason.
			if (CertificatePresentInStack(Certificate, ValidationStack))
			{
				Validity = TSBCertificateValidity.cvChainUnvalidated;
				Reason = Reason | 8192;
				return;
			}

			// The && order means the found-in-cache event fires only on a real cache hit, and the
			// handler's return value decides whether the cached result is used.
			if (FCacheValidationResults && IsCertificateInCache(Certificate, ValidityMoment, ref cvgen, ref genReason) &&
				TriggerCertificateFoundInCache(Certificate, cvgen, genReason))
			{
				GetDefaultLogger().AddLogEntry("Certificate " + Certificate.SubjectRDN.SaveToDNString() + 
					" found in the cache (validity: " + GetDefaultLogger().GetValidityString(cvgen) + ", reason: " +
					GetDefaultLogger().GetValidityReasonString(genReason) + "), skipping the validation routine");
				Validity = cvgen;
				Reason = genReason;
				return;
			}

			// The time budget is measured from FValidationStart, which this method never sets, so
			// it spans the whole validation run; a value of 0 disables the limit.
			if ((FMaxValidationTime > 0) && (TickDiff(FValidationStart, GetTickCount()) > FMaxValidationTime))
			{
				GetDefaultLogger().AddLogEntry("Maximum validation time (" + IntToStr(FMaxValidationTime) + "ms) exceeded, exiting");
				Validity = TSBCertificateValidity.cvInvalid;
				Reason = 4096;
				return;
			}

			// All work is done on a clone with its Chain cleared, so the caller's certificate
			// object is never processed directly.
			cloned = new TElX509Certificate(null);

			// mergedCerts pools the additional certificates and the certificate's own chain as the
			// search space for FindCA, with each copy's Chain cleared.
			mergedCerts = new TElMemoryCertStorage(null);

			try
			{
				Certificate.Clone(cloned, false);
				cloned.Chain = null;

				if (AdditionalCertificates != null)
				{
					for (int i = 0; i <= AdditionalCertificates.Count - 1; i++)
					{
						mergedCerts.Add(AdditionalCertificates[i], false);
						(mergedCerts[i] as TElX509Certificate).Chain = null;
					}
				}
				if (Certificate.Chain != null)
				{
					for (int i = 0; i <= Certificate.Chain.Count - 1; i++)
					{
						mergedCerts.Add(Certificate.Chain[i], false);
						(mergedCerts[mergedCerts.Count - 1] as TElX509Certificate).Chain = null;
					}
					// The chain certificates are also imported into the FChainCertificates field,
					// so they outlive this call.
					FChainCertificates.ImportFrom(Certificate.Chain, false);
				}

				caCertificates = new TElX509CACertificateList();
				oldEntries = new TElX509ChainEntryValidationResultList();
				newEntries = new TElX509ChainEntryValidationResultList();
				subEntries = new TElX509ChainEntryValidationResultList();
				listValues = new TElX509ChainEntryValidationResultList();
				interimCache = new TElCacheCertStorage(null);

				try
				{
					// Level 0 holds only the clone, starting at cvOk with reason 0; its stack is
					// seeded with the caller's stack so cycle detection spans nested calls.
					oldEntries.Add(cloned, TSBCertificateValidity.cvOk, 0, false, true, false);
					if (ValidationStack != null)
					{
						for (int i = 0; i <= ValidationStack.Count - 1; i++)
							oldEntries[0].ValidationStack.Add(ValidationStack[i]);
					}

					stopValidation = false;
					// crossValidity becomes cvOk only through a main-cache OK hit or a trusted
					// certificate that validated OK under a strategy that keeps going; it is
					// applied after the loop.
					crossValidity = TSBCertificateValidity.cvInvalid;
					crossReason = 0;

					while (oldEntries.Count != 0)
					{
						// process each record in oldEntries, placing the results to newEntries
						// after the cycle is finished, copy newEntries to oldEntries and store
						// the validation result in listValues

						if ((FMaxValidationTime > 0) && (TickDiff(FValidationStart, GetTickCount()) > FMaxValidationTime))
						{
							GetDefaultLogger().AddLogEntry("Maximum validation time (" + IntToStr(FMaxValidationTime) + "ms) exceeded, exiting");
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = 4096;
							return;
						}

						GetDefaultLogger().AddLogEntry("Starting validation of certificate tree level #" + IntToStr(lEntry.CurrPathLen) + 
							" (total entries: " + IntToStr(oldEntries.Count) + ")");
						// Both lists are reused across levels: listValues gets one result per
						// processed entry, and newEntries collects the next level's candidates.
						listValues.Clear();
						newEntries.Clear();
						for (int j = 0; j <= oldEntries.Count - 1; j++)
						{
							GetDefaultLogger().AddLogEntry("Processing tree level #" + IntToStr(lEntry.CurrPathLen) + " entry #" + IntToStr(j + 1));
							lEntry.CurrentCertificate = oldEntries[j].Certificate;
							// Each branch carries its own stack copy, so a cycle cuts off only
							// that branch with cvChainUnvalidated and bit 8192 while sibling
							// entries continue.
							if (CertificatePresentInStack(lEntry.CurrentCertificate, oldEntries[j].ValidationStack))
							{
								GetDefaultLogger().AddLogEntry("Certificate entry found in the validation stack, indicating a cycle in the certificate chain (graph). " +
									"Proceeding with this subchain will result in an infinite loop. Exiting with Storage Error/Failure sub-result.");
								listValues.Add(lEntry.CurrentCertificate, TSBCertificateValidity.cvChainUnvalidated, 8192, false, true, false);
								continue;
							}

							cacheBasedShouldStop = false;

							string cacheType = "";

							// The main cache is consulted first and the interim cache second; the
							// interim cache lives only for this call and holds results of
							// certificates already processed in it.
							if (FCacheValidationResults)
							{
								if (IsCertificateInCache(lEntry.CurrentCertificate, ValidityMoment, ref cvgen, ref genReason))
								{
									cacheType = "main";
									cacheBasedShouldStop = true;
								}
								else if (IsCertificateInInterimCache(interimCache, lEntry.CurrentCertificate, ValidityMoment, ref cvgen, ref genReason))
								{
									cacheType = "interim";
									cacheBasedShouldStop = true;
								}

								if (cacheBasedShouldStop)
									cacheBasedShouldStop = TriggerCertificateFoundInCache(lEntry.CurrentCertificate, cvgen, genReason);
							}

							if (cacheBasedShouldStop)
							{
								GetDefaultLogger().AddLogEntry("Certificate " + lEntry.CurrentCertificate.SubjectRDN.SaveToDNString() + 
									" found in the " + cacheType + " cache with validity " + GetDefaultLogger().GetValidityString(cvgen) + " and reason " +
									GetDefaultLogger().GetValidityReasonString(genReason));

								GetDefaultLogger().AddLogEntry("Using the cached validation result for the current subpath and jumping over to the next subpath");

								// The cached result is combined with the validity and reason left
								// by the last processed entry or the last FilterResults call,
								// which are cvOk and 0 on the first entry.
								GetCumulativeValidity(validity, reason, cvgen, genReason, ref cvgen, ref genReason);

								GetDefaultLogger().AddLogEntry("Cumulative validity (current + cached) is " + GetDefaultLogger().GetValidityString(cvgen) +
									", reason is " + GetDefaultLogger().GetValidityReasonString(genReason));

								// Only main-cache hits count as a cross result; interim entries
								// are not final outcomes.
								if ((cacheType.Equals("main")) && (cvgen == TSBCertificateValidity.cvOk))
								{
									crossValidity = cvgen;
									crossReason = genReason;
								}
								listValues.Add(lEntry.CurrentCertificate, cvgen, genReason, false, true, false); 
								AddUsedCertificate(lEntry.CurrentCertificate);
							}
							else
							{
								GetDefaultLogger().AddLogEntry("Certificate " + lEntry.CurrentCertificate.SubjectRDN.SaveToDNString() + 
									" not present in the cache, or validation result caching is turned off. Running the full validation procedure.");

								// The current certificate is pushed before processing so every
								// sub-entry copied from this stack sees it, and a later cycle back
								// to it is caught.
								oldEntries[j].ValidationStack.Add(lEntry.CurrentCertificate);

								subEntries.Clear();
								isTrusted = false;
								selfSigned = false;

								// certificate validation event
								TriggerBeforeProcessing(lEntry.CurrentCertificate, oldEntries[j].Validity, oldEntries[j].Reason);

								GetDefaultLogger().CertificateProcessingBegin(lEntry.CurrentCertificate, oldEntries[j].Validity, oldEntries[j].Reason);

								AddUsedCertificate(lEntry.CurrentCertificate);
								// Processing starts from the validity and reason inherited from
								// the parent's sub-entry, which for the root is cvOk and 0.
								validity = oldEntries[j].Validity;
								reason = oldEntries[j].Reason;
								forceStop = false;

								// A blocked certificate becomes cvInvalid with bit 2048, and
								// processing stops unless FValidateInvalidCertificates asks to
								// continue.
								if (CertificateIsBlocked(lEntry.CurrentCertificate))
								{
									GetDefaultLogger().AddLogEntry("Certificate is blocked");
									validity = TSBCertificateValidity.cvInvalid;
									reason = reason | 2048;
									if ((!FValidateInvalidCertificates))
										forceStop = true;
								}

								if (!forceStop)
								{
									// When forceStop is already set the trust lookup is skipped,
									// so isTrusted stays false.
									isTrusted = CheckIfTrusted(lEntry.CurrentCertificate);
								}

								if (isTrusted)
								{
									GetDefaultLogger().AddLogEntry("Certificate is explicitly trusted");
								}

								// The key strength check is skipped for trusted certificates
								// unless CheckStrongAlgorithmForTrusted is set. The weak-algorithm
								// bit is always recorded, but the certificate becomes invalid only
								// under wahError.
								if (!forceStop && ((!isTrusted) || (CheckStrongAlgorithmForTrusted)) && (FWeakAlgorithmHandlingMode != TSBWeakAlgorithmHandlingMode.wahIgnore) &&
									(!IsCertificateKeyAlgorithmStrongEnough(ref lEntry, lEntry.CurrentCertificate)))
								{
									reason = reason | 16384;

									if (FWeakAlgorithmHandlingMode == TSBWeakAlgorithmHandlingMode.wahError)
									{
										validity = TSBCertificateValidity.cvInvalid;
										if (!FValidateInvalidCertificates)
											forceStop = true;
									}
								}

								// The period is checked for untrusted certificates, and for
								// trusted ones only with CheckValidityPeriodForTrusted. A trusted
								// certificate that is still cvOk stops the chain walk unless
								// complete validation is forced for trusted certificates.
								if ((!forceStop) && (isTrusted && CheckValidityPeriodForTrusted || (!isTrusted)))
								{
									GetDefaultLogger().AddLogEntry("Checking validity period (should be valid on " +
										DateToString(ValidityMoment) + ")");
									if (CheckValidityPeriod(lEntry.CurrentCertificate, ValidityMoment, ref validity, ref reason))
										GetDefaultLogger().AddLogEntry("  validity period is good");
									else
										GetDefaultLogger().AddLogEntry("  validity period requirement is violated");

									if ((isTrusted) && (validity == TSBCertificateValidity.cvOk) && (!FForceCompleteChainValidationForTrusted))
									{
										forceStop = true;
									}
								}
								else if (!FForceCompleteChainValidationForTrusted)
								{
									forceStop = true;
								}

								// Any invalid result so far halts deeper checks unless
								// FValidateInvalidCertificates is set.
								if ((validity == TSBCertificateValidity.cvInvalid) && (!FValidateInvalidCertificates))
								{
									forceStop = true;
								}

								caCertificates.Clear();

								// Self-signed certificates, and trusted ones unless complete
								// validation is forced, skip the CA lookup. The single null
								// placeholder makes the per-CA loop below run exactly once.
								if (((!lEntry.CurrentCertificate.SelfSigned) && isTrusted && (!FForceCompleteChainValidationForTrusted)) || (lEntry.CurrentCertificate.SelfSigned))
								{
									cert = null;
									caCertificates.Add(null, false, false);
									GetDefaultLogger().AddLogEntry("Certificate is self-signed or trusted, no chain validation will be performed");
								}
								else
								{
									GetDefaultLogger().AddLogEntry("Certificate is not self-signed, so looking for its CA(s)");

									FindCA(mergedCerts, lEntry.CurrentCertificate, caCertificates);

									int idx = 0;
									// The event handler may reject candidates; idx is not advanced
									// after a removal because the next item shifts into that slot.
									while (idx < caCertificates.Count)
									{
										if (!TriggerCACertificateFound(lEntry.CurrentCertificate, caCertificates[idx].Certificate, caCertificates[idx].Trusted))
											caCertificates.Remove(idx);
										else
											idx++;
									}

									// With no candidates the event may supply one, which is
									// remembered in FCachedCACertificates. An entry is added even
									// when it is null, so the loop still runs and reports the CA
									// as missing.
									if (caCertificates.Count == 0)
									{
										GetDefaultLogger().AddLogEntry("No CA certificates have been found");
										cert = null;

										TriggerCACertificateNeeded(lEntry.CurrentCertificate, ref cert);

										if (cert != null)
											FCachedCACertificates.Add(cert, false);

										caCertificates.Add(cert, false, true);
									}
									else
									{
										GetDefaultLogger().AddLogEntry(IntToStr(caCertificates.Count) + " CA certificate(s) have been found:");
										for (int i = 0; i <= caCertificates.Count - 1; i++)
										{
											debugString = (caCertificates[i].Trusted ? " (trusted)" : "");
											GetDefaultLogger().AddLogEntry("  - " + GetCertIdentifierForLogger(caCertificates[i].Certificate, false) + debugString);
										}
									}
								}

								if (caCertificates.Count == 0)
									GetDefaultLogger().AddLogEntry("WARNING: Inconsistent state reached. CA list is empty while it shouldn't.");

								for (int i = 0; i <= caCertificates.Count - 1; i++)
								{
									cert = caCertificates[i].Certificate as TElX509Certificate;

									GetDefaultLogger().AddLogEntry("Processing CA certificate " + IntToStr(i + 1) + " of " + IntToStr(caCertificates.Count) + 
										" (" + GetCertIdentifierForLogger(cert, true) + ")");

									// Each candidate starts from the certificate's own validity
									// and reason, so one candidate's failure never leaks into
									// another's result.
									tempValidity = validity;
									tempReason = reason;

									TriggerBeforeValidation(lEntry.CurrentCertificate, cert);

									GetDefaultLogger().CertificateValidationBegin(lEntry.CurrentCertificate, cert, tempValidity, tempReason);

									if (cert != null)
									{
										// selfSigned is set from the candidate's trusted flag, or
										// from isTrusted for a self-signed certificate, and is
										// stored on the sub-entry.
										selfSigned = caCertificates[i].Trusted;
										if (selfSigned)
										{
											GetDefaultLogger().AddLogEntry("The processed CA certificate is explicitly trusted");
										}
										else
										{
											GetDefaultLogger().AddLogEntry("The processed CA certificate is not explicitly trusted");
										}
									}
									else
									{
										GetDefaultLogger().AddLogEntry("CA entry is NULL, meaning this certificate is either self-signed (OK), " +
											"or we were unable to retrieve a CA certificate for it (not that good)");
										if (lEntry.CurrentCertificate.SelfSigned)
										{
											GetDefaultLogger().AddLogEntry("This certificate is self-signed");
											if (isTrusted)
												selfSigned = true;
										}
									}

									if (!forceStop)
									{
										// A self-signed certificate is checked against its own
										// key. A good signature gives cvOk when trusted and
										// cvSelfSigned otherwise, and the implicit-trust option
										// below promotes cvSelfSigned to cvOk.
										if (lEntry.CurrentCertificate.SelfSigned)
										{
											GetDefaultLogger().AddLogEntry("Certificate is self-signed and is a CA for itself");

											cert = lEntry.CurrentCertificate as TElX509Certificate;

											isTrusted = selfSigned;
											if (!(lEntry.CurrentCertificate as TElX509Certificate).Validate())
											{
												GetDefaultLogger().AddLogEntry("Certificate signature is invalid");
												tempReason = tempReason | 16;
												tempValidity = TSBCertificateValidity.cvInvalid;
											}
											else
											{
												GetDefaultLogger().AddLogEntry("Certificate signature is OK");
												if (isTrusted)
													tempValidity = TSBCertificateValidity.cvOk;
												else
													tempValidity = TSBCertificateValidity.cvSelfSigned;
											}

											if (FImplicitlyTrustSelfSignedCertificates && (tempValidity == TSBCertificateValidity.cvSelfSigned))
												tempValidity = TSBCertificateValidity.cvOk;
										}
										else if (cert == null)
										{
											GetDefaultLogger().AddLogEntry("CA certificate not found for this certificate, can't proceed with chain validation");
											GetDefaultLogger().AddLogEntry("(certificate expected: " + (lEntry.CurrentCertificate as TElX509Certificate).IssuerRDN.SaveToDNString() + ")");

											tempValidity = TSBCertificateValidity.cvInvalid;
											tempReason = tempReason | 32;
										}
										else
										{
											// Bit 32 may be inherited from an earlier failure, so
											// it is cleared once a CA is available. The CA's right
											// to sign is checked first (bit 64), and the signature
											// is verified only if that check passes (bit 16).
											tempReason &= ~32;

											GetDefaultLogger().AddLogEntry("Checking CA certificate extensions");

											bool canachor = IsCertificateAllowedForSigningChildCertificates(ref lEntry, lEntry.CurrentCertificate as TElX509Certificate, cert);

											if (!canachor)
											{
												tempValidity = TSBCertificateValidity.cvInvalid;
												tempReason = tempReason | 64;
											}
											else if (!((lEntry.CurrentCertificate as TElX509Certificate).ValidateWithCA(cert)))
											{
												GetDefaultLogger().AddLogEntry("Certificate signature is invalid");
												tempReason = tempReason | 16;
												tempValidity = TSBCertificateValidity.cvInvalid;
											}
										}

										// Revocation is checked for every non-self-signed
										// certificate, and for self-signed ones only with
										// FForceRevocationCheckForRoot. Each check runs only if
										// enabled and the candidate is not already invalid, unless
										// invalid certificates are still being validated.
										if (((!lEntry.CurrentCertificate.SelfSigned) || FForceRevocationCheckForRoot))
										{
											GetDefaultLogger().AddLogEntry("Running revocation check");
											
											// revocation check
											bool crlChecked = false;
											bool ocspChecked = false;
											bool crlOverDeltaChecked = false;
											bool ocspOverDeltaChecked = false;

											// rcpCheckBoth runs CRL then OCSP unconditionally. The
											// prefer modes run the second method only when the
											// first reported not checked or set its bit (256 after
											// OCSP, 128 after CRL). Any other preference value
											// runs no revocation check here.
											if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpCheckBoth)
											{
												GetDefaultLogger().AddLogEntry("Revocation check preference: CRL and OCSP");

												if (this.CheckCRL && ((tempValidity != TSBCertificateValidity.cvInvalid) || FValidateInvalidCertificates))
													PerformCRLCheck(mergedCerts, lEntry.CurrentCertificate as TElX509Certificate, cert, ValidityMoment, oldEntries[j].ValidationStack, ref tempValidity, ref tempReason, ref crlChecked, ref crlOverDeltaChecked);

												if (this.CheckOCSP && ((tempValidity != TSBCertificateValidity.cvInvalid) || FValidateInvalidCertificates))
													PerformOCSPCheck(mergedCerts, lEntry.CurrentCertificate as TElX509Certificate, cert, ValidityMoment, oldEntries[j].ValidationStack, ref tempValidity, ref tempReason, ref ocspChecked, ref ocspOverDeltaChecked);
											}
											else if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpPreferOCSP)
											{
												GetDefaultLogger().AddLogEntry("Revocation check preference: OCSP then CRL");

												if (this.CheckOCSP && ((tempValidity != TSBCertificateValidity.cvInvalid) || FValidateInvalidCertificates))
													PerformOCSPCheck(mergedCerts, lEntry.CurrentCertificate as TElX509Certificate, cert, ValidityMoment, oldEntries[j].ValidationStack, ref tempValidity, ref tempReason, ref ocspChecked, ref ocspOverDeltaChecked);

												if (!ocspChecked || ((tempReason & 256) == 256))
												{
													GetDefaultLogger().AddLogEntry("OCSP check was not possible or unsuccessful, proceeding with CRL check");
													if (this.CheckCRL && ((tempValidity != TSBCertificateValidity.cvInvalid) || FValidateInvalidCertificates))
														PerformCRLCheck(mergedCerts, lEntry.CurrentCertificate as TElX509Certificate, cert, ValidityMoment, oldEntries[j].ValidationStack, ref tempValidity, ref tempReason, ref crlChecked, ref crlOverDeltaChecked);
												}
											}
											else if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpPreferCRL)
											{
												GetDefaultLogger().AddLogEntry("Revocation check preference: CRL then OCSP");

												if (this.CheckCRL && ((tempValidity != TSBCertificateValidity.cvInvalid) || FValidateInvalidCertificates))
													PerformCRLCheck(mergedCerts, lEntry.CurrentCertificate as TElX509Certificate, cert, ValidityMoment, oldEntries[j].ValidationStack, ref tempValidity, ref tempReason, ref crlChecked, ref crlOverDeltaChecked);

												if (!crlChecked || ((tempReason & 128) == 128))
												{
													GetDefaultLogger().AddLogEntry("CRL check was not possible or unsuccessful, proceeding with OCSP check");
													if (this.CheckOCSP && ((tempValidity != TSBCertificateValidity.cvInvalid) || FValidateInvalidCertificates))
														PerformOCSPCheck(mergedCerts, lEntry.CurrentCertificate as TElX509Certificate, cert, ValidityMoment, oldEntries[j].ValidationStack, ref tempValidity, ref tempReason, ref ocspChecked, ref ocspOverDeltaChecked);
												}
											}

											// This applies only when the generic mandatory flag is
											// set and neither specific one is. It invalidates when
											// at least one check ran but neither OverDelta flag
											// came back true, and leaves the result unchanged when
											// no check ran at all.
											if ((!FMandatoryCRLCheck) && (!FMandatoryOCSPCheck) && (FMandatoryRevocationCheck))
											{
												if ((crlChecked || ocspChecked) && !(crlOverDeltaChecked || ocspOverDeltaChecked))
												{
													tempValidity = TSBCertificateValidity.cvInvalid;
													GetDefaultLogger().AddLogEntry("Failed to retrieve adequate revocation information");
												}

											}

											GetDefaultLogger().AddLogEntry("Revocation check completed");
										}
									}

									// caStop is true when the candidate validated OK or a complete
									// chain is requested; the after-validation handler may change
									// it before it is stored.
									caStop = (tempValidity == TSBCertificateValidity.cvOk) || CompleteChainValidation;

									// For a self-signed certificate cert was pointed at the
									// certificate itself; resetting it makes the logger, the event
									// and the sub-entry see no separate CA.
									if (cert == lEntry.CurrentCertificate)
										cert = null;

									GetDefaultLogger().CertificateValidationEnd(lEntry.CurrentCertificate, cert, tempValidity, tempReason);

									TriggerAfterValidation(lEntry.CurrentCertificate, cert, ref tempValidity, ref tempReason, ref caStop);
									// The sub-entry inherits a copy of the parent's stack, which
									// already contains the current certificate, so its own cycle
									// check works at the next level.
									int iDx = subEntries.Add(cert, tempValidity, tempReason, selfSigned, caStop, true);
									for (int k = 0; k <= oldEntries[j].ValidationStack.Count - 1; k++)
									{
										subEntries[iDx].ValidationStack.Add(oldEntries[j].ValidationStack[k]);
									}
								}
							
								// Reduces all candidate outcomes for this certificate into a
								// single validity, reason, selfSigned and chainStop, which are
								// recorded as this entry's level result.
								FilterResults(subEntries, lEntry.CurrentCertificate, CompleteChainValidation, ref validity, ref reason, ref selfSigned, ref chainStop);
								listValues.Add(lEntry.CurrentCertificate, validity, reason, selfSigned, chainStop, false);
								// Under the pessimistic or no-cross-certification strategy, any
								// non-OK certificate ends the whole validation at once unless a
								// complete chain is requested.
								if ((!CompleteChainValidation) && (validity != TSBCertificateValidity.cvOk) && ((FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsPessimistic) || (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification))) 
								{
									GetDefaultLogger().AddLogEntry("Current level CA validity is not OK. Current processing strategy instructs us to terminate the validation process.");
									Validity = validity;
									Reason = reason;
									newEntries.Clear();
									stopValidation = true;
								}
								else if ((validity == TSBCertificateValidity.cvOk) && (isTrusted))
								{
									GetDefaultLogger().AddLogEntry("At least one CA certificate is trusted");
									if ((!FForceCompleteChainValidationForTrusted) && (!CompleteChainValidation) && ((FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic) || (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsSmart) || (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification)))
									{
										GetDefaultLogger().AddLogEntry("We are instructed not to perform chain validation for it");
										Validity = validity;
										Reason = reason;
										newEntries.Clear();
										stopValidation = true;
									}
									else
									{
										GetDefaultLogger().AddLogEntry("But we are instructed to continue the validation until the whole chain is processed");
										crossValidity = validity;
										crossReason = reason;
									}
								}
								GetDefaultLogger().CertificateProcessingEnd(lEntry.CurrentCertificate, validity, reason);

								// certificate validation event
								chainStop = !stopValidation;
								TriggerAfterProcessing(lEntry.CurrentCertificate, ref validity, ref reason, ref chainStop);
								stopValidation = !chainStop;

								if (FCacheValidationResults)
								{
									GetDefaultLogger().AddLogEntry("Adding certificate " + lEntry.CurrentCertificate.SubjectRDN.SaveToDNString() +
										" to the interim cache");

									// Each certificate's result goes to the interim cache so later
									// branches of this run can reuse it.
									AddCertificateToInterimCache(interimCache, lEntry.CurrentCertificate, ValidityMoment, validity, reason);
								}

								// This break skips the remaining entries of the level and leaves
								// this entry's sub-entries out of newEntries.
								if (stopValidation)
								{ 
									GetDefaultLogger().AddLogEntry("Terminating CA validation loop");
									break;
								}

								// The candidate sub-entries move into newEntries and become the
								// certificates processed at the next level.
								AppendResults(subEntries, newEntries);
							}

						}

						GetDefaultLogger().AddLogEntry("Finished processing tree level #" + IntToStr(lEntry.CurrPathLen));
						GetDefaultLogger().AddLogEntry("Generating cumulative 'per-level' results out of " + IntToStr(listValues.Count) + " individual results");
						// Combines every entry result of this level into one level validity and
						// reason.
						FilterResults(listValues, null, CompleteChainValidation, ref validity, ref reason, ref selfSigned, ref chainStop);

						GetDefaultLogger().AddLogEntry("Level validity is " + GetDefaultLogger().GetValidityString(validity) + ", reason is " +
							GetDefaultLogger().GetValidityReasonString(reason) + "; flagging that as interim final validity.");
						// The current certificate is the clone only on level 0, whose result
						// replaces Validity and Reason. Deeper levels only downgrade cvOk to
						// cvChainUnvalidated and OR in their reasons: level 0 cvOk with 0, then
						// level 1 cvInvalid with 32, gives cvChainUnvalidated with 32.
						if (lEntry.CurrentCertificate == cloned)
						{
							Validity = validity;
							Reason = reason;
						}
						else
						{
							if ((Validity == TSBCertificateValidity.cvOk) && (validity != TSBCertificateValidity.cvOk))
								Validity = TSBCertificateValidity.cvChainUnvalidated;
							if (reason != 0)
								Reason = Reason | reason;
						}

						if (stopValidation)
						{
							GetDefaultLogger().AddLogEntry("Terminating main validation loop");
							break;
						}
						// The lists are swapped rather than reallocated; the processed list is
						// cleared at the top of the next pass before it is reused.
						TElX509ChainEntryValidationResultList temp = oldEntries;
						oldEntries = newEntries;
						newEntries = temp;
						lEntry.CurrPathLen += 1;
						GetDefaultLogger().AddLogEntry("Proceeding to tree level #" + IntToStr(lEntry.CurrPathLen) + 
							" with " + IntToStr(oldEntries.Count) + " certificates");
					}

					// A trusted intermediate overrides the final result under the optimistic,
					// smart and no-cross strategies. Under any other strategy it does so only when
					// the final result is already cvOk or cvChainUnvalidated.
					if (crossValidity == TSBCertificateValidity.cvOk)
					{
						GetDefaultLogger().AddLogEntry("One of intermediary CA certificates is trusted, checking if we can pass that as the final validation result");
						if (((CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic) || (CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsSmart) || (CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification)))
						{
							Validity = crossValidity;
							Reason = crossReason;
							GetDefaultLogger().AddLogEntry("Yes, the chosen strategy allows us to do that");
						}
						else if (((Validity == TSBCertificateValidity.cvOk) || (Validity == TSBCertificateValidity.cvChainUnvalidated)))
						{
							Validity = crossValidity;
							Reason = crossReason;
							GetDefaultLogger().AddLogEntry("Yes, the chosen strategy and final validity allow us to do that");
						}
					}

					if (FCacheValidationResults)
					{
						GetDefaultLogger().AddLogEntry("Adding checked certificate to the main cache with validity " +
							GetDefaultLogger().GetValidityString(Validity) + " and reason " + GetDefaultLogger().GetValidityReasonString(Reason));

						// The final outcome is cached for the clone, keyed by ValidityMoment as in
						// the lookups above.
						AddCertificateToCache(cloned, ValidityMoment, Validity, Reason);

						if (Validity == TSBCertificateValidity.cvOk)
						{
							GetDefaultLogger().AddLogEntry("As the validation was successful, adding the contents of the interim cache to the main cache");

							// Intermediate results are kept only when the whole validation
							// succeeded; on any other outcome they are discarded together with the
							// interim cache.
							PersistentiateInterimCache(interimCache);
						}
					}
				}
				finally
				{
					// This also runs on the early return at the time-limit check, so the per-level
					// lists and the interim cache are always released.
					obj = interimCache;
					FreeAndNil(ref obj);
					obj = oldEntries;
					FreeAndNil(ref obj);
					obj = listValues;
					FreeAndNil(ref obj);
					obj = subEntries;
					FreeAndNil(ref obj);
					obj = newEntries;
					FreeAndNil(ref obj);
					obj = caCertificates;
					FreeAndNil(ref obj);
				}
			}
			finally
			{
				// This outer block releases the clone and the merged storage on every exit from
				// the try, including early returns.
				obj = cloned;
				FreeAndNil(ref obj);
				obj = mergedCerts;
				FreeAndNil(ref obj);
			}
		}
	}
}
