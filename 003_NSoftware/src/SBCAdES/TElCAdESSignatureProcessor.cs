/*
 * Builds, upgrades and checks CAdES signatures for a single CMS signature object held in
 * FSignature, together with the signed message FCMS that contains it. The Create* methods fill the
 * default signed attributes (plus policy attributes for EPES) and then sign locally, remotely or
 * asynchronously. They can then add a signature timestamp, collect validation data through
 * PerformCompleteChainValidation and append validation or archival timestamps. The Upgrade*
 * methods take an already signed signature through the same later steps. Validation and data
 * collection run through PerformRecursiveSignatureValidation, which checks the signature,
 * validates its chain in CollectSingleRevocationInfo, optionally writes references and values, and
 * recurses into timestamps and countersignatures. The Is* checks record error flags in
 * FCompatibilityErrors, which the CompatibilityErrors property ORs together.
 */
using System;
using System.Collections.Generic;
using SBCMS;
using SBUtils;
using SBPKCS7;
using SBPKCS12;
using SBConstants;
using SBChaCha20;
using SBX509;
using SBSymmetricCrypto;
using SBPKCS10;
using SBPublicKeyCrypto;
using SBDC;
using SBDCSec;
using SBTSPClient;
using SBCertValidator;
using SBCAdES;
using SBTypes;
using SBBaseClasses;
using SBLists;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBThreading;
using SBCustomCertStorage;
using SBPKICommon;
namespace SBCAdES
{
	#pragma warning disable CS1591
	#pragma warning disable CS3009
	#pragma warning disable CS1591

	[PopulateAsyncMethods(true)]
	public class TElCAdESSignatureProcessor : TSBComponentBase
	{
		
		/// <summary>
		/// Carries the processor and the options of one validation run, so the static helpers
		/// ValidateTimestamp and CombineValidity can call back into the processor and recurse with
		/// the same settings.
		/// </summary>
		private struct ValidationContext
		{
			/// <summary>
			/// Gives the static helpers access to the event handlers, flags and
			/// PerformRecursiveSignatureValidation of the running processor.
			/// </summary>
			public TElCAdESSignatureProcessor Processor;
			/// <summary>
			/// Storage in which signing certificates of nested signatures (timestamps,
			/// countersignatures) are looked up.
			/// </summary>
			public TElCustomCertStorage CertStorage;
			/// <summary>
			/// When true, nested signatures get certificate and revocation references rebuilt as
			/// well.
			/// </summary>
			public bool InsertReferences;
			public bool InsertValues;
			/// <summary>
			/// Selects where collected values go: into the signature's own attributes (false) or
			/// into the CMS-level certificate, CRL and OCSP sets (true).
			/// </summary>
			public bool BaselineProfileMode;
			/// <summary>
			/// Passed down to CollectSingleRevocationInfo to select the relaxed, offline-friendly
			/// validator profile used by the completeness checks.
			/// </summary>
			public bool LevelCompatibilityCheckValidation;
				
		}
		
		/// <summary>
		/// Signature every operation acts on; set by the first constructor or the Signature
		/// property, and null after the parameterless constructor until assigned. Methods that test
		/// it throw error 9474 when it is null.
		/// </summary>
		protected TElCMSSignature FSignature;

		/// <summary>
		/// Set of integer flags added by the Is* checks; PrepareValidation replaces it with an
		/// empty set and GetCompatibilityErrors ORs its members into one mask.
		/// </summary>
		protected TElSet FCompatibilityErrors;

		/// <summary>
		/// When true, PrepareDefaultAttributes adds signing option 128 and switches the fingerprint
		/// algorithm used for the signing-certificate attribute.
		/// </summary>
		protected bool FForceSigningCertificateV2;

		/// <summary>
		/// Moment at which chains are validated; the empty date time makes
		/// CollectSingleRevocationInfo use the current UTC time instead.
		/// </summary>
		protected DateTime FValidationMoment;

		/// <summary>
		/// Passed straight to the certificate validator's Validate call as its complete-chain
		/// switch.
		/// </summary>
		protected bool FForceCompleteChainValidation;

		/// <summary>
		/// When true, processing continues past non-valid chain results, the validator is
		/// configured more leniently, validator exceptions are swallowed and the upgrade methods do
		/// not throw error 9491.
		/// </summary>
		protected bool FIgnoreChainValidationErrors;

		/// <summary>
		/// When true, a cryptographically invalid signature still has its chain validated and does
		/// not cause error 9475.
		/// </summary>
		protected bool FIgnoreSigValidationErrors;

		/// <summary>
		/// Message that owns FSignature, obtained via GetSignedCMSMessage; its certificates seed
		/// every validation, and baseline mode adds collected values to its sets.
		/// </summary>
		protected TElSignedCMSMessage FCMS;

		/// <summary>
		/// Caller-supplied certificates, CRLs and OCSP responses, fed to every validator run and
		/// added to the certificate store of each complete chain validation.
		/// </summary>
		protected TElCAdESRevocationInfo FCustomRevocationInfo;

		/// <summary>
		/// Collects every certificate, CRL and OCSP response the validator used; its certificate
		/// list later decides which certificates get references or values. Cleared by SetSignature.
		/// </summary>
		protected TElCAdESRevocationInfo FCachedRevocationInfo;

		/// <summary>
		/// When true (the default), all three kinds of timestamps on a signature are validated
		/// recursively.
		/// </summary>
		protected bool FDeepTimestampValidation;

		/// <summary>
		/// When true (the default), each countersignature is validated recursively with the same
		/// options.
		/// </summary>
		protected bool FDeepCountersignatureValidation;

		/// <summary>
		/// Reset to casvUnknown by both constructors and SetSignature and exposed through
		/// LastValidationResult.
		/// </summary>
		protected TSBCMSAdvancedSignatureValidity FLastValidationResult;

		/// <summary>
		/// List of TElCAdESRevocationInfo groups, each pairing certificates with the CRLs and OCSP
		/// responses the validator used for them. Filled by the two After*Use handlers; the groups
		/// are freed in SetSignature and Destroy.
		/// </summary>
		protected ArrayList FKnownCertValidations;

		/// <summary>
		/// Extra trust anchors handed to the validator; only referenced, never freed here.
		/// </summary>
		protected TElCustomCertStorage FTrustedCertificates;

		/// <summary>
		/// Enables CRL and OCSP checking in the validator unless level-compatibility mode forces
		/// both on.
		/// </summary>
		protected bool FPerformRevocationCheck;

		protected bool FOfflineMode;

		/// <summary>
		/// When false, a chain certificate that has no recorded revocation data, carries one of the
		/// two checked extension flags and is not trusted makes the result incomplete.
		/// </summary>
		protected bool FAllowPartialValidationInfo;

		/// <summary>
		/// When false, re-validating a signature that already holds validation data and validation
		/// timestamps throws error 9489. When true, the signature is still validated, but
		/// value-only insertion is skipped for it.
		/// </summary>
		protected bool FSkipValidationTimestampedSignatures;

		/// <summary>
		/// Number of seconds AllowGracePeriod sleeps between adding a signature timestamp and
		/// collecting revocation data.
		/// </summary>
		protected int FGracePeriod;

		/// <summary>
		/// When true, a timestamp that does not match its source throws error 9490 instead of being
		/// passed over.
		/// </summary>
		protected bool FReportInvalidTimestamps;

		protected bool FAddReferenceToSigningCert;

		protected bool FAddReferencesToIrrevocableCerts;

		/// <summary>
		/// Switches reference and value insertion from a walk up the signing chain to one entry per
		/// certificate in FCachedRevocationInfo.
		/// </summary>
		protected bool FAddReferencesToAllUsedCertsAndRevInfo;

		/// <summary>
		/// Chooses the archive timestamp version in UpgradeToA (version 3 when true, version 2
		/// otherwise) and affects CanUpgradeToA for CAdES-X signatures.
		/// </summary>
		protected bool FUseArchivalTimestampV3;

		/// <summary>
		/// Non-null only while Validate(ArchivalTimestamp) checks a version 3 archive timestamp;
		/// FilterValidationInfo then keeps only items listed in its hash index.
		/// </summary>
		protected TElATSHashIndexProcessor FCurrATSHashIndexProcessor;

		/// <summary>
		/// When true, Sign hands the hash to RemoteSignCallback instead of signing with the
		/// certificate's key.
		/// </summary>
		protected bool FRemoteSigningMode;

		protected TElRemoteSigningParams FRemoteSigningParams;

		/// <summary>
		/// Chain validity and reason from the latest CollectSingleRevocationInfo call, reported
		/// through OnSignatureValidationResult.
		/// </summary>
		protected TSBCertificateValidity FLastCertificateValidity;

		protected int FLastCertificateValidityReason;

		/// <summary>
		/// Handler that may replace the freshly configured validator; see DoCertValidatorPrepared
		/// for how ownership then moves.
		/// </summary>
		protected TSBCAdESCertValidatorPreparedEvent FOnCertValidatorPrepared;

		protected TSBCAdESCertValidatorFinishedEvent FOnCertValidatorFinished;

		protected TSBCAdESBeforeSignEvent FOnBeforeSign;

		protected TSBCAdESBeforeAddTimestampEvent FOnBeforeAddTimestamp;

		protected TSBCAdESBeforeAddValidationTimestampEvent FOnBeforeAddValidationTimestamp;

		protected TSBCAdESRemoteSignEvent FOnRemoteSign;

		/// <summary>
		/// Handler that may skip a signature entirely or skip only its chain check, through its two
		/// ref flags.
		/// </summary>
		protected TSBCAdESSignatureValidationStartEvent FOnSignatureValidationStart;

		protected TSBCAdESSignatureValidationResultEvent FOnSignatureValidationResult;

		/// <summary>
		/// Handler that may skip a timestamp; a skipped timestamp counts as valid.
		/// </summary>
		protected TSBCAdESTimestampValidationStartEvent FOnTimestampValidationStart;

		protected TSBCAdESTimestampValidationResultEvent FOnTimestampValidationResult;
		
		/// <summary>
		/// Adapts a typed variable to FreeAndNil, which takes an object reference, and writes back
		/// whatever FreeAndNil leaves so the caller's field or local reflects it.
		/// </summary>
		private static void FreeAndNilObject<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}
		
		/// <summary>
		/// Every Is* check reaches this first, directly or through IsT or IsBaselineT, so
		/// CompatibilityErrors describes only the latest check.
		/// </summary>
		protected void PrepareValidation()
		{
			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			// A fresh set is allocated instead of clearing the old one.
			FCompatibilityErrors = new TElSet();
		}
		
		/// <summary>
		/// Checks the signed attributes common to all levels and returns false if any is missing.
		/// It keeps checking after the first failure so every missing item adds its error flag; for
		/// example, a signature without content type and without signing time in baseline mode ends
		/// with flags 4 and 32768.
		/// </summary>
		protected bool CheckDefaultAttributes(bool BaselineProfileMode)
		{
			bool Result;

			int i;
			
			bool SigningCertFound;

			Result = true;

			if ((FSignature.ContentType == null ? 0 : FSignature.ContentType.Length) == 0)
			{
				FCompatibilityErrors += new object[] { 4 };
				Result = false;
			}

			if ((FSignature.MessageDigest == null ? 0 : FSignature.MessageDigest.Length) == 0)
			{
				FCompatibilityErrors += new object[] { 2 };
				Result = false;
			}

			// A missing signing-certificate attribute and one that is present but unsigned both
			// add flag 8.
			if (!(FSignature.SigningCertificate.Included))
			{
				FCompatibilityErrors += new object[] { 8 };
				Result = false;
			}

			else
			{
				if (!(FSignature.SigningCertificate.Signed))
				{
					FCompatibilityErrors += new object[] { 8 };
					Result = false;
				}
			}

			// A policy store is only accepted together with a policy attribute; otherwise flag
			// 65536 is added.
			if (FSignature.SignaturePolicyStore.Included)
			{
				if (!(FSignature.SignaturePolicy.Included))
				{
					FCompatibilityErrors += new object[] { 65536 };
					Result = false;
				}
			}

			// Baseline profiles also require the certificate named by the signing-certificate
			// attribute to be inside the CMS certificate set, and a signing time.
			if (BaselineProfileMode)
			{
				if (FSignature.SigningCertificate.Included)
				{
					SigningCertFound = false;

					// Linear search over the message's certificates; the first one the attribute
					// corresponds to ends the search.
					for (i = 0; i <= FCMS.Certificates.Count - 1; i++)
					{
						if (FSignature.SigningCertificate.Corresponds(FCMS.Certificates[i]))
						{
							SigningCertFound = true;
							break;
						}
					}

					if (!(SigningCertFound))
					{
						FCompatibilityErrors += new object[] { 8 };
						Result = false;
					}
				}

				if (SBUtils.__Global.IsEmptyDateTime(FSignature.SigningTime))
				{
					FCompatibilityErrors += new object[] { 32768 };
					Result = false;
				}
			}

			return Result;
		}
		
		/// <summary>
		/// Resets the signing options to a fixed base value while preserving flag 64, then adds the
		/// flags for content type, signing time and the signing-certificate attribute. The
		/// signature must not be signed yet for these to take effect.
		/// </summary>
		protected void PrepareDefaultAttributes(byte[] ContentType)
		{
			bool TempValue;

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}
			
			// Remember flag 64 because the next assignment overwrites all options.
			TempValue = (64 & FSignature.SigningOptions) == 64;

			// Worked example: an old value containing 64 gives 284|64 = 348, then |1 = 349, |32 =
			// 381, |2 = 383, and |128 = 511 when the V2 certificate reference is forced. Without
			// 64 the sequence ends at 319, or 447 when forced.
			FSignature.SigningOptions = 284;

			if (TempValue)
				FSignature.SigningOptions = FSignature.SigningOptions | 64;

			FSignature.SigningOptions = FSignature.SigningOptions | 1;

			// Cloned so later changes to the caller's array do not alter the attribute.
			FSignature.ContentType = SBUtils.__Global.CloneArray(ContentType);

			FSignature.SigningOptions = FSignature.SigningOptions | 32;
			FSignature.SigningOptions = FSignature.SigningOptions | 2;

			// The claimed signing time is always the current UTC time at preparation, not a caller
			// value.
			FSignature.SigningTime = SBUtils.__Global.UTCNow();
			// The signing-certificate attribute is marked signed here, which is what
			// CheckDefaultAttributes later requires to avoid flag 8.
			FSignature.SigningCertificate.Signed = true;

