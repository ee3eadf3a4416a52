using System;
using SBBaseClasses;
using SBCustomCrypto;
using SBHashFunction;
using SBJSON;
using SBPublicKeyCrypto;
using SBStrUtils;
using SBSymmetricCrypto;

namespace SBJWCrypto
{
	/// <summary>
	/// A JSON Web Key (RFC 7517/7518): an "oct" key (k), an "RSA" key (n, e and the private
	/// d, p, q, dp, dq, qi) or an "EC" key (crv, x, y and the private d), with its "kid", "use" and
	/// "alg" members. It converts to and from the library's key materials.
	/// </summary>
	public class TElJWKey : TSBDisposableBase
	{
		protected internal TElJWCryptoBase FCrypto;
		protected internal TSBJWKeyType FKeyType;
		protected internal TSBJWKeyUse FKeyUse;
		protected internal string FKeyID = "";
		protected internal string FAlgorithm = "";
		protected internal byte[] FKeyValue;
		protected internal byte[] FN, FE, FD, FP, FQ, FDP, FDQ, FQI;
		protected internal TSBJWECCurve FCurve;
		protected internal byte[] FX, FY;

		// Library curve numbers of the JWK curves, in TSBJWECCurve order.
		static readonly int[] ECCurveIDs = { 0, 25101, 25102, 25103, 25159, 25163, 25165 };

