/*
 * Acts as a handle to a key held by a remote crypto provider. It stores only the key's name
 * (FName) plus local extras, and answers most queries (algorithm, size, RSA and EC public parts,
 * exportability, curve name) by casting FCryptoProvider to TElKeyVaultCryptoProvider and passing
 * FName. ExportSecret fetches the secret with its content type and turns PEM or base64 PFX data
 * into this library's private-key encoding, holding the result in FSecret until it is copied out.
 * EC domain parameters are built lazily from the provider's curve name, and properties not
 * computed here live in two parallel lists. Generation, import of secrets, IV, mode and symmetric
 * value access all throw.
 */
using System;

using SBUtils;
using SBCryptoProv;
using SBPKCS8;
using SBASN1Tree;
using SBASN1;
using SBPublicKeyCrypto;
using SBPEM;
using SBX509;
using SBECCommon;
using SBConstants;
using SBECMath;
using SBAlgorithmIdentifier;
using SBLists;
using SBCryptoProvUtils;
using SBStrUtils;
using SBPKCS7Utils;
using SBTypes;


namespace SBCryptoProvKeyVault
{
// <summary>
// A key handle class.
// </summary>
internal class TElKeyVaultCryptoKey : TElCustomCryptoKey
{
	private const int AlgorithmRSA = 29697;
	private const int AlgorithmECDSA = 29701;
	private const int AlgorithmECDH = 29702;
	private const int AlgorithmUnknown = 32767;

	private const int HashSHA256 = 28932;
	private const int HashSHA384 = 28933;
	private const int HashSHA512 = 28934;

	private const int CurveSecp256k1 = 25100;
	private const int CurveSecp256r1 = 25101;
	private const int CurveSecp384r1 = 25102;
	private const int CurveSecp521r1 = 25103;
	private const int CurveUnknown = 25088;

	private const int PKAlgorithmEC = 21;
	private const int PEMErrorMemory = 7427;

	private const int ErrorGeneral = 88066;
	private const int ErrorUnsupportedOperation = 88067;
	private const int ErrorInvalidKeyFormat = 88070;
	private const int ErrorBufferTooSmall = 88080;
	private const int ErrorKeyNotFound = 88098;
	private const int ErrorInternal = 88103;

	private const string ECCurveNISTP256 = "P-256";
	private const string ECCurveNISTP256K = "P-256K";
	private const string ECCurveNISTP384 = "P-384";
	private const string ECCurveNISTP521 = "P-521";

	private const string ContentTypePem = "application/x-pem-file";
	private const string ContentTypePfx = "application/x-pkcs12";

	/// <summary>
	/// Set to AlgorithmUnknown by the constructor and Reset; GetAlgorithm returns it only while
	/// FTempKey is set. ExportSecret, GetCurve and the hash property branch all test it directly.
	/// </summary>
	protected internal int FAlgorithm;

	/// <summary>
	/// Starts as AlgorithmUnknown, which GetKeyProp uses as the "not yet worked out" marker before
	/// calling DetectHashAlgorithm.
	/// </summary>
	protected internal int FHashAlgorithm;

	/// <summary>
	/// Key name passed to every provider call; a non-empty name makes the key report itself as
	/// public and, unless cleared, secret.
	/// </summary>
	protected internal string FName;

	/// <summary>
	/// Parallel with FPropValues: the value for FPropIds[i] is FPropValues[i], kept in step by
	/// SetKeyProp's add-or-replace.
	/// </summary>
	protected internal TElByteArrayList FPropIds;

	protected internal TElByteArrayList FPropValues;

	protected internal bool FPublicCleared;

	/// <summary>
	/// Encoded private key cached by ExportSecret; empty means it must be fetched from the provider
	/// on the next export.
	/// </summary>
	protected internal byte[] FSecret;

	protected internal bool FSecretCleared;

	protected internal bool FTempKey;

	/// <summary>
	/// Null until SetECParameters runs; owned by this key and freed in Destroy and Reset.
	/// </summary>
	protected internal TElECDomainParameters FECParams;

	protected internal TElCustomCryptoKeyContainer FKeyContainer;

