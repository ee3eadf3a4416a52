/*
 * Validates one CMS signature and computes the hash imprints that validation timestamps cover.
 * InternalValidate swaps the caller's available and trusted certificate storages into
 * FInternalCertStorage and FInternalTrustedCertStorage, runs the basic check, then the
 * signer-certificate, timestamp and countersignature checks, and restores the storages at the end.
 * The HandleChildren* methods forward events from nested signatures and timestamps to this
 * signature's own events, and look up or cache certificates in whichever storages are swapped in
 * at the time. CalculateValidationTimestampImprint feeds a different sequence of signature parts
 * into a hash for each timestamp type. PrepareValidator loads the certificates, CRLs and OCSP
 * responses found in a message into an X.509 validator.
 */
using System;
using System.Collections.Generic;
using SBCustomCertStorage;
using SBCMSUtils;
using SBEncryptedPackageStorage;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBPublicKeyCert;
using SBCRL;
using SBOCSPClient;
using SBHashFunction;
using SBX509;
using SBSymmetricCrypto;
using SBASN1Tree;
using SBASN1;
using SBASN1Template;
using SBPKCS7;
using SBPKCS7Utils;
using SBPKCS12;
using SBPKCS11;
using SBTSPClient;
using SBStrUtils;
using SBCertValidator;
using SBConstants;
using SBBaseClasses;
using SBRDN;
using SBDHParam;
using SBTSPCommon;
using SBUtils;
using SBTypes;
using SBPKICommon;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBASN1Tree.__Global;
using static SBRandom.__Global;
namespace SBCMS
{
	/// <summary>
	/// Defines a signature within a signed CMS message.
	/// </summary>
	public partial class TElCMSSignature : TSBDisposableBase
	{

		
		#region Protected Methods
		
