using System;

namespace SBConstants
{
	/// <summary>Mappings between algorithm numbers and object identifiers (tables in SBConstants.Algorithms.cs).</summary>
	public partial class __Global
	{
		static int AlgOf(object[] Row) { return (int)Row[0]; }
		static TByteArrayConst OidOf(object[] Row) { return (TByteArrayConst)Row[1]; }

		static bool Same(byte[] OID, TByteArrayConst C)
		{
			return SBUtils.__Global.CompareContent(OID, C);
		}

		/// <summary>The algorithm an OID stands for, any kind; SB_ALGORITHM_UNKNOWN when none.</summary>
		public static int GetAlgorithmByOID(byte[] OID, bool UseCryptoProvConstants)
		{
			foreach (object[] r in AlgOIDs)
				if (Same(OID, OidOf(r))) return AlgOf(r);
			foreach (object[] r in AltOIDs)
				if (Same(OID, OidOf(r))) return AlgOf(r);
			return SB_ALGORITHM_UNKNOWN;
		}

		public static int GetAlgorithmByOID(byte[] OID)
		{
			return GetAlgorithmByOID(OID, false);
		}

		public static byte[] GetOIDByAlgorithm(int Algorithm)
		{
			// MGF1 with a named hash has the one MGF1 OID (the hash goes in its parameters)
			if (HashAlgorithmByMGF1(Algorithm) != SB_ALGORITHM_UNKNOWN) Algorithm = SB_ALGORITHM_MGF1;
			foreach (object[] r in AlgOIDs)
				if (AlgOf(r) == Algorithm) return OidOf(r);
			return new byte[0];
		}

		public static int GetHashAlgorithmByOID(byte[] OID)
		{
			int a = GetAlgorithmByOID(OID, false);
			return IsHashAlgorithm(a) ? a : SB_ALGORITHM_UNKNOWN;
		}

		public static byte[] GetOIDByHashAlgorithm(int Algorithm)
		{
			return IsHashAlgorithm(Algorithm) ? GetOIDByAlgorithm(Algorithm) : new byte[0];
		}

		public static int GetPKAlgorithmByOID(byte[] OID)
		{
			int a = GetAlgorithmByOID(OID, false);
			return (a & 0xFF00) == 0x7400 ? a : SB_ALGORITHM_UNKNOWN;
		}

		public static byte[] GetOIDByPKAlgorithm(int Algorithm)
		{
			Algorithm = NormalizeAlgorithmConstant(Algorithm);
			return (Algorithm & 0xFF00) == 0x7400 ? GetOIDByAlgorithm(Algorithm) : new byte[0];
		}

		public static int GetSigAlgorithmByOID(byte[] OID)
		{
			int a = GetAlgorithmByOID(OID, false);
			return (a & 0xFF00) == 0x7500 ? a : SB_ALGORITHM_UNKNOWN;
		}

		public static byte[] GetOIDBySigAlgorithm(int Algorithm)
		{
			Algorithm = NormalizeAlgorithmConstant(Algorithm);
			return (Algorithm & 0xFF00) == 0x7500 ? GetOIDByAlgorithm(Algorithm) : new byte[0];
		}

