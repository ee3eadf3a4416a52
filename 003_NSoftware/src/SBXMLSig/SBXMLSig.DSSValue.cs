using System;
using SBPublicKeyCrypto;

namespace SBXMLSig
{
	/// <summary>
	/// XML signatures carry DSA and ECDSA values as r and s joined, each of the same fixed length
	/// (20 bytes for DSA with SHA-1, the subgroup or curve size otherwise); the public key engines
	/// work with the DER-encoded pair. These convert between the two forms.
	/// </summary>
	internal static class TXMLSigDSSValue
	{
		internal static byte[] ToXML(byte[] Der, int PartSize)
		{
			byte[] R = null, S = null;
			int RSize = 0, SSize = 0;
			if (Der == null || Der.Length == 0 || Der[0] != 0x30)
				return Der;
			SBDSA.__Global.DecodeSignature(Der, ref R, ref RSize, ref S, ref SSize);
			R = new byte[RSize];
			S = new byte[SSize];
			if (!SBDSA.__Global.DecodeSignature(Der, ref R, ref RSize, ref S, ref SSize))
				return Der;
			R = Trim(R, RSize);
			S = Trim(S, SSize);
			int Len = Math.Max(PartSize, Math.Max(R.Length, S.Length));
			byte[] Result = new byte[Len * 2];
			Array.Copy(R, 0, Result, Len - R.Length, R.Length);
			Array.Copy(S, 0, Result, Len * 2 - S.Length, S.Length);
			return Result;
		}

		internal static byte[] ToDer(byte[] Value)
		{
			if (Value == null || Value.Length == 0 || (Value.Length & 1) != 0)
				return Value;
			int Len = Value.Length / 2;
			byte[] R = new byte[Len];
			byte[] S = new byte[Len];
			Array.Copy(Value, 0, R, 0, Len);
			Array.Copy(Value, Len, S, 0, Len);
			byte[] Blob = null;
			int BlobSize = 0;
			SBDSA.__Global.EncodeSignature(R, S, ref Blob, ref BlobSize);
			Blob = new byte[BlobSize];
			SBDSA.__Global.EncodeSignature(R, S, ref Blob, ref BlobSize);
			if (BlobSize != Blob.Length)
				Array.Resize(ref Blob, BlobSize);
			return Blob;
		}

		private static byte[] Trim(byte[] V, int Size)
		{
			int Start = 0;
			while (Start < Size - 1 && V[Start] == 0)
				Start++;
			byte[] Result = new byte[Size - Start];
			Array.Copy(V, Start, Result, 0, Result.Length);
			return Result;
		}

		internal static int DSAPartSize(short AMethod)
		{
			// dsa-sha1 (0) uses 160-bit values, dsa-sha256 (12) 256-bit ones
			return AMethod == 12 ? 32 : 20;
		}

		internal static int ECPartSize(TElECKeyMaterial KeyMaterial)
		{
			return KeyMaterial == null ? 0 : (KeyMaterial.Bits + 7) / 8;
		}
	}

	public partial class TElXMLSigner
	{
		private byte[] SignDSS(byte[] Buf, TElPublicKeyCrypto Engine, TElPublicKeyMaterial KeyMaterial, short AMethod, int PartSize)
		{
			byte[] Result = new byte[0];
			short DigestMethod = SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(AMethod);
			byte[] CalculatedHash;
			if (FOnRemoteSign != null && FRemoteSigningParams != null && FRemoteSigningParams.ExternalHashCalculation)
				CalculatedHash = Buf;
			else
				CalculatedHash = SBXMLSec.__Global.CalculateDigest(Buf, DigestMethod, FCryptoProviderManager, null);
			if (FOnRemoteSign != null)
			{
				FOnRemoteSign(this, CalculatedHash, ref Result);
				return Result;
			}
			try
			{
				Engine.KeyMaterial = KeyMaterial;
				Engine.InputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
				Engine.OutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
				Engine.InputIsHash = true;
				Engine.HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod);
				int Size = 0;
				Engine.SignDetached(CalculatedHash, 0, CalculatedHash.Length, ref Result, 0, ref Size);
				Result = new byte[Size];
				Engine.SignDetached(CalculatedHash, 0, CalculatedHash.Length, ref Result, 0, ref Size);
				if (Size != Result.Length)
					Array.Resize(ref Result, Size);
			}
			finally
			{
				object Tmp = Engine;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
			return TXMLSigDSSValue.ToXML(Result, PartSize);
		}

		protected byte[] SignDSA(byte[] Buf, TElDSAKeyMaterial KeyMaterial, short AMethod)
		{
			return SignDSS(Buf, new TElDSAPublicKeyCrypto(FCryptoProviderManager, null), KeyMaterial, AMethod, TXMLSigDSSValue.DSAPartSize(AMethod));
		}

		protected byte[] SignECDSA(byte[] Buf, TElECKeyMaterial KeyMaterial, short AMethod)
		{
			return SignDSS(Buf, new TElECDSAPublicKeyCrypto(FCryptoProviderManager, null), KeyMaterial, AMethod, TXMLSigDSSValue.ECPartSize(KeyMaterial));
		}
	}

	public partial class TElXMLVerifier
	{
		private TSBPublicKeyVerificationResult VerifyDSS(byte[] Buf, byte[] Sig, TElPublicKeyCrypto Engine, TElPublicKeyMaterial KeyMaterial, short AMethod)
		{
			short DigestMethod = SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(AMethod);
			byte[] Hash = SBXMLSec.__Global.CalculateDigest(Buf, DigestMethod, FCryptoProviderManager);
			byte[] Der = TXMLSigDSSValue.ToDer(Sig);
			try
			{
				Engine.KeyMaterial = KeyMaterial;
				Engine.InputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
				Engine.OutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
				Engine.InputIsHash = true;
				Engine.HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod);
				return Engine.VerifyDetached(Hash, 0, Hash.Length, Der, 0, Der == null ? 0 : Der.Length);
			}
			finally
			{
				object Tmp = Engine;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		protected TSBPublicKeyVerificationResult VerifyDSA(byte[] Buf, byte[] Sig, TElDSAKeyMaterial KeyMaterial, short AMethod)
		{
			return VerifyDSS(Buf, Sig, new TElDSAPublicKeyCrypto(FCryptoProviderManager, null), KeyMaterial, AMethod);
		}

		protected TSBPublicKeyVerificationResult VerifyECDSA(byte[] Buf, byte[] Sig, TElECKeyMaterial KeyMaterial, short AMethod)
		{
			return VerifyDSS(Buf, Sig, new TElECDSAPublicKeyCrypto(FCryptoProviderManager, null), KeyMaterial, AMethod);
		}
	}
}
