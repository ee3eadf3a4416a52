using System.IO;
using System.IO.Compression;

using SBAES;
using SBALEPublic;
using SBALEStatus;
using SBAlgorithm;
using SBAlgorithmDescriptorTable;
using SBAsn1;
using SBAsn1Tree;
using SBASF;
using SBASN1ComPartBase;
using SBASN1Objects;
using SBAsnUtils;
using SBCache;
using SBCertValidation;
using SBCertificateRemoteDataDecoding;
using SBCertificateRemoteDataDecodingEvents;
using SBCertificateStringCoding;
using SBCertificateValidationStructures;
using SBCheckedList;
using SBCipher;
using SBCluster;
using SBCompression;
using SBConstants;
using SBCoreCertVal;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBDateTime;
using SBDecompressedStream;
using SBDeflate;
using SBDeviceHelper;
using SBDictionary;
using SBDigest;
using SBDigestInfo;
using SBEndianUtils;
using SBGOSTPrivateKeyCoding;
using SBHashFunction;
using SBHashTable;
using SBHuffman;
using SBInflate;
using SBLZ77;
using SBList;
using SBLittleEndian;
using SBMath;
using SBMerkleTreeBuilder;
using SBPKCS10;
using SBPKCS11Defs;
using SBPKCS8;
using SBPublicKeyCrypto;
using SBPublicTypes;
using SBPublicTypes1;
using SBRC2;
using SBRSA;
using SBRandom;
using SBReedSolomon;
using SBRevocationCheck;
using SBRevocationInfo;
using SBStrUtils;
using SBTSPCommon;
using SBTSPCommonIntf;
using SBTrustedStore;
using SBTypes;
using SBTypes1;
using SBUtils;
using SBVCLUtils;
using SBWinCertStorage;
using SBWinUtils;
using SBX509;
using SBX509Store;
using SBX509Validation;
using SBXMLConsts;
using SBXMLDefs;
using SBXMLNSManager;
using SBXMLTree;
using SBZlib;

namespace nsoftware.WinSSH
{
	/// <summary>
	///   Module for loading and working with certificate requests (PKCS#10).
	/// </summary>
	/// <remarks>
	///   The CertificateRequest class represents a certificate request (PKCS#10), providing access to its encoding, key material, algorithms, subject and key usage.
	/// </remarks>
	[sbx200jd("CertificateRequest", 258, "")]
	public partial class CertificateRequest : sbx200hl
	{
		// internal native object
		protected internal SBPKCS10.TElCertificateRequest nativeRequest;

		protected internal string keyAlgorithm;

		protected internal string hashAlgorithm;

		protected internal string curve;


		#region Properties
		/// <summary>
		///   Returns the certificate request encoded in PKCS#10 format.
		/// </summary>
		public byte[] Bytes
		{
			get {
				return GetBytes();
			}
		}


		/// <summary>
		///   The curve name.
		/// </summary>
		public string Curve
		{
			get {
				return GetCurve();
			}
			set {
				SetCurve(value);
			}
		}


		/// <summary>
		///   The binary encoding of the certificate private key.
		/// </summary>
		public byte[] PrivateKeyBytes
		{
			get {
				return GetPrivateKeyBytes();
			}
		}


		/// <summary>
		///   The binary encoding of the certificate public key.
		/// </summary>
		public byte[] PublicKeyBytes
		{
			get {
				return GetPublicKeyBytes();
			}
		}


		/// <summary>
		///   <para> Returns true if the certficate request signature is valid. </para>
		/// </summary>
		public bool Valid
		{
			get {
				return Validate();
			}
		}


		/// <summary>
		///   Returns true if the public key is valid.
		/// </summary>
		public bool KeyValid
		{
			get {
				return IsKeyValid();
			}
		}


		/// <summary>
		///   The key algorithm that will be used in the certificate request. 
		/// </summary>
		public string KeyAlgorithm
		{
			get {
				return GetKeyAlgorithm();
			}
			set {
				SetKeyAlgorithm(value);
			}
		}


		/// <summary>
		///   Return the signature algorithm that will be used in the certificate request.
		/// </summary>
		public string SigAlgorithm
		{
			get {
				return GetSigAlgorithm();
			}
		}


		/// <summary>
		///   The hash algorithm that will be used in the certificate request. 
		/// </summary>
		public string HashAlgorithm
		{
			get {
				return GetHashAlgorithm();
			}
			set {
				SetHashAlgorithm(value);
			}
		}


		/// <summary>
		///   The number of bits in the certificate request's public key.
		/// </summary>
		public int KeyBits
		{
			get {
				return GetKeyBits();
			}
		}


