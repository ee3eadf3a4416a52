/*
 * Revocation checks for the certificate validator. RetrieveCRLs collects CRLs for a certificate
 * from the CRL cache, used and known storages, retriever downloads or, as a last resort, the
 * CRLNeeded event. ValidateOCSP and ValidateCRL decide whether an OCSP response or CRL is signed
 * by an acceptable signer whose own chain validates. Both validators share ValidationStack with
 * InternalValidate: each pushes its object on entry, removes it in a finally block, and stops with
 * Reason bit 8192 if the object is already there, which ends recursive loops. Problems are
 * reported by OR-ing bits into the caller's Reason and through the Trigger events, and
 * RetrieveCRLs can also throw when MandatoryCRLCheck is set.
 */
using System;
using System.Collections.Generic;

using SBUtils;
using SBConverter;
using SBX509;
using SBCustomCertStorage;
using SBMemoryCertStorage;
using SBPEMReader;
using SBX509Ext;
using SBActiveUtils;
using SBRDN;
using SBLDAPUtils;
using SBCRLStorage;
using SBCRL;
using SBOCSPClient;
using SBTimestamping;
using SBCryptoProv;
using SBRSA;
using SBDSA;
using SBECDSA;
using SBCustomCrypto;
using SBBaseClasses;
using SBX509Logger;
using SBSimpleCache;
using SBLists;
using SBTypes;
using SBEncoding;
using SBExtendedCertValidation;
using SBStrUtils;

