/*
 * Signs PDF documents with CMS signatures or RFC 3161 document timestamps, verifies such
 * signatures, and stores certificates, CRLs and OCSP responses in the document's DSS dictionary.
 * To sign, the base class first asks GetEstimatedSignatureSize for a size to reserve, then calls
 * SignHash; SignHash runs InternalSignHash, which fills the single signature of the shared FCMS,
 * signs it, can add a timestamp, and returns the encoded bytes. Async signing is split between
 * InitiateAsyncSign and CompleteAsyncSign. To load, LoadCustomSignatureProps maps the SubFilter to
 * a signature type and parses the stored blob; ValidateHash then checks digests, the CMS signature
 * and, if enabled, the certificate chain. UpdateSignature uses the loaded CMS to add missing
 * revocation data to the DSS, and Reset brings FCMS and both revocation sets back to their
 * Initialize state.
 */
using System;
using System.IO;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBPublicKeyCrypto;
using SBPDF;
using SBPDFCore;
using SBPDFSecurity;
using SBX509;
using SBX509Ext;
using SBRDN;
using SBDC;
using SBDCSec;
using SBASN1Tree;
using SBCertValidator;
using SBHashFunction;
using SBCryptoProv;
using SBCustomCertStorage;
using SBCRL;
using SBCRLStorage;
using SBPKCS7;
using SBPKCS7Utils;
using SBPKICommon;
using SBCMS;
using SBOCSPClient;
using SBOCSPStorage;
using SBTSPClient;
using SBDumper;

namespace SBPAdES
{
	/// <summary>
	/// Handler state is kept in the fields below. Initialize sets most of them and Reset sets most
	/// of them again, so a new field with a default usually needs an entry in both places.
	/// </summary>
	public class TElPDFAdvancedPublicKeySecurityHandler : TElPDFPublicKeySecurityHandler
	{
		
		/// <summary>
		/// One CMS message serves both signing and loading. Initialize and Reset create it with
		/// exactly one empty signature, InternalSignHash refuses to run unless that count is still
		/// one, and LoadCMS reopens it from the stored signature bytes.
		/// </summary>
		protected internal SBCMS.TElSignedCMSMessage FCMS;
		
		/// <summary>
		/// Holds the trimmed signature bytes that LoadCMS passes to FCMS.Open; WriteToStream clears
		/// and rewinds it on each load.
		/// </summary>
		protected internal System.IO.MemoryStream FCMSStream;
		
		/// <summary>
		/// Holds the detached content, which is the document hash, that LoadCMS passes with the
		/// signature when validating a detached signature.
		/// </summary>
		protected internal System.IO.MemoryStream FCMSDataStream;
		
		/// <summary>
		/// Sets the SubFilter written by SaveCustomSignatureProps and the branch taken in signing,
		/// size estimation and validation. LoadCustomSignatureProps overwrites it from the
		/// SubFilter it reads.
		/// </summary>
		protected internal TSBPAdESSignatureType FPAdESSignatureType;
		
		/// <summary>
		/// Revocation data supplied by the caller. It is embedded next to the collected data when
		/// signing and is merged into the DSS without repeating entries already there.
		/// </summary>
		protected internal SBPDF.TElPDFPublicKeyRevocationInfo FCustomRevocationInfo;
		
		/// <summary>
		/// Certificates, CRLs and OCSP responses gathered by chain validation.
		/// ValidateChainAndCollectRevocationInfo clears it at the start of each run, and
		/// GetEstimatedSignatureSize and PickMissingRevocationInfo both read it.
		/// </summary>
		protected internal SBPDF.TElPDFPublicKeyRevocationInfo FCollectedRevocationInfo;
		
		/// <summary>
		/// When true, ValidateHash runs chain validation after a valid CMS signature and reports a
		/// chain failure as its own status.
		/// </summary>
		protected internal bool FDeepValidation;
		
		protected internal bool FAutoCollectRevocationInfo;
		
		/// <summary>
		/// When true, CollectSingleRevocationInfo goes on after a validator exception or a result
		/// other than cvOk, instead of rethrowing or raising error 721417.
		/// </summary>
		protected internal bool FIgnoreChainValidationErrors;
		
		/// <summary>
		/// Passed unchanged to the certificate validator's Validate call in
		/// CollectSingleRevocationInfo.
		/// </summary>
		protected internal bool FForceCompleteChainValidation;
		
		/// <summary>
		/// For enhanced signatures, controls whether the adbe revocation attribute is added on
		/// signing and read on validation. It also changes the size estimate in both the smart and
		/// the flat strategies.
		/// </summary>
		protected internal bool FIncludeRevocationInfoToAdbeAttribute;
		
		/// <summary>
		/// Time at which chains are validated. The library's empty date time stands for the current
		/// UTC time.
		/// </summary>
		protected internal System.DateTime FValidationMoment;
		
		/// <summary>
		/// Set by LoadCMS after a successful parse. UpdateSignature checks it so that it does not
		/// parse the signature again.
		/// </summary>
		protected internal bool FCMSLoaded;
		
		/// <summary>
		/// Result of the last ValidateHash call. It is reset to casvUnknown at the start of each
		/// call.
		/// </summary>
		protected internal SBPKICommon.TSBCMSAdvancedSignatureValidity FValidationDetails;
		
		/// <summary>
		/// Exception message from a failed chain validation in ValidateHash; empty otherwise.
		/// </summary>
		protected internal string FValidationMessage;
		
		/// <summary>
		/// True only for the adbe.pkcs7.sha1 SubFilter. In that case the CMS carries the hash as
		/// embedded content, which ValidateHash compares byte for byte, instead of a detached
		/// digest.
		/// </summary>
		protected internal bool FLegacyNonDetachedSig;
		
		/// <summary>
		/// Chooses how GetEstimatedSignatureSize computes the space reserved for the signature.
		/// </summary>
		protected internal TSBPAdESSignatureSizeEstimationStrategy FSignatureSizeEstimationStrategy;
		
		protected internal TSBPDFBeforeSignEvent FOnBeforeSign;
		
		protected internal TSBPDFAfterSignEvent FOnAfterSign;
		
		protected internal TSBPDFCertValidatorPreparedEvent FOnCertValidatorPrepared;
		
		protected internal TSBPDFCertValidatorFinishedEvent FOnCertValidatorFinished;
		
		protected internal TSBPDFRemoteSignEvent FOnRemoteSign;
		
		protected internal SBTSPClient.TElClientTSPInfo FDocTimestamp;
		
		/// <summary>
		/// Bit flags tested with masks across the class; the PAdESOptions property lists what each
		/// bit does.
		/// </summary>
		protected internal int FPAdESOptions;
		
		/// <summary>
		/// Byte count returned as is by GetEstimatedSignatureSize under psesPredefined.
		/// </summary>
		protected internal int FPredefinedSignatureSize;
		
		/// <summary>
		/// Remote mode: signing goes through SignRemote and the OnRemoteSign event instead of a
		/// local private key.
		/// </summary>
		protected internal bool FRemoteSigningMode;
		
		/// <summary>
		/// Created on first access through GetRemoteSigningParams; null until then and again after
		/// Reset.
		/// </summary>
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;
		
		/// <summary>
		/// Chooses which catalog Extensions entries SaveCustomSignatureProps writes; the default
		/// writes none.
		/// </summary>
		protected internal TSBPAdESExtensionIdentifierMode FExtensionIdentifierMode;
		
		/// <summary>
		/// When set, InternalSignHash keeps a non-empty collected set, for example one filled
		/// during size estimation, instead of validating again.
		/// </summary>
		protected internal bool FReuseCollectedRevocationInfo;
		
		/// <summary>
		/// Passed to every certificate validator created in CollectSingleRevocationInfo.
		/// </summary>
		protected internal bool FOfflineMode;
		
		/// <summary>
		/// Together with AutoCollectRevocationInfo, adds revocation data for the timestamp signer.
		/// It also enlarges the size estimates.
		/// </summary>
		protected internal bool FCollectRevInfoForTimestamps;
		
		/// <summary>
		/// Async state filled by the CMS signature's InitiateAsyncSign inside InternalSignHash and
		/// handed back to the caller by InitiateAsyncSign.
		/// </summary>
		protected internal SBDC.TElDCAsyncState FAsyncState;
		
		/// <summary>
		/// Async method, parameters and extra data are stored by InitiateAsyncSign before it calls
		/// InternalSignHash, which reads them only from these fields.
		/// </summary>
		protected internal SBDC.TSBDCAsyncSignMethod FAsyncSignMethod;
		
		protected internal SBDCSec.TElDCParameters FAsyncSignPars;
		
		protected internal byte[] FAsyncSignData;
		/// <summary>
		/// Registers this handler's metaclass with the PDF layer the first time the type is used.
		/// </summary>
		static TElPDFAdvancedPublicKeySecurityHandler()
		{
			SBPDF.__Global.RegisterSecurityHandler(TElPDFAdvancedPublicKeySecurityHandler.MetaClass.Instance);
		}
		
		/// <summary>
		/// Generic wrapper for FreeAndNil, which takes an object reference. The typed value is
		/// copied into an object variable, passed by reference, and whatever reference the call
		/// leaves is cast back into the caller's field.
		/// </summary>
		private static void FreeObject<T>(ref T Obj) where T : class
		{
			object Tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Obj = (T)Tmp;
		}
		
		/// <summary>
		/// Accepts exactly the five SubFilter names that LoadCustomSignatureProps can map to a
		/// signature type.
		/// </summary>
		protected internal override bool IsSignatureFormatSupported(string Format)
		{
			bool result = Format == "adbe.pkcs7.detached" || Format == "ETSI.CAdES.detached" || Format == "ETSI.RFC3161" || Format == "adbe.pkcs7.sha1" || Format == "PBAD.PAdES";
			return result;
		}
		
		/// <summary>
		/// Creates the owned streams, the CMS message and both revocation sets, then sets defaults.
		/// FSignatureType is forced to the PKCS#7 type because PreInitializeSigning rejects every
		/// other type.
		/// </summary>
		protected internal override void Initialize()
		{
			base.Initialize();
			FPAdESSignatureType = TSBPAdESSignatureType.pastEnhanced;
			FCMSStream = new System.IO.MemoryStream();
			FCMSDataStream = new System.IO.MemoryStream();
			FCMS = new SBCMS.TElSignedCMSMessage();
			FCMS.CreateNew(SBUtils.__Global.EmptyArray(), 0, 0);
			FCMS.AddSignature();
			FCMS[0].ContentType = SBPKCS7.__Global.SB_OID_PKCS7_DATA;
			// Sets bits 1 and 32 and clears bit 2 in the signature's signing options. Reset uses
			// the same expression, so a change here must be made there as well.
			FCMS[0].SigningOptions = (FCMS[0].SigningOptions | 1 | 32) & ~2;
			// Marks the signing-certificate data as signed. On validation,
			// VerifySigningCertificateAttribute checks this data for enhanced signatures.
			FCMS[0].SigningCertificate.Signed = true;
			FCollectedRevocationInfo = new SBPDF.TElPDFPublicKeyRevocationInfo();
			FCustomRevocationInfo = new SBPDF.TElPDFPublicKeyRevocationInfo();
			FDeepValidation = true;
			FAutoCollectRevocationInfo = true;
			FIgnoreChainValidationErrors = false;
			FSignatureType = SBPDFSecurity.TSBPDFPublicKeySignatureType.pstPKCS7SHA1;
			FDetached = true;
			// Default digest algorithm id. Signing copies it into the CMS signature and the TSP
			// client; LoadCMS and LoadTimestamp replace it with the value found in the loaded
			// signature.
			FHashAlgorithm = 28929;
			FForceCompleteChainValidation = false;
			FIncludeRevocationInfoToAdbeAttribute = true;
			FValidationMoment = SBUtils.__Global.EmptyDateTime();
			FCMSLoaded = false;
			FDocTimestamp = new SBTSPClient.TElClientTSPInfo();
			FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
			FValidationMessage = SBStrUtils.__Global.EmptyString;
			FLegacyNonDetachedSig = false;
			// Only bit 32 is set by default, so the streams AppendRevocationInfoToDSS writes are
			// compressed and every other option is off.
			FPAdESOptions = 32;
			FSignatureSizeEstimationStrategy = TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
			FPredefinedSignatureSize = 0;
			FRemoteSigningMode = false;
			FRemoteSigningParams = null;
			FExtensionIdentifierMode = TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			FReuseCollectedRevocationInfo = false;
			FOfflineMode = false;
			FAsyncSignPars = null;
			FAsyncSignData = SBUtils.__Global.EmptyArray();
			FCollectRevInfoForTimestamps = false;
		}
		
		/// <summary>
		/// Frees every object the handler owns before the base class cleans up. FAsyncSignPars is
		/// only cleared, not freed, because it is the object passed in by InitiateAsyncSign.
		/// </summary>
		protected internal override void FinalizeHandler()
		{
			FreeObject(ref FCMS);
			FreeObject(ref FCMSStream);
			FreeObject(ref FCMSDataStream);
			FreeObject(ref FCustomRevocationInfo);
			FreeObject(ref FCollectedRevocationInfo);
			FreeObject(ref FDocTimestamp);
			FreeObject(ref FRemoteSigningParams);
			SBUtils.__Global.ReleaseString(ref FValidationMessage);
			FAsyncSignPars = null;
			SBUtils.__Global.ReleaseArray(ref FAsyncSignData);
			base.FinalizeHandler();
		}
		
		/// <summary>
		/// Writes the SubFilter name for the current signature type and, if an extension mode is
		/// set, adds entries to the catalog's Extensions dictionary. For example, pastEnhanced with
		/// option bit 64 gives PBAD.PAdES, and without it gives ETSI.CAdES.detached.
		/// </summary>
		protected internal override void SaveCustomSignatureProps(TElPDFDictionary Dict)
		{
			string FilterName = null;
			ExtensionsContext Context = default(ExtensionsContext);
			Context.Handler = this;
			if ((FPAdESSignatureType == TSBPAdESSignatureType.pastBasic))
			{
				FilterName = "adbe.pkcs7.detached";
			}
			else
			{
				if ((FPAdESSignatureType == TSBPAdESSignatureType.pastEnhanced))
				{
					if (((64 & FPAdESOptions) == 64))
					{
						FilterName = "PBAD.PAdES";
					}
					else
					{
						FilterName = "ETSI.CAdES.detached";
					}
				}
				else
				{
					if ((FPAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp))
					{
						FilterName = "ETSI.RFC3161";
						// Document timestamps are also marked with a Type entry of DocTimeStamp in
						// the signature dictionary.
						SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Type", "DocTimeStamp");
					}
					else
					{
						// Any other type still gets a SubFilter, but it is not one of the names
						// IsSignatureFormatSupported accepts.
						FilterName = "UNKNOWN";
					}
				}
			}
			SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "SubFilter", FilterName);
			SBUtils.__Global.ReleaseString(ref FilterName);
			if ((FExtensionIdentifierMode != TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier))
			{
				SBPDFCore.TElPDFDictionary CatalogDict = GetDocumentCatalog();
				// An Extensions dictionary the document already has is reused, so entries it holds
				// under other names are kept.
				Context.Exts = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(CatalogDict, "Extensions", false);
				// checking if Extensions dict is already present
				if (Context.Exts == null)
				{
					// create extensions dictionary
					Context.Exts = new SBPDFCore.TElPDFDictionary(FPDFFile);
					// A new Extensions dictionary is placed directly inside the catalog. The
					// catalog's indirect wrapper therefore gets XrefAdd, the same step used after
					// each structural change in this class.
					Context.Exts.Render = true;
					CatalogDict.Add(SBUtils.__Global.BytesOfString("Extensions"), Context.Exts);
					if (CatalogDict.Parent is SBPDFCore.TElPDFIndirect)
					{
						((SBPDFCore.TElPDFIndirect)(CatalogDict.Parent)).XrefAdd();
					}
				}
				// adding extensions
				if ((FExtensionIdentifierMode == TSBPAdESExtensionIdentifierMode.peimESIC))
				{
					// ESIC is written at level 2 and overwrites an existing ESIC entry.
					AddExtension(ref Context, "ESIC", "1.7", 2, false);
				}
				else if ((FExtensionIdentifierMode == TSBPAdESExtensionIdentifierMode.peimADBE))
				{
					// ADBE is written at level 8, overwriting an existing entry.
					AddExtension(ref Context, "ADBE", "1.7", 8, false);
				}
				else if ((FExtensionIdentifierMode == TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent))
				{
					// ADBE is written only when the catalog has no ADBE entry yet.
					AddExtension(ref Context, "ADBE", "1.7", 8, true);
				}
				else if ((FExtensionIdentifierMode == TSBPAdESExtensionIdentifierMode.peimBoth))
				{
					// Both entries are written: ESIC unconditionally, ADBE only if it is missing.
					AddExtension(ref Context, "ESIC", "1.7", 2, false);
					AddExtension(ref Context, "ADBE", "1.7", 8, true);
				}
			}
		}
		