		/// <summary>
		///   The RSA Modulus. Available only when the KeyAlgorithm is RSA.
		/// </summary>
		public byte[] RSAModulus
		{
			get {
				return GetRSAModulus();
			}
		}


		/// <summary>
		///   The RSA public exponent. Available only when the KeyAlgorithm is RSA.
		/// </summary>
		public byte[] RSAExponent
		{
			get {
				return GetRSAExponent();
			}
		}


		/// <summary>
		///   The subject of the certificate request.
		/// </summary>
		public string SubjectRDN
		{
			get {
				return GetSubjectRDN();
			}
			set {
				SetSubjectRDN(value);
			}
		}


		/// <summary>
		///   The subject of the certificate request.
		/// </summary>
		public string Subject
		{
			get {
				return GetSubject();
			}
		}


		/// <summary>
		///   The KeyUsage extension value.
		/// </summary>
		public int KeyUsage
		{
			get {
				return GetKeyUsage();
			}
			set {
				SetKeyUsage(value);
			}
		}


		/// <summary>
		///   Returns the inner Native %PKCS10 object
		/// </summary>
		[sbx200je(false)]
		public SBPKCS10.TElCertificateRequest NativeRequest
		{
			get {
				return nativeRequest;
			}
		}


		#endregion

		#region Methods
		/// <summary>
		///   Used to pass properties for a new instance of CertificateRequest.
		/// </summary>
		public override void j(sbx200hl source)
		{
			// Copying from anything other than a CertificateRequest is rejected before any field
			// is touched, so a partial copy never happens on a type mismatch.
			if (!(source is CertificateRequest))
				sbx200jo.c();
			// The native request is copied first, then the cached strings; the cached values must
			// travel with it, because the getters prefer them over values derived from the native
			// object.
			nativeRequest.Assign((source as CertificateRequest).nativeRequest);
			keyAlgorithm = (source as CertificateRequest).keyAlgorithm;
			hashAlgorithm = (source as CertificateRequest).hashAlgorithm;
			curve = (source as CertificateRequest).curve;
		}


		// <returns> The newly created object. </returns>
		public override sbx200hl i()
		{
			sbx200hl result = new CertificateRequest();
			return result;
		}


		/// <summary>
		///   Returns the certificate request encoded in PKCS#10 format.
		/// </summary>
		/// <remarks>
		///   Use the Bytes property to retrieve the binary encoding of the certificate request. After loading a certificate request, the Bytes property will contain the necessary information to transmit this request to a certificate authority. 
		/// </remarks>
		public byte[] GetBytes()
		{
			byte[] result = nativeRequest.SaveToBuffer();
			return result;
		}


