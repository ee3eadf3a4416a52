/*
 * Maps the library's short and int codes for digest, signature and MAC algorithms to each other
 * and to algorithm URIs. It also computes digests and loads or saves key information from DOM
 * elements. Signature choice drives digest choice: ChooseSignatureMethodByCertificateAlgorithm
 * picks an xsm code from a key algorithm and a preferred digest, and
 * GetDigestMethodFromSignatureMethod recovers the digest that code implies.
 * DigestMethodToHashAlgorithm then gives the hash code that CalculateDigest passes to
 * TElHashFunction, and the URI functions translate the same codes to and from XML strings. The
 * only shared state is a lazily created RDN descriptor map and a tick counter.
 */
using System;

using SBArrayList;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBAlgorithmIdentifier;
using SBRSA;
using SBRSAKeyGen;
using SBDSAKeyGen;
using SBDSA;
using SBDH;
using SBDHKeyGen;
using SBECKeyGen;
using SBHashFunction;
using SBESTypes;
using SBUtils;
using SBCustomCertStorage;
using SBPKCS7Common;
using SBPublicKeyCryptoMessages;
using SBRandom;
using SBASN1Tree;
using SBASN1;
using SBSecureArray;
using SBPEM;
using SBMWOAEP;
using SBMGF1;
using SBStrUtils;
using SBEncoding;
using SBPSSParams;
using SBRSASSAPSS;
using SBRSASSAPSSKeyGen;
using SBX509;
using SBXMLUtils;
using SBXMLDefs;
using SBXMLCore;
using SBBlockCipher;
using SBPDF;
using SBWhirlpool;
using SBGOSTR341194;
using SBGOSTR34102012;
using SBDSS;

namespace SBXMLSec
{
	public partial class __Global
	{
		
		#region Constants
		
		public const TElXMLRDNCompatibilityMode RFC = TElXMLRDNCompatibilityMode.RFC;
		public const TElXMLRDNCompatibilityMode DotNET = TElXMLRDNCompatibilityMode.DotNET;
		public const TElXMLRDNCompatibilityMode Custom = TElXMLRDNCompatibilityMode.Custom;
		
		/// <summary>
		/// Digest method codes run 0 to 13 with no 7. A new code must be added to
		/// DigestMethodToHashAlgorithm, HashAlgorithmToDigestMethod, DigestMethodToURI and
		/// URIToDigestMethod together, or it will not round-trip.
		/// </summary>
		public const short xdmMD5 = 0;
		public const short xdmSHA1 = 1;
		public const short xdmSHA224 = 2;
		public const short xdmSHA256 = 3;
		public const short xdmSHA384 = 4;
		public const short xdmSHA512 = 5;
		public const short xdmRIPEMD160 = 6;
		public const short xdmGOST = 8;
		public const short xdmWhirlpool = 9;
		public const short xdmSHA3_224 = 10;
		public const short xdmSHA3_256 = 11;
		public const short xdmSHA3_384 = 12;
		public const short xdmSHA3_512 = 13;
		
		public const short xmtSig = 0;
		public const short xmtMAC = 1;
		
		/// <summary>
		/// These signature type codes are distinct powers of two (1, 2, 4), unlike the sequential
		/// groups around them.
		/// </summary>
		public const short xstDetached = 1;
		public const short xstEnveloping = 2;
		public const short xstEnveloped = 4;
		
		/// <summary>
		/// Signature method codes run 0 to 27 without gaps. Each has its own URI in
		/// SignatureMethodToURI and a digest in GetDigestMethodFromSignatureMethod. Each is claimed
		/// by exactly one of the five Is...SignatureMethod predicates.
		/// </summary>
		public const short xsmDSS = 0;
		public const short xsmRSA_MD5 = 1;
		public const short xsmRSA_SHA1 = 2;
		public const short xsmRSA_SHA256 = 3;
		public const short xsmRSA_SHA384 = 4;
		public const short xsmRSA_SHA512 = 5;
		public const short xsmRSA_RIPEMD160 = 6;
		public const short xsmECDSA_SHA1 = 7;
		public const short xsmGOST1994 = 8;
		public const short xsmGOST2001 = 9;
		public const short xsmRSA_SHA224 = 10;
		public const short xsmRSA_Whirlpool = 11;
		public const short xsmDSA_SHA256 = 12;
		public const short xsmECDSA_SHA224 = 13;
		public const short xsmECDSA_SHA256 = 14;
		public const short xsmECDSA_SHA384 = 15;
		public const short xsmECDSA_SHA512 = 16;
		public const short xsmECDSA_RIPEMD160 = 17;
		public const short xsmECDSA_Whirlpool = 18;
		public const short xsmRSA_PSS = 19;
		public const short xsmRSA_PSS_MD5_MGF1 = 20;
		public const short xsmRSA_PSS_SHA1_MGF1 = 21;
		public const short xsmRSA_PSS_SHA224_MGF1 = 22;
		public const short xsmRSA_PSS_SHA256_MGF1 = 23;
		public const short xsmRSA_PSS_SHA384_MGF1 = 24;
		public const short xsmRSA_PSS_SHA512_MGF1 = 25;
		public const short xsmRSA_PSS_RIPEMD160_MGF1 = 26;
		public const short xsmRSA_PSS_Whirlpool_MGF1 = 27;
		
		/// <summary>
		/// HMAC codes 0 to 6 line up with digest codes 0 to 6. The conversions still go through
		/// explicit switches, so both switches must change together.
		/// </summary>
		public const short xmmHMAC_MD5 = 0;
		public const short xmmHMAC_SHA1 = 1;
		public const short xmmHMAC_SHA224 = 2;
		public const short xmmHMAC_SHA256 = 3;
		public const short xmmHMAC_SHA384 = 4;
		public const short xmmHMAC_SHA512 = 5;
		public const short xmmHMAC_RIPEMD160 = 6;
		