	/// <summary>
	/// Checks that an EC algorithm identifier carries the same domain as Params. It compares P, N
	/// and H directly, and A and B after widening Alg's values to Params' lengths. Coordinates are
	/// compared when X or Y is present; otherwise a non-empty Base is required. The Base point is
	/// then matched by its first byte: 2 means X only (length X+1), 4 means X then Y (length
	/// X+Y+1). For a 32-byte X and Y, an uncompressed Base must be 65 bytes. Any other leading byte
	/// skips the point check.
	/// </summary>
	protected internal bool CompareECParameters(TElECAlgorithmIdentifier Alg, TElECDomainParameters Params)
	{
		bool result = false;

		byte[] Extended = null;

		int XLength = 0;

		int YLength = 0;

		if (((!SBUtils.__Global.CompareContent(Alg.P, Params.P)) || (!SBUtils.__Global.CompareContent(Alg.N, Params.N))) || (Alg.H != Params.H))
		{
			return result;
		}
		// A and B may be encoded shorter than the reference values, so they are widened to the
		// reference length before a byte compare.
		Extended = __Global.ExtendECField(Alg.A, LocalHelpers.Length(Params.A));
		if (!SBUtils.__Global.CompareContent(Extended, Params.A))
		{
			return result;
		}
		SBUtils.__Global.ReleaseArray(ref Extended);
		Extended = __Global.ExtendECField(Alg.B, LocalHelpers.Length(Params.B));
		if (!SBUtils.__Global.CompareContent(Extended, Params.B))
		{
			return result;
		}
		SBUtils.__Global.ReleaseArray(ref Extended);
		if ((LocalHelpers.Length(Alg.X) != 0) || (LocalHelpers.Length(Alg.Y) != 0))
		{
			if ((!SBUtils.__Global.CompareContent(Alg.X, Params.X)) || (!SBUtils.__Global.CompareContent(Alg.Y, Params.Y)))
			{
				return result;
			}
		}
		else
		{
			if (LocalHelpers.Length(Alg.Base) == 0)
			{
				return result;
			}
		}
		if (Alg.Base[0] == 2)
		{
			XLength = LocalHelpers.Length(Params.X);
			if (LocalHelpers.Length(Alg.Base) != XLength + 1)
			{
				return result;
			}
			if (!SBUtils.__Global.CompareContent(Alg.Base, 1, XLength, Params.X, 0, XLength))
			{
				return result;
			}
		}
		else if (Alg.Base[0] == 4)
		{
			XLength = LocalHelpers.Length(Params.X);
			YLength = LocalHelpers.Length(Params.Y);
			if (LocalHelpers.Length(Alg.Base) != XLength + YLength + 1)
			{
				return result;
			}
			if ((!SBUtils.__Global.CompareContent(Alg.Base, 1, XLength, Params.X, 0, XLength)) || (!SBUtils.__Global.CompareContent(Alg.Base, 1 + XLength, YLength, Params.Y, 0, YLength)))
			{
				return result;
			}
		}
		result = true;
		return result;
	}