			// The fingerprint algorithm set here also decides later whether certificate references
			// use the first or second certificate-identifier form.
			if (FForceSigningCertificateV2)
			{
				FSignature.SigningOptions = FSignature.SigningOptions | 128;
				FSignature.FingerprintAlgorithm = (int)28932;
			}
		}
		
		/// <summary>
		/// Adds the signed signature-policy attribute on top of the default attributes: identifier,
		/// hash algorithm and value, plus up to two qualifiers.
		/// </summary>
		protected void PrepareEPES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, byte[] PolicyID,
			int PolicyHashAlg, byte[] PolicyHash, string URI, string UNOrganization, int[] UNNumbers, string ExplicitText)
		{
			int Qi;

			int j;

			 // Resets signing options and signing time first, so policy fields are layered on a
			 // clean attribute set.
			 PrepareDefaultAttributes(ContentType);

			FSignature.SignaturePolicy.Included = true;
			FSignature.SignaturePolicy.Signed = true;
			FSignature.SignaturePolicy.PolicyIdentifier = SBUtils.__Global.CloneArray(PolicyID);
			// Value 32767 acts as a request for the default policy hash algorithm and is replaced
			// by 28929 before storing.
			if (PolicyHashAlg == (int)32767)
			{
				PolicyHashAlg = (int)28929;
			}

			FSignature.SignaturePolicy.PolicyHash.HashAlgorithm = PolicyHashAlg;

			// The policy hash is stored as given; it is not computed or checked here.
			FSignature.SignaturePolicy.PolicyHash.HashValue = SBUtils.__Global.CloneArray(PolicyHash);
			if (((URI == null ? 0 : URI.Length) > 0) || ((UNOrganization == null ? 0 : UNOrganization.Length) > 0) 
				|| ((UNNumbers == null ? 0 : UNNumbers.Length) > 0) || ((ExplicitText == null ? 0 : ExplicitText.Length) > 0))
			{
				// A URI qualifier is added only for a non-empty URI, and always before the
				// user-notice qualifier.
				if ((URI == null ? 0 : URI.Length) > 0)
				{
					Qi = FSignature.SignaturePolicy.AddQualifier();

					FSignature.SignaturePolicy[Qi].QualifierType = TSBSigPolicyQualifierType.spqtURI;

					FSignature.SignaturePolicy[Qi].URI = URI;
				}

				// One user-notice qualifier covers explicit text, organization and notice numbers
				// together. For example, URI "u" with notice numbers {1, 2} yields two qualifiers:
				// the URI one, then a user notice holding notice numbers 1 and 2.
				if (((ExplicitText == null ? 0 : ExplicitText.Length) > 0) || ((UNOrganization == null ? 0 : UNOrganization.Length) > 0) || ((UNNumbers == null ? 0 : UNNumbers.Length) > 0))
				{
					Qi = FSignature.SignaturePolicy.AddQualifier();

					FSignature.SignaturePolicy[Qi].QualifierType = TSBSigPolicyQualifierType.spqtUserNotice;

					FSignature.SignaturePolicy[Qi].ExplicitText = ExplicitText;
					FSignature.SignaturePolicy[Qi].Organization = UNOrganization;

					if (UNNumbers != null)
					{
						for (j = 0; j < (UNNumbers == null ? 0 : UNNumbers.Length); j++)
						{
							int UserNoticeQi;

							// Each number gets its own slot, filled in the order given.
							UserNoticeQi = FSignature.SignaturePolicy[Qi].AddNoticeNumber();

							FSignature.SignaturePolicy[Qi][UserNoticeQi] = UNNumbers[j];
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Validates one signature (the main one, a timestamp's or a countersignature) and
		/// optionally rewrites its validation data. SigValid reports whether the cryptographic
		/// check passed, or that the signature was skipped; SigUpdated reports whether references
		/// or values were written. The result combines the chain result with the results of nested
		/// timestamps and countersignatures.
		/// </summary>
		protected TSBCAdESSignatureValidity PerformRecursiveSignatureValidation(TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, TElCustomCertStorage CertStorage, bool InsertReferences, bool InsertValues, bool BaselineProfileMode, bool LevelCompatibilityCheckValidation, ref bool SigUpdated, ref bool SigValid)
		{
			TSBCAdESSignatureValidity Result = default;

			// Packed once here so nested timestamps and countersignatures are processed with
			// identical options.
			TElCAdESSignatureProcessor.ValidationContext Context = new TElCAdESSignatureProcessor.ValidationContext
			{
				Processor = this,
				CertStorage = CertStorage,
				InsertReferences = InsertReferences,
				InsertValues = InsertValues,
				BaselineProfileMode = BaselineProfileMode,
				LevelCompatibilityCheckValidation = LevelCompatibilityCheckValidation
			};
			
			TElX509Certificate SigningCert, Cert;

			int IssuerIndex;

			int RevRefPosition;

			int i, j;

			TSBCAdESSignatureValidity CurrRes;

			TSBCMSSignatureValidity SigCheckRes;

			bool AnyUpgrades, CheckSigningCertRevocation, NeedCheckCert, CertHasKeyUsage;

			TElCAdESRevocationInfo CertSetValidation;

			AnyUpgrades = false;

			CheckSigningCertRevocation = false;

			// Reset so the result event reports an unvalidated chain whenever
			// CollectSingleRevocationInfo is not reached.
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;

			FLastCertificateValidityReason = 0;

			CertSetValidation = null;
			// Both outputs start false on every call; ValidateTimestamp relies on this when
			// reusing its variables across several signatures.
			SigUpdated = false;
			SigValid = false;
			NeedCheckCert = false;
			// Existing validation references or values together with validation timestamps mean
			// those timestamps cover the data; rewriting it is refused unless
			// SkipValidationTimestampedSignatures is set, in which case value-only insertion is
			// suppressed.
			if ((Signature.CertificateRefs.Included || Signature.RevocationRefs.Included || Signature.CertificateValues.Count > 0 || Signature.RevocationValues.Included) && Signature.ValidationTimestampCount > 0)
			{
				if (!(FSkipValidationTimestampedSignatures))
				{
					throw new EElCAdESSignatureProcessorError((int)9489, "Cannot modify a signature that contains validation timestamps");
				}
				else
				{
					NeedCheckCert = true;
				}
			}

			// The start handler can clear the first flag to skip this signature altogether, or the
			// second flag to skip only the chain check.
			bool SignatureValidationStart = true;
			bool SignatureValidationResult = true;
			if (FOnSignatureValidationStart != null)
			{
				FOnSignatureValidationStart(this, Signature, SignatureType, ref SignatureValidationStart, ref SignatureValidationResult);
			}
			// A skipped signature counts as valid for its parent and returns Result at its default
			// value without touching the signature.
			if (!SignatureValidationStart)
			{
				SigValid = true;
				if (FOnSignatureValidationResult != null)
				{
					FOnSignatureValidationResult(this, Signature, SignatureType, false, TSBCertificateValidity.cvChainUnvalidated, 0);
				}
				return Result;
			}

			// Nested signatures find their signer in the same storage as the main one, which holds
			// the message's certificates and the custom certificates.
			SigningCert = GetSigningCertificate(Signature, Context.CertStorage);

			if (SigningCert != null)
			{
				// Cryptographic check only: valid maps to asvValid, invalid to asvInvalid and any
				// other outcome to asvIncomplete.
				SigCheckRes = Signature.Validate();

				if (SigCheckRes == TSBCMSSignatureValidity.csvValid)
				{
					Result = TSBCAdESSignatureValidity.asvValid;
					SigValid = true;
				}

				else if (SigCheckRes == TSBCMSSignatureValidity.csvInvalid)
				{
					Result = TSBCAdESSignatureValidity.asvInvalid;
				}

				else
				{
					Result = TSBCAdESSignatureValidity.asvIncomplete;
				}

				// The chain is checked only when the signature verified, or when either ignore
				// flag is set; the chain result then replaces Result and its used items are added
				// to FCachedRevocationInfo.
				if (SignatureValidationResult && (Result == TSBCAdESSignatureValidity.asvValid || FIgnoreChainValidationErrors
					|| FIgnoreSigValidationErrors))
				{
					Result = CollectSingleRevocationInfo(FCMS, SigningCert, FCachedRevocationInfo, Context.LevelCompatibilityCheckValidation);
				}

				// Reported after the chain check so the handler sees the chain validity and reason
				// just stored.
				if (FOnSignatureValidationResult != null)
				{
					FOnSignatureValidationResult(this, Signature, SignatureType, SigValid, FLastCertificateValidity, FLastCertificateValidityReason);
				}

				// An invalid signature aborts with error 9475 only when the global
				// G_CheckSignatureValidityWhenUpgrading switch is on and signature errors are not
				// ignored.
				if ((SigCheckRes == TSBCMSSignatureValidity.csvInvalid) && !FIgnoreSigValidationErrors && __Global.G_CheckSignatureValidityWhenUpgrading)
				{
					throw new EElCAdESSignatureProcessorError((int)9475, "Signature is invalid");
				}
			}

			else
			{
				// Without a signing certificate nothing can be checked: the handler gets an
				// unvalidated result, then error 9473 is thrown.
				if (FOnSignatureValidationResult != null)
				{
					FOnSignatureValidationResult(this, Signature, SignatureType, false, TSBCertificateValidity.cvChainUnvalidated, 0);
				}
				throw new EElCAdESSignatureProcessorError((int)9473, "Signing certificate not found");
			}

			// Stops before writing any data unless the chain is valid or chain errors are ignored.
			if (Result != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
			{
				return Result;
			}

			// References are rewritten whenever requested; values only when the signature is not
			// protected by validation timestamps (see NeedCheckCert).
			if (Context.InsertReferences || (Context.InsertValues && !(NeedCheckCert)))
			{
				SigUpdated = true;

				// Non-baseline mode stores references and values as attributes of this signature;
				// baseline mode puts values into the message's shared sets instead.
				if (!(Context.BaselineProfileMode))
				{
					if (Context.InsertReferences)
					{
						// Cleared before rebuilding so repeated upgrades do not duplicate entries.
						Signature.CertificateRefs.Clear();
						Signature.RevocationRefs.Clear();
						Signature.CertificateRefs.Included = true;
						Signature.RevocationRefs.Included = true;
					}

					else
					{
						// When only values are inserted, the reference attributes are switched
						// off.
						Signature.CertificateRefs.Included = false;
						Signature.RevocationRefs.Included = false;
					}

					if (Context.InsertValues)
					{
						// Certificate values have no Included flag in this code; elsewhere their
						// presence is judged by Count greater than zero.
						Signature.CertificateValues.Clear();
						Signature.RevocationValues.Clear();
						Signature.RevocationValues.Included = true;
					}

					else
					{
						Signature.RevocationValues.Included = false;
					}

					// Mode one: one entry for every certificate the validator used, in
					// FCachedRevocationInfo order, whether or not it lies on the signer's chain.
					if (FAddReferencesToAllUsedCertsAndRevInfo)
					{

						for (i = 0; i <= FCachedRevocationInfo.Certificates.Count - 1; i++)
						{
							Cert = FCachedRevocationInfo.Certificates[i];

							CertSetValidation = null;

							// Finds the first known-validation group containing this certificate;
							// null means no CRL or OCSP response was recorded for it.
							for (j = 0; j <= FKnownCertValidations.Count - 1; j++)
							{
								if ((FKnownCertValidations[j] as TElCAdESRevocationInfo).Certificates.IndexOf(Cert) >= 0)
								{
									CertSetValidation = (TElCAdESRevocationInfo)FKnownCertValidations[j];
									break;
								}
							}

							if (Context.InsertReferences)
							{
								// Every certificate reference gets a matching revocation reference
								// at the same position, left empty when no revocation data is
								// known.
								RevRefPosition = Signature.CertificateRefs.Add();

								// The reference format follows the fingerprint algorithm: 28929
								// selects the first certificate-identifier form, any other value
								// the second.
								if (Signature.FingerprintAlgorithm == (int)28929)
								{
									Signature.CertificateRefs[RevRefPosition].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
								}
								else
								{
									Signature.CertificateRefs[RevRefPosition].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
								}

								Signature.CertificateRefs[RevRefPosition].Import(Cert, (int)Signature.FingerprintAlgorithm);

								RevRefPosition = Signature.RevocationRefs.Add();
								if (CertSetValidation != null)
								{
									Signature.RevocationRefs[RevRefPosition].Import3(CertSetValidation.CRLs, CertSetValidation.FOCSPResponses, (int)Signature.FingerprintAlgorithm);
								}
							}

							if (Context.InsertValues)
							{
								// Certificate values are added for every used certificate here,
								// including the signing certificate, unlike the chain walk below.
								Signature.CertificateValues.Add(Cert, false);
								if (CertSetValidation != null)
								{
									for (j = 0; j <= CertSetValidation.CRLs.Count - 1; j++)
									{
										RevRefPosition = Signature.RevocationValues.AddCRL();

										Signature.RevocationValues[RevRefPosition].Assign(CertSetValidation.CRLs[j]);
									}

									for (j = 0; j <= CertSetValidation.OCSPResponseCount - 1; j++)
									{
										RevRefPosition = Signature.RevocationValues.AddOCSPResponse();

										Signature.RevocationValues.get_OCSPResponses(RevRefPosition).Assign(CertSetValidation[j]);
									}
								}
							}
						}
					}

					else
					{
						// Mode two: walks from the signing certificate up through issuers found in
						// FCachedRevocationInfo until no issuer is found.
						Cert = SigningCert;

						while (Cert != null)
						{
							bool FoundInKnown = false;
							CertSetValidation = null;

							// Finds the group holding revocation data for the current certificate;
							// FoundInKnown marks that the validator recorded some for it.
							for (i = 0; i <= FKnownCertValidations.Count - 1; i++)
							{
								if ((FKnownCertValidations[i] as TElCAdESRevocationInfo).Certificates.IndexOf(Cert) >= 0)
								{
									FoundInKnown = true;
									CertSetValidation = (TElCAdESRevocationInfo)FKnownCertValidations[i];
									break;
								}

								if (FoundInKnown)
									break;
							}

							// A certificate with no recorded revocation data stops the walk as
							// incomplete if it carries either checked extension flag, is not in
							// TrustedCertificates and partial information is not allowed.
							if (!(FoundInKnown))
							{
								CertHasKeyUsage = (Cert.Extensions.Included & 4096) == 4096 
									|| (Cert.Extensions.Included & 8192) == 8192;

								if (CertHasKeyUsage && !((FTrustedCertificates != null) && (FTrustedCertificates.IndexOf(Cert) >= 0))
									&& !FAllowPartialValidationInfo)
								{
									Result = TSBCAdESSignatureValidity.asvIncomplete;
									break;
								}
							}

							// Only certificates with recorded revocation data get entries, unless
							// AddReferencesToIrrevocableCerts includes the others too.
							if (FoundInKnown || FAddReferencesToIrrevocableCerts)
							{
								if (Context.InsertReferences)
								{
									// The signer's own certificate reference is left out unless
									// AddReferenceToSigningCert is set, but its revocation
									// reference is still added. Example with defaults, chain
									// signer, CA, trusted root, and OCSP data recorded for signer
									// and CA only: certificate references hold the CA, and
									// revocation references hold signer then CA.
									if (Cert != SigningCert || FAddReferenceToSigningCert)
									{
										RevRefPosition = Signature.CertificateRefs.Add();

										if (Signature.FingerprintAlgorithm == (int)28929)
										{
											Signature.CertificateRefs[RevRefPosition].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
										}
										else
										{
											Signature.CertificateRefs[RevRefPosition].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
										}

										Signature.CertificateRefs[RevRefPosition].Import(Cert, (int)Signature.FingerprintAlgorithm);
									}

									RevRefPosition = Signature.RevocationRefs.Add();
									if (CertSetValidation != null)
									{
										Signature.RevocationRefs[RevRefPosition].Import3(CertSetValidation.CRLs, CertSetValidation.FOCSPResponses, (int)Signature.FingerprintAlgorithm);
									}
								}

								// Same rule for values: the signing certificate is added only with
								// AddReferenceToSigningCert, while its CRLs and OCSP responses are
								// always copied.
								if (Context.InsertValues)
								{
									if (Cert != SigningCert || FAddReferenceToSigningCert)
										Signature.CertificateValues.Add(Cert, false);
									if (CertSetValidation != null)
									{
										for (j = 0; j <= CertSetValidation.CRLs.Count - 1; j++)
										{
											RevRefPosition = Signature.RevocationValues.AddCRL();

											Signature.RevocationValues[RevRefPosition].Assign(CertSetValidation.CRLs[j]);
										}

										for (j = 0; j <= CertSetValidation.OCSPResponseCount - 1; j++)
										{
											RevRefPosition = Signature.RevocationValues.AddOCSPResponse();

											Signature.RevocationValues.get_OCSPResponses(RevRefPosition).Assign(CertSetValidation[j]);
										}
									}
								}
							}

							// The issuer is searched only among certificates the validator used,
							// so the walk ends at the last certificate it saw.
							IssuerIndex = FCachedRevocationInfo.Certificates.GetIssuerCertificate(Cert);

							if (IssuerIndex >= 0)
							{
								Cert = FCachedRevocationInfo.Certificates[IssuerIndex];
							}

							else
							{
								Cert = null;
							}
						}

					}

				}

				else
				{

					// Baseline mode writes no references, even when requested; values go into the
					// message-level sets, and each item is added only if not already present.
					if (Context.InsertValues)
					{

						for (i = 0; i <= FCachedRevocationInfo.Certificates.Count - 1; i++)
						{
							Cert = FCachedRevocationInfo.Certificates[i];

							CertSetValidation = null;

							for (j = 0; j <= FKnownCertValidations.Count - 1; j++)
							{
								if ((FKnownCertValidations[j] as TElCAdESRevocationInfo).Certificates.IndexOf(Cert) >= 0)
								{
									CertSetValidation = (TElCAdESRevocationInfo)FKnownCertValidations[j];
									break;
								}
							}

							// Duplicate checks keep repeated baseline upgrades from growing the
							// message's sets.
							if (FCMS.Certificates.IndexOf(Cert) < 0)
							{
								FCMS.Certificates.Add(Cert, false);
							}

							if (CertSetValidation != null)
							{
								for (j = 0; j <= CertSetValidation.CRLs.Count - 1; j++)
								{
									if (FCMS.CRLs.IndexOf(CertSetValidation.CRLs[j]) < 0)
									{
										FCMS.CRLs.Add(CertSetValidation.CRLs[j]);
									}
								}

								for (j = 0; j <= CertSetValidation.OCSPResponseCount - 1; j++)
								{
									if (FCMS.OCSPResponses.IndexOf(CertSetValidation[j]) < 0)
									{
										FCMS.OCSPResponses.Add(CertSetValidation[j]);
									}
								}
							}
						}
					}
				}
			}

			// The chain walk above can turn a valid result into incomplete, so the early exit is
			// checked again.
			if (Result != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
			{
				return Result;
			}

			// Signature, content and validation timestamps are each validated recursively. Their
			// results fold into Result, so one invalid timestamp makes the whole result invalid.
			if (FReportInvalidTimestamps || FDeepTimestampValidation)
			{
				for (i = 0; i <= Signature.TimestampCount - 1; i++)
				{
					CurrRes = ValidateTimestamp(ref Context, Signature.get_Timestamps(i));

					Result = CombineValidity(ref Context, Result, CurrRes);
				}

				for (i = 0; i <= Signature.ContentTimestampCount - 1; i++)
				{
					CurrRes = ValidateTimestamp(ref Context, Signature.get_ContentTimestamps(i));

					Result = CombineValidity(ref Context, Result, CurrRes);
				}

				for (i = 0; i <= Signature.ValidationTimestampCount - 1; i++)
				{
					CurrRes = ValidateTimestamp(ref Context, Signature.get_ValidationTimestamps(i));

					Result = CombineValidity(ref Context, Result, CurrRes);
				}
			}

			// Each countersignature is validated with the same options; the loop stops at the
			// first non-valid combined result unless chain errors are ignored.
			if (FDeepCountersignatureValidation)
			{
				for (i = 0; i <= Signature.CountersignatureCount - 1; i++)
				{
					CurrRes = PerformRecursiveSignatureValidation(Signature[i], TSBCAdESSignatureType.cstCountersignature, Context.CertStorage, Context.InsertReferences, Context.InsertValues, Context.BaselineProfileMode, Context.LevelCompatibilityCheckValidation, ref AnyUpgrades, ref CheckSigningCertRevocation);

					Result = CombineValidity(ref Context, Result, CurrRes);

					if (Result != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
					{
						return Result;
					}
				}
			}

			return Result;
		}
		
		/// <summary>
		/// Entry point for all full validations and upgrades of the main signature. It builds a
		/// temporary store from every certificate in the message plus the custom certificates,
		/// keeps only those listed in an active archive hash index, and validates FSignature
		/// recursively.
		/// </summary>
		protected TSBCAdESSignatureValidity PerformCompleteChainValidation(bool InsertReferences, bool InsertValues, bool BaselineProfileMode, bool LevelCompatibilityCheckValidation)
		{
			TElMemoryCertStorage TempCertStorage;

			bool SigUpdated = false;

			bool SigValid = false;

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			// The temporary store exists only for this call and is freed in finally even when
			// validation throws.
			TempCertStorage = new TElMemoryCertStorage(null);
			try
			{
				FCMS.ExtractAllCertificates(TempCertStorage);
				FCustomRevocationInfo.Certificates.ExportTo(TempCertStorage);
				// Has no effect unless Validate(ArchivalTimestamp) installed a hash index
				// processor.
				FilterValidationInfo(TempCertStorage, null, null);
				return PerformRecursiveSignatureValidation(FSignature, TSBCAdESSignatureType.cstMain, TempCertStorage, InsertReferences, InsertValues, BaselineProfileMode, LevelCompatibilityCheckValidation, ref SigUpdated, ref SigValid);
			}
			finally
			{
				FreeAndNilObject(ref TempCertStorage);
			}
		}
		
		/// <summary>
		/// Validates the chain of Cert with a freshly configured validator and merges every
		/// certificate, CRL and OCSP response it used into RevInfo without duplicates. Validity
		/// cvOk gives asvValid, cvInvalid with any reason except 32 gives asvInvalid, and anything
		/// else stays asvIncomplete (for example cvInvalid with reason 32).
		/// </summary>
		protected TSBCAdESSignatureValidity CollectSingleRevocationInfo(TElSignedCMSMessage CMS, TElX509Certificate Cert, TElCAdESRevocationInfo RevInfo, bool LevelCompatibilityCheckValidation)
		{
			// Reset first so an exception before validation leaves an unvalidated state.
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			TElX509CertificateValidator CertValidator = null;

			TSBCertificateValidity Validity;

			int Reason;

			int i, j;
			bool PerformCertValidation, Exists;

			TElMemoryCertStorage CertStorage = null;

			TElMemoryCRLStorage CRLStorage = null;

			ArrayList OCSPsStorage = null;

			DateTime ValidationMoment;

			TSBCAdESSignatureValidity Result = TSBCAdESSignatureValidity.asvIncomplete;

			// Stays cvChainUnvalidated if validation throws and the error is ignored, which yields
			// asvIncomplete.
			Validity = TSBCertificateValidity.cvChainUnvalidated;
			Reason = 0;
			// Set by DoCertValidatorPrepared; false means the handler supplied the validator and
			// this method must not free it.
			PerformCertValidation = true;

			CertValidator = new TElX509CertificateValidator();

			CertStorage = new TElMemoryCertStorage();
			CRLStorage = new TElMemoryCRLStorage();
			OCSPsStorage = new ArrayList();
			try
			{
				// System stores are searched for certificates, but system trust is ignored, so
				// trust comes from TrustedCertificates or the relaxed settings below.
				CertValidator.UseSystemStorages = true;
				CertValidator.IgnoreSystemTrust = true;
				CertValidator.CheckCRL = FPerformRevocationCheck;
				CertValidator.CheckOCSP = FPerformRevocationCheck;
				CertValidator.OfflineMode = FOfflineMode;

				// Completeness checks require some revocation source without insisting on CRL or
				// OCSP specifically, and ignore most constraint and key-usage failures.
				if (LevelCompatibilityCheckValidation)
				{
					CertValidator.MandatoryCRLCheck = false;
					CertValidator.MandatoryOCSPCheck = false;
					CertValidator.MandatoryRevocationCheck = true;
					CertValidator.CheckCRL = true;
					CertValidator.CheckOCSP = true;
					CertValidator.CheckValidityPeriodForTrusted = false;
					CertValidator.IgnoreCAKeyUsage = true;
					CertValidator.IgnoreRevocationKeyUsage = true;
					CertValidator.IgnoreSSLKeyUsage = true;
					CertValidator.IgnoreCABasicConstraints = true;
					CertValidator.IgnoreCANameConstraints = true;
					CertValidator.ValidateInvalidCertificates = true;
					CertValidator.ForceCompleteChainValidationForTrusted = true;
					CertValidator.ForceRevocationCheckForRoot = true;
					CertValidator.ImplicitlyTrustSelfSignedCertificates = true;
					CertValidator.LookupCRLByNameIfDPNotPresent = true;
				}

				// Applied after the block above, so ignoring chain errors also turns off the
				// mandatory revocation check set there.
				if (FIgnoreChainValidationErrors)
				{
					CertValidator.MandatoryCRLCheck = false;
					CertValidator.MandatoryOCSPCheck = false;
					CertValidator.MandatoryRevocationCheck = false;
					CertValidator.CheckValidityPeriodForTrusted = false;
					CertValidator.IgnoreCAKeyUsage = true;
					CertValidator.ValidateInvalidCertificates = true;
					CertValidator.ForceCompleteChainValidationForTrusted = false;
					CertValidator.ImplicitlyTrustSelfSignedCertificates = true;
				}

				// When CMS is null, the validator gets no message items, no custom revocation info
				// and no trusted certificates.
				if (CMS != null)
				{
					CMS.ExtractAllValidationElements(CertStorage, CRLStorage, OCSPsStorage);
					// Drops items not covered by an active archive hash index, so a version 3
					// archive timestamp is judged only by the data it protects.
					FilterValidationInfo(CertStorage, CRLStorage, OCSPsStorage);
					CertValidator.AddKnownCertificates(CertStorage);
					CertValidator.AddKnownCRLs(CRLStorage);
					for (i = 0; i <= OCSPsStorage.Count - 1; i++)
					{
						CertValidator.AddKnownOCSPResponses((TElOCSPResponse)OCSPsStorage[i]);
					}
						
					if (RevInfo != null)
					{
						// Data gathered by earlier calls in this run is offered again, so later
						// chains can reuse revocation data already collected.
						CertValidator.AddKnownCertificates(RevInfo.Certificates);
						CertValidator.AddKnownCRLs(RevInfo.CRLs);
						for (i = 0; i <= RevInfo.OCSPResponseCount - 1; i++)
						{
							CertValidator.AddKnownOCSPResponses(RevInfo[i]);
						}
					}
					CertValidator.AddKnownCertificates(FCustomRevocationInfo.Certificates);
					CertValidator.AddKnownCRLs(FCustomRevocationInfo.CRLs);
					for (i = 0; i <= FCustomRevocationInfo.OCSPResponseCount - 1; i++)
					{
						CertValidator.AddKnownOCSPResponses(FCustomRevocationInfo[i]);
					}

					if (FTrustedCertificates != null)
					{
						CertValidator.AddTrustedCertificates(FTrustedCertificates);
					}
				}

				// The handler may swap the validator; the variable then refers to the handler's
				// instance.
				DoCertValidatorPrepared(ref CertValidator, Cert, ref PerformCertValidation);

				// Caching is turned off and the handlers are attached after the prepared event, so
				// they hook whichever validator is actually used and run on each use.
				CertValidator.CacheValidationResults = false;
				// These handlers fill FKnownCertValidations, which later decides which revocation
				// data goes next to which certificate.
				CertValidator.OnAfterCRLUse += HandleCertValidatorAfterCRLUse;
				CertValidator.OnAfterOCSPResponseUse += HandleCertValidatorAfterOCSPResponseUse;

				try
				{
					// The empty date time means no fixed moment, so the current UTC time is used.
					if (!SBUtils.__Global.DateTimeEquals(FValidationMoment, SBUtils.__Global.EmptyDateTime()))
					{
						ValidationMoment = FValidationMoment;
					}

					else
					{
						ValidationMoment = SBUtils.__Global.UTCNow();
					}

					CertValidator.Validate(Cert, null, FForceCompleteChainValidation, ValidationMoment, ref Validity, ref Reason);
				}

				catch (Exception E)
				{
					// The global handler decides first whether to rethrow; otherwise the error is
					// rethrown unless chain errors are ignored.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					if (!(FIgnoreChainValidationErrors))
					{
						throw;
					}
				}

				FLastCertificateValidity = Validity;
				FLastCertificateValidityReason = Reason;

				if (Validity == TSBCertificateValidity.cvOk)
				{
					Result = TSBCAdESSignatureValidity.asvValid;
				}

				else if ((Validity == TSBCertificateValidity.cvInvalid) && (Reason != 32))
				{
					Result = TSBCAdESSignatureValidity.asvInvalid;
				}

				// Certificates are matched by IndexOf, CRLs by SameCRL and OCSP responses by
				// EqualsTo, so each item enters RevInfo once.
				for (i = 0; i <= CertValidator.UsedCertificates.Count - 1; i++)
				{
					if (RevInfo.Certificates.IndexOf(CertValidator.UsedCertificates[i]) < 0)
					{
						RevInfo.Certificates.Add(CertValidator.UsedCertificates[i], false);
					}
				}

				for (i = 0; i <= CertValidator.UsedCRLs.Count - 1; i++)
				{
					Exists = false;

					for (j = 0; j <= RevInfo.CRLs.Count - 1; j++)
					{
						if (RevInfo.CRLs[j].SameCRL(CertValidator.UsedCRLs[i], true))
						{
							Exists = true;
							break;
						}
					}

					if (!(Exists))
					{
						RevInfo.CRLs.Add(CertValidator.UsedCRLs[i]);
					}
				}

				for (i = 0; i <= CertValidator.UsedOCSPResponses.Count - 1; i++)
				{
					Exists = false;

					for (j = 0; j <= RevInfo.OCSPResponseCount - 1; j++)
					{
						if (((TElOCSPResponse)CertValidator.UsedOCSPResponses[i]).EqualsTo(RevInfo[j]))
						{
							Exists = true;
							break;
						}
					}

					if (!(Exists))
					{
						RevInfo.AddOCSPResponse((TElOCSPResponse)CertValidator.UsedOCSPResponses[i]);
					}
				}
			}

			finally
			{
				// The temporary stores are freed whether or not validation succeeded.
				FreeAndNilObject(ref CertStorage);
				FreeAndNilObject(ref CRLStorage);
				FreeAndNilObject(ref OCSPsStorage);

				// The finished event runs before the validator is freed, so handlers can still
				// read it.
				DoCertValidatorFinished(CertValidator, Cert, Validity, Reason);

				// A validator supplied by the prepared handler is left for its owner to free.
				if (PerformCertValidation)
					FreeAndNilObject(ref CertValidator);
			}

			return Result;
		}
		
		/// <summary>
		/// Answers whether the stored data alone lets the chain validate at the given moment: it
		/// forces offline mode and the moment, runs a non-inserting validation with the relaxed
		/// profile, and restores both settings afterwards. Exceptions yield false unless the global
		/// handler rethrows.
		/// </summary>
		protected bool CheckCompletenessOfValidationInfo(bool CheckRefs, bool CheckValues, bool InsertRefs, bool InsertValues, bool BaselineProfileMode, DateTime AValidationMoment)
		{
			bool s;
			DateTime o1;

			bool Result = false;

			try
			{
				s = OfflineMode;
				o1 = ValidationMoment;

				try
				{
					OfflineMode = true;
					ValidationMoment = AValidationMoment;
					// Nothing is inserted here because both insert flags are false; the last
					// argument selects the relaxed validator profile.
					Result = PerformCompleteChainValidation(false, false, BaselineProfileMode, true) == TSBCAdESSignatureValidity.asvValid;
				}

				finally
				{
					// Restored in finally so an exception cannot leave the processor offline or
					// pinned to a past moment.
					OfflineMode = s;
					ValidationMoment = o1;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}

			return Result;
		}
		
		/// <summary>
		/// Chooses the moment for deep level checks: the latest validation timestamp time, else the
		/// latest signature timestamp time, else the claimed signing time. For example, validation
		/// timestamps at 10:00 and 12:00 give 12:00 even if signature timestamps exist.
		/// </summary>
		protected DateTime GetXLValidationMoment()
		{
			var Result = new DateTime();

			int i;

			Result = SBUtils.__Global.EmptyDateTime();

			// Keeps the latest time among validation timestamps; timestamp validity is not checked
			// here.
			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (SBUtils.__Global.DateTimeAfter(FSignature.get_ValidationTimestamps(i).Info.Time, Result))
				{
					Result = FSignature.get_ValidationTimestamps(i).Info.Time;
				}
			}

			// Falls back to signature timestamps only when no validation timestamp set a time.
			if (SBUtils.__Global.IsEmptyDateTime(Result))
			{
				for (i = 0; i <= FSignature.TimestampCount - 1; i++)
				{
					if (SBUtils.__Global.DateTimeAfter(FSignature.get_Timestamps(i).Info.Time, Result))
					{
						Result = FSignature.get_Timestamps(i).Info.Time;
					}
				}
			}

			if (SBUtils.__Global.IsEmptyDateTime(Result))
			{
				Result = FSignature.SigningTime;
			}

			return Result;
		}
		
		/// <summary>
		/// Removes from each non-null collection every item missing from the current archive hash
		/// index; without an index it does nothing.
		/// </summary>
		protected void FilterValidationInfo(TElCustomCertStorage Certificates, TElCustomCRLStorage CRLs, ArrayList OCSPs)
		{
			int i;

			if (FCurrATSHashIndexProcessor == null)
				return;

			if (Certificates != null)
			{
				i = 0;
				// The index advances only when an item is kept, because removal shifts later items
				// down. Example: [a, b, c] with b missing: a is kept (i = 1), b is removed giving
				// [a, c], then c is checked at i = 1.
				while (i < Certificates.Count)
				{
					if (!(FCurrATSHashIndexProcessor.CertPresent(Certificates[i])))
						Certificates.Remove(i);

					else
						i += 1;
				}
			}

			if (CRLs != null)
			{
				i = 0;
				while (i < CRLs.Count)
				{
					if (!(FCurrATSHashIndexProcessor.CRLPresent(CRLs[i])))
						CRLs.Remove(i);

					else
						i += 1;
				}
			}

			if (OCSPs != null)
			{
				i = 0;
				while (i < OCSPs.Count)
				{
					if (!(FCurrATSHashIndexProcessor.OCSPResponsePresent((TElOCSPResponse)OCSPs[i])))
						OCSPs.RemoveAt(i);

					else
						i += 1;
				}
			}
		}
		
		/// <summary>
		/// Finds the signer's certificate in Certs by issuer and serial number or by subject key
		/// identifier, whichever the signer uses. Returns the first match, or null when none
		/// matches, which PerformRecursiveSignatureValidation turns into error 9473.
		/// </summary>
		protected TElX509Certificate GetSigningCertificate(TElCMSSignature Sig, TElCustomCertStorage Certs)
		{
			TElCertificateLookup Lookup = null;

			int Index;

			TElX509Certificate Result = null;

			Lookup = new TElCertificateLookup(null);
			try
			{
				// For any other issuer type no criteria are set here, and the lookup runs with its
				// defaults.
				if ((int)Sig.Signer.IssuerType == (int)SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
				{
					Lookup.Criteria = 1025;

					Lookup.IssuerRDN.Assign(Sig.Signer.Issuer);

					Lookup.SerialNumber = SBUtils.__Global.CloneArray(Sig.Signer.SerialNumber);
				}
				
				else if ((int)Sig.Signer.IssuerType == (int)SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier)
				{
					Lookup.Criteria = 128;

					Lookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(Sig.Signer.SubjectKeyIdentifier);
				}

				Lookup.Options = 7;

				Index = Certs.FindFirst(Lookup);
				if (Index >= 0)
				{
					Result = Certs[Index];
				}
			}
			finally
			{
				FreeAndNilObject(ref Lookup);
			}

			return Result;
		}

		protected void DoCertValidatorPrepared(ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert, ref bool ReleaseObject)
		{
			// Defaults to true so the caller frees its own validator when no handler replaces it.
			ReleaseObject = true;

			TElX509CertificateValidator TempCertValidator = CertValidator;
			if (FOnCertValidatorPrepared != null)
			{
				FOnCertValidatorPrepared(this, ref TempCertValidator, Cert);
				// A replaced validator is freed here and the handler's instance is used instead,
				// and the caller is told not to free it.
				if (TempCertValidator != CertValidator)
				{
					FreeAndNilObject(ref CertValidator);

					CertValidator = TempCertValidator;

					ReleaseObject = false;
				}
			}
		}
		
		protected void DoCertValidatorFinished(TElX509CertificateValidator CertValidator, TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason)
		{
			if (FOnCertValidatorFinished != null)
			{
				FOnCertValidatorFinished(this, CertValidator, Cert, Validity, Reason);
			}
		}
		
		/// <summary>
		/// Called by the validator whenever it uses a CRL for a certificate. The CRL is added to
		/// the first group already holding that certificate (matched by reference), or a new group
		/// is created for the pair.
		/// </summary>
		protected void HandleCertValidatorAfterCRLUse(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElAbstractCRL CRL)
		{
			int i;

			bool Found = false;

			TElCAdESRevocationInfo RevInfo;

			// Only the first group containing the certificate is updated.
			for (i = 0; i <= FKnownCertValidations.Count - 1; i++)
			{
				if ((FKnownCertValidations[i] as TElCAdESRevocationInfo).Certificates.IndexOf(Certificate) >= 0)
				{
					if ((FKnownCertValidations[i] as TElCAdESRevocationInfo).CRLs.IndexOf(CRL) < 0)
					{
						(FKnownCertValidations[i] as TElCAdESRevocationInfo).CRLs.Add(CRL);
					}

					Found = true;
					break;
				}
			}

			if (!(Found))
			{
				RevInfo = new TElCAdESRevocationInfo();
				RevInfo.Certificates.Add(Certificate, true);
				RevInfo.CRLs.Add(CRL);
				FKnownCertValidations.Add(RevInfo);
			}
		}
		
		/// <summary>
		/// Same grouping as the CRL handler, but duplicates are detected with EqualsTo on the
		/// response rather than by reference.
		/// </summary>
		protected void HandleCertValidatorAfterOCSPResponseUse(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response)
		{
			int i, j;

			bool Found = false;

			bool AlreadyExists;

			TElCAdESRevocationInfo RevInfo;

			for (i = 0; i <= FKnownCertValidations.Count - 1; i++)
			{
				if ((FKnownCertValidations[i] as TElCAdESRevocationInfo).Certificates.IndexOf(Certificate) >= 0)
				{
					AlreadyExists = false;
					for (j = 0; j <= (FKnownCertValidations[i] as TElCAdESRevocationInfo).OCSPResponseCount - 1; j++)
					{
						if ((FKnownCertValidations[i] as TElCAdESRevocationInfo)[j].EqualsTo(Response))
						{
							AlreadyExists = true;
							break;
						}
					}

					if (!(AlreadyExists))
					{
						(FKnownCertValidations[i] as TElCAdESRevocationInfo).AddOCSPResponse(Response);
					}

					Found = true;
					break;
				}
			}

			if (!(Found))
			{
				RevInfo = new TElCAdESRevocationInfo();
				RevInfo.Certificates.Add(Certificate, true);
				RevInfo.AddOCSPResponse(Response);
				FKnownCertValidations.Add(RevInfo);
			}
		}
		
		/// <summary>
		/// Signs the prepared signature once; a signature already in the signed state is rejected
		/// with error 9505.
		/// </summary>
		protected void Sign(TElX509Certificate Cert, TElCustomCertStorage Chain)
		{
			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State == (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			// The before-sign handler runs after the state check and before any key or remote
			// operation, so it can still alter the attributes.
			if (FOnBeforeSign != null)
			{
				FOnBeforeSign(this, FSignature, Cert, Chain);
			}

			// Remote signing routes the hash through RemoteSignCallback, with this processor as
			// the callback parameter.
			if (FRemoteSigningMode)
				FSignature.SignRemote(Cert, RemoteSignCallback, FRemoteSigningParams.ExternalHashCalculation, this,
					Chain);

			else
				FSignature.Sign(Cert, Chain);
		}
		
		/// <summary>
		/// Starts an asynchronous signing with the same checks and event as Sign and returns the
		/// state produced by the signature. Pars must not be null because its AsyncSignMethod is
		/// read.
		/// </summary>
		protected TElDCAsyncState InitiateAsyncSign(TElX509Certificate Cert, TElCustomCertStorage Chain, TElDCParameters Pars, byte[] AdditionalData)
		{
			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State == (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (FOnBeforeSign != null)
			{
				FOnBeforeSign(this, FSignature, Cert, Chain);
			}

			TElDCAsyncState Result = null;

			FSignature.InitiateAsyncSign(Cert, Chain, Pars, Pars.AsyncSignMethod, AdditionalData, ref Result);

			return Result;
		}
		
		protected void AllowGracePeriod()
		{
			// FGracePeriod is in seconds and the sleep blocks the calling thread; for example 5
			// sleeps 5000 ms, and 0 skips the sleep.
			if (FGracePeriod != 0)
			{
				SBThreading.__Global.Sleep(FGracePeriod * 1000);
			}
		}
		
		/// <summary>
		/// ORs the recorded flags into one mask; for example flags 2 and 32 give 34, and an empty
		/// set gives 0.
		/// </summary>
		protected int GetCompatibilityErrors()
		{
			int i;

			int Result = 0;

			for (i = 0; i <= FCompatibilityErrors.Count - 1; i++)
			{
				Result |= (int)FCompatibilityErrors[i];
			}

			return Result;
		}
		
		/// <summary>
		/// Returns the signing-time attribute as claimed by the signer, or the empty date time
		/// without a signature.
		/// </summary>
		protected DateTime GetClaimedSigningTime()
		{
			DateTime Result;

			if (FSignature != null)
			{
				Result = FSignature.SigningTime;
			}

			else
			{
				Result = SBUtils.__Global.EmptyDateTime();
			}

			return Result;
		}
		
		/// <summary>
		/// Returns the earliest time among signature timestamps that pass Validate, or the empty
		/// date time. A timestamp is validated only when its time would replace the current
		/// minimum; for example valid stamps at 11:00 and 09:00 give 09:00.
		/// </summary>
		protected DateTime GetCertifiedSigningTime()
		{
			int i;

			DateTime TempMax = SBUtils.__Global.EmptyDateTime();

			if (FSignature != null)
			{
				for (i = 0; i <= FSignature.TimestampCount - 1; i++)
				{
					if ((SBUtils.__Global.DateTimeEquals(TempMax, SBUtils.__Global.EmptyDateTime()) || SBUtils.__Global.DateTimeCompare(TempMax, FSignature.get_Timestamps(i).Info.Time) > 0) && FSignature.get_Timestamps(i).Validate())
					{
						TempMax = FSignature.get_Timestamps(i).Info.Time;
					}
				}
			}

			return TempMax;
		}
		
		/// <summary>
		/// Returns the latest time among archive timestamps of versions 2 and 3 that pass Validate;
		/// version 1 archive timestamps are not considered.
		/// </summary>
		protected DateTime GetLastArchivalTime()
		{
			int i;
			
			DateTime TempMax = SBUtils.__Global.EmptyDateTime();

			if (FSignature != null)
			{
				for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
				{
					if (((FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2)
						|| (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive3))
						&& SBUtils.__Global.DateTimeCompare(TempMax, FSignature.get_ValidationTimestamps(i).Info.Time) < 0 && FSignature.get_ValidationTimestamps(i).Validate())
					{
						TempMax = FSignature.get_ValidationTimestamps(i).Info.Time;
					}
				}
			}

			return TempMax;
		}
		
		/// <summary>
		/// Returns the earliest time among valid ESC and CertsAndCRLs validation timestamps, or the
		/// empty date time if none validates.
		/// </summary>
		protected DateTime GetCertifiedValidationTime()
		{
			int i;
			
			DateTime TempMax = SBUtils.__Global.EmptyDateTime();

			if (FSignature != null)
			{
				for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
				{
					if ((FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC || 
						FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
						&& (SBUtils.__Global.DateTimeEquals(TempMax, SBUtils.__Global.EmptyDateTime()) || 
						SBUtils.__Global.DateTimeCompare(TempMax, FSignature.get_ValidationTimestamps(i).Info.Time) > 0) && FSignature.get_ValidationTimestamps(i).Validate())
					{
						TempMax = FSignature.get_ValidationTimestamps(i).Info.Time;
					}
				}
			}

			return TempMax;
		}
		
		/// <summary>
		/// Switches the processor to another signature and drops everything tied to the previous
		/// one: compatibility errors, cached revocation data, the last result and the known
		/// validation groups. Sig must not be null because its GetSignedCMSMessage is called.
		/// </summary>
		protected void SetSignature(TElCMSSignature Sig)
		{
			FSignature = Sig;
			FCMS = Sig.GetSignedCMSMessage();
			FCompatibilityErrors = new TElSet();
			FCachedRevocationInfo.Clear();
			FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;
			// The groups are freed one by one before the list is cleared because the list only
			// holds references.
			for (int i = 0; i <= FKnownCertValidations.Count - 1; i++)
			{
				((TElCAdESRevocationInfo)FKnownCertValidations[i]).Free();
			}
			FKnownCertValidations.Clear();
		}
		
		/// <summary>
		/// Forwards the hash to OnRemoteSign, which fills SignedHash. It returns true whether or
		/// not a handler is attached; without one SignedHash stays as passed.
		/// </summary>
		protected bool RemoteSignCallback(object Sender, object Param, byte[] Hash, ref byte[] SignedHash)
		{
			if (FOnRemoteSign != null)
			{
				FOnRemoteSign(this, Hash, ref SignedHash);
			}

			bool Result = true;

			return Result;
		}
		
		/// <summary>
		/// Attaches to Sig at once and sets the defaults: deep timestamp and countersignature
		/// validation, revocation checking, strict timestamp reporting, version 3 archive
		/// timestamps and tolerance of validation-timestamped signatures.
		/// </summary>
		public TElCAdESSignatureProcessor(TElCMSSignature Sig)
			: base()
		{
			FSignature = Sig;
			// Sig must not be null because its message is fetched here.
			FCMS = Sig.GetSignedCMSMessage();
			FForceSigningCertificateV2 = true;
			FForceCompleteChainValidation = true;
			FValidationMoment = SBUtils.__Global.EmptyDateTime();
			FIgnoreChainValidationErrors = false;
			FIgnoreSigValidationErrors = false;
			FCustomRevocationInfo = new TElCAdESRevocationInfo();
			FCachedRevocationInfo = new TElCAdESRevocationInfo();
			FDeepTimestampValidation = true;
			FDeepCountersignatureValidation = true;
			FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;
			FKnownCertValidations = new ArrayList();
			FTrustedCertificates = null;
			FPerformRevocationCheck = true;
			FOfflineMode = false;
			FAllowPartialValidationInfo = false;
			FSkipValidationTimestampedSignatures = true;
			FGracePeriod = 0;
			FReportInvalidTimestamps = true;
			FAddReferenceToSigningCert = false;
			FAddReferencesToIrrevocableCerts = false;
			FAddReferencesToAllUsedCertsAndRevInfo = false;
			FUseArchivalTimestampV3 = true;
			FCurrATSHashIndexProcessor = null;
			FRemoteSigningParams = new TElRemoteSigningParams();
			FRemoteSigningMode = false;
			FCompatibilityErrors = new TElSet();
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
		}
		
		/// <summary>
		/// Same defaults as the other constructor, but without a signature; Signature must be
		/// assigned before use.
		/// </summary>
		public TElCAdESSignatureProcessor()
			: base()
		{
			FSignature = null;
			FCMS = null;
			FForceSigningCertificateV2 = true;
			FForceCompleteChainValidation = true;
			FValidationMoment = SBUtils.__Global.EmptyDateTime();
			FIgnoreChainValidationErrors = false;
			FIgnoreSigValidationErrors = false;
			FCustomRevocationInfo = new TElCAdESRevocationInfo();
			FCachedRevocationInfo = new TElCAdESRevocationInfo();
			FDeepTimestampValidation = true;
			FDeepCountersignatureValidation = true;
			FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;
			FKnownCertValidations = new ArrayList();
			FTrustedCertificates = null;
			FPerformRevocationCheck = true;
			FOfflineMode = false;
			FAllowPartialValidationInfo = false;
			FSkipValidationTimestampedSignatures = true;
			FGracePeriod = 0;
			FReportInvalidTimestamps = true;
			FAddReferenceToSigningCert = false;
			FAddReferencesToIrrevocableCerts = false;
			FAddReferencesToAllUsedCertsAndRevInfo = false;
			FUseArchivalTimestampV3 = true;
			FCurrATSHashIndexProcessor = null;
			FRemoteSigningParams = new TElRemoteSigningParams();
			FRemoteSigningMode = false;
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
		}
		
		/// <summary>
		/// Frees the known validation groups and the owned objects. The signature, the message and
		/// the trusted storage are only dropped, not freed.
		/// </summary>
		public override void Destroy()
		{
			int i;

			for (i = 0; i <= FKnownCertValidations.Count - 1; i++)
			{
				((TElCAdESRevocationInfo)FKnownCertValidations[i]).Free();
			}
			FreeAndNilObject(ref FKnownCertValidations);
			FreeAndNilObject(ref FCachedRevocationInfo);
			FreeAndNilObject(ref FCustomRevocationInfo);
			FreeAndNilObject(ref FRemoteSigningParams);
			FSignature = null;
			FCompatibilityErrors = new TElSet();
			FCMS = null;
			FTrustedCertificates = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Validates without inserting anything. Any exception the global handler does not rethrow,
		/// including a missing signing certificate or an invalid timestamp, yields asvIncomplete.
		/// </summary>
		public TSBCAdESSignatureValidity Validate()
		{
			try
			{
				return PerformCompleteChainValidation(false, false, false, false);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				return TSBCAdESSignatureValidity.asvIncomplete;
			}
		}
		
		/// <summary>
		/// Validates the signature as protected by one archive timestamp. A version 3 timestamp
		/// restricts validation data to the items in its hash index attribute; versions 1 and 2
		/// fall back to a plain Validate.
		/// </summary>
		public TSBCAdESSignatureValidity Validate(TElCMSTimestamp ArchivalTimestamp)
		{
			TSBCAdESSignatureValidity Result;

			int i;

			byte[] TempAttr;

			if (!((ArchivalTimestamp.TimestampType == TSBCMSTimestampType.cvtArchive)
				|| (ArchivalTimestamp.TimestampType == TSBCMSTimestampType.cvtArchive2)
				|| (ArchivalTimestamp.TimestampType == TSBCMSTimestampType.cvtArchive3)))
			{
				throw new EElCAdESSignatureProcessorError((int)9508, "Only archival timestamps (version 1-3) are accepted by this method");
			}

			// With ReportInvalidTimestamps off, a non-matching archive timestamp is not rejected
			// here.
			if (FReportInvalidTimestamps && !(ArchivalTimestamp.Validate()))
			{
				throw new EElCAdESSignatureProcessorError((int)9490, "Timestamp does not match the timestamped source");
			}

			if (ArchivalTimestamp.TimestampType == TSBCMSTimestampType.cvtArchive3)
			{
				// The processor lives only for this validation and is freed in finally, so later
				// validations are not filtered.
				FCurrATSHashIndexProcessor = new TElATSHashIndexProcessor();
				try
				{
					if (ArchivalTimestamp.SignatureCount > 0)
					{
						// Only the first signer of the timestamp is searched, and the first value
						// of the first hash-index attribute is loaded.
						for (i = 0; i <= ArchivalTimestamp[0].CustomUnsignedAttributes.Count - 1; i++)
						{
							if (SBUtils.__Global.CompareContent(ArchivalTimestamp[0].CustomUnsignedAttributes[i], SBConstants.__Global.SB_OID_ATSHASHINDEX))
							{
								TempAttr = ArchivalTimestamp[0].CustomUnsignedAttributes.get_Values(i)[0];
								try
								{
									FCurrATSHashIndexProcessor.Load(TempAttr, 0, (TempAttr == null ? 0 : TempAttr.Length));
								}
								catch (Exception E)
								{
									// A load failure is recorded as compatibility flag 16384 and
									// validation still continues.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
										throw;
									FCompatibilityErrors += new object[] { 16384 };
								}
								// An index built with a different hash algorithm than the
								// timestamp is cleared instead of being used.
								if (FCurrATSHashIndexProcessor.HashAlgorithm != ArchivalTimestamp.Info.HashAlgorithm)
								{
									FCurrATSHashIndexProcessor.Clear();
								}
								break;
							}
						}
					}
					// Exceptions from this validation become asvIncomplete unless the global
					// handler rethrows.
					try
					{
						Result = PerformCompleteChainValidation(false, false, false, false);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						Result = TSBCAdESSignatureValidity.asvIncomplete;
					}
				}
				finally
				{
					FreeAndNilObject(ref FCurrATSHashIndexProcessor);
				}
			}

			else
			{
				Result = Validate();
			}

			return Result;
		}
		
		/// <summary>
		/// Writes references and/or values into a signature at the default, non-baseline placement.
		/// </summary>
		public void UpdateValidationInformation(bool UpdateRefs, bool UpdateValues)
		{
			UpdateValidationInformation(UpdateRefs, UpdateValues, false);
		}
		
		public void UpdateValidationInformation(bool UpdateRefs, bool UpdateValues, bool BaselineProfileMode)
		{
			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			// Signatures already covered by an ESC, CertsAndCRLs or archive timestamp cannot
			// receive new data. The check runs only when something would be written, and it resets
			// CompatibilityErrors as a side effect.
			if ((UpdateRefs || UpdateValues) && (IsX() || IsTimestampedXL() || IsA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			// The result is checked afterwards, so data may already have been written when error
			// 9491 is thrown.
			TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(UpdateRefs, UpdateValues, BaselineProfileMode, false);

			if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
			{
				throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
			}
		}
		
		/// <summary>
		/// Convenience overloads sign without an extra chain and with an empty content type.
		/// </summary>
		public void CreateBES(TElX509Certificate Cert)
		{
			CreateBES(Cert, null, SBUtils.__Global.EmptyArray());
		}
		
		public void CreateBES(TElX509Certificate Cert, TElCustomCertStorage Chain)
		{
			CreateBES(Cert, Chain, SBUtils.__Global.EmptyArray());
		}
		
		/// <summary>
		/// The signature must still be unsigned; attributes are prepared and then signed in that
		/// order, because signing fixes the signed attributes.
		/// </summary>
		public void CreateBES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType)
		{
			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssUnsigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			PrepareDefaultAttributes(ContentType);
			Sign(Cert, Chain);
		}
		
		/// <summary>
		/// Same preparation as CreateBES, but signing is started asynchronously and its state
		/// returned to the caller.
		/// </summary>
		public TElDCAsyncState CreateBESAsync(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElDCParameters Pars, byte[] AdditionalData)
		{
			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssUnsigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			PrepareDefaultAttributes(ContentType);

			return InitiateAsyncSign(Cert, Chain, Pars, AdditionalData);
		}
		
		public void CreateEPES(TElX509Certificate Cert, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash)
		{
			CreateEPES(Cert, SBUtils.__Global.EmptyArray(), PolicyID, PolicyHashAlg, PolicyHash);
		}
		
		/// <summary>
		/// Empty URI, organization, notice numbers and text mean no policy qualifiers are added.
		/// </summary>
		public void CreateEPES(TElX509Certificate Cert, byte[] ContentType, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash)
		{
			CreateEPES(Cert, null, ContentType, PolicyID, PolicyHashAlg, PolicyHash, "", "", new int[] {}, "");
		}
		
		public void CreateEPES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash, string URI, string UNOrganization, int[] UNNumbers, string ExplicitText)
		{
			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssUnsigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			PrepareEPES(Cert, Chain, ContentType, PolicyID, PolicyHashAlg, PolicyHash,URI, UNOrganization, UNNumbers, ExplicitText);
			Sign(Cert, Chain);
		}
		
		public TElDCAsyncState CreateEPESAsync(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash, string URI, string UNOrganization, int[] UNNumbers, string ExplicitText, byte[] ContentType, TElDCParameters Pars, byte[] AdditionalData)
		{
			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssUnsigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			PrepareEPES(Cert, Chain, ContentType, PolicyID, PolicyHashAlg, PolicyHash, URI, UNOrganization, UNNumbers, ExplicitText);
			return InitiateAsyncSign(Cert, Chain, Pars, AdditionalData);
		}
		
		public void CreateT(TElX509Certificate Cert, TElCustomTSPClient TSPClient)
		{
			CreateT(Cert, null, SBUtils.__Global.EmptyArray(), TSPClient);
		}
		
		/// <summary>
		/// Signs as BES and then adds a signature timestamp from TSPClient; the handler can adjust
		/// the client before the request.
		/// </summary>
		public void CreateT(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient)
		{
			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssUnsigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			PrepareDefaultAttributes(ContentType);
			Sign(Cert, Chain);
			if (FOnBeforeAddTimestamp != null)
			{
				FOnBeforeAddTimestamp(this, FSignature, TSPClient);
			}

			FSignature.AddTimestamp(TSPClient);
		}
		
		public void CreateC(TElX509Certificate Cert, TElCustomTSPClient TSPClient)
		{
			CreateC(Cert, null, SBUtils.__Global.EmptyArray(), TSPClient, false);
		}

		/// <summary>
		/// Builds CAdES-T, waits the grace period, then writes references (and values if
		/// requested). Any non-valid result throws 9491 unless chain errors are ignored.
		/// </summary>
		public void CreateC(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, bool InsertCertAndRevValues)
		{
			CreateT(Cert, Chain, ContentType, TSPClient);
			AllowGracePeriod();

			TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, InsertCertAndRevValues, false, false);

			if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
			{
				throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
			}
		}
		
		public void CreateXType1(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXType1(Cert, null, SBUtils.__Global.EmptyArray(), TSPClient, ValidationTSPClient);
		}
		
		/// <summary>
		/// CAdES-C with references only, followed by an ESC validation timestamp.
		/// </summary>
		public void CreateXType1(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateC(Cert, Chain, ContentType, TSPClient, false);
			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtESC, ValidationTSPClient);
			}
			FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtESC);
		}
		
		public void CreateXType2(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXType2(Cert, null, SBUtils.__Global.EmptyArray(), TSPClient, ValidationTSPClient);
		}
		
		/// <summary>
		/// Like XType1, but the validation timestamp is of type CertsAndCRLs.
		/// </summary>
		public void CreateXType2(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateC(Cert, Chain, ContentType, TSPClient, false);
			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtCertsAndCRLs, ValidationTSPClient);
			}
			FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
		}
		
		/// <summary>
		/// Plain X means type 1 in both overloads.
		/// </summary>
		public void CreateX(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXType1(Cert, TSPClient, ValidationTSPClient);
		}
		
		public void CreateX(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXType1(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
		}
		
		public void CreateXLType1(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType1(Cert, null, SBUtils.__Global.EmptyArray(), TSPClient, ValidationTSPClient);
		}
		
		/// <summary>
		/// CAdES-C with references and values, then an ESC validation timestamp.
		/// </summary>
		public void CreateXLType1(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateC(Cert, Chain, ContentType, TSPClient, true);
			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtESC, ValidationTSPClient);
			}
			FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtESC);
		}
		
		public void CreateXLType2(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType2(Cert, null, SBUtils.__Global.EmptyArray(), TSPClient, ValidationTSPClient);
		}
		
		/// <summary>
		/// CAdES-C with references and values, then a CertsAndCRLs validation timestamp.
		/// </summary>
		public void CreateXLType2(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateC(Cert, Chain, ContentType, TSPClient, true);
			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtCertsAndCRLs, ValidationTSPClient);
			}
			FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
		}
		
		public void CreateXL(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType1(Cert, TSPClient, ValidationTSPClient);
		}
		
		public void CreateXL(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType1(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
		}
		
		/// <summary>
		/// CAdES-C with both references and values and no validation timestamp.
		/// </summary>
		public void CreateXLBase(TElX509Certificate Cert, TElCustomTSPClient TSPClient)
		{
			CreateC(Cert, null, SBUtils.__Global.EmptyArray(), TSPClient, true);
		}
		
		public void CreateXLBase(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient)
		{
			CreateC(Cert, Chain, ContentType, TSPClient, true);
		}
		
		/// <summary>
		/// The baseline B and extended BES creators all delegate to CreateBES.
		/// </summary>
		public void CreateBaselineB(TElX509Certificate Cert)
		{
			CreateBES(Cert);
		}
		
		public void CreateBaselineB(TElX509Certificate Cert, TElCustomCertStorage Chain)
		{
			CreateBES(Cert, Chain);
		}
		
		public void CreateBaselineB(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType)
		{
			CreateBES(Cert, Chain, ContentType);
		}
		
		public TElDCAsyncState CreateBaselineBAsync(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElDCParameters Pars, byte[] AdditionalData)
		{
			return CreateBESAsync(Cert, Chain, ContentType, Pars, AdditionalData);
		}
		
		public void CreateBaselineT(TElX509Certificate Cert, TElCustomTSPClient TSPClient)
		{
			CreateT(Cert, TSPClient);
		}
		
		public void CreateBaselineT(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient)
		{
			CreateT(Cert, Chain, ContentType, TSPClient);
		}
		
		public void CreateBaselineLT(TElX509Certificate Cert, TElCustomTSPClient TSPClient)
		{
			CreateBaselineLT(Cert, null, SBUtils.__Global.EmptyArray(), TSPClient);
		}
		
		/// <summary>
		/// Signature timestamp first, then values collected in baseline mode, so they land in the
		/// message's sets and no references are written.
		/// </summary>
		public void CreateBaselineLT(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient)
		{
			CreateBaselineT(Cert, Chain, ContentType, TSPClient);
			AllowGracePeriod();

			TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, true, false);

			if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
			{
				throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
			}
		}
		
		public void CreateBaselineLTA(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient)
		{
			CreateBaselineLTA(Cert, null, TSPClient, ArchivalTSPClient);
		}
		
		/// <summary>
		/// Same as baseline LT, then a version 3 archive timestamp regardless of
		/// UseArchivalTimestampV3; the content type is always empty.
		/// </summary>
		public void CreateBaselineLTA(TElX509Certificate Cert, TElCustomCertStorage Chain, TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient)
		{
			CreateBaselineT(Cert, Chain, SBUtils.__Global.EmptyArray(), TSPClient);
			AllowGracePeriod();

			TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, true, false);

			if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
			{
				throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtArchive3, ArchivalTSPClient);
			}
			FSignature.AddValidationTimestamp(ArchivalTSPClient, TSBCMSTimestampType.cvtArchive3);
		}
		
		/// <summary>
		/// The extended creators below are thin aliases for the corresponding CAdES levels.
		/// </summary>
		public void CreateExtendedBES(TElX509Certificate Cert)
		{
			CreateBES(Cert);
		}
		
		public void CreateExtendedBES(TElX509Certificate Cert, TElCustomCertStorage Chain)
		{
			CreateBES(Cert, Chain);
		}
		
		public void CreateExtendedBES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType)
		{
			CreateBES(Cert, Chain, ContentType);
		}
		
		public TElDCAsyncState CreateExtendedBESAsync(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElDCParameters Pars, byte[] AdditionalData)
		{
			return CreateBESAsync(Cert, Chain, ContentType, Pars, AdditionalData);
		}
		
		public void CreateExtendedEPES(TElX509Certificate Cert, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash)
		{
			CreateEPES(Cert, PolicyID, PolicyHashAlg, PolicyHash);
		}

		public void CreateExtendedEPES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash, string URI, string UNOrganization, int[] UNNumbers, string ExplicitText)
		{
			CreateEPES(Cert, Chain, ContentType, PolicyID, PolicyHashAlg, PolicyHash, URI, UNOrganization, UNNumbers, ExplicitText);
		}
		
		public TElDCAsyncState CreateExtendedEPESAsync(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash, string URI, string UNOrganization, int[] UNNumbers, string ExplicitText, byte[] ContentType, TElDCParameters Pars, byte[] AdditionalData)
		{
			return CreateEPESAsync(Cert, Chain, PolicyID, PolicyHashAlg, PolicyHash, URI, UNOrganization, UNNumbers, ExplicitText, ContentType, Pars, AdditionalData);
		}
		
		public void CreateExtendedT(TElX509Certificate Cert, TElCustomTSPClient TSPClient)
		{
			CreateT(Cert, TSPClient);
		}
		
		public void CreateExtendedT(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient)
		{
			CreateT(Cert, Chain, ContentType, TSPClient);
		}
		
		public void CreateExtendedC(TElX509Certificate Cert, TElCustomTSPClient TSPClient)
		{
			CreateC(Cert, TSPClient);
		}
		
		public void CreateExtendedC(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, bool InsertCertAndRevValues)
		{
			CreateC(Cert, Chain, ContentType, TSPClient, InsertCertAndRevValues);
		}
		
		public void CreateExtendedXType1(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXType1(Cert, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXType1(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXType1(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXType2(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXType2(Cert, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXType2(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXType2(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
		}
		public void CreateExtendedX(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateX(Cert, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedX(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateX(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXLType1(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType1(Cert, TSPClient, ValidationTSPClient);
		}

		public void CreateExtendedXLType1(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType1(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXLType2(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType2(Cert, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXLType2(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType2(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXL(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXL(Cert, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXL(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			CreateXL(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
		}
		
		public void CreateExtendedXLBase(TElX509Certificate Cert, TElCustomTSPClient TSPClient)
		{
			CreateXLBase(Cert, TSPClient);
		}
		
		public void CreateExtendedXLBase(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient)
		{
			CreateXLBase(Cert, Chain, ContentType, TSPClient);
		}
		
		public void CreateExtendedA(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient)
		{
			CreateExtendedA(Cert, null, TSPClient, ArchivalTSPClient);
		}

		/// <summary>
		/// Follows the baseline LTA path: values in baseline mode, then a version 3 archive
		/// timestamp.
		/// </summary>
		public void CreateExtendedA(TElX509Certificate Cert, TElCustomCertStorage Chain, TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient)
		{
			CreateExtendedT(Cert, Chain, SBUtils.__Global.EmptyArray(), TSPClient);
			AllowGracePeriod();

			TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, true, false);

			if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
			{
				throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtArchive3, ArchivalTSPClient);
			}
			FSignature.AddValidationTimestamp(ArchivalTSPClient, TSBCMSTimestampType.cvtArchive3);
		}
		
		/// <summary>
		/// Each Is* call resets CompatibilityErrors, and the &amp;&amp; chain stops at the first
		/// true check, so afterwards the errors describe the last check evaluated.
		/// </summary>
		public bool CanUpgradeToT()
		{
			bool Result = !IsT() && !IsC() && !IsX() && !IsTimestampedXL() && !IsA(); 
			return Result;
		}
		
		/// <summary>
		/// C is still reachable from a T or C signature, but not once validation or archive
		/// timestamps exist.
		/// </summary>
		public bool CanUpgradeToC()
		{
			bool Result = !IsX() && !IsTimestampedXL() && !IsA();
			return Result;
		}
		
		public bool CanUpgradeToX()
		{
			bool Result = !IsX() && !IsTimestampedXL() && !IsA();
			return Result;
		}
		
		public bool CanUpgradeToXType1()
		{
			bool Result = CanUpgradeToX();
			return Result;
		}
		
		public bool CanUpgradeToXType2()
		{
			bool Result = CanUpgradeToX();
			return Result;
		}
		
		public bool CanUpgradeToXL()
		{
			bool Result = !IsX() && !IsTimestampedXL() && !IsA();
			return Result;
		}
		
		public bool CanUpgradeToXLType1()
		{
			bool Result = CanUpgradeToXL();
			return Result;
		}
		
		public bool CanUpgradeToXLType2()
		{
			bool Result = CanUpgradeToXL();
			return Result;
		}
		
		/// <summary>
		/// XL or A signatures can always be archived. A plain X signature only with version 3
		/// archive timestamps, and anything else always. Example: an X but not XL signature with
		/// UseArchivalTimestampV3 false gives false.
		/// </summary>
		public bool CanUpgradeToA()
		{
			bool Result = IsXL() || IsA() || (IsX() ? FUseArchivalTimestampV3 : true);
			return Result;
		}
		
		/// <summary>
		/// Baseline LT and LTA upgrades are accepted for any signature.
		/// </summary>
		public bool CanUpgradeToBaselineLT()
		{
			bool Result = true;
			return Result;
		}
		
		public bool CanUpgradeToBaselineLTA()
		{
			bool Result = true;
			return Result;
		}
		
		/// <summary>
		/// Same rules as the non-extended checks, evaluated through the extended aliases.
		/// </summary>
		public bool CanUpgradeToExtendedT()
		{
			bool Result = !IsExtendedT() && !IsExtendedC() && !IsExtendedX() && !IsTimestampedExtendedXL() && !IsExtendedA();  
			return Result;
		}

		public bool CanUpgradeToExtendedC()
		{
			bool Result = !IsExtendedX() && !IsTimestampedExtendedXL() && !IsExtendedA();
			return Result;
		}
		
		public bool CanUpgradeToExtendedX()
		{
			bool Result = !IsExtendedX() && !IsTimestampedExtendedXL() && !IsExtendedA();
			return Result;
		}
		
		public bool CanUpgradeToExtendedXType1()
		{
			bool Result = CanUpgradeToExtendedX();
			return Result;
		}
		
		public bool CanUpgradeToExtendedXType2()
		{
			bool Result = CanUpgradeToExtendedX();
			return Result;
		}
		
		public bool CanUpgradeToExtendedXL()
		{
			bool Result = !IsExtendedX() && !IsTimestampedExtendedXL() && !IsExtendedA();
			return Result;
		}
		
		public bool CanUpgradeToExtendedXLType1()
		{
			bool Result = CanUpgradeToExtendedXL();
			return Result;
		}
		
		public bool CanUpgradeToExtendedXLType2()
		{
			bool Result = CanUpgradeToExtendedXL();
			return Result;
		}
		
		public bool CanUpgradeToExtendedA()
		{
			bool Result = IsExtendedXL() || IsExtendedA() || (IsExtendedX() ? FUseArchivalTimestampV3 : true);
			return Result;
		}
		
		/// <summary>
		/// Adds the first signature timestamp to a signed signature that has none yet.
		/// </summary>
		public void UpgradeToT(TElCustomTSPClient TSPClient)
		{
			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			// CanUpgradeToT is false for signatures that are already T or higher, so they are
			// rejected here with error 9506.
			if (!(CanUpgradeToT()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (IsT())
			{
				throw new EElCAdESSignatureProcessorError((int)9507, "Cannot upgrade CAdES-T signature to CAdES-T subtype");
			}

			if (FOnBeforeAddTimestamp != null)
			{
				FOnBeforeAddTimestamp(this, FSignature, TSPClient);
			}

			FSignature.AddTimestamp(TSPClient);
		}
		
		public void UpgradeToC()
		{
			UpgradeToC(false);
		}
		
		/// <summary>
		/// Requires a signed CAdES-T signature, then writes references and optionally values at the
		/// default placement.
		/// </summary>
		public void UpgradeToC(bool InsertCertAndRevValues)
		{
			TSBCAdESSignatureValidity Res;
			
			// The level check runs before the null check, and it reads FSignature.
			if (!(CanUpgradeToC()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (!(IsT()))
			{
				throw new EElCAdESSignatureProcessorError((int)9492, "CAdES-C signature MUST contain a signature timestamp attribute");
			}
			
			Res = PerformCompleteChainValidation(true, InsertCertAndRevValues, false, false);

			if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
			{
				throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
			}
		}
		
		/// <summary>
		/// Adds a signature timestamp only when none exists, then builds C without values;
		/// TSPClient is not used for a signature that is already T.
		/// </summary>
		public void UpgradeToC(TElCustomTSPClient TSPClient)
		{
			if (!(CanUpgradeToC()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (!(IsT()))
			{
				UpgradeToT(TSPClient);
				AllowGracePeriod();
			}
			UpgradeToC(false);
		}
		
		public void UpgradeToC(TElCustomTSPClient TSPClient, bool InsertCertAndRevValues)
		{
			if (!(CanUpgradeToC()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (!(IsT()))
			{
				UpgradeToT(TSPClient);
				AllowGracePeriod();
			}
			UpgradeToC(InsertCertAndRevValues);
		}
		
		public void UpgradeToX(TElCustomTSPClient ValidationTSPClient)
		{
			UpgradeToXType1(ValidationTSPClient);
		}
		
		public void UpgradeToX(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			UpgradeToXType1(TSPClient, ValidationTSPClient);
		}
		
		/// <summary>
		/// Builds C without values only when the signature is not already C, then adds an ESC
		/// validation timestamp.
		/// </summary>
		public void UpgradeToXType1(TElCustomTSPClient ValidationTSPClient)
		{
			if (!(CanUpgradeToX()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (!(IsC()))
			{
				UpgradeToC(false);
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtESC, ValidationTSPClient);
			}
			FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtESC);
		}
		
		/// <summary>
		/// Always requests a new signature timestamp, so the signature must not be T yet:
		/// UpgradeToT throws 9506 otherwise. The inner call then finds C present and only adds the
		/// ESC timestamp.
		/// </summary>
		public void UpgradeToXType1(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			if (!(CanUpgradeToX()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			UpgradeToT(TSPClient);
			AllowGracePeriod();
			UpgradeToC(false);
			UpgradeToXType1(ValidationTSPClient);
		}
		
		/// <summary>
		/// Same as UpgradeToXType1 with a CertsAndCRLs validation timestamp.
		/// </summary>
		public void UpgradeToXType2(TElCustomTSPClient ValidationTSPClient)
		{
			if (!(CanUpgradeToX()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (!(IsC()))
			{
				UpgradeToC(false);
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtCertsAndCRLs, ValidationTSPClient);
			}
			FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
		}
		
		public void UpgradeToXType2(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			if (!(CanUpgradeToX()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			UpgradeToT(TSPClient);
			AllowGracePeriod();
			UpgradeToC(false);
			UpgradeToXType2(ValidationTSPClient);
		}
		
		public void UpgradeToXL(TElCustomTSPClient ValidationTSPClient)
		{
			UpgradeToXLType1(ValidationTSPClient);
		}
		
		public void UpgradeToXL(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			UpgradeToXLType1(TSPClient, ValidationTSPClient);
		}
		
		/// <summary>
		/// Collects references and values unless the signature already has C references,
		/// certificate values and revocation values.
		/// </summary>
		public void UpgradeToXLBase()
		{
			if (!(CanUpgradeToXL()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (!(IsC() && FSignature.CertificateValues.Count > 0 && FSignature.RevocationValues.Included))
			{
				UpgradeToC(true);
			}
		}
		
		/// <summary>
		/// Like UpgradeToXLBase, but a signature timestamp is added first when the signature is not
		/// yet T.
		/// </summary>
		public void UpgradeToXLBase(TElCustomTSPClient TSPClient)
		{
			if (!(CanUpgradeToXL()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (!(IsC() && FSignature.CertificateValues.Count > 0 && FSignature.RevocationValues.Included))
			{
				UpgradeToC(TSPClient, true);
			}
		}
		
		/// <summary>
		/// Ensures references and values, then adds an ESC validation timestamp.
		/// </summary>
		public void UpgradeToXLType1(TElCustomTSPClient ValidationTSPClient)
		{
			if (!(CanUpgradeToXL()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (!(IsC() && FSignature.CertificateValues.Count > 0 && FSignature.RevocationValues.Included))
			{
				UpgradeToC(true);
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtESC, ValidationTSPClient);
			}
			FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtESC);
		}

		/// <summary>
		/// UpgradeToC(true) already inserts values, so the inner XLType1 call skips collection and
		/// only adds the validation timestamp.
		/// </summary>
		public void UpgradeToXLType1(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			if (!(CanUpgradeToXL()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			UpgradeToT(TSPClient);
			AllowGracePeriod();
			UpgradeToC(true);
			UpgradeToXLType1(ValidationTSPClient);
		}
		
		/// <summary>
		/// Ensures references and values, then adds a CertsAndCRLs validation timestamp.
		/// </summary>
		public void UpgradeToXLType2(TElCustomTSPClient ValidationTSPClient)
		{
			if (!(CanUpgradeToXL()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (!(IsC() && FSignature.CertificateValues.Count > 0 && FSignature.RevocationValues.Included))
			{
				UpgradeToC(true);
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtCertsAndCRLs, ValidationTSPClient);
			}
			FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
		}
		
		public void UpgradeToXLType2(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient)
		{
			if (!(CanUpgradeToXL()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			UpgradeToT(TSPClient);
			AllowGracePeriod();
			UpgradeToC(true);
			UpgradeToXLType2(ValidationTSPClient);
		}
		
		/// <summary>
		/// Adds an archive timestamp, version 3 or 2 as UseArchivalTimestampV3 selects. Unless the
		/// signature is a timestamped XL, references and values are rewritten first, which is
		/// refused when validation timestamps already cover them.
		/// </summary>
		public void UpgradeToA(TElCustomTSPClient ArchivalTSPClient)
		{
			TSBCAdESSignatureValidity Res;

			TSBCMSTimestampType aTSType;

			if (!(CanUpgradeToA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (FUseArchivalTimestampV3)
			{
				aTSType = TSBCMSTimestampType.cvtArchive3;
			}
			else
			{
				aTSType = TSBCMSTimestampType.cvtArchive2;
			}
			
			// A timestamped XL already has data sealed by a validation timestamp, so it is
			// archived as is.
			if (!(IsTimestampedXL()))
			{
				Res = PerformCompleteChainValidation(true, true, false, false);

				if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
				{
					throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
				}
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, aTSType, ArchivalTSPClient);
			}
			FSignature.AddValidationTimestamp(ArchivalTSPClient, aTSType);
		}
		
		/// <summary>
		/// Goes through XL first, so the archive call finds a timestamped XL and adds only the
		/// archive timestamp.
		/// </summary>
		public void UpgradeToA(TElCustomTSPClient ValidationTSPClient, TElCustomTSPClient ArchivalTSPClient)
		{
			if (!(CanUpgradeToA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			UpgradeToXL(ValidationTSPClient);
			UpgradeToA(ArchivalTSPClient);
		}
		
		public void UpgradeToA(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient, TElCustomTSPClient ArchivalTSPClient)
		{
			if (!(CanUpgradeToA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			UpgradeToXL(TSPClient, ValidationTSPClient);
			UpgradeToA(ArchivalTSPClient);
		}
		
		/// <summary>
		/// Optionally adds a signature timestamp, then collects values in baseline mode unless a
		/// deep LT check already passes offline.
		/// </summary>
		public void UpgradeToBaselineLT(TElCustomTSPClient TSPClient)
		{
			TSBCAdESSignatureValidity Res;

			if (!(CanUpgradeToBaselineLT()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (TSPClient != null)
			{
				if (FOnBeforeAddTimestamp != null)
				{
					FOnBeforeAddTimestamp(this, FSignature, TSPClient);
				}
				FSignature.AddTimestamp(TSPClient);
			}
			
			// The deep check validates offline with the stored data, so values are collected only
			// when something is missing.
			if (!(IsBaselineLT(true)))
			{
				Res = PerformCompleteChainValidation(true, true, true, false);

				if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
				{
					throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
				}
			}
		}
		
		public void UpgradeToBaselineLTA(TElCustomTSPClient ArchivalTSPClient)
		{
			UpgradeToBaselineLTA(null, ArchivalTSPClient);
		}
		
		/// <summary>
		/// Baseline LT as above, followed by a version 3 archive timestamp.
		/// </summary>
		public void UpgradeToBaselineLTA(TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient)
		{
			TSBCAdESSignatureValidity Res;

			if (!(CanUpgradeToBaselineLTA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (TSPClient != null)
			{
				if (FOnBeforeAddTimestamp != null)
				{
					FOnBeforeAddTimestamp(this, FSignature, TSPClient);
				}
				FSignature.AddTimestamp(TSPClient);
			}

			if (!(IsBaselineLT(true)))
			{
				Res = PerformCompleteChainValidation(true, true, true, false);

				if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
				{
					throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
				}
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtArchive3, ArchivalTSPClient);
			}
			FSignature.AddValidationTimestamp(ArchivalTSPClient, TSBCMSTimestampType.cvtArchive3);
		}
		
		public void UpgradeToExtendedA(TElCustomTSPClient ArchivalTSPClient)
		{
			UpgradeToExtendedA(null, ArchivalTSPClient);
		}
		/// <summary>
		/// Same flow as the baseline LTA upgrade, but the completeness test is the deep timestamped
		/// XL check; values still go in baseline mode.
		/// </summary>
		public void UpgradeToExtendedA(TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient)
		{
			
			TSBCAdESSignatureValidity Res;
			if (!(CanUpgradeToExtendedA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			if (TSPClient != null)
			{
				if (FOnBeforeAddTimestamp != null)
				{
					FOnBeforeAddTimestamp(this, FSignature, TSPClient);
				}
				FSignature.AddTimestamp(TSPClient);
			}

			if (!(IsTimestampedExtendedXL(true)))
			{
				Res = PerformCompleteChainValidation(true, true, true, false);

				if (Res != TSBCAdESSignatureValidity.asvValid && !FIgnoreChainValidationErrors)
				{
					throw new EElCAdESSignatureProcessorError((int)9491, "Collected validation information is not complete");
				}
			}

			if (FOnBeforeAddValidationTimestamp != null)
			{
				FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtArchive3, ArchivalTSPClient);
			}
			FSignature.AddValidationTimestamp(ArchivalTSPClient, TSBCMSTimestampType.cvtArchive3);
		}
		
		/// <summary>
		/// Same guards as UpgradeToA, then the single-client UpgradeToA.
		/// </summary>
		public void Archive(TElCustomTSPClient ArchivalTSPClient)
		{
			if (!(CanUpgradeToA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			UpgradeToA(ArchivalTSPClient);
		}
		
		/// <summary>
		/// Same guards as UpgradeToBaselineLTA, then the variant without a signature timestamp.
		/// </summary>
		public void ArchiveBaseline(TElCustomTSPClient ArchivalTSPClient)
		{
			if (!(CanUpgradeToBaselineLTA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			UpgradeToBaselineLTA(ArchivalTSPClient);
		}
		
		/// <summary>
		/// Same guards as UpgradeToExtendedA, then the variant without a signature timestamp.
		/// </summary>
		public void ArchiveExtended(TElCustomTSPClient ArchivalTSPClient)
		{
			if (!(CanUpgradeToExtendedA()))
			{
				throw new EElCAdESSignatureProcessorError((int)9506, "Signature cannot be upgraded to the specified level");
			}

			if (FSignature == null)
			{
				throw new EElCAdESSignatureProcessorError((int)9474, "No signature object found");
			}

			if ((int)FSignature.State != (int)TSBCMSSignatureState.cssSigned)
			{
				throw new EElCAdESSignatureProcessorError((int)9505, "Bad signature state");
			}

			UpgradeToExtendedA(ArchivalTSPClient);
		}

		/// <summary>
		/// Checks only the default signed attributes, in non-baseline mode.
		/// </summary>
		public bool IsBES()
		{
			PrepareValidation();
			bool Result = CheckDefaultAttributes(false);
			return Result;
		}
		
		/// <summary>
		/// BES plus a policy attribute that is both included and signed; otherwise flag 16 is
		/// added.
		/// </summary>
		public bool IsEPES()
		{
			PrepareValidation();
			
			bool Result = CheckDefaultAttributes(false);

			if (!(FSignature.SignaturePolicy.Included) || !(FSignature.SignaturePolicy.Signed))
			{
				FCompatibilityErrors += new object[] { 16 };
				Result = false;
			}

			return Result;
		}
		
		/// <summary>
		/// BES plus at least one generic signature timestamp; otherwise flag 32 is added. Timestamp
		/// validity is not checked.
		/// </summary>
		public bool IsT()
		{
			int i;
			
			bool TSFound;

			PrepareValidation();
			
			bool Result = CheckDefaultAttributes(false);

			TSFound = false;

			for (i = 0; i <= FSignature.TimestampCount - 1; i++)
			{
				if (FSignature.get_Timestamps(i).TimestampType == TSBCMSTimestampType.cvtGeneric)
				{
					TSFound = true;
					break;
				}
			}

			if (!(TSFound))
			{
				FCompatibilityErrors += new object[] { 32 };
				Result = false;
			}

			return Result;
		}
		
		public bool IsC()
		{
			bool Result = IsC(false);
			return Result;
		}
		
		/// <summary>
		/// T plus certificate references (flag 64) and revocation references (flag 128). With
		/// DeepCheck, the stored data must also validate offline at the XL validation moment, or
		/// flag 8192 is added.
		/// </summary>
		public bool IsC(bool DeepCheck)
		{
			DateTime LocalValidationMoment;

			bool Result = IsT();
			
			if (!(FSignature.CertificateRefs.Included))
			{
				FCompatibilityErrors += new object[] { 64 };
				Result = false;
			}

			if (!(FSignature.RevocationRefs.Included))
			{
				FCompatibilityErrors += new object[] { 128 };
				Result = false;
			}

			// The costly offline validation runs only when the structural checks passed.
			if (Result && DeepCheck)
			{
				LocalValidationMoment = GetXLValidationMoment();
				Result = CheckCompletenessOfValidationInfo(true, false, false, false, false, LocalValidationMoment);
				if (!(Result))
				{
					FCompatibilityErrors += new object[] { 8192 };
				}
			}

			return Result;
		}
		
		public bool IsX()
		{
			bool Result = IsX(false);
			return Result;
		}
		
		/// <summary>
		/// C plus at least one ESC or CertsAndCRLs validation timestamp; the timestamp search runs
		/// even when C failed, so flag 1024 is still recorded.
		/// </summary>
		public bool IsX(bool DeepCheck)
		{
			int i;

			bool ESCFound;
			
			bool Result = IsC(DeepCheck);
			
			ESCFound = false;

			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC || 
					FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
				{
					ESCFound = true;
					break;
				}
			}

			if (!(ESCFound))
			{
				Result = false;
				FCompatibilityErrors += new object[] { 1024 };
			}

			return Result;
		}
		
		public bool IsXType1()
		{
			bool Result = IsXType1(false);
			return Result;
		}
		
		/// <summary>
		/// Like IsX, but only an ESC validation timestamp counts.
		/// </summary>
		public bool IsXType1(bool DeepCheck)
		{
			int i;

			bool ESCFound;
			
			bool Result = IsC(DeepCheck);
			ESCFound = false;

			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC)
				{
					ESCFound = true;
					break;
				}
			}

			if (!(ESCFound))
			{
				Result = false;
				FCompatibilityErrors += new object[] { 1024 };
			}

			return Result;
		}
		
		public bool IsXType2()
		{
			bool Result = IsXType2(false);
			return Result;
		}
		
		/// <summary>
		/// Like IsX, but only a CertsAndCRLs validation timestamp counts.
		/// </summary>
		public bool IsXType2(bool DeepCheck)
		{
			int i;

			bool ESCFound;

			bool Result = IsC(DeepCheck);
			
			ESCFound = false;

			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
				{
					ESCFound = true;
					break;
				}
			}

			if (!(ESCFound))
			{
				Result = false;
				FCompatibilityErrors += new object[] { 1024 };
			}

			return Result;
		}
		
		public bool IsXL()
		{
			bool Result = IsXL(false);
			return Result;
		}
		
		/// <summary>
		/// Repeats the C checks without calling IsC, and adds certificate values (flag 256) and
		/// revocation values (flag 512). A deep check therefore runs the offline validation once.
		/// </summary>
		public bool IsXL(bool DeepCheck)
		{
			DateTime LocalValidationMoment;

			bool Result = IsT();
			
			if (!(FSignature.CertificateRefs.Included))
			{
				FCompatibilityErrors += new object[] { 64 };
				Result = false;
			}

			if (!(FSignature.RevocationRefs.Included))
			{
				FCompatibilityErrors += new object[] { 128 };
				Result = false;
			}

			if (FSignature.CertificateValues.Count < 1)
			{
				FCompatibilityErrors += new object[] { 256 };
				Result = false;
			}

			if (!(FSignature.RevocationValues.Included))
			{
				FCompatibilityErrors += new object[] { 512 };
				Result = false;
			}

			if (Result && DeepCheck)
			{
				LocalValidationMoment = GetXLValidationMoment();
				Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LocalValidationMoment);
				if (!(Result))
				{
					FCompatibilityErrors += new object[] { 8192 };
				}
			}

			return Result;
		}
		
		public bool IsXLType1()
		{
			bool Result = IsXLType1(false);
			return Result;
		}
		
		/// <summary>
		/// XL checks plus an ESC validation timestamp; the deep check runs only if everything else
		/// passed.
		/// </summary>
		public bool IsXLType1(bool DeepCheck)
		{
			int i;

			bool ESCFound;

			DateTime LocalValidationMoment;

			bool Result = IsT();
			
			if (!(FSignature.CertificateRefs.Included))
			{
				FCompatibilityErrors += new object[] { 64 };
				Result = false;
			}

			if (!(FSignature.RevocationRefs.Included))
			{
				FCompatibilityErrors += new object[] { 128 };
				Result = false;
			}

			if (FSignature.CertificateValues.Count < 1)
			{
				FCompatibilityErrors += new object[] { 256 };
				Result = false;
			}

			if (!(FSignature.RevocationValues.Included))
			{
				FCompatibilityErrors += new object[] { 512 };
				Result = false;
			}

			ESCFound = false;

			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC)
				{
					ESCFound = true;
					break;
				}
			}

			if (!(ESCFound))
			{
				Result = false;
				FCompatibilityErrors += new object[] { 1024 };
			}

			if (Result && DeepCheck)
			{
				LocalValidationMoment = GetXLValidationMoment();
				Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LocalValidationMoment);
				if (!(Result))
				{
					FCompatibilityErrors += new object[] { 8192 };
				}
			}

			return Result;
		}
		
		public bool IsXLType2()
		{
			bool Result = IsXLType2(false);
			return Result;
		}
		
		/// <summary>
		/// XL checks plus a CertsAndCRLs validation timestamp.
		/// </summary>
		public bool IsXLType2(bool DeepCheck)
		{
			int i;

			bool ESCFound;

			DateTime LocalValidationMoment;

			ESCFound = false;

			bool Result = IsT();
			
			if (!(FSignature.CertificateRefs.Included))
			{
				FCompatibilityErrors += new object[] { 64 };
				Result = false;
			}

			if (!(FSignature.RevocationRefs.Included))
			{
				FCompatibilityErrors += new object[] { 128 };
				Result = false;
			}

			if (FSignature.CertificateValues.Count < 1)
			{
				FCompatibilityErrors += new object[] { 256 };
				Result = false;
			}

			if (!(FSignature.RevocationValues.Included))
			{
				FCompatibilityErrors += new object[] { 512 };
				Result = false;
			}

			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
				{
					ESCFound = true;
					break;
				}
			}

			if (!(ESCFound))
			{
				Result = false;
				FCompatibilityErrors += new object[] { 1024 };
			}

			if (Result && DeepCheck)
			{
				LocalValidationMoment = GetXLValidationMoment();
				Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LocalValidationMoment);
				if (!(Result))
				{
					FCompatibilityErrors += new object[] { 8192 };
				}
			}

			return Result;
		}
		
		public bool IsTimestampedXL()
		{
			bool Result = IsTimestampedXL(false);
			return Result;
		}
		
		/// <summary>
		/// XL checks plus either kind of validation timestamp; used to tell whether the validation
		/// data is already sealed.
		/// </summary>
		public bool IsTimestampedXL(bool DeepCheck)
		{
			int i;

			bool ESCTSFound;
			
			DateTime LocalValidationMoment;

			bool Result;
			
			Result = IsT();
			
			if (!(FSignature.CertificateRefs.Included))
			{
				FCompatibilityErrors += new object[] { 64 };
				Result = false;
			}

			if (!(FSignature.RevocationRefs.Included))
			{
				FCompatibilityErrors += new object[] { 128 };
				Result = false;
			}

			if (FSignature.CertificateValues.Count < 1)
			{
				FCompatibilityErrors += new object[] { 256 };
				Result = false;
			}

			if (!(FSignature.RevocationValues.Included))
			{
				FCompatibilityErrors += new object[] { 512 };
				Result = false;
			}

			ESCTSFound = false;

			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC || 
					FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
				{
					ESCTSFound = true;
					break;
				}
			}

			if (!(ESCTSFound))
			{
				Result = false;
				FCompatibilityErrors += new object[] { 1024 };
			}

			if (Result && DeepCheck)
			{
				LocalValidationMoment = GetXLValidationMoment();
				Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LocalValidationMoment);
				if (!(Result))
				{
					FCompatibilityErrors += new object[] { 8192 };
				}
			}

			return Result;
		}
		
		public bool IsA()
		{
			bool Result = IsA(false);
			return Result;
		}
		
		/// <summary>
		/// XL-level data plus an archive timestamp of any version; otherwise flag 2048 is added. No
		/// ESC timestamp is required.
		/// </summary>
		public bool IsA(bool DeepCheck)
		{
			int i;

			bool ATSFound;

			DateTime LocalValidationMoment;

			ATSFound = false;

			bool Result = IsT();
			
			if (!(FSignature.CertificateRefs.Included))
			{
				FCompatibilityErrors += new object[] { 64 };
				Result = false;
			}

			if (!(FSignature.RevocationRefs.Included))
			{
				FCompatibilityErrors += new object[] { 128 };
				Result = false;
			}

			if (FSignature.CertificateValues.Count < 1)
			{
				FCompatibilityErrors += new object[] { 256 };
				Result = false;
			}

			if (!(FSignature.RevocationValues.Included))
			{
				FCompatibilityErrors += new object[] { 512 };
				Result = false;
			}

			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if ((FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive) 
					|| (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2) 
					|| (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive3)
					)
				{
					ATSFound = true;
					break;
				}
			}

			if (!(ATSFound))
			{
				Result = false;
				FCompatibilityErrors += new object[] { 2048 };
			}

			if (Result && DeepCheck)
			{
				LocalValidationMoment = GetXLValidationMoment();
				Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LocalValidationMoment);
				if (!(Result))
				{
					FCompatibilityErrors += new object[] { 8192 };
				}
			}

			return Result;
		}
		
		/// <summary>
		/// Default attributes in baseline mode, which also require the signing certificate in the
		/// message and a signing time.
		/// </summary>
		public bool IsBaselineB()
		{
			PrepareValidation();
			
			bool Result = CheckDefaultAttributes(true);

			return Result;
		}
		
		/// <summary>
		/// Baseline B plus a generic signature timestamp; otherwise flag 32 is added.
		/// </summary>
		public bool IsBaselineT()
		{
			int i;

			bool TSFound;

			PrepareValidation();
			
			bool Result = CheckDefaultAttributes(true);

			TSFound = false;

			for (i = 0; i <= FSignature.TimestampCount - 1; i++)
			{
				if (FSignature.get_Timestamps(i).TimestampType == TSBCMSTimestampType.cvtGeneric)
				{
					TSFound = true;
					break;
				}
			}

			if (!(TSFound))
			{
				FCompatibilityErrors += new object[] { 32 };
				Result = false;
			}

			return Result;
		}
		
		public bool IsBaselineLT()
		{
			bool Result = IsBaselineLT(false);
			return Result;
		}
		
		/// <summary>
		/// Baseline T plus some references, certificate values and revocation values. Any
		/// validation timestamp other than version 3 archive adds flag 4096. The deep check
		/// validates offline in baseline mode.
		/// </summary>
		public bool IsBaselineLT(bool DeepCheck)
		{
			int i;
			
			DateTime LocalValidationMoment;

			bool Result = IsBaselineT();
			
			if (!((FSignature.CertificateRefs.Included || FSignature.RevocationRefs.Included) && FSignature.CertificateValues.Count > 0 && FSignature.RevocationValues.Included))
			{
				Result = false;
				FCompatibilityErrors += new object[] { 4096 };
			}

			// Every validation timestamp is inspected, not only the first.
			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (FSignature.get_ValidationTimestamps(i).TimestampType != TSBCMSTimestampType.cvtArchive3)
				{
					Result = false;
					FCompatibilityErrors += new object[] { 4096 };
				}
			}

			if (Result && DeepCheck)
			{
				LocalValidationMoment = GetXLValidationMoment();
				Result = CheckCompletenessOfValidationInfo(true, true, false, false, true, LocalValidationMoment);
				if (!(Result))
				{
					FCompatibilityErrors += new object[] { 8192 };
				}
			}

			return Result;
		}
		
		public bool IsBaselineLTA()
		{
			bool Result = IsBaselineLTA(false);
			return Result;
		}
		
		/// <summary>
		/// Baseline LT plus at least one version 3 archive timestamp; otherwise flag 2048 is added.
		/// </summary>
		public bool IsBaselineLTA(bool DeepCheck)
		{
			int i;

			bool ATSFound;
			
			bool Result = IsBaselineLT(DeepCheck);

			ATSFound = false;

			for (i = 0; i <= FSignature.ValidationTimestampCount - 1; i++)
			{
				if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive3)
				{
					ATSFound = true;
					break;
				}
			}

			if (!(ATSFound))
			{
				FCompatibilityErrors += new object[] { 2048 };
				Result = false;
			}

			return Result;
		}

		/// <summary>
		/// The extended checks below delegate one to one to the CAdES level checks.
		/// </summary>
		public bool IsExtendedBES()
		{
			bool Result = IsBES();
			return Result;
		}
		
		public bool IsExtendedEPES()
		{
			bool Result = IsEPES();
			return Result;
		}
		
		public bool IsExtendedT()
		{
			bool Result = IsT();
			return Result;
		}

		public bool IsExtendedC()
		{
			bool Result = IsC();
			return Result;
		}
		
		public bool IsExtendedC(bool DeepCheck)
		{
			bool Result = IsC(DeepCheck);
			return Result;
		}
		
		public bool IsExtendedX()
		{
			bool Result = IsX();
			return Result;
		}
		
		public bool IsExtendedX(bool DeepCheck)
		{
			bool Result = IsX(DeepCheck);
			return Result;
		}
		
		public bool IsExtendedXType1()
		{
			bool Result = IsXType1();
			return Result;
		}
		
		public bool IsExtendedXType1(bool DeepCheck)
		{
			bool Result = IsXType1(DeepCheck);
			return Result;
		}
		
		public bool IsExtendedXType2()
		{
			bool Result = IsXType2();
			return Result;
		}
		
		public bool IsExtendedXType2(bool DeepCheck)
		{
			bool Result = IsXType2(DeepCheck);
			return Result;
		}
		
		public bool IsExtendedXL()
		{
			bool Result = IsXL();
			return Result;
		}
		
		public bool IsExtendedXL(bool DeepCheck)
		{
			bool Result = IsXL(DeepCheck);
			return Result;
		}
		
		public bool IsExtendedXLType1()
		{
			bool Result = IsXLType1();
			return Result;
		}
		
		public bool IsExtendedXLType1(bool DeepCheck)
		{
			bool Result = IsXLType1(DeepCheck);
			return Result;
		}
		
		public bool IsExtendedXLType2()
		{
			bool Result = IsXLType2();
			return Result;
		}
		
		public bool IsExtendedXLType2(bool DeepCheck)
		{
			bool Result = IsXLType2(DeepCheck);
			return Result;
		}
		
		public bool IsTimestampedExtendedXL()
		{
			bool Result = IsTimestampedXL();
			return Result;
		}
		
		public bool IsTimestampedExtendedXL(bool DeepCheck)
		{
			bool Result = IsTimestampedXL(DeepCheck);
			return Result;
		}
		
		public bool IsExtendedA()
		{
			bool Result = IsA();
			return Result;
		}
		
		public bool IsExtendedA(bool DeepCheck)
		{
			bool Result = IsA(DeepCheck);
			return Result;
		}
		
		/// <summary>
		/// Assigning goes through SetSignature, which resets all state tied to the previous
		/// signature.
		/// </summary>
		public TElCMSSignature Signature
		{
			get { return FSignature; }
			set { SetSignature(value); }
		}
		
		/// <summary>
		/// Mask of the flags recorded by the latest Is* check; for example IsT on a signature
		/// without message digest and without timestamp gives 2 | 32 = 34.
		/// </summary>
		public int CompatibilityErrors
		{
			get { return GetCompatibilityErrors(); }
		}
		
		public bool ForceSigningCertificateV2
		{
			get { return FForceSigningCertificateV2; }
			set { FForceSigningCertificateV2 = value; }
		}
		
		/// <summary>
		/// Setting the empty date time makes validation use the current UTC time.
		/// </summary>
		public DateTime ValidationMoment
		{
			get { return FValidationMoment; }
			set { FValidationMoment = value; }
		}
		
		public bool ForceCompleteChainValidation
		{
			get { return FForceCompleteChainValidation; }
			set { FForceCompleteChainValidation = value; }
		}
		
		public bool IgnoreChainValidationErrors
		{
			get { return FIgnoreChainValidationErrors; }
			set { FIgnoreChainValidationErrors = value; }
		}
		
		public bool IgnoreSigValidationErrors
		{
			get { return FIgnoreSigValidationErrors; }
			set { FIgnoreSigValidationErrors = value; }
		}
		
		public bool PerformRevocationCheck
		{
			get { return FPerformRevocationCheck; }
			set { FPerformRevocationCheck = value; }
		}
		
		public bool OfflineMode
		{
			get { return FOfflineMode; }
			set { FOfflineMode = value; }
		}
		
		public DateTime ClaimedSigningTime
		{
			get { return GetClaimedSigningTime(); }
		}
		
		public DateTime CertifiedSigningTime
		{
			get { return GetCertifiedSigningTime(); }
		}
		
		public DateTime LastArchivalTime
		{
			get { return GetLastArchivalTime(); }
		}
		
		public DateTime CertifiedValidationTime
		{
			get { return GetCertifiedValidationTime(); }
		}

		public bool DeepTimestampValidation
		{
			get { return FDeepTimestampValidation; }
			set { FDeepTimestampValidation = value; }
		}
		
		public bool DeepCountersignatureValidation
		{
			get { return FDeepCountersignatureValidation; }
			set { FDeepCountersignatureValidation = value; }
		}
		
		/// <summary>
		/// Read-only reference; callers add their own certificates, CRLs and OCSP responses to the
		/// returned object.
		/// </summary>
		public TElCAdESRevocationInfo CustomRevocationInfo
		{
			get { return FCustomRevocationInfo; }
		}
		
		/// <summary>
		/// Only referenced; the caller keeps ownership of the storage.
		/// </summary>
		public TElCustomCertStorage TrustedCertificates
		{
			get { return FTrustedCertificates; }
			set { FTrustedCertificates = value; }
		}

		public bool AllowPartialValidationInfo
		{
			get { return FAllowPartialValidationInfo; }
			set { FAllowPartialValidationInfo = value; }
		}
		
		public bool SkipValidationTimestampedSignatures
		{
			get { return FSkipValidationTimestampedSignatures; }
			set { FSkipValidationTimestampedSignatures = value; }
		}
		
		/// <summary>
		/// In seconds; 0 disables the wait.
		/// </summary>
		public int GracePeriod
		{
			get { return FGracePeriod; }
			set { FGracePeriod = value; }
		}
		
		public bool ReportInvalidTimestamps
		{
			get { return FReportInvalidTimestamps; }
			set { FReportInvalidTimestamps = value; }
		}
		
		public bool AddReferenceToSigningCert
		{
			get { return FAddReferenceToSigningCert; }
			set { FAddReferenceToSigningCert = value; }
		}
		
		public bool AddReferencesToIrrevocableCerts
		{
			get { return FAddReferencesToIrrevocableCerts; }
			set { FAddReferencesToIrrevocableCerts = value; }
		}

		public bool AddReferencesToAllUsedCertsAndRevInfo
		{
			get { return FAddReferencesToAllUsedCertsAndRevInfo; }
			set { FAddReferencesToAllUsedCertsAndRevInfo = value; }
		}
		
		public TSBCMSAdvancedSignatureValidity LastValidationResult
		{
			get { return FLastValidationResult; }
		}
		
		public bool UseArchivalTimestampV3
		{
			get { return FUseArchivalTimestampV3; }
			set { FUseArchivalTimestampV3 = value; }
		}
		
		public bool RemoteSigningMode
		{
			get { return FRemoteSigningMode; }
			set { FRemoteSigningMode = value; }
		}
		
		/// <summary>
		/// Read-only reference; Sign reads its ExternalHashCalculation flag in remote mode.
		/// </summary>
		public TElRemoteSigningParams RemoteSigningParams
		{
			get { return FRemoteSigningParams; }
		}
		
		/// <summary>
		/// Handlers may return a different validator; see DoCertValidatorPrepared for who frees
		/// which instance.
		/// </summary>
		public event TSBCAdESCertValidatorPreparedEvent OnCertValidatorPrepared
		{
			add{ FOnCertValidatorPrepared += value; }
			remove{ FOnCertValidatorPrepared -= value; }
		}

		public event TSBCAdESCertValidatorFinishedEvent OnCertValidatorFinished
		{
			add{ FOnCertValidatorFinished += value; }
			remove{ FOnCertValidatorFinished -= value; }
		}
		
		public event TSBCAdESBeforeSignEvent OnBeforeSign
		{
			add{ FOnBeforeSign += value; }
			remove{ FOnBeforeSign -= value; }
		}
		
		public event TSBCAdESBeforeAddTimestampEvent OnBeforeAddTimestamp
		{
			add{ FOnBeforeAddTimestamp += value; }
			remove{ FOnBeforeAddTimestamp -= value; }
		}
		
		public event TSBCAdESBeforeAddValidationTimestampEvent OnBeforeAddValidationTimestamp
		{
			add{ FOnBeforeAddValidationTimestamp += value; }
			remove{ FOnBeforeAddValidationTimestamp -= value; }
		}
		
		public event TSBCAdESRemoteSignEvent OnRemoteSign
		{
			add{ FOnRemoteSign += value; }
			remove{ FOnRemoteSign -= value; }
		}
		
		public event TSBCAdESSignatureValidationStartEvent OnSignatureValidationStart
		{
			add{ FOnSignatureValidationStart += value; }
			remove{ FOnSignatureValidationStart -= value; }
		}

		public event TSBCAdESSignatureValidationResultEvent OnSignatureValidationResult
		{
			add{ FOnSignatureValidationResult += value; }
			remove{ FOnSignatureValidationResult -= value; }
		}
		
		public event TSBCAdESTimestampValidationStartEvent OnTimestampValidationStart
		{
			add{ FOnTimestampValidationStart += value; }
			remove{ FOnTimestampValidationStart -= value; }
		}
		
		public event TSBCAdESTimestampValidationResultEvent OnTimestampValidationResult
		{
			add{ FOnTimestampValidationResult += value; }
			remove{ FOnTimestampValidationResult -= value; }
		}
		
		/// <summary>
		/// Invalid outranks incomplete and incomplete outranks valid, so for example (valid,
		/// incomplete) gives incomplete and (incomplete, invalid) gives invalid.
		/// </summary>
		private static TSBCAdESSignatureValidity CombineValidity(ref TElCAdESSignatureProcessor.ValidationContext Context, TSBCAdESSignatureValidity Res1, TSBCAdESSignatureValidity Res2)
		{
			TSBCAdESSignatureValidity Result;

			if ((Res1 == TSBCAdESSignatureValidity.asvInvalid) || (Res2 == TSBCAdESSignatureValidity.asvInvalid))
			{
				Result = TSBCAdESSignatureValidity.asvInvalid;
			}

			else if ((Res1 == TSBCAdESSignatureValidity.asvIncomplete) || (Res2 == TSBCAdESSignatureValidity.asvIncomplete))
			{
				Result = TSBCAdESSignatureValidity.asvIncomplete;
			}

			else
			{
				Result = TSBCAdESSignatureValidity.asvValid;
			}

			return Result;
		}

		/// <summary>
		/// Validates one timestamp: its match to the timestamped data, then each of its signatures
		/// recursively as cstTimestamp with the caller's options. Returns the combined result, and
		/// reports success to the result event only if every signature verified.
		/// </summary>
		private static TSBCAdESSignatureValidity ValidateTimestamp(ref TElCAdESSignatureProcessor.ValidationContext Context, TElCMSTimestamp Timestamp)
		{
			TSBCAdESSignatureValidity Result;

			int i;

			bool AnyUpgrades = false, SignatureValid = false;
			
			bool TSStarted, StampValidity;

			TSBCAdESSignatureValidity CurrRes;

			TSStarted = true;

			Result = TSBCAdESSignatureValidity.asvValid;

			if (Context.Processor.FOnTimestampValidationStart != null)
			{
				Context.Processor.FOnTimestampValidationStart(Context.Processor, Timestamp, ref TSStarted);
			}

			// A skipped timestamp returns asvValid after reporting false to the result handler.
			if (!(TSStarted))
			{
				if (Context.Processor.FOnTimestampValidationResult != null)
				{
					Context.Processor.FOnTimestampValidationResult(Context.Processor, Timestamp, false);
				}
				return Result;
			}

			// A non-matching timestamp throws 9490 when ReportInvalidTimestamps is set; otherwise
			// it is reported as false but still returns asvValid.
			if (!(Timestamp.Validate()))
			{
				if (Context.Processor.FOnTimestampValidationResult != null)
				{
					Context.Processor.FOnTimestampValidationResult(Context.Processor, Timestamp, false);
				}
				if (Context.Processor.FReportInvalidTimestamps)
				{
					throw new EElCAdESSignatureProcessorError((int)9490, "Timestamp does not match the timestamped source");
				}
				return Result;
			}

			StampValidity = true;

			for (i = 0; i <= Timestamp.SignatureCount - 1; i++)
			{
				CurrRes = Context.Processor.PerformRecursiveSignatureValidation(Timestamp[i], TSBCAdESSignatureType.cstTimestamp, Context.CertStorage, Context.InsertReferences, Context.InsertValues, Context.BaselineProfileMode, Context.LevelCompatibilityCheckValidation, ref AnyUpgrades, ref SignatureValid);

				// Tracks only the cryptographic validity of each signature, separately from the
				// chain-aware Result.
				StampValidity = StampValidity && SignatureValid;

				Result = CombineValidity(ref Context, Result, CurrRes);

				// An early return here skips the result event for this timestamp.
				if (Result != TSBCAdESSignatureValidity.asvValid && !Context.Processor.FIgnoreChainValidationErrors)
				{
					return Result;
				}

				// When references or values were written into the timestamp's signature, the
				// timestamp's own CMS is rebuilt so it carries them.
				if (AnyUpgrades)
					Timestamp.UpdateCMS();
			}

			if (Context.Processor.FOnTimestampValidationResult != null)
			{
				Context.Processor.FOnTimestampValidationResult(Context.Processor, Timestamp, StampValidity);
			}

			return Result;
		}
	}

	#pragma warning restore CS1591
}