		public TElJWKey(TElJWCryptoBase Crypto)
		{
			FCrypto = Crypto;
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		protected internal void Clear()
		{
			FKeyType = TSBJWKeyType.jwkUnknown;
			FCurve = TSBJWECCurve.jwecUnknown;
			FKeyValue = FN = FE = FD = FP = FQ = FDP = FDQ = FQI = FX = FY = null;
		}

		bool HasPrivate()
		{
			switch (FKeyType)
			{
				case TSBJWKeyType.jwkOctetSequence: return true;
				case TSBJWKeyType.jwkRSA: return FD != null && FD.Length > 0;
				case TSBJWKeyType.jwkEllipticCurve: return FD != null && FD.Length > 0;
			}
			return false;
		}

		static byte[] Unsigned(byte[] V)
		{
			if (V == null) return new byte[0];
			int i = 0;
			while (i < V.Length - 1 && V[i] == 0) i++;
			return i == 0 ? (byte[])V.Clone() : V[i..];
		}

		static byte[] LeftPad(byte[] V, int Size)
		{
			byte[] u = Unsigned(V);
			if (u.Length >= Size) return u;
			byte[] r = new byte[Size];
			Buffer.BlockCopy(u, 0, r, Size - u.Length, u.Length);
			return r;
		}

		static int BitCount(byte[] V)
		{
			byte[] u = Unsigned(V);
			if (u.Length == 0 || (u.Length == 1 && u[0] == 0)) return 0;
			int bits = (u.Length - 1) * 8;
			for (int b = u[0]; b != 0; b >>= 1) bits++;
			return bits;
		}

		int CoordinateSize()
		{
			return (__Global.ECCurveBits[(int)FCurve] + 7) >> 3;
		}

		/// <summary>
		/// Key size in bits: the length of k, of the modulus, or the curve size.
		/// </summary>
		protected internal int GetBits()
		{
			switch (FKeyType)
			{
				case TSBJWKeyType.jwkOctetSequence: return (FKeyValue == null ? 0 : FKeyValue.Length) * 8;
				case TSBJWKeyType.jwkRSA: return BitCount(FN);
				case TSBJWKeyType.jwkEllipticCurve: return __Global.ECCurveBits[(int)FCurve];
			}
			return 0;
		}

		/// <summary>
		/// An unknown use or type on either side matches. A wanted size of 0 matches any size; an
		/// EC key must be of exactly that curve size, an RSA or octet key at least that long.
		/// </summary>
		public bool IsCompatible(TSBJWKeyUse KeyUse, TSBJWKeyType KeyType, int Bits)
		{
			if (KeyUse != TSBJWKeyUse.jwuseUnknown && FKeyUse != TSBJWKeyUse.jwuseUnknown && KeyUse != FKeyUse)
				return false;
			if (KeyType != TSBJWKeyType.jwkUnknown && KeyType != FKeyType)
				return false;
			if (Bits > 0)
			{
				int own = GetBits();
				if (FKeyType == TSBJWKeyType.jwkEllipticCurve ? own != Bits : own < Bits)
					return false;
			}
			return true;
		}

		/// <summary>
		/// The "alg" of the key if it names a signature algorithm, else the one its type and size
		/// imply (HS by key length, RS256, ES or BP by curve).
		/// </summary>
		public TSBJWSignAlgorithm GetSignAlgorithm()
		{
			TSBJWSignAlgorithm alg = __Global.ParseSignAlgorithm(FAlgorithm);
			if (alg != TSBJWSignAlgorithm.jwsalUnknown && alg != TSBJWSignAlgorithm.jwsalNone)
				return alg;
			switch (FKeyType)
			{
				case TSBJWKeyType.jwkOctetSequence:
					{
						int bits = GetBits();
						return bits >= 512 ? TSBJWSignAlgorithm.jwsalHS512 : (bits >= 384 ? TSBJWSignAlgorithm.jwsalHS384 : TSBJWSignAlgorithm.jwsalHS256);
					}
				case TSBJWKeyType.jwkRSA:
					return TSBJWSignAlgorithm.jwsalRS256;
				case TSBJWKeyType.jwkEllipticCurve:
					switch (FCurve)
					{
						case TSBJWECCurve.jwecP256: return TSBJWSignAlgorithm.jwsalES256;
						case TSBJWECCurve.jwecP384: return TSBJWSignAlgorithm.jwsalES384;
						case TSBJWECCurve.jwecP521: return TSBJWSignAlgorithm.jwsalES512;
						case TSBJWECCurve.jwecBP256R1: return TSBJWSignAlgorithm.jwsalBP256R1;
						case TSBJWECCurve.jwecBP384R1: return TSBJWSignAlgorithm.jwsalBP384R1;
						case TSBJWECCurve.jwecBP512R1: return TSBJWSignAlgorithm.jwsalBP512R1;
					}
					break;
			}
			return TSBJWSignAlgorithm.jwsalUnknown;
		}

		/// <summary>
		/// Makes this an octet key with the given bytes (e.g. a password for PBES2).
		/// </summary>
		public void SetOctetSequence(byte[] Value, TSBJWKeyUse KeyUse)
		{
			Clear();
			FKeyType = TSBJWKeyType.jwkOctetSequence;
			FKeyValue = SBUtils.__Global.CloneArray(Value);
			FKeyUse = KeyUse;
		}

		/// <summary>
		/// Reads one JWK object. A wanted KeyType other than unknown must match "kty"; a wanted
		/// KeyUse is taken when the key names no "use", and must match when it does.
		/// </summary>
		public void LoadFromJSON(TElJsonObject JSON, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType)
		{
			Clear();
			string kty = __Global.GetJSONValue(JSON, "kty");
			TSBJWKeyType type = __Global.ParseKeyType(kty);
			if (type == TSBJWKeyType.jwkUnknown)
				throw new EElJWCryptoError(string.Format(__Global.SUnsupportedKeyValue, "kty"));
			if (KeyType != TSBJWKeyType.jwkUnknown && KeyType != type)
				throw new EElJWCryptoError(string.Format(__Global.SKeyValueExpected, "kty", __Global.SKeyTypeValues[(int)KeyType]));
			string use = __Global.GetJSONValueIfExists(JSON, "use", "");
			TSBJWKeyUse keyUse = TSBJWKeyUse.jwuseUnknown;
			if (!SBStrUtils.__Global.StringIsEmpty(use))
			{
				for (int i = 1; i < __Global.SKeyUseValues.Length; i++)
					if (use == __Global.SKeyUseValues[i])
						keyUse = (TSBJWKeyUse)i;
				if (keyUse == TSBJWKeyUse.jwuseUnknown)
					throw new EElJWCryptoError(string.Format(__Global.SUnsupportedKeyValue, "use"));
				if (KeyUse != TSBJWKeyUse.jwuseUnknown && KeyUse != keyUse)
					throw new EElJWCryptoError(string.Format(__Global.SKeyValueExpected, "use", __Global.SKeyUseValues[(int)KeyUse]));
			}
			else
				keyUse = KeyUse;
			switch (type)
			{
				case TSBJWKeyType.jwkOctetSequence:
					FKeyValue = __Global.GetJSONByteArrayUrl(JSON, "k", true);
					__Global.CheckJSONNotEmpty(FKeyValue, "k");
					break;
				case TSBJWKeyType.jwkRSA:
					FN = __Global.GetJSONByteArrayUrlInt(JSON, "n", true);
					FE = __Global.GetJSONByteArrayUrlInt(JSON, "e", true);
					__Global.CheckJSONNotEmpty(FN, "n");
					__Global.CheckJSONNotEmpty(FE, "e");
					FD = __Global.GetJSONByteArrayUrlInt(JSON, "d", false);
					if (FD.Length > 0)
					{
						if (JSON.ValueExists("oth"))
							throw new EElJWCryptoError(string.Format(__Global.SUnsupportedKeyValue, "oth"));
						FP = __Global.GetJSONByteArrayUrlInt(JSON, "p", false);
						FQ = __Global.GetJSONByteArrayUrlInt(JSON, "q", false);
						FDP = __Global.GetJSONByteArrayUrlInt(JSON, "dp", false);
						FDQ = __Global.GetJSONByteArrayUrlInt(JSON, "dq", false);
						FQI = __Global.GetJSONByteArrayUrlInt(JSON, "qi", false);
						if (FP.Length == 0 || FQ.Length == 0)
							throw new EElJWCryptoError(__Global.SIncompleteKeyInformation);
					}
					break;
				case TSBJWKeyType.jwkEllipticCurve:
					{
						string crv = __Global.GetJSONValue(JSON, "crv");
						TSBJWECCurve curve = TSBJWECCurve.jwecUnknown;
						for (int i = 1; i < __Global.SECCurveValues.Length; i++)
							if (crv == __Global.SECCurveValues[i])
								curve = (TSBJWECCurve)i;
						if (curve == TSBJWECCurve.jwecUnknown)
							throw new EElJWCryptoError(__Global.SInvalidCurve);
						FCurve = curve;
						FX = __Global.GetJSONByteArrayUrl(JSON, "x", true);
						FY = __Global.GetJSONByteArrayUrl(JSON, "y", true);
						FD = __Global.GetJSONByteArrayUrl(JSON, "d", false);
						int size = CoordinateSize();
						if (FX.Length != size || FY.Length != size || (FD.Length != 0 && FD.Length != size))
							throw new EElJWCryptoError(__Global.SInvalidKeyInformation);
						break;
					}
			}
			FKeyType = type;
			FKeyUse = keyUse;
			FKeyID = __Global.GetJSONValueIfExists(JSON, "kid", "");
			FAlgorithm = __Global.GetJSONValueIfExists(JSON, "alg", "");
		}

		/// <summary>
		/// Writes the key as a JWK object. OnlyPublic leaves out the private members (an octet key
		/// has none that could be left out, so it is refused); Minimal writes only "kty" and the
		/// key members, without "kid", "use" and "alg".
		/// </summary>
		public TElJsonObject SaveToJSON(bool OnlyPublic, bool Minimal)
		{
			if (FKeyType == TSBJWKeyType.jwkUnknown)
				throw new EElJWCryptoError(__Global.SInvalidKeyType);
			TElJsonObject result = new TElJsonObject();
			result.SetStringValue("kty", __Global.SKeyTypeValues[(int)FKeyType]);
			if (!Minimal)
			{
				__Global.SaveStringToJSON(result, "kid", FKeyID);
				__Global.SaveStringToJSON(result, "use", __Global.SKeyUseValues[(int)FKeyUse]);
				__Global.SaveStringToJSON(result, "alg", FAlgorithm);
			}
			switch (FKeyType)
			{
				case TSBJWKeyType.jwkOctetSequence:
					if (OnlyPublic)
					{
						object obj = result;
						SBUtils.__Global.FreeAndNil(ref obj);
						throw new EElJWCryptoError(__Global.SUnsupportedKeyFormat);
					}
					__Global.SaveByteArrayUrlToJSON(result, "k", FKeyValue);
					break;
				case TSBJWKeyType.jwkRSA:
					__Global.SaveByteArrayUrlIntToJSON(result, "n", Unsigned(FN));
					__Global.SaveByteArrayUrlIntToJSON(result, "e", Unsigned(FE));
					if (!OnlyPublic && HasPrivate())
					{
						__Global.SaveByteArrayUrlIntToJSON(result, "d", Unsigned(FD));
						__Global.SaveByteArrayUrlIntToJSON(result, "p", Unsigned(FP));
						__Global.SaveByteArrayUrlIntToJSON(result, "q", Unsigned(FQ));
						__Global.SaveByteArrayUrlIntToJSON(result, "dp", Unsigned(FDP));
						__Global.SaveByteArrayUrlIntToJSON(result, "dq", Unsigned(FDQ));
						__Global.SaveByteArrayUrlIntToJSON(result, "qi", Unsigned(FQI));
					}
					break;
				case TSBJWKeyType.jwkEllipticCurve:
					result.SetStringValue("crv", __Global.SECCurveValues[(int)FCurve]);
					__Global.SaveByteArrayUrlToJSON(result, "x", LeftPad(FX, CoordinateSize()));
					__Global.SaveByteArrayUrlToJSON(result, "y", LeftPad(FY, CoordinateSize()));
					if (!OnlyPublic && HasPrivate())
						__Global.SaveByteArrayUrlToJSON(result, "d", LeftPad(FD, CoordinateSize()));
					break;
			}
			return result;
		}

		/// <summary>
		/// Reads a JWK from JSON text, or, with a password, from a compact JWE made by
		/// SaveToString (PBES2 key wrapping).
		/// </summary>
		public void LoadFromString(string Value, string Password, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType)
		{
			TElJsonObject json;
			if (!SBStrUtils.__Global.StringIsEmpty(Password) && __Global.IsCompactSerialized(Value) == TSBJWSerializationType.jwstEncrypted)
			{
				json = __Global.JWDecrypt(Value, Password, FCrypto != null ? FCrypto.CryptoProviderManager : null);
				if (json == null)
					throw new EElJWCryptoError(__Global.SInvalidKeyInformation);
			}
			else
				json = __Global.GetJSONObject(TElJsonEntity.Read(Value), true);
			try
			{
				LoadFromJSON(json, KeyUse, KeyType);
			}
			finally
			{
				object obj = json;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// JSON text of the key; with a password, the JSON is wrapped in a compact JWE.
		/// </summary>
		public string SaveToString(string Password, bool OnlyPublic, bool Minimal)
		{
			TElJsonObject json = SaveToJSON(OnlyPublic, Minimal);
			try
			{
				string text = json.Write();
				if (SBStrUtils.__Global.StringIsEmpty(Password))
					return text;
				return __Global.JWEncrypt(text, Password, FCrypto != null ? FCrypto.CryptoProviderManager : null);
			}
			finally
			{
				object obj = json;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Takes the key from an RSA or EC key material (public part, and private part when the
		/// material holds it), a symmetric key material or an HMAC key material.
		/// </summary>
		public void LoadFromKeyMaterial(TElKeyMaterial KeyMaterial)
		{
			Clear();
			if (KeyMaterial is TElRSAKeyMaterial)
			{
				TElRSAKeyMaterial rsa = (TElRSAKeyMaterial)KeyMaterial;
				if (rsa.SecretKey)
				{
					byte[] blob = null;
					int size = 0;
					rsa.SaveSecret(ref blob, 0, ref size);
					blob = new byte[size];
					rsa.SaveSecret(ref blob, 0, ref size);
					using (System.Security.Cryptography.RSA r = System.Security.Cryptography.RSA.Create())
					{
						r.ImportRSAPrivateKey(new ReadOnlySpan<byte>(blob, 0, size), out _);
						System.Security.Cryptography.RSAParameters p = r.ExportParameters(true);
						FN = p.Modulus; FE = p.Exponent; FD = p.D; FP = p.P; FQ = p.Q;
						FDP = p.DP; FDQ = p.DQ; FQI = p.InverseQ;
					}
					Array.Clear(blob, 0, blob.Length);
				}
				else
				{
					FN = SBUtils.__Global.CloneArray(rsa.PublicModulus);
					FE = SBUtils.__Global.CloneArray(rsa.PublicExponent);
				}
				FKeyType = TSBJWKeyType.jwkRSA;
			}
			else if (KeyMaterial is TElECKeyMaterial)
			{
				TElECKeyMaterial ec = (TElECKeyMaterial)KeyMaterial;
				TSBJWECCurve curve = TSBJWECCurve.jwecUnknown;
				for (int i = 1; i < ECCurveIDs.Length; i++)
					if (ECCurveIDs[i] == ec.Curve)
						curve = (TSBJWECCurve)i;
				if (curve == TSBJWECCurve.jwecUnknown)
					throw new EElJWCryptoError(__Global.SInvalidCurve);
				FCurve = curve;
				int size = CoordinateSize();
				FX = LeftPad(ec.QX, size);
				FY = LeftPad(ec.QY, size);
				if (ec.SecretKey && ec.D != null && ec.D.Length > 0)
					FD = LeftPad(ec.D, size);
				FKeyType = TSBJWKeyType.jwkEllipticCurve;
			}
			else if (KeyMaterial is TElSymmetricKeyMaterial)
			{
				FKeyValue = SBUtils.__Global.CloneArray(((TElSymmetricKeyMaterial)KeyMaterial).Key);
				FKeyType = TSBJWKeyType.jwkOctetSequence;
			}
			else if (KeyMaterial is TElHMACKeyMaterial)
			{
				FKeyValue = SBUtils.__Global.CloneArray(((TElHMACKeyMaterial)KeyMaterial).Key);
				FKeyType = TSBJWKeyType.jwkOctetSequence;
			}
			else
				throw new EElJWCryptoError(__Global.SUnsupportedKeyFormat);
		}

		/// <summary>
		/// Puts the key into a key material of its kind; OnlyPublic loads only the public part.
		/// </summary>
		public void SaveToKeyMaterial(TElKeyMaterial KeyMaterial, bool OnlyPublic)
		{
			if (FKeyType == TSBJWKeyType.jwkRSA && KeyMaterial is TElRSAKeyMaterial)
			{
				TElRSAKeyMaterial rsa = (TElRSAKeyMaterial)KeyMaterial;
				byte[] n = Unsigned(FN), e = Unsigned(FE);
				if (!OnlyPublic && HasPrivate())
				{
					System.Security.Cryptography.RSAParameters p = new System.Security.Cryptography.RSAParameters();
					p.Modulus = n;
					p.Exponent = e;
					int half = (n.Length + 1) / 2;
					p.D = LeftPad(FD, n.Length);
					p.P = LeftPad(FP, half);
					p.Q = LeftPad(FQ, half);
					p.DP = LeftPad(FDP, half);
					p.DQ = LeftPad(FDQ, half);
					p.InverseQ = LeftPad(FQI, half);
					byte[] blob;
					using (System.Security.Cryptography.RSA r = System.Security.Cryptography.RSA.Create())
					{
						r.ImportParameters(p);
						blob = r.ExportRSAPrivateKey();
					}
					rsa.LoadSecret(blob, 0, blob.Length);
					Array.Clear(blob, 0, blob.Length);
				}
				else
					rsa.LoadPublic(n, 0, n.Length, e, 0, e.Length);
			}
			else if (FKeyType == TSBJWKeyType.jwkEllipticCurve && KeyMaterial is TElECKeyMaterial)
			{
				TElECKeyMaterial ec = (TElECKeyMaterial)KeyMaterial;
				ec.Curve = ECCurveIDs[(int)FCurve];
				ec.QX = SBUtils.__Global.CloneArray(FX);
				ec.QY = SBUtils.__Global.CloneArray(FY);
				if (!OnlyPublic && HasPrivate())
					ec.D = SBUtils.__Global.CloneArray(FD);
			}
			else if (FKeyType == TSBJWKeyType.jwkOctetSequence && KeyMaterial is TElSymmetricKeyMaterial)
				((TElSymmetricKeyMaterial)KeyMaterial).Key = SBUtils.__Global.CloneArray(FKeyValue);
			else if (FKeyType == TSBJWKeyType.jwkOctetSequence && KeyMaterial is TElHMACKeyMaterial)
				((TElHMACKeyMaterial)KeyMaterial).Key = SBUtils.__Global.CloneArray(FKeyValue);
			else
				throw new EElJWCryptoError(__Global.SInvalidKeyType);
		}

		public string KeyID
		{
			get { return FKeyID; }
			set { FKeyID = value; }
		}

		public TSBJWKeyType KeyType
		{
			get { return FKeyType; }
		}

		public TSBJWKeyUse KeyUse
		{
			get { return FKeyUse; }
			set { FKeyUse = value; }
		}

		public int Bits
		{
			get { return GetBits(); }
		}

		/// <summary>
		/// The bytes of an octet key ("k").
		/// </summary>
		public byte[] KeyValue
		{
			get { return FKeyValue; }
		}

		public string Algorithm
		{
			get { return FAlgorithm; }
			set { FAlgorithm = value; }
		}
	}

	/// <summary>
	/// Number of dot-separated parts of a compact serialization, as IsCompactSerialized counts
	/// them: three for a signed (JWS), five for an encrypted (JWE) value.
	/// </summary>
	internal static class TSBJWSerializationType
	{
		public const int jwstSigned = 3;
		public const int jwstEncrypted = 5;
	}
}
