/*
 * Holds one X.509 certificate parsed from a DER buffer and exposes its fields and public key.
 * ReadCertificate resets position counters and calls ReadCertificateFromASN, which checks the
 * outer SEQUENCE of tbsCertificate, signatureAlgorithm and signature BIT STRING, hands the first
 * two to the parse routines, keeps the signature bytes and then has SetupKeyMaterial build a typed
 * public key object from the subject public key info in FtbsCertificate. Most getters and setters
 * read or write FtbsCertificate directly, so they reflect whatever the last parse or assignment
 * stored there. ClearData resets names, RDNs, key material and signature before new data is
 * applied, and Destroy calls it before freeing the objects the certificate owns. The static Detect
 * methods forward to shared routines, passing this class's metaclass.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SBUtils;
using SBConstants;
using SBBlobCore;
using SBPEM;
using SBBaseClasses;
using SBCryptoProv;
using SBRDN;
using SBStringList;
using SBASN1Tree;
using SBASN1;
using SBAlgorithmIdentifier;
using SBKeyLoader;
using SBPublicKeyCrypto;
using SBPublicKeyCryptoConsts;
using SBDH;
using SBDS;
using SBEC;
using SBER;
using SBED;
using SBRSA;
using SBIndexedList;
using SBX509Ext;
using SBSHA;
using SBHash;
using SBHashFunction;
using SBGOST;
using SBGOSTCommon;
using SBRandom;
using SBBinaryReaders;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBRDN.__Global;
using static SBBaseClasses.__Global;
using static SBRandom.__Global;

namespace SBX509
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElX509Certificate : TSBControlBase
	{
		/// <summary>
		/// Destroy only sets this field, FChain, FCryptoProvider, FCryptoProviderManager and
		/// FSigningKey to null and never frees them, so the certificate references these objects
		/// without owning them.
		/// </summary>
		protected internal TElBaseCertStorage FCertStorage;
		protected internal int FBelongsTo;
		protected internal string FStorageName;
		protected internal TElX509CertificateChain FChain;
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;

		// PKCS#11 support
		protected internal string FPKCS11Label;
		/// <summary>
		/// The constructor and ClearData reset the label to "" and this handle to 0.
		/// </summary>
		protected internal ulong FPKCS11Handle;
		protected internal byte[] FPKCS11ObjectID;
		/// <summary>
		/// The constructor sets FExportKey to true and FSaveECParameters to false.
		/// </summary>
		protected internal bool FExportKey;
		protected internal bool FSaveECParameters;

		/// <summary>
		/// Owned and freed in Destroy; backs version, serial number, validity, issuer and subject
		/// lists, unique IDs and subject public key info for the accessors below.
		/// </summary>
		protected TElTBSCertificate FtbsCertificate;

		/// <summary>
		/// Null after construction; GetSignatureAlgorithm then returns 32767. Destroy frees it when
		/// set.
		/// </summary>
		protected TElAlgorithmIdentifier FSignatureAlgorithm;

		protected TElCustomCryptoProvider FCryptoProvider;

		protected TElPublicKeyMaterial FSigningKey;

		/// <summary>
		/// Signature bytes with the BIT STRING's leading unused-bits byte removed; ClearData
		/// empties it.
		/// </summary>
		protected byte[] FSignatureValue;

		protected TName FIssuerName;

		protected TName FSubjectName;

		protected bool FNegativeSerial;

		protected byte[] FEncodedIssuer;

		protected byte FErrorCode;

		/// <summary>
		/// Raw DER input; the constructor allocates 4096 bytes and ReadCertificateFromASN cuts it
		/// to the decoded length.
		/// </summary>
		protected byte[] FPData;

		/// <summary>
		/// Count of valid bytes in FPData; ClearData sets it to 0.
		/// </summary>
		protected int FAllSize;

		/// <summary>
		/// ReadCertificate zeroes this and FCertificateOffset before each parse.
		/// </summary>
		protected int FCertificateSize;

		protected int FCertificateOffset;

		protected TName FNewSubject;

		protected TName FNewIssuer;

		protected bool FCAAvailable;

		protected byte[] FCAKeyIdentifier;

		/// <summary>
		/// Owned: Destroy frees it.
		/// </summary>
		protected TElX509Certificate FCACert;

		protected byte[] FOurKeyIdentifier;

		/// <summary>
		/// Its Included value carries flag bits; GetCertificateSelfSigned tests bits 1 and 2.
		/// </summary>
		protected TElCertificateExtensions FCertificateExtensions;

		/// <summary>
		/// Issuer and subject RDNs are compared by GetCertificateSelfSigned and Equals; the subject
		/// DN string also names the certificate in key errors.
		/// </summary>
		protected TElRelativeDistinguishedName FIssuerRDN;

		protected TElRelativeDistinguishedName FSubjectRDN;

		protected bool FStrictMode;

		protected bool FReportErrorOnPartialLoad;

		protected bool FUseUTF8;

		/// <summary>
		/// Built by SetupKeyMaterial; null when the key algorithm matches no branch there or
		/// loading failed and the error was swallowed. It also carries the CryptoAPI certificate
		/// handle.
		/// </summary>
		protected TElPublicKeyMaterial FKeyMaterial;

		protected byte[] FPublicKeyBlob;

		protected bool FIgnoreVersion;

		protected bool FCheckFormatOnly;


		/// <summary>
		/// Expects FPData and FAllSize to be filled by the caller; offset, size and owner marker
		/// are zeroed first so values from a previous load do not survive.
		/// </summary>
		protected void ReadCertificate()
		{
			SBRndSeed(EmptyArray());
			FCertificateOffset = 0;
			FCertificateSize = 0;
			BelongsTo = 0;
			ReadCertificateFromASN();
		}

		protected void ReadCertificateFromASN()
		{
			TElASN1ConstrainedTag TBSCertificate;
			TElASN1ConstrainedTag Sequence = null;

			Sequence = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Unless it is -1, the result becomes FAllSize and FPData is cut to it, so bytes
				// after the first element are dropped: with FAllSize 1500 and a result of 1200,
				// FPData ends up 1200 bytes long.
				int newLength = Sequence.LoadFromBufferSingle(FPData, 0, FAllSize);
				if (newLength == -1)
					throw new EElCertificateError(20493, "Invalid certificate data");

				FAllSize = newLength;
				SetLength(ref FPData, FAllSize);

				// Sequence acts as a container; its field 0 is the certificate SEQUENCE itself.
				if (Sequence.Count < 1 || !Sequence.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
					throw new EElCertificateError(
						20493, "Invalid certificate data");

				// The certificate must have exactly three children in this order: tbsCertificate
				// SEQUENCE, signatureAlgorithm SEQUENCE and signature BIT STRING; any other shape
				// raises 20493 before any field is parsed.
				if (((TElASN1ConstrainedTag)Sequence.GetField(0)).Count != 3 ||
					!((TElASN1ConstrainedTag)Sequence.GetField(0)).GetField(0).CheckType(SB_ASN1_SEQUENCE, true) ||
					!((TElASN1ConstrainedTag)Sequence.GetField(0)).GetField(1).CheckType(SB_ASN1_SEQUENCE, true) ||
					!((TElASN1ConstrainedTag)Sequence.GetField(0)).GetField(2).CheckType(SB_ASN1_BIT_STRING, false))
						throw new EElCertificateError(
							20493, "Invalid certificate data");

				// load tbsCertificate
				TBSCertificate = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Sequence.GetField(0)).GetField(0);
				ParseTBSCertificate(TBSCertificate);

				// load signatureAlgorithm
				ParseSignatureAlgorithm((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Sequence.GetField(0)).GetField(1));

				// load signatureValue
				byte[] signatureValue = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Sequence.GetField(0)).GetField(2)).Content;
				// A DER BIT STRING starts with an unused-bits byte, so it is skipped: 257 content
				// bytes give a 256-byte signature. Null or empty content leaves FSignatureValue as
				// it was.
				if (signatureValue != null && signatureValue.Length > 0) 
					FSignatureValue = CloneArray(signatureValue, 1, signatureValue.Length - 1);


				// SetupKeyMaterial reads the subject public key info in FtbsCertificate and the
				// subject RDN, so it follows the parse calls.
				SetupKeyMaterial();
			}
			finally
			{
				// FreeAndNil takes a ref object, so the tag passes through an object local and the
				// nulled value is cast back; this runs on success and on exception, and the same
				// pattern recurs through the file.
				object freed = Sequence;
				FreeAndNil(ref freed);
				Sequence = (TElASN1ConstrainedTag)freed;
			}
		}

		protected void AddFieldByOID(ref TName Name, byte[] OID,
			byte Tag, byte[] Content)
		{
			// The value is decoded from Tag before the OID is matched; OIDs other than these seven
			// are ignored, and a repeated OID overwrites the earlier value.
			string value = ASN1ReadString(Content, Tag);

			if (CompareContent(OID, SB_CERT_OID_COMMON_NAME))
				Name.CommonName = value;
			else if (CompareContent(OID, SB_CERT_OID_COUNTRY))
				Name.Country = value;
			else if (CompareContent(OID, SB_CERT_OID_LOCALITY))
				Name.Locality = value;
			else if (CompareContent(OID, SB_CERT_OID_STATE_OR_PROVINCE))
				Name.StateOrProvince = value;
			else if (CompareContent(OID, SB_CERT_OID_ORGANIZATION))
				Name.Organization = value;
			else if (CompareContent(OID, SB_CERT_OID_ORGANIZATION_UNIT))
				Name.OrganizationUnit = value;
			else if (CompareContent(OID, SB_CERT_OID_EMAIL))
				Name.EMailAddress = value;
		}

		protected bool GetCertificateSelfSigned()
		{
			// Issuer and subject RDNs must match; when flag bits 1 and 2 are both set in Included,
			// the subject and authority key identifiers must also be equal, otherwise the RDN
			// comparison alone decides.
			bool result = CompareRDN(FIssuerRDN, FSubjectRDN);
			if (result &&
				(FCertificateExtensions.Included & 2) == 2 &&
				(FCertificateExtensions.Included & 1) == 1)
				result = CompareContent(FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier,
					FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier);
			return result;
		}

		// return True if CertA = CertB identical certificates
		public bool Equals(TElX509Certificate Other)
		{
			// Other must not be null, as its members are read directly. Null binaries count as
			// length 0, and && short-circuits, so both SHA-1 hashes are computed only after
			// length, serial and dates already match.
			return (CertificateBinary != null ? CertificateBinary.Length : 0) ==
					(Other.CertificateBinary != null ? Other.CertificateBinary.Length : 0) &&
				CompareContent(SerialNumber, Other.SerialNumber) &&
				ValidFrom == Other.ValidFrom &&
				ValidTo == Other.ValidTo &&
				CompareMD160(GetHashSHA1(), Other.GetHashSHA1()) &&
				CompareRDN(IssuerRDN, Other.IssuerRDN) &&
				CompareRDN(SubjectRDN, Other.SubjectRDN);
		}

		protected int GetSignatureAlgorithm()
		{
			// Callers get 32767 instead of an exception when no algorithm is loaded, as right
			// after construction.
			if (FSignatureAlgorithm != null)
				return FSignatureAlgorithm.Algorithm;
			else
				return 32767;
		}

		/// <summary>
		/// Retrieves the Valid-From date of the certificate.
		/// </summary>
		/// <returns>
		/// Returns the Valid-From date of the certificate.
		/// </returns>
		protected System.DateTime GetValidFrom()
		{
			TValidity validity = FtbsCertificate.Validity;
			return validity.NotBefore;
		}

		/// <summary>
		/// Retrieves the Valid-To date of the certificate.
		/// </summary>
		/// <returns>
		/// Returns the Valid-To date of the certificate.
		/// </returns>
		protected System.DateTime GetValidTo()
		{
			TValidity validity = FtbsCertificate.Validity;
			return validity.NotAfter;
		}

		protected void SetValidFrom(System.DateTime Value)
		{
			// Reads Validity, changes one bound and writes the whole value back, so the other
			// bound keeps its value; SetValidTo does the same for NotAfter.
			TValidity validity = FtbsCertificate.Validity;
			validity.NotBefore = Value;
			FtbsCertificate.Validity = validity;
		}

		protected void SetValidTo(System.DateTime Value)
		{
			TValidity validity = FtbsCertificate.Validity;
			validity.NotAfter = Value;
			FtbsCertificate.Validity = validity;
		}

		protected int GetPublicKeyAlgorithm()
		{
			return FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm;
		}

		protected TElAlgorithmIdentifier GetPublicKeyAlgorithmIdentifier()
		{
			return FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier;
		}

		/// <summary>
		/// Clears all used fields before applying new certificate. Used internally.
		/// </summary>
		protected internal virtual void ClearData()
		{
			// Name fields become empty strings, not null.
			FIssuerName.Country = "";
			FIssuerName.StateOrProvince = "";
			FIssuerName.Locality = "";
			FIssuerName.Organization = "";
			FIssuerName.OrganizationUnit = "";
			FIssuerName.CommonName = "";
			FIssuerName.EMailAddress = "";

			FSubjectName.Country = "";
			FSubjectName.StateOrProvince = "";
			FSubjectName.Locality = "";
			FSubjectName.Organization = "";
			FSubjectName.OrganizationUnit = "";
			FSubjectName.CommonName = "";
			FSubjectName.EMailAddress = "";

			// FAllSize 0 marks the buffer empty; FPData itself keeps its allocation.
			FAllSize = 0;
			FIssuerRDN.Clear();
			FSubjectRDN.Clear();
			// Key material is freed here; SetupKeyMaterial rebuilds it on the next load.
			if (FKeyMaterial != null)
			{
				object freed = FKeyMaterial;
				FreeAndNil(ref freed);
				FKeyMaterial = (TElPublicKeyMaterial)freed;
			}
			SetLength(ref FSignatureValue, 0);

			FPKCS11Label = "";
			FPKCS11Handle = 0;
		}

		protected internal void RaiseInvalidCertificateException(int ErrorCode)
		{
			// Always throws; only the error code varies, the message is fixed.
			throw new EElCertificateError(ErrorCode, "No X.509 certificate data found");
		}

		protected internal void SetupKeyMaterial()
		{
			byte[] rsaData = null;
			string subject = null;
			TElASN1ConstrainedTag tag;
			TElASN1ConstrainedTag tag2;
			object freed;

			// The raw key is a BIT STRING body, so its first byte is skipped: 271 raw bytes give
			// 270 in rsaData. Without raw data the method returns and any existing FKeyMaterial is
			// kept.
			if ((FtbsCertificate.FSubjectPublicKeyInfo.FRawData != null)
				&& (FtbsCertificate.FSubjectPublicKeyInfo.FRawData.Length > 0))
			{
				SetLength(ref rsaData, FtbsCertificate.FSubjectPublicKeyInfo.FRawData.Length - 1);
				SBMove(FtbsCertificate.FSubjectPublicKeyInfo.FRawData, 1, rsaData, 0, rsaData.Length);
			}
			else
				return;

			// The old key is freed before a branch is chosen, so if no branch matches FKeyMaterial
			// stays null.
			if (FKeyMaterial != null)
			{
				freed = FKeyMaterial;
				FreeAndNil(ref freed);
				FKeyMaterial = (TElPublicKeyMaterial)freed;
			}
			try
			{
				try
				{
					// Taken first so every error below can name the certificate.
					subject = FSubjectRDN.SaveToDNString();
					// RSA, RSA-PSS and RSA-OAEP identifiers all load the same RSA material;
					// RawPublicKey is set before LoadPublic, and parameters are applied after the
					// key.
					if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is TElRSAAlgorithmIdentifier
						|| FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier
						|| FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is TElRSAOAEPAlgorithmIdentifier)
					{
						FKeyMaterial = new TElRSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
						((TElRSAKeyMaterial)FKeyMaterial).RawPublicKey = true;
						((TElRSAKeyMaterial)FKeyMaterial).LoadPublic(rsaData, 0, rsaData.Length);
						FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);
					}
					else if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is TElDSAAlgorithmIdentifier)
					{
						FKeyMaterial = new TElDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
						// Parameters are loaded before the key body so a bare Y can rely on domain
						// values from the identifier.
						FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);
						tag = TElASN1ConstrainedTag.CreateInstance();
						tag2 = null;
						try
						{
							tag.LoadFromBuffer(rsaData, 0, rsaData.Length);
							// Two shapes are accepted: a lone INTEGER sets only Y; a SEQUENCE of
							// exactly four INTEGERs sets P, Q, G and Y in that order. Anything
							// else raises 20496.
							if (tag.Count == 1 && tag.GetField(0).CheckType(SB_ASN1_INTEGER, false))
							{
								((TElDSAKeyMaterial)FKeyMaterial).Y = ((TElASN1SimpleTag)tag.GetField(0)).Content;
							}
							else if (tag.Count == 1 && tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
							{
								tag2 = (TElASN1ConstrainedTag)tag.GetField(0);
								if (tag2.Count == 4
									&& tag2.GetField(0).CheckType(SB_ASN1_INTEGER, false)
									&& tag2.GetField(1).CheckType(SB_ASN1_INTEGER, false)
									&& tag2.GetField(2).CheckType(SB_ASN1_INTEGER, false)
									&& tag2.GetField(3).CheckType(SB_ASN1_INTEGER, false))
								{
									((TElDSAKeyMaterial)FKeyMaterial).P = ((TElASN1SimpleTag)tag2.GetField(0)).Content;
									((TElDSAKeyMaterial)FKeyMaterial).Q = ((TElASN1SimpleTag)tag2.GetField(1)).Content;
									((TElDSAKeyMaterial)FKeyMaterial).G = ((TElASN1SimpleTag)tag2.GetField(2)).Content;
									((TElDSAKeyMaterial)FKeyMaterial).Y = ((TElASN1SimpleTag)tag2.GetField(3)).Content;
								}
								else
									throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", subject);
							}
							else
								throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", subject);
						}
						finally
						{
							freed = tag;
							FreeAndNil(ref freed);
							tag = (TElASN1ConstrainedTag)freed;
						}
					}
					else if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is TElECAlgorithmIdentifier)
					{
						// need to handle the EC public point in non-ASN form. ASN-decoding will still work, however.
						if (FtbsCertificate.FSubjectPublicKeyInfo.FRawData[0] != 0x00)
						{
							// With a nonzero first raw byte the whole raw data, that byte
							// included, is used; with 00 first, the stripped copy stays: 00 04 X Y
							// becomes 04 X Y.
							rsaData = FtbsCertificate.FSubjectPublicKeyInfo.FRawData;
						}

						FKeyMaterial = new TElECKeyMaterial(FCryptoProviderManager, FCryptoProvider);
						FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);
						((TElECKeyMaterial)FKeyMaterial).LoadPublic(rsaData, 0, rsaData.Length);
					}
					else if (SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 23)
					{
						// Chosen by CertAlgorithmId value 23 rather than a type test; the key must
						// be one OCTET STRING whose bytes are reversed by ChangeByteOrder before
						// they become Y.
						FKeyMaterial = new TElGOST94KeyMaterial(FCryptoProviderManager, FCryptoProvider);
						FKeyMaterial.LoadParameters(PublicKeyAlgorithmIdentifier);
						tag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							tag.LoadFromBuffer(rsaData, 0, rsaData.Length);
							if (tag.Count == 1 && tag.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false))
							{
								((TElGOST94KeyMaterial)FKeyMaterial).Y =
									ChangeByteOrder(((TElASN1SimpleTag)tag.GetField(0)).Content);
							}
							else
								throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", subject);
						}
						finally
						{
							freed = tag;
							FreeAndNil(ref freed);
							tag = (TElASN1ConstrainedTag)freed;
						}
					}
					else if (SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 24)
					{
						// Value 24: the OCTET STRING content is stored as Q without reversing.
						FKeyMaterial = new TElGOST2001KeyMaterial(FCryptoProviderManager, FCryptoProvider);
						FKeyMaterial.LoadParameters(PublicKeyAlgorithmIdentifier);
						tag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							tag.LoadFromBuffer(rsaData, 0, rsaData.Length);
							if (tag.Count == 1 && tag.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false))
							{
								((TElGOST2001KeyMaterial)FKeyMaterial).Q = ((TElASN1SimpleTag)tag.GetField(0)).Content;
							}
							else
								throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", subject);
						}
						finally
						{
							freed = tag;
							FreeAndNil(ref freed);
							tag = (TElASN1ConstrainedTag)freed;
						}
					}
					else if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is TElEdDSAAlgorithmIdentifier)
					{
						// EdDSA keys load from the stripped raw bytes without ASN.1 decoding here.
						FKeyMaterial = new TElEdDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
						FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);
						((TElEdDSAKeyMaterial)FKeyMaterial).LoadPublic(rsaData, 0, rsaData.Length);
					}
					else if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is TElDHAlgorithmIdentifier)
					{
						// DH expects one INTEGER, stored as Y; domain values come from
						// LoadParameters.
						FKeyMaterial = new TElDHKeyMaterial(FCryptoProviderManager, FCryptoProvider);
						FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);
						tag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							tag.LoadFromBuffer(rsaData, 0, rsaData.Length);
							if (tag.Count == 1 && tag.GetField(0).CheckType(SB_ASN1_INTEGER, false))
							{
								((TElDHKeyMaterial)FKeyMaterial).Y = ((TElASN1SimpleTag)tag.GetField(0)).Content;
							}
							else
								throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", subject);
						}
						finally
						{
							freed = tag;
							FreeAndNil(ref freed);
							tag = (TElASN1ConstrainedTag)freed;
						}
					}
				}
				catch (Exception E)
				{
					// If DefaultExceptionHandler returns true the original exception is rethrown;
					// otherwise it is wrapped in EElX509Error 20496 with the subject and original
					// message. Either exception then reaches the outer catch.
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
					throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", subject, E.Message);
				}

			}
			catch (Exception E)
			{
				// The handler is asked again; if it returns false the exception is swallowed and
				// any partly built key material freed, so loading continues with FKeyMaterial
				// null.
				if (DefaultExceptionHandler(E, InternalObjectID))
					throw;
				if (FKeyMaterial != null)
				{
					freed = FKeyMaterial;
					FreeAndNil(ref freed);
					FKeyMaterial = (TElPublicKeyMaterial)freed;
				}
			}
		}

		// returns CertHandle from CryptoApi
		protected internal IntPtr GetCertHandle()
		{
			// The handle lives on the key material, so without it the result is a zero pointer.
			if (FKeyMaterial != null)
				return FKeyMaterial.CertHandle;
			else
				return new IntPtr(0);
		}

		// sets CertHandle to CryptoApi
		protected internal void SetCertHandle(IntPtr Value)
		{
			// Ignored when there is no key material.
			if (FKeyMaterial != null)
				FKeyMaterial.CertHandle = Value;
		}

	
		protected internal string GetFriendlyName()
		{
			IntPtr handle;
			IntPtr ptr;
			UInt32 dataLength;

			string result = "";

			// Without a handle the result stays "".
			handle = GetCertHandle();
			if (handle != IntPtr.Zero)
			{
				dataLength = 0;
				// Two-call pattern: the first call with a null buffer only writes the needed size
				// into dataLength, its result unchecked; the second fills the allocated buffer.
				// Property 11 is passed to both.
				SBWinCrypt.__Global.CertGetCertificateContextProperty(handle, 11, IntPtr.Zero, ref dataLength);
				ptr = Marshal.AllocCoTaskMem((int)dataLength);
				try
				{
					// A zero result from the second call leaves the result ""; otherwise the
					// buffer is read as a null-terminated UTF-16 string.
					if (SBWinCrypt.__Global.CertGetCertificateContextProperty(handle, 11, ptr, ref dataLength) != 0)
						result = Marshal.PtrToStringUni(ptr);
				}
				finally
				{
					// The buffer is released even if the conversion throws.
					Marshal.FreeCoTaskMem(ptr);
				}
			}

			return result;
		}

		protected internal bool GetCanEncrypt()
		{
			// True only when CertAlgorithmId maps the key algorithm to 0 or 12.
			return
				SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 0 ||
				SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 12;
		}

		protected internal bool GetCanSign()
		{
			// True only for CertAlgorithmId values 0, 4, 11 and 21.
			return
				SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 0 ||
				SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 4 ||
				SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 11 ||
				SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 21;
		}

		/// <summary>
		/// Gets/sets the version of the certificate.
		/// </summary>
		/// <returns>
		/// Current version of the certificate.
		/// </returns>
		protected internal byte GetVersion()
		{
			return FtbsCertificate.FVersion;
		}

		protected internal void SetVersion(Byte Value)
		{
			FtbsCertificate.FVersion = Value;
		}

		protected internal byte[] GetSerialNumber()
		{
			// Returns the stored array itself, so a caller changing its bytes changes the
			// certificate.
			return FtbsCertificate.FSerialNumber;
		}

		protected internal virtual void SetSerialNumber(byte[] Value)
		{
			FtbsCertificate.FSerialNumber = CloneArray(Value);
		}

		/// <summary>
		/// Retrieves the certificate issuer fields.
		/// </summary>
		/// <returns>
		/// Contains the list of issuer fields.
		/// </returns>
		protected internal TElStringList GetIssuer()
		{
			// Returns the live list held by FtbsCertificate, as does GetSubject.
			return FtbsCertificate.FIssuer;
		}

		/// <summary>
		/// Retrieves the certificate subject fields.
		/// </summary>
		/// <returns>
		/// Contains the list of subject fields.
		/// </returns>
		protected internal TElStringList GetSubject()
		{
			return FtbsCertificate.FSubject;
		}

		protected internal byte[] GetIssuerUniqueID()
		{
			return FtbsCertificate.FIssuerUniqueID;
		}

		protected internal byte[] GetSubjectUniqueID()
		{
			return FtbsCertificate.FSubjectUniqueID;
		}

		protected internal bool GetPrivateKeyExtractable()
		{
			// False when no key material is loaded.
			return FKeyMaterial != null && FKeyMaterial.Exportable;
		}

		protected internal bool GetPrivateKeyExists()
		{
			if (FKeyMaterial != null)
				return FKeyMaterial.SecretKey;
			else
				return false;

		}

		protected internal void SetPKCS11ObjectID(byte[] V)
		{
			FPKCS11ObjectID = CloneArray(V);
		}

		/// <summary>
		/// Returns X.509 certificate file format in the specified buffer.
		/// </summary>
		/// <param name="Buffer">
		/// Buffer which contains certificate data.
		/// </param>
		/// <returns>
		/// Returns the detected certificate file format.
		/// </returns>
		protected internal static int DetectCertFileFormatOld(byte[] Buffer, int Index, int Size)
		{
			// Forwards with this class's metaclass instance.
			return DoDetectCertFileFormatOld(MetaClass.Instance, Buffer, Index, Size);
		}

		public TElX509Certificate(TSBComponentBase Owner)
		{
			// Every owned helper is created here, so accessors that use FtbsCertificate, the RDNs
			// or the extensions work before any certificate is loaded.
			FtbsCertificate = new TElTBSCertificate();
			SetLength(ref FPData, 4096);
			FCertificateExtensions = new TElCertificateExtensions();
			FIssuerRDN = new TElRelativeDistinguishedName();
			FSubjectRDN = new TElRelativeDistinguishedName();
			FCertificateSize = 0;
			FCertificateOffset = 0;
			FBelongsTo = 0;
			FStrictMode = false;
			FSignatureAlgorithm = null;
			FUseUTF8 = false;
			SetLength(ref FPublicKeyBlob, 0);
			FCryptoProviderManager = null;
			FReportErrorOnPartialLoad = false;
			FIgnoreVersion = false;
			FPKCS11Label = "";
			FPKCS11Handle = 0;
			FSaveECParameters = false;
			FExportKey = true;
			FEncodedIssuer = EmptyArray();
			FCheckFormatOnly = false;
		}

		public TElX509Certificate()
			: this(null)
		{ }

		public override void Destroy()
		{
			object freed;

			// ClearData calls Clear on the RDNs and frees the key material, so it runs before the
			// RDNs are freed below.
			ClearData();

			freed = FCACert;
			FreeAndNil(ref freed);
			FCACert = (TElX509Certificate)freed;
			freed = FtbsCertificate;
			FreeAndNil(ref freed);
			FtbsCertificate = (TElTBSCertificate)freed;
			ReleaseArray(ref FPData);
			freed = FCertificateExtensions;
			FreeAndNil(ref freed);
			FCertificateExtensions = (TElCertificateExtensions)freed;
			freed = FIssuerRDN;
			FreeAndNil(ref freed);
			FIssuerRDN = (TElRelativeDistinguishedName)freed;
			freed = FSubjectRDN;
			FreeAndNil(ref freed);
			FSubjectRDN = (TElRelativeDistinguishedName)freed;
			FIssuerName.Release();
			FSubjectName.Release();
			FNewSubject.Release();
			FNewIssuer.Release();

			if (FSignatureAlgorithm != null)
			{
				freed = FSignatureAlgorithm;
				FreeAndNil(ref freed);
				FSignatureAlgorithm = (TElAlgorithmIdentifier)freed;
			}
			// These are only dropped, not freed; FKeyMaterial was already freed by ClearData.
			FCryptoProvider = null;
			FSigningKey = null;
			FKeyMaterial = null;
			FCertStorage = null;
			FChain = null;
			FCryptoProviderManager = null;
			ReleaseArray(ref FPublicKeyBlob);

			base.Destroy();
		}

		/// <summary>
		/// Detects the type of the certificate file.
		/// </summary>
		/// <param name="FileName">
		/// The file to detect.
		/// </param>
		/// <returns>
		/// Returns the detected certificate file format.
		/// </returns>
		public static int DetectCertFileFormat(string FileName)
		{
			// Forwards with this class's metaclass instance, as do the other Detect overloads.
			return DoDetectCertFileFormat(MetaClass.Instance, FileName);
		}

		/// <summary>
		/// Detects the type of the certificate file.
		/// </summary>
		/// <param name="Stream">
		/// The stream which contains the file.
		/// </param>
		/// <returns>
		/// Returns the detected certificate file format.
		/// </returns>
		public static int DetectCertFileFormat(Stream Stream)
		{
			return DoDetectCertFileFormat(MetaClass.Instance, Stream);
		}

		/// <summary>
		/// Detects the type of the certificate file.
		/// </summary>
		/// <param name="Buffer">
		/// Buffer which contains certificate data.
		/// </param>
		/// <param name="Index">
		/// Zero-based starting position in the Buffer.
		/// </param>
		/// <param name="Size">
		/// Number of bytes to verify.
		/// </param>
		/// <returns>
		/// Returns the detected certificate file format.
		/// </returns>
		public static int DetectCertFileFormat(byte[] Buffer, int Index, int Size)
		{
			return DoDetectCertFileFormat(MetaClass.Instance, Buffer, Index, Size);
		}

		/// <summary>
		/// Detects the key file format of the specified file.
		/// </summary>
		/// <param name="Stream">
		/// File stream which contains the key file.
		/// </param>
		/// <param name="Password">
		/// Password used to encrypt the file. This parameter is used if the file is encrypted and ignored otherwise.
		/// </param>
		/// <returns>
		/// Returns the detected key file format.
		/// </returns>
		public static int DetectKeyFileFormat(Stream Stream, string Password)
		{
			// Password is passed through to the shared routine unchanged.
			return DoDetectKeyFileFormat(MetaClass.Instance, Stream, Password);
		}

		/// <summary>
		/// Detects the key file format of the specified file.
		/// </summary>
		/// <param name="FileName">
		/// File which contains the key file.
		/// </param>
		/// <param name="Password">
		/// Password used to encrypt the file. This parameter is used if the file is encrypted and ignored otherwise.
		/// </param>
		/// <returns>
		/// Returns the detected key file format.
		/// </returns>
		public static int DetectKeyFileFormat(string FileName, string Password)
		{
			return DoDetectKeyFileFormat(MetaClass.Instance, FileName, Password);
		}

		/// <summary>
		/// Detects the key file format of the specified data.
		/// </summary>
		/// <param name="Buffer">
		/// Buffer which contains key file.
		/// </param>
		/// <param name="Index">
		/// Zero-based starting position in the buffer.
		/// </param>
		/// <param name="Size">
		/// Size of the key file or number of bytes to check.
		/// </param>
		/// <param name="Password">
		/// Password used to encrypt the file. This parameter is used if the file is encrypted and ignored otherwise.
		/// </param>
		/// <returns>
		/// Returns the detected key file format.
		/// </returns>
		public static int DetectKeyFileFormat(byte[] Buffer, int Index, int Size, string Password)
		{
			return DoDetectKeyFileFormat(MetaClass.Instance, Buffer, Index, Size, Password);
		}
	}
}
