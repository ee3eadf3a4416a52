using System;
using SBUtils;
using SBSymmetricCrypto;
using SBHashFunction;

namespace SBSSLCommon
{
	/// <summary>
	/// TLS 1.0-1.2 record protection the client and server engines share (written with the
	/// server): record MAC, AEAD nonce/seal/open and the release of a record cipher.
	/// </summary>
	public partial class TElSSLClass
	{
		/// <summary>
		/// HMAC(MAC_write_key, seq_num | type | version | length | fragment) (RFC 5246 6.2.3.1).
		/// </summary>
		protected internal static byte[] TLS1RecordMAC(byte[] MACKey, TSBDigestAlgorithm Digest, byte[] SeqBytes, byte ContentType,
			byte Major, byte Minor, byte[] Buffer, int StartIndex, int Len)
		{
			int MacAlg = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(Digest));
			TElHMACKeyMaterial Km = new TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			TElHashFunction Func = null;
			try
			{
				Km.Key = MACKey;
				Func = new TElHashFunction(MacAlg, Km);
				Func.Update(SeqBytes, 0, 8);
				Func.Update(new byte[] { ContentType, Major, Minor, (byte)(Len >> 8), (byte)Len }, 0, 5);
				Func.Update(Buffer, StartIndex, Len);
				return Func.Finish();
			}
			finally
			{
				object o = Func; SBUtils.__Global.FreeAndNil(ref o);
				o = Km; SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>The 12-byte AEAD nonce of a TLS 1.2 record and how many explicit nonce bytes precede the ciphertext.</summary>
		protected internal static byte[] TLS1AEADNonce(TSBEncryptAlgorithm Alg, byte[] WriteIV, byte[] SeqBytes, out int ExplicitLen)
		{
			byte[] Nonce = new byte[12];
			if (Alg == TSBEncryptAlgorithm.eaChaCha20Poly1305)
			{
				SBUtils.__Global.SBMove(WriteIV, 0, Nonce, 0, 12);
				for (int j = 0; j < 8; j++)
					Nonce[4 + j] ^= SeqBytes[j];
				ExplicitLen = 0;
			}
			else
			{
				SBUtils.__Global.SBMove(WriteIV, 0, Nonce, 0, 4);
				SBUtils.__Global.SBMove(SeqBytes, 0, Nonce, 4, 8);
				ExplicitLen = 8;
			}
			return Nonce;
		}

		protected internal static int TLS1AEADTagSize(TSBEncryptAlgorithm Alg)
		{
			return (Alg == TSBEncryptAlgorithm.eaAES128CCM8) ? 8 : 16;
		}

		/// <summary>AEAD encryption: ciphertext followed by the tag.</summary>
		protected internal static byte[] TLS1AEADSeal(TElSymmetricCrypto Enc, TSBEncryptAlgorithm Alg, byte[] Nonce, byte[] Aad, byte[] Buffer, int StartIndex, int Len)
		{
			Enc.TagSize = TLS1AEADTagSize(Alg);
			Enc.Nonce = Nonce;
			if (Enc.Mode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
			{
				TElAEADChaCha20Poly1305SymmetricCrypto Cc = (TElAEADChaCha20Poly1305SymmetricCrypto)Enc;
				Cc.AAD = Aad;
				Cc.Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
				byte[] Out = new byte[Len + 16];
				int OutLen = Len;
				Enc.EncryptUpdate(Buffer ?? new byte[0], StartIndex, Len, ref Out, 0, ref OutLen);
				SBUtils.__Global.SBMove(Cc.Tag, 0, Out, OutLen, 16);
				SBUtils.__Global.SetLength(ref Out, OutLen + 16);
				return Out;
			}
			byte[] Res = null;
			int ResLen = 0;
			Enc.EncryptAEAD(Aad, 0, Aad.Length, Buffer, StartIndex, Len, ref Res, 0, ref ResLen);
			Res = new byte[ResLen];
			Enc.EncryptAEAD(Aad, 0, Aad.Length, Buffer, StartIndex, Len, ref Res, 0, ref ResLen);
			SBUtils.__Global.SetLength(ref Res, ResLen);
			return Res;
		}

		/// <summary>AEAD decryption; null when the tag does not verify.</summary>
		protected internal static byte[] TLS1AEADOpen(TElSymmetricCrypto Dec, TSBEncryptAlgorithm Alg, byte[] Nonce, byte[] Aad, byte[] Buffer, int StartIndex, int Len)
		{
			int Tag = TLS1AEADTagSize(Alg);
			if (Len < Tag)
				return null;
			Dec.TagSize = Tag;
			Dec.Nonce = Nonce;
			try
			{
				if (Dec.Mode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				{
					TElAEADChaCha20Poly1305SymmetricCrypto Cc = (TElAEADChaCha20Poly1305SymmetricCrypto)Dec;
					Cc.AAD = Aad;
					Cc.Tag = SBUtils.__Global.CloneArray(Buffer, StartIndex + Len - Tag, Tag);
					Cc.Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
					byte[] Out = new byte[Len];
					int OutLen = Len - Tag;
					Dec.DecryptUpdate(Buffer, StartIndex, Len - Tag, ref Out, 0, ref OutLen);
					if (OutLen < 0)
						return null;
					SBUtils.__Global.SetLength(ref Out, OutLen);
					return Out;
				}
				byte[] Res = null;
				int ResLen = 0;
				Dec.DecryptAEAD(Aad, 0, Aad.Length, Buffer, StartIndex, Len, ref Res, 0, ref ResLen);
				Res = new byte[Math.Max(ResLen, 1)];
				Dec.DecryptAEAD(Aad, 0, Aad.Length, Buffer, StartIndex, Len, ref Res, 0, ref ResLen);
				if (ResLen < 0)
					return null;
				SBUtils.__Global.SetLength(ref Res, ResLen);
				return Res;
			}
			catch (SBBaseClasses.ESecureBlackboxError)
			{
				return null;
			}
		}

		protected internal static bool TLS1IsAEADCipher(TSBEncryptAlgorithm Alg)
		{
			return Alg == TSBEncryptAlgorithm.eaAES128GCM || Alg == TSBEncryptAlgorithm.eaAES256GCM
				|| Alg == TSBEncryptAlgorithm.eaCamellia128GCM || Alg == TSBEncryptAlgorithm.eaCamellia256GCM
				|| Alg == TSBEncryptAlgorithm.eaAES128CCM || Alg == TSBEncryptAlgorithm.eaAES128CCM8
				|| Alg == TSBEncryptAlgorithm.eaChaCha20Poly1305;
		}

		protected internal static void FreeRecordCrypto(ref TElSymmetricCrypto Crypto, ref TElSymmetricKeyMaterial Key)
		{
			object o = Crypto;
			SBUtils.__Global.FreeAndNil(ref o);
			Crypto = null;
			o = Key;
			SBUtils.__Global.FreeAndNil(ref o);
			Key = null;
		}

		/// <summary>
		/// The plaintext of a MAC-then-encrypt record (RFC 5246 6.2.3.1-2): a random explicit IV of
		/// IVLen bytes (TLS 1.1+ block ciphers), the data, the MAC and, for block ciphers, padding
		/// whose every byte holds its length so the whole fills full blocks.
		/// </summary>
		protected internal static byte[] TLS1MACThenPad(byte[] Buffer, int StartIndex, int Len, byte[] Mac, int BlockSize, int IVLen)
		{
			int MacLen = (Mac != null) ? Mac.Length : 0;
			int PadLen = (BlockSize > 0) ? BlockSize - ((Len + MacLen + 1) % BlockSize) : -1;
			byte[] Plain = new byte[IVLen + Len + MacLen + PadLen + 1];
			if (IVLen > 0)
				SBRandom.__Global.SBRndGenerate(Plain, 0, IVLen);
			SBUtils.__Global.SBMove(Buffer, StartIndex, Plain, IVLen, Len);
			SBUtils.__Global.SBMove(Mac, 0, Plain, IVLen + Len, MacLen);
			for (int j = IVLen + Len + MacLen; j < Plain.Length; j++)
				Plain[j] = (byte)PadLen;
			return Plain;
		}
	}
}
