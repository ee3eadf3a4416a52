/*
 * Finishes a signature whose signing was done remotely through an asynchronous state object, and
 * exposes the signature's settings and stored attributes as properties and events. The file also
 * holds static helpers that take a context struct by reference and work through its fields.
 * CompleteAsyncSign checks the state and finds the matching response. It then either writes the
 * returned raw signature value and certificates into this signer or, in PKCS#7 mode, replaces the
 * whole underlying message. The other helpers set the signer's digest-encryption OID and
 * parameters, append signed attributes, wrap and unwrap octet strings, and look up CRLs for
 * validation.
 */
using System;
using SBCMSUtils;
using SBCRL;
using SBCustomCertStorage;
using SBDC;
using SBLists;
using SBPKCS7;
using SBPKCS7Utils;
using SBPKICommon;
using SBPublicKeyCrypto;
using SBTypes;
using SBX509;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBConstants.__Global;
using static SBDCDef.__Global;
using static SBDCPKIConstants.__Global;
using static SBPKCS7.__Global;
using static SBUtils.__Global;
using static SBCMS.__Global;

namespace SBCMS
{
	/// <summary>
	/// Represents a CMS signature.
	/// </summary>
	public partial class TElCMSSignature : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Operation codes matched against TElDCOperationResponseMessage.Operation in
		/// CompleteAsyncSign. The first goes with the "pkcs1sig" subtype and the second with
		/// "pkcs7sig".
		/// </summary>
		private const int DCOP_PKCS1_SIGN = 1;
		private const int DCOP_PKCS7_SIGN = 2;
		/// <summary>
		/// Compared with the certificate's RSA KeyFormat in ApplyDigestEncryption to decide whether
		/// its PSS settings are reused.
		/// </summary>
		private const int RSA_KEY_FORMAT_PSS = 2;