	/// <summary>
	/// Finds the EC private key PEM header, or failing that the generic private key header, and
	/// decodes the block starting there. It returns an empty array when neither header is found,
	/// when decoding fails, or when the first sizing call does not report PEMErrorMemory.
	/// </summary>
	protected internal byte[] DecodeECPrivateKeyFromPEM(byte[] PEM)
	{
		byte[] result = SBUtils.__Global.EmptyArray();
		int Position = 0;
		string Header = SBStrUtils.__Global.EmptyString;
		byte[] Tail = null;
		int len = 0;

		Position = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_EC_PRIVATE_KEY_BEGIN_LINE, PEM, 0);
		if (Position < 0)
		{
			Position = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_PRIVATE_KEY_BEGIN_LINE, PEM, 0);
		}
		if (Position < 0)
		{
			return result;
		}
		len = 0;
		Tail = SBStrUtils.__Global.SBCopy(PEM, Position, LocalHelpers.Length(PEM) - Position);
		// The first Decode call is made with an empty output only to learn the needed length in
		// len; the memory error it returns is the expected outcome.
		int res = SBPEM.__Global.Decode(Tail, ref result, SBStrUtils.__Global.EmptyString, ref len, ref Header);
		if (res != PEMErrorMemory)
		{
			return result;
		}
		SBUtils.__Global.SetLength(ref result, len);
		res = SBPEM.__Global.Decode(Tail, ref result, SBStrUtils.__Global.EmptyString, ref len, ref Header);
		SBUtils.__Global.SetLength(ref result, len);
		SBUtils.__Global.ReleaseString(ref Header);
		SBUtils.__Global.ReleaseArray(ref Tail);
		if (res != 0)
		{
			SBUtils.__Global.ReleaseArray(ref result);
		}
		return result;
	}

	/// <summary>
	/// Returns 0 if the buffer is not a parseable EC algorithm identifier, and -1 for an implicit
	/// curve or one outside the four supported ones. Otherwise it returns the curve constant.
	/// Explicit parameters are matched through GetCurveByParams.
	/// </summary>
	protected internal int DetectCurve(byte[] Buffer)
	{
		int result = 0;
		TElECAlgorithmIdentifier Alg = null;

		Alg = new TElECAlgorithmIdentifier();
		try
		{
			try
			{
				Alg.LoadFromBuffer(Buffer);
			}
			catch (Exception)
			{
				return result;
			}
			if (Alg.SpecifiedCurve)
			{
				result = GetCurveByParams(Alg);
			}
			else
			{
				if (Alg.ImplicitCurve)
				{
					result = -1;
				}
				else
				{
					result = SBECCommon.__Global.GetCurveByOID(Alg.Curve);
				}
			}
		}
		finally
		{
			LocalHelpers.FreeAndNil(ref Alg);

		}
		// An unrecognised explicit curve comes back as CurveUnknown (25088). That is positive but
		// not in the list below, so it becomes -1 and is reported as a wrong key type rather than
		// a parse failure.
		if (result > 0)
		{
			if ((result != CurveSecp256r1) && (result != CurveSecp256k1) && (result != CurveSecp384r1) && (result != CurveSecp521r1))
			{
				result = -1;
			}
		}
		return result;
	}

	/// <summary>
	/// Chooses the signing hash from the curve size: 256-bit curves get SHA-256, P-384 gets SHA-384
	/// and P-521 gets SHA-512. Without cached parameters it asks the provider for the curve name.
	/// An unmatched curve leaves FHashAlgorithm unchanged.
	/// </summary>
	protected internal void DetectHashAlgorithm()
	{
		if (FECParams == null)
		{
			string Curve = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyCurve(FName);
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, ECCurveNISTP256) || SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, ECCurveNISTP256K))
			{
				FHashAlgorithm = HashSHA256;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, ECCurveNISTP384))
			{
				FHashAlgorithm = HashSHA384;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, ECCurveNISTP521))
			{
				FHashAlgorithm = HashSHA512;
			}
		}
		else
		{
			if (FECParams.Curve == CurveSecp256r1 || FECParams.Curve == CurveSecp256k1)
			{
				FHashAlgorithm = HashSHA256;
			}
			else if (FECParams.Curve == CurveSecp384r1)
			{
				FHashAlgorithm = HashSHA384;
			}
			else if (FECParams.Curve == CurveSecp521r1)
			{
				FHashAlgorithm = HashSHA512;
			}
		}
	}

	/// <summary>
	/// ContentType is matched without regard to case; PEM and PFX data go to different recoders,
	/// and any other type throws an invalid-format error.
	/// </summary>
	protected internal void ExportECPrivateKey(string ContentType, string Data)
	{
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, ContentTypePem))
		{
			FSecret = RecodeECPrivateKeyFromPEM(Data);
		}
		else
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, ContentTypePfx))
			{
				FSecret = RecodePrivateKeyFromPFX(Data);
			}
			else
			{
				throw new EElKeyVaultCryptoProviderError(ErrorInvalidKeyFormat, "Invalid key material type");
			}
		}
	}

	protected internal void ExportRSAPrivateKey(string ContentType, string Data)
	{
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, ContentTypePem))
		{
			FSecret = RecodeRSAPrivateKeyFromPEM(Data);
		}
		else
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, ContentTypePfx))
			{
				FSecret = RecodePrivateKeyFromPFX(Data);
			}
			else
			{
				throw new EElKeyVaultCryptoProviderError(ErrorInvalidKeyFormat, "Invalid key material type");
			}
		}
	}

	/// <summary>
	/// Parses PKCS#8 data and returns 0 on a parse failure, -1 if the key is not EC, or else
	/// DetectCurve's result. PrivateKey stays empty unless the result is positive. The algorithm
	/// identifier is serialised again so that DetectCurve can parse it from bytes.
	/// </summary>
	protected internal int ExtractECPrivateKeyFromPKCS8(byte[] Data, out byte[] PrivateKey)
	{
		int result = 0;
		TElPKCS8PrivateKey PKCS8 = null;
		int res = 0;
		TElASN1ConstrainedTag KeyAlg = null;
		byte[] Extr = null;

		PrivateKey = SBUtils.__Global.EmptyArray();
		result = 0;
		PKCS8 = new TElPKCS8PrivateKey();
		try
		{
			res = PKCS8.LoadFromBuffer(Data, 0, LocalHelpers.Length(Data), SBStrUtils.__Global.EmptyString);
			if (res != 0)
			{
				return result;
			}
			res = SBConstants.__Global.GetPKAlgorithmByOID(PKCS8.KeyAlgorithm);
			if (res != PKAlgorithmEC)
			{
				result = -1;
				return result;
			}
			KeyAlg = new TElASN1ConstrainedTag();
			try
			{
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(KeyAlg, PKCS8.KeyAlgorithm, PKCS8.KeyAlgorithmParams, 0, true);
				// Sizing pass: the first SaveToBuffer reports the length in res, the array is
				// resized, and the second call writes the bytes.
				res = 0;
				KeyAlg.SaveToBuffer(ref Extr, 0, ref res);
				SBUtils.__Global.SetLength(ref Extr, res);
				KeyAlg.SaveToBuffer(ref Extr, 0, ref res);
				SBUtils.__Global.SetLength(ref Extr, res);
			}
			finally
			{
				LocalHelpers.FreeAndNil(ref KeyAlg);

			}
			result = DetectCurve(Extr);
			if (result <= 0)
			{
				return result;
			}
			PrivateKey = SBUtils.__Global.CloneArray(PKCS8.KeyMaterial);
		}
		finally
		{
			LocalHelpers.FreeAndNil(ref PKCS8);

		}
		return result;
	}

	/// <summary>
	/// Temporary keys report the locally set algorithm; every other key asks the provider by name
	/// on each call.
	/// </summary>
	protected internal override int GetAlgorithm()
	{
		int result = 0;
		if (FTempKey)
		{
			result = FAlgorithm;
		}
		else
		{
			result = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyAlgorithm(FName);
		}
		return result;
	}

	protected internal override int GetBits()
	{
		int result = 0;
		result = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyBits(FName);
		return result;
	}

	/// <summary>
	/// Returns an empty string for non-EC keys. It asks the provider for the curve name when no
	/// parameters are cached; otherwise it maps the cached curve constant back to the provider's
	/// name, such as CurveSecp384r1 to "P-384".
	/// </summary>
	protected internal string GetCurve()
	{
		string result = "";
		if ((FAlgorithm != AlgorithmECDSA) && (FAlgorithm != AlgorithmECDH))
		{
			result = SBStrUtils.__Global.EmptyString;
			return result;
		}
		if (FECParams == null)
		{
			result = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyCurve(FName);
			return result;
		}
		switch (FECParams.Curve)
		{
			case CurveSecp256k1:
			{
				result = ECCurveNISTP256K;
				break;
			}

			case CurveSecp256r1:
			{
				result = ECCurveNISTP256;
				break;
			}

			case CurveSecp384r1:
			{
				result = ECCurveNISTP384;
				break;
			}

			case CurveSecp521r1:
			{
				result = ECCurveNISTP521;
				break;
			}

			default:
			{
				result = SBStrUtils.__Global.EmptyString;
				break;
			}

		}
		;
		return result;
	}

	/// <summary>
	/// Tries each entry of FixedCurves, which holds only secp256k1, by loading its parameters and
	/// comparing them with Alg. It returns the first match or CurveUnknown. A curve that fails to
	/// load is skipped.
	/// </summary>
	protected internal int GetCurveByParams(TElECAlgorithmIdentifier Alg)
	{
		int result = 0;
		TElECDomainParameters Params = null;
		int[] FixedCurves = (new int[] {CurveSecp256k1});

		Params = new TElECDomainParameters();
		try
		{
			for (int X = 0; X < LocalHelpers.Length(FixedCurves); X++)
			{
				try
				{
					Params.Curve = FixedCurves[X];
				}
				catch (EElECError)
				{
					Params.Reset();
					continue;
				}
				if (CompareECParameters(Alg, Params))
				{
					result = FixedCurves[X];
					return result;
				}
				// Params is reused between candidates, so it is reset after a failed comparison.
				Params.Reset();
			}
			result = CurveUnknown;
		}
		finally
		{
			LocalHelpers.FreeAndNil(ref Params);

		}
		return result;
	}

	protected internal override bool GetIsExportable()
	{
		bool result = false;
		result = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalIsKeyExportable(FName);
		return result;
	}

	protected internal override bool GetIsPublic()
	{
		bool result = false;
		result = !SBStrUtils.__Global.StringIsEmpty(FName);
		return result;
	}

	protected internal override bool GetIsPersistent()
	{
		bool result = false;
		result = true;
		return result;
	}

	/// <summary>
	/// Once ClearSecret has run, the key no longer reports a secret, even though the name still
	/// refers to it at the provider.
	/// </summary>
	protected internal override bool GetIsSecret()
	{
		bool result = false;
		if (FSecretCleared)
		{
			result = false;
		}
		else
		{
			result = !SBStrUtils.__Global.StringIsEmpty(FName);
		}
		return result;
	}

	protected internal override bool GetIsValid()
	{
		bool result = false;
		result = true;
		return result;
	}

	protected internal override byte[] GetIV()
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorGeneral, "Feature not available");
	}

	protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
	{
		TElCustomCryptoKeyContainer result = null;
		result = FKeyContainer;
		return result;
	}

	protected internal override string GetKeyHandle()
	{
		string result = "";
		result = FName;
		return result;
	}

	protected internal override int GetMode()
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorGeneral, "Feature not available");
	}

	protected internal override byte[] GetValue()
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorInternal, "Cannot access value for a non-symmetric key algorithm");
	}

	/// <summary>
	/// Turns PEM text into this library's EC private key encoding by stepping through PEM decoding,
	/// PKCS#8 extraction and curve detection. It then loads the raw secret under that curve and
	/// re-encodes D, QX and QY. A curve id of 0 means unreadable data and -1 means an unsupported
	/// key; both throw.
	/// </summary>
	protected internal byte[] RecodeECPrivateKeyFromPEM(string Data)
	{
		TElECKeyMaterial ECKey = null;
		byte[] DataBytes = null;
		byte[] P8 = null;
		byte[] KPrv = null;
		byte[] Qx = null;
		byte[] Qy = null;
		byte[] D = null;
		int len = 0;
		int CurveId;

		DataBytes = SBUtils.__Global.BytesOfString(Data);
		P8 = DecodeECPrivateKeyFromPEM(DataBytes);
		SBUtils.__Global.ReleaseArray(ref DataBytes);
		if (LocalHelpers.Length(P8) == 0)
		{
			throw new EElKeyVaultCryptoProviderError
				(ErrorInvalidKeyFormat, "Invalid key format");
		}
		CurveId = ExtractECPrivateKeyFromPKCS8(P8, out DataBytes);
		SBUtils.__Global.ReleaseArray(ref P8);
		if (CurveId == 0)
		{
			throw new EElKeyVaultCryptoProviderError
				(ErrorInvalidKeyFormat, "Invalid key format");
		}
		if (CurveId == -1)
		{
			throw new EElKeyVaultCryptoProviderError
				(ErrorInvalidKeyFormat, "Invalid key material type");
		}
		ECKey = new TElECKeyMaterial();
		try
		{
			ECKey.Curve = CurveId;
			ECKey.LoadSecret(DataBytes, 0, LocalHelpers.Length(DataBytes));
			SBUtils.__Global.ReleaseArray(ref DataBytes);
			Qx = ECKey.QX;
			Qy = ECKey.QY;
			D = ECKey.D;
			KPrv = SBUtils.__Global.EmptyArray();
			len = 0;
			// The first EncodePrivateKey call only reports the required length in len; the second
			// fills KPrv after it is resized.
			ECKey.EncodePrivateKey(D, 0, LocalHelpers.Length(D), Qx, 0, LocalHelpers.Length(Qx), Qy, 0, LocalHelpers.Length(Qy), CurveId, ref KPrv,
				0, ref len);
			SBUtils.__Global.SetLength(ref KPrv, len);
			ECKey.EncodePrivateKey(D, 0, LocalHelpers.Length(D), Qx, 0, LocalHelpers.Length(Qx), Qy, 0, LocalHelpers.Length(Qy), CurveId, ref KPrv,
				0, ref len);
			SBUtils.__Global.SetLength(ref KPrv, len);
			SBUtils.__Global.ReleaseArray(ref Qx);
			SBUtils.__Global.ReleaseArray(ref Qy);
			SBUtils.__Global.ReleaseArray(ref D);
		}
		finally
		{
			LocalHelpers.FreeAndNil(ref ECKey);

		}
		return KPrv;
	}

	/// <summary>
	/// Data is base64 PFX loaded with an empty password. Load failure and a certificate without a
	/// private key throw different error codes.
	/// </summary>
	protected internal byte[] RecodePrivateKeyFromPFX(string Data)
	{
		byte[] result = null;
		byte[] P12 = null;
		TElX509Certificate Cert = null;
		int res = 0;
		P12 = SBEncoding.__Global.Base64DecodeArray(Data);
		Cert = new TElX509Certificate();
		try
		{
			res = Cert.LoadFromBufferPFX(P12, 0, LocalHelpers.Length(P12), SBStrUtils.__Global.EmptyString);
			if (res != 0)
			{
				throw new EElKeyVaultCryptoProviderError
					(ErrorInvalidKeyFormat, "Invalid key material");
			}
			if (!Cert.PrivateKeyExists)
			{
				throw new EElKeyVaultCryptoProviderError
					(ErrorKeyNotFound, "Secret key not found");
			}
			result = Cert.KeyMaterial.SaveSecret();
		}
		finally
		{
			LocalHelpers.FreeAndNil(ref Cert);

		}
		return result;
	}

	/// <summary>
	/// Loads the PEM secret into RSA key material and re-encodes it from N, E and D, using the same
	/// two-pass sizing pattern as the EC path.
	/// </summary>
	protected internal byte[] RecodeRSAPrivateKeyFromPEM(string Data)
	{
		byte[] result = null;
		TElRSAKeyMaterial RSAKey = null;
		byte[] DataBytes = null;
		byte[] N = null;
		byte[] E = null;
		byte[] D = null;
		int len = 0;

		RSAKey = new TElRSAKeyMaterial();
		try
		{
			DataBytes = SBUtils.__Global.BytesOfString(Data);
			RSAKey.LoadSecret(DataBytes, 0, LocalHelpers.Length(DataBytes));
			SBUtils.__Global.ReleaseArray(ref DataBytes);
			N = RSAKey.PublicModulus;
			E = RSAKey.PublicExponent;
			D = RSAKey.PrivateExponent;
			result = SBUtils.__Global.EmptyArray();
			len = 0;
			RSAKey.EncodePrivateKey(N, E, D, ref result, ref len);
			SBUtils.__Global.SetLength(ref result, len);
			RSAKey.EncodePrivateKey(N, E, D, ref result, ref len);
			SBUtils.__Global.SetLength(ref result, len);
			SBUtils.__Global.ReleaseArray(ref N);
			SBUtils.__Global.ReleaseArray(ref E);
			SBUtils.__Global.ReleaseArray(ref D);
		}
		finally
		{
			LocalHelpers.FreeAndNil(ref RSAKey);

		}
		return result;
	}

	/// <summary>
	/// Builds cached parameters from the provider's curve name only once; later calls return at
	/// once. A name other than the four accepted ones throws, so every EC property query in
	/// GetKeyProp fails for such keys.
	/// </summary>
	protected internal void SetECParameters()
	{
		string Curve = "";
		byte[] OID = null;

		if (FECParams != null)
		{
			return;
		}
		Curve = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyCurve(FName);
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, ECCurveNISTP256))
		{
			OID = (byte[])SBConstants.__Global.SB_OID_EC_SECP256R1;
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, ECCurveNISTP256K))
		{
			OID = (byte[])SBConstants.__Global.SB_OID_EC_SECP256K1;
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, ECCurveNISTP384))
		{
			OID = (byte[])SBConstants.__Global.SB_OID_EC_SECP384R1;
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, ECCurveNISTP521))
		{
			OID = (byte[])SBConstants.__Global.SB_OID_EC_SECP521R1;
		}
		else
		{
			throw new EElKeyVaultCryptoProviderError(ErrorGeneral, "Curve {0} not supported", Curve);
		}
		SetECParameters(OID);
	}

	/// <summary>
	/// Replaces any cached parameters with those named by a curve OID, reusing the existing object
	/// after a Reset.
	/// </summary>
	protected internal void SetECParameters(byte[] Value)
	{
		if (FECParams == null)
		{
			FECParams = new TElECDomainParameters();
		}
		else
		{
			FECParams.Reset();
		}
		FECParams.CurveOID = Value;
	}

	protected internal override void SetIV(byte[] Value)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorGeneral, "Feature not available");
	}

	protected internal void SetKeyContainer(TElCustomCryptoKeyContainer Container)
	{
		FKeyContainer = Container;
	}

	protected internal override void SetMode(int Value)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorGeneral, "Feature not available");
	}

	protected internal override void SetValue(byte[] Value)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorInternal, "Cannot access value for a non-symmetric key algorithm");
	}

	// <summary>
	// Creates an instance of the TElKeyVaultCryptoKey class.
	// </summary>
	public TElKeyVaultCryptoKey(TElCustomCryptoProvider CryptoProvider)
		: base(CryptoProvider)
	{
		// FHashAlgorithm also starts at AlgorithmUnknown, the marker GetKeyProp tests for before
		// it detects the hash.
		FAlgorithm = AlgorithmUnknown;
		FECParams = null;
		FHashAlgorithm = AlgorithmUnknown;
		FName = SBStrUtils.__Global.EmptyString;
		FPropIds = new TElByteArrayList();
		FPropValues = new TElByteArrayList();
		FPublicCleared = false;
		FSecret = SBUtils.__Global.EmptyArray();
		FSecretCleared = false;
		FTempKey = false;
	}

	// <summary>
	// Destroys the object.
	// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FName);
		SBUtils.__Global.ReleaseArray(ref FSecret);
		LocalHelpers.FreeAndNil(ref FECParams);
		LocalHelpers.FreeAndNil(ref FPropValues);
		LocalHelpers.FreeAndNil(ref FPropIds);
		base.Destroy();
	}

	public override bool AsyncOperationFinished()
	{
		bool result = false;
		result = false;
		return result;
	}

	public override void CancelPreparation()
	{
	}

	public override void ChangeAlgorithm(int Algorithm)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorGeneral, "Feature not available");
	}

	public override void ClearPublic()
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorUnsupportedOperation, "Unsupported operation");
	}

	/// <summary>
	/// Only the cached copy is wiped; ExportSecret fetches again from the provider when FSecret is
	/// empty.
	/// </summary>
	public override void ClearSecret()
	{
		SBUtils.__Global.ReleaseArray(ref FSecret);
		FSecretCleared = true;
	}

	/// <summary>
	/// Copies fields into a new handle on the same provider. The name, container reference and
	/// property list contents are copied, EC parameters get their own copy through Assign, and
	/// FSecret is duplicated only when it holds data.
	/// </summary>
	public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
	{
		TElCustomCryptoKey result = null;
		result = new TElKeyVaultCryptoKey(FCryptoProvider);
		((TElKeyVaultCryptoKey)result).FAlgorithm = FAlgorithm;
		((TElKeyVaultCryptoKey)result).FHashAlgorithm = FHashAlgorithm;
		((TElKeyVaultCryptoKey)result).FKeyContainer = FKeyContainer;
		((TElKeyVaultCryptoKey)result).FName = FName;
		((TElKeyVaultCryptoKey)result).FPropIds.Assign(FPropIds);
		((TElKeyVaultCryptoKey)result).FPropValues.Assign(FPropValues);
		((TElKeyVaultCryptoKey)result).FPublicCleared = FPublicCleared;
		((TElKeyVaultCryptoKey)result).FSecretCleared = FSecretCleared;
		if (LocalHelpers.Length(FSecret) > 0)
		{
			((TElKeyVaultCryptoKey)result).FSecret = SBUtils.__Global.CloneArray(FSecret);
		}
		((TElKeyVaultCryptoKey)result).FTempKey = FTempKey;
		if (FECParams != null)
		{
			((TElKeyVaultCryptoKey)result).FECParams = new TElECDomainParameters();
			((TElKeyVaultCryptoKey)result).FECParams.Assign(FECParams);
		}
		return result;
	}

	/// <summary>
	/// Returns a full Clone; no separate public-only copy is made.
	/// </summary>
	public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
	{
		TElCustomCryptoKey result = null;
		result = Clone(Params);
		return result;
	}

	public override void Commit(TElCPParameters Params = null)
	{
	}

	public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorUnsupportedOperation, "Unsupported operation");
	}

	/// <summary>
	/// Uses the usual size-query pattern. When Size is 0 or Buffer is null, it only reports the
	/// secret's length in Size. Otherwise it copies the secret to Buffer at StartIndex, or throws
	/// if Size is too small. The secret is fetched and recoded only when FSecret is empty, based on
	/// FAlgorithm.
	/// </summary>
	public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
	{
		string ContentType = "";
		string Data = "";

		if (LocalHelpers.Length(FSecret) == 0)
		{
			((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetSecret(FName, out ContentType, out Data);
			if (FAlgorithm == AlgorithmRSA)
			{
				ExportRSAPrivateKey(ContentType, Data);
			}
			else
			{
				if ((FAlgorithm == AlgorithmECDSA) || (FAlgorithm == AlgorithmECDH))
				{
					ExportECPrivateKey(ContentType, Data);
				}
				else
				{
					throw new EElKeyVaultCryptoProviderError
						(ErrorInternal, "Wrong key type");
				}
			}
		}
		// A size query keeps FSecret cached, so the following real call does not fetch from the
		// provider again.
		if (Size == 0 || Buffer == null)
		{
			Size = LocalHelpers.Length(FSecret);
		}
		else
		{
			if (Size < LocalHelpers.Length(FSecret))
			{
				throw new EElKeyVaultCryptoProviderError
					(ErrorBufferTooSmall, "Buffer too small");
			}
			Size = LocalHelpers.Length(FSecret);
			SBUtils.__Global.SBMove(FSecret, 0, Buffer, StartIndex, Size);
			// After a successful copy the cached secret is released, so each further export
			// fetches from the provider again.
			SBUtils.__Global.ReleaseArray(ref FSecret);
		}
	}

	public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorUnsupportedOperation, "Unsupported operation");
	}

	/// <summary>
	/// Attributes are not stored; the supplied default is always returned and Protected is left as
	/// passed in.
	/// </summary>
	public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
	{
		byte[] result = null;
		result = Default;
		return result;
	}

	/// <summary>
	/// Computed properties come first: the name, RSA modulus and exponent, EC domain values (built
	/// on demand through SetECParameters), and public point coordinates from the provider. A hash
	/// OID is returned for ECDSA keys only. Fixed false answers are given for compressed and hybrid
	/// points.
	/// </summary>
	public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
	{
		byte[] result = null;
		int Index = 0;
		result = SBUtils.__Global.EmptyArray();
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID))
		{
			result = SBUtils.__Global.BytesOfString(FName);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
		{
			result = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyN(FName);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
		{
			result = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyE(FName);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
		{
			SetECParameters();
			if (LocalHelpers.Length(FECParams.A) != 0)
			{
				result = SBUtils.__Global.CloneArray(FECParams.A);
			}
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
		{
			SetECParameters();
			if (LocalHelpers.Length(FECParams.B) != 0)
			{
				result = SBUtils.__Global.CloneArray(FECParams.B);
			}
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
		{
			result = SBCryptoProvUtils.__Global.GetBufferFromBool(false);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
		{
			SetECParameters();
			result = SBUtils.__Global.CloneArray(FECParams.CurveOID);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
		{
			SetECParameters();
			result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FECParams.Curve);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
		{
			SetECParameters();
			result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FECParams.Field);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
		{
			SetECParameters();
			result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FECParams.FieldType);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
		{
			SetECParameters();
			result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FECParams.H);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
		{
			result = SBCryptoProvUtils.__Global.GetBufferFromBool(false);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
		{
			SetECParameters();
			if (LocalHelpers.Length(FECParams.N) != 0)
			{
				result = SBUtils.__Global.CloneArray(FECParams.N);
			}
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
		{
			SetECParameters();
			if (LocalHelpers.Length(FECParams.P) != 0)
			{
				result = SBUtils.__Global.CloneArray(FECParams.P);
			}
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
		{
			SetECParameters();
			if (LocalHelpers.Length(FECParams.Seed) != 0)
			{
				result = SBUtils.__Global.CloneArray(FECParams.Seed);
			}
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
		{
			result = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyX(FName);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
		{
			result = ((TElKeyVaultCryptoProvider)FCryptoProvider).InternalGetKeyY(FName);
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM) && (FAlgorithm == AlgorithmECDSA))
		{
			if (FHashAlgorithm == AlgorithmUnknown)
			{
				DetectHashAlgorithm();
			}
			if (FHashAlgorithm != AlgorithmUnknown)
			{
				result = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			}
		}
		// When no computed value was produced, or it was empty, the value stored by SetKeyProp is
		// used, and then Default.
		if (LocalHelpers.Length(result) == 0)
		{
			Index = FPropIds.IndexOf(PropID);
			if (Index >= 0)
			{
				result = FPropValues[Index];
			}
			else
			{
				result = Default;
			}
		}
		return result;
	}

	/// <summary>
	/// Public key import is accepted and ignored; the public part always comes from the provider.
	/// </summary>
	public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
	{
	}

	public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorUnsupportedOperation, "Unsupported operation");
	}

	public override void Persistentiate(TElCPParameters Params = null)
	{
	}

	public override void PrepareForEncryption(bool MultiUse = false)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorGeneral, "Unsupported feature");
	}

	public override void PrepareForSigning(bool MultiUse = false)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorGeneral, "Unsupported feature");
	}

	/// <summary>
	/// Clears the name, properties, flags, cached parameters and secret, so the handle no longer
	/// refers to any key.
	/// </summary>
	public override void Reset()
	{
		FAlgorithm = AlgorithmUnknown;
		SBUtils.__Global.ReleaseString(ref FName);
		FPropIds.Clear();
		FPropValues.Clear();
		FPublicCleared = false;
		FSecretCleared = false;
		LocalHelpers.FreeAndNil(ref FECParams);
		SBUtils.__Global.ReleaseArray(ref FSecret);
	}

	public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
	{
	}

	/// <summary>
	/// The key id sets FName and the curve OID replaces the EC parameters; neither is stored in the
	/// property lists. Any other id is added, or its stored value is replaced if already present.
	/// </summary>
	public override void SetKeyProp(byte[] PropID, byte[] Value)
	{
		int Index = 0;
		bool Handled = false;
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID))
		{
			FName = SBUtils.__Global.StringOfBytes(Value);
			Handled = true;
		}
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
		{
			SetECParameters(Value);
			Handled = true;
		}
		if (!Handled)
		{
			Index = FPropIds.IndexOf(PropID);
			if (Index < 0)
			{
				FPropIds.Add(PropID);
				FPropValues.Add(Value);
			}
			else
			{
				FPropValues[Index] = Value;
			}
		}
	}

	public override void Update(TElCPParameters Params = null)
	{
		throw new EElKeyVaultCryptoProviderError
			(ErrorUnsupportedOperation, "Unsupported operation");
	}


	/// <summary>
	/// Factory so the provider can create this key type through the base class.
	/// </summary>
	public new class MetaClass : TElCustomCryptoKey.MetaClass
	{
		public static readonly MetaClass Instance;

		protected MetaClass()
		{
		}

		public override Type ActualType()
		{
			return typeof(TElKeyVaultCryptoKey);
		}

		public override object @new(TElCustomCryptoProvider CryptoProvider)
		{
			return new TElKeyVaultCryptoKey(CryptoProvider);
		}
		static MetaClass()
		{
			Instance = new MetaClass();
		}
	}

	public override TElCustomCryptoKey.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}

	/// <summary>
	/// Length treats null as an empty array; FreeAndNil passes the reference through object so the
	/// shared helper can free it and set it to null.
	/// </summary>
	private static class LocalHelpers
	{
		public static int Length(Array Value)
		{
			return Value == null ? 0 : Value.Length;
		}

		public static void FreeAndNil<T>(ref T Value) where T : class
		{
			object Obj = Value;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Value = (T)Obj;
		}
	}

}

}
