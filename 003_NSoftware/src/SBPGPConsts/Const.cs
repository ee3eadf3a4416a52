using G = SBPGPConstants.__Global;

namespace SBPGPConsts
{
	/// <summary>
	/// OpenPGP packet versions, public-key algorithm numbers (as in SBPGPConstants) and signature
	/// classes (RFC 4880 5.2.1).
	/// </summary>
	public static class Const
	{
		public const int SB_PGP_PACKET_VERSION_2 = 2;
		public const int SB_PGP_PACKET_VERSION_3 = 3;
		public const int SB_PGP_PACKET_VERSION_4 = 4;

		public const int SB_PGP_ALGORITHM_PUBLIC_RSA = G.SB_PGP_ALGORITHM_PK_RSA;
		public const int SB_PGP_ALGORITHM_PUBLIC_RSA_ENCRYPT_ONLY = G.SB_PGP_ALGORITHM_PK_RSA_ENCRYPT;
		public const int SB_PGP_ALGORITHM_PUBLIC_RSA_SIG_ONLY = G.SB_PGP_ALGORITHM_PK_RSA_SIGN;
		public const int SB_PGP_ALGORITHM_PUBLIC_ELGAMAL_ENCRYPT_ONLY = G.SB_PGP_ALGORITHM_PK_ELGAMAL_ENCRYPT;
		public const int SB_PGP_ALGORITHM_PUBLIC_DSA = G.SB_PGP_ALGORITHM_PK_DSA;
		public const int SB_PGP_ALGORITHM_PUBLIC_ECDH = G.SB_PGP_ALGORITHM_PK_ECDH;
		public const int SB_PGP_ALGORITHM_PUBLIC_ECDSA = G.SB_PGP_ALGORITHM_PK_ECDSA;
		public const int SB_PGP_ALGORITHM_PUBLIC_ELGAMAL = G.SB_PGP_ALGORITHM_PK_ELGAMAL;
		public const int SB_PGP_ALGORITHM_PUBLIC_EDDSA = G.SB_PGP_ALGORITHM_PK_EDDSA;

		public const int SB_PGP_SIGCLASS_GENERIC_USER_CERT = 0x10;
		public const int SB_PGP_SIGCLASS_PERSONAL_USER_CERT = 0x11;
		public const int SB_PGP_SIGCLASS_CASUAL_USER_CERT = 0x12;
		public const int SB_PGP_SIGCLASS_POSITIVE_USER_CERT = 0x13;
		public const int SB_PGP_SIGCLASS_SUBKEY_BINDING = 0x18;
		public const int SB_PGP_SIGCLASS_DIRECT_KEY = 0x1F;
		public const int SB_PGP_SIGCLASS_KEY_REVOCATION = 0x20;
		public const int SB_PGP_SIGCLASS_SUBKEY_REVOCATION = 0x28;
		public const int SB_PGP_SIGCLASS_USER_CERT_REVOCATION = 0x30;
	}
}

namespace SBPGPEntities
{
	/// <summary>
	/// OpenPGP packet tags and algorithm numbers as the packet processors use them.
	/// </summary>
	public static class PGPConsts
	{
		public const int PGP_PKT_SECRET_KEY = G.SB_PGP_PKT_SECKEY;
		public const int PGP_PKT_PUBLIC_KEY = G.SB_PGP_PKT_PUBKEY;
		public const int PGP_PKT_SECRET_SUBKEY = G.SB_PGP_PKT_SECSUBKEY;
		public const int PGP_PKT_COMPRESSED = G.SB_PGP_PKT_COMPRESSED;
		public const int PGP_PKT_PUBLIC_SUBKEY = G.SB_PGP_PKT_PUBSUBKEY;

		public const int PGP_PKA_RSA = G.SB_PGP_ALGORITHM_PK_RSA;
		public const int PGP_PKA_RSA_ENCRYPT = G.SB_PGP_ALGORITHM_PK_RSA_ENCRYPT;
		public const int PGP_PKA_RSA_SIGN = G.SB_PGP_ALGORITHM_PK_RSA_SIGN;
		public const int PGP_PKA_DSA = G.SB_PGP_ALGORITHM_PK_DSA;

		public const int PGP_SYMM_CAST5 = G.SB_PGP_ALGORITHM_SK_CAST5;
		public const int PGP_SYMM_AES128 = G.SB_PGP_ALGORITHM_SK_AES128;

		public const int PGP_HASH_SHA256 = G.SB_PGP_ALGORITHM_MD_SHA256;
	}
}

namespace SBPGPMD
{
	/// <summary>
	/// OpenPGP hash algorithm numbers for MDInitialize (as in SBPGPConstants).
	/// </summary>
	public static class Const
	{
		public const int SB_PGPMD_MD5 = G.SB_PGP_ALGORITHM_MD_MD5;
		public const int SB_PGPMD_SHA1 = G.SB_PGP_ALGORITHM_MD_SHA1;
		public const int SB_PGPMD_SHA224 = G.SB_PGP_ALGORITHM_MD_SHA224;
		public const int SB_PGPMD_SHA256 = G.SB_PGP_ALGORITHM_MD_SHA256;
		public const int SB_PGPMD_SHA384 = G.SB_PGP_ALGORITHM_MD_SHA384;
		public const int SB_PGPMD_SHA512 = G.SB_PGP_ALGORITHM_MD_SHA512;
	}
}