		/// <summary>
		/// X.509 identifier codes are powers of two from 1 to 16, while the PGP codes that follow
		/// are plain 0 and 1.
		/// </summary>
		public const short xkidX509IssuerSerial = 1;
		public const short xkidX509SKI = 2;
		public const short xkidX509SubjectName = 4;
		public const short xkidX509Certificate = 8;
		public const short xkidX509CRL = 16;
		
		public const short xkidPGPKeyID = 0;
		public const short xkidPGPKeyPacket = 1;
		
		public const short xedtElement = 0;
		public const short xedtContent = 1;
		public const short xedtExternal = 2;
		
		public const short xem3DES = 0;
		public const short xemAES = 1;
		public const short xemCamellia = 2;
		public const short xemDES = 3;
		public const short xemRC4 = 4;
		public const short xemSEED = 5;
		public const short xemAES_GCM = 6;
		
		public const short xktRSA15 = 0;
		public const short xktRSAOAEP = 1;
		
		public const short xetKeyTransport = 0;
		public const short xetKeyWrap = 1;
		
		public const short xwm3DES = 0;
		public const short xwmAES128 = 1;
		public const short xwmAES192 = 2;
		public const short xwmAES256 = 3;
		public const short xwmCamellia128 = 4;
		public const short xwmCamellia192 = 5;
		public const short xwmCamellia256 = 6;
		public const short xwmSEED = 7;
		
		public const short xscDSIG = 0;
		public const short xscEBICS = 1;
		public const short xscEBICS_H3 = 2;
		public const short xscEBICS_H4 = 3;
		public const short xscEBICS_H5 = 4;
		
		public const short xekfRFC4050 = 0;
		public const short xekfDSIG11 = 1;
		
		public const short xeptInteger = 0;
		public const short xeptHex = 1;
		
		public const string SXMLReferenceNoContext = "Reference requires a context";
		public const string SXMLUnsupportedECFieldType = "Unsupported EC field type";
		public const string SXMLNotSupportedAlgorithm = "Unsupported algorithm";
		internal const string SXMLInternalError = "Internal error";
		internal const string SXMLInvalidPublicKey = "Invalid public key";
		internal const string SXMLTranformChainNoData = "Transform chain returned no data";
		internal const string SXMLUnsupportedHashAlgorithm = "Hash algorithm not supported";
		internal const string SXMLUnsupportedHMACMethod = "HMAC method not supported.";
		internal const string SXMLUnsupportedSignatureAlgorithm = "Signature algorithm not supported";
		internal const string SXMLUnsupportedPrimeNumberType = "Unsupported prime number type";
		internal const string SXMLUnsupportedCertificatePublicKeyAlg = "Unsupported certificate public key algorithm";
		internal const string SXMLNoSigningCertificate = "Signing Certificate not present in the Certificate Storage";
		internal const string SXMLUnsupportedMaskGenerationFunction = "Mask generation function is unknown or unsupported: {0}";
		internal const string SXMLWrongRdnValue = "Wrong RDN value format";
		
		/// <summary>
		/// Equals xdmSHA256.
		/// </summary>
		internal const short DefaultDigestMethod = 3;
		internal const int DefaultMaskGenerationFunction = 513;
		internal const int DefaultSaltLength = 32;
		internal const int DefaultTrailerField = 1;
		
		#endregion
		
		#region Internal declarations
		
		
		/// <summary>
		/// Built on first use by RDNDescriptorMap and shared afterwards by FormatRDN and
		/// ExtractRDN. It is assigned only while the global lock is held.
		/// </summary>
		internal static TElXMLDescriptorMap G_RDNDescriptorMap = null;
		
		
		/// <summary>
		/// Raised by one on each TickCounter call.
		/// </summary>
		internal static long G_TickCounter = (long)(0);
		
		#endregion
		
		#region External declarations
		
		
		/// <summary>
		/// Keeps one zero byte before the first nonzero byte, as the two-argument overload does
		/// with KeepTrailingZero true.
		/// </summary>
		public static byte[] ToCryptoBinary(byte[] Buf)
		{
			byte[] Result = default(byte[]);
			Result = ToCryptoBinary(Buf, true);
			return Result;
		}
		
		/// <summary>
		/// Strips leading zero bytes. With KeepTrailingZero true one zero is left in front:
		/// {0,0,0,5} becomes {0,5} and {0,0} becomes {0}. With it false all zeros go: {0,5} becomes
		/// {5} and {0,0} becomes an empty array. When nothing is removed, the input array itself is
		/// returned rather than a new one, for null, empty, {5}, or {0,5} with KeepTrailingZero
		/// true.
		/// </summary>
		public static byte[] ToCryptoBinary(byte[] Buf, bool KeepTrailingZero)
		{
		    byte[] Result = default(byte[]);
			int Len = 0;
			int Idx = 0;
			Len = (Buf != null ? Buf.Length : 0);
			// Idx ends at the number of leading zero bytes, or at Len when every byte is zero.
			while (Idx < Len) {
				if ((Buf[Idx] == 0)) {
					Idx++;
				} else {
					break;
				}
			}
			// Copying is needed when more than one zero leads, or when any zero leads and none is
			// to be kept.
			if ((Idx > 1) || (!KeepTrailingZero && (Idx > 0))) {
				if (KeepTrailingZero) {
					// Stepping back one makes the last leading zero the first byte copied.
					Idx--;
				}
				Len -= Idx;
				SBUtils.__Global.SetLength(ref Result, Len);
				if (Len > 0) {
					SBUtils.__Global.SBMove(Buf, Idx, Result, 0, Len);
				}
			} else {
				Result = Buf;
			}
				
			return Result;
		}
		
