using K = SBKMIPConstants.__Global;

namespace SBKMIPCommon
{
	/// <summary>
	/// The library's elliptic-curve codes (those SBECCommon.__Global.GetCurveByOID gives) and the
	/// KMIP Recommended Curve enumeration (KMIP 1.x specification, Recommended Curve table: P-192 = 1
	/// ... BRAINPOOLP512T1 = 68, values in SBKMIPConstants). The NIST names are the SEC 2 curves
	/// (P-n = secpNr1, K-n = sectNk1, B-n = sectNr1, B-163 = sect163r2). Curves KMIP 1.x has no value
	/// for (the c2onb X9.62 curves, GOST, Edwards/Montgomery curves) give -1 towards KMIP; a KMIP
	/// value without a library curve gives 25088 (the library's "unknown curve").
	/// </summary>
	public partial class __Global
	{
		private static readonly int[][] KMIPCurveTable = new int[][]
		{
			new int[] { 25097, K.SB_KMIP_RECOMMENDED_CURVE_P192 }, // secp192r1 / prime192v1
			new int[] { 25108, K.SB_KMIP_RECOMMENDED_CURVE_K163 }, // sect163k1
			new int[] { 25110, K.SB_KMIP_RECOMMENDED_CURVE_B163 }, // sect163r2
			new int[] { 25099, K.SB_KMIP_RECOMMENDED_CURVE_P224 }, // secp224r1
			new int[] { 25113, K.SB_KMIP_RECOMMENDED_CURVE_K233 }, // sect233k1
			new int[] { 25114, K.SB_KMIP_RECOMMENDED_CURVE_B233 }, // sect233r1
			new int[] { 25101, K.SB_KMIP_RECOMMENDED_CURVE_P256 }, // secp256r1 / prime256v1
			new int[] { 25116, K.SB_KMIP_RECOMMENDED_CURVE_K283 }, // sect283k1
			new int[] { 25117, K.SB_KMIP_RECOMMENDED_CURVE_B283 }, // sect283r1
			new int[] { 25102, K.SB_KMIP_RECOMMENDED_CURVE_P384 }, // secp384r1
			new int[] { 25118, K.SB_KMIP_RECOMMENDED_CURVE_K409 }, // sect409k1
			new int[] { 25119, K.SB_KMIP_RECOMMENDED_CURVE_B409 }, // sect409r1
			new int[] { 25103, K.SB_KMIP_RECOMMENDED_CURVE_P521 }, // secp521r1
			new int[] { 25120, K.SB_KMIP_RECOMMENDED_CURVE_K571 }, // sect571k1
			new int[] { 25121, K.SB_KMIP_RECOMMENDED_CURVE_B571 }, // sect571r1
			new int[] { 25089, K.SB_KMIP_RECOMMENDED_CURVE_SECP112R1 },
			new int[] { 25090, K.SB_KMIP_RECOMMENDED_CURVE_SECP112R2 },
			new int[] { 25091, K.SB_KMIP_RECOMMENDED_CURVE_SECP128R1 },
			new int[] { 25092, K.SB_KMIP_RECOMMENDED_CURVE_SECP128R2 },
			new int[] { 25093, K.SB_KMIP_RECOMMENDED_CURVE_SECP160K1 },
			new int[] { 25094, K.SB_KMIP_RECOMMENDED_CURVE_SECP160R1 },
			new int[] { 25095, K.SB_KMIP_RECOMMENDED_CURVE_SECP160R2 },
			new int[] { 25096, K.SB_KMIP_RECOMMENDED_CURVE_SECP192K1 },
			new int[] { 25098, K.SB_KMIP_RECOMMENDED_CURVE_SECP224K1 },
			new int[] { 25100, K.SB_KMIP_RECOMMENDED_CURVE_SECP256K1 },
			new int[] { 25104, K.SB_KMIP_RECOMMENDED_CURVE_SECT113R1 },
			new int[] { 25105, K.SB_KMIP_RECOMMENDED_CURVE_SECT113R2 },
			new int[] { 25106, K.SB_KMIP_RECOMMENDED_CURVE_SECT131R1 },
			new int[] { 25107, K.SB_KMIP_RECOMMENDED_CURVE_SECT131R2 },
			new int[] { 25109, K.SB_KMIP_RECOMMENDED_CURVE_SECT163R1 },
			new int[] { 25111, K.SB_KMIP_RECOMMENDED_CURVE_SECT193R1 },
			new int[] { 25112, K.SB_KMIP_RECOMMENDED_CURVE_SECT193R2 },
			new int[] { 25115, K.SB_KMIP_RECOMMENDED_CURVE_SECT239K1 },
			new int[] { 25122, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9P192V2 }, // prime192v2
			new int[] { 25123, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9P192V3 }, // prime192v3
			new int[] { 25124, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9P239V1 }, // prime239v1
			new int[] { 25125, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9P239V2 }, // prime239v2
			new int[] { 25126, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9P239V3 }, // prime239v3
			new int[] { 25127, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2PNB163V1 },
			new int[] { 25128, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2PNB163V2 },
			new int[] { 25129, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2PNB163V3 },
			new int[] { 25130, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2PNB176V1 }, // X9.62 c2pnb176w1 (OID 1.2.840.10045.3.0.4)
			new int[] { 25131, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2TNB191V1 },
			new int[] { 25132, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2TNB191V2 },
			new int[] { 25133, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2TNB191V3 },
			new int[] { 25136, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2PNB208W1 },
			new int[] { 25137, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2TNB239V1 },
			new int[] { 25138, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2TNB239V2 },
			new int[] { 25139, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2TNB239V3 },
			new int[] { 25142, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2PNB272W1 },
			new int[] { 25143, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2PNB304W1 },
			new int[] { 25144, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2TNB359V1 },
			new int[] { 25145, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2PNB368W1 },
			new int[] { 25146, K.SB_KMIP_RECOMMENDED_CURVE_ANSIX9C2TNB431R1 },
			new int[] { 25153, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP160R1 },
			new int[] { 25154, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP160T1 },
			new int[] { 25155, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP192R1 },
			new int[] { 25156, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP192T1 },
			new int[] { 25157, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP224R1 },
			new int[] { 25158, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP224T1 },
			new int[] { 25159, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP256R1 },
			new int[] { 25160, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP256T1 },
			new int[] { 25161, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP320R1 },
			new int[] { 25162, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP320T1 },
			new int[] { 25163, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP384R1 },
			new int[] { 25164, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP384T1 },
			new int[] { 25165, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP512R1 },
			new int[] { 25166, K.SB_KMIP_RECOMMENDED_CURVE_BRAINPOOLP512T1 },
		};

		public static int KMIPEllipticCurve(int Curve)
		{
			for (int i = 0; i < KMIPCurveTable.Length; i++)
			{
				if (KMIPCurveTable[i][0] == Curve)
					return KMIPCurveTable[i][1];
			}
			return -1;
		}

		public static int EllipticCurveFromKMIP(int KMIPCurve)
		{
			for (int i = 0; i < KMIPCurveTable.Length; i++)
			{
				if (KMIPCurveTable[i][1] == KMIPCurve)
					return KMIPCurveTable[i][0];
			}
			return 25088;
		}
	}
}