namespace SBCertValidator
{
	public partial class TElX509CertificateValidator : TSBControlBase
	{
		/// <summary>
		/// Retrieves the CRLs for the certificate and returns the URI the CRL was downloaded from.
		/// </summary>
		protected internal string RetrieveCRLs(TElX509Certificate Certificate, TElX509Certificate CACertificate,
			TElCustomCRLStorage Storage, DateTime ValidityMoment, ref int Reason)
		{
			TElCustomCRLRetriever retriever = default(TElCustomCRLRetriever), usedRetriever = default(TElCustomCRLRetriever);
			TElDistributionPoint distributionPoint = default(TElDistributionPoint), implicitDP = default(TElDistributionPoint);
			TElGeneralName generalName = default(TElGeneralName);
			int pointIndex = default(int), nameIndex = default(int), index = default(int);
			bool nameProcessed = default(bool);
			string accessPoint = default(string);
			TElGeneralNames names = default(TElGeneralNames);
			TElAbstractCRL crl = default(TElAbstractCRL);
			int pointCount = default(int);
			TElCustomCRLStorage neededCRLs = default(TElCustomCRLStorage);
			TElRDNConverter rdnConverter = default(TElRDNConverter);
			int implicitCount = default(int);
			bool ownsCRL = default(bool), crlObtained = default(bool);
			// Set to an access point just before a download attempt and cleared when that attempt
			// gives no CRL, so the returned value is the access point of a download that produced
			// a CRL; cache hits leave it unchanged.
			string crlURI = "";
			object freedObject;
			ownsCRL = false;
			crl = null;
			distributionPoint = null;
			crlObtained = false;
			// Both objects are created and owned here and are freed in the outer finally, whether
			// the method returns or throws.
			neededCRLs = new TElMemoryCRLStorage();
			implicitDP = new TElDistributionPoint();
			try
			{
				// retriever used for downloading the CRL
				usedRetriever = null;
				// Explicit distribution points are read only when bit 4096 of Extensions.Included
				// is set; otherwise only the optional implicit point can be processed.
				if ((Certificate.Extensions.Included & 4096) > 0)
				{
					pointCount = Certificate.Extensions.CRLDistributionPoints.Count;
				}
				else
				{
					pointCount = 0;
				}
				// With FLookupCRLByNameIfDPNotPresent set, an extra distribution point is built
				// from the certificate itself and tried after the explicit ones.
				if (FLookupCRLByNameIfDPNotPresent)
				{
					SetupImplicitDP(Certificate, implicitDP);
					implicitCount = 1;
				}
				else
				{
					implicitCount = 0;
				}
				// The bound covers the explicit points plus the implicit one. For example, with 2
				// explicit points and the implicit point enabled, pointIndex runs 0, 1, 2, and
				// index 2 uses implicitDP.
				for (pointIndex = 0; pointIndex <= (pointCount - 1 + implicitCount); ++pointIndex)
				{
					GetDefaultLogger().AddLogEntry("Processing distribution point #" + (pointIndex + 1));
					if (pointIndex < pointCount)
					{
						distributionPoint = Certificate.Extensions.CRLDistributionPoints[pointIndex];
					}
					else
					{
						// The implicit point is a fallback: it is used only if no explicit point
						// produced a CRL, and otherwise the loop ends.
						if (!crlObtained)
						{
							distributionPoint = implicitDP;
						}
						else
						{
							break;
						}
					}
					if (distributionPoint != null)
					{
						// Distribution point names take priority; CRLIssuer names are used only
						// when there are none, and a point with neither is logged and skipped.
						if (distributionPoint.Name != null && distributionPoint.Name.Count > 0)
						{
							names = distributionPoint.Name;
						}
						else
						{
							if (distributionPoint.CRLIssuer != null && distributionPoint.CRLIssuer.Count > 0)
							{
								names = distributionPoint.CRLIssuer;
							}
							else
							{
								names = null;
							}
						}
						if (names != null)
						{
							nameProcessed = false;
							for (nameIndex = 0; nameIndex < names.Count; ++nameIndex)
							{
								generalName = names[nameIndex];
								if (generalName != null)
								{
									GetDefaultLogger().AddLogEntry("Looking for the CRL in the cache");
									// Lookup order: purge expired cache entries, search the CRL
									// cache, then FUsedCRLs only when the cache is disabled, then
									// each FKnownCRLs storage until the first match.
									FCRLManager.PurgeExpiredCRLs();
									crl = FindMatchingCRL(Certificate, distributionPoint, FCRLManager.CRLCache, ValidityMoment);
									if (crl == null && !FCRLManager.CRLCache.Enabled)
									{
										crl = FindMatchingCRL(Certificate, distributionPoint, FUsedCRLs, ValidityMoment);
									}

									if (crl == null)
									{
										for (index = 0; index <= (FKnownCRLs.Count - 1); ++index)
										{
											crl = FindMatchingCRL(Certificate, distributionPoint, (TElCustomCRLStorage)FKnownCRLs[index], ValidityMoment);
											if (crl != null)
											{
												break;
											}
										}
									}
									// A CRL found in a store whose NextUpdate is before
									// ValidityMoment counts as a miss, so a download is attempted
									// and replaces it.
									if (crl == null || crl.NextUpdate < ValidityMoment)
									{
										switch (generalName.NameType)
										{
											case TSBGeneralName.gnUniformResourceIdentifier:
												accessPoint = generalName.UniformResourceIdentifier;
												break;
											// A directory name is turned into a comma-separated DN
											// string with no leading separator, and that string is
											// passed to the retriever as the access point.
											case TSBGeneralName.gnDirectoryName:
												rdnConverter = new TElRDNConverter();
												rdnConverter.Separator = ",";
												rdnConverter.InsertSeparatorPrefix = false;
												try
												{
													accessPoint = rdnConverter.SaveToDNString(generalName.DirectoryName);
												}
												finally
												{
													freedObject = rdnConverter;
													SBUtils.__Global.FreeAndNil(ref freedObject);
													rdnConverter = (TElRDNConverter)freedObject;
												}
												break;
											// Other name types give an empty access point, so no
											// download is attempted for this name and the next
											// name is tried.
											default:
												accessPoint = "";
												break;
										}
										GetDefaultLogger().AddLogEntry("No suitable CRL found in the cache, using access point: " + accessPoint);
										if (accessPoint != "")
										{
											crlURI = accessPoint;
											retriever = GetCRLRetriever(generalName.NameType, accessPoint);
											try
											{
												usedRetriever = retriever;
												// The event handler receives the retriever from
												// GetCRLRetriever and may replace it or set it to
												// null; a null result is reported as error 1002 with
												// Reason bit 128.
												TriggerBeforeCRLRetrieverUse(Certificate, CACertificate, generalName.NameType, accessPoint, ref usedRetriever);
												if (usedRetriever != null)
												{
													GetDefaultLogger().AddLogEntry("Retrieving CRL from " + accessPoint);
													try
													{
														crl = usedRetriever.GetCRL(Certificate, CACertificate, generalName.NameType, accessPoint);
														if (crl != null)
														{
															GetDefaultLogger().AddLogEntry("CRL retrieved");
															// A downloaded CRL that is already past NextUpdate
															// at ValidityMoment is freed straight away, so it is
															// neither cached nor returned.
															if (crl.NextUpdate < ValidityMoment)
															{
																GetDefaultLogger().
																	AddLogEntry(
																		"CRL's next update is before the validation moment (CRL is effectively expired): CRL will be rejected");
																freedObject = crl;
																SBUtils.__Global.FreeAndNil(ref freedObject);
																crl = (TElAbstractCRL)freedObject;
															}

														}
														// Only a CRL downloaded and kept here is owned by
														// this method; CRLs found in caches or storages are
														// never freed here.
														ownsCRL = (crl != null);
													}
													catch (Exception ex)
													{
														// Exceptions are rethrown when
														// DefaultExceptionHandler returns true. Otherwise
														// the failure is logged, reported as error 1003 with
														// Reason bit 128, and the next name is tried.
														if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
															throw;

														GetDefaultLogger().AddLogEntry("Failed to retrieve CRL: " + ex.Message);
														crl = null;
														TriggerCRLError(Certificate, accessPoint, usedRetriever, 1003);
														Reason |= 128;
													}
												}
												else
												{
													GetDefaultLogger().AddLogEntry("Access point type not supported/disabled");
													crl = null;
													TriggerCRLError(Certificate, accessPoint, null, 1002);
													Reason |= 128;
												}
											}
											finally
											{
												if (retriever != null)
												{
													// The retriever from GetCRLRetriever is added to
													// FCRLRetrievers even when it was replaced or the
													// download failed.
													FCRLRetrievers.Add(retriever);
												}
											}
											if (crl != null)
											{
												GetDefaultLogger().AddLogEntry("CRL obtained");
												TriggerCRLRetrieved(Certificate, CACertificate, generalName.NameType, accessPoint, crl);
												// The CRL is added to the shared cache and to the
												// caller's Storage before the owned instance is
												// freed.
												FCRLManager.CRLCache.Add(crl);
												Storage.Add(crl);
												if (ownsCRL)
												{
													freedObject = crl;
													SBUtils.__Global.FreeAndNil(ref freedObject);
													crl = (TElAbstractCRL)freedObject;
													ownsCRL = false;
												}
												crlObtained = true;
												nameProcessed = true;
												break;
											}
											// No usable CRL came from this access point, so it
											// must not be reported as the source.
											crlURI = "";
										}
									}
									else
									{
										// A valid cached CRL ends the search for this distribution
										// point; the outer loop still goes on to any remaining
										// explicit points.
										GetDefaultLogger().AddLogEntry("CRL found in the cache");
										Storage.Add(crl);
										nameProcessed = true;
										crlObtained = true;
										break;
									}
								}
							}
							// Only explicit distribution points can cause this failure; a failed
							// implicit point, or a point with no names, never throws here.
							if (!nameProcessed && MandatoryCRLCheck && (pointIndex < pointCount))
							{
								crlURI = "";
								TriggerCRLError(Certificate, "", null, 1004);
								throw new EElValidationFailedInternalError(1004, "CRL Retrieval failed from " + accessPoint);
							}
						}
						else
						{
							GetDefaultLogger().AddLogEntry("Unsupported/disabled CRL source");
						}
					}
				}
				// last resort - query NeedCRL
				if (Storage.Count == 0)
				{
					// Runs only if Storage is still empty after every distribution point,
					// including CRLs the caller had already put in it. The event handler may fill
					// or replace neededCRLs, and each CRL it holds is copied into Storage.
					neededCRLs.Clear();
					TriggerCRLNeeded(Certificate, CACertificate, ref neededCRLs);
					for (index = 0; index <= (neededCRLs.Count - 1); ++index)
					{
						Storage.Add(neededCRLs[index]);
					}
				}
			}
			finally
			{
				freedObject = neededCRLs;
				SBUtils.__Global.FreeAndNil(ref freedObject);
				neededCRLs = (TElCustomCRLStorage)freedObject;
				freedObject = implicitDP;
				SBUtils.__Global.FreeAndNil(ref freedObject);
				implicitDP = (TElDistributionPoint)freedObject;
			}
			// Returns an empty string when the CRLs came only from caches, storages or the
			// CRLNeeded event.
			return crlURI;
		}
		/// <summary>
		/// Validates the given OCSP response and returns the result of validation.
		/// </summary>
		protected internal bool ValidateOCSP(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate,
			TElX509Certificate CACertificate, TElOCSPResponse Response, DateTime ValidityMoment, ArrayList ValidationStack,
			ref int Reason)
		{
			bool result = default(bool);
			TElX509Certificate signer = default(TElX509Certificate);
			TSBCertificateValidity validity = default(TSBCertificateValidity);
			int signerReason = default(int);
			bool dedicatedSigner = false, sameKey = default(bool), keyIdMatch = default(bool), issuerMatch = default(bool);
			TElCustomCertStorage storage = default(TElCustomCertStorage);
			TElX509Certificate signerCA = default(TElX509Certificate);
			bool caTrusted = default(bool);
			byte[] signerCAKey, caKey;
			result = false;
			validity = TSBCertificateValidity.cvInvalid;
			caTrusted = false;
			// A response already on the stack means validation has looped back to it, so it is
			// rejected with Reason bit 8192 before being pushed.
			if (OCSPResponsePresentInStack(Response, ValidationStack))
			{
				validity = TSBCertificateValidity.cvChainUnvalidated;
				Reason |= 8192;
				return result;
			}
			ValidationStack.Add(Response);
			try
			{
				// A response signed by the CA certificate itself needs no signer-credential checks
				// and later skips the key-usage policy checks.
				if (Response.IsSignerCertificate(CACertificate))
				{
					GetDefaultLogger().AddLogEntry("OCSP response is signed with the CA certificate");
					signer = CACertificate;
					dedicatedSigner = false;
				}
				else
				{
					GetDefaultLogger().AddLogEntry("OCSP response is signed with a dedicated certificate");
					signer = FindOCSPSigner(Response);
					if (signer != null)
					{
						// Accepts a signer issued by the CA.
						issuerMatch = SBRDN.__Global.CompareRDN(signer.IssuerRDN, CACertificate.SubjectRDN);
						keyIdMatch = false;
						sameKey = false;
						if (!issuerMatch)
						{
							sameKey = false;
							// The signer's own CA is looked up first in AdditionalCertificates,
							// then among the response's certificates, but only when the response
							// carries more than one.
							signerCA = FindCA(AdditionalCertificates, signer, ref caTrusted);
							if (signerCA == null && Response.Certificates.Count > 1)
							{
								signerCA = FindCA(Response.Certificates, signer, ref caTrusted);
							}
							// If the signer's CA has the same public key as CACertificate, the
							// signer is accepted even though its issuer name differs.
							if (signerCA != null && !(CACertificate == null))
							{
								signerCA.GetPublicKeyBlob(out signerCAKey);
								CACertificate.GetPublicKeyBlob(out caKey);
								sameKey = SBUtils.__Global.CompareMem(signerCAKey, caKey);
								SBUtils.__Global.ReleaseArray(ref signerCAKey);
								SBUtils.__Global.ReleaseArray(ref caKey);
							}
							if (!sameKey)
							{
								// The key identifier match requires bit 1 on the signer and bit 2
								// on the CA certificate, and compares the signer's
								// AuthorityKeyIdentifier with the CA's SubjectKeyIdentifier.
								keyIdMatch = ((signer.Extensions.Included & 1) == 1)
									&& ((CACertificate.Extensions.Included & 2) == 2)
									&& SBUtils.__Global.CompareContent(signer.Extensions.AuthorityKeyIdentifier.Value,
										CACertificate.Extensions.SubjectKeyIdentifier.Value);
							}
						}
						if (!(issuerMatch || (keyIdMatch || sameKey)))
						{
							GetDefaultLogger().AddLogEntry(
								"The credentials of the OCSP signing certificate are wrong and require explicit confirmation from user");
							// The event handler decides: issuerMatch starts false, and if the
							// handler leaves it false the signer is dropped and the method returns
							// false.
							issuerMatch = false;
							TriggerOCSPResponseSignerValid(Certificate, CACertificate, Response, signer, ref issuerMatch);
							if (!issuerMatch)
							{
								signer = null;
							}
						}
					}
					// Set even when no signer was found, so the key-usage checks below apply to
					// every response not signed by the CA certificate.
					dedicatedSigner = true;
				}
				if (signer != null)
				{
					GetDefaultLogger().AddLogEntry("Checking OCSP response signature");
					// A return of zero from Validate is the only case treated as a good signature;
					// any other value leaves the result false.
					if (Response.Validate(signer) == 0)
					{
						GetDefaultLogger().AddLogEntry("OCSP signature is OK");
						if (!CheckIfTrusted(signer))
						{
							// The signer chain is validated only if the signer is not already on
							// the stack and either ocsp-no-check is ignored or absent; otherwise
							// the signer is accepted without validation.
							if (!CertificatePresentInStack(signer, ValidationStack)
								&& ((IgnoreOCSPNoCheckExtension) || (!HasOCSPNoCheckExtension(signer, ValidityMoment))))
							{
								// The chain is validated against a copy of Reason, which is merged
								// back in the finally below.
								signerReason = Reason;
								try
								{
									GetDefaultLogger().AddLogEntry("Validating OCSP signer chain");
									if (AdditionalCertificates == null)
									{
										// The chain is validated at the response's ProducedAt
										// time, not at ValidityMoment, using the response
										// certificates, merged with AdditionalCertificates when
										// those are given.
										InternalValidate(signer, Response.Certificates, false, Response.ProducedAt, ValidationStack, ref validity, ref signerReason);
									}
									else
									{
										storage = new TElMemoryCertStorage(null);
										try
										{
											AdditionalCertificates.ExportTo(storage);
											Response.Certificates.ExportTo(storage);
											InternalValidate(signer, storage, false, Response.ProducedAt, ValidationStack, ref validity, ref signerReason);
										}
										finally
										{
											object storageObject = storage;
											SBUtils.__Global.FreeAndNil(ref storageObject);
											storage = (TElCustomCertStorage)storageObject;
										}
									}
								}
								finally
								{
									// Normally Reason takes the signer's reasons. When
									// IgnoreOCSPNoCheckExtension is set and the signer has the
									// extension, a failed chain is still forced to cvOk, and the
									// reasons are combined.
									if (!IgnoreOCSPNoCheckExtension || (!HasOCSPNoCheckExtension(signer, ValidityMoment)))
									{
										Reason = signerReason;
									}
									else
                                    {
										if (validity != TSBCertificateValidity.cvOk)
										{
											validity = TSBCertificateValidity.cvOk;
											GetDefaultLogger().AddLogEntry("OCSP signing certificate has ocsp-no-check extension, skipped an invalid validity");
										}
										Reason = signerReason | Reason;
									}
								}
							}
							else
							{
								validity = TSBCertificateValidity.cvOk;
								GetDefaultLogger().AddLogEntry("OCSP signing certificate is already present in the validation stack or has ocsp-no-check extension, skipping further processing");
							}
							result = validity == TSBCertificateValidity.cvOk;
							if (result)
							{
								GetDefaultLogger().AddLogEntry("OCSP response validated successfully, just performing a couple of further policy checks");
								if (dedicatedSigner)
								{
									// With bit 4 set, the signer's key usage must allow
									// DigitalSignature or NonRepudiation; with bit 2048 set, its
									// extended key usage must include OCSPSigning. Both checks are
									// skipped when FIgnoreRevocationKeyUsage is set.
									if ((signer.Extensions.Included & 4) == 4)
									{
										if (((!signer.Extensions.KeyUsage.DigitalSignature) && (!signer.Extensions.KeyUsage.NonRepudiation)) && !FIgnoreRevocationKeyUsage)
										{
											validity = TSBCertificateValidity.cvInvalid;
											Reason |= 1024;
											result = false;
										}
									}
									if ((signer.Extensions.Included & 2048) == 2048)
									{
										if (!(signer.Extensions.ExtendedKeyUsage.OCSPSigning || FIgnoreRevocationKeyUsage))
										{
											validity = TSBCertificateValidity.cvInvalid;
											Reason |= 1024;
											result = false;
										}
									}
								}
								if (!result)
								{
									GetDefaultLogger().AddLogEntry("Policy checks failed");
								}
							}
						}
						else
						{
							GetDefaultLogger().AddLogEntry("OCSP response signed by a trusted certificate, skipping further validation");
							result = true;
						}
					}
				}
			}
			finally
			{
				// Removes the response even when validation throws, so the stack stays balanced
				// for the caller.
				ValidationStack.Remove(Response);
			}
			return result;
		}
		/// <summary>
		/// Validates the given CRL and returns the result of validation.
		/// </summary>
		protected internal bool ValidateCRL(TElCustomCertStorage AdditionalCertificates, TElAbstractCRL CRL,
			DateTime ValidityMoment, ArrayList ValidationStack, ref int Reason)
		{
			bool result = default(bool);
			TElX509Certificate signer = null;
			bool trusted = default(bool);
			TSBCertificateValidity validity = default(TSBCertificateValidity);
			TElX509CACertificateList candidates = default(TElX509CACertificateList);
			int index = default(int);
			string trustedSuffix = default(string);
			result = false;
			// Every call is bracketed by CRLValidationBegin and a CRLValidationEnd in the outer
			// finally, which logs the final result and Reason even on early return.
			GetDefaultLogger().CRLValidationBegin(CRL, ValidityMoment);
			try
			{
				trusted = false;
				validity = TSBCertificateValidity.cvInvalid;
				if (CRLPresentInStack(CRL, ValidationStack))
				{
					GetDefaultLogger().AddLogEntry("CRL found on stack: chain loop detected, exiting");
					validity = TSBCertificateValidity.cvChainUnvalidated;
					Reason |= 8192;
					return result;
				}
				ValidationStack.Add(CRL);
				try
				{
					candidates = new TElX509CACertificateList();
					try
					{
						// With bit 1 set, candidates are searched by issuer name and authority key
						// identifier; otherwise by issuer name alone, using an empty key
						// identifier.
						if ((CRL.Extensions.Included & 1) == 1)
						{
							FindSignerCertificates(AdditionalCertificates, CRL.Issuer, CRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier, candidates);
							// signer is still null here, so whenever FIgnoreCRLIssuerKeyID is set
							// a second, name-only search adds more candidates to the same list.
							if (signer == null && FIgnoreCRLIssuerKeyID)
							{
								FindSignerCertificates(AdditionalCertificates, CRL.Issuer, SBUtils.__Global.EmptyArray(), candidates);
							}
						}
						else
						{
							FindSignerCertificates(AdditionalCertificates, CRL.Issuer, SBUtils.__Global.EmptyArray(), candidates);
						}
						if (candidates.Count > 0)
						{
							GetDefaultLogger().AddLogEntry(SBStrUtils.__Global.IntToStr(candidates.Count) + " candidate signing certificate(s) have been found:");
							for (index = 0; index <= (candidates.Count - 1); ++index)
							{
								if (candidates[index].Trusted)
								{
									trustedSuffix = " (trusted)";
								}
								else
								{
									trustedSuffix = "";
								}
								GetDefaultLogger().AddLogEntry("  - " + __Global.GetCertIdentifierForLogger(candidates[index].Certificate, false) + trustedSuffix);
							}
							// Candidates are tried in list order, and the first one that passes
							// the signature, chain and policy checks ends the loop. Reason bits
							// set by rejected candidates stay set.
							for (index = 0; index <= (candidates.Count - 1); ++index)
							{
								signer = candidates[index].Certificate;
								trusted = candidates[index].Trusted;
								GetDefaultLogger().AddLogEntry("Processing CRL signer " + SBStrUtils.__Global.IntToStr(index + 1) + 
									" of " + SBStrUtils.__Global.IntToStr(candidates.Count) + " (" + __Global.GetCertIdentifierForLogger(signer, true) + ")");
								// A return of zero from Validate means the signature matches this
								// candidate; otherwise the next candidate is tried.
								if (CRL.Validate(signer) == 0)
								{
									if (!trusted)
									{
										if (!CertificatePresentInStack(signer, ValidationStack))
										{
											GetDefaultLogger().AddLogEntry("Validating CRL signer chain");
											// The signer chain is validated at the CRL's
											// ThisUpdate time and writes straight into the
											// caller's Reason, with no separate copy as in
											// ValidateOCSP.
											InternalValidate(signer, AdditionalCertificates, false, CRL.ThisUpdate, ValidationStack, ref validity, ref Reason);
										}
										else
										{
											GetDefaultLogger().AddLogEntry("CRL signing certificate is already present in the validation stack, so performing no further validation");
											// A signer already on the stack is being validated
											// higher up, so it is accepted here to avoid endless
											// recursion.
											validity = TSBCertificateValidity.cvOk;
										}
										result = validity == TSBCertificateValidity.cvOk;
										if (result)
										{
											GetDefaultLogger().AddLogEntry("CRL validated successfully, just performing a couple of further policy checks");
											// When bit 4 is set, the signer's key usage must
											// include CRLSign unless FIgnoreRevocationKeyUsage is
											// set; otherwise Reason bit 1024 is added.
											if ((signer.Extensions.Included & 4) == 4)
											{
												if (!(signer.Extensions.KeyUsage.CRLSign || FIgnoreRevocationKeyUsage))
												{
													validity = TSBCertificateValidity.cvInvalid;
													Reason |= 1024;
													result = false;
												}
											}
											if (!result)
											{
												GetDefaultLogger().AddLogEntry("Policy checks failed");
											}
										}
									}
									else
									{
										GetDefaultLogger().AddLogEntry("CRL signer is trusted, no further validation is needed");
										result = true;
									}
									if (result)
									{
										break;
									}
								}
								else
								{
									GetDefaultLogger().AddLogEntry("Failed to validate CRL signature");
								}
							}
						}
						else
						{
							GetDefaultLogger().AddLogEntry("CRL signing certificate was not found");
						}
					}
					finally
					{
						object candidatesObject = candidates;
						SBUtils.__Global.FreeAndNil(ref candidatesObject);
						candidates = (TElX509CACertificateList)candidatesObject;
					}
				}
				finally
				{
					// Pops the CRL even on exceptions, so later CRLPresentInStack checks see only
					// the objects still being validated.
					ValidationStack.Remove(CRL);
				}
			}
			finally
			{
				GetDefaultLogger().CRLValidationEnd(CRL, result, Reason);
			}
			return result;
		}
	}
}