		/** Performs validation on the signature.
		  * Param: AvailCerts List of available certs.
		  * Param: TrustedCerts List of available trusted certs.
		  * Param: CertNeededHandler Callback to retrieve certs.
		  * Param: CertTrustHandler Callback to confirm trust.
		  * Param: CRLNeededHandler Callback to retrieve CRL.
		  * Param: OCSPResponseNeededHandler Callback to retrieve OCSP response.
		  * Param: ItemValidatedHandler Callback to confirm validity.
		  * Param: Options Validation options.
		  * Param: Validator Validator used to validate. 
		  */
		protected internal TSBCMSAdvancedSignatureValidity InternalValidate(TElCustomCertStorage AvailCerts, TElCustomCertStorage TrustedCerts, 
			TSBCMSCertificateNeededEvent CertNeededHandler, TSBCMSCertificateTrustedEvent CertTrustHandler, TSBCMSCRLNeededEvent CRLNeededHandler,
			TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler, TSBCMSItemValidatedEvent ItemValidatedHandler, short Options, 
			TElX509CertificateValidator Validator)
		{
			TSBCMSAdvancedSignatureValidity Result;
			int I;
			TElCertificateLookup Lookup;
			int Ind;
			TElCustomCertStorage Saved;
			TElCustomCertStorage SavedTrusted;
			int J;
			TElX509Certificate Cert;
			Result = TSBCMSAdvancedSignatureValidity.casvValid;
			// Keep the current storages so the finally block can put them back; nested
			// countersignature and timestamp signatures call this method too, and each call
			// restores its own caller's storages.
			Saved = FInternalCertStorage;
			SavedTrusted = FInternalTrustedCertStorage;
			// While validation runs, the certificate handlers read and grow these two fields, so
			// any certificate they fetch or mark as trusted lands in the caller's storages.
			FInternalCertStorage = AvailCerts;
			FInternalTrustedCertStorage = TrustedCerts;
			try
			{
				// The basic overload checks the cryptographic signature only. Its four outcomes
				// are mapped onto the advanced enum. Any other outcome leaves
				// FLastValidationResult at the value it already had.
				TSBCMSSignatureValidity localValidityResult = InternalValidate(CertNeededHandler);
				
					
				if (localValidityResult == TSBCMSSignatureValidity.csvInvalid)
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
				else if (localValidityResult == TSBCMSSignatureValidity.csvSignerNotFound)
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
				else if (localValidityResult == TSBCMSSignatureValidity.csvGeneralFailure)
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvFailure;
				else if (localValidityResult == TSBCMSSignatureValidity.csvValid)
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvValid;
				
				
				// From here on, most checks overwrite Result only while it is still casvValid, so
				// the first failure found is the one reported. Two exceptions are the
				// signer-not-found and missing-timestamp cases, which overwrite any earlier
				// result.
				if (FLastValidationResult != TSBCMSAdvancedSignatureValidity.casvValid)
					Result = FLastValidationResult;
				// The signer certificate is located again here, in the supplied AvailCerts,
				// because the certificate-level checks below need the actual certificate object.
				Lookup = new TElCertificateLookup(null);
				try
				{
					// The lookup gets one extra option flag when the signing options ask for
					// invalid unsigned attributes to be ignored.
					Lookup.Options = 2;
					if ((FSigningOptions & (int) TSBCMSSigningOption.cmsoIgnoreInvalidUnsignedAttributes) == (int) TSBCMSSigningOption.cmsoIgnoreInvalidUnsignedAttributes)
						Lookup.Options = (short) (Lookup.Options | 4);
					// The signer identifier decides the search: issuer name plus serial number
					// when the identifier has that form, otherwise the subject key identifier.
					if ((int) FPKCS7Signer.Issuer.IssuerType == (int) TSBPKCS7IssuerType.itIssuerAndSerialNumber)
					{
						Lookup.Criteria = 1025;
						Lookup.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
						Lookup.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
					}
					else
					{
						Lookup.Criteria = 128;
						Lookup.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
					}
					Ind = FInternalCertStorage.FindFirst(Lookup);
				}
				finally
				{
					Lookup.Dispose();
				}
				// A negative index means no stored certificate matched the identifier, which is
				// reported as casvSignerNotFound.
				if (Ind >= 0)
				{
					Cert = FInternalCertStorage[Ind];
					
					// A zero OLE date is treated as "no signing time". The range check then runs
					// only when bit 4 of Options is set and nothing has failed yet. For example, a
					// signing time one day after Cert.ValidTo gives casvCertificateExpired.
					if (DateTimeToOADate(SigningTime) != 0.0 && (Options & 4) == 4 && Result == TSBCMSAdvancedSignatureValidity.casvValid)
					{
						if (!(SigningTime >= Cert.ValidFrom && SigningTime <= Cert.ValidTo))
						{
							FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
							Result = FLastValidationResult;
						}
					}
					
					// With bit 2 of Options set, the full certificate validation result replaces
					// Result, whether that result is valid or not.
					if ((Options & 2) == 2 && Result == TSBCMSAdvancedSignatureValidity.casvValid)
					{
						FLastValidationResult = ValidateCertificate(Validator, 
							Cert, true, -1, DateTimeFromOADate(0.0), Options, CertNeededHandler, CertTrustHandler, CRLNeededHandler, OCSPResponseNeededHandler, ItemValidatedHandler);
						Result = FLastValidationResult;
					}
				}
				else
				{
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
					Result = FLastValidationResult;
				}
				
				// With bit 16 of Options set, a signature that has no timestamps is reported as
				// casvTimestampInfoNotFound, even if it already failed for another reason.
				if ((Options & 16) == 16 && TimestampCount == 0)
				{
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvTimestampInfoNotFound;
					Result = FLastValidationResult;
				}

				if ((Options & 1) == 1)
				{
					// Every countersignature is validated recursively with the same storages,
					// handlers and options, even after a failure. Only the first failure changes
					// Result, and it becomes casvBadCountersignature.
					for (I = 0; I <= CountersignatureCount - 1; I++)
					{
						TSBCMSAdvancedSignatureValidity AdvSV = this[I].InternalValidate(AvailCerts, TrustedCerts, 
							CertNeededHandler, CertTrustHandler, CRLNeededHandler, OCSPResponseNeededHandler,
							ItemValidatedHandler, Options, Validator);
						if (Result == TSBCMSAdvancedSignatureValidity.casvValid && AdvSV != TSBCMSAdvancedSignatureValidity.casvValid)
						{
							FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadCountersignature;
							Result = FLastValidationResult;
						}
					}

					bool T;
					for (I = 0; I <= TimestampCount - 1; I++)
					{
						// The timestamp's own verdict goes through the ItemValidated handler by
						// reference, so the handler can overturn it before it is tested.
						T = get_Timestamps(I).Validate();
						HandleChildrenItemValidated(this, TSBCMSItemType.citTimestamp, get_Timestamps(I), ref T);
						if (Result == TSBCMSAdvancedSignatureValidity.casvValid && !T)
						{
							FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
							Result = FLastValidationResult;
						}

						// Each signature inside a timestamp token is validated like this one. A
						// failure there is reported as casvBadTimestamp, not as a signature error.
						for (J = 0; J <= get_Timestamps(I).SignatureCount - 1; J++)
						{
							TSBCMSAdvancedSignatureValidity AdvSV = get_Timestamps(I)[J].InternalValidate(AvailCerts, TrustedCerts, 
								CertNeededHandler, CertTrustHandler, CRLNeededHandler, OCSPResponseNeededHandler,
								ItemValidatedHandler, Options, Validator);
							if (Result == TSBCMSAdvancedSignatureValidity.casvValid && AdvSV != TSBCMSAdvancedSignatureValidity.casvValid)
							{
								FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
								Result = FLastValidationResult;
							}
						}
					}

					// Validation timestamps go through the same two-stage check as the signature
					// timestamps above.
					for (I = 0; I <= ValidationTimestampCount - 1; I++)
					{
						T = get_ValidationTimestamps(I).Validate();
						HandleChildrenItemValidated(this, TSBCMSItemType.citTimestamp, get_ValidationTimestamps(I), ref T);
						if (Result == TSBCMSAdvancedSignatureValidity.casvValid && !T)
						{
							FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
							Result = FLastValidationResult;
						}

						for (J = 0; J <= get_ValidationTimestamps(I).SignatureCount - 1; J++)
						{
							TSBCMSAdvancedSignatureValidity AdvSV = get_ValidationTimestamps(I)[J].InternalValidate(AvailCerts, TrustedCerts, 
								CertNeededHandler, CertTrustHandler, CRLNeededHandler, OCSPResponseNeededHandler,
								ItemValidatedHandler, Options, Validator);
							if (Result == TSBCMSAdvancedSignatureValidity.casvValid && AdvSV != TSBCMSAdvancedSignatureValidity.casvValid)
							{
								FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
								Result = FLastValidationResult;
							}
						}
					}
				}
			}
			finally
			{
				// Runs even if validation throws, so the caller's storages are never left
				// replaced.
				FInternalCertStorage = Saved;
				FInternalTrustedCertStorage = SavedTrusted;
			}
			return Result;
		} /* InternalValidate */

