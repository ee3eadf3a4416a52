/*
 * Checks whether a certificate has been revoked, by OCSP and by CRL, and raises the validator's
 * events around each step. PerformOCSPCheck first looks for a usable response among
 * FKnownOCSPResponses through FindMatchingOCSP. If none is usable, it queries each OCSP responder
 * listed in the certificate's authority information access entries, and every candidate response
 * goes through CheckOCSPResponse. PerformCRLCheck retrieves CRLs into a temporary storage,
 * validates each one and looks the certificate up in it. Both report through ref Validity and a
 * Reason bit mask that they only add to, and both wrap their work in begin/end logger calls that
 * run even on early return or exception.
 */
using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBBERCommon;
using SBBitConverter;
using SBCA;
using SBCAStorage;
using SBCertRetriever;
using SBCertStorageCommon;
using SBConstants;
using SBCRL;
using SBCRLStorage;
using SBCSPCommon;
using SBCustomCertStorage;
using SBDefs;
using SBDumper;
using SBLDAPTypes;
using SBLists;
using SBMIME;
using SBOCSPClient;
using SBOCSPCommon;
using SBPKCS10;
using SBPKCS12;
using SBPKCS7;
using SBRandom;
using SBRDN;
using SBScrambler;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBWinCertStorage;
using SBX509;
using SBX509Ext;

namespace SBCertValidator
{
	/// <summary>
	///  X.509 certificate validation class.
	/// </summary>
	public partial class TElX509CertificateValidator : TSBControlBase
	{
		/// <summary>
		/// Caches the platform answer in FIsAppleKeychainIOSFlag as a tri-state: 0 means not yet
		/// asked, 1 means false and 2 means true. The platform query therefore runs only while the
		/// flag is still 0.
		/// </summary>
		protected internal bool IntIsAppleKeychainIOS()
		{
			if (FIsAppleKeychainIOSFlag == 0)
			{
				if (SBAppleCommon.__Global.IsAppleKeychainIOS())
				{
					FIsAppleKeychainIOSFlag = 2;
				}
				else
				{
					FIsAppleKeychainIOSFlag = 1;
				}
			}
			// After the block above the flag is 1 or 2, so this returns true exactly when the
			// cached answer is 2.
			var result = !(FIsAppleKeychainIOSFlag == 1);
			return result;
		}
		
		/// <summary>
		/// Finds the single response for the certificate/issuer pair in Response and applies it.
		/// Found tells the caller whether a usable status was obtained. Validity and Reason are
		/// never reset here, only made worse, so they keep whatever the caller had already
		/// accumulated.
		/// </summary>
		protected internal void CheckOCSPResponse(TElOCSPResponse Response, TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509Certificate CACertificate, DateTime ValidityMoment, ArrayList ValidationStack, ref bool Found, ref TSBCertificateValidity Validity, ref int Reason)
		{
			TElOCSPSingleResponse SingleResp;
			
			var _val = this;
			_val.GetDefaultLogger().OCSPValidationBegin(Response, ValidityMoment);
			try
			{
				var I = Response.FindResponse(Certificate, CACertificate);
				Found = (I != -1);
				if (Found)
				{
					_val.GetDefaultLogger().AddLogEntry("OCSP response contains a status for the certificate being checked");
					_val.AddUsedOCSPResponse(Response);

					// check the response itself
					if (!(_val.ValidateOCSP(AdditionalCertificates, Certificate, CACertificate, Response, ValidityMoment, ValidationStack, ref Reason)))
					{
						// A failed ValidateOCSP marks the certificate invalid with reason bit 256,
						// but the single response status is still read below, so a revoked status
						// also adds bit 2.
						_val.GetDefaultLogger().AddLogEntry("OCSP response validation failed");
						_val.TriggerOCSPError(Certificate, "", null, 2001);
						Validity = TSBCertificateValidity.cvInvalid;
						Reason = Reason | 256;
					}
					else
					{
						_val.GetDefaultLogger().AddLogEntry("OCSP response validated");
					}
					SingleResp = Response[I];
					if (SingleResp.CertStatus != 0)
					{
						// Status 1 counts as a revocation only when no validity moment is given or
						// the revocation time is at or before it. With a moment of 10:00, a
						// revocation at 09:00 makes the certificate invalid, while a revocation at
						// 11:00 leaves Validity untouched and Found true.
						if (SingleResp.CertStatus == 1 && ((SBUtils.__Global.IsEmptyDateTime(ValidityMoment)) || SingleResp.RevocationTime <= ValidityMoment))
						{
							_val.GetDefaultLogger().AddLogEntry("As per the OCSP response, the certificate is revoked");
							_val.TriggerOCSPError(Certificate, "", null, 2005);
							_val.TriggerCertificateRevocationInfo(Certificate, TSBRevocationInfoSource.risOCSP, 1, SingleResp.CertStatus, SingleResp.RevocationTime);
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | 2;
						}
						else if (SingleResp.CertStatus == 2)
						{
							_val.GetDefaultLogger().AddLogEntry("As per the OCSP response, the status of the certificate is unknown");
							// Status 2 is treated as no answer: Found becomes false, so
							// PerformOCSPCheck treats this response as unsuitable and looks for
							// another source.
							Found = false;
						}
					}
				}
				else
				{
					_val.GetDefaultLogger().AddLogEntry("OCSP entry not found for the certificate being checked");
				}
			}
			finally
			{
				// Runs on every exit, including an exception from ValidateOCSP, so the begin and
				// end logger calls always pair up.
				_val.GetDefaultLogger().OCSPValidationEnd(Response, Found, Validity, Reason);
			}
		}
		