		public void CompleteAsyncSign(TElDCAsyncState AsyncState)
		{
			byte[] AsyncID = null;
			byte[] StoredAsyncID = null;
			byte[] KeyData = null;
			byte[] AdditionalData;
			byte[] UserData = null;
			try
			{
				bool PKCS1Mode = AsyncState.SubtypePresent("pkcs1sig");
				bool PKCS7Mode = AsyncState.SubtypePresent("pkcs7sig");
				// The state type must be "standard" (compared without regard to case) and carry at
				// least one of the two subtypes; any other combination throws. If both subtypes
				// are present, the PKCS#1 branch below is the one taken.
				if ((SBStrUtils.__Global.LowerCase(AsyncState.StateType) == SBStrUtils.__Global.LowerCase("standard"))
					? (!PKCS1Mode && !PKCS7Mode) : true)
				{
					throw new EElCMSError(131073, "Bad asynchronous state");
				}
				TElDCOperationResponseMessage Response = null;
				int AttrIndex;
				TElSignedCMSMessage Msg;
				TElMemoryCertStorage Storage;
				TElX509Certificate SigningCert, Cert;
				int Tag;
				{
					// The first response whose operation fits an active mode is used. An error
					// message met before that match throws with the remote error text and code;
					// messages after the match are never looked at.
					int LastIndex = AsyncState.Messages.Count - 1;
					if (LastIndex >= 0)
					{
						for (int Index = 0; Index <= LastIndex; ++ Index)
						{
							if ((AsyncState.Messages[Index] is TElDCOperationResponseMessage)
								&& ((PKCS1Mode && (int)((TElDCOperationResponseMessage) AsyncState.Messages[Index]).Operation == DCOP_PKCS1_SIGN)
								|| (PKCS7Mode && (int)((TElDCOperationResponseMessage) AsyncState.Messages[Index]).Operation == DCOP_PKCS7_SIGN)))
							{
								Response = (TElDCOperationResponseMessage) AsyncState.Messages[Index];
								break;
							}
							else if (AsyncState.Messages[Index] is TElDCErrorMessage)
							{
								throw new EElCMSError(131075, ((TElDCErrorMessage) AsyncState.Messages[Index]).ErrorMessage, ((TElDCErrorMessage) AsyncState.Messages[Index]).Code);
							}
						}
					}
				}
				// A missing matching response or empty additional data means the state was not
				// produced for this signature.
				AdditionalData = DefaultDCRequestFactory().ExtractAdditionalData(AsyncState);
				if ((Response == null || AdditionalData == null || (AdditionalData.Length == 0)))
				{
					throw new EElCMSError(131074, "Bad asynchronous data");
				}
				if ((Response.OriginalMessage == null || !(Response.OriginalMessage is TElDCOperationRequestMessage)))
				{
					throw new EElCMSError(131074, "Bad asynchronous data");
				}
				// The additional data is split into the async ID, checked against the stored
				// attribute below, and the user data, which is not used further here.
				DecodeAsyncData(AdditionalData, ref AsyncID, ref UserData);
				if (PKCS1Mode)
				{
					// The ID stored as an unauthenticated attribute when the request was made is
					// looked up. Only the first value of the first matching attribute is taken.
					AttrIndex = -1;
					{
						int LastIndex = FPKCS7Signer.UnauthenticatedAttributes.Count - 1;

						if (LastIndex >= 0)
						{
							for (int Index = 0; Index <= LastIndex; ++ Index)
							{
								if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[Index], SB_OID_MIVAZO_PKI_CMS_ASYNCID))
								{
									StoredAsyncID = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(Index)[0]);
									AttrIndex = Index;
									break;
								}
							}
						}
					}
					// The tag returned by UnformatAttributeValue is discarded. An empty or
					// mismatched ID rejects the response, so a response created for a different
					// signing request is not applied to this signer.
					StoredAsyncID = UnformatAttributeValue(StoredAsyncID, out Tag);
					if ((StoredAsyncID == null || StoredAsyncID.Length == 0) || !CompareContent(AsyncID, StoredAsyncID))
					{
						throw new EElCMSError(131074, "Bad asynchronous data");
					}
					// Once the response has been accepted, the temporary ID attribute is removed
					// from both the signer and the custom unsigned list. This keeps it out of the
					// finished signer info.
					FPKCS7Signer.UnauthenticatedAttributes.Remove(AttrIndex);
					{
						int LastIndex = FCustomUnsignedAttributes.Count - 1;

						if (LastIndex >= 0)
						{
							for (int Index = 0; Index <= LastIndex; ++ Index)
							{
								if (CompareContent(FCustomUnsignedAttributes[Index], SB_OID_MIVAZO_PKI_CMS_ASYNCID))
								{
									FCustomUnsignedAttributes.Remove(Index);
									break;
								}
							}
						}
					}
					// In PKCS#1 mode the remote result is stored as-is as the signer's signature
					// value.
					FPKCS7Signer.EncryptedDigest = Response.OperationResult;
					Storage = new TElMemoryCertStorage(null);
					try
					{
						SigningCert = null;
						// A single certificate object is reloaded for each extra certificate
						// entry. The temporary storage and both certificate objects are freed in
						// the finally blocks below.
						Cert = new TElX509Certificate(null);
						try
						{
							{
								int LastIndex = Response.KeysRDN.Count - 1;

								if (LastIndex >= 0)
								{
									for (int Index = 0; Index <= LastIndex; ++ Index)
									{
										KeyData = Response.KeysRDN[Index];
										if ((SigningCert == null) && CompareContent(Response.KeysRDN.get_OIDs(Index), SB_OID_DC_SIGNING_CERTIFICATE))
										{
											SigningCert = new TElX509Certificate(null);
											SigningCert.LoadFromBuffer(KeyData);
											// SigningOptions bit 16 gathers the other certificates
											// in the response as well. Without it, the loop stops
											// as soon as the signing certificate is found, and
											// that certificate is not added to the message.
											if ((16 & SigningOptions) == 16)
											{
												Storage.Add(SigningCert, false);
											}
											else
											{
												break;
											}
										}
										else if (((16 & SigningOptions) == 16)
											? CompareContent(Response.KeysRDN.get_OIDs(Index), SB_OID_DC_CERTIFICATE) : false)
										{
											Cert.LoadFromBuffer(KeyData);
											Storage.Add(Cert, false);
										}
									}
								}
							}
							if (SigningCert != null)
							{
								AdjustIssuerFields(SigningCert);
							}
							Msg = GetMessage();
							// When the response held no signing certificate, the issuer fields are
							// taken from the first certificate already in the message. With
							// neither available, error 9252 is raised.
							if (SigningCert == null)
							{
								if (Msg.Certificates.Count > 0)
								{
									AdjustIssuerFields(Msg.Certificates[0]);
								}
								else
								{
									throw new EElCMSError(9252, "No signing certificate available");
								}
							}
							{
								int LastIndex = Storage.Count - 1;

								if (LastIndex >= 0)
								{
									for (int Index = 0; Index <= LastIndex; ++ Index)
									{
										// IndexOf guards against adding a certificate the message
										// already holds, so a repeated completion does not create
										// duplicates.
										if (Msg.Certificates.IndexOf(Storage[Index]) < 0)
										{
											Msg.Certificates.Add(Storage[Index], false);
										}
									}
								}
							}
						}
						finally
						{
							object CertObj = Cert;
							FreeAndNil(ref CertObj);
							Cert = (TElX509Certificate)CertObj;
							if (SigningCert != null)
							{
								object SigningCertObj = SigningCert;
								FreeAndNil(ref SigningCertObj);
								SigningCert = (TElX509Certificate)SigningCertObj;
							}
						}
					}
					finally
					{
						object StorageObj = Storage;
						FreeAndNil(ref StorageObj);
						Storage = (TElMemoryCertStorage)StorageObj;
					}
				}
				else if (PKCS7Mode)
				{
					TElPKCS7Message PKCS7Message = new TElPKCS7Message();
					try
					{
						// A nonzero LoadFromBuffer result means the returned PKCS#7 blob could not
						// be parsed.
						int LoadResult = PKCS7Message.LoadFromBuffer(Response.OperationResult);
						if (LoadResult != 0)
						{
							throw new EElCMSError(131074, "Bad asynchronous data");
						}
						// If the switch succeeds, the loaded message is left in place and not
						// freed here. If loading or the switch throws, it is freed and the
						// exception is rethrown.
						GetMessage().SwitchBaseMessage(PKCS7Message);
					}
					catch (Exception)
					{
						object MessageObj = PKCS7Message;
						FreeAndNil(ref MessageObj);
						PKCS7Message = (TElPKCS7Message)MessageObj;
						throw;
					}
				}
			}
			finally
			{
				// UserData is not in this list and is not released by this method.
				ReleaseArrays(ref KeyData, ref AsyncID, ref StoredAsyncID);
			}
		}
		
		/// <summary>
		/// Returns a copy of the user-data part of the state's additional data and releases the
		/// decoded intermediates. The async ID is decoded but discarded.
		/// </summary>
		public static byte[] ExtractAdditionalDataFromAsyncState(TElDCAsyncState State)
		{
			byte[] Data;
			byte[] AsyncID = null;
			byte[] UserData = null;
			Data = DefaultDCRequestFactory().ExtractAdditionalData(State);
			DecodeAsyncData(Data, ref AsyncID, ref UserData);
			byte[] Result = CloneArray(UserData);
			ReleaseArray(ref AsyncID);
			ReleaseArray(ref UserData);
			return Result;
		}
		
		/// <summary>
		/// Calls BeforeSave on the signed CMS message, so the message reflects the current signer
		/// state without saving it.
		/// </summary>
		public void UpdateCMS()
		{
			GetSignedCMSMessage().BeforeSave();
		}
		
		public byte[] Content
		{
			get
			{
				return GetContent();
			}
		}

		
		public TElPKCS7Issuer Signer
		{
			get
			{
				return GetSigner();
			}
		}

		
		public int DigestAlgorithm
		{
			get
			{
				return GetDigestAlgorithm();
			}
			set
			{
				SetDigestAlgorithm(value);
			}
		}

		
		public byte[] EncryptedDigest
		{
			get
			{
				return GetEncryptedDigest();
			}
		}
		
		/// <summary>
		/// Stored as given. ApplyDigestEncryption chooses the algorithm from the crypto object or
		/// its own context value, not from this property.
		/// </summary>
		public int PublicKeyAlgorithm
		{
			get
			{
				return FPublicKeyAlgorithm;
			}
			set
			{
				FPublicKeyAlgorithm = value;
			}
		}
		
		public int FingerprintAlgorithm
		{
			get
			{
				return FFingerprintAlgorithm;
			}
			set
			{
				FFingerprintAlgorithm = value;
			}
		}
		
		public TElPKCS7Attributes CustomSignedAttributes
		{
			get
			{
				return FCustomSignedAttributes;
			}
		}
		
		public TElPKCS7Attributes CustomUnsignedAttributes
		{
			get
			{
				return FCustomUnsignedAttributes;
			}
		}
		
		public bool SignedAttributesPresent
		{
			get
			{
				return GetSignedAttributesPresent();
			}
		}
		
		public int SignatureAlgorithm
		{
			get
			{
				return GetSignatureAlgorithm();
			}
		}

		
		/// <summary>
		/// Exposed under the name Countersignatures. The index goes straight to
		/// GetCountersignature, and CountersignatureCount gives the upper bound.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Countersignatures")]
		public TElCMSSignature this[int Index] 
		{
			get
			{
				return GetCountersignature(Index);
			}
		}

		/// <summary>
		/// Provides access to the signature timestamps. 
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElCMSTimestamp get_Timestamps(int Index)
		{
			return GetTimestamp(Index);
		}

		/// <summary>
		/// Provides access to the content timestamps. 
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElCMSTimestamp get_ContentTimestamps(int Index)
		{
			return GetContentTimestamp(Index);
		}

		/// <summary>
		/// Provides access to the validation data timestamps. 
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElCMSTimestamp get_ValidationTimestamps(int Index)
		{
			return GetValidationTimestamp(Index);
		}

		
		public int CountersignatureCount
		{
			get
			{
				return GetCountersignatureCount();
			}
		}

		
		public int TimestampCount
		{
			get
			{
				return GetTimestampCount();
			}
		}

		
		public int ContentTimestampCount
		{
			get
			{
				return GetContentTimestampCount();
			}
		}

		
		/// <summary>
		/// Holds the outcome of the most recent validation, with LastValidatorValidity and
		/// LastValidatorReason giving the certificate validator's verdict.
		/// </summary>
		public TSBCMSAdvancedSignatureValidity LastValidationResult
		{
			get
			{
				return FLastValidationResult;
			}
		}

		
		public TSBCertificateValidity LastValidatorValidity
		{
			get
			{
				return FValLastValidity;
			}
		}

		
		public int LastValidatorReason
		{
			get
			{
				return FValLastReason;
			}
		}

		
		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}
			// Goes through SetContentType instead of a plain field store. AddContentTypeAttribute
			// falls back to the PKCS#7 data OID when this value is empty.
			set
			{
				SetContentType(value);
			}
		}
		
		public DateTime SigningTime
		{
			get
			{
				return FSigningTime;
			}
			set
			{
				FSigningTime = value;
			}
		}
		
		public TElCMSSignaturePolicy SignaturePolicy
		{
			get
			{
				return FSignaturePolicy;
			}
		}
		
		public TElCMSContentHints ContentHints
		{
			get
			{
				return FContentHints;
			}
		}
		
		public byte[] ContentIdentifier
		{
			get
			{
				return FContentIdentifier;
			}
			set
			{
				SetContentIdentifier(value);
			}
		}
		
		public TElCMSContentReference ContentReference
		{
			get
			{
				return FContentReference;
			}
		}
		
		public TElCMSCommitmentTypeIndication CommitmentTypeIndication
		{
			get
			{
				return FCommitmentTypeIndication;
			}
			set
			{
				FCommitmentTypeIndication = value;
			}
		}
		
		public TElCMSSignerLocation SignerLocation
		{
			get
			{
				return FSignerLocation;
			}
		}
		
		public TElCMSSigningCertificate SigningCertificate
		{
			get
			{
				return FSigningCertificate;
			}
		}
		
		public byte[] MessageDigest
		{
			get
			{
				return FMessageDigest;
			}
		}
		
		public string MimeType
		{
			get
			{
				return FMimeType;
			}
			set
			{
				FMimeType = value;
			}
		}
		
		public TElCMSCertificateRefs CertificateRefs
		{
			get
			{
				return FCertificateRefs;
			}
		}
		
		public TElCustomCertStorage CertificateValues
		{
			get
			{
				return FCertificateValues;
			}
		}
		
		public TElCMSRevocationRefs RevocationRefs
		{
			get
			{
				return FRevocationRefs;
			}
		}
		
		public TElCMSRevocationValues RevocationValues
		{
			get
			{
				return FRevocationValues;
			}
		}
		
		public TElCMSSignerAttributes SignerAttributes
		{
			get
			{
				return FSignerAttributes;
			}
		}
		
		public TElCMSSignaturePolicyStore SignaturePolicyStore
		{
			get
			{
				return FSignaturePolicyStore;
			}
		}
		
		public int ValidationTimestampCount
		{
			get
			{
				return GetValidationTimestampCount();
			}
		}
		
		public TSBCMSSignatureState State
		{
			get
			{
				return FState;
			}
		}
		
		/// <summary>
		/// Bit flags read elsewhere in this file: 4 adds the content-type signed attribute, 16
		/// copies response certificates in CompleteAsyncSign, and 8192 forces the plain
		/// rsaEncryption OID for RSA signatures.
		/// </summary>
		public int SigningOptions
		{
			get
			{
				return FSigningOptions;
			}
			set
			{
				FSigningOptions = value;
			}
		}
		
		public bool UsePSS
		{
			get
			{
				return FUsePSS;
			}
			set
			{
				FUsePSS = value;
			}
		}
		
		public bool UseCachedDigests
		{
			get
			{
				return FUseCachedDigests;
			}
			set
			{
				FUseCachedDigests = value;
			}
		}
		
		public bool LiberalMode
		{
			get
			{
				return FLiberalMode;
			}
			set
			{
				FLiberalMode = value;
			}
		}

		
		public bool AuthenticodeMode
		{
			get
			{
				return FAuthenticodeMode;
			}
			set
			{
				FAuthenticodeMode = value;
			}
		}

		/// <summary>
		/// Occurs before signing content. 
		/// </summary>
		public event TSBCMSBeforeSignEvent OnBeforeSign
		{
			// Handlers are chained with Delegate.Combine. Removing a handler that was never added
			// leaves the chain as it was.
			add
			{
				FOnBeforeSign = (TSBCMSBeforeSignEvent) Delegate.Combine(FOnBeforeSign, value);
			}
			remove
			{
				FOnBeforeSign = (TSBCMSBeforeSignEvent) Delegate.Remove(FOnBeforeSign, value);
			}
		}

		/// <summary>
		/// Occurs before verifying the signature. 
		/// </summary>
		public event TSBCMSBeforeVerifyEvent OnBeforeVerify
		{
			add
			{
				FOnBeforeVerify = (TSBCMSBeforeVerifyEvent) Delegate.Combine(FOnBeforeVerify, value);
			}
			remove
			{
				FOnBeforeVerify = (TSBCMSBeforeVerifyEvent) Delegate.Remove(FOnBeforeVerify, value);
			}
		}

		/// <summary>
		/// Occurs when the verifier wishes to use certificates provided to the signature verifier. 
		/// </summary>
		public event TSBCMSCertificateNeededEvent OnCertificateNeeded
		{
			add
			{
				FOnCertificateNeeded = (TSBCMSCertificateNeededEvent) Delegate.Combine(FOnCertificateNeeded, value);
			}
			remove
			{
				FOnCertificateNeeded = (TSBCMSCertificateNeededEvent) Delegate.Remove(FOnCertificateNeeded, value);
			}
		}
		
		public event TSBCMSCertificateTrustedEvent OnIsCertificateTrusted
		{
			add
			{
				FOnIsCertificateTrusted = (TSBCMSCertificateTrustedEvent) Delegate.Combine(FOnIsCertificateTrusted, value);
			}
			remove
			{
				FOnIsCertificateTrusted = (TSBCMSCertificateTrustedEvent) Delegate.Remove(FOnIsCertificateTrusted, value);
			}
		}

		/// <summary>
		/// Occurs when the verifier wishes to use CRLs provided to the signature verifier.
		/// </summary>
		public event TSBCMSCRLNeededEvent OnCRLNeeded
		{
			add
			{
				FOnCRLNeeded = (TSBCMSCRLNeededEvent) Delegate.Combine(FOnCRLNeeded, value);
			}
			remove
			{
				FOnCRLNeeded = (TSBCMSCRLNeededEvent) Delegate.Remove(FOnCRLNeeded, value);
			}
		}

		/// <summary>
		/// Occurs when the verifier wishes to use OCSP responses provided to the signature verifier.
		/// </summary>
		public event TSBCMSOCSPResponseNeededEvent OnOCSPResponseNeeded
		{
			add
			{
				FOnOCSPResponseNeeded = (TSBCMSOCSPResponseNeededEvent) Delegate.Combine(FOnOCSPResponseNeeded, value);
			}
			remove
			{
				FOnOCSPResponseNeeded = (TSBCMSOCSPResponseNeededEvent) Delegate.Remove(FOnOCSPResponseNeeded, value);
			}
		}
		
		public event TSBCMSItemValidatedEvent OnItemValidated
		{
			add
			{
				FOnItemValidated = (TSBCMSItemValidatedEvent) Delegate.Combine(FOnItemValidated, value);
			}
			remove
			{
				FOnItemValidated = (TSBCMSItemValidatedEvent) Delegate.Remove(FOnItemValidated, value);
			}
		}

		/// <summary>
		/// Reports the progress of the current operation. 
		/// </summary>
		public event TSBProgressEvent OnProgress
		{
			add
			{
				FOnProgress = (TSBProgressEvent) Delegate.Combine(FOnProgress, value);
			}
			remove
			{
				FOnProgress = (TSBProgressEvent) Delegate.Remove(FOnProgress, value);
			}
		}
		
		/// <summary>
		/// Builds an OCTET STRING with tag 0x04 and a single length byte. For example, a 20-byte
		/// value gives 22 bytes starting 04 14, and a null value gives just 04 00.
		/// </summary>
		private static byte[] WrapOctetString(ref abs Context, byte[] Value)
		{
			byte[] Result = null;
			SetLength(ref Result, ((Value == null) ? 0 : Value.Length) + 2);
			Result[0] = 0x04;
            Result[1] = (byte)((Value == null) ? 0 : Value.Length);
            SBMove(Value, 0, Result, 2, ((Value == null) ? 0 : Value.Length));
			return Result;
		}

		
		/// <summary>
		/// Maps a hash-algorithm constant to the OID of the combined RSA signature algorithm for
		/// that hash. Any constant not listed falls back to the plain rsaEncryption OID.
		/// </summary>
		private static byte[] GetRSASignatureAlgorithmOID(ref abs Context, int HashAlg)
		{
			byte[] Result;
			switch (HashAlg)
			{
				case 28929:
					Result = SB_OID_SHA1_RSAENCRYPTION;
					break;
				case 28930:
					Result = SB_OID_MD5_RSAENCRYPTION;
					break;
				case 28931:
					Result = SB_OID_MD2_RSAENCRYPTION;
					break;
				case 28932:
					Result = SB_OID_SHA256_RSAENCRYPTION;
					break;
				case 28933:
					Result = SB_OID_SHA384_RSAENCRYPTION;
					break;
				case 28934:
					Result = SB_OID_SHA512_RSAENCRYPTION;
					break;
				case 28935:
					Result = SB_OID_SHA224_RSAENCRYPTION;
					break;
                case 28946:
		            Result = SB_OID_SHA3_256_RSAENCRYPTION_INT;
		            break;
		        case 28944:
		            Result = SB_OID_SHA3_384_RSAENCRYPTION_INT;
		            break;
		        case 28945:
		            Result = SB_OID_SHA3_512_RSAENCRYPTION_INT;
		            break;
		        case 28943:
		            Result = SB_OID_SHA3_224_RSAENCRYPTION_INT;
		            break;
		        case 28947:
		            Result = SB_OID_BLAKE2S_128_RSAENCRYPTION_INT;
		            break;
                case 28948:
                    Result = SB_OID_BLAKE2S_160_RSAENCRYPTION_INT;
		            break;
                case 28949:
                    Result = SB_OID_BLAKE2S_224_RSAENCRYPTION_INT;
		            break;
		        case 28950:
		            Result = SB_OID_BLAKE2S_256_RSAENCRYPTION_INT;
		            break;
		        case 28951:
		            Result = SB_OID_BLAKE2B_160_RSAENCRYPTION_INT;
		            break;
		        case 28952:
		            Result = SB_OID_BLAKE2B_256_RSAENCRYPTION_INT;
		            break;
		        case 28953:
		            Result = SB_OID_BLAKE2B_384_RSAENCRYPTION_INT;
		            break;
		        case 28954:
		            Result = SB_OID_BLAKE2B_512_RSAENCRYPTION_INT;
		            break;
				case 28936:
					Result = SB_OID_MD4_RSAENCRYPTION;
					break;
				case 28937:
					Result = SB_OID_RSASIGNATURE_RIPEMD160;
					break;
				default:
					Result = SB_OID_RSAENCRYPTION;
					break;
			}
			return Result;
		}

		private static void ApplyDigestEncryption(ref abs Context)
		{
			// The parameters are cleared first so that PSS parameters from an earlier call do not
			// remain when a non-PSS algorithm is chosen.
			Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithmParams = EmptyArray();
			int Alg = NormalizeAlgorithmConstant(Context.Alg);
			// The key type comes from the crypto object when one is set. With no crypto object,
			// the normalized Alg constant decides instead.
			if (((Context.Crypto is TElRSAPublicKeyCrypto)
				? true : (Context.Crypto == null) && (Alg == 29697)))
			{
				if (Context.ForcePSS)
				{
					Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithm = SB_OID_RSAPSS;
					if (Context.Crypto != null)
					{
						// When a crypto object exists, PSS parameters use its salt size, MGF and
						// trailer. Without one, they come from the certificate's RSA key material
						// if that key is in PSS format. Otherwise the key's salt size is used with
						// MGF 513 and trailer 1.
						Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithmParams = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(Context.fzv.DigestAlgorithm, ((TElRSAPublicKeyCrypto) Context.Crypto).SaltSize, ((TElRSAPublicKeyCrypto) Context.Crypto).MGFAlgorithm, ((TElRSAPublicKeyCrypto) Context.Crypto).TrailerField);
					}
					else if ((int)((TElRSAKeyMaterial) Context.Cert.KeyMaterial).KeyFormat == RSA_KEY_FORMAT_PSS)
					{
						Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithmParams = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(Context.fzv.DigestAlgorithm, ((TElRSAKeyMaterial) Context.Cert.KeyMaterial).SaltSize, ((TElRSAKeyMaterial) Context.Cert.KeyMaterial).MGFAlgorithm, ((TElRSAKeyMaterial) Context.Cert.KeyMaterial).TrailerField);
					}
					else
					{
						Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithmParams = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(Context.fzv.DigestAlgorithm, ((TElRSAKeyMaterial) Context.Cert.KeyMaterial).SaltSize, 513, 1);
					}
				}
				else if ((8192 & Context.fzv.SigningOptions) == 8192)
				{
					Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithm = SB_OID_RSAENCRYPTION;
				}
				else
				{
					// The RSA OIDs are chosen from the context's DigestAlgorithm constant. The
					// ECDSA branch below instead derives its OID from the signer's digest
					// algorithm OID.
					Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithm = GetRSASignatureAlgorithmOID(ref Context, Context.fzv.DigestAlgorithm);
				}
			}
			else if (((Context.Crypto is TElDSAPublicKeyCrypto)
				? true : (Context.Crypto == null) && (Alg == 29698)))
			{
				Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithm = SB_OID_DSA;
			}
			else if (((Context.Crypto is TElECDSAPublicKeyCrypto)
				? true : (Context.Crypto == null) && ((Alg == 29702) || (Alg == 29701))))
			{
				Context.fzv.FPKCS7Signer.DigestEncryptionAlgorithm = GetOIDBySigAlgorithm(GetSigAlgorithmByHashAlgorithm(21, GetHashAlgorithmByOID(Context.fzv.FPKCS7Signer.DigestAlgorithm)));
			}
			// The signature value is always stored, even if no key type matched and the algorithm
			// OID was left unchanged.
			Context.fzv.FPKCS7Signer.EncryptedDigest = Context.EncDigest;
		}

		/// <summary>
		/// Appends one attribute with a single value. The context's OldCount records the new
		/// entry's index: with 3 attributes, the OID goes into slot 3 and Count becomes 4.
		/// </summary>
		private static void AddSignedAttribute(ref abt Context, byte[] OID, byte[] Value)
		{
			Context.OldCount = Context.fzw.FPKCS7Signer.AuthenticatedAttributes.Count;
			Context.fzw.FPKCS7Signer.AuthenticatedAttributes.Count = Context.OldCount + 1;
			Context.fzw.FPKCS7Signer.AuthenticatedAttributes[Context.OldCount] = OID;
			Context.fzw.FPKCS7Signer.AuthenticatedAttributes.get_Values(Context.OldCount).Add(Value);
		}

		/// <summary>
		/// Same as AddSignedAttribute but copies every value in order. An empty list gives an
		/// attribute with no values.
		/// </summary>
		private static void AddSignedAttributeValues(ref abt Context, byte[] OID, TElByteArrayList Values)
		{
			Context.OldCount = Context.fzw.FPKCS7Signer.AuthenticatedAttributes.Count;
			Context.fzw.FPKCS7Signer.AuthenticatedAttributes.Count = Context.OldCount + 1;
			Context.fzw.FPKCS7Signer.AuthenticatedAttributes[Context.OldCount] = OID;
			{
				int LastIndex = Values.Count - 1;

				if (LastIndex >= 0)
				{
					for (int i = 0; i <= LastIndex; ++ i)
					{
						Context.fzw.FPKCS7Signer.AuthenticatedAttributes.get_Values(Context.OldCount).Add(Values[i]);
					}
				}
			}
		}
		
		private static void AddContentTypeAttribute(ref abt Context)
		{
			// The content-type attribute is only added when SigningOptions bit 4 is set. Its value
			// is the DER-encoded OID from WriteOID, not the raw OID bytes.
			if ((4 & Context.fzw.SigningOptions) == 4)
			{
				byte[] PresentValue;
				if ((Context.fzw.FContentType != null) && (Context.fzw.FContentType.Length > 0))
				{
					PresentValue = WriteOID(Context.fzw.FContentType);
				}
				else
				{
					PresentValue = WriteOID(SBConstants.__Global.SB_OID_PKCS7_DATA);
				}
				AddSignedAttribute(ref Context, SB_OID_CONTENT_TYPE, PresentValue);
			}
		}
		
		/// <summary>
		/// Reverses WrapOctetString. The tag and length are stripped only when the tag is 0x04 and
		/// the length byte equals the remaining size, so 04 02 AA BB gives AA BB. Any other input,
		/// such as 04 05 AA BB, comes back as an unchanged copy.
		/// </summary>
		private static byte[] UnwrapOctetString(byte[] Value)
		{
			byte[] Result;
			int Len;
			if ((Value != null) && (Value.Length >= 2) && (Value[0] == 0x04))
			{
				Len = Value[1];
				if (Len == (Value.Length - 2))
				{
					Result = CloneArray(Value, 2, Value.Length - 2);
				}
				else
				{
					Result = CloneArray(Value);
				}
			}
			else
			{
				Result = CloneArray(Value);
			}
			return Result;
		}
		
		/// <summary>
		/// Valid is passed by reference so the handler can override the verdict. With no handler
		/// attached, Valid is left as the caller set it.
		/// </summary>
		private static void DoItemValidated(ref abu Context, TSBCMSItemType ItemType, object Item, ref bool Valid)
		{
			if (Context.ItemValidatedHandler != null)
			{
				Context.ItemValidatedHandler(Context.fzx, ItemType, Item, ref Valid);
			}
		}
		
		/// <summary>
		/// Searches the signature's own revocation values first and returns the first CRL the ID
		/// matches. Only if none matches is the CRL-needed handler asked.
		/// </summary>
		private static TElAbstractCRL FindCRL(ref abu Context, TElCMSCRLValidatedID ID, TElX509Certificate CheckedCert)
		{
			TElAbstractCRL Result = null;
			{
				int LastIndex = Context.fzx.RevocationValues.CRLCount - 1;

				if (LastIndex >= 0)
				{
					for (int Index = 0; Index <= LastIndex; ++ Index)
					{
						if (ID.CRLMatches(Context.fzx.RevocationValues[Index]))
						{
							Result = Context.fzx.RevocationValues[Index];
							break;
						}
					}
				}
			}
			if (((Result == null) && (Context.CRLNeededHandler != null)))
			{
				Context.CRLNeededHandler(Context.fzx, ID, CheckedCert, ref Result);
				// A CRL supplied by the handler that does not match the ID is discarded, so the
				// method returns either a matching CRL or null.
				if (((Result != null) && !ID.CRLMatches(Result)))
				{
					Result = null;
				}
			}
			return Result;
		}
	}
}