		/** Handles ChildrenIsCertificateTrusted event on all embedded blocks.
		  * Param: Cert Certificate that requires confirmation.
		  * Param: Trusted Flag, which value determines blocks element trustworthiness.
		  */
		protected internal void HandleChildrenIsCertificateTrusted(object Sender, TElX509Certificate Cert, ref bool Trusted)
		{
			// The handler decides trust first. A certificate it accepts is added once to the
			// trusted storage of the running validation, so later lookups in the same run find it.
			if (FOnIsCertificateTrusted != null)
				FOnIsCertificateTrusted(this, Cert, ref Trusted);
			if ((Trusted) && (FInternalTrustedCertStorage.IndexOf(Cert) < 0))
				FInternalTrustedCertStorage.Add(Cert, true);
		}

		/** Handles ChildrenItemValidated event on all embedded blocks.
		  * Param: ItemType Type of validated item.
		  * Param: Item Item that has been validated.
		  * Param: Valid Flag, indicating the validity of the item.
		  */
		protected internal void HandleChildrenItemValidated(object Sender, TSBCMSItemType ItemType, object Item, ref bool Valid)
		{
			// This only forwards the call. Valid is passed by reference, so the handler's change
			// reaches whoever raised the child event.
			if (FOnItemValidated != null)
				FOnItemValidated(this, ItemType, Item, ref Valid);
		} /* HandleChildrenItemValidated */

		/** Handles ChildrenCertificateNeeded event on all embedded blocks.
		  * Param: Lookup Query object providing searching criteria for certificates
		  * Param: Cert Certificate returned according to a given query.
		  */
		protected internal void HandleChildrenCertificateNeeded(object Sender, TElCertificateLookup Lookup, 
			ref TElX509Certificate Cert)
		{
			// The certificate is reset first, so callers see null when neither the storage nor the
			// event supplies one.
			Cert = null;
			// The swapped-in storage is searched before the event is raised. A certificate already
			// known therefore never reaches the handler.
			int Ind = FInternalCertStorage.FindFirst(Lookup);
			if (Ind >= 0)
				Cert = FInternalCertStorage[Ind];

			if (Cert == null)
			{
				if (FOnCertificateNeeded != null)
					FOnCertificateNeeded(this, Lookup, ref Cert);
				// A certificate supplied by the handler is cached in the storage, unless it is
				// already there. A repeated lookup during the same validation then finds it
				// without raising the event again.
				if ((Cert != null) && (FInternalCertStorage != null) && (FInternalCertStorage.IndexOf(Cert) < 0))
					FInternalCertStorage.Add(Cert, true);
			}
		}

		/** Handles ChildrenCRLNeeded event on all embedded blocks.
		  * Param: ID Unique identifier of CRL request message.
		  * Param: Cert Certificate for which to look up CRL.
		  * Param: Crl CRL object being returned.
		  */
		protected internal void HandleChildrenCRLNeeded(object Sender, TElCMSCRLValidatedID ID, 
			TElX509Certificate Cert, ref TElAbstractCRL Crl)
		{
			// This only forwards the call. A CRL set by the handler comes back through the Crl
			// reference.
			if (FOnCRLNeeded != null)
				FOnCRLNeeded(this, ID, Cert, ref Crl);
		} /* HandleChildrenCRLNeeded */