		/// <summary>
		/// Locally stored responses are tried first, and online responders are contacted only when
		/// none of them yields a usable status. OcspExistsForCert reports whether any OCSP data or
		/// responder was met, and AtLeastOneSucceeded whether any response gave a usable status.
		/// </summary>
		protected internal void PerformOCSPCheck(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509Certificate CACertificate, DateTime ValidityMoment, ArrayList ValidationStack, ref TSBCertificateValidity Validity, ref int Reason, ref bool OcspExistsForCert, ref bool AtLeastOneSucceeded)
		{
			TElOCSPClient Client;
			
			TElOCSPClient SavedClient = null;
			
			int LocalResult, I, SavedHashAlgorithm;
			
			TElAccessDescription AccessDesc;
			string Loc = null;
			bool OCSPFound, Success;
			short Status = (short)0;
			byte[] Buffer;
			TElMemoryCertStorage certStorage;
			TElMemoryCertStorage issuerCertStorage;
			object Obj;
			bool Res = false;
			var ai = this;
			ai.GetDefaultLogger().CertificateOCSPRevocationCheckBegin(Certificate, ValidityMoment);
			try
			{
				AtLeastOneSucceeded = false;
				OcspExistsForCert = false;
				Success = false;
				OCSPFound = false;
				// Buffer receives the raw response bytes of each request and is released in the
				// outer finally, whatever path is taken.
				Buffer = SBUtils.__Global.EmptyArray();
				try
				{
					// look through the known ocsp responses to find the suitable one
					TElOCSPResponse OCSPResponse = ai.FindMatchingOCSP(Certificate, CACertificate, ai.FKnownOCSPResponses, ValidityMoment);
					// Res is set by CheckOCSPResponse through its Found parameter. When it is
					// true, OCSPResponse stays non-null and the whole online branch below is
					// skipped.
					if (OCSPResponse != null)
					{
						ai.GetDefaultLogger().AddLogEntry("Matching OCSP response found in local storage");
						ai.CheckOCSPResponse(OCSPResponse, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, ValidationStack, ref Res, ref Validity, ref Reason);
						OcspExistsForCert = true;
						ai.TriggerAfterOCSPResponseUse(Certificate, CACertificate, OCSPResponse);
						if (!Res)
						{
							ai.GetDefaultLogger().AddLogEntry("...but it is not suitable for current validation");
							OCSPResponse = null;
						}
						else
						{
							AtLeastOneSucceeded = true;
						}
					}
					// ...try to connect to the online source(s)
					if (OCSPResponse == null)
					{
						ai.GetDefaultLogger().AddLogEntry("Getting OCSP status from online source(s), if they are specified in the certificate");
						// Responders are looked for only in AIA entries, and only when the
						// Included mask has bit 8192 set. A certificate without them leaves
						// OCSPFound false, so no failure is recorded after the loop.
						if (Certificate.Extensions != null)
						{
							if (Certificate.Extensions.AuthorityInformationAccess != null)
							{
								if ((Certificate.Extensions.Included & 8192) != 0)
								{
									if (Certificate.Extensions.AuthorityInformationAccess.Count > 0)
									{
										I = 0;
										while (I < Certificate.Extensions.AuthorityInformationAccess.Count)
										{
											AccessDesc = Certificate.Extensions.AuthorityInformationAccess[I];
											// Entries with other access methods are skipped. Every
											// OCSP entry is tried in turn, and the loop does not
											// stop after a successful online request, so later
											// responders may also be queried.
											if (SBUtils.__Global.CompareContent(AccessDesc.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
											{
												OcspExistsForCert = true;
												OCSPFound = true;
												Loc = AccessDesc.AccessLocation.UniformResourceIdentifier;
												ai.GetDefaultLogger().AddLogEntry("OCSP responder found: " + Loc);
												Client = ai.GetOCSPClient(Loc);
												try
												{
													SavedClient = Client;
													// The handler may replace SavedClient or set it to
													// null through the ref. Client still holds the
													// original, and that is what the finally adds to
													// FOCSPClients.
													ai.TriggerBeforeOCSPClientUse(Certificate, CACertificate, Loc, ref SavedClient);
													// The local store is searched again after the
													// handler has run. A valid match here returns at
													// once, and the finally blocks still store the
													// client, release Buffer and close the log entry.
													OCSPResponse = ai.FindMatchingOCSP(Certificate, CACertificate, ai.FKnownOCSPResponses, ValidityMoment);
													if (OCSPResponse != null)
													{
														ai.GetDefaultLogger().AddLogEntry("Matching OCSP response found in local storage on the second round of search");
														ai.CheckOCSPResponse(OCSPResponse, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, ValidationStack, ref Res, ref Validity, ref Reason);
														OcspExistsForCert = true;
														ai.TriggerAfterOCSPResponseUse(Certificate, CACertificate, OCSPResponse);
														if (!Res)
														{
															ai.GetDefaultLogger().AddLogEntry("...but it is not suitable for current validation");
															OCSPResponse = null;
														}
														else
														{
															AtLeastOneSucceeded = true;
															return;
														}
													}
													if (OCSPResponse == null)
													{
														// A null SavedClient, whether from GetOCSPClient or
														// from the handler, is reported as error 2002. The
														// responder then counts as found but not successful.
														if (SavedClient != null)
														{
															ai.GetDefaultLogger().AddLogEntry("Retrieving OCSP response from " + Loc);
															SavedClient.URL = Loc;
															// The certificate and its issuer reach the client
															// through two temporary storages. Both are detached
															// from the client before being freed in the finally
															// blocks, the issuer storage first.
															certStorage = new TElMemoryCertStorage();
															try
															{
																issuerCertStorage = new TElMemoryCertStorage();
																try
																{
																	certStorage.Add(Certificate, false);
																	issuerCertStorage.Add(CACertificate, false);
																	SavedClient.CertStorage = certStorage;
																	SavedClient.IssuerCertStorage = issuerCertStorage;
																	// LocalResult starts nonzero, so if PerformRequest
																	// throws, the test after the catch takes the failure
																	// branch instead of using a response.
																	LocalResult = 79878;
																	try
																	{
																		LocalResult = SavedClient.PerformRequest(ref Status, ref Buffer);

																		// try a second time with a SHA1 request
																		if (ai.FUseOCSPAlgorithmFallback && LocalResult == 0 &&
																			(Status == 1 || Status == 2 || Status == 6 || (Status == 0 && SavedClient[0] == 2)) &&
																			SavedClient.HashAlgorithm != 28929)
																		{
																			// The retry happens only when fallback is enabled,
																			// the request itself completed (LocalResult 0), and
																			// the client is not already using hash algorithm
																			// 28929, which the log message calls SHA1. The
																			// server status must also be 1, 2 or 6, or be 0 with
																			// SavedClient[0] equal to 2.
																			ai.GetDefaultLogger().AddLogEntry("Failed to retrieve OCSP response, got unauthorized server result, trying to retrieve again using SHA1 algorithm");

																			// The previous hash algorithm is restored in finally
																			// even if the retry throws, so the client keeps its
																			// configured algorithm after this call.
																			SavedHashAlgorithm = SavedClient.HashAlgorithm;
																			try
																			{
																				SavedClient.HashAlgorithm = 28929;

																				LocalResult = SavedClient.PerformRequest(ref Status, ref Buffer);
																			}
																			finally
																			{
																				SavedClient.HashAlgorithm = SavedHashAlgorithm;
																			}
																		}
																	}
																	catch (Exception E)
																	{
																		// DefaultExceptionHandler decides whether the
																		// exception propagates. When it returns false, the
																		// failure is only logged and reported as error 2003.
																		if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ai.InternalObjectID))
																		{
																			throw;
																		}
																		ai.GetDefaultLogger().AddLogEntry("Failed to retrieve OCSP response: " + E.Message);
																		ai.TriggerOCSPError(Certificate, Loc, SavedClient, 2003);
																	}
																	// Both the operation result and the OCSP response
																	// status must be 0 for the response to be used.
																	// Anything else is logged with both codes and
																	// reported as error 2003.
																	if (LocalResult == 0 && Status == 0)
																	{
																		ai.GetDefaultLogger().AddLogEntry("OCSP response received, checking the certificate against it");
																		OCSPResponse = new TElOCSPResponse();
																		try
																		{
																			// By default the parsed response is copied from the
																			// client. With FPromoteLongOCSPResponses set, it is
																			// instead parsed again from the raw bytes in Buffer.
																			if (!ai.FPromoteLongOCSPResponses)
																			{
																				OCSPResponse.Assign(SavedClient.Response);
																			}
																			else
																			{
																				OCSPResponse.Load(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
																			}
																			ai.CheckOCSPResponse(OCSPResponse, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, ValidationStack, ref Res, ref Validity, ref Reason);
																			// An online response without a usable status makes
																			// the certificate invalid only under
																			// MandatoryOCSPCheck. Otherwise it just adds reason
																			// bit 256 and the next responder is tried.
																			if (!Res)
																			{
																				ai.TriggerOCSPError(Certificate, Loc, SavedClient, 2004);
																				if (ai.MandatoryOCSPCheck)
																				{
																					Validity = TSBCertificateValidity.cvInvalid;
																				}
																				Reason = Reason | 256;
																			}
																			else
																			{
																				AtLeastOneSucceeded = true;
																			}
																			ai.TriggerAfterOCSPResponseUse(Certificate, CACertificate, OCSPResponse);
																			// Validity may be invalid from this response or may
																			// already have been invalid on entry. Either way the
																			// method returns here and Success stays false.
																			if (Validity == TSBCertificateValidity.cvInvalid)
																			{
																				return;
																			}
																			Success = true;
																		}
																		finally
																		{
																			// The response object is freed when this block ends,
																			// whether or not checking succeeded, and
																			// OCSPResponse is reset to null for the next pass of
																			// the loop.
																			Obj = OCSPResponse;
																			SBUtils.__Global.FreeAndNil(ref Obj);
																			OCSPResponse = null;
																		}
																	}
																	else
																	{
																		ai.GetDefaultLogger().AddLogEntry("Failed to retrieve OCSP response (operation result: " + SBStrUtils.__Global.IntToStr(LocalResult) + ", response code: " + SBOCSPCommon.__Global.GetOCSPServerErrorStr(Status) + ")");
																		ai.TriggerOCSPError(Certificate, Loc, SavedClient, 2003);
																	}
																}
																finally
																{
																	SavedClient.IssuerCertStorage = null;
																	Obj = issuerCertStorage;
																	SBUtils.__Global.FreeAndNil(ref Obj);
																}
															}
															finally
															{
																SavedClient.CertStorage = null;
																Obj = certStorage;
																SBUtils.__Global.FreeAndNil(ref Obj);
															}
														}
														else
														{
															ai.GetDefaultLogger().AddLogEntry("OCSP responder type disabled or not supported");
															ai.TriggerOCSPError(Certificate, Loc, SavedClient, 2002);
														}
													}
												}
												finally
												{
													// Whenever the original client is non-null, it is
													// stored in FOCSPClients, even if the handler
													// swapped in another one.
													if (Client != null)
													{
														ai.FOCSPClients.Add(Client);
													}
												}
											}
											I++;
										}
									}
								}
							}
						}
						// Reached when at least one OCSP responder was listed but none gave a
						// successful response. For example, two responders that both fail produce
						// error 2004 and reason bit 256, and invalidity only under
						// MandatoryOCSPCheck.
						if (OCSPFound && Success == false)
						{
							ai.GetDefaultLogger().AddLogEntry("Failed to obtain an appropriate OCSP response from any of the sources");
							ai.TriggerOCSPError(Certificate, Loc, SavedClient, 2004);
							Reason = Reason | 256;
							if (ai.MandatoryOCSPCheck)
							{
								Validity = TSBCertificateValidity.cvInvalid;
							}
						}
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buffer);
				}
			}
			finally
			{
				ai.GetDefaultLogger().CertificateOCSPRevocationCheckEnd(Certificate, Validity, Reason, OcspExistsForCert);
			}
		}
		
		/// <summary>
		/// Mirrors the OCSP check for CRLs. CrlExistsForCert reports whether revocation data exists
		/// for the certificate, AtLeastOneSucceeded whether any retrieved CRL passed validation,
		/// and Validity and Reason are only made worse.
		/// </summary>
		protected internal void PerformCRLCheck(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509Certificate CACertificate, DateTime ValidityMoment, ArrayList ValidationStack, ref TSBCertificateValidity Validity, ref int Reason, ref bool CrlExistsForCert, ref bool AtLeastOneSucceeded)
		{
			TElCustomCRLStorage CRLs;
			
			TElAbstractCRL CRL;
			
			TElRevocationItem CRLItem;
			
			bool ParseResult;
			
			int I, ReasonFlag;
			
			string Loc;
			
			object Obj;
			
			var _val = this;
			_val.GetDefaultLogger().CertificateCRLRevocationCheckBegin(Certificate, ValidityMoment);
			try
			{
				AtLeastOneSucceeded = false;
				// CRL data is expected when the CRL distribution points extension is present and
				// bit 4096 of the Included mask is set.
				CrlExistsForCert = Certificate.Extensions != null && Certificate.Extensions.CRLDistributionPoints != null && (Certificate.Extensions.Included & 4096) != 0;
				if (CrlExistsForCert)
				{
					_val.GetDefaultLogger().AddLogEntry("There does exist a CRL for the current certificate");
				}
				else
				{
					_val.GetDefaultLogger().AddLogEntry("No CRLs are provided for the current certificate");
				}
				if (_val.FLookupCRLByNameIfDPNotPresent)
				{
					_val.GetDefaultLogger().AddLogEntry("We are configured to look for implicit DPs if no CRL distribution points are available");
				}
				// The temporary storage holds the retrieved CRLs for the whole check and is freed
				// in finally on every path, early returns included.
				CRLs = new TElMemoryCRLStorage();
				try
				{
					try
					{
						_val.GetDefaultLogger().AddLogEntry("Retrieving CRLs...");
						// RetrieveCRLs fills CRLs and returns the location string used in later
						// error events; it may also add bits to Reason.
						Loc = _val.RetrieveCRLs(Certificate, CACertificate, CRLs, ValidityMoment, ref Reason);
					}
					catch (EElValidationFailedInternalError E)
					{
						// Only EElValidationFailedInternalError is handled here. It adds reason
						// bit 128, makes the certificate invalid under MandatoryCRLCheck and ends
						// the check, while any other exception propagates after the finally
						// blocks.
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, _val.InternalObjectID, "Base", "SBCertValidator", "TElX509CertificateValidator", "PerformCRLCheck", E);
						}
						_val.GetDefaultLogger().AddLogEntry("There was a problem with retrieving CRLs: " + E.Message);
						if (_val.MandatoryCRLCheck)
						{
							Validity = TSBCertificateValidity.cvInvalid;
						}
						Reason = Reason | 128;
						return;
					}

					// With implicit lookup enabled, CRLs found without a distribution point still
					// count as revocation data for the certificate.
					if (CrlExistsForCert == false && _val.FLookupCRLByNameIfDPNotPresent && CRLs.Count > 0)
					{
						CrlExistsForCert = true;
					}
					// If data was expected but nothing was retrieved, reason bit 128 is added.
					// Without MandatoryCRLCheck the method goes on, and the loop below then has
					// nothing to do.
					if (CrlExistsForCert && CRLs.Count == 0)
					{
						_val.GetDefaultLogger().AddLogEntry("No CRLs have been successfully retrieved");
						_val.TriggerCRLError(Certificate, Loc, null, 1004);
						Reason = Reason | 128;
						if (_val.MandatoryCRLCheck)
						{
							Validity = TSBCertificateValidity.cvInvalid;
							return;
						}
					}
					
					_val.GetDefaultLogger().AddLogEntry("Validating the CRLs we've downloaded (" + SBStrUtils.__Global.IntToStr(CRLs.Count) + ")");

					I = 0;
					while (I < CRLs.Count)
					{
						{
							// Every CRL, valid or not, is recorded with AddUsedCRL before it is
							// validated.
							CRL = CRLs[I];
							_val.AddUsedCRL(CRL);
							_val.GetDefaultLogger().AddLogEntry("Validating CRL #" + SBStrUtils.__Global.IntToStr(I + 1));
							if (_val.ValidateCRL(AdditionalCertificates, CRL, ValidityMoment, ValidationStack, ref Reason))
							{
								AtLeastOneSucceeded = true;
								_val.GetDefaultLogger().AddLogEntry("CRL #" + SBStrUtils.__Global.IntToStr(I + 1) + " validated successfully");
								try
								{
									// GetCertItem gives null when the certificate is not listed in
									// this CRL. A listed entry that does not revoke the
									// certificate is freed after inspection.
									CRLItem = CRL.GetCertItem(Certificate);
									if (CRLItem != null)
									{
										ParseResult = true;
										ReasonFlag = 1;
										// When the reason code extension is included (bit 1), an
										// entry flagged RemoveFromCRL or carrying reason 256 is
										// not treated as a revocation. Any other reason is passed
										// on as ReasonFlag, which otherwise stays 1.
										if ((CRLItem.Extensions.Included & 1) == 1)
										{
											ParseResult = !(CRLItem.Extensions.ReasonCode.RemoveFromCRL) && !(CRLItem.Extensions.ReasonCode.Reason == 256);
											if (ParseResult)
											{
												ReasonFlag = CRLItem.Extensions.ReasonCode.Reason;
											}
										}
										// The revocation date is compared with the moment as in
										// the OCSP check: with a moment of 10:00, an entry dated
										// 09:00 revokes the certificate and one dated 11:00 does
										// not. The break skips all remaining CRLs.
										if (ParseResult && ((SBUtils.__Global.IsEmptyDateTime(ValidityMoment)) || CRLItem.RevocationDate <= ValidityMoment))
										{
											_val.GetDefaultLogger().AddLogEntry("Certificate is marked as revoked");
											_val.TriggerCRLError(Certificate, Loc, null, 1005);
											_val.TriggerCertificateRevocationInfo(Certificate, TSBRevocationInfoSource.risCRL, ReasonFlag, 2, CRLItem.RevocationDate);
											Validity = TSBCertificateValidity.cvInvalid;
											Reason = Reason | 2;
											break;
										}
										Obj = CRLItem;
										SBUtils.__Global.FreeAndNil(ref Obj);
									}
								}
								finally
								{
									// Runs for each successfully validated CRL, including when the
									// loop breaks on a revocation.
									_val.TriggerAfterCRLUse(Certificate, CACertificate, CRL);
								}
							}
							else
							{
								_val.GetDefaultLogger().AddLogEntry("CRL #" + SBStrUtils.__Global.IntToStr(I + 1) + " failed validation");
								_val.TriggerCRLError(Certificate, Loc, null, 1001);
								// A CRL that fails validation adds reason bit 128, and it ends the
								// loop only under MandatoryCRLCheck. Otherwise the remaining CRLs
								// are still examined.
								Reason = Reason | 128;
								if (_val.MandatoryCRLCheck)
								{
									Validity = TSBCertificateValidity.cvInvalid;
									break;
								}
							}
						}
						I++;
					}
				}
				finally
				{
					Obj = CRLs;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				_val.GetDefaultLogger().CertificateCRLRevocationCheckEnd(Certificate, Validity, Reason, CrlExistsForCert);
			}
		}
		