		/// <summary>
		///   The curve name.
		/// </summary>
		/// <remarks>
		///   Use this property to retrieve or set a EC curve name, if the public key algorithm is the ECC algoirithm. 
		/// </remarks>
		public string GetCurve()
		{
			// An empty or null cached curve counts as unset, so the name is derived from the EC
			// key material and then cached; setting Curve to a non-empty value overrides the
			// derived name on every later read.
			string tmp0 = curve;
			if (tmp0 == null || tmp0.Length == 0)
			{
				if (nativeRequest.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
				{
					curve = sbx200kj.a((nativeRequest.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve);
					string tmp1 = curve;
					// When the curve has no name mapping, the dotted OID string of the curve is
					// used instead, so callers may see either form.
					if (tmp1 == null || tmp1.Length == 0)
						curve = SBStrUtils.__Global.OIDToStr((nativeRequest.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
				}
			}
			string result = curve;
			return result;
		}


		public void SetCurve(string value)
		{
			curve = value;
		}


		/// <summary>
		///   The binary encoding of the certificate private key.
		/// </summary>
		/// <remarks>
		///   Use this property to access the binary encoding of the private key associated with the certificate request. 
		/// </remarks>
		public byte[] GetPrivateKeyBytes()
		{
			byte[] result = nativeRequest.SaveKeyToBuffer();
			return result;
		}


		/// <summary>
		///   The binary encoding of the certificate public key.
		/// </summary>
		/// <remarks>
		///   Use this property to access the binary encoding of the public key associated with the certificate request. 
		/// </remarks>
		public byte[] GetPublicKeyBytes()
		{
			byte[] result;
			// A request without key material yields the library's empty-result value instead of
			// throwing, matching the RSA getters below.
			if (nativeRequest.KeyMaterial != null)
				result = nativeRequest.KeyMaterial.SavePublic();
			else
				result = sbx200jo.h();
			return result;
		}


		/// <summary>
		///   Validates the certificate request.
		/// </summary>
		/// <returns>
		///   true if the certificate request signature is valid, and false otherwise.
		/// </returns>
		/// <remarks>
		///   Use this method to validate the certificate request. 
		/// </remarks>
		public bool Validate()
		{
			bool result = nativeRequest.ValidateSignature();
			return result;
		}


		/// <summary>
		///   Returns whether a public key is valid.
		/// </summary>
		/// <returns>
		///   true if the public key is valid, and false otherwise.
		/// </returns>
		/// <remarks>
		///   Use this method to determine if the public key in the certificate request is valid.
		/// </remarks>
		public bool IsKeyValid()
		{
			// KeyMaterial is dereferenced with no null check, so this throws for a request that
			// has no key material, unlike GetPublicKeyBytes.
			bool result = nativeRequest.KeyMaterial.Valid;
			return result;
		}


		/// <summary>
		///   The key algorithm that will be used in the certificate request. 
		/// </summary>
		/// <remarks>
		///   Use this property to get or set the key algorithm that will be used in the certificate request. 
		///   <para>Possible values are: <I>RSA, 1.2.840.113549.1.1.1, DSA, 1.2.840.10040.4.1, ECDSA, 1.2.840.10045.2.1, GOST3410, 1.2.643.2.2.20, and GOST3410_2012_256, 1.2.643.7.1.1.1.1, GOST3410_2012_512, 1.2.643.7.1.1.1.2, EdDSA, 1.3.101.112</I></para>
		/// </remarks>
		public string GetKeyAlgorithm()
		{
			string tmp0 = keyAlgorithm;
			string result;
			if (tmp0 == null || tmp0.Length == 0)
			{
				// An empty cached key algorithm means "not set", so the name is derived from the
				// request's public key algorithm and stored; after that, the stored value is
				// returned even if the loaded request changes, until SetKeyAlgorithm resets it.
				keyAlgorithm = sbx200kj.b(nativeRequest.PublicKeyAlgorithm);
				result = keyAlgorithm;
			}
			else
			{
				result = keyAlgorithm;
			}
			return result;
		}


		public void SetKeyAlgorithm(string value)
		{
			keyAlgorithm = value;
		}


		/// <summary>
		///   Return the signature algorithm that will be used in the certificate request.
		/// </summary>
		/// <remarks>
		///   Use this property to retrieve the algorithm that will be used to sign the certificate request.
		///   <para>Possible values are: <I>MD2RSA, MD5RSA, SHA1RSA, SHA256RSA, SHA384RSA, SHA512RSA, SHA1DSA, SHA256DSA, SHA224DSA, ECDSA_SHA1, ECDSA_SHA224, ECDSA_SHA256, ECDSA_SHA384, ECDSA_SHA512, GOST3411_94, GOST3411_2012_256, GOST3411_2012_512 </I></para>
		/// </remarks>
		public string GetSigAlgorithm()
		{
			string result = sbx200kj.b(nativeRequest.SignatureAlgorithm);
			return result;
		}


		/// <summary>
		///   The hash algorithm that will be used in the certificate request. 
		/// </summary>
		/// <remarks>
		///   Use this property to get or set the hash algorithm that will be used in the certificate request. 
		/// </remarks>
		public string GetHashAlgorithm()
		{
			// No fallback to the loaded request: this stays empty until set, unlike KeyAlgorithm
			// and Curve.
			string result = hashAlgorithm;
			return result;
		}


		public void SetHashAlgorithm(string value)
		{
			hashAlgorithm = value;
		}


		/// <summary>
		///   The number of bits in the certificate request's public key.
		/// </summary>
		/// <remarks>
		///   Use this property to retrieve the key size of the public key (in bits) that is associated with the certificate request.
		/// </remarks>
		public int GetKeyBits()
		{
			int result = nativeRequest.PublicKeySize;
			return result;
		}


		/// <summary>
		///   The RSA Modulus. Available only when the KeyAlgorithm is RSA.
		/// </summary>
		/// <remarks>
		///   Use this property to retrieve the RSA public key modulus. This property is only available when the public key algorithm is RSA.
		/// </remarks>
		public byte[] GetRSAModulus()
		{
			byte[] result;
			// Only RSA key material carries a modulus; every other key type, and a missing key,
			// yields the empty-result value.
			if (nativeRequest.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
				result = (nativeRequest.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
			else
				result = sbx200jo.h();
			return result;
		}


		/// <summary>
		///   The RSA public exponent. Available only when the KeyAlgorithm is RSA.
		/// </summary>
		/// <remarks>
		///   Use this property to retrieve the RSA public key exponent. This property is only available when the public key algorithm is RSA.
		/// </remarks>
		public byte[] GetRSAExponent()
		{
			byte[] result;
			// Same rule as the modulus: non-RSA or absent key material yields the empty-result
			// value.
			if (nativeRequest.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
				result = (nativeRequest.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicExponent;
			else
				result = sbx200jo.h();
			return result;
		}


		/// <summary>
		///   The subject of the certificate request.
		/// </summary>
		/// <remarks>
		///   The Name attribute is used to get or set the subject field in the certificate request. The subject field should conform to the format for subject names for X.500 distinguished names. 
		///   <para>The subject of the X.509 certificate should be specified as a string. For example, if the subject's common name is "Sample User" and the subject's organization is "Example, Incorporated," this property should be set to "CN=Sample User;O=Example, Incorporated" </para>
		/// </remarks>
		public string GetSubjectRDN()
		{
			string result = nativeRequest.Subject.SaveToDNString();
			return result;
		}


		public void SetSubjectRDN(string value)
		{
			// The second argument is passed as true to the native parser; the string uses the DN
			// form that SaveToDNString produces, so a value read from SubjectRDN can be written
			// back.
			nativeRequest.Subject.LoadFromDNString(value, true);
		}


		/// <summary>
		///   The subject of the certificate request.
		/// </summary>
		public string GetSubject()
		{
			// The subject is converted from the native request's subject name.
			string result = sbx200kj.a(nativeRequest.Subject);
			return result;
		}


		/// <summary>
		///   The KeyUsage extension value.
		/// </summary>
		/// <remarks>
		///   Use KeyUsage to access or set the KeyUsage extension value. This will override the current KeyUsage value for the request.
		///   <para>Possible values are:</para>
		///   <para><I>adkDigitalSignature = &H1, adkNonRepudiation = &H2, adkKeyEncipherment = &H4, adkDataEncipherment = &H8, adkKeyAgreement = &H10, adkKeyCertSign= &H20, adkCRLSign = &H40, adkEncipherOnly= &H80, adkDecipherOnly = &H100</I></para>
		/// </remarks>
		public int GetKeyUsage()
		{
			// Key usage is read from the request's extensions as an integer bit mask, using the
			// flag values listed in the remarks, for example 0x1 | 0x4 = 0x5 for digital signature
			// plus key encipherment.
			int result = sbx200kj.a(nativeRequest.Extensions);
			return result;
		}


		public void SetKeyUsage(int value)
		{
			// Writing the mask replaces the current key usage in the extensions rather than adding
			// to it.
			sbx200kj.a(value, nativeRequest.Extensions);
		}


		#endregion

		#region Constructors
		public CertificateRequest()
		{
			nativeRequest = new SBPKCS10.TElCertificateRequest(null);
			// Empty strings mark the cached algorithm names as unset, so the getters derive them
			// from the native request on first read.
			keyAlgorithm = "";
			hashAlgorithm = "";
		}


		// <summary>
		// Creates a new instance of CertificateRequest and loads the certificate request from the specified path.
		// </summary>
		[sbx200jg("", true)]
		public CertificateRequest(string path)
		{
			nativeRequest = new SBPKCS10.TElCertificateRequest(null);
			keyAlgorithm = "";
			hashAlgorithm = "";
			// The native request is created before loading so that a load failure still leaves an
			// object that cj can release.
			sbx200rj.a(nativeRequest, path);
		}


		// <summary>
		// Creates a new instance of CertificateRequest and loads the certificate request from the provided stream.
		// </summary>
		[sbx200jg("", true)]
		public CertificateRequest(Stream stream)
		{
			nativeRequest = new SBPKCS10.TElCertificateRequest(null);
			keyAlgorithm = "";
			hashAlgorithm = "";
			sbx200rj.a(nativeRequest, stream);
		}


		// <summary>
		// Creates a new instance of CertificateRequest and loads the certificate request from the provided byte array.
		// </summary>
		[sbx200jg("", true)]
		public CertificateRequest(byte[] buffer, int startIndex, int count)
		{
			nativeRequest = new SBPKCS10.TElCertificateRequest(null);
			keyAlgorithm = "";
			hashAlgorithm = "";
			// Only this constructor initialises curve; in the others it starts as null, which
			// GetCurve treats the same as empty.
			curve = "";
			sbx200rj.a(nativeRequest, buffer, startIndex, count);
		}


		#endregion

		#region Unmanaged methods


		// <summary>
		// Destroys an instance
		// </summary>
		public override void cj()
		{
			object tmpobj0 = nativeRequest;
			// The native request is released through a by-ref helper and the result is written
			// back, so the field ends up holding whatever the helper leaves in the reference, and
			// base cleanup runs last.
			sbx200jo.a(ref tmpobj0);
			nativeRequest = (SBPKCS10.TElCertificateRequest)tmpobj0;
			base.cj();
		}
		#endregion


	}

}