		public static TElXMLDOMElement FindChildElementEnc(TElXMLDOMElement Element, string Name)
		{
			TElXMLDOMElement Result = default(TElXMLDOMElement);
			Result = SBXMLUtils.__Global.FindChildElement(Element, Name, "http://www.w3.org/2001/04/xmlenc#", "xenc");
			return Result;
		}
		
		public static TElXMLDOMElement FindChildElementSig(TElXMLDOMElement Element, string Name)
		{
			TElXMLDOMElement Result = default(TElXMLDOMElement);
			Result = SBXMLUtils.__Global.FindChildElement(Element, Name, "http://www.w3.org/2000/09/xmldsig#", "ds");
			return Result;
		}
		
		/// <summary>
		/// Unlike the Enc and Sig lookups, the namespace comes from the caller and the prefix
		/// passed on is empty.
		/// </summary>
		public static TElXMLDOMElement FindChildElementXAdES(TElXMLDOMElement Element, string Name, string NamespaceURI)
		{
			TElXMLDOMElement Result = default(TElXMLDOMElement);
			Result = SBXMLUtils.__Global.FindChildElement(Element, Name, NamespaceURI, "");
			return Result;
		}
		
		/// <summary>
		/// Uses null parameters, manager and provider.
		/// </summary>
		public static byte[] CalculateDigest(byte[] Buf, short aMethod)
		{
			byte[] Result = default(byte[]);
			Result = CalculateDigest(Buf, aMethod, (TElCustomCryptoProviderManager)null, (TElCustomCryptoProvider)null);
			return Result;
		}
		
		/// <summary>
		/// An unknown aMethod makes DigestMethodToHashAlgorithm throw before any hash object
		/// exists. A null or empty Buf skips Update, so the result is the digest of empty input.
		/// </summary>
		public static byte[] CalculateDigest(byte[] Buf, short aMethod, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov = null)
		{
		    byte[] Result = default(byte[]);
			TElHashFunction Hash = default(TElHashFunction);
			int Len = 0;
			SBUtils.__Global.SetLength(ref Result, (int)(0));
			Len = (Buf != null ? Buf.Length : 0);
			Hash = new TElHashFunction(DigestMethodToHashAlgorithm(aMethod), (TElCPParameters)null, Manager, Prov);
			try {
				if (Len > 0) {
					Hash.Update(Buf, 0, Len);
				}
				Result = Hash.Finish();
			} finally {
				{
					// The hash object is freed whether Finish returns or throws.
					object __o = Hash;
					SBUtils.__Global.FreeAndNil(ref __o);
					Hash = (TElHashFunction)__o;
				}
			}
			return Result;
		}
		