		/// <summary>
		/// The Trigger methods call the matching event handler if one is assigned and otherwise do
		/// nothing, leaving ref arguments as passed. A few of them set their own defaults first.
		/// </summary>
		protected internal virtual void TriggerBeforeCertificateRetrieverUse(TElX509Certificate Certificate, TSBGeneralName NameType, string Location, ref TElCustomCertificateRetriever Retriever)
		{
			if (FOnBeforeCertificateRetrieverUse != null)
			{
				FOnBeforeCertificateRetrieverUse(this, Certificate, NameType, Location, ref Retriever);
			}
		}
		
		protected internal virtual void TriggerBeforeCRLRetrieverUse(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, string Location, ref TElCustomCRLRetriever Retriever)
		{
			if (FOnBeforeCRLRetrieverUse != null)
			{
				FOnBeforeCRLRetrieverUse(this, Certificate, CACertificate, NameType, Location, ref Retriever);
			}
		}
		
		protected internal virtual void TriggerBeforeOCSPClientUse(TElX509Certificate Certificate, TElX509Certificate CACertificate, string OCSPLocation, ref TElOCSPClient Client)
		{
			if (FOnBeforeOCSPClientUse != null)
			{
				FOnBeforeOCSPClientUse(this, Certificate, CACertificate, OCSPLocation, ref Client);
			}
		}
		