		/// <summary>OID of the PBKDF2 pseudo-random function given as an HMAC algorithm (RFC 8018 B.1).</summary>
		public static byte[] GetOIDByPBEAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case SB_ALGORITHM_MAC_HMACSHA1: return SB_OID_RSA_HMACSHA1;
				case SB_ALGORITHM_MAC_HMACSHA224: return new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x08 };
				case SB_ALGORITHM_MAC_HMACSHA256: return new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x09 };
				case SB_ALGORITHM_MAC_HMACSHA384: return new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x0A };
				case SB_ALGORITHM_MAC_HMACSHA512: return new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x0B };
				default: return GetOIDByAlgorithm(Algorithm);
			}
		}

		public static bool IsSymmetricKeyAlgorithm(int Algorithm)
		{
			return (Algorithm & 0xFF00) == 0x7000;
		}

		public static bool IsHashAlgorithm(int Algorithm)
		{
			return (Algorithm & 0xFF00) == 0x7100;
		}

		public static bool IsMACAlgorithm(int Algorithm)
		{
			return (Algorithm & 0xFF00) == 0x7300;
		}

		/// <summary>Public-key and signature algorithms.</summary>
		public static bool IsPublicKeyAlgorithm(int Algorithm)
		{
			return (Algorithm & 0xFF00) == 0x7400 || (Algorithm & 0xFF00) == 0x7500;
		}

		public static int GetHashAlgorithmBySigAlgorithm(int Algorithm)
		{
			foreach (int[] r in SigAlgs)
				if (r[0] == Algorithm) return r[2];
			return SB_ALGORITHM_UNKNOWN;
		}

		public static int GetKeyAlgorithmBySigAlgorithm(int Algorithm)
		{
			foreach (int[] r in SigAlgs)
				if (r[0] == Algorithm) return r[1];
			return SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>The signature algorithm of the key algorithm with the digest; SB_ALGORITHM_UNKNOWN when there is none.</summary>
		public static int GetSigAlgorithmByHashAlgorithm(int KeyAlgorithm, int HashAlgorithm)
		{
			int key = NormalizeAlgorithmConstant(KeyAlgorithm);
			if (key == SB_ALGORITHM_PK_ECDSA) key = SB_ALGORITHM_PK_EC;
			if (key == SB_ALGORITHM_PK_RSAOAEP || key == SB_ALGORITHM_PK_RSAPSS) key = SB_ALGORITHM_PK_RSA;
			foreach (int[] r in SigAlgs)
				if (r[1] == key && r[2] == HashAlgorithm) return r[0];
			return SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>The default signature algorithm of a key algorithm: with SHA-256 (EdDSA: Ed25519).</summary>
		public static int GetSigAlgorithmByKeyAlgorithm(int KeyAlgorithm)
		{
			int key = NormalizeAlgorithmConstant(KeyAlgorithm);
			if (key == SB_ALGORITHM_PK_EDDSA) return SB_ALGORITHM_PKA_EDDSA_ED25519;
			return GetSigAlgorithmByHashAlgorithm(key, SB_ALGORITHM_DGST_SHA256);
		}

		/// <summary>Certificate algorithm identifiers and aliases to the SB_ALGORITHM_* numbers; others pass unchanged.</summary>
		public static int NormalizeAlgorithmConstant(int Algorithm)
		{
			switch (Algorithm)
			{
				case SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION: return SB_ALGORITHM_PK_RSA;
				// The RSA classes' certificate algorithm ids (md2/md5/sha1 with RSA 1-3, sha224..512 with RSA 7-10, RSA-PSS 11).
				case 1: return SB_ALGORITHM_PKA_RSA_MD2;
				case 2: return SB_ALGORITHM_PKA_RSA_MD5;
				case 3: return SB_ALGORITHM_PKA_RSA_SHA1;
				case SB_CERT_ALGORITHM_ID_DSA_SHA1: return SB_ALGORITHM_PKA_DSA_SHA1;
				case 6: return SB_ALGORITHM_PK_DH;
				case 7: return SB_ALGORITHM_PKA_RSA_SHA224;
				case 8: return SB_ALGORITHM_PKA_RSA_SHA256;
				case 9: return SB_ALGORITHM_PKA_RSA_SHA384;
				case 10: return SB_ALGORITHM_PKA_RSA_SHA512;
				case 11: return SB_ALGORITHM_PK_RSAPSS;
				case SB_CERT_ALGORITHM_ID_DSA: return SB_ALGORITHM_PK_DSA;
				case SB_CERT_ALGORITHM_ID_RSAOAEP: return SB_ALGORITHM_PK_RSAOAEP;
				case SB_CERT_ALGORITHM_ID_GOST2001: return SB_ALGORITHM_PK_GOST_R3410_2001;
				case SB_CERT_ALGORITHM_ID_ECDSA: return SB_ALGORITHM_PK_EC;
				case SB_ALGORITHM_PK_ECDSA: return SB_ALGORITHM_PK_EC;
				default: return Algorithm;
			}
		}

		/// <summary>The signature algorithm made of a (normalized) public-key algorithm and a digest.</summary>
		public static int GetCertAlgorithmFromNormalizedAlgorithms(int KeyAlgorithm, int HashAlgorithm)
		{
			return GetSigAlgorithmByHashAlgorithm(KeyAlgorithm, HashAlgorithm);
		}

		public static int GetHMACAlgorithmByHashAlgorithm(int HashAlgorithm)
		{
			foreach (int[] r in HMACAlgs)
				if (r[1] == HashAlgorithm) return r[0];
			return SB_ALGORITHM_UNKNOWN;
		}

		public static int GetHashAlgorithmByHMACAlgorithm(int MACAlgorithm)
		{
			foreach (int[] r in HMACAlgs)
				if (r[0] == MACAlgorithm) return r[1];
			return SB_ALGORITHM_UNKNOWN;
		}

		public static int MGF1AlgorithmByHash(int HashAlgorithm)
		{
			foreach (int[] r in MGF1Algs)
				if (r[1] == HashAlgorithm) return r[0];
			return SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>The digest of an MGF1 algorithm; plain MGF1 means SHA-1 (RFC 8017 A.2.1 default).</summary>
		public static int HashAlgorithmByMGF1(int MGF1Algorithm)
		{
			if (MGF1Algorithm == SB_ALGORITHM_MGF1) return SB_ALGORITHM_DGST_SHA1;
			foreach (int[] r in MGF1Algs)
				if (r[0] == MGF1Algorithm) return r[1];
			return SB_ALGORITHM_UNKNOWN;
		}

		public static string GetAlgorithmNameByAlgorithm(int Algorithm)
		{
			foreach (object[] r in AlgNames)
				if ((int)r[0] == Algorithm) return (string)r[1];
			return "UNKNOWN";
		}
	}

	public class Unit : __Global
	{
	}

	/// <summary>Constants the files read through this name.</summary>
	public static class Unassigned
	{
		public const int SB_ALGORITHM_DGST_SHA256 = __Global.SB_ALGORITHM_DGST_SHA256;
		public const int SB_CERT_ALGORITHM_ID_ECDSA = __Global.SB_CERT_ALGORITHM_ID_ECDSA;
	}
}