		public static byte[] CalculateDigest(byte[] Buf, short aMethod, TElXMLAlgorithmParameters Parameters, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov = null)
		{
		    byte[] Result = default(byte[]);
			TElHashFunction Hash = default(TElHashFunction);
			TElCPParameters Params = default(TElCPParameters);
			int Len = 0;
			SBUtils.__Global.SetLength(ref Result, (int)(0));
			Len = (Buf != null ? Buf.Length : 0);
			Params = null;
			if (Parameters != null) {
				// The parameter object obtained here is freed together with the hash in the
				// finally block, so this method owns it. Parameters itself is not freed.
				Params = Parameters.GetCryptoProviderParameters();
			}
			Hash = new TElHashFunction(DigestMethodToHashAlgorithm(aMethod), Params, Manager, Prov);
			try {
				if (Len > 0) {
					Hash.Update(Buf, 0, Len);
				}
				Result = Hash.Finish();
			} finally {
				{
					object __o = Hash;
					SBUtils.__Global.FreeAndNil(ref __o);
					Hash = (TElHashFunction)__o;
					__o = Params;
					SBUtils.__Global.FreeAndNil(ref __o);
					Params = (TElCPParameters)__o;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Hashes what UpdateStream takes from Stream for Count. Like CalculateDigest, it frees the
		/// hash on every exit path and throws for an unknown aMethod before creating it.
		/// </summary>
		public static byte[] CalculateDigestStream(System.IO.Stream Stream, long Count, short aMethod, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
		    byte[] Result = default(byte[]);
			TElHashFunction Hash = default(TElHashFunction);
			SBUtils.__Global.SetLength(ref Result, (int)(0));
			Hash = new TElHashFunction(DigestMethodToHashAlgorithm(aMethod), (TElCPParameters)null, Manager, Prov);
			try {
				Hash.UpdateStream(Stream, Count);
				Result = Hash.Finish();
			} finally {
				{
					object __o = Hash;
					SBUtils.__Global.FreeAndNil(ref __o);
					Hash = (TElHashFunction)__o;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Exact inverse of HashAlgorithmToDigestMethod: each xdm code maps to one hash code and
		/// back. The SHA-3 targets are not in ascending order (224 to 28943, 256 to 28946, 384 to
		/// 28944, 512 to 28945), so edit both tables in step. Values without a case, such as 7,
		/// throw 725763.
		/// </summary>
		public static int DigestMethodToHashAlgorithm(short DigestMethod)
		{
		    int Result = 0;
			
			switch (DigestMethod)
			{
				case xdmMD5:
				{
					Result = 28930;
					break;
				}
				
				case xdmSHA1:
				{
					Result = 28929;
					break;
				}
				
				case xdmSHA224:
				{
					Result = 28935;
					break;
				}
				
				case xdmSHA256:
				{
					Result = 28932;
					break;
				}
				
				case xdmSHA384:
				{
					Result = 28933;
					break;
				}
				
				case xdmSHA512:
				{
					Result = 28934;
					break;
				}
				
				case xdmRIPEMD160:
				{
					Result = 28937;
					break;
				}
				
				case xdmGOST:
				{
					Result = 28940;
					break;
				}
				
				case xdmWhirlpool:
				{
					Result = 28941;
					break;
				}
				
				case xdmSHA3_224:
				{
					Result = 28943;
					break;
				}
				
				case xdmSHA3_256:
				{
					Result = 28946;
					break;
				}
				
				case xdmSHA3_384:
				{
					Result = 28944;
					break;
				}
				
				case xdmSHA3_512:
				{
					Result = 28945;
					break;
				}
				
				default:
				{
					throw new EElXMLSecurityError(725763, SXMLUnsupportedHashAlgorithm);
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// Unlike the other conversions, an unknown code does not throw here. It leaves
		/// EmptyXMLString, which callers must check for.
		/// </summary>
		public static string DigestMethodToURI(short DigestMethod)
		{
		    string Result = SBXMLDefs.__Global.EmptyXMLString;
			
			switch (DigestMethod)
			{
				case xdmMD5:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#md5";
					break;
				}
				
				case xdmSHA1:
				{
					Result = "http://www.w3.org/2000/09/xmldsig#sha1";
					break;
				}
				
				case xdmSHA224:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#sha224";
					break;
				}
				
				case xdmSHA256:
				{
					// SHA-256 is always written with the xmlenc URI. URIToDigestMethod also
					// accepts an xmldsig#sha256 form that this method never produces.
					Result = "http://www.w3.org/2001/04/xmlenc#sha256";
					break;
				}
				
				case xdmSHA384:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#sha384";
					break;
				}
				
				case xdmSHA512:
				{
					Result = "http://www.w3.org/2001/04/xmlenc#sha512";
					break;
				}
				
				case xdmRIPEMD160:
				{
					Result = "http://www.w3.org/2001/04/xmlenc#ripemd160";
					break;
				}
				
				case xdmGOST:
				{
					// The GOST URI is the DefaultVersion of a shared definition rather than a
					// literal.
					Result = SBXMLDefs.__Global.xmlDigestMethodGOSTR3411.DefaultVersion;
					break;
				}
				
				case xdmWhirlpool:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#whirlpool";
					break;
				}
				
				case xdmSHA3_224:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha3-224";
					break;
				}
				
				case xdmSHA3_256:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha3-256";
					break;
				}
				
				case xdmSHA3_384:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha3-384";
					break;
				}
				
				case xdmSHA3_512:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha3-512";
					break;
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// Matching uses exact, case-sensitive ==, except GOST, which goes through IsEqual. Unknown
		/// URIs raise EElXMLError, while the numeric conversions raise EElXMLSecurityError with the
		/// same code 725763.
		/// </summary>
		public static short URIToDigestMethod(string DigestMethod)
		{
		    short Result = 0;
			
			if (DigestMethod == "http://www.w3.org/2001/04/xmldsig-more#md5")
			{
				Result = xdmMD5;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2000/09/xmldsig#sha1")
			{
				Result = xdmSHA1;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2001/04/xmldsig-more#sha224")
			{
				Result = xdmSHA224;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2001/04/xmlenc#sha256")
			{
				Result = xdmSHA256;
				return Result;
			}
			
			// A second spelling for SHA-256. Both spellings map to xdmSHA256, so reading and then
			// writing replaces this URI with the xmlenc one.
			if (DigestMethod == "http://www.w3.org/2000/09/xmldsig#sha256")
			{
				Result = xdmSHA256;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2001/04/xmldsig-more#sha384")
			{
				Result = xdmSHA384;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2001/04/xmlenc#sha512")
			{
				Result = xdmSHA512;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2001/04/xmlenc#ripemd160")
			{
				Result = xdmRIPEMD160;
				return Result;
			}
			
			if (SBXMLDefs.__Global.xmlDigestMethodGOSTR3411.IsEqual(DigestMethod))
			{
				Result = xdmGOST;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#whirlpool")
			{
				Result = xdmWhirlpool;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#sha3-224")
			{
				Result = xdmSHA3_224;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#sha3-256")
			{
				Result = xdmSHA3_256;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#sha3-384")
			{
				Result = xdmSHA3_384;
				return Result;
			}
			
			if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#sha3-512")
			{
				Result = xdmSHA3_512;
				return Result;
			}
			
			throw new EElXMLError(725763, SXMLUnsupportedHashAlgorithm);
		}
		
		/// <summary>
		/// Exact inverse of DigestMethodToHashAlgorithm; any hash code not produced there throws
		/// 725763.
		/// </summary>
		public static short HashAlgorithmToDigestMethod(int HashAlgorithm)
		{
		    short Result = 0;
			
			switch (HashAlgorithm)
			{
				case 28930:
				{
					Result = xdmMD5;
					break;
				}
				
				case 28929:
				{
					Result = xdmSHA1;
					break;
				}
				
				case 28935:
				{
					Result = xdmSHA224;
					break;
				}
				
				case 28932:
				{
					Result = xdmSHA256;
					break;
				}
				
				case 28933:
				{
					Result = xdmSHA384;
					break;
				}
				
				case 28934:
				{
					Result = xdmSHA512;
					break;
				}
				
				case 28937:
				{
					Result = xdmRIPEMD160;
					break;
				}
				
				case 28940:
				{
					Result = xdmGOST;
					break;
				}
				
				case 28941:
				{
					Result = xdmWhirlpool;
					break;
				}
				
				case 28943:
				{
					Result = xdmSHA3_224;
					break;
				}
				
				case 28946:
				{
					Result = xdmSHA3_256;
					break;
				}
				
				case 28944:
				{
					Result = xdmSHA3_384;
					break;
				}
				
				case 28945:
				{
					Result = xdmSHA3_512;
					break;
				}
				
				default:
				{
					throw new EElXMLSecurityError(725763, SXMLUnsupportedHashAlgorithm);
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// Every xsm value from 0 to 27 has a case. Plain xsmRSA_PSS names no digest and resolves
		/// to SHA-256, xsmDSS resolves to SHA-1, and both GOST methods resolve to xdmGOST.
		/// </summary>
		public static short GetDigestMethodFromSignatureMethod(short SignatureMethod)
		{
			 short Result = 0;
			
			switch (SignatureMethod)
			{
				case xsmDSS:
				{
					Result = xdmSHA1;
					break;
				}
				
				case xsmRSA_SHA1:
				{
					Result = xdmSHA1;
					break;
				}
				
				case xsmRSA_MD5:
				{
					Result = xdmMD5;
					break;
				}
				
				case xsmRSA_SHA256:
				{
					Result = xdmSHA256;
					break;
				}
				
				case xsmRSA_SHA384:
				{
					Result = xdmSHA384;
					break;
				}
				
				case xsmRSA_SHA512:
				{
					Result = xdmSHA512;
					break;
				}
				
				case xsmRSA_RIPEMD160:
				{
					Result = xdmRIPEMD160;
					break;
				}
				
				case xsmECDSA_SHA1:
				{
					Result = xdmSHA1;
					break;
				}
				
				case xsmGOST1994:
				{
					Result = xdmGOST;
					break;
				}
				
				case xsmGOST2001:
				{
					Result = xdmGOST;
					break;
				}
				
				case xsmRSA_SHA224:
				{
					Result = xdmSHA224;
					break;
				}
				
				case xsmRSA_Whirlpool:
				{
					Result = xdmWhirlpool;
					break;
				}
				
				case xsmDSA_SHA256:
				{
					Result = xdmSHA256;
					break;
				}
				
				case xsmECDSA_SHA224:
				{
					Result = xdmSHA224;
					break;
				}
				
				case xsmECDSA_SHA256:
				{
					Result = xdmSHA256;
					break;
				}
				
				case xsmECDSA_SHA384:
				{
					Result = xdmSHA384;
					break;
				}
				
				case xsmECDSA_SHA512:
				{
					Result = xdmSHA512;
					break;
				}
				
				case xsmECDSA_RIPEMD160:
				{
					Result = xdmRIPEMD160;
					break;
				}
				
				case xsmECDSA_Whirlpool:
				{
					Result = xdmWhirlpool;
					break;
				}
				
				case xsmRSA_PSS:
				{
					Result = xdmSHA256;
					break;
				}
				
				case xsmRSA_PSS_MD5_MGF1:
				{
					Result = xdmMD5;
					break;
				}
				
				case xsmRSA_PSS_SHA1_MGF1:
				{
					Result = xdmSHA1;
					break;
				}
				
				case xsmRSA_PSS_SHA224_MGF1:
				{
					Result = xdmSHA224;
					break;
				}
				
				case xsmRSA_PSS_SHA256_MGF1:
				{
					Result = xdmSHA256;
					break;
				}
				
				case xsmRSA_PSS_SHA384_MGF1:
				{
					Result = xdmSHA384;
					break;
				}
				
				case xsmRSA_PSS_SHA512_MGF1:
				{
					Result = xdmSHA512;
					break;
				}
				
				case xsmRSA_PSS_RIPEMD160_MGF1:
				{
					Result = xdmRIPEMD160;
					break;
				}
				
				case xsmRSA_PSS_Whirlpool_MGF1:
				{
					Result = xdmWhirlpool;
					break;
				}
				
				default:
				{
					throw new EElXMLSecurityError(725763, SXMLUnsupportedHashAlgorithm);
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// DigestMethod is a preference. Where a key group has no method for it, a fallback is
		/// chosen, and GetDigestMethodFromSignatureMethod on the result gives the digest really
		/// used. For example, EC with xdmMD5 yields xsmECDSA_SHA1, so SHA-1 is used. RSA with
		/// UsePSS and xdmSHA3_256 yields xsmRSA_PSS, which hashes with SHA-256. Key algorithm
		/// values outside the listed groups throw 725791.
		/// </summary>
		public static short ChooseSignatureMethodByCertificateAlgorithm(int PublicKeyAlgorithm, short DigestMethod, bool UsePSS)
		{
		    short Result = 0;
			
			switch (PublicKeyAlgorithm)
			{
				// DSA
				case 4:
				case 5:
				{

					// Only SHA-256 selects the DSA-SHA256 method. Any other digest, SHA-512
					// included, gets xsmDSS, which hashes with SHA-1.
					if (DigestMethod == xdmSHA256)
						Result = xsmDSA_SHA256;
					else
						Result = xsmDSS;
					
					break;
				}
				
				// EC
				case 21:
				{

					switch (DigestMethod)
					{
						case xdmSHA256: Result = xsmECDSA_SHA256; break;
						case xdmSHA1: Result = xsmECDSA_SHA1;		break;
						case xdmSHA224: Result = xsmECDSA_SHA224; break;
						case xdmSHA384: Result = xsmECDSA_SHA384; break;
						case xdmSHA512: Result = xsmECDSA_SHA512; break;
						case xdmRIPEMD160: Result = xsmECDSA_RIPEMD160; break;
						case xdmWhirlpool: Result = xsmECDSA_Whirlpool; break;
						// MD5, GOST and SHA-3 digests fall back to ECDSA with SHA-1.
						default: Result = xsmECDSA_SHA1; break;
					}
					
					break;
				}
				
				// RSA
				case 0:
				case 11:
				case 12:
				{

					if (UsePSS)
					{
                        switch(DigestMethod)
                        {
							case xdmSHA1: Result = xsmRSA_PSS_SHA1_MGF1; break;
							case xdmSHA256: Result = xsmRSA_PSS_SHA256_MGF1; break;
							case xdmSHA224: Result = xsmRSA_PSS_SHA224_MGF1; break;
							case xdmSHA384: Result = xsmRSA_PSS_SHA384_MGF1; break;
							case xdmSHA512: Result = xsmRSA_PSS_SHA512_MGF1; break;
							case xdmMD5: Result = xsmRSA_PSS_MD5_MGF1; break;
							case xdmRIPEMD160: Result = xsmRSA_PSS_RIPEMD160_MGF1; break;
							case xdmWhirlpool: Result = xsmRSA_PSS_Whirlpool_MGF1; break;
							// GOST and SHA-3 digests fall back to the plain PSS method.
							default: Result = xsmRSA_PSS; break;
                        }
					}
					else
					{
                        switch(DigestMethod)
                        {
							case xdmSHA256: Result = xsmRSA_SHA256; break;
							case xdmSHA1: Result = xsmRSA_SHA1; break;
							case xdmSHA224: Result = xsmRSA_SHA224; break;
							case xdmSHA384: Result = xsmRSA_SHA384; break;
							case xdmSHA512: Result = xsmRSA_SHA512; break;
							case xdmMD5: Result = xsmRSA_MD5; break;
							case xdmRIPEMD160: Result = xsmRSA_RIPEMD160; break;
							case xdmWhirlpool: Result = xsmRSA_Whirlpool; break;
							// GOST and SHA-3 digests fall back to RSA with SHA-1.
							default: Result = xsmRSA_SHA1; break;
                        }
					}
					
					break;
				}
				
				// GOST R 34.10-94
				case 23:
				case 25:
				{
					// Both GOST groups ignore DigestMethod and UsePSS.
					Result = xsmGOST1994;
					break;
				}
				
				// GOST R 34.10-2001
				case 24:
				case 26:
				{
					Result = xsmGOST2001;
					break;
				}
				
				default:
				{
					throw new EElXMLSecurityError(725791, SXMLUnsupportedCertificatePublicKeyAlg);
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// Each of the 28 xsm codes has a distinct URI, and any other value throws 725779. This
		/// differs from DigestMethodToURI, which returns an empty string.
		/// </summary>
		public static string SignatureMethodToURI(short ASigMethod)
		{
		    string Result = null;
			
			switch (ASigMethod)
			{
				case xsmDSS:
				{
					Result = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
					break;
				}
				
				case xsmRSA_SHA1:
				{
					Result = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
					break;
				}
				
				case xsmRSA_MD5:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
					break;
				}
				
				case xsmRSA_SHA256:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
					break;
				}
				
				case xsmRSA_SHA384:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
					break;
				}
				
				case xsmRSA_SHA512:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
					break;
				}
				
				case xsmRSA_RIPEMD160:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160";
					break;
				}
				
				case xsmGOST1994:
				{
					Result = SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR341094_GOSTR3411.DefaultVersion;
					break;
				}
				
				case xsmGOST2001:
				{
					Result = SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR34102001_GOSTR3411.DefaultVersion;
					break;
				}
				
				case xsmRSA_SHA224:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224";
					break;
				}
				
				case xsmRSA_Whirlpool:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool";
					break;
				}
				
				case xsmDSA_SHA256:
				{
					Result = "http://www.w3.org/2009/xmldsig11#dsa-sha256";
					break;
				}
				
				case xsmECDSA_SHA1:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1";
					break;
				}
				
				case xsmECDSA_SHA224:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224";
					break;
				}
				
				case xsmECDSA_SHA256:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
					break;
				}
				
				case xsmECDSA_SHA384:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384";
					break;
				}
				
				case xsmECDSA_SHA512:
				{
					Result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512";
					break;
				}
				
				case xsmECDSA_RIPEMD160:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160";
					break;
				}
				
				case xsmECDSA_Whirlpool:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool";
					break;
				}
				
				case xsmRSA_PSS:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#rsa-pss";
					break;
				}
				
				case xsmRSA_PSS_MD5_MGF1:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1";
					break;
				}
				
				case xsmRSA_PSS_SHA1_MGF1:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1";
					break;
				}
				
				case xsmRSA_PSS_SHA224_MGF1:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1";
					break;
				}
				
				case xsmRSA_PSS_SHA256_MGF1:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1";
					break;
				}
				
				case xsmRSA_PSS_SHA384_MGF1:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1";
					break;
				}
				
				case xsmRSA_PSS_SHA512_MGF1:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1";
					break;
				}
				
				case xsmRSA_PSS_RIPEMD160_MGF1:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1";
					break;
				}
				
				case xsmRSA_PSS_Whirlpool_MGF1:
				{
					Result = "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1";
					break;
				}
				
				default:
				{
					throw new EElXMLSecurityError(725779, SXMLUnsupportedSignatureAlgorithm);
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// Inverse of SignatureMethodToURI, using case-sensitive ==. The GOST methods match only
		/// their DefaultVersion strings, where URIToDigestMethod uses IsEqual. Unknown URIs raise
		/// EElXMLError.
		/// </summary>
		public static short URIToSignatureMethod(string AURI)
		{
		    short Result = 0;
			
			if (AURI == "http://www.w3.org/2000/09/xmldsig#dsa-sha1")
			{
				Result = xsmDSS;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2000/09/xmldsig#rsa-sha1")
			{
				Result = xsmRSA_SHA1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-md5")
			{
				Result = xsmRSA_MD5;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")
			{
				Result = xsmRSA_SHA256;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384")
			{
				Result = xsmRSA_SHA384;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512")
			{
				Result = xsmRSA_SHA512;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160")
			{
				Result = xsmRSA_RIPEMD160;
				return Result;
			}
			
			if (AURI == SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR341094_GOSTR3411.DefaultVersion)
			{
				Result = xsmGOST1994;
				return Result;
			}
			
			if (AURI == SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR34102001_GOSTR3411.DefaultVersion)
			{
				Result = xsmGOST2001;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224")
			{
				Result = xsmRSA_SHA224;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool")
			{
				Result = xsmRSA_Whirlpool;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2009/xmldsig11#dsa-sha256")
			{
				Result = xsmDSA_SHA256;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1")
			{
				Result = xsmECDSA_SHA1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224")
			{
				Result = xsmECDSA_SHA224;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256")
			{
				Result = xsmECDSA_SHA256;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384")
			{
				Result = xsmECDSA_SHA384;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512")
			{
				Result = xsmECDSA_SHA512;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160")
			{
				Result = xsmECDSA_RIPEMD160;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool")
			{
				Result = xsmECDSA_Whirlpool;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#rsa-pss")
			{
				Result = xsmRSA_PSS;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1")
			{
				Result = xsmRSA_PSS_MD5_MGF1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1")
			{
				Result = xsmRSA_PSS_SHA1_MGF1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1")
			{
				Result = xsmRSA_PSS_SHA224_MGF1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1")
			{
				Result = xsmRSA_PSS_SHA256_MGF1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1")
			{
				Result = xsmRSA_PSS_SHA384_MGF1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1")
			{
				Result = xsmRSA_PSS_SHA512_MGF1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1")
			{
				Result = xsmRSA_PSS_RIPEMD160_MGF1;
				return Result;
			}
			
			if (AURI == "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1")
			{
				Result = xsmRSA_PSS_Whirlpool_MGF1;
				return Result;
			}
			
			throw new EElXMLError(725779, SXMLUnsupportedSignatureAlgorithm);
		}
		
		/// <summary>
		/// Only digest codes 0 to 6 have HMAC methods; GOST, Whirlpool and SHA-3 throw 725778.
		/// </summary>
		public static short GetMACMethodFromDigestMethod(short DigestMethod)
		{
		    short Result = xmmHMAC_SHA1;
			
			switch (DigestMethod)
			{
				case xdmMD5:
				{
					Result = xmmHMAC_MD5;
					break;
				}
				
				case xdmSHA1:
				{
					Result = xmmHMAC_SHA1;
					break;
				}
				
				case xdmSHA224:
				{
					Result = xmmHMAC_SHA224;
					break;
				}
				
				case xdmSHA256:
				{
					Result = xmmHMAC_SHA256;
					break;
				}
				
				case xdmSHA384:
				{
					Result = xmmHMAC_SHA384;
					break;
				}
				
				case xdmSHA512:
				{
					Result = xmmHMAC_SHA512;
					break;
				}
				
				case xdmRIPEMD160:
				{
					Result = xmmHMAC_RIPEMD160;
					break;
				}
				
				default:
				{
					throw new EElXMLSecurityError(725778, SXMLUnsupportedHMACMethod);
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// Inverse of GetMACMethodFromDigestMethod; codes outside 0 to 6 throw the same 725778
		/// error.
		/// </summary>
		public static short GetDigestMethodFromMACMethod(short MACMethod)
		{
		    short Result = xdmSHA1;
			
			switch (MACMethod)
			{
				case xmmHMAC_MD5:
				{
					Result = xdmMD5;
					break;
				}
				
				case xmmHMAC_SHA1:
				{
					Result = xdmSHA1;
					break;
				}
				
				case xmmHMAC_SHA224:
				{
					Result = xdmSHA224;
					break;
				}
				
				case xmmHMAC_SHA256:
				{
					Result = xdmSHA256;
					break;
				}
				
				case xmmHMAC_SHA384:
				{
					Result = xdmSHA384;
					break;
				}
				
				case xmmHMAC_SHA512:
				{
					Result = xdmSHA512;
					break;
				}
				
				case xmmHMAC_RIPEMD160:
				{
					Result = xdmRIPEMD160;
					break;
				}
				
				default:
				{
					throw new EElXMLSecurityError(725778, SXMLUnsupportedHMACMethod);
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// Together the five Is...SignatureMethod predicates split codes 0 to 27 so that exactly
		/// one returns true for each. This predicate is therefore false for every PSS method, and
		/// code that handles all RSA signing must test IsRSAPSSSignatureMethod too.
		/// </summary>
		public static bool IsRSASignatureMethod(short SignatureMethod)
		{
			bool Result = false;
			
			switch (SignatureMethod)
			{
				case xsmRSA_SHA1:
				case xsmRSA_MD5:
				case xsmRSA_SHA256:
				case xsmRSA_SHA384:
				case xsmRSA_SHA512:
				case xsmRSA_RIPEMD160:
				case xsmRSA_SHA224:
				case xsmRSA_Whirlpool:
				{
					Result = true;
					break;
				}
				
				default:
				{
					Result = false;
					break;
				}
				
			}
			return Result;
		}
		
		public static bool IsRSAPSSSignatureMethod(short SignatureMethod)
		{
			bool Result = false;
			
			switch (SignatureMethod)
			{
				case xsmRSA_PSS:
				case xsmRSA_PSS_SHA1_MGF1:
				case xsmRSA_PSS_SHA224_MGF1:
				case xsmRSA_PSS_SHA256_MGF1:
				case xsmRSA_PSS_SHA384_MGF1:
				case xsmRSA_PSS_SHA512_MGF1:
				case xsmRSA_PSS_RIPEMD160_MGF1:
				case xsmRSA_PSS_Whirlpool_MGF1:
				case xsmRSA_PSS_MD5_MGF1:
				{
					Result = true;
					break;
				}
				
				default:
				{
					Result = false;
					break;
				}
				
			}
			return Result;
		}
		
		public static bool IsDSASignatureMethod(short SignatureMethod)
		{
			bool Result = false;
			
			switch (SignatureMethod)
			{
				case xsmDSS:
				case xsmDSA_SHA256:
				{
					Result = true;
					break;
				}
				
				default:
				{
					Result = false;
					break;
				}
				
			}
			return Result;
		}
		
		public static bool IsECDSASignatureMethod(short SignatureMethod)
		{
			bool Result = false;
			
			switch (SignatureMethod)
			{
				case xsmECDSA_SHA1:
				case xsmECDSA_SHA224:
				case xsmECDSA_SHA256:
				case xsmECDSA_SHA384:
				case xsmECDSA_SHA512:
				case xsmECDSA_RIPEMD160:
				case xsmECDSA_Whirlpool:
				{
					Result = true;
					break;
				}
				
				default:
				{
					Result = false;
					break;
				}
				
			}
			return Result;
		}
		
		public static bool IsGOSTSignatureMethod(short SignatureMethod)
		{
			bool Result = false;
			
			switch (SignatureMethod)
			{
				case xsmGOST1994:
				case xsmGOST2001:
				{
					Result = true;
					break;
				}
				
				default:
				{
					Result = false;
					break;
				}
				
			}
			return Result;
		}
		
		/// <summary>
		/// FormatRDN and ExtractRDN share one descriptor map, created on the first call to either.
		/// </summary>
		public static string FormatRDN(SBRDN.TElRelativeDistinguishedName RDN)
		{
			string Result = default(string);
			Result = RDNDescriptorMap().SaveToDNString(RDN);
			return Result;
		}
		
		public static void ExtractRDN(string Data, SBRDN.TElRelativeDistinguishedName RDN)
		{
			RDNDescriptorMap().LoadFromDNString(RDN, Data);
		}
		
		/// <summary>
		/// Double-checked creation. The unlocked test skips the lock once the map exists. The
		/// second test inside the lock stops two threads that both saw null from each creating and
		/// registering a map.
		/// </summary>
		public static TElXMLDescriptorMap RDNDescriptorMap()
		{
			TElXMLDescriptorMap Result = default(TElXMLDescriptorMap);
			
			if (G_RDNDescriptorMap == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_RDNDescriptorMap == null)
					{
						G_RDNDescriptorMap = new TElXMLDescriptorMap();
						SBUtils.__Global.RegisterGlobalObject((object)G_RDNDescriptorMap);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			
			Result = G_RDNDescriptorMap;
			return Result;
		}
		
		public static TElXMLKeyInfoData LoadKeyValueFromXML(TElXMLDOMElement KeyValueElement)
		{
		    TElXMLKeyInfoData Result = default(TElXMLKeyInfoData);
			TElXMLDOMNode Node = default(TElXMLDOMNode);
			
            // Only a KeyValue element in the XML-DSig namespace is accepted, checked by both local
            // name and namespace. Null or anything else throws 725009.
            if ((KeyValueElement == null) || (KeyValueElement.LocalName != "KeyValue") || (KeyValueElement.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#"))
            {
                throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
            }
			Result = null;
			Node = KeyValueElement.FirstChild;

            // Children are scanned in order, skipping non-element nodes and unrecognised names.
            // The first recognised child is loaded and returned, and later children are ignored.
            // The result is null when no child is recognised. Child names are compared by local
            // name only, without checking their namespace.
            while (Node != null)
			{
				// element node
				if (Node.NodeType == 1)
				{
					if (Node.LocalName == "RSAKeyValue")
					{
						Result = new TElXMLKeyInfoRSAData(true, (TElCustomCryptoProviderManager)null, (TElCustomCryptoProvider)null);
					}
					else
                        if (Node.LocalName == "DSAKeyValue")
                        {
                            Result = new TElXMLKeyInfoDSAData(true, (TElCustomCryptoProviderManager)null, (TElCustomCryptoProvider)null);
                        } else
                            if (Node.LocalName == "GOSTKeyValue")
                            {
                                Result = new TElXMLKeyInfoGOST2001Data(true, (TElCustomCryptoProviderManager)null, (TElCustomCryptoProvider)null);
                            }
                            else
                                if (Node.LocalName == "ECKeyValue" || Node.LocalName == "ECDSAKeyValue")
                                {
                                    Result = new TElXMLKeyInfoECData(true, (TElCustomCryptoProviderManager)null, (TElCustomCryptoProvider)null);
                                }
                                else
                                    if (Node.LocalName == "DHKeyValue")
                                    {
                                        Result = new TElXMLKeyInfoDHData(true, (TElCustomCryptoProviderManager)null, (TElCustomCryptoProvider)null);
                                    }
					
                    if (Result != null)
					{
						try
						{
							Result.LoadFromXML(Node);
						}
						catch (Exception)
						{
							{
								// On a load failure the partly built object is freed before the
								// original exception is rethrown, so the caller never gets a
								// half-loaded key.
								object __o = Result;
								SBUtils.__Global.FreeAndNil(ref __o);
								Result = (TElXMLKeyInfoData)__o;
							}
							
							throw;
						}
						// Stops at the first recognised key value.
						break;
					}
				}
				Node = Node.NextSibling;
			}

            return Result;
		}
		
		public static TElXMLDOMNode SaveKeyItemToXML(TElXMLKeyInfoItem Item, TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
		    TElXMLDOMNode Result = default(TElXMLDOMNode);
			
			// A null item is reported as an internal error.
			if (Item == null)
			{
				throw new EElXMLError(724996, SXMLInternalError);
			}
			
			Result = Item.SaveToXML(Document, Formatter);
			return Result;
		}
        
        public static void TickCounter()
		{
			G_TickCounter++;
		}
		#endregion
	}
}
