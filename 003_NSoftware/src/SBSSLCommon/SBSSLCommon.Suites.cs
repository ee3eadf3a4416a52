using System;

namespace SBSSLCommon
{
	/// <summary>
	/// Cipher-suite tables of the TLS engine: for each suite offered, its index (SB_SUITE_*), the two
	/// bytes it has on the wire (IANA registry: RFC 5246 A.5, 4492, 5288, 5289, 4279, 5487, 5489,
	/// 5932, 4162, 5054, 7905, 8446 B.4), and its algorithms and key-block sizes in bytes. IVSizes
	/// is the IV taken from the key block (the 4-byte implicit salt for GCM/CCM in TLS 1.2, the
	/// 12-byte nonce base for ChaCha20-Poly1305 and TLS 1.3); HashSizes is the record MAC length
	/// (0 for AEAD suites) and RealHashSizes the length of the suite's hash. Export and single-DES
	/// SSL 3.0/TLS suites are not offered. SSL3* lists the suites usable with SSL 3.0, TLS1* those
	/// of TLS 1.0-1.3.
	/// </summary>
	public partial class __Global
	{
		public static readonly short[] SSL3Suites = new short[] {
			SBSSLConstants.__Global.SB_SUITE_RSA_NULL_MD5, SBSSLConstants.__Global.SB_SUITE_RSA_NULL_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_RC4_MD5,
			SBSSLConstants.__Global.SB_SUITE_RSA_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_IDEA_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_DH_DSS_DES_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_DH_DSS_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_DES_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_3DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_DH_RSA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_DSS_DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_DSS_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_DSS_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_RSA_DES_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_RSA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_RC4_MD5, SBSSLConstants.__Global.SB_SUITE_DH_ANON_DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_DH_ANON_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_CAMELLIA128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_CAMELLIA128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_CAMELLIA128_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_CAMELLIA128_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_CAMELLIA128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_CAMELLIA128_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_CAMELLIA256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_CAMELLIA256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_CAMELLIA256_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_CAMELLIA256_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_CAMELLIA256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_CAMELLIA256_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_SEED_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_SEED_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_SEED_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_SEED_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_SEED_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_SEED_SHA
		};
		public static readonly byte[] SSL3SuitesFirsts = new byte[] {
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
		};
		public static readonly byte[] SSL3SuitesSeconds = new byte[] {
			0x01, 0x02, 0x04, 0x05, 0x07, 0x09, 0x0A, 0x2F, 0x35, 0x0C, 0x0D, 0x30, 0x36, 0x0F, 0x10, 0x31,
			0x37, 0x12, 0x13, 0x32, 0x38, 0x15, 0x16, 0x33, 0x39, 0x18, 0x1A, 0x1B, 0x34, 0x3A, 0x41, 0x42,
			0x43, 0x44, 0x45, 0x46, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89, 0x96, 0x97, 0x98, 0x99, 0x9A, 0x9B
		};
		public static readonly TSBEncryptAlgorithm[] SSL3SuitesEncryptions = new TSBEncryptAlgorithm[] {
			TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.eaIDEA, TSBEncryptAlgorithm.eaDES,
			TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaDES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaDES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaDES,
			TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaDES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.eaDES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256,
			TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128,
			TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256,
			TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed
		};
		public static readonly TSBDigestAlgorithm[] SSL3SuitesDigests = new TSBDigestAlgorithm[] {
			TSBDigestAlgorithm.daMD5, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daMD5, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daMD5, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA
		};
		public static readonly TSBKeyExchangeAlgorithm[] SSL3SuitesExchanges = new TSBKeyExchangeAlgorithm[] {
			TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA,
			TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDH,
			TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH,
			TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon,
			TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH,
			TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHanon
		};
		public static readonly TSBSignatureAlgorithm[] SSL3SuitesSignatures = new TSBSignatureAlgorithm[] {
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA,
			TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA,
			TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous
		};
		public static readonly bool[] SSL3SuitesExportables = new bool[] {
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false
		};
		public static readonly int[] SSL3SuitesKeySizes = new int[] {
			0, 0, 16, 16, 16, 8, 24, 16, 32, 8, 24, 16, 32, 8, 24, 16,
			32, 8, 24, 16, 32, 8, 24, 16, 32, 16, 8, 24, 16, 32, 16, 16,
			16, 16, 16, 16, 32, 32, 32, 32, 32, 32, 16, 16, 16, 16, 16, 16
		};
		public static readonly int[] SSL3SuitesIVSizes = new int[] {
			0, 0, 0, 0, 8, 8, 8, 16, 16, 8, 8, 16, 16, 8, 8, 16,
			16, 8, 8, 16, 16, 8, 8, 16, 16, 0, 8, 8, 16, 16, 16, 16,
			16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16
		};
		public static readonly int[] SSL3SuitesHashSizes = new int[] {
			16, 20, 16, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 16, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20
		};
		public static readonly int[] SSL3SuitesRealHashSizes = new int[] {
			16, 20, 16, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 16, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20
		};
		public static readonly short[] TLS1Suites = new short[] {
			SBSSLConstants.__Global.SB_SUITE_RSA_NULL_MD5, SBSSLConstants.__Global.SB_SUITE_RSA_NULL_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_RC4_MD5,
			SBSSLConstants.__Global.SB_SUITE_RSA_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_IDEA_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_DH_DSS_DES_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_DH_DSS_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_DES_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_3DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_DH_RSA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_DSS_DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_DSS_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_DSS_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_RSA_DES_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_RSA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_RC4_MD5, SBSSLConstants.__Global.SB_SUITE_DH_ANON_DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_DH_ANON_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_CAMELLIA128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_CAMELLIA128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_CAMELLIA128_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_CAMELLIA128_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_CAMELLIA128_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_CAMELLIA128_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_CAMELLIA256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_CAMELLIA256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_CAMELLIA256_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_CAMELLIA256_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_CAMELLIA256_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_CAMELLIA256_SHA,
			SBSSLConstants.__Global.SB_SUITE_PSK_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_PSK_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_PSK_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_PSK_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_PSK_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_PSK_3DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_PSK_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_PSK_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_PSK_RC4_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_PSK_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_PSK_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_PSK_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_RSA_SEED_SHA, SBSSLConstants.__Global.SB_SUITE_DH_DSS_SEED_SHA, SBSSLConstants.__Global.SB_SUITE_DH_RSA_SEED_SHA,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_SEED_SHA, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_SEED_SHA, SBSSLConstants.__Global.SB_SUITE_DH_ANON_SEED_SHA,
			SBSSLConstants.__Global.SB_SUITE_SRP_SHA_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_SRP_SHA_RSA_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_SRP_SHA_DSS_3DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_SRP_SHA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_SRP_SHA_RSA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_SRP_SHA_DSS_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_SRP_SHA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_SRP_SHA_RSA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_SRP_SHA_DSS_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_NULL_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_3DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_NULL_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_NULL_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_RC4_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_AES256_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_NULL_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_3DES_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_AES128_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_ANON_NULL_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDH_ANON_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_ANON_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_ECDH_ANON_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDH_ANON_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_RSA_NULL_SHA256, SBSSLConstants.__Global.SB_SUITE_RSA_AES128_SHA256,
			SBSSLConstants.__Global.SB_SUITE_RSA_AES256_SHA256, SBSSLConstants.__Global.SB_SUITE_DH_DSS_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_DH_RSA_AES128_SHA256,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_DH_DSS_AES256_SHA256,
			SBSSLConstants.__Global.SB_SUITE_DH_RSA_AES256_SHA256, SBSSLConstants.__Global.SB_SUITE_DHE_DSS_AES256_SHA256, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_AES256_SHA256,
			SBSSLConstants.__Global.SB_SUITE_DH_ANON_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_DH_ANON_AES256_SHA256, SBSSLConstants.__Global.SB_SUITE_RSA_AES128_GCM_SHA256,
			SBSSLConstants.__Global.SB_SUITE_RSA_AES256_GCM_SHA384, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_AES256_GCM_SHA384,
			SBSSLConstants.__Global.SB_SUITE_DH_RSA_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_DH_RSA_AES256_GCM_SHA384, SBSSLConstants.__Global.SB_SUITE_DHE_DSS_AES128_GCM_SHA256,
			SBSSLConstants.__Global.SB_SUITE_DHE_DSS_AES256_GCM_SHA384, SBSSLConstants.__Global.SB_SUITE_DH_DSS_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_DH_DSS_AES256_GCM_SHA384,
			SBSSLConstants.__Global.SB_SUITE_DH_ANON_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_DH_ANON_AES256_GCM_SHA384, SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_AES128_SHA256,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_AES256_SHA384, SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_AES256_SHA384,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_AES256_SHA384, SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_AES128_SHA256,
			SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_AES256_SHA384, SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_AES256_GCM_SHA384,
			SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDH_ECDSA_AES256_GCM_SHA384, SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_AES128_GCM_SHA256,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_AES256_GCM_SHA384, SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDH_RSA_AES256_GCM_SHA384,
			SBSSLConstants.__Global.SB_SUITE_PSK_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_PSK_AES256_GCM_SHA384, SBSSLConstants.__Global.SB_SUITE_DHE_PSK_AES128_GCM_SHA256,
			SBSSLConstants.__Global.SB_SUITE_DHE_PSK_AES256_GCM_SHA384, SBSSLConstants.__Global.SB_SUITE_RSA_PSK_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_RSA_PSK_AES256_GCM_SHA384,
			SBSSLConstants.__Global.SB_SUITE_PSK_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_PSK_AES256_SHA384, SBSSLConstants.__Global.SB_SUITE_PSK_NULL_SHA256,
			SBSSLConstants.__Global.SB_SUITE_PSK_NULL_SHA384, SBSSLConstants.__Global.SB_SUITE_DHE_PSK_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_DHE_PSK_AES256_SHA384,
			SBSSLConstants.__Global.SB_SUITE_DHE_PSK_NULL_SHA256, SBSSLConstants.__Global.SB_SUITE_DHE_PSK_NULL_SHA384, SBSSLConstants.__Global.SB_SUITE_RSA_PSK_AES128_SHA256,
			SBSSLConstants.__Global.SB_SUITE_RSA_PSK_AES256_SHA384, SBSSLConstants.__Global.SB_SUITE_RSA_PSK_NULL_SHA256, SBSSLConstants.__Global.SB_SUITE_RSA_PSK_NULL_SHA384,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_RC4_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_3DES_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_AES128_SHA,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_AES256_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_AES128_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_AES256_SHA384,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_NULL_SHA, SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_NULL_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_NULL_SHA384,
			SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_CHACHA20_POLY1305_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDHE_ECDSA_CHACHA20_POLY1305_SHA256, SBSSLConstants.__Global.SB_SUITE_DHE_RSA_CHACHA20_POLY1305_SHA256,
			SBSSLConstants.__Global.SB_SUITE_PSK_CHACHA20_POLY1305_SHA256, SBSSLConstants.__Global.SB_SUITE_ECDHE_PSK_CHACHA20_POLY1305_SHA256, SBSSLConstants.__Global.SB_SUITE_DHE_PSK_CHACHA20_POLY1305_SHA256,
			SBSSLConstants.__Global.SB_SUITE_RSA_PSK_CHACHA20_POLY1305_SHA256, SBSSLConstants.__Global.SB_SUITE_AES128_GCM_SHA256, SBSSLConstants.__Global.SB_SUITE_AES256_GCM_SHA384,
			SBSSLConstants.__Global.SB_SUITE_CHACHA20_POLY1305_SHA256, SBSSLConstants.__Global.SB_SUITE_AES128_CCM_SHA256, SBSSLConstants.__Global.SB_SUITE_AES128_CCM8_SHA256
		};
		public static readonly byte[] TLS1SuitesFirsts = new byte[] {
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0xC0, 0xC0, 0xC0,
			0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0,
			0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0,
			0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0, 0xC0,
			0xC0, 0xC0, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0x13, 0x13, 0x13, 0x13, 0x13
		};
		public static readonly byte[] TLS1SuitesSeconds = new byte[] {
			0x01, 0x02, 0x04, 0x05, 0x07, 0x09, 0x0A, 0x2F, 0x35, 0x0C, 0x0D, 0x30, 0x36, 0x0F, 0x10, 0x31,
			0x37, 0x12, 0x13, 0x32, 0x38, 0x15, 0x16, 0x33, 0x39, 0x18, 0x1A, 0x1B, 0x34, 0x3A, 0x41, 0x42,
			0x43, 0x44, 0x45, 0x46, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89, 0x8A, 0x8B, 0x8C, 0x8D, 0x8E, 0x8F,
			0x90, 0x91, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9A, 0x9B, 0x1A, 0x1B, 0x1C, 0x1D,
			0x1E, 0x1F, 0x20, 0x21, 0x22, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B,
			0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x3B, 0x3C,
			0x3D, 0x3E, 0x3F, 0x40, 0x67, 0x68, 0x69, 0x6A, 0x6B, 0x6C, 0x6D, 0x9C, 0x9D, 0x9E, 0x9F, 0xA0,
			0xA1, 0xA2, 0xA3, 0xA4, 0xA5, 0xA6, 0xA7, 0x23, 0x24, 0x25, 0x26, 0x27, 0x28, 0x29, 0x2A, 0x2B,
			0x2C, 0x2D, 0x2E, 0x2F, 0x30, 0x31, 0x32, 0xA8, 0xA9, 0xAA, 0xAB, 0xAC, 0xAD, 0xAE, 0xAF, 0xB0,
			0xB1, 0xB2, 0xB3, 0xB4, 0xB5, 0xB6, 0xB7, 0xB8, 0xB9, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39,
			0x3A, 0x3B, 0xA8, 0xA9, 0xAA, 0xAB, 0xAC, 0xAD, 0xAE, 0x01, 0x02, 0x03, 0x04, 0x05
		};
		public static readonly TSBEncryptAlgorithm[] TLS1SuitesEncryptions = new TSBEncryptAlgorithm[] {
			TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.eaIDEA, TSBEncryptAlgorithm.eaDES,
			TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaDES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaDES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaDES,
			TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaDES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.eaDES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256,
			TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128, TSBEncryptAlgorithm.eaCamellia128,
			TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256, TSBEncryptAlgorithm.eaCamellia256,
			TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES,
			TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256,
			TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed, TSBEncryptAlgorithm.eaSeed,
			TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES,
			TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256,
			TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL,
			TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES128GCM,
			TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM,
			TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM,
			TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM,
			TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL,
			TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.ea3DES, TSBEncryptAlgorithm.eaAES128,
			TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaAES128, TSBEncryptAlgorithm.eaAES256, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaNULL, TSBEncryptAlgorithm.eaNULL,
			TSBEncryptAlgorithm.eaChaCha20Poly1305, TSBEncryptAlgorithm.eaChaCha20Poly1305, TSBEncryptAlgorithm.eaChaCha20Poly1305, TSBEncryptAlgorithm.eaChaCha20Poly1305, TSBEncryptAlgorithm.eaChaCha20Poly1305, TSBEncryptAlgorithm.eaChaCha20Poly1305,
			TSBEncryptAlgorithm.eaChaCha20Poly1305, TSBEncryptAlgorithm.eaAES128GCM, TSBEncryptAlgorithm.eaAES256GCM, TSBEncryptAlgorithm.eaChaCha20Poly1305, TSBEncryptAlgorithm.eaAES128CCM, TSBEncryptAlgorithm.eaAES128CCM8
		};
		public static readonly TSBDigestAlgorithm[] TLS1SuitesDigests = new TSBDigestAlgorithm[] {
			TSBDigestAlgorithm.daMD5, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daMD5, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daMD5, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA,
			TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384,
			TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256,
			TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA384, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256, TSBDigestAlgorithm.daSHA256
		};
		public static readonly TSBKeyExchangeAlgorithm[] TLS1SuitesExchanges = new TSBKeyExchangeAlgorithm[] {
			TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA,
			TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDH,
			TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH,
			TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon,
			TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaPSK,
			TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaDHEPSK,
			TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaRSA,
			TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHanon,
			TSBKeyExchangeAlgorithm.kaSRP, TSBKeyExchangeAlgorithm.kaSRP, TSBKeyExchangeAlgorithm.kaSRP, TSBKeyExchangeAlgorithm.kaSRP, TSBKeyExchangeAlgorithm.kaSRP,
			TSBKeyExchangeAlgorithm.kaSRP, TSBKeyExchangeAlgorithm.kaSRP, TSBKeyExchangeAlgorithm.kaSRP, TSBKeyExchangeAlgorithm.kaSRP, TSBKeyExchangeAlgorithm.kaECDH_ECDSA,
			TSBKeyExchangeAlgorithm.kaECDH_ECDSA, TSBKeyExchangeAlgorithm.kaECDH_ECDSA, TSBKeyExchangeAlgorithm.kaECDH_ECDSA, TSBKeyExchangeAlgorithm.kaECDH_ECDSA, TSBKeyExchangeAlgorithm.kaECDHE_ECDSA,
			TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, TSBKeyExchangeAlgorithm.kaECDH_RSA,
			TSBKeyExchangeAlgorithm.kaECDH_RSA, TSBKeyExchangeAlgorithm.kaECDH_RSA, TSBKeyExchangeAlgorithm.kaECDH_RSA, TSBKeyExchangeAlgorithm.kaECDH_RSA, TSBKeyExchangeAlgorithm.kaECDHE_RSA,
			TSBKeyExchangeAlgorithm.kaECDHE_RSA, TSBKeyExchangeAlgorithm.kaECDHE_RSA, TSBKeyExchangeAlgorithm.kaECDHE_RSA, TSBKeyExchangeAlgorithm.kaECDHE_RSA, TSBKeyExchangeAlgorithm.kaECDH_anon,
			TSBKeyExchangeAlgorithm.kaECDH_anon, TSBKeyExchangeAlgorithm.kaECDH_anon, TSBKeyExchangeAlgorithm.kaECDH_anon, TSBKeyExchangeAlgorithm.kaECDH_anon, TSBKeyExchangeAlgorithm.kaRSA,
			TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaRSA, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHE, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDH, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaDHanon, TSBKeyExchangeAlgorithm.kaECDHE_ECDSA,
			TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, TSBKeyExchangeAlgorithm.kaECDH_ECDSA, TSBKeyExchangeAlgorithm.kaECDH_ECDSA, TSBKeyExchangeAlgorithm.kaECDHE_RSA, TSBKeyExchangeAlgorithm.kaECDHE_RSA,
			TSBKeyExchangeAlgorithm.kaECDH_RSA, TSBKeyExchangeAlgorithm.kaECDH_RSA, TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, TSBKeyExchangeAlgorithm.kaECDH_ECDSA,
			TSBKeyExchangeAlgorithm.kaECDH_ECDSA, TSBKeyExchangeAlgorithm.kaECDHE_RSA, TSBKeyExchangeAlgorithm.kaECDHE_RSA, TSBKeyExchangeAlgorithm.kaECDH_RSA, TSBKeyExchangeAlgorithm.kaECDH_RSA,
			TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaRSAPSK,
			TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaPSK,
			TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaRSAPSK,
			TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaECDHE_PSK, TSBKeyExchangeAlgorithm.kaECDHE_PSK,
			TSBKeyExchangeAlgorithm.kaECDHE_PSK, TSBKeyExchangeAlgorithm.kaECDHE_PSK, TSBKeyExchangeAlgorithm.kaECDHE_PSK, TSBKeyExchangeAlgorithm.kaECDHE_PSK, TSBKeyExchangeAlgorithm.kaECDHE_PSK,
			TSBKeyExchangeAlgorithm.kaECDHE_PSK, TSBKeyExchangeAlgorithm.kaECDHE_PSK, TSBKeyExchangeAlgorithm.kaECDHE_RSA, TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, TSBKeyExchangeAlgorithm.kaDHE,
			TSBKeyExchangeAlgorithm.kaPSK, TSBKeyExchangeAlgorithm.kaECDHE_PSK, TSBKeyExchangeAlgorithm.kaDHEPSK, TSBKeyExchangeAlgorithm.kaRSAPSK, TSBKeyExchangeAlgorithm.kaNULL,
			TSBKeyExchangeAlgorithm.kaNULL, TSBKeyExchangeAlgorithm.kaNULL, TSBKeyExchangeAlgorithm.kaNULL, TSBKeyExchangeAlgorithm.kaNULL
		};
		public static readonly TSBSignatureAlgorithm[] TLS1SuitesSignatures = new TSBSignatureAlgorithm[] {
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA,
			TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA,
			TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous,
			TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull,
			TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous,
			TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA,
			TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA,
			TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA,
			TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous,
			TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saDSA,
			TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saDSA, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saAnonymous, TSBSignatureAlgorithm.saECDSA,
			TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull,
			TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull,
			TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saRSA,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull,
			TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saECDSA, TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull,
			TSBSignatureAlgorithm.saRSA, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull, TSBSignatureAlgorithm.saNull
		};
		public static readonly bool[] TLS1SuitesExportables = new bool[] {
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false, false, false, false
		};
		public static readonly int[] TLS1SuitesKeySizes = new int[] {
			0, 0, 16, 16, 16, 8, 24, 16, 32, 8, 24, 16, 32, 8, 24, 16,
			32, 8, 24, 16, 32, 8, 24, 16, 32, 16, 8, 24, 16, 32, 16, 16,
			16, 16, 16, 16, 32, 32, 32, 32, 32, 32, 16, 24, 16, 32, 16, 24,
			16, 32, 16, 24, 16, 32, 16, 16, 16, 16, 16, 16, 24, 24, 24, 16,
			16, 16, 32, 32, 32, 0, 16, 24, 16, 32, 0, 16, 24, 16, 32, 0,
			16, 24, 16, 32, 0, 16, 24, 16, 32, 0, 16, 24, 16, 32, 0, 16,
			32, 16, 16, 16, 16, 32, 32, 32, 32, 16, 32, 16, 32, 16, 32, 16,
			32, 16, 32, 16, 32, 16, 32, 16, 32, 16, 32, 16, 32, 16, 32, 16,
			32, 16, 32, 16, 32, 16, 32, 16, 32, 16, 32, 16, 32, 16, 32, 0,
			0, 16, 32, 0, 0, 16, 32, 0, 0, 16, 24, 16, 32, 16, 32, 0,
			0, 0, 32, 32, 32, 32, 32, 32, 32, 16, 32, 32, 16, 16
		};
		public static readonly int[] TLS1SuitesIVSizes = new int[] {
			0, 0, 0, 0, 8, 8, 8, 16, 16, 8, 8, 16, 16, 8, 8, 16,
			16, 8, 8, 16, 16, 8, 8, 16, 16, 0, 8, 8, 16, 16, 16, 16,
			16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 0, 8, 16, 16, 0, 8,
			16, 16, 0, 8, 16, 16, 16, 16, 16, 16, 16, 16, 8, 8, 8, 16,
			16, 16, 16, 16, 16, 0, 0, 8, 16, 16, 0, 0, 8, 16, 16, 0,
			0, 8, 16, 16, 0, 0, 8, 16, 16, 0, 0, 8, 16, 16, 0, 16,
			16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 4, 4, 4, 4, 4,
			4, 4, 4, 4, 4, 4, 4, 16, 16, 16, 16, 16, 16, 16, 16, 4,
			4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 16, 16, 0,
			0, 16, 16, 0, 0, 16, 16, 0, 0, 0, 8, 16, 16, 16, 16, 0,
			0, 0, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12
		};
		public static readonly int[] TLS1SuitesHashSizes = new int[] {
			16, 20, 16, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 16, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 32, 32,
			32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 0, 0, 0, 0, 0,
			0, 0, 0, 0, 0, 0, 0, 32, 48, 32, 48, 32, 48, 32, 48, 0,
			0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 32, 48, 32,
			48, 32, 48, 32, 48, 32, 48, 32, 48, 20, 20, 20, 20, 32, 48, 20,
			32, 48, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0
		};
		public static readonly int[] TLS1SuitesRealHashSizes = new int[] {
			16, 20, 16, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 16, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20,
			20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 32, 32,
			32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 48, 32, 48, 32,
			48, 32, 48, 32, 48, 32, 48, 32, 48, 32, 48, 32, 48, 32, 48, 32,
			48, 32, 48, 32, 48, 32, 48, 32, 48, 32, 48, 32, 48, 32, 48, 32,
			48, 32, 48, 32, 48, 32, 48, 32, 48, 20, 20, 20, 20, 32, 48, 20,
			32, 48, 32, 32, 32, 32, 32, 32, 32, 32, 48, 32, 32, 32
		};
		/// <summary>SSL 2.0 cipher kinds (three bytes each).</summary>
		public static readonly short[] SSL2Suites = new short[] {
			SBSSLConstants.__Global.SB_SUITE_RSA_RC4_MD5, SBSSLConstants.__Global.SB_SUITE_RSA_RC4_MD5_EXPORT, SBSSLConstants.__Global.SB_SUITE_RSA_RC2_MD5,
			SBSSLConstants.__Global.SB_SUITE_RSA_RC2_MD5_EXPORT, SBSSLConstants.__Global.SB_SUITE_RSA_IDEA_MD5, SBSSLConstants.__Global.SB_SUITE_RSA_DES_MD5,
			SBSSLConstants.__Global.SB_SUITE_RSA_3DES_MD5
		};
		public static readonly byte[] SSL2SuitesFirsts = new byte[] {
			0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07
		};
		public static readonly byte[] SSL2SuitesSeconds = new byte[] {
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
		};
		public static readonly byte[] SSL2SuitesThirds = new byte[] {
			0x80, 0x80, 0x80, 0x80, 0x80, 0x40, 0xC0
		};
		public static readonly TSBEncryptAlgorithm[] SSL2SuitesEncryptions = new TSBEncryptAlgorithm[] {
			TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.eaRC4, TSBEncryptAlgorithm.eaRC2, TSBEncryptAlgorithm.eaRC2, TSBEncryptAlgorithm.eaIDEA, TSBEncryptAlgorithm.eaDES,
			TSBEncryptAlgorithm.ea3DES
		};
		public static readonly bool[] SSL2SuitesExportables = new bool[] {
			false, true, false, true, false, false, false
		};
		/// <summary>Wire values of TSSL3ContentType (RFC 5246 6.2.1, RFC 6520 for heartbeat).</summary>
		public static readonly byte[] SSL3ContentTypes = new byte[] { 20, 21, 22, 23, 24, 0 };
		/// <summary>Wire values of TSSL3HandshakeType (RFC 5246 7.4, RFC 6066 for URL/status, RFC 8446 4 for the rest).</summary>
		public static readonly byte[] SSL3HandshakeTypes = new byte[] { 0, 1, 2, 11, 12, 13, 14, 15, 16, 20, 21, 22, 4, 24, 5 };
	}
}