		/// <summary>
		/// Returns the number of bytes to reserve for the signature. psesPredefined returns the
		/// user value. psesSmart and psesExact add up the sizes of revocation data, certificates,
		/// issuer name, serial number, key and timestamp. Any other strategy returns a flat 16384,
		/// or 32764 when the adbe attribute is enabled.
		/// </summary>
		protected internal override int GetEstimatedSignatureSize(bool AsyncMode)
		{
			byte[] HashData = null;
			byte[] CMSData = null;
			int i, l, TspStatus;
			int FailureInfo = 0;
			int MaxSize = 0;
			int SigningCertIndex;
			int NeedLn;
			int RDNSize;
			if ((FSignatureSizeEstimationStrategy == TSBPAdESSignatureSizeEstimationStrategy.psesPredefined))
			{
				NeedLn = FPredefinedSignatureSize;
			}
			else if (((FSignatureSizeEstimationStrategy == TSBPAdESSignatureSizeEstimationStrategy.psesSmart) || (FSignatureSizeEstimationStrategy == TSBPAdESSignatureSizeEstimationStrategy.psesExact)))
			{
				#region if ((FSignatureSizeEstimationStrategy == psesSmart) || (FSignatureSizeEstimationStrategy == psesExact))
				if ((FPAdESSignatureType != TSBPAdESSignatureType.pastDocumentTimestamp))
				{
					// Async or remote signing takes the certificate index from
					// RemoteSigningParams, or 0 when they are not set. An index outside
					// CertStorage falls back to -1.
					if ((AsyncMode || FRemoteSigningMode))
					{
						if ((FRemoteSigningParams != null))
						{
							SigningCertIndex = FRemoteSigningParams.CertificateIndex;
						}
						else
						{
							SigningCertIndex = 0;
						}
						if (((SigningCertIndex < 0) || (CertStorage == null) || (SigningCertIndex >= CertStorage.Count)))
						{
							SigningCertIndex = -1;
						}
					}
					else
					{
						// Local signing uses the first certificate that has a private key.
						// InternalSignHash picks the signer the same way, so the estimate measures
						// the certificate that will actually sign.
						SigningCertIndex = -1;
						if ((CertStorage != null))
						{
							l = CertStorage.Count - 1;
							i = 0;
							if ((i <= l))
							{
								l++;
								do
								{
									if ((CertStorage[i].PrivateKeyExists))
									{
										SigningCertIndex = i;
										break;
									}
									;
									i++;
								} while (i != l);
							}
						}
					}
					// Without a usable certificate, async and remote signing fall back to the flat
					// estimate, while local signing fails with error 721201.
					if ((SigningCertIndex == -1))
					{
						if ((AsyncMode || FRemoteSigningMode))
						{
							NeedLn = 16384;
							if ((FIncludeRevocationInfoToAdbeAttribute))
							{
								NeedLn += 16380;
							}
							return NeedLn;
						}
						else
						{
							throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721201, "No signing certificate found");
						}
					}
					// Revocation data is collected here so its size can be counted.
					// InternalSignHash may reuse this set when ReuseCollectedRevocationInfo is on.
					FCollectedRevocationInfo.Clear();
					if (AutoCollectRevocationInfo)
					{
						ValidateChainAndCollectRevocationInfo(CertStorage[SigningCertIndex]);
					}
					// Starts at 192 bytes of fixed overhead. Enhanced signatures count revocation
					// data once for the CMS and once more when the adbe attribute is on; basic
					// signatures count it once, for the attribute only.
					NeedLn = 192;
					if ((FPAdESSignatureType == TSBPAdESSignatureType.pastEnhanced))
					{
						NeedLn += this.EstimateRevocationInfoSize(FCollectedRevocationInfo, true, FIncludeRevocationInfoToAdbeAttribute);
						NeedLn += this.EstimateRevocationInfoSize(FCustomRevocationInfo, true, FIncludeRevocationInfoToAdbeAttribute);
					}
					else
					{
						if ((FPAdESSignatureType == TSBPAdESSignatureType.pastBasic))
						{
							NeedLn += this.EstimateRevocationInfoSize(FCollectedRevocationInfo, false, true);
							NeedLn += this.EstimateRevocationInfoSize(FCustomRevocationInfo, false, true);
						}
					}
					// Certificates in CertStorage that are in neither revocation set are counted
					// as extra certificates.
					NeedLn += this.EstimateExtraCertificatesSize(FCollectedRevocationInfo, FCustomRevocationInfo);
					NeedLn += 64;
					// The issuer name is counted per attribute as OID length plus value length
					// plus 24, and added again further down. Example: attributes of 3+10 and 3+20
					// bytes give 37+47 = 84.
					RDNSize = 0;
					l = (int)(CertStorage[SigningCertIndex].IssuerRDN.Count - 1);
					i = 0;
					if ((i <= l))
					{
						l++;
						do
						{
							byte[] RDNOID = CertStorage[SigningCertIndex].IssuerRDN.get_OIDs(i);
							byte[] RDNValue = CertStorage[SigningCertIndex].IssuerRDN[i];
							RDNSize += (RDNOID != null ? RDNOID.Length : 0) + (RDNValue != null ? RDNValue.Length : 0) + 24;
							i++;
						} while (i != l);
					}
					NeedLn += RDNSize;
					// Serial number length plus 16 bytes; a null serial counts as 0.
					NeedLn += (((byte[])(CertStorage[SigningCertIndex].SerialNumber) != null) ? (CertStorage[SigningCertIndex].SerialNumber.Length) : (0)) + 16;
					// For an RSA key the signature value takes key bits divided by 8, plus 16 and
					// 24 bytes, so a 2048-bit key adds 256+40 = 296. Any other key type reserves
					// 3072.
					if ((CertStorage[SigningCertIndex].KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
					{
						NeedLn += (CertStorage[SigningCertIndex].GetPublicKeySize() >> 3) + 16;
						NeedLn += 24;
					}
					else
					{
						NeedLn += 3072; // really large signature
					}
					// 420 fixed bytes, plus a second copy of the issuer-name size.
					NeedLn += 420 + RDNSize;
					// psesExact requests a real timestamp over a buffer the size of the digest and
					// counts the returned token. A failed request, or smart mode, reserves 8192
					// instead.
					if ((FTSPClient != null))
					{
						if ((FSignatureSizeEstimationStrategy == TSBPAdESSignatureSizeEstimationStrategy.psesExact))
						{
							FTSPClient.HashAlgorithm = FHashAlgorithm;
							SBUtils.__Global.SetLength(ref HashData, SBUtils.__Global.GetDigestSizeBits(FHashAlgorithm) >> 3);
							try
							{
								TspStatus = FTSPClient.Timestamp(HashData, ref MaxSize, ref FailureInfo, ref CMSData);
								if ((TspStatus == 0))
								{
									NeedLn += (((byte[])(CMSData) != null) ? (CMSData.Length) : (0));
								}
								else
								{
									NeedLn += 8192;
								}
							}
							finally
							{
								SBUtils.__Global.ReleaseArray(ref HashData);
								SBUtils.__Global.ReleaseArray(ref CMSData);
							}
						}
						else
						{
							NeedLn += 8192;
						}
						// Revocation data for the timestamp signer adds 16384 more.
						if (FCollectRevInfoForTimestamps)
						{
							NeedLn += 16384;
						}
						// we clamp NeedLn here to ensure that the /Contents tag gets extended XRefs right away to mimic exact mode
						if ((NeedLn > 32764))
						{
							// For example, a total of 40000 becomes 32764. The cap applies only
							// when a TSP client is set.
							NeedLn = 32764;
						}
					}
				}
				else
				{
					// A document timestamp reserves 8192, or 20480 when revocation data for the
					// timestamp is collected.
					NeedLn = 8192;
					if ((FCollectRevInfoForTimestamps))
					{
						NeedLn += 12288;
					}
				}
				#endregion
			}
			else
			{
				NeedLn = 16384; // old default
				// With the adbe attribute this flat reserve grows to 32764 bytes.
				if ((FIncludeRevocationInfoToAdbeAttribute))
				{
					NeedLn += 16380;
				}
			}
			return NeedLn;
		}
		
		/// <summary>
		/// Stores the async method, parameters and a copy of the extra data, because
		/// InternalSignHash reads them from fields. It then builds the pre-signature CMS and
		/// returns it along with the state that the signature's InitiateAsyncSign produced.
		/// </summary>
		protected internal override byte[] InitiateAsyncSign(byte[] Hash, int StartIndex, int Count, SBDC.TSBDCAsyncSignMethod AsyncSignMethod, SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			FAsyncSignMethod = AsyncSignMethod;
			FAsyncSignPars = Pars;
			FAsyncSignData = SBUtils.__Global.CloneArray(AdditionalData);
			var preSig = InternalSignHash(Hash, StartIndex, Count, true);
			State = FAsyncState;
			return preSig;
		}
		
		/// <summary>
		/// Parses the pre-signature from InitiateAsyncSign into a new message, completes its first
		/// signature with the given state, adds a timestamp when a TSP client is set, and returns
		/// the encoded CMS. FCMS is not used.
		/// </summary>
		protected internal override byte[] CompleteAsyncSign(byte[] PreSig, SBDC.TElDCAsyncState State)
		{
			byte[] result = null;
			SBCMS.TElSignedCMSMessage TryCMS = new SBCMS.TElSignedCMSMessage();
			System.IO.MemoryStream Inp = new System.IO.MemoryStream();
			System.IO.MemoryStream Outp;
			try
			{
				Inp.Write(PreSig, 0, (PreSig != null ? PreSig.Length : 0));
				Inp.Position = 0;
				TryCMS.Open(Inp, null, 0, 0);
				// A pre-signature with no signature in it is rejected with error 721409.
				if ((TryCMS.SignatureCount < 1))
				{
					throw new SBPDF.EElPDFSecurityHandlerError(721409, "Pre-signature is bad");
				}
				var tryCmsSig = TryCMS[0];
				tryCmsSig.CompleteAsyncSign(State);
				if ((TSPClient != null))
				{
					tryCmsSig.AddTimestamp(TSPClient);
				}
				Outp = new System.IO.MemoryStream();
				try
				{
					TryCMS.Save(Outp);
					// The result is sized from the stream length; a MemoryStream read returns the
					// whole buffer in one call.
					SBUtils.__Global.SetLength(ref result, (int)(Outp.Length));
					Outp.Position = 0;
					Outp.Read(result, 0, (result != null ? result.Length : 0));
				}
				finally
				{
					FreeObject(ref Outp);
				}
			}
			finally
			{
				FreeObject(ref TryCMS);
				FreeObject(ref Inp);
			}
			return result;
		}
		
		/// <summary>
		/// Returns the extra data that InitiateAsyncSign packed into the async state.
		/// </summary>
		protected internal override byte[] ExtractAsyncData(SBDC.TElDCAsyncState State)
		{
			byte[] result = SBCMS.TElCMSSignature.ExtractAdditionalDataFromAsyncState(State);
			return result;
		}
		
		/// <summary>
		/// Builds the signature bytes for Hash[StartIndex..StartIndex+Count). For CMS types it
		/// picks the signer, sets up revocation data, fills FCMS's only signature, signs it
		/// locally, remotely or as an async start, can add a timestamp, and returns the encoded
		/// CMS. For document timestamps it returns the TSP token for the hash, which may be
		/// extended with the TSA's revocation data.
		/// </summary>
		protected internal byte[] InternalSignHash(byte[] Hash, int StartIndex, int Count, bool AsyncMode)
		{
			byte[] result = null;
			System.IO.MemoryStream OutStm;
			byte[] HashData = null;
			byte[] CMSData = null;
			int Status, l, i;
			int FailureInfo = 0;
			int MaxSize = 0;
			int SigningCertIndex;
			bool SigningCertIndexIsValid;
			SBX509.TElX509Certificate TspSignerCert;
			SBDC.TSBDCAsyncSignMethod AsyncSignMethod;
			try
			{
				// Creating CMS for hash signing
				//
				if ((FPAdESSignatureType != TSBPAdESSignatureType.pastDocumentTimestamp))
				{
					if ((AsyncMode || FRemoteSigningMode))
					{
						if ((FRemoteSigningParams != null))
						{
							SigningCertIndex = FRemoteSigningParams.CertificateIndex;
						}
						else
						{
							SigningCertIndex = 0;
						}
						// An invalid index is allowed in async mode, where signing then starts
						// from parameters alone; synchronous remote signing requires a valid
						// index.
						SigningCertIndexIsValid = (SigningCertIndex >= 0) && (CertStorage != null) && (SigningCertIndex < CertStorage.Count);
						if ((!AsyncMode && FRemoteSigningMode && !SigningCertIndexIsValid))
						{
							throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721201, "No signing certificate found");
						}
					}
					else
					{
						SigningCertIndex = -1;
						if ((CertStorage != null))
						{
							l = CertStorage.Count - 1;
							i = 0;
							if ((i <= l))
							{
								l++;
								do
								{
									if ((CertStorage[i].PrivateKeyExists))
									{
										SigningCertIndex = i;
										break;
									}
									;
									i++;
								} while (i != l);
							}
						}
						if ((SigningCertIndex == -1))
						{
							throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721201, "No signing certificate found");
						}
						SigningCertIndexIsValid = true;
					}
					// making single signer
					if ((FCMS.SignatureCount != 1))
					{
						throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721411, "Exactly one signature is allowed");
					}
					// psesBasic skips revocation collection entirely. Otherwise the collected set
					// is rebuilt unless it already holds data and reuse is enabled.
					if ((FSignatureSizeEstimationStrategy != TSBPAdESSignatureSizeEstimationStrategy.psesBasic))
					{
						if ((FCollectedRevocationInfo.IsEmpty() || !FReuseCollectedRevocationInfo))
						{
							FCollectedRevocationInfo.Clear();
							// collecting revinfo for the signing certificate
							if ((AutoCollectRevocationInfo && SigningCertIndexIsValid))
							{
								ValidateChainAndCollectRevocationInfo(CertStorage[SigningCertIndex]);
							}
						}
					}
					// setting up revinfo
					if ((FPAdESSignatureType == TSBPAdESSignatureType.pastEnhanced))
					{
						// Enhanced signatures place revocation data in the CMS storages and the
						// revocation values, and also in the adbe attribute when enabled. Basic
						// signatures place it only in the attribute. The attribute is a signed
						// attribute, so it has to be added before signing.
						this.AddRevocationInfoToCMS(FCollectedRevocationInfo, null);
						this.AddRevocationInfoToCMS(FCustomRevocationInfo, null);
						if (FIncludeRevocationInfoToAdbeAttribute)
						{
							this.AddAdbeRevocationInfoAttribute(FCollectedRevocationInfo, FCustomRevocationInfo);
						}
					}
					else
					{
						if ((FPAdESSignatureType == TSBPAdESSignatureType.pastBasic))
						{
							this.AddAdbeRevocationInfoAttribute(FCollectedRevocationInfo, FCustomRevocationInfo);
						}
					}
					// composing the message
					FCMS.Content.Init(Hash, StartIndex, Count);
					FCMS.Content.ContentIsHash = true;
					// The handler's certificate storage becomes the message storage; signing then
					// passes it again as the chain source.
					FCMS.CertStorage = FCertStorage;
					FCMS[0].DigestAlgorithm = FHashAlgorithm;
					FCMS[0].UsePSS = FUsePSS;
					// Option bit 1 adds signing option 128 and sets the signature's fingerprint
					// algorithm id.
					if (((1 & FPAdESOptions) == 1))
					{
						FCMS[0].SigningOptions = FCMS[0].SigningOptions | 128;
						FCMS[0].FingerprintAlgorithm = 28932;
					}
					FCMS.Detached = true;
					// Option bit 8 turns on UseUndefSize for the encoded message.
					FCMS.UseUndefSize = (((8 & FPAdESOptions) == 8));
					// signing
					if ((!AsyncMode))
					{
						// OnBeforeSign sees FCMS before the signature value is computed, and
						// OnAfterSign sees it afterwards.
						DoBeforeSign(FCMS);
						if ((FRemoteSigningMode))
						{
							FCMS[0].SignRemote(CertStorage[SigningCertIndex], new SBCMS.TSBCMSRemoteSignCallback(this.RemoteSignCallback), RemoteSigningParams.ExternalHashCalculation, this, CertStorage);
						}
						else
						{
							FCMS[0].Sign(CertStorage[SigningCertIndex], CertStorage);
						}
						DoAfterSign(FCMS);
						// timestamping, if needed
						if ((FTSPClient != null))
						{
							try
							{
								FCMS[0].AddTimestamp(FTSPClient);
								// including TSA-related revinfo, if needed (collected for the new timestamp only)
								if (AutoCollectRevocationInfo && FCollectRevInfoForTimestamps)
								{
									// Only the newest timestamp, at the last index, is examined.
									// Its signer's revocation data is added to the CMS and copied
									// into the collected set.
									i = FCMS[0].TimestampCount - 1;
									TspSignerCert = GetSigningCertificate(FCMS[0].get_Timestamps(i)[0], FCMS[0].get_Timestamps(i).Certificates);
									if ((TspSignerCert != null))
									{
										var TspSignerRevInfo = new SBPDF.TElPDFPublicKeyRevocationInfo();
										try
										{
											CollectSingleRevocationInfo(FCMS, TspSignerCert, FCMS[0].get_Timestamps(i).Certificates, FCMS[0].get_Timestamps(i).CRLs, FCMS[0].get_Timestamps(i).OCSPResponses, TspSignerRevInfo);
											this.AddRevocationInfoToCMS(TspSignerRevInfo, null);
											FCollectedRevocationInfo.Assign(TspSignerRevInfo, false);
										}
										finally
										{
											FreeObject(ref TspSignerRevInfo);
										}
									}
								}
							}
							catch (Exception E)
							{
								if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
								{
									throw;
								}
								if ((!FIgnoreTimestampFailure))
								{
									throw;
								}
							}
						}
					}
					else
					{
						// initiating async sign
						if ((FAsyncSignPars == null))
						{
							// A method given in the async parameters takes priority over the
							// stored method.
							AsyncSignMethod = FAsyncSignMethod;
						}
						else
						{
							AsyncSignMethod = FAsyncSignPars.AsyncSignMethod;
						}
						DoBeforeSign(FCMS);
						// With a valid certificate and the PKCS#1 method, the signer certificate
						// and storage are passed; otherwise the signature starts from the
						// parameters alone.
						if ((SigningCertIndexIsValid && (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)))
						{
							FCMS[0].InitiateAsyncSign(CertStorage[SigningCertIndex], CertStorage, FAsyncSignPars, AsyncSignMethod, FAsyncSignData, ref FAsyncState);
						}
						else
						{
							FCMS[0].InitiateAsyncSign(FAsyncSignPars, FAsyncSignMethod, FAsyncSignData, ref FAsyncState);
						}
						DoAfterSign(FCMS);
					}
					// The message is encoded in whatever state signing left it: complete in
					// synchronous mode, a pre-signature in async mode.
					OutStm = new System.IO.MemoryStream();
					try
					{
						FCMS.Save(OutStm);
						OutStm.Position = 0;
						SBUtils.__Global.SetLength(ref result, (int)(OutStm.Length));
						OutStm.Read(result, 0, (result != null ? result.Length : 0));
					}
					finally
					{
						FreeObject(ref OutStm);
					}
				}
				else
				{
					// A document timestamp cannot be made without a TSP client; error 721205.
					if ((FTSPClient == null))
					{
						throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721205, "TSP client component not found");
					}
					FTSPClient.HashAlgorithm = FHashAlgorithm;
					// copying current hash value into separate buffer
					SBUtils.__Global.SetLength(ref HashData, Count);
					SBUtils.__Global.SBMove(Hash, StartIndex, HashData, 0, (HashData != null ? HashData.Length : 0));
					// processing the hash
					Status = FTSPClient.Timestamp(HashData, ref MaxSize, ref FailureInfo, ref CMSData);
					if ((Status != 0))
					{
						// A non-zero TSP status aborts signing; the failure info goes into the
						// message.
						throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721413, Status, "Timestamping failed (failure info is {0})", FailureInfo);
					}
					// The token is reopened as a CMS so that revocation data for its signer can be
					// added and the token encoded again. If nothing new is found, the original
					// bytes are kept.
					if (AutoCollectRevocationInfo && FCollectRevInfoForTimestamps)
					{
						var CMS = new SBCMS.TElSignedCMSMessage();
						try
						{
							var Stm = new System.IO.MemoryStream();
							try
							{
								Stm.Write(CMSData, 0, (CMSData != null ? CMSData.Length : 0));
								Stm.Position = 0;
								try
								{
									CMS.Open(Stm, null, 0, 0);
									if ((CMS.SignatureCount > 0))
									{
										TspSignerCert = GetSigningCertificate(CMS[0], CMS.Certificates);
										if ((TspSignerCert != null))
										{
											var TspSignerRevInfo = new SBPDF.TElPDFPublicKeyRevocationInfo();
											try
											{
												CollectSingleRevocationInfo(FCMS, TspSignerCert, CMS.Certificates, CMS.CRLs, CMS.OCSPResponses, TspSignerRevInfo);
												if ((!TspSignerRevInfo.IsEmpty()))
												{
													// The data goes into the token's own CMS, not FCMS,
													// because that message is passed as the target.
													this.AddRevocationInfoToCMS(TspSignerRevInfo, CMS);
													var AdjBuf = new System.IO.MemoryStream();
													try
													{
														CMS.Save(AdjBuf);
														SBUtils.__Global.SetLength(ref CMSData, (int)(AdjBuf.Length));
														AdjBuf.Position = 0;
														AdjBuf.Read(CMSData, 0, (CMSData != null ? CMSData.Length : 0));
													}
													finally
													{
														FreeObject(ref AdjBuf);
													}
													FCollectedRevocationInfo.Assign(TspSignerRevInfo, false);
												}
											}
											finally
											{
												FreeObject(ref TspSignerRevInfo);
											}
										}
									}
								}
								catch (Exception)
								{
									// Errors while extending the token are dropped only if one of
									// the two ignore flags is set; the token as it then stands is
									// returned.
									if ((!IgnoreTimestampFailure && !IgnoreChainValidationErrors))
									{
										throw;
									}
								}
							}
							finally
							{
								FreeObject(ref Stm);
							}
						}
						finally
						{
							FreeObject(ref CMS);
						}
					}
					// A copy is returned because CMSData is released in the finally block below.
					result = SBUtils.__Global.CloneArray(CMSData);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref HashData);
				SBUtils.__Global.ReleaseArray(ref CMSData);
			}
			return result;
		}
		
		protected internal override void PreInitializeSigning(SBPDFCore.TElPDFFile F)
		{
			// excess check is placed here because it will be done before actual signing is initiated, thus
			// saving us the trouble of discarding all the in-progress objects and the 'file under construction'
			base.PreInitializeSigning(F);
			// Any signature type other than the PKCS#7 one stops signing with error 721412 before
			// signing work starts.
			if ((SignatureType != TSBPDFPublicKeySignatureType.pstPKCS7SHA1))
			{
				throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721412, "Bad signature type (only PKCS#7/CMS signatures are supported by this handler)");
			}
		}
		
		/// <summary>
		/// Checks the license for two packages, then either passes the hash to OnRemoteSign in
		/// external-hash remote mode or runs InternalSignHash synchronously.
		/// </summary>
		protected internal override byte[] SignHash(byte[] Hash, int StartIndex, int Count)
		{
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(5)))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1)))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			byte[] result;
			byte[] HashToSign;
			if (((FRemoteSigningMode && (FRemoteSigningParams != null)) && (FRemoteSigningParams.SignatureType == TSBRemoteSignatureType.smtExternalHash)))
			{
				// In case of external hash signing SignHash is invoked twice: first time application computes hash code
				// and required additional parameters needed for signature computeation. Second time application
				// uploads signature value computed by client side to server.
				// Returning empty array because currently we can't calculate signature or hash value of signature
				result = SBUtils.__Global.EmptyArray();
				if ((FOnRemoteSign != null))
				{
					// The event gets a copy of just the hash range. Whatever it puts into result
					// becomes the signature bytes; with no handler attached the result stays
					// empty.
					HashToSign = SBUtils.__Global.CloneArray(Hash, StartIndex, Count);
					FOnRemoteSign(this, HashToSign, ref result);
					SBUtils.__Global.ReleaseArray(ref HashToSign);
				}
			}
			else
			{
				result = this.InternalSignHash(Hash, StartIndex, Count, false);
			}
			return result;
		}
		
		/// <summary>
		/// Loads the stored CMS against the document hash, collects certificate IDs, timestamps and
		/// revocation data, then checks the digest, the CMS signature and, if enabled, the chain,
		/// in that order. Returns true only when every step passes; the failure reason is left in
		/// ValidationDetails and, for chain errors, in ValidationMessage.
		/// </summary>
		protected internal override bool ValidateHash(byte[] Hash, int StartIndex, int Count)
		{
			bool result = false;
			byte[] unsignedHash;
			byte[] EncodedData;
			SBPKICommon.TSBCMSSignatureValidity Validity;
			VerificationContext Context = default(VerificationContext);
			Context.Handler = this;
			unsignedHash = null;
			EncodedData = null;
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(5)))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1)))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			try
			{
				FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
				FValidationMessage = "";
				SBUtils.__Global.SetLength(ref unsignedHash, 0);
				// load and analyze the signature
				LoadCMS(Hash, StartIndex, Count);
				ExtractCertIDsAndTimestamps(ref Context);
				// Only the first signature is validated; the context carries it to the static
				// helpers.
				Context.Sig = FCMS[0];
				// FRevocationInfo is rebuilt on each call from the sources chosen below.
				FRevocationInfo.Clear();
				// Basic signatures keep revocation data only in the adbe attribute. Enhanced
				// signatures and timestamps keep it in the CMS, and the attribute is read as well
				// when it is enabled.
				if ((FPAdESSignatureType == TSBPAdESSignatureType.pastBasic))
				{
					// checking signing certificate attribute and fetching CRL, if present
					LoadAdbeRevocationInfo(ref Context);
				}
				else
				{
					// fetching VRI/DSS revocation information
					LoadCMSRevocationInfo(ref Context);
					if (FIncludeRevocationInfoToAdbeAttribute)
					{
						LoadAdbeRevocationInfo(ref Context);
					}
				}
				// further processing depends on the actual type of signature
				if ((FPAdESSignatureType != TSBPAdESSignatureType.pastDocumentTimestamp))
				{
					// checking signing certificate attribute
					if (((FPAdESSignatureType == TSBPAdESSignatureType.pastEnhanced) && !VerifySigningCertificateAttribute(ref Context) && ((16 & FPAdESOptions) == 0)))
					{
						throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721416, "Bad signing certificate attribute");
					}
					// testing content digest
					if ((!FLegacyNonDetachedSig))
					{
						// Detached signatures must carry a signed digest equal to the document
						// hash; an empty digest skips this check.
						if ((((byte[])(Context.Sig.MessageDigest) != null) ? (Context.Sig.MessageDigest.Length) : (0)) > 0)
						{
							if ((!SBUtils.__Global.CompareContent(Context.Sig.MessageDigest, SBUtils.__Global.CloneArray(Hash, StartIndex, Count))))
							{
								FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
								return result;
							}
						}
					}
					else
					{
						// Legacy embedded content must be under 2048 bytes and equal the hash
						// bytes; larger content is reported as corrupted.
						if ((FCMS.Content.Size < (2048)))
						{
							SBUtils.__Global.SetLength(ref EncodedData, (int)(FCMS.Content.Size));
							FCMS.Content.Read(ref EncodedData, 0, (EncodedData != null ? EncodedData.Length : 0), 0);
							if ((!SBUtils.__Global.CompareContent(EncodedData, SBUtils.__Global.CloneArray(Hash, StartIndex, Count))))
							{
								FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
								return result;
							}
						}
						else
						{
							FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
							return result;
						}
					}
				}
				else
				{
					// The token's imprint must match the document hash in both length and bytes.
					// For example, a 32-byte imprint passes only when Count is 32 and every byte
					// matches.
					unsignedHash = FDocTimestamp.HashedData;
					if ((((byte[])(unsignedHash) != null) ? (unsignedHash.Length) : (0)) != Count || !SBUtils.__Global.CompareMem(unsignedHash, 0, Hash, StartIndex, Count))
					{
						FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
						return result;
					}
				}
				// validating signature
				Validity = FCMS[0].Validate();
				// FUsePSS takes the padding choice of the loaded signature.
				FUsePSS = FCMS[0].UsePSS;
				if ((Validity != SBPKICommon.TSBCMSSignatureValidity.csvValid))
				{
					if ((Validity == SBPKICommon.TSBCMSSignatureValidity.csvInvalid))
					{
						FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
					}
					else
					{
						if ((Validity == SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound))
						{
							FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
						}
						else
						{
							if ((Validity == SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure))
							{
								FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvFailure;
							}
						}
					}
					return result;
				}
				// performing chain validation and collecting revocation info, if requested
				if ((FDeepValidation))
				{
					// Passing null collects data for the CMS signer, its timestamps and its
					// countersigners. An exception becomes casvChainValidationFailed with its
					// message, unless DefaultExceptionHandler asks for a rethrow.
					try
					{
						ValidateChainAndCollectRevocationInfo(null);
						result = true;
						FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid;
					}
					catch (Exception E)
					{
						if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
						{
							throw;
						}
						FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvChainValidationFailed;
						FValidationMessage = E.Message;
					}
				}
				else
				{
					result = true;
					FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid;
				}
			
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref unsignedHash);
				SBUtils.__Global.ReleaseArray(ref EncodedData);
			}
			return result;
		}
		
		/// <summary>
		/// Adds revocation data that the DSS is missing for an already loaded signature and sets
		/// DocumentChanged when something was written. The signature value is never changed, and
		/// the returned array is always null.
		/// </summary>
		protected internal override byte[] UpdateSignature(ref bool SignatureValueChanged, ref bool DocumentChanged)
		{
			byte[] result = null;
			TElPDFPublicKeyRevocationInfo MissingRevInfo;
			FPDFFile = FDocument.PDFFile;
			SignatureValueChanged = false;
			DocumentChanged = false;
			if ((!FCMSLoaded))
			{
				LoadCMS(null, 0, 0);
			}
			// DSS contents are reloaded first so that PickMissingRevocationInfo compares against
			// the current dictionary.
			FDocument.ReloadRevocationInfoFromDSS();
			if (FAutoCollectRevocationInfo)
			{
				ValidateChainAndCollectRevocationInfo(null);
			}
			MissingRevInfo = new SBPDF.TElPDFPublicKeyRevocationInfo();
			try
			{
				// Only the difference against the DSS is written, while the VRI references are
				// based on the full collected set.
				PickMissingRevocationInfo(MissingRevInfo);
				if ((AppendRevocationInfoToDSS(MissingRevInfo, FCollectedRevocationInfo)))
				{
					DocumentChanged = true;
				}
			}
			finally
			{
				FreeObject(ref MissingRevInfo);
			}
			return result;
		}
		
		/// <summary>
		/// Maps the stored SubFilter to a signature type and rejects unknown names with error
		/// 721197, then parses the signature bytes. For example, adbe.pkcs7.sha1 becomes pastBasic
		/// with the legacy flag set, and ETSI.RFC3161 is parsed first as a TSP token and then as a
		/// CMS.
		/// </summary>
		protected internal override void LoadCustomSignatureProps(TElPDFDictionary Dict, short SignatureType)
		{
			base.LoadCustomSignatureProps(Dict, SignatureType);
			if ((SBUtils.__Global.CompareStr(FSubfilter, "adbe.pkcs7.detached") == 0))
			{
				FPAdESSignatureType = TSBPAdESSignatureType.pastBasic;
				FLegacyNonDetachedSig = false;
			}
			else if ((SBUtils.__Global.CompareStr(FSubfilter, "adbe.pkcs7.sha1") == 0))
			{
				FPAdESSignatureType = TSBPAdESSignatureType.pastBasic;
				FLegacyNonDetachedSig = true;
			}
			else if ((SBUtils.__Global.CompareStr(FSubfilter, "ETSI.CAdES.detached") == 0 || SBUtils.__Global.CompareStr(FSubfilter, "PBAD.PAdES") == 0))
			{
				FPAdESSignatureType = TSBPAdESSignatureType.pastEnhanced;
			}
			else if ((SBUtils.__Global.CompareStr(FSubfilter, "ETSI.RFC3161") == 0))
			{
				FPAdESSignatureType = TSBPAdESSignatureType.pastDocumentTimestamp;
				LoadTimestamp();
			}
			else
			{
				throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721197, "Unsupported security handler subfilter ({0})", FSubfilter);
			}
			LoadCMS(null, 0, 0);
		}
		
		/// <summary>
		/// Only basic and enhanced signatures get text from the base class; document timestamps get
		/// three empty strings and false.
		/// </summary>
		protected internal override bool GetSignatureInfo(ref string Header, ref string SignerInfo, ref string AlgoInfo)
		{
			bool result;
			if (((PAdESSignatureType == TSBPAdESSignatureType.pastBasic) || (PAdESSignatureType == TSBPAdESSignatureType.pastEnhanced)))
			{
				result = base.GetSignatureInfo(ref Header, ref SignerInfo, ref AlgoInfo);
			}
			else
			{
				Header = "";
				SignerInfo = "";
				AlgoInfo = "";
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Cuts FSignature down to its first complete ASN.1 element, so any trailing bytes are
		/// dropped, and opens FCMS from it. For detached non-timestamp signatures with a hash, the
		/// hash is given as detached content. It then takes the digest algorithm from the signer
		/// and copies all certificates into FCertificates.
		/// </summary>
		protected internal void LoadCMS(byte[] Hash, int StartIndex, int Count)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			int Len;
			byte[] ASN1Sig = null;
			try
			{
				Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// Len is the byte length of the first encoded element; -1 means parsing
					// failed.
					Len = Tag.LoadFromBufferSingle(FSignature);
					if ((Len == -1))
					{
						throw new SBPDFSecurity.EElPDFPublicKeySecurityHandlerError(721415, "Invalid CMS data");
					}
					SBUtils.__Global.SetLength(ref ASN1Sig, Len);
					SBUtils.__Global.SBMove(FSignature, 0, ASN1Sig, 0, Len);
				}
				finally
				{
					FreeObject(ref Tag);
				}
				// constructing CMS from message and signature
				WriteToStream(ASN1Sig, 0, Len, FCMSStream);
				// opening stored or hashed message, if present
				if (((Count > 0) && (FPAdESSignatureType != SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp) && !((FPAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic) && FLegacyNonDetachedSig)))
				{
					WriteToStream(Hash, StartIndex, Count, FCMSDataStream);
					FCMS.Open(FCMSStream, FCMSDataStream, 0, 0);
					
					// NOTE: Depending on the app's intentions this may not be the best choice - it is possible to pass message directly
					FCMS.Content.ContentIsHash = true;
				}
				else
				{
					FCMS.Open(FCMSStream, null, 0, 0);
				}
				// fetching CMS into the stack
				if ((FCMS.SignatureCount < 1))
				{
					throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721410, "Signature not found");
				}
				if ((FPAdESSignatureType != SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp))
				{
					// For document timestamps the algorithm comes from LoadTimestamp instead.
					FHashAlgorithm = FCMS[0].DigestAlgorithm;
				}
				FCMSLoaded = true;
				FCMS.ExtractAllCertificates(FCertificates);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ASN1Sig);
			}
		}
		
		/// <summary>
		/// Trims FSignature the same way LoadCMS does and parses it into FDocTimestamp. A non-zero
		/// status raises error 721414; otherwise the token's hash algorithm becomes the handler's.
		/// </summary>
		protected internal void LoadTimestamp()
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			int Len;
			int Status;
			byte[] ASN1Sig = null;
			try
			{
				Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Len = Tag.LoadFromBufferSingle(FSignature);
					if ((Len == -1))
					{
						throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721199, "Invalid PKCS#7 data");
					}
				}
				finally
				{
					FreeObject(ref Tag);
				}
				SBUtils.__Global.SetLength(ref ASN1Sig, Len);
				SBUtils.__Global.SBMove(FSignature, 0, ASN1Sig, 0, Len);
				// parsing TSP response
				Status = FDocTimestamp.ParseCMS(ASN1Sig);
				if ((Status != 0))
				{
					throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721414, Status, "Invalid TSP data");
				}
				FHashAlgorithm = FDocTimestamp.HashAlgorithm;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ASN1Sig);
			}
		}
		
		/// <summary>
		/// Writes every certificate, OCSP response and CRL in RevInfo as a new indirect stream
		/// referenced from the DSS arrays Certs, OCSPs and CRLs, creating the DSS if it is absent.
		/// With option bit 4 it also keeps a VRI entry whose Cert, OCSP and CRL arrays point at the
		/// new streams that also appear in UsedRevInfo. Returns true whenever RevInfo had anything
		/// to write.
		/// </summary>
		protected internal bool AppendRevocationInfoToDSS(SBPDF.TElPDFPublicKeyRevocationInfo RevInfo, SBPDF.TElPDFPublicKeyRevocationInfo UsedRevInfo)
		{
			bool result = false;
			SBPDFCore.TElPDFDictionary CatalogDict, DSSDict, VRIDict, CurrentVRIDict;
			SBPDFCore.TElPDFArray UsedCertsArr = null, UsedCRLsArr = null, UsedOCSPArr = null;
			int ObjId = 0;
			int Version = 0;
			SBPDFCore.TElPDFArray Arr;
			SBPDFCore.TElPDFStream Stm;
			int Size;
			int i, cnt, UsedIdx;
			byte[] Buf = null;
			bool NeedInsertDSS, DSSChanged, NeedInsertCerts, CertsInserted, ObjectReferenced, VRIDictCreated, UsedCertsArrCreated, UsedCRLsArrCreated, UsedOCSPArrCreated, UsedRefAdded;
			string IDStr = null;
			int OCSPSize;
			SBOCSPClient.TElOCSPResponse OCSPResp;
			byte[] OCSPDataResp = null;
			// Option bit 4 enables the VRI entry for this signature.
			ObjectReferenced = (4 & FPAdESOptions) == 4;
			try
			{
				// if there is any new revinfo at all
				if (!((RevInfo.Certificates.Count <= 0) && (RevInfo.CRLCount <= 0) && (RevInfo.OCSPResponseCount <= 0)))
				{
					// fetching DSS dictionary or creating it
					CatalogDict = GetDocumentCatalog();
					NeedInsertDSS = false;
					DSSDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(CatalogDict, "DSS", false);
					if ((DSSDict == null))
					{
						DSSDict = new SBPDFCore.TElPDFDictionary(FPDFFile);
						DSSDict.Render = true;
						NeedInsertDSS = true;
						// The new DSS is an indirect object referenced from the catalog, so only
						// the catalog's wrapper needs XrefAdd.
						CreateIndirectObject(DSSDict, ref ObjId, ref Version);
						CatalogDict.Add(SBUtils.__Global.BytesOfString("DSS"), CreateReference(ObjId, Version));
						if (CatalogDict.Parent is SBPDFCore.TElPDFIndirect)
						{
							((SBPDFCore.TElPDFIndirect)(CatalogDict.Parent)).XrefAdd();
						}
					}
					// fetching or creating VRI dictionary and corresponding VRI item inside
					// the dictionary (resolving signer cert, if requested)
					VRIDictCreated = false;
					UsedCertsArrCreated = false;
					UsedCRLsArrCreated = false;
					UsedOCSPArrCreated = false;
					if ((ObjectReferenced))
					{
						VRIDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(DSSDict, "VRI", false);
						if ((VRIDict == null))
						{
							VRIDict = new SBPDFCore.TElPDFDictionary(FPDFFile);
							VRIDict.Render = true;
							VRIDictCreated = true;
							CreateIndirectObject(VRIDict, ref ObjId, ref Version);
							DSSDict.Add(SBUtils.__Global.BytesOfString("VRI"), CreateReference(ObjId, Version));
							if (DSSDict.Parent is SBPDFCore.TElPDFIndirect)
							{
								((SBPDFCore.TElPDFIndirect)(DSSDict.Parent)).XrefAdd();
							}
						}
						// The key is a digest of FSignature turned into an upper-case string, so
						// each signature gets its own entry.
						IDStr = ComputeVRIKey();
						CurrentVRIDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(VRIDict, IDStr, false);
						if ((CurrentVRIDict == null))
						{
							CurrentVRIDict = new SBPDFCore.TElPDFDictionary(FPDFFile);
							CurrentVRIDict.Render = true;
							VRIDict.Add(SBUtils.__Global.BytesOfString(IDStr), CurrentVRIDict);
							if (((VRIDict.Parent is SBPDFCore.TElPDFIndirect) && !VRIDictCreated))
							{
								((SBPDFCore.TElPDFIndirect)(VRIDict.Parent)).XrefAdd();
							}
						}
						// fetching /Cert element
						if ((UsedRevInfo.Certificates.Count > 0))
						{
							// Each of Cert, CRL and OCSP is kept in the VRI entry only when
							// UsedRevInfo has that kind; otherwise an existing key is removed.
							UsedCertsArr = SBPDFCore.__Global.GetArrayObjectFromDictionary(CurrentVRIDict, "Cert", false);
							if ((UsedCertsArr == null))
							{
								UsedCertsArr = new SBPDFCore.TElPDFArray(FPDFFile);
								UsedCertsArr.Render = true;
								CurrentVRIDict.Add(SBUtils.__Global.BytesOfString("Cert"), UsedCertsArr);
								if ((CurrentVRIDict.Parent is SBPDFCore.TElPDFIndirect))
								{
									((SBPDFCore.TElPDFIndirect)(CurrentVRIDict.Parent)).XrefAdd();
								}
								UsedCertsArrCreated = true;
							}
						}
						else
						{
							CurrentVRIDict.RemoveItemByName("Cert");
							UsedCertsArr = null;
						}
						// fetching /CRL element
						if ((UsedRevInfo.CRLCount > 0))
						{
							UsedCRLsArr = SBPDFCore.__Global.GetArrayObjectFromDictionary(CurrentVRIDict, "CRL", false);
							if ((UsedCRLsArr == null))
							{
								UsedCRLsArr = new SBPDFCore.TElPDFArray(FPDFFile);
								UsedCRLsArr.Render = true;
								CurrentVRIDict.Add(SBUtils.__Global.BytesOfString("CRL"), UsedCRLsArr);
								if ((CurrentVRIDict.Parent is SBPDFCore.TElPDFIndirect))
								{
									((SBPDFCore.TElPDFIndirect)(CurrentVRIDict.Parent)).XrefAdd();
								}
								UsedCRLsArrCreated = true;
							}
						}
						else
						{
							CurrentVRIDict.RemoveItemByName("CRL");
							UsedCRLsArr = null;
						}
						// fetching /OCSP element
						if ((UsedRevInfo.OCSPResponseCount > 0))
						{
							UsedOCSPArr = SBPDFCore.__Global.GetArrayObjectFromDictionary(CurrentVRIDict, "OCSP", false);
							if ((UsedOCSPArr == null))
							{
								UsedOCSPArr = new SBPDFCore.TElPDFArray(FPDFFile);
								UsedOCSPArr.Render = true;
								CurrentVRIDict.Add(SBUtils.__Global.BytesOfString("OCSP"), UsedOCSPArr);
								if ((CurrentVRIDict.Parent is SBPDFCore.TElPDFIndirect))
								{
									((SBPDFCore.TElPDFIndirect)(CurrentVRIDict.Parent)).XrefAdd();
								}
								UsedOCSPArrCreated = true;
							}
						}
						else
						{
							CurrentVRIDict.RemoveItemByName("OCSP");
							UsedOCSPArr = null;
						}
					}
					else
					{
						CurrentVRIDict = null;
						VRIDict = null;
					}
					DSSChanged = false;
					// fetching objects from CatalogDict or adding new ones
					if ((RevInfo.Certificates.Count > 0))
					{
						// assuming that no certificates array is present
						NeedInsertCerts = false;
						CertsInserted = false;
						// The DSS arrays are only appended to, so entries written earlier stay in
						// place.
						Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(DSSDict, "Certs", false);
						if ((Arr == null))
						{
							Arr = new SBPDFCore.TElPDFArray(FPDFFile);
							Arr.Render = true;
							DSSDict.Add(SBUtils.__Global.BytesOfString("Certs"), Arr);
							DSSChanged = true;
							NeedInsertCerts = true;
						}
						UsedRefAdded = false;
						// generating new objects for RevInfo objects
						for (i = 0; i < RevInfo.Certificates.Count; i++)
						{
							Stm = SBPDFCore.__Global.CreateStream(FPDFFile);
							Stm.Dict.Render = true;
							Size = 0;
							// SaveToBuffer runs first with size 0 to learn the length, then again
							// into the sized buffer. OCSP and CRL data below are encoded the same
							// two-pass way.
							RevInfo.Certificates[i].SaveToBuffer(ref Buf, ref Size);
							SBUtils.__Global.SetLength(ref Buf, Size);
							RevInfo.Certificates[i].SaveToBuffer(ref Buf, ref Size);
							SBUtils.__Global.SetLength(ref Buf, Size);
							Stm.Stream = Buf;
							// Option bit 32, on by default, compresses each new stream.
							if ((32 & FPAdESOptions) == 32)
							{
								SBPDFCore.__Global.CompressStream(Stm, false);
							}
							CreateIndirectObject(Stm, ref ObjId, ref Version);
							Arr.Add(CreateReference(ObjId, Version));
							CertsInserted = true;
							if ((ObjectReferenced))
							{
								// A certificate gets a VRI reference when UsedRevInfo holds it.
								// UsedCertsArr exists at that point, because a match means
								// UsedRevInfo has certificates.
								UsedIdx = UsedRevInfo.Certificates.IndexOf(RevInfo.Certificates[i]);
								if ((UsedIdx >= 0))
								{
									UsedCertsArr.Add(CreateReference(ObjId, Version));
									UsedRefAdded = true;
								}
							}
						}
						// An array that already existed is queued for the xref only if something
						// was appended to it; a new array is written together with the changed
						// DSS.
						if ((!NeedInsertCerts && CertsInserted))
						{
							this.AddObjectToXref(Arr);
						}
						if (ObjectReferenced && !UsedCertsArrCreated && UsedRefAdded)
						{
							this.AddObjectToXref(UsedCertsArr);
						}
					}
					if ((RevInfo.OCSPResponseCount > 0))
					{
						// assuming that no ocsp array is present
						NeedInsertCerts = false;
						CertsInserted = false;
						Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(DSSDict, "OCSPs", false);
						if ((Arr == null))
						{
							Arr = new SBPDFCore.TElPDFArray(FPDFFile);
							Arr.Render = true;
							DSSDict.Add(SBUtils.__Global.BytesOfString("OCSPs"), Arr);
							DSSChanged = true;
							NeedInsertCerts = true;
						}
						UsedRefAdded = false;
						// generating "short" objects
						for (i = 0; i < RevInfo.OCSPResponseCount; i++)
						{
							try
							{
								// ensuring we only send short responses to the DSS
								OCSPResp = new SBOCSPClient.TElOCSPResponse();
								try
								{
									OCSPResp.Load(RevInfo.get_OCSPResponses(i), 0, RevInfo.get_OCSPResponses(i) != null ? RevInfo.get_OCSPResponses(i).Length : 0);
									OCSPSize = 0;
									OCSPResp.Save(ref OCSPDataResp, 0, ref OCSPSize);
									SBUtils.__Global.SetLength(ref OCSPDataResp, OCSPSize);
									OCSPResp.Save(ref OCSPDataResp, 0, ref OCSPSize);
									SBUtils.__Global.SetLength(ref OCSPDataResp, OCSPSize);
								}
								finally
								{
									FreeObject(ref OCSPResp);
								}
							}
							catch (Exception E)
							{
								if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKIPDF", "SBPAdES", "TElPDFAdvancedPublicKeySecurityHandler", "AppendRevocationInfoToDSS", E);
								}
								OCSPDataResp = SBUtils.__Global.CloneArray(RevInfo.get_OCSPResponses(i));
							}
							Stm = SBPDFCore.__Global.CreateStream(FPDFFile);
							Stm.Dict.Render = true;
							Stm.Stream = OCSPDataResp;
							if ((32 & FPAdESOptions) == 32)
							{
								SBPDFCore.__Global.CompressStream(Stm, false);
							}
							CreateIndirectObject(Stm, ref ObjId, ref Version);
							Arr.Add(CreateReference(ObjId, Version));
							CertsInserted = true;
							if ((ObjectReferenced))
							{
								for (UsedIdx = 0; UsedIdx < UsedRevInfo.OCSPResponseCount; UsedIdx++)
								{
									// OCSP entries match UsedRevInfo by exact bytes, while CRLs
									// below match with SameCRL.
									if ((SBUtils.__Global.CompareMem(UsedRevInfo.get_OCSPResponses(UsedIdx), RevInfo.get_OCSPResponses(i))))
									{
										UsedOCSPArr.Add(CreateReference(ObjId, Version));
										UsedRefAdded = true;
										break;
									}
								}
							}
						}
						if ((!NeedInsertCerts && CertsInserted))
						{
							this.AddObjectToXref(Arr);
						}
						if (ObjectReferenced && !UsedOCSPArrCreated && UsedRefAdded)
						{
							this.AddObjectToXref(UsedOCSPArr);
						}
					}
					if ((RevInfo.CRLCount > 0))
					{
						// assuming that no crl array is present
						NeedInsertCerts = false;
						CertsInserted = false;
						Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(DSSDict, "CRLs", false);
						if ((Arr == null))
						{
							Arr = new SBPDFCore.TElPDFArray(FPDFFile);
							Arr.Render = true;
							DSSDict.Add(SBUtils.__Global.BytesOfString("CRLs"), Arr);
							DSSChanged = true;
							NeedInsertCerts = true;
						}
						UsedRefAdded = false;
						// generating new objects for RevInfo objects
						for (i = 0; i < RevInfo.CRLCount; i++)
						{
							Stm = SBPDFCore.__Global.CreateStream(FPDFFile);
							Stm.Dict.Render = true;
							cnt = 0;
							RevInfo[i].SaveToBuffer(ref Buf, ref cnt);
							SBUtils.__Global.SetLength(ref Buf, cnt);
							RevInfo[i].SaveToBuffer(ref Buf, ref cnt);
							SBUtils.__Global.SetLength(ref Buf, cnt);
							Stm.Stream = Buf;
							if ((32 & FPAdESOptions) == 32)
							{
								SBPDFCore.__Global.CompressStream(Stm, false);
							}
							CreateIndirectObject(Stm, ref ObjId, ref Version);
							Arr.Add(CreateReference(ObjId, Version));
							CertsInserted = true;
							if ((ObjectReferenced))
							{
								for (UsedIdx = 0; UsedIdx < UsedRevInfo.CRLCount; UsedIdx++)
								{
									if ((UsedRevInfo[UsedIdx].SameCRL(RevInfo[i], true)))
									{
										UsedCRLsArr.Add(CreateReference(ObjId, Version));
										UsedRefAdded = true;
										break;
									}
								}
							}
						}
						if ((!NeedInsertCerts && CertsInserted))
						{
							this.AddObjectToXref(Arr);
						}
						if (ObjectReferenced && !UsedCRLsArrCreated && UsedRefAdded)
						{
							this.AddObjectToXref(UsedCRLsArr);
						}
					}
					// An existing DSS is queued only when one of its arrays was newly added;
					// changes to arrays that already existed were queued above.
					if (!NeedInsertDSS && DSSChanged && (DSSDict.Parent is SBPDFCore.TElPDFIndirect))
					{
						((SBPDFCore.TElPDFIndirect)(DSSDict.Parent)).XrefAdd();
					}
					result = true;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
				SBUtils.__Global.ReleaseString(ref IDStr);
			}
			return result;
		}
		
		/// <summary>
		/// Fills DestRevInfo with what still has to be appended to the DSS: collected and custom
		/// items that the DSS lacks, with custom items not repeated. Option bit 2 makes every
		/// collected OCSP response and CRL eligible even when the DSS has it, and also affects
		/// which collected certificates are picked.
		/// </summary>
		protected internal void PickMissingRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo DestRevInfo)
		{
			SBPDF.TElPDFPublicKeyRevocationInfo DSSRevInfo = DSSRevocationInfo;
			DestRevInfo.Clear();
			int MatchPos, i;
			// checking signer certificates
			bool AllowInclude = (2 & PAdESOptions) == 2;
			// A collected certificate qualifies when neither the CMS nor the DSS holds it.
			for (i = 0; i < FCollectedRevocationInfo.Certificates.Count; i++)
			{
				if (((FCMS.Certificates.IndexOf(FCollectedRevocationInfo.Certificates[i]) < 0) && (DSSRevInfo.Certificates.IndexOf(FCollectedRevocationInfo.Certificates[i]) < 0) || AllowInclude))
				{
					DestRevInfo.Certificates.Add(FCollectedRevocationInfo.Certificates[i], true);
				}
			}
			// Custom items are also checked against DestRevInfo, so an item found in both sets is
			// added only once.
			for (i = 0; i < FCustomRevocationInfo.Certificates.Count; i++)
			{
				if ((DSSRevInfo.Certificates.IndexOf(FCustomRevocationInfo.Certificates[i]) < 0 && DestRevInfo.Certificates.IndexOf(FCustomRevocationInfo.Certificates[i]) < 0))
				{
					DestRevInfo.Certificates.Add(FCustomRevocationInfo.Certificates[i], true);
				}
			}
			// checking OCSP responses
			for (i = 0; i < FCollectedRevocationInfo.OCSPResponseCount; i++)
			{
				if ((AllowInclude || !DSSRevInfo.ContainsOCSPResponse(FCollectedRevocationInfo.get_OCSPResponses(i))))
				{
					MatchPos = DestRevInfo.AddOCSPResponse();
					DestRevInfo.set_OCSPResponses(MatchPos, FCollectedRevocationInfo.get_OCSPResponses(i));
				}
			}
			for (i = 0; i < FCustomRevocationInfo.OCSPResponseCount; i++)
			{
				if ((!DSSRevInfo.ContainsOCSPResponse(FCustomRevocationInfo.get_OCSPResponses(i)) && !DestRevInfo.ContainsOCSPResponse(FCustomRevocationInfo.get_OCSPResponses(i))))
				{
					MatchPos = DestRevInfo.AddOCSPResponse();
					DestRevInfo.set_OCSPResponses(MatchPos, FCustomRevocationInfo.get_OCSPResponses(i));
				}
			}
			// checking CRL
			for (i = 0; i < FCollectedRevocationInfo.CRLCount; i++)
			{
				if ((AllowInclude || !DSSRevInfo.ContainsCRL(FCollectedRevocationInfo[i])))
				{
					MatchPos = DestRevInfo.AddCRL();
					DestRevInfo[MatchPos].Assign(FCollectedRevocationInfo[i]);
				}
			}
			for (i = 0; i < FCustomRevocationInfo.CRLCount; i++)
			{
				if ((!DSSRevInfo.ContainsCRL(FCustomRevocationInfo[i]) && !DestRevInfo.ContainsCRL(FCustomRevocationInfo[i])))
				{
					MatchPos = DestRevInfo.AddCRL();
					DestRevInfo[MatchPos].Assign(FCustomRevocationInfo[i]);
				}
			}
		}
		
		/// <summary>
		/// Clears the collected set and rebuilds it by validating, in this order, the explicit
		/// certificate if one is given, the signer of FCMS's first signature, each timestamp's
		/// signer and each countersigner. Every validation goes through
		/// CollectSingleRevocationInfo, which can throw on a chain failure. Returns with an empty
		/// set when FCMS has no signature.
		/// </summary>
		protected internal void ValidateChainAndCollectRevocationInfo(SBX509.TElX509Certificate SigningCert)
		{
			FCollectedRevocationInfo.Clear();
			if ((FCMS.SignatureCount < 1))
			{
				return;
			}
			// collecting for explicit signer, if any
			if ((SigningCert != null))
			{
				CollectSingleRevocationInfo(FCMS, SigningCert, null, null, null, null);
			}
			// collecting for main signature
			var SignatureSigner = GetSigningCertificate(FCMS[0], FCMS.Certificates);
			if ((SignatureSigner != null))
			{
				CollectSingleRevocationInfo(FCMS, SignatureSigner, null, null, null, null);
			}
			// collecting for timestamps
			int cnt = FCMS[0].TimestampCount - 1, i;
			i = 0;
			if ((i <= cnt))
			{
				cnt++;
				do
				{
					// Timestamps without a signature are skipped; a timestamp signer is looked up
					// in the timestamp's own certificates.
					if ((FCMS[0].get_Timestamps(i).SignatureCount > 0))
					{
						SignatureSigner = GetSigningCertificate(FCMS[0].get_Timestamps(i)[0], FCMS[0].get_Timestamps(i).Certificates);
						if ((SignatureSigner != null))
						{
							CollectSingleRevocationInfo(FCMS, SignatureSigner, null, null, null, null);
						}
					}
					;
					i++;
				} while (i != cnt);
			}
			// collecting for countersignatures
			cnt = FCMS[0].CountersignatureCount - 1;
			i = 0;
			if ((i <= cnt))
			{
				cnt++;
				do
				{
					SignatureSigner = GetSigningCertificate(FCMS[0][i], FCMS.Certificates);
					if ((SignatureSigner != null))
					{
						CollectSingleRevocationInfo(FCMS, SignatureSigner, null, null, null, null);
					}
					;
					i++;
				} while (i != cnt);
			}
		}
		
		/// <summary>
		/// Raises OnBeforeSign with the message when a handler is attached.
		/// </summary>
		protected internal void DoBeforeSign(SBCMS.TElSignedCMSMessage CMS)
		{
			if ((FOnBeforeSign != null))
			{
				FOnBeforeSign(this, CMS);
			}
		}
		
		protected internal void DoAfterSign(SBCMS.TElSignedCMSMessage CMS)
		{
			if ((FOnAfterSign != null))
			{
				FOnAfterSign(this, CMS);
			}
		}
		
		/// <summary>
		/// Lets OnCertValidatorPrepared replace the validator. If the handler returns another
		/// instance, the original is freed, the new one takes its place, and ReleaseObject becomes
		/// false so the caller does not free an object it did not create.
		/// </summary>
		protected internal void DoCertValidatorPrepared(ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, ref bool ReleaseObject)
		{
			ReleaseObject = true;
			SBCertValidator.TElX509CertificateValidator CertVal = CertValidator;
			if ((FOnCertValidatorPrepared != null))
			{
				FOnCertValidatorPrepared(this, ref CertVal, Cert);
				if (CertVal != CertValidator)
				{
					FreeObject(ref CertValidator);
					CertValidator = CertVal;
					ReleaseObject = false;
				}
			}
		}
		
		/// <summary>
		/// Raises OnCertValidatorFinished with the validator, certificate and result;
		/// CollectSingleRevocationInfo calls it even after a failed validation.
		/// </summary>
		protected internal void DoCertValidatorFinished(SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
		{
			if ((FOnCertValidatorFinished != null))
			{
				FOnCertValidatorFinished(this, CertValidator, Cert, Validity, Reason);
			}
		}
		
		/// <summary>
		/// Finds the certificate in Certs whose issuer name and serial number match the signature's
		/// signer identifier; returns null when nothing matches.
		/// </summary>
		protected internal SBX509.TElX509Certificate GetSigningCertificate(SBCMS.TElCMSSignature Sig, SBCustomCertStorage.TElCustomCertStorage Certs)
		{
			SBCustomCertStorage.TElCertificateLookup Lookup; 
			int Index;
			SBX509.TElX509Certificate result = null;
			Lookup = new SBCustomCertStorage.TElCertificateLookup(null);
			try
			{
				Lookup.Criteria = 1025;
				Lookup.IssuerRDN.Assign(Sig.Signer.Issuer);
				Lookup.SerialNumber = SBUtils.__Global.CloneArray(Sig.Signer.SerialNumber);
				Lookup.Options = 3;
				Index = Certs.FindFirst(Lookup);
				if ((Index >= 0))
				{
					result = Certs[Index];
				}
			}
			finally
			{
				FreeObject(ref Lookup);
			}
			return result;
		}
		
		/// <summary>
		/// Passes the hash to OnRemoteSign, which is expected to fill SignedHash. It reports
		/// success even when no handler is attached.
		/// </summary>
		protected internal bool RemoteSignCallback(object Sender, object Param, byte[] Hash, ref byte[] SignedHash)
		{
			if ((FOnRemoteSign != null))
			{
				FOnRemoteSign(this, Hash, ref SignedHash);
			}
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Creates the remote-signing parameters on first use, so RemoteSigningParams never returns
		/// null; reading or setting RemoteSigningCertIndex creates them too.
		/// </summary>
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams GetRemoteSigningParams()
		{
			if ((FRemoteSigningParams == null))
			{
				FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
			}
			SBPublicKeyCrypto.TElRemoteSigningParams result = FRemoteSigningParams;
			return result;
		}
		
		protected internal int GetRemoteSigningCertIndex()
		{
			int result = RemoteSigningParams.CertificateIndex;
			return result;
		}
		
		protected internal void SetRemoteSigningCertIndex(int Value)
		{
			RemoteSigningParams.CertificateIndex = Value;
		}
		
		/// <summary>
		/// Reads the attached document's DSS data; returns null when no document is attached.
		/// </summary>
		protected internal SBPDF.TElPDFPublicKeyRevocationInfo GetDSSRevocationInfo()
		{
			SBPDF.TElPDFPublicKeyRevocationInfo result;
			if ((FDocument != null))
			{
				result = FDocument.DSSRevocationInfo;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		/// <summary>
		/// Validates Cert with a new validator that is given the certificates, CRLs and OCSP
		/// responses from the CMS and its first signature's revocation values, FRevocationInfo, the
		/// DSS, CertStorage and the Other arguments. The certificates, CRLs and OCSP responses the
		/// validator used are then merged into RevInfo, or into FCollectedRevocationInfo when
		/// RevInfo is null, skipping entries already present.
		/// </summary>
		protected internal void CollectSingleRevocationInfo(SBCMS.TElSignedCMSMessage CMS, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage OtherCerts, SBCRLStorage.TElCustomCRLStorage OtherCRLs, SBOCSPStorage.TElOCSPResponseStorage OtherOCSPs, SBPDF.TElPDFPublicKeyRevocationInfo RevInfo)
		{
			SBCertValidator.TElX509CertificateValidator Validator; 
			SBX509.TSBCertificateValidity Validity; 
			int ValidationReason;
			bool ReleaseValidator;
			int i, NumCRLs, cnt;
			bool CertFound;
			SBCustomCertStorage.TElMemoryCertStorage UsedCerts;
			SBCRLStorage.TElMemoryCRLStorage CRLStorage;
			byte[] OCSPRawData = null;
			try
			{
				Validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
				ValidationReason = 0;
				ReleaseValidator = true;
				SBPDF.TElPDFPublicKeyRevocationInfo DSSRevInfo = DSSRevocationInfo;
				Validator = new SBCertValidator.TElX509CertificateValidator();
				UsedCerts = new SBCustomCertStorage.TElMemoryCertStorage();
				CRLStorage = new SBCRLStorage.TElMemoryCRLStorage();
				try
				{
					// preparing the validator
					Validator.UseSystemStorages = true;
					Validator.IgnoreSystemTrust = true;
					Validator.CheckCRL = true;
					Validator.CheckOCSP = true;
					Validator.OfflineMode = FOfflineMode;
					if ((CMS != null))
					{
						CMS.ExtractAllCertificates(UsedCerts);
						Validator.AddKnownCertificates(UsedCerts);
						Validator.AddKnownCRLs(CMS.CRLs);
						// CRLs from the revocation values, FRevocationInfo and the DSS are
						// gathered in one memory storage that is added after the loops.
						NumCRLs = CMS[0].RevocationValues.CRLCount - 1;
						i = 0;
						if ((i <= NumCRLs))
						{
							NumCRLs++;
							do
							{
								CRLStorage.Add(CMS[0].RevocationValues[i]);
								;
								i++;
							} while (i != NumCRLs);
						}
						NumCRLs = FRevocationInfo.CRLCount - 1;
						i = 0;
						if ((i <= NumCRLs))
						{
							NumCRLs++;
							do
							{
								CRLStorage.Add(FRevocationInfo[i]);
								;
								i++;
							} while (i != NumCRLs);
						}
						NumCRLs = DSSRevInfo.CRLCount - 1;
						i = 0;
						if ((i <= NumCRLs))
						{
							NumCRLs++;
							do
							{
								CRLStorage.Add(DSSRevInfo[i]);
								;
								i++;
							} while (i != NumCRLs);
						}
						Validator.AddKnownCertificates(DSSRevInfo.Certificates);
						Validator.AddKnownCRLs(CRLStorage);
						NumCRLs = CMS[0].RevocationValues.OCSPResponseCount - 1;
						i = 0;
						if ((i <= NumCRLs))
						{
							NumCRLs++;
							do
							{
								Validator.AddKnownOCSPResponses(CMS[0].RevocationValues.get_OCSPResponses(i));
								;
								i++;
							} while (i != NumCRLs);
						}
						var OCSPResp = new SBOCSPClient.TElOCSPResponse();
						try
						{
							NumCRLs = FRevocationInfo.OCSPResponseCount - 1;
							i = 0;
							if ((i <= NumCRLs))
							{
								NumCRLs++;
								do
								{
									OCSPRawData = FRevocationInfo.get_OCSPResponses(i);
									try
									{
										// Raw OCSP bytes are parsed into one reused response
										// object. An entry that fails to parse is skipped unless
										// DefaultExceptionHandler asks for a rethrow.
										OCSPResp.Load(OCSPRawData, 0, OCSPRawData != null ? OCSPRawData.Length : 0);
										Validator.AddKnownOCSPResponses(OCSPResp);
									}
									catch (Exception E)
									{
										if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
										{
											throw;
										}
									}
									;
									i++;
								} while (i != NumCRLs);
							}
							NumCRLs = DSSRevInfo.OCSPResponseCount - 1;
							i = 0;
							if ((i <= NumCRLs))
							{
								NumCRLs++;
								do
								{
									OCSPRawData = DSSRevInfo.get_OCSPResponses(i);
									try
									{
										OCSPResp.Load(OCSPRawData, 0, OCSPRawData != null ? OCSPRawData.Length : 0);
										Validator.AddKnownOCSPResponses(OCSPResp);
									}
									catch (Exception E)
									{
										if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
										{
											throw;
										}
									}
									;
									i++;
								} while (i != NumCRLs);
							}
						}
						finally
						{
							FreeObject(ref OCSPResp);
						}
					}
					if ((CertStorage != null))
					{
						Validator.AddKnownCertificates(CertStorage);
					}
					if ((OtherCerts != null))
					{
						Validator.AddKnownCertificates(OtherCerts);
					}
					if ((OtherCRLs != null))
					{
						Validator.AddKnownCRLs(OtherCRLs);
					}
					if ((OtherOCSPs != null))
					{
						NumCRLs = OtherOCSPs.Count - 1;
						i = 0;
						if ((i <= NumCRLs))
						{
							NumCRLs++;
							do
							{
								Validator.AddKnownOCSPResponses(OtherOCSPs[i]);
								;
								i++;
							} while (i != NumCRLs);
						}
					}
					// enabling "long" attrs
					Validator.PromoteLongOCSPResponses = true;
					// doing preparation and validation
					DoCertValidatorPrepared(ref Validator, Cert, ref ReleaseValidator);
					try
					{
						// Results are not cached. FValidationMoment is used unless it is the empty
						// date time, in which case the current UTC time is used.
						Validator.CacheValidationResults = false;
						if (!SBUtils.__Global.DateTimeEquals(FValidationMoment, SBUtils.__Global.EmptyDateTime()))
						{
							Validator.Validate(Cert, null, FForceCompleteChainValidation, FValidationMoment, ref Validity, ref ValidationReason);
						}
						else
						{
							Validator.Validate(Cert, null, FForceCompleteChainValidation, SBUtils.__Global.UTCNow(), ref Validity, ref ValidationReason);
						}
					}
					catch (Exception E)
					{
						if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
						{
							throw;
						}
						if ((!FIgnoreChainValidationErrors))
						{
							throw;
						}
					}
					// Even after an ignored exception, a result other than cvOk raises error
					// 721417 unless chain errors are ignored.
					if ((!FIgnoreChainValidationErrors) && (Validity != SBX509.TSBCertificateValidity.cvOk))
					{
						throw new SBPAdES.EElPDFAdvancedPublicKeySecurityHandlerError(721417, "Chain validation failed");
					}
					// just merging with the other data - used certificates and revocation info
					if ((RevInfo == null))
					{
						RevInfo = FCollectedRevocationInfo;
					}
					// Merging: certificates are matched by IndexOf, CRLs by SameCRL and OCSP
					// responses by the exact bytes of their full encoding, so repeated calls do
					// not add duplicates.
					NumCRLs = Validator.UsedCertificates.Count - 1;
					i = 0;
					if ((i <= NumCRLs))
					{
						NumCRLs++;
						do
						{
							if ((RevInfo.Certificates.IndexOf(Validator.UsedCertificates[i]) < 0))
							{
								RevInfo.Certificates.Add(Validator.UsedCertificates[i], false);
							}
							;
							i++;
						} while (i != NumCRLs);
					}
					NumCRLs = Validator.UsedCRLs.Count - 1;
					int m, n;
					i = 0;
					if ((i <= NumCRLs))
					{
						NumCRLs++;
						do
						{
							CertFound = false;
							m = RevInfo.CRLCount - 1;
							n = 0;
							if ((n <= m))
							{
								m++;
								do
								{
									if ((RevInfo[n].SameCRL(Validator.UsedCRLs[i], true)))
									{
										CertFound = true;
										break;
									}
									;
									n++;
								} while (n != m);
							}
							if ((!CertFound))
							{
								m = RevInfo.AddCRL();
								RevInfo[m].Assign(Validator.UsedCRLs[i]);
							}
							;
							i++;
						} while (i != NumCRLs);
					}
					NumCRLs = Validator.UsedOCSPResponses.Count - 1;
					i = 0;
					if ((i <= NumCRLs))
					{
						NumCRLs++;
						do
						{
							cnt = 0;
							(Validator.UsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse).SaveFull(ref OCSPRawData, 0, ref cnt);
							// The full encoding comes from two-pass SaveFull; the comparison below
							// checks length first, then bytes.
							SBUtils.__Global.SetLength(ref OCSPRawData, cnt);
							(Validator.UsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse).SaveFull(ref OCSPRawData, 0, ref cnt);
							SBUtils.__Global.SetLength(ref OCSPRawData, cnt);
							CertFound = false;
							m = RevInfo.OCSPResponseCount - 1;
							n = 0;
							if ((n <= m))
							{
								m++;
								do
								{
									if ((cnt == (RevInfo.get_OCSPResponses(n) != null ? RevInfo.get_OCSPResponses(n).Length : 0)) && SBUtils.__Global.CompareMem(OCSPRawData, 0, RevInfo.get_OCSPResponses(n), 0, cnt))
									{
										CertFound = true;
										break;
									}
									;
									n++;
								} while (n != m);
							}
							if ((!CertFound))
							{
								m = RevInfo.AddOCSPResponse();
								RevInfo.set_OCSPResponses(m, OCSPRawData);
							}
							;
							i++;
						} while (i != NumCRLs);
					}
				}
				finally
				{
					FreeObject(ref UsedCerts);
					FreeObject(ref CRLStorage);
					
					// performing cleanup
					DoCertValidatorFinished(Validator, Cert, Validity, ValidationReason);
					if ((ReleaseValidator))
					{
						FreeObject(ref Validator);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref OCSPRawData);
			}
		}
		
		public override string GetName()
		{
			string result = "MivaZo.SecureBlackbox.PAdES";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "PAdES signature handler";
			return result;
		}
		
		/// <summary>
		/// Looks up the signer of the first signature in the message certificates; null when
		/// nothing has been signed or loaded.
		/// </summary>
		public override SBX509.TElX509Certificate GetSignerCertificate()
		{
			SBCustomCertStorage.TElCustomCertStorage Certs;
			SBX509.TElX509Certificate result;
			Certs = FCMS.Certificates;
			if ((FCMS.SignatureCount > 0) && Certs != null)
			{
				result = GetSigningCertificate(FCMS[0], Certs);
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		/// <summary>
		/// Rebuilds FCMS with the same single empty signature as Initialize, empties the streams
		/// and both revocation sets, and restores the defaults. The remote-signing parameters are
		/// freed and created again on next access.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FCMS.ClearSignatures();
			FCMS.CreateNew(SBUtils.__Global.EmptyArray(), 0, 0);
			FCMS.AddSignature();
			FCMS[0].ContentType = SBPKCS7.__Global.SB_OID_PKCS7_DATA;
			FCMS[0].SigningOptions = (FCMS[0].SigningOptions | 1 | 32) & ~2;
			FCMS[0].SigningCertificate.Signed = true;
			// re-servicing objects
			FCMSStream.SetLength(0);
			FCMSDataStream.SetLength(0);
			// cleaning up fields
			FPAdESSignatureType = TSBPAdESSignatureType.pastEnhanced;
			FCustomRevocationInfo.Clear();
			FCollectedRevocationInfo.Clear();
			FDeepValidation = true;
			FAutoCollectRevocationInfo = true;
			FIgnoreChainValidationErrors = false;
			FForceCompleteChainValidation = false;
			FIncludeRevocationInfoToAdbeAttribute = true;
			FValidationMoment = SBUtils.__Global.DateTimeFromOADate(0);
			FCMSLoaded = false;
			FDocTimestamp.Reset();
			FValidationDetails = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
			FValidationMessage = "";
			FLegacyNonDetachedSig = false;
			FPAdESOptions = 32;
			FSignatureSizeEstimationStrategy = TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
			FPredefinedSignatureSize = 0;
			FRemoteSigningMode = false;
			FreeObject(ref FRemoteSigningParams);
			FExtensionIdentifierMode = TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			FOfflineMode = false;
			FCollectRevInfoForTimestamps = false;
		}
		
		/// <summary>
		/// Delegates to GetDSSRevocationInfo, so it is null when no document is attached.
		/// </summary>
		public SBPDF.TElPDFPublicKeyRevocationInfo DSSRevocationInfo
		{
			get
			{
				TElPDFAdvancedPublicKeySecurityHandler BaseType = this;
				return BaseType.GetDSSRevocationInfo();
			}
		}
		
		public SBPDF.TElPDFPublicKeyRevocationInfo CustomRevocationInfo
		{
			get
			{
				return FCustomRevocationInfo;
			}
		}
		
		public SBCMS.TElSignedCMSMessage CMS
		{
			get
			{
				return FCMS;
			}
		}
		
		public SBPKICommon.TSBCMSAdvancedSignatureValidity ValidationDetails
		{
			get
			{
				return FValidationDetails;
			}
		}
		
		public string ValidationMessage
		{
			get
			{
				return FValidationMessage;
			}
		}
		
		public SBTSPClient.TElClientTSPInfo DocumentTimestamp
		{
			get
			{
				return FDocTimestamp;
			}
		}

        
		public TSBPAdESSignatureType PAdESSignatureType
		{
			get
			{
				return FPAdESSignatureType;
			}
			set
			{
				FPAdESSignatureType = value;
			}
		}
		
		public bool DeepValidation
		{
			get
			{
				return FDeepValidation;
			}
			set
			{
				FDeepValidation = value;
			}
		}
		
		public bool AutoCollectRevocationInfo
		{
			get
			{
				return FAutoCollectRevocationInfo;
			}
			set
			{
				FAutoCollectRevocationInfo = value;
			}
		}
		
		public bool IgnoreChainValidationErrors
		{
			get
			{
				return FIgnoreChainValidationErrors;
			}
			set
			{
				FIgnoreChainValidationErrors = value;
			}
		}
		
		public bool ForceCompleteChainValidation
		{
			get
			{
				return FForceCompleteChainValidation;
			}
			set
			{
				FForceCompleteChainValidation = value;
			}
		}

        
		public bool IncludeRevocationInfoToAdbeAttribute
		{
			get
			{
				return FIncludeRevocationInfoToAdbeAttribute;
			}
			set
			{
				FIncludeRevocationInfoToAdbeAttribute = value;
			}
		}
		
		public System.DateTime ValidationMoment
		{
			get
			{
				return FValidationMoment;
			}
			set
			{
				FValidationMoment = value;
			}
		}
		
		/// <summary>
		/// Bits read by the code: 1 adds signing option 128 and a fingerprint algorithm, 2 changes
		/// which collected items PickMissingRevocationInfo picks, 4 writes VRI entries, 8 sets
		/// UseUndefSize, 16 allows a bad signing-certificate attribute, 32 compresses DSS streams,
		/// and 64 selects the PBAD.PAdES SubFilter.
		/// </summary>
		public int PAdESOptions
		{
			get
			{
				return FPAdESOptions;
			}
			set
			{
				FPAdESOptions = value;
			}
		}
		
		public TSBPAdESSignatureSizeEstimationStrategy SignatureSizeEstimationStrategy
		{
			get
			{
				return FSignatureSizeEstimationStrategy;
			}
			set
			{
				FSignatureSizeEstimationStrategy = value;
			}
		}
		
		/// <summary>
		/// Used only under psesPredefined and returned without a range check.
		/// </summary>
		public int PredefinedSignatureSize
		{
			get
			{
				return FPredefinedSignatureSize;
			}
			set
			{
				FPredefinedSignatureSize = value;
			}
		}
		
		public bool RemoteSigningMode
		{
			get
			{
				return FRemoteSigningMode;
			}
			set
			{
				FRemoteSigningMode = value;
			}
		}
		
		public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
		{
			get
			{
				TElPDFAdvancedPublicKeySecurityHandler BaseType = this;
				return BaseType.GetRemoteSigningParams();
			}
		}
		
		public int RemoteSigningCertIndex
		{
			get
			{
				TElPDFAdvancedPublicKeySecurityHandler BaseType = this;
				return BaseType.GetRemoteSigningCertIndex();
			}
			set
			{
				TElPDFAdvancedPublicKeySecurityHandler BaseType = this;
				BaseType.SetRemoteSigningCertIndex(value);
			}
		}

        
		public TSBPAdESExtensionIdentifierMode ExtensionIdentifierMode
		{
			get
			{
				return FExtensionIdentifierMode;
			}
			set
			{
				FExtensionIdentifierMode = value;
			}
		}
		
		public bool ReuseCollectedRevocationInfo
		{
			get
			{
				return FReuseCollectedRevocationInfo;
			}
			set
			{
				FReuseCollectedRevocationInfo = value;
			}
		}

        
		public bool CollectRevInfoForTimestamps
		{
			get
			{
				return FCollectRevInfoForTimestamps;
			}
			set
			{
				FCollectRevInfoForTimestamps = value;
			}
		}
		
		public bool OfflineMode
		{
			get
			{
				return FOfflineMode;
			}
			set
			{
				FOfflineMode = value;
			}
		}
		
		/// <summary>
		/// Each event combines delegates, so several handlers can be attached; for
		/// OnCertValidatorPrepared, every handler receives the validator by reference in turn.
		/// </summary>
		public event TSBPDFBeforeSignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = (TSBPDFBeforeSignEvent)System.Delegate.Combine(FOnBeforeSign, value);
			}
			remove
			{
				FOnBeforeSign = (TSBPDFBeforeSignEvent)System.Delegate.Remove(FOnBeforeSign, value);
			}
		}
		
		public event TSBPDFAfterSignEvent OnAfterSign
		{
			add
			{
				FOnAfterSign = (TSBPDFAfterSignEvent)System.Delegate.Combine(FOnAfterSign, value);
			}
			remove
			{
				FOnAfterSign = (TSBPDFAfterSignEvent)System.Delegate.Remove(FOnAfterSign, value);
			}
		}
		
		public event TSBPDFCertValidatorPreparedEvent OnCertValidatorPrepared
		{
			add
			{
				FOnCertValidatorPrepared = (TSBPDFCertValidatorPreparedEvent)System.Delegate.Combine(FOnCertValidatorPrepared, value);
			}
			remove
			{
				FOnCertValidatorPrepared = (TSBPDFCertValidatorPreparedEvent)System.Delegate.Remove(FOnCertValidatorPrepared, value);
			}
		}
		
		public event TSBPDFCertValidatorFinishedEvent OnCertValidatorFinished
		{
			add
			{
				FOnCertValidatorFinished = (TSBPDFCertValidatorFinishedEvent)System.Delegate.Combine(FOnCertValidatorFinished, value);
			}
			remove
			{
				FOnCertValidatorFinished = (TSBPDFCertValidatorFinishedEvent)System.Delegate.Remove(FOnCertValidatorFinished, value);
			}
		}
		
		public event TSBPDFRemoteSignEvent OnRemoteSign
		{
			add
			{
				FOnRemoteSign = (TSBPDFRemoteSignEvent)System.Delegate.Combine(FOnRemoteSign, value);
			}
			remove
			{
				FOnRemoteSign = (TSBPDFRemoteSignEvent)System.Delegate.Remove(FOnRemoteSign, value);
			}
		}
		public override SBPDF.TElPDFSecurityHandler.MetaClass GetMetaClass()
		{
			return TElPDFAdvancedPublicKeySecurityHandler.MetaClass.Instance;
		}
		/// <summary>
		/// Creates or updates the entry named ExtName in the Extensions dictionary with BaseVersion
		/// and ExtensionLevel. SkipIfExists leaves an existing entry untouched. Existing values are
		/// changed in place only when they are a name or a number object; otherwise a value is
		/// added under the key.
		/// </summary>
		private static void AddExtension(ref ExtensionsContext Context, string ExtName, string BaseVersion, int ExtensionLevel, bool SkipIfExists)
		{
			SBPDFCore.TElPDFDictionary ExtDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Context.Exts, ExtName, false);
			if (((ExtDict != null) && SkipIfExists))
			{
				return;
			}
			bool NeedToAdd;
			if (ExtDict == null)
			{
				ExtDict = new SBPDFCore.TElPDFDictionary(Context.Handler.FPDFFile);
				ExtDict.Render = true;
				NeedToAdd = true;
			}
			else
			{
				NeedToAdd = false;
			}
			Context.Obj = ExtDict.GetItemByName(SBUtils.__Global.BytesOfString("BaseVersion"));
			if ((Context.Obj != null && (Context.Obj is SBPDFCore.TElPDFName)))
			{
				((SBPDFCore.TElPDFName)(Context.Obj)).Name = BaseVersion;
			}
			else
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(ExtDict, "BaseVersion", BaseVersion);
			}
			Context.Obj = ExtDict.GetItemByName(SBUtils.__Global.BytesOfString("ExtensionLevel"));
			if ((Context.Obj != null && (Context.Obj is SBPDFCore.TElPDFReal)))
			{
				((SBPDFCore.TElPDFReal)(Context.Obj)).IntValue = ExtensionLevel;
			}
			else
			{
				SBPDFCore.__Global.AddIntObjectToDictionary(ExtDict, "ExtensionLevel", ExtensionLevel);
			}
			if (NeedToAdd)
			{
				// Only a newly created entry has to be added; an existing one was changed in
				// place.
				Context.Exts.Add(ExtName, ExtDict);
			}
		}
		
		/// <summary>
		/// Multiplier counts the embedded copies, one per target, and each item costs its size plus
		/// 32 per copy. Example: a 1000-byte certificate and a 500-byte OCSP response with both
		/// targets give 128 + 1032*2 + 48 + 532*2 = 3304.
		/// </summary>
		public int EstimateRevocationInfoSize(SBPDF.TElPDFPublicKeyRevocationInfo RevInfo, bool IncludeToCMS, bool IncludeToRevInfoArchival)
		{
			int i;
			int RawSize = 0;
			int Multiplier = 0;
			if ((IncludeToRevInfoArchival))
			{
				RawSize += 128; // since we have indefinite length tags now, we fe add 128 bytes for those tags
				Multiplier++;
			}
			if ((IncludeToCMS))
			{
				Multiplier++;
			}
			for (i = 0; i < RevInfo.Certificates.Count; i++)
			{
				RawSize += (RevInfo.Certificates[i].CertificateSize + 32) * Multiplier;
			}
			for (i = 0; i < RevInfo.CRLCount; i++)
			{
				RawSize += (RevInfo[i].CRLSize + 32) * Multiplier;
			}
			if ((RevInfo.OCSPResponseCount > 0))
			{
				if ((IncludeToCMS))
				{
					RawSize += 48; // the outer SEQUENCE tag has 8+6 bytes indef. len. form due to content conversion to OCTET STRING
				}
				for (i = 0; i < RevInfo.OCSPResponseCount; i++)
				{
					byte[] Response = RevInfo.get_OCSPResponses(i);
					RawSize += ((Response != null ? Response.Length : 0) + 32) * Multiplier;
				}
			}
			// Other-info entries go only into the archival attribute, so they are counted once.
			if (((IncludeToRevInfoArchival) && (RevInfo.OtherInfo.Count > 0)))
			{
				for (i = 0; i < RevInfo.OtherInfo.Count; i++)
				{
					byte[] InfoOID = RevInfo.OtherInfo.get_OIDs(i);
					byte[] InfoValue = RevInfo.OtherInfo[i];
					RawSize += (InfoOID != null ? InfoOID.Length : 0) + (InfoValue != null ? InfoValue.Length : 0) + 32;
				}
			}
			return RawSize;
		}
		
		/// <summary>
		/// Counts each CertStorage certificate that is in neither set at its size plus 32; returns
		/// 0 when there is no storage.
		/// </summary>
		public int EstimateExtraCertificatesSize(SBPDF.TElPDFPublicKeyRevocationInfo RevInfoA, SBPDF.TElPDFPublicKeyRevocationInfo RevInfoB)
		{
			int j;
			int RawSize = 0;
			if (CertStorage == null)
			{
				return RawSize;
			}
			for (j = 0; j < CertStorage.Count; j++)
			{
				if (((RevInfoA.Certificates.IndexOf(CertStorage[j]) < 0) && (RevInfoB.Certificates.IndexOf(CertStorage[j]) < 0)))
				{
					RawSize += CertStorage[j].CertificateSize + 32;
				}
			}
			return RawSize;
		}
		
		/// <summary>
		/// Adds certificates and CRLs to the message storages, and OCSP responses to the first
		/// signature's revocation values, which are then marked as included. TargetCms defaults to
		/// FCMS.
		/// </summary>
		public void AddRevocationInfoToCMS(SBPDF.TElPDFPublicKeyRevocationInfo RevInfo, SBCMS.TElSignedCMSMessage TargetCms)
		{
			byte[] Data = null;
			try
			{
				if ((TargetCms == null))
				{
					TargetCms = FCMS;
				}
				SBUtils.__Global.SetLength(ref Data, 0);
				int i;
				for (i = 0; i < RevInfo.Certificates.Count; i++)
				{
					TargetCms.Certificates.Add(RevInfo.Certificates[i], false);
				}
				for (i = 0; i < RevInfo.CRLCount; i++)
				{
					TargetCms.CRLs.Add(RevInfo[i]);
				}
				if ((RevInfo.OCSPResponseCount > 0))
				{
					TargetCms[0].RevocationValues.Included = true;
					for (i = 0; i < RevInfo.OCSPResponseCount; i++)
					{
						int idx = TargetCms[0].RevocationValues.AddOCSPResponse();
						Data = RevInfo.get_OCSPResponses(i);
						TargetCms[0].RevocationValues.get_OCSPResponses(idx).Load(Data, 0, Data != null ? Data.Length : 0);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		
		/// <summary>
		/// Encodes an OCSP response again in full form using two-pass SaveFull. Input that cannot
		/// be parsed is returned as a copy, and the error is only written to the dumper.
		/// </summary>
		public byte[] NormalizeOCSPResponse(byte[] OcspData)
		{
			SBOCSPClient.TElOCSPResponse Resp; 
			int Size;
			byte[] result;
			try
			{
				Resp = new SBOCSPClient.TElOCSPResponse();
				try
				{
					Resp.Load(OcspData, 0, OcspData != null ? OcspData.Length : 0);
					result = SBUtils.__Global.EmptyArray();
					Size = 0;
					Resp.SaveFull(ref result, 0, ref Size);
					SBUtils.__Global.SetLength(ref result, Size);
					Resp.SaveFull(ref result, 0, ref Size);
					SBUtils.__Global.SetLength(ref result, Size);
				}
				finally
				{
					FreeObject(ref Resp);
				}
			}
			catch (Exception E)
			{
				if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)))
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKIPDF", "SBPAdES", "TElPDFAdvancedPublicKeySecurityHandler", "InternalSignHash", E);
				}
				result = SBUtils.__Global.CloneArray(OcspData);
			}
			return result;
		}
		
		/// <summary>
		/// Builds one ASN.1 value from the CRLs, OCSP responses and other entries of both sets and
		/// appends it as a new custom signed attribute on FCMS's first signature. Nothing is added
		/// when neither set has any of these; certificates alone do not count.
		/// </summary>
		public void AddAdbeRevocationInfoAttribute(SBPDF.TElPDFPublicKeyRevocationInfo RevInfoA, SBPDF.TElPDFPublicKeyRevocationInfo RevInfoB)
		{
			SBASN1Tree.TElASN1ConstrainedTag TopFolder, SubFolder, ListFolder;
			SBASN1Tree.TElASN1SimpleTag Tag; 
			int i, j, ItemIndex;
			byte[] Buf = null;
			try
			{
				bool HasRevInfo =
				(RevInfoA.CRLCount > 0) ||
				(RevInfoA.OCSPResponseCount > 0) ||
				(RevInfoA.OtherInfo.Count > 0) ||
				(RevInfoB.CRLCount > 0) ||
				(RevInfoB.OCSPResponseCount > 0) ||
				(RevInfoB.OtherInfo.Count > 0);
				if ((HasRevInfo))
				{
					TopFolder = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					try
					{
						// The outer tag 48 holds, for each non-empty kind, a wrapper tagged 160
						// for CRLs, 161 for OCSP or 162 for other entries around a tag-48 list.
						TopFolder.TagId = 48;
						// CRLs
						if ((RevInfoA.CRLCount > 0 || RevInfoB.CRLCount > 0))
						{
							SubFolder = (SBASN1Tree.TElASN1ConstrainedTag)(TopFolder.GetField(TopFolder.AddField(true)));
							SubFolder.TagId = 160;
							SubFolder = (SBASN1Tree.TElASN1ConstrainedTag)(SubFolder.GetField(SubFolder.AddField(true)));
							SubFolder.TagId = 48;
							for (i = 0; i < RevInfoA.CRLCount; i++)
							{
								j = 0;
								RevInfoA[i].SaveToBuffer(ref Buf, ref j);
								SBUtils.__Global.SetLength(ref Buf, j);
								// A CRL is included only when the second save returns 0. Its bytes
								// are already encoded, so they are inserted without another
								// header.
								if ((RevInfoA[i].SaveToBuffer(ref Buf, ref j) == 0))
								{
									SBUtils.__Global.SetLength(ref Buf, j);
									Tag = (SBASN1Tree.TElASN1SimpleTag)(SubFolder.GetField(SubFolder.AddField(false)));
									Tag.WriteHeader = false;
									Tag.Content = SBUtils.__Global.CloneArray(Buf);
								}
							}
							for (i = 0; i < RevInfoB.CRLCount; i++)
							{
								j = 0;
								RevInfoB[i].SaveToBuffer(ref Buf, ref j);
								SBUtils.__Global.SetLength(ref Buf, j);
								if ((RevInfoB[i].SaveToBuffer(ref Buf, ref j) == 0))
								{
									SBUtils.__Global.SetLength(ref Buf, j);
									Tag = (SBASN1Tree.TElASN1SimpleTag)(SubFolder.GetField(SubFolder.AddField(false)));
									Tag.WriteHeader = false;
									Tag.Content = SBUtils.__Global.CloneArray(Buf);
								}
							}
						}
						// OCSP responses
						if ((RevInfoA.OCSPResponseCount > 0 || RevInfoB.OCSPResponseCount > 0))
						{
							SubFolder = (SBASN1Tree.TElASN1ConstrainedTag)(TopFolder.GetField(TopFolder.AddField(true)));
							SubFolder.TagId = 161;
							SubFolder = (SBASN1Tree.TElASN1ConstrainedTag)(SubFolder.GetField(SubFolder.AddField(true)));
							SubFolder.TagId = 48;
							for (i = 0; i < RevInfoA.OCSPResponseCount; i++)
							{
								Tag = (SBASN1Tree.TElASN1SimpleTag)(SubFolder.GetField(SubFolder.AddField(false)));
								Tag.WriteHeader = false;
								// OCSP entries are normalized to their full encoding before
								// insertion.
								Tag.Content = this.NormalizeOCSPResponse(RevInfoA.get_OCSPResponses(i));
							}
							for (i = 0; i < RevInfoB.OCSPResponseCount; i++)
							{
								Tag = (SBASN1Tree.TElASN1SimpleTag)(SubFolder.GetField(SubFolder.AddField(false)));
								Tag.WriteHeader = false;
								Tag.Content = this.NormalizeOCSPResponse(RevInfoB.get_OCSPResponses(i));
							}
						}
						// other types of revocation info
						if ((RevInfoA.OtherInfo.Count > 0 || RevInfoB.OtherInfo.Count > 0))
						{
							SubFolder = (SBASN1Tree.TElASN1ConstrainedTag)(TopFolder.GetField(TopFolder.AddField(true)));
							SubFolder.TagId = 162;
							SubFolder = (SBASN1Tree.TElASN1ConstrainedTag)(SubFolder.GetField(SubFolder.AddField(true)));
							SubFolder.TagId = 48;
							for (i = 0; i < RevInfoA.OtherInfo.Count; i++)
							{
								// Each other-info entry becomes a tag-48 pair: its OID under tag 6
								// and its value under tag 4.
								ListFolder = (SBASN1Tree.TElASN1ConstrainedTag)(SubFolder.GetField(SubFolder.AddField(true)));
								ListFolder.TagId = 48;
								Tag = (SBASN1Tree.TElASN1SimpleTag)(ListFolder.GetField(ListFolder.AddField(false)));
								Tag.TagId = 6;
								Tag.Content = RevInfoA.OtherInfo.get_OIDs(i);
								Tag = (SBASN1Tree.TElASN1SimpleTag)(ListFolder.GetField(ListFolder.AddField(false)));
								Tag.TagId = 4;
								Tag.Content = RevInfoA.OtherInfo[i];
							}
							for (i = 0; i < RevInfoB.OtherInfo.Count; i++)
							{
								ListFolder = (SBASN1Tree.TElASN1ConstrainedTag)(SubFolder.GetField(SubFolder.AddField(true)));
								ListFolder.TagId = 48;
								Tag = (SBASN1Tree.TElASN1SimpleTag)(ListFolder.GetField(ListFolder.AddField(false)));
								Tag.TagId = 6;
								Tag.Content = RevInfoB.OtherInfo.get_OIDs(i);
								Tag = (SBASN1Tree.TElASN1SimpleTag)(ListFolder.GetField(ListFolder.AddField(false)));
								Tag.TagId = 4;
								Tag.Content = RevInfoB.OtherInfo[i];
							}
						}
						// saving data
						j = 0;
						// The finished tree is encoded with the same two-pass SaveToBuffer.
						TopFolder.SaveToBuffer(ref Buf, ref j);
						SBUtils.__Global.SetLength(ref Buf, j);
						TopFolder.SaveToBuffer(ref Buf, ref j);
						SBUtils.__Global.SetLength(ref Buf, j);
					}
					finally
					{
						FreeObject(ref TopFolder);
					}
					// adding new custom SA to the CMS or adding new value to the existing one
					ItemIndex = FCMS[0].CustomSignedAttributes.Count;
					FCMS[0].CustomSignedAttributes.Count = ItemIndex + 1;
					FCMS[0].CustomSignedAttributes[ItemIndex] = SBPDFSecurity.__Global.SB_OID_ADBE_REVOCATION_INFO_ARCHIVAL;
					FCMS[0].CustomSignedAttributes.get_Values(ItemIndex).Add(Buf);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <summary>
		/// Compares the first cert ID in the signing-certificate attribute with the signer found in
		/// FCMS. If the ID names an issuer, the serial number and the directory-name issuer must
		/// match. The digest of the certificate's bytes under the ID's algorithm must equal the
		/// stored hash. Returns false when no signer or no cert ID is found.
		/// </summary>
		private static bool VerifySigningCertificateAttribute(ref VerificationContext Context)
		{
			SBX509.TElX509Certificate SignerCert;
			SBCMS.TElCMSSignerIdentifier Issuer;
			SBHashFunction.TElHashFunction Hasher = null;
			byte[] Dgst = null;
			int k;
			bool result;
			try
			{
				result = false;
				SignerCert = Context.Handler.GetSigningCertificate(Context.Handler.FCMS[0], Context.Handler.FCMS.Certificates);
				if ((SignerCert != null && Context.Handler.FCMS[0].SigningCertificate.CertIDCount > 0))
				{
					Issuer = Context.Handler.FCMS[0].SigningCertificate[0];
					if ((Issuer.Issuer.Count > 0))
					{
						if ((!SBUtils.__Global.CompareContent(SignerCert.SerialNumber, Issuer.SerialNumber)))
						{
							return result;
						}
						k = Issuer.Issuer.FindNameByType(SBX509Ext.TSBGeneralName.gnDirectoryName, 0);
						if ((k < 0))
						{
							return result;
						}
						if ((!SBRDN.__Global.CompareRDN(Issuer.Issuer[k].DirectoryName, SignerCert.IssuerRDN)))
						{
							return result;
						}
					}
					Hasher = new SBHashFunction.TElHashFunction(Issuer.Hash.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						Hasher.Update(SignerCert.CertificateBinary, 0, SignerCert.CertificateSize);
						Dgst = Hasher.Finish();
					}
					finally
					{
						FreeObject(ref Hasher);
					}
					result = SBUtils.__Global.CompareContent(Issuer.Hash.HashValue, Dgst);
				}
			
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Dgst);
			}
			return result;
		}
		
		/// <summary>
		/// Fills the handler's certificate-ID list and timestamp list from every signature in FCMS.
		/// An item that fails to copy or parse is freed and skipped, unless DefaultExceptionHandler
		/// asks for a rethrow.
		/// </summary>
		private static void ExtractCertIDsAndTimestamps(ref VerificationContext Context)
		{
			Context.Handler.ClearCertIDs();
			SBPKCS7Utils.TElPKCS7Issuer Id;
			SBTSPClient.TElClientTSPInfo tsp_info;
			int j, k;
			for (j = 0; j < Context.Handler.FCMS.SignatureCount; j++)
			{
				Id = new SBPKCS7Utils.TElPKCS7Issuer();
				try
				{
					Id.Assign(Context.Handler.FCMS[j].Signer);
					Context.Handler.FCertIDs.Add(Id);
				}
				catch (Exception E)
				{
					if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, Context.Handler.InternalObjectID)))
					{
						throw;
					}
					FreeObject(ref Id);
				}
				// timestamps
				for (k = 0; k < Context.Handler.FCMS[j].TimestampCount; k++)
				{
					tsp_info = new SBTSPClient.TElClientTSPInfo();
					try
					{
						tsp_info.ParseCMS(Context.Handler.FCMS[j].get_Timestamps(k).CMS, false);
						Context.Handler.FTimestamps.Add(tsp_info);
					}
					catch (Exception E)
					{
						if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, Context.Handler.InternalObjectID)))
						{
							throw;
						}
						FreeObject(ref tsp_info);
					}
				}
			}
		}
		
		/// <summary>
		/// Decodes the first archival attribute value found, searching signed attributes first and
		/// unsigned attributes only if none is found there.
		/// </summary>
		private static void LoadAdbeRevocationInfo(ref VerificationContext Context)
		{
			byte[] AttrValue = null;
			try
			{
				int i;
				for (i = 0; i < Context.Sig.CustomSignedAttributes.Count; i++)
				{
					if ((SBUtils.__Global.CompareContent(Context.Sig.CustomSignedAttributes[i], SBPDFSecurity.__Global.SB_OID_ADBE_REVOCATION_INFO_ARCHIVAL) && (Context.Sig.CustomSignedAttributes.get_Values(i).Count > 0)))
					{
						AttrValue = Context.Sig.CustomSignedAttributes.get_Values(i)[0];
						Context.Handler.DecodeRevocationInfo(AttrValue);
						return;
					}
				}
				for (i = 0; i < Context.Sig.CustomUnsignedAttributes.Count; i++)
				{
					if ((SBUtils.__Global.CompareContent(Context.Sig.CustomUnsignedAttributes[i], SBPDFSecurity.__Global.SB_OID_ADBE_REVOCATION_INFO_ARCHIVAL) && (Context.Sig.CustomUnsignedAttributes.get_Values(i).Count > 0)))
					{
						AttrValue = Context.Sig.CustomUnsignedAttributes.get_Values(i)[0];
						Context.Handler.DecodeRevocationInfo(AttrValue);
						break;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref AttrValue);
			}
		}
		
		/// <summary>
		/// Copies into FRevocationInfo all CMS certificates, the message-level CRLs and OCSP
		/// responses, and the CRLs and OCSP responses from the first signature's revocation values.
		/// OCSP responses are stored as bytes from two-pass Save.
		/// </summary>
		private static void LoadCMSRevocationInfo(ref VerificationContext Context)
		{
			byte[] TmpBuf = null;
			try
			{
				// taking information from CMS container
				Context.Handler.FCMS.ExtractAllCertificates(Context.Handler.FRevocationInfo.Certificates);
				int Size, i, j;
				for (i = 0; i < Context.Handler.FCMS.CRLs.Count; i++)
				{
					j = Context.Handler.FRevocationInfo.AddCRL();
					Context.Handler.FRevocationInfo[j].Assign(Context.Handler.FCMS.CRLs[i]);
				}
				for (i = 0; i < Context.Handler.FCMS.OCSPResponses.Count; i++)
				{
					Size = 0;
					Context.Handler.CMS.OCSPResponses[i].Save(ref TmpBuf, 0, ref Size);
					SBUtils.__Global.SetLength(ref TmpBuf, Size);
					Context.Handler.CMS.OCSPResponses[i].Save(ref TmpBuf, 0, ref Size);
					SBUtils.__Global.SetLength(ref TmpBuf, Size);
					j = Context.Handler.FRevocationInfo.AddOCSPResponse();
					Context.Handler.FRevocationInfo.set_OCSPResponses(j, TmpBuf);
				}
				for (i = 0; i < Context.Handler.FCMS[0].RevocationValues.CRLCount; i++)
				{
					j = Context.Handler.FRevocationInfo.AddCRL();
					Context.Handler.FRevocationInfo[j].Assign(Context.Handler.FCMS[0].RevocationValues[i]);
				}
				for (i = 0; i < Context.Handler.FCMS[0].RevocationValues.OCSPResponseCount; i++)
				{
					Size = 0;
					Context.Handler.CMS[0].RevocationValues.get_OCSPResponses(i).Save(ref TmpBuf, 0, ref Size);
					SBUtils.__Global.SetLength(ref TmpBuf, Size);
					Context.Handler.CMS[0].RevocationValues.get_OCSPResponses(i).Save(ref TmpBuf, 0, ref Size);
					SBUtils.__Global.SetLength(ref TmpBuf, Size);
					j = Context.Handler.FRevocationInfo.AddOCSPResponse();
					Context.Handler.FRevocationInfo.set_OCSPResponses(j, TmpBuf);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}
		
		/// <summary>
		/// Replaces the stream's contents with the given range and rewinds it for reading.
		/// </summary>
		private static void WriteToStream(byte[] Buffer, int StartIndex, int Size, System.IO.MemoryStream Stream)
		{
			Stream.SetLength(0);
			Stream.Write(Buffer, StartIndex, Size);
			Stream.Position = 0;
		}
		
		/// <summary>
		/// Walks up the parent chain to the nearest indirect object and queues it with XrefAdd.
		/// Stops when an object is its own parent or the chain ends without one.
		/// </summary>
		public void AddObjectToXref(SBPDFCore.TElPDFObject Obj)
		{
			if ((Obj == null))
			{
				return;
			}
			SBPDFCore.TElPDFObject SearchObj = Obj;
			while ((SearchObj != null))
			{
				if ((SearchObj is SBPDFCore.TElPDFIndirect))
				{
					((SBPDFCore.TElPDFIndirect)(SearchObj)).XrefAdd();
					break;
				}
				else
				{
					if ((SearchObj == SearchObj.Parent))
					{
						break;
					}
					else
					{
						SearchObj = SearchObj.Parent;
					}
				}
			}
		}
		
		/// <summary>
		/// Digests the whole FSignature buffer and turns the result into an upper-case string that
		/// serves as the VRI dictionary key.
		/// </summary>
		public string ComputeVRIKey()
		{
			SBHashFunction.TElHashFunction Hasher = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider)null);
			byte[] Data = null;
			string result;
			try
			{
				Hasher.Update(FSignature, 0, FSignature != null ? FSignature.Length : 0);
				Data = Hasher.Finish();
				result = SBStrUtils.__Global.StringToUpperInvariant(SBUtils.__Global.BinaryToString(Data));
			}
			finally
			{
				FreeObject(ref Hasher);
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return result;
		}
		/// <summary>
		/// Passes the handler, the Extensions dictionary and a scratch object to AddExtension.
		/// </summary>
		private struct ExtensionsContext
		{
			
			public SBPDFCore.TElPDFDictionary Exts;
			
			public TElPDFAdvancedPublicKeySecurityHandler Handler;
			
			public SBPDFCore.TElPDFObject Obj;
		}
		
		/// <summary>
		/// Carries the handler and the signature under check to the static validation helpers.
		/// </summary>
		private struct VerificationContext
		{
			
			public TElPDFAdvancedPublicKeySecurityHandler Handler;
			
			public SBCMS.TElCMSSignature Sig;
		}
		public class MetaClass : SBPDFSecurity.TElPDFPublicKeySecurityHandler.MetaClass
		{
			public static readonly new TElPDFAdvancedPublicKeySecurityHandler.MetaClass Instance = new TElPDFAdvancedPublicKeySecurityHandler.MetaClass();
			
			protected MetaClass() : 
					base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElPDFAdvancedPublicKeySecurityHandler);
			}
			
			public override object @new()
			{
				return new TElPDFAdvancedPublicKeySecurityHandler();
			}
		}
	}
}