		protected internal virtual void TriggerBeforeProcessing(TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason)
		{
			if (FOnBeforeCertificateProcessing != null)
			{
				FOnBeforeCertificateProcessing(this, Certificate, Validity, Reason);
			}
		}
		
		protected internal virtual void TriggerAfterProcessing(TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
		{
			if (FOnAfterCertificateProcessing != null)
			{
				FOnAfterCertificateProcessing(this, Certificate, ref Validity, ref Reason, ref DoContinue);
			}
		}
		
		protected internal virtual void TriggerBeforeValidation(TElX509Certificate Certificate, TElX509Certificate CACertificate)
		{
			if (FOnBeforeCertificateValidation != null)
			{
				FOnBeforeCertificateValidation(this, Certificate, CACertificate);
			}
		}
		
		protected internal virtual void TriggerAfterValidation(TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
		{
			if (FOnAfterCertificateValidation != null)
			{
				FOnAfterCertificateValidation(this, Certificate, CACertificate, ref Validity, ref Reason, ref DoContinue);
			}
		}
		
		protected internal virtual void TriggerCACertificateNeeded(TElX509Certificate Certificate, ref TElX509Certificate CACertificate)
		{
			// CACertificate is cleared first, so the caller gets null when there is no handler or
			// the handler sets nothing.
			CACertificate = null;
			if (FOnCACertificateNeeded != null)
			{
				FOnCACertificateNeeded(this, Certificate, ref CACertificate);
			}
		}
		
		protected internal virtual bool TriggerCACertificateFound(TElX509Certificate Certificate, TElX509Certificate CACertificate, bool Trusted)
		{
			// Accept starts as true, so without a handler every found CA certificate is accepted.
			var Accept = true;
			if (FOnCACertificateFound != null)
			{
				FOnCACertificateFound(this, Certificate, CACertificate, Trusted, ref Accept);
			}
			var result = Accept;
			return result;
		}
		
		protected internal virtual void TriggerCRLNeeded(TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TElCustomCRLStorage CRLs)
		{
			if (FOnCRLNeeded != null)
			{
				FOnCRLNeeded(this, Certificate, CACertificate, ref CRLs);
			}
		}
		
		protected internal virtual void TriggerCACertificateRetrieved(TElX509Certificate Certificate, TSBGeneralName NameType, string Location, TElX509Certificate CACertificate)
		{
			if (FOnCACertificateRetrieved != null)
			{
				FOnCACertificateRetrieved(this, Certificate, NameType, Location, CACertificate);
			}
		}
		
		protected internal virtual void TriggerCRLRetrieved(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, string Location, TElAbstractCRL CRL)
		{
			if (FOnCRLRetrieved != null)
			{
				FOnCRLRetrieved(this, Certificate, CACertificate, NameType, Location, CRL);
			}
		}
		
		protected internal virtual void TriggerAfterCRLUse(TElX509Certificate Certificate, TElX509Certificate CACertificate, TElAbstractCRL CRL)
		{
			if (FOnAfterCRLUse != null)
			{
				FOnAfterCRLUse(this, Certificate, CACertificate, CRL);
			}
		}
		
		protected internal virtual void TriggerAfterOCSPResponseUse(TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response)
		{
			if (FOnAfterOCSPResponseUse != null)
			{
				FOnAfterOCSPResponseUse(this, Certificate, CACertificate, Response);
			}
		}
		
		protected internal virtual void TriggerCRLError(TElX509Certificate Certificate, string Location, TElCustomCRLRetriever Retriever, int ErrorCode)
		{
			if (FOnCRLError != null)
			{
				FOnCRLError(this, Certificate, Location, Retriever, ErrorCode);
			}
		}
		
		protected internal virtual void TriggerOCSPError(TElX509Certificate Certificate, string Location, TElOCSPClient Client, int ErrorCode)
		{
			if (FOnOCSPError != null)
			{
				FOnOCSPError(this, Certificate, Location, Client, ErrorCode);
			}
		}
		
		protected internal virtual void TriggerOCSPResponseSignerValid(TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response, TElX509Certificate SignerCertificate, ref bool SignerValid)
		{
			if (FOnOCSPResponseSignerValid != null)
			{
				FOnOCSPResponseSignerValid(this, Certificate, CACertificate, Response, SignerCertificate, ref SignerValid);
			}
		}
		
		protected internal virtual bool TriggerCertificateFoundInCache(TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason)
		{
			// Returns the negation of the flag the handler sets. With no handler the flag stays
			// false and the method returns true.
			var Result = false;
			if (FOnCertificateFoundInCache != null)
			{
				FOnCertificateFoundInCache(this, Certificate, Validity, Reason, ref Result);
			}
			var result = !Result;
			return result;
		}
		
		protected internal virtual void TriggerCertificateRevocationInfo(TElX509Certificate Certificate, TSBRevocationInfoSource InfoSource, int CRLReasonFlag, short OCSPStatus, DateTime RevocationTime)
		{
			if (FOnCertificateRevocationInfo != null)
			{
				FOnCertificateRevocationInfo(this, Certificate, InfoSource, CRLReasonFlag, OCSPStatus, RevocationTime);
			}
		}
		
		/// <summary>
		/// Walks OCSPResponses in list order and returns the first response that has a locatable
		/// signer, holds an entry for the certificate/issuer pair, is signed by an acceptable
		/// signer and is fresh enough for ValidityMoment. Returns null otherwise, including for an
		/// empty list.
		/// </summary>
		protected internal TElOCSPResponse FindMatchingOCSP(TElX509Certificate Certificate, TElX509Certificate CACertificate, 
			ArrayList OCSPResponses, DateTime ValidityMoment)
		{
			int I;
			
			int R;
			
			TElOCSPResponse Response;
			
			TElOCSPResponse Result = null;
			
			TElX509Certificate Signer;
			
			TElOCSPSingleResponse SingleResp;
			
			DateTime ThisUpdate, NextUpdate;
			var ai = this;
			// The upper bound is taken once before the loop. For an empty list it is -1, so the
			// body never runs.
			I = OCSPResponses.Count - 1;
			int tempForEndI = I;
			for (I = 0; I <= tempForEndI; I++)
			{
				Response = OCSPResponses[I] as TElOCSPResponse;
				// Responses whose signer FindOCSPSigner cannot locate are skipped.
				Signer = ai.FindOCSPSigner(Response);
				if (Signer == null)
				{
					continue;
				}
				R = Response.FindResponse(Certificate, CACertificate);
				if (R != -1)
				{
					SingleResp = Response[R];
				}
				else
				{
					SingleResp = null;
				}
				if (SingleResp != null)
				{
					NextUpdate = SingleResp.NextUpdate;
					ThisUpdate = SingleResp.ThisUpdate;
					// The signer is accepted if it equals the CA certificate. Otherwise it must
					// have been issued under the CA's subject name, have the extended key usage
					// extension marked included (bit 2048), list OCSP signing, and have that as
					// its only usage. FIgnoreBadOCSPChains lifts the issuer-name test and the
					// single-usage test, but not the OCSP signing requirement.
					if (((CACertificate != null && CACertificate.Equals(Signer)) ||
						(((CACertificate != null && SBRDN.__Global.CompareRDN(Signer.IssuerRDN, CACertificate.SubjectRDN)) || ai.FIgnoreBadOCSPChains) &&
						(Signer.Extensions.Included & 2048) == 2048 && Signer.Extensions.ExtendedKeyUsage.OCSPSigning &&
						(Signer.Extensions.ExtendedKeyUsage.TotalUsageCount == 1 || ai.FIgnoreBadOCSPChains))) &&
						(ThisUpdate > ValidityMoment.AddSeconds(-ai.FRevocationMomentGracePeriod) ||
						(NextUpdate != SBUtils.__Global.DateTimeFromOADate(0d) && ValidityMoment >= ThisUpdate && ValidityMoment <= NextUpdate) ||
						(NextUpdate == SBUtils.__Global.DateTimeFromOADate(0d) && ValidityMoment >= ThisUpdate && ValidityMoment < ThisUpdate.AddSeconds(ai.FRevocationMomentGracePeriod))))
					{
						// Freshness, with G = FRevocationMomentGracePeriod seconds: accepted if
						// ThisUpdate is later than ValidityMoment minus G, or the moment lies
						// between ThisUpdate and NextUpdate. When NextUpdate is unset (OADate 0),
						// the moment may instead fall within G seconds after ThisUpdate. With G =
						// 60 and a moment of 12:00:00, ThisUpdate 11:59:30 passes the first test,
						// while ThisUpdate 11:58:00 with no NextUpdate fails all three.
						Result = Response;
						return Result;
					}
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Turns DP into an implicit distribution point: Included is set to 1, and any names
		/// already in DP are discarded. The name list is rebuilt to hold the issuer's distinguished
		/// name, followed by any issuer alternative names.
		/// </summary>
		protected internal void SetupImplicitDP(TElX509Certificate Certificate, TElDistributionPoint DP)
		{
			DP.Included = 1;
			DP.Name.Clear();
			DP.Name.Add();
			DP.Name[0].NameType = TSBGeneralName.gnDirectoryName;
			DP.Name[0].DirectoryName.Assign(Certificate.IssuerRDN);
			// Alternative names are copied only when bit 128 of the Included mask is set. Each
			// goes to index I + 1 because slot 0 already holds the directory name, so two
			// alternative names give three entries.
			if ((Certificate.Extensions.Included & 128) == 128)
			{
				int I;
				int tempForEndI = Certificate.Extensions.IssuerAlternativeName.Content.Count - 1;
				for (I = 0; I <= tempForEndI; I++)
				{
					DP.Name.Add();
					DP.Name[I + 1].Assign(Certificate.Extensions.IssuerAlternativeName.Content[I]);
				}
			}
		}
	}
}
