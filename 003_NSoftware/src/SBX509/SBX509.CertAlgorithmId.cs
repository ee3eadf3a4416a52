using System;

namespace SBX509
{
	public partial class __Global
	{
		/// <summary>
		/// The certificate algorithm id (0 RSA, 1-3/7-10/13 RSA signatures, 4 DSA, 5/34/35 DSA signatures, 6 DH, 11 RSA-PSS,
		/// 12 RSA-OAEP, 14 Elgamal, 15-20/22 ECDSA signatures, 21 EC, 23/24 GOST R 34.10 keys, 25/26 their signatures, 88-92 EdDSA) the X.509 code compares, of the
		/// SB_ALGORITHM_* number a certificate's algorithm identifier carries; other numbers pass unchanged.
		/// </summary>
		public static int CertAlgorithmId(int Algorithm)
		{
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_PK_RSA: return 0;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSA_MD2: return 1;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSA_MD5: return 2;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSA_SHA1: return 3;
				case SBConstants.__Global.SB_ALGORITHM_PK_DH: return 6;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSA_SHA224: return 7;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSA_SHA256: return 8;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSA_SHA384: return 9;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSA_SHA512: return 10;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSA_RIPEMD160: return 13;
				case SBConstants.__Global.SB_ALGORITHM_PK_ELGAMAL: return 14;
				case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA1: return 15;
				case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_RECOMMENDED: return 16;
				case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA224: return 17;
				case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA256: return 18;
				case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA384: return 19;
				case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA512: return 20;
				case SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SPECIFIED: return 22;
				case SBConstants.__Global.SB_ALGORITHM_PK_DSA: return 4;
				case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA1: return 5;
				case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA224: return 34;
				case SBConstants.__Global.SB_ALGORITHM_PKA_DSA_SHA256: return 35;
				case SBConstants.__Global.SB_ALGORITHM_PK_RSAPSS: return 11;
				case SBConstants.__Global.SB_ALGORITHM_PKA_RSAPSS: return 11;
				case SBConstants.__Global.SB_ALGORITHM_PK_RSAOAEP: return 12;
				case SBConstants.__Global.SB_ALGORITHM_PK_EC: return 21;
				case SBConstants.__Global.SB_ALGORITHM_PK_ECDSA: return 21;
				case SBConstants.__Global.SB_ALGORITHM_PK_GOST_R3410_1994: return 23;
				case SBConstants.__Global.SB_ALGORITHM_PK_GOST_R3410_2001: return 24;
				case SBConstants.__Global.SB_ALGORITHM_PKA_GOST_R3411_1994_R3410_1994: return 25;
				case SBConstants.__Global.SB_ALGORITHM_PKA_GOST_R3411_1994_R3410_2001: return 26;
				case SBConstants.__Global.SB_ALGORITHM_PKA_EDDSA_ED25519: return 88;
				case SBConstants.__Global.SB_ALGORITHM_PKA_EDDSA_ED448: return 89;
				case SBConstants.__Global.SB_ALGORITHM_PKA_EDDSA_ED25519_PH: return 90;
				case SBConstants.__Global.SB_ALGORITHM_PKA_EDDSA_ED448_PH: return 91;
				case SBConstants.__Global.SB_ALGORITHM_PK_EDDSA: return 92;
				default: return Algorithm;
			}
		}
	}
}