		/** Handles ChildrenOCSPResponseNeeded event on all embedded blocks.
		  * Param: ID Unique identifier of OCSP response message.
		  * Param: Cert Certificate for which to look up OCSP response.
		  * Param: Ocsp OCSP response object being returned.
		  */
		protected internal void HandleChildrenOCSPResponseNeeded(object Sender, TElCMSOCSPResponsesID ID, 
			TElX509Certificate Cert, ref TElOCSPResponse Ocsp)
		{
			// This only forwards the call. A response set by the handler comes back through the
			// Ocsp reference.
			if (FOnOCSPResponseNeeded != null)
				FOnOCSPResponseNeeded(this, ID, Cert, ref Ocsp);
		} /* HandleChildrenOCSPResponseNeeded */

		/** Handle empty CertNeeded event. */
		protected internal void HandleCertNeededEmpty(object Sender, TElCertificateLookup Lookup, 
			ref TElX509Certificate Cert)
		{
			// Always answers "no certificate", so it can be plugged in where certificate retrieval
			// must be suppressed.
			Cert = null;
		}

		/// <summary>
		/// Returns the digest from Func. When CalcBuggyValue is true, it also fills BuggyValue from
		/// BuggyFunc, and AnotherBuggyValue from HF when HF was created. ATSHashIndex is used only
		/// for archive v3, where it is computed and returned if passed empty. IgnoreTimestampsAfter
		/// at the zero OLE date means no time cutoff.
		/// </summary>
		protected internal byte[] CalculateValidationTimestampImprint(TSBCMSTimestampType TimestampType, 
			int HashAlgorithm, int Index, bool CalcBuggyValue, ref byte[] BuggyValue,
			ref byte[] AnotherBuggyValue, DateTime IgnoreTimestampsAfter, 
			ref byte[] ATSHashIndex)
		{
			byte[] Result = null;
			TElHashFunction HF = null;
			byte[] PackedValue = null;
			int I;
			int J;
			object Sig;
			TElHashFunction tmpHF;
			TElClientTSPInfo tmpInfo;
			IElPKCS7SignedDataCommon SD;
			TElPKCS7Attributes TmpAttrs;
			object Obj;

			// Defaults to an empty array, because some branches never create HF.
			AnotherBuggyValue = EmptyArray();
			
			TElHashFunction Func = null;
			TElHashFunction BuggyFunc = null;
			try
			{
			Func = new TElHashFunction(HashAlgorithm, (TElCustomCryptoProvider)null);
			BuggyFunc = new TElHashFunction(HashAlgorithm, (TElCustomCryptoProvider)null);

			// ESC input order is the signer's encrypted digest, then the signature timestamps,
			// then the certificate and revocation references, then selected unsigned attributes.
			if (TimestampType == TSBCMSTimestampType.cvtESC)
			{
				PackedValue = FPKCS7Signer.EncryptedDigest;
				Func.Update(PackedValue);
				if (CalcBuggyValue)
					BuggyFunc.Update(PackedValue);

				// The clone captures the state after the encrypted digest, so HF and Func share
				// that prefix before they are updated separately.
				HF = (TElHashFunction)(Func.Clone());
				for (I = 0; I <= TimestampCount - 1; I++)
				{
					// Timestamps issued after the cutoff are skipped. With a zero cutoff, every
					// timestamp is included.
					if (IgnoreTimestampsAfter == DateTimeFromOADate(0.0) || get_Timestamps(I).Info.Time <= IgnoreTimestampsAfter)
					{
						PackedValue = get_Timestamps(I).Save();
						CalculateTimestampAttributeValue(Func, null, SB_OID_TIMESTAMP_TOKEN,
							PackedValue, "01-signature-timestamp",
							HF, true);
						ReleaseArray(ref PackedValue);
					}
				}

				// This changes FRevocationRefs itself, so the full-format encoding is hashed here
				// and also stays in effect after this call returns.
				if ((FSigningOptions & (int)TSBCMSSigningOption.cmsoAddCertsAndCRLsInFullFormat) == (int)TSBCMSSigningOption.cmsoAddCertsAndCRLsInFullFormat)
				{
					FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
					FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
				}

				CalculateTimestampAttributeValue(Func, CertificateRefs, 
					EmptyArray(), EmptyArray(),
					"02-certificate-references",
					HF, true);
				CalculateTimestampAttributeValue(Func, RevocationRefs, 
					EmptyArray(), EmptyArray(),
					"03-revocation-references",
					HF, true);

				// The unsigned attributes are either regenerated from the current object state or
				// copied as received, depending on FPreserveUnsignedAttributes. They are then
				// sorted, so they are hashed in a fixed order.
				TmpAttrs = new TElPKCS7Attributes();
				try
				{
					if (!FPreserveUnsignedAttributes)
					{
						SaveUnsignedAttributes(TmpAttrs);
					}
					else
					{
						FPKCS7Signer.UnauthenticatedAttributes.Copy(TmpAttrs);
					}
					TmpAttrs.SortLexicographically();
					
					// Only timestamp tokens within the cutoff, certificate references and
					// revocation references are hashed. Other attributes are ignored.
					for (I = 0; I <= TmpAttrs.Count - 1; I++)
					{
						if (CompareContent(TmpAttrs[I], SB_OID_TIMESTAMP_TOKEN))
						{
							tmpInfo = new TElClientTSPInfo();
							try
							{
								// The token is parsed only to read its time for the cutoff test,
								// and the parsed object is freed right away.
								if (TmpAttrs.get_Values(I).Count > 0)
									tmpInfo.ParseCMS(TmpAttrs.get_Values(I)[0], false);
								if (IgnoreTimestampsAfter == DateTimeFromOADate(0.0) || tmpInfo.Time <= IgnoreTimestampsAfter)
									CalculateTimestampAttributeValue(Func, null, SB_OID_TIMESTAMP_TOKEN, TmpAttrs.get_Values(I)[0],
										"101-signature-timestamp",
										Func, false);
							}
							finally
							{
								Obj = tmpInfo;
								FreeAndNil(ref Obj);
								tmpInfo = (TElClientTSPInfo)Obj;
							}
						}
						else if (CompareContent(TmpAttrs[I], SB_OID_CERTIFICATE_REFS))
						{
							CalculateTimestampAttributeValue(Func, null, SB_OID_CERTIFICATE_REFS, TmpAttrs.get_Values(I)[0], "xxx",
								Func, false);
						}
						else if (CompareContent(TmpAttrs[I], SB_OID_REVOCATION_REFS))
						{
							CalculateTimestampAttributeValue(Func, null, SB_OID_REVOCATION_REFS, TmpAttrs.get_Values(I)[0], "yyy",
								Func, false);
						}
					}
				}
				finally
				{
					Obj = TmpAttrs;
					FreeAndNil(ref Obj);
					TmpAttrs = (TElPKCS7Attributes)Obj;
				}

				// The swap means BuggyValue is finished from the clone made after the encrypted
				// digest, and AnotherBuggyValue from the original BuggyFunc. The finally block
				// still frees each of the three objects once.
				tmpHF = HF;
				HF = BuggyFunc;
				BuggyFunc = tmpHF;
			}
			else if (TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
			{
				// Same input as ESC, but without the encrypted digest and the signature
				// timestamps.
				if ((FSigningOptions & (int) TSBCMSSigningOption.cmsoAddCertsAndCRLsInFullFormat) == (int) TSBCMSSigningOption.cmsoAddCertsAndCRLsInFullFormat)
				{
					FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
					FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
				}

				HF = (TElHashFunction)(Func.Clone());
				CalculateTimestampAttributeValue(Func, CertificateRefs, 
					EmptyArray(), EmptyArray(),
					"",
					HF, true);
				CalculateTimestampAttributeValue(Func, RevocationRefs, 
					EmptyArray(), EmptyArray(),
					"",
					HF, true);

				TmpAttrs = new TElPKCS7Attributes();
				try
				{
					if (!FPreserveUnsignedAttributes)
					{
						SaveUnsignedAttributes(TmpAttrs);
					}
					else
					{
						FPKCS7Signer.UnauthenticatedAttributes.Copy(TmpAttrs);
					}
					TmpAttrs.SortLexicographically();
					
					for (I = 0; I <= TmpAttrs.Count - 1; I++)
					{
						if (CompareContent(TmpAttrs[I], SB_OID_CERTIFICATE_REFS))
						{
							CalculateTimestampAttributeValue(Func, null, SB_OID_CERTIFICATE_REFS, TmpAttrs.get_Values(I)[0], "xxx",
								Func, false);
						}
						else if (CompareContent(TmpAttrs[I], SB_OID_REVOCATION_REFS))
						{
							CalculateTimestampAttributeValue(Func, null, SB_OID_REVOCATION_REFS, TmpAttrs.get_Values(I)[0], "yyy",
								Func, false);
						}
					}
				}
				finally
				{
					Obj = TmpAttrs;
					FreeAndNil(ref Obj);
					TmpAttrs = (TElPKCS7Attributes)Obj;
				}

				tmpHF = HF;
				HF = BuggyFunc;
				BuggyFunc = tmpHF;
			}
			else if (TimestampType == TSBCMSTimestampType.cvtArchive)
			{
				// The owner chain is walked upward through nested signatures until the enclosing
				// signed message is reached. If the chain ends without one, error 9251 is thrown.
				Sig = FSubject;
				while (!(Sig is TElSignedCMSMessage || Sig is TElSignedAndEnvelopedCMSMessage))
				{
					if (Sig is TElCMSSignature)
						Sig = ((TElCMSSignature) Sig).FSubject;
					else
						Sig = null;
					if (Sig == null)
						break;
				}

				if (Sig == null)
					throw new EElCMSError(9251, "No signed data found");

				// The content is hashed in detached or attached form according to the signing
				// options. BuggyFunc receives only the content, the authenticated attributes and
				// the encrypted digest.
				AddToDigest(Func, (Sig as TElSignedCMSMessage).FContent, 
					((SigningOptions & (int) TSBCMSSigningOption.cmsoDetachedSignature) == (int) TSBCMSSigningOption.cmsoDetachedSignature));
				if (CalcBuggyValue)
					AddToDigest(BuggyFunc, (Sig as TElSignedCMSMessage).FContent, 
						((SigningOptions & (int) TSBCMSSigningOption.cmsoDetachedSignature) == (int) TSBCMSSigningOption.cmsoDetachedSignature));
				PackedValue = FPKCS7Signer.AuthenticatedAttributesPlain;
				Func.Update(PackedValue);
				if (CalcBuggyValue)
					BuggyFunc.Update(PackedValue);
				ReleaseArray(ref PackedValue);
				PackedValue = FPKCS7Signer.EncryptedDigest;
				Func.Update(PackedValue);
				if (CalcBuggyValue)
					BuggyFunc.Update(PackedValue);
				ReleaseArray(ref PackedValue);

				// From here on, only Func is updated. HF stays null in this branch, so
				// AnotherBuggyValue remains empty.
				for (I = 0; I <= TimestampCount - 1; I++)
				{
					PackedValue = get_Timestamps(I).Save();
					CalculateTimestampAttributeValue(Func, null, SB_OID_TIMESTAMP_TOKEN, PackedValue, "", null, true);
					ReleaseArray(ref PackedValue);
				}

				CalculateTimestampAttributeValue(Func, CertificateRefs, 
					EmptyArray(), EmptyArray(),
					"",
					null, true);

				if ((FSigningOptions & (int) TSBCMSSigningOption.cmsoAddCertsAndCRLsInFullFormat) == (int) TSBCMSSigningOption.cmsoAddCertsAndCRLsInFullFormat)
				{
					FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
					FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
				}
				CalculateTimestampAttributeValue(Func, RevocationRefs, 
					EmptyArray(), EmptyArray(),
					"",
					null, true);

				PackedValue = SaveCertValuesAttribute(CertificateValues);
				CalculateTimestampAttributeValue(Func, null, SB_OID_CERTIFICATE_VALUES, PackedValue, "", null, true);
				ReleaseArray(ref PackedValue);

				CalculateTimestampAttributeValue(Func, RevocationValues, 
					EmptyArray(), EmptyArray(),
					"",
					null, true);

				// Validation timestamps are added grouped by type: all ESC ones first, then all
				// certs-and-CRLs ones, then archive ones.
				for (I = 0; I <= ValidationTimestampCount - 1; I++)
				{
					if (get_ValidationTimestamps(I).TimestampType == TSBCMSTimestampType.cvtESC)
					{
						PackedValue = get_ValidationTimestamps(I).Save();
						CalculateTimestampAttributeValue(Func, null, SB_OID_ESCTIMESTAMP, PackedValue, "", null, true);
						ReleaseArray(ref PackedValue);
					}
				}

				for (I = 0; I <= ValidationTimestampCount - 1; I++)
				{
					if (get_ValidationTimestamps(I).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
					{
						PackedValue = get_ValidationTimestamps(I).Save();
						CalculateTimestampAttributeValue(Func, null, SB_OID_CERTCRLTIMESTAMP, PackedValue, "", null, true);
						ReleaseArray(ref PackedValue);
					}
				}

				// Only archive timestamps before Index are included, and -1 includes all of them.
				// For example, with validation timestamps [archive, ESC, archive] and Index 2, the
				// ESC one is hashed by the earlier loop, but only the archive timestamp at
				// position 0 is hashed here.
				for (I = 0; I <= ValidationTimestampCount - 1; I++)
				{
					if (Index != -1 && I >= Index)
						 break;
					if (get_ValidationTimestamps(I).TimestampType == TSBCMSTimestampType.cvtArchive)
					{
						PackedValue = get_ValidationTimestamps(I).Save();
						CalculateTimestampAttributeValue(Func, null, SB_OID_ARCHIVETIMESTAMP, PackedValue, "", null, true);
						ReleaseArray(ref PackedValue);
					}
				}
			}
			else if (TimestampType == TSBCMSTimestampType.cvtArchive2)
			{
				// Archive v2 hashes the enveloping content prefix, the content, the postfix, the
				// encoded certificates and CRLs, the signer's archival encoding, and the unsigned
				// attributes.
				SD = GetSignedData();
				if (SD == null)
					throw new EElCMSError(9251, "No signed data found");

				Sig = FSubject;
				while (!(Sig is TElSignedCMSMessage || Sig is TElSignedAndEnvelopedCMSMessage))
				{
					if (Sig is TElCMSSignature)
						Sig = ((TElCMSSignature) Sig).FSubject;
					else
						Sig = null;
					if (Sig == null)
						break;
				}

				if (Sig == null)
					throw new EElCMSError(9251, "No signed data found");

				// When the signature sides are reversed, no prefix is hashed. When only the
				// envelope is reversed, the DER form of the prefix is used.
				if ((SigningOptions & (int) TSBCMSSigningOption.cmsoSignatureSidesReversed) == 0)
				{
					if ((SigningOptions & (int) TSBCMSSigningOption.cmsoEnvelopeReversed) == (int) TSBCMSSigningOption.cmsoEnvelopeReversed)
					{
						PackedValue = SD.EnvelopedContentPrefixDER;
					}
					else
					{
						PackedValue = SD.EnvelopedContentPrefix;
					}

					Func.Update(PackedValue);
					BuggyFunc.Update(PackedValue);
					ReleaseArray(ref PackedValue);
				}

				AddToDigest(Func, (Sig as TElSignedCMSMessage).FContent, false);
				AddToDigest(BuggyFunc, (Sig as TElSignedCMSMessage).FContent, false);

				// The postfix is hashed only when neither reversal option is set.
				if ((SigningOptions & (int) TSBCMSSigningOption.cmsoSignatureSidesReversed) == 0 &&
					(SigningOptions & (int) TSBCMSSigningOption.cmsoEnvelopeReversed) == 0)
				{
					PackedValue = SD.EnvelopedContentPostfix;

					Func.Update(PackedValue);
					BuggyFunc.Update(PackedValue);
					ReleaseArray(ref PackedValue);
				}

				Func.Update(SD.EncodedCertificates);
				BuggyFunc.Update(SD.EncodedCertificates);
				Func.Update(SD.EncodedCRLs);
				BuggyFunc.Update(SD.EncodedCRLs);
				Func.Update(FPKCS7Signer.ArchivalEncodedValue);
				BuggyFunc.Update(FPKCS7Signer.ArchivalEncodedValue);

				TmpAttrs = new TElPKCS7Attributes();
				try
				{
					FPKCS7Signer.UnauthenticatedAttributes.Copy(TmpAttrs);
					// Archive v2 and v3 attributes are paired by order with the archive v2 and v3
					// validation timestamps. J counts attributes and cnt counts timestamps. An
					// attribute is dropped when its paired timestamp is not earlier than timestamp
					// Index. For example, with times t0 < t1 and Index 1, the first attribute is
					// kept and the second is removed.
					if (Index >= 0)
					{
						J = 0;
						I = 0;
						while (I < TmpAttrs.Count)
						{
							if (CompareContent(TmpAttrs[I], SB_OID_ARCHIVETIMESTAMP2) ||
								CompareContent(TmpAttrs[I], SB_OID_ARCHIVETIMESTAMP3))
							{
								bool removeAttr = false;
								int cnt = 0;
								for (int k = 0; k <= ValidationTimestampCount - 1; k++)
								{
									if (get_ValidationTimestamps(k).TimestampType == TSBCMSTimestampType.cvtArchive2 ||
										get_ValidationTimestamps(k).TimestampType == TSBCMSTimestampType.cvtArchive3)
									{
										if (cnt == J)
										{
											if (DateTimeCompare(get_ValidationTimestamps(k).Info.Time, 
												get_ValidationTimestamps(Index).Info.Time) >= 0)
												removeAttr = true;
											break;
										}
										cnt++;
									}
								}

								if (removeAttr)
									TmpAttrs.Remove(I);
								else
									I++;

								J++;
							}
							else
								I++;
						}
					}

					// The first SaveToBuffer call obtains savedSize, then the buffer is sized and
					// filled. The first byte is replaced before the whole encoded set is fed to
					// BuggyFunc alone.
					if (CalcBuggyValue)
					{
						int savedSize = 0;

						TmpAttrs.SaveToBuffer(ref PackedValue, ref savedSize);
						SetLength(ref PackedValue, savedSize);
						TmpAttrs.SaveToBuffer(ref PackedValue, ref savedSize);
						SetLength(ref PackedValue, savedSize);
						PackedValue[0] = Convert.ToByte(161);
						BuggyFunc.Update(PackedValue);
						ReleaseArray(ref PackedValue);
					}

					// HF takes the freshly recalculated raw attributes in their stored order,
					// while Func below takes them sorted. The resulting values differ only in
					// attribute encoding and order.
					if (CalcBuggyValue)
					{
						TmpAttrs.RecalculateRawAttributeSequences();
						
						HF = (TElHashFunction)Func.Clone();
						for (I = 0; I <= TmpAttrs.Count - 1; I++)
							HF.Update(TmpAttrs.get_RawAttributeSequences(I));
					}

					TmpAttrs.SortLexicographically();
					for (I = 0; I <= TmpAttrs.Count - 1; I++)
						Func.Update(TmpAttrs.get_RawAttributeSequences(I));
				}
				finally
				{
					Obj = TmpAttrs;
					FreeAndNil(ref Obj);
					TmpAttrs = (TElPKCS7Attributes)Obj;
				}
			}
			else if (TimestampType == TSBCMSTimestampType.cvtArchive3)
			{
	
				// For archive v3, the owner walk stops only at a plain signed message, not at the
				// signed-and-enveloped variant.
				SD = GetSignedData();
				if (SD == null)
					throw new EElCMSError(9251, "No signed data found");

				Sig = FSubject;
				while (!(Sig is TElSignedCMSMessage))
				{
					if (Sig is TElCMSSignature)
						Sig = ((TElCMSSignature) Sig).FSubject;
					else
						Sig = null;
					if (Sig == null)
						break;
				}

				if (Sig == null)
					throw new EElCMSError(9251, "No signed data found");

				
				PackedValue = FormatAttributeValue(6, SD.ContentType);
				Func.Update(PackedValue);

                
				// The content is digested separately in detached form, and only that digest goes
				// into Func, not the raw content.
				tmpHF = new TElHashFunction(HashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
				  AddToDigest(tmpHF, (Sig as TElSignedCMSMessage).FContent, true);
				  PackedValue = tmpHF.Finish();
				}
				finally
				{
					Obj = tmpHF;
					FreeAndNil(ref Obj);
					tmpHF = (TElHashFunction)Obj;
				}
				Func.Update(PackedValue);

				Func.Update(FPKCS7Signer.ArchivalEncodedValue);

				// An empty index is computed from the current state and returned by reference. A
				// supplied index is rechecked only when the past-version compatibility option is
				// set.
				if (ATSHashIndex == null || ATSHashIndex.Length == 0)
					ATSHashIndex = CalculateATSv3HashIndex(Func, Sig as TElSignedCMSMessage, FPKCS7Signer);
				else if (((SigningOptions & (int) TSBCMSSigningOption.cmsoATSHashIndexPastVersionCompatibility)) == (int) TSBCMSSigningOption.cmsoATSHashIndexPastVersionCompatibility && !ValidateATSv3HashIndex(Func, Sig as TElSignedCMSMessage, FPKCS7Signer, ATSHashIndex))
				{
					// invalid hash index.
					// invalid ATS v3
					SetLength(ref PackedValue, 32);
					// Random bytes are mixed in when the supplied index does not match, so the
					// imprint cannot equal one computed from a matching index.
					SBRndGenerate(PackedValue, 0, PackedValue == null ? 0 : PackedValue.Length); // invalid ATS v3. 
					Func.Update(PackedValue, 0, PackedValue == null ? 0 : PackedValue.Length);
				}

				Func.Update(ATSHashIndex);
				

			}
			
			// Func always produces the result. BuggyFunc is finished only on request, and when
			// untouched (archive v3), it yields the digest of empty input.
			Result = Func.Finish();
			if (CalcBuggyValue)
			{
				BuggyValue = BuggyFunc.Finish();
				if (HF != null)
					AnotherBuggyValue = HF.Finish();
			}
			}
			finally
			{
			// All three hash objects are released even on exceptions. HF may be null here, or may
			// hold the swapped BuggyFunc.
			Obj = Func;
			FreeAndNil(ref Obj);
			Func = (TElHashFunction)Obj;
			Obj = BuggyFunc;
			FreeAndNil(ref Obj);
			BuggyFunc = (TElHashFunction)Obj;
			Obj = HF;
			FreeAndNil(ref Obj);
			HF = (TElHashFunction)Obj;
			}
			return Result;
		} /* CalculateValidationTimestampImprint */

		/** Prepare CMS Validator for verifying a signature.
		  * Param: Msg Signature message to be validated.
		  * Param: Validator Validator that should be prepared.
		  * Param: Options Validation options.
		  */
		protected internal void PrepareValidator(TElSignedCMSMessage Msg, TElX509CertificateValidator Validator, short Options)
		{
			int I;
			// The lists are cleared first because they are fields reused across calls, which keeps
			// elements from a previous message out of the validator.
			FValCertificates.Clear();
			FValCRLs.Clear();
			FValOCSPs.Clear();

			// Certificates, CRLs and OCSP responses are gathered from the message and its nested
			// elements into the three lists, then handed to the validator as known items.
			Msg.ExtractAllValidationElements(FValCertificates, FValCRLs, FValOCSPs);

			Validator.AddKnownCertificates(FValCertificates);
			Validator.AddKnownCRLs(FValCRLs);

			// OCSP responses are added one by one, each cast from the generic list entry.
			for (I = 0; I <= FValOCSPs.Count - 1; I++)
				Validator.AddKnownOCSPResponses(FValOCSPs[I] as TElOCSPResponse);
		} /* PrepareValidator */

		/** Return countersignature count.
		  * Returns: Count of countersignatures associated with this message.
		  */
		protected internal int GetCountersignatureCount()
		{
			int R = FCountersignatures.Count;
			return R;
		}
		#endregion




}

}
