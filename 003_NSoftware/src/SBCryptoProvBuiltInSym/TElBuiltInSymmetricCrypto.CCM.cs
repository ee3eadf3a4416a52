using System;

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// CCM (NIST SP 800-38C / RFC 3610) over any 16-byte block cipher of the built-in engine.
	/// The nonce (7 to 13 bytes), the tag size (4 to 16, even) and the sizes of the associated data
	/// and of the payload must be known when the operation starts (context properties). The
	/// updates are associated data until AssociatedData is set to false, then payload; the
	/// CBC-MAC runs over the plaintext, CTR mode encrypts it. Encryption writes the tag in the final
	/// call; decryption holds the last TagSize input bytes back as the tag and checks it there.
	/// </summary>
	public partial class TElBuiltInSymmetricCrypto
	{
		protected internal long FAssociatedDataSize;
		protected internal long FPayloadSize;
		protected internal byte[] FCcmMac;
		protected internal byte[] FCcmA0;

		protected internal bool IsCcm()
		{
			return !GetIsStreamCipher() && EffectiveMode() == TSBBuiltInSymmetricCryptoMode.cmCCM;
		}

		void CcmMacAbsorb(byte[] Data, int Index, int Size)
		{
			while (Size > 0)
			{
				int take = Math.Min(16 - FGcmPartSize, Size);
				Array.Copy(Data, Index, FGcmPart, FGcmPartSize, take);
				FGcmPartSize += take;
				Index += take;
				Size -= take;
				if (FGcmPartSize == 16)
					CcmMacFlush();
			}
		}

		/// <summary>
		/// X = E(X xor B) over the (zero-padded) pending block.
		/// </summary>
		void CcmMacFlush()
		{
			if (FGcmPartSize == 0)
				return;
			for (int i = FGcmPartSize; i < 16; i++) FGcmPart[i] = 0;
			for (int i = 0; i < 16; i++) FCcmMac[i] ^= FGcmPart[i];
			ProcessBlock(FCcmMac, 0, true);
			FGcmPartSize = 0;
		}

		protected internal void CcmStart(TSBBuiltInSymmetricCryptoOperation Op)
		{
			if (FBlockSize != 16)
				throw new EElSymmetricCryptoError(88071, "Invalid block size");
			byte[] n = FNonce;
			int nl = n == null ? 0 : n.Length;
			if (nl < 7 || nl > 13 || FTagSize < 4 || FTagSize > 16 || (FTagSize & 1) != 0 || FAssociatedDataSize < 0 || FPayloadSize < 0)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			int q = 15 - nl;
			if (q < 8 && (FPayloadSize >> (8 * q)) != 0)
				throw new EElSymmetricCryptoError(88072, "Invalid input size");
			ExpandKeyForEncryption();
			// B0 = flags || N || Q, then the encoded associated data length.
			byte[] b0 = new byte[16];
			b0[0] = (byte)((FAssociatedDataSize > 0 ? 64 : 0) | (((FTagSize - 2) / 2) << 3) | (q - 1));
			Array.Copy(n, 0, b0, 1, nl);
			long len = FPayloadSize;
			for (int i = 15; i > nl; i--) { b0[i] = (byte)len; len >>= 8; }
			FCcmMac = b0;
			ProcessBlock(FCcmMac, 0, true);
			FGcmPart = new byte[16];
			FGcmPartSize = 0;
			if (FAssociatedDataSize > 0)
			{
				byte[] alen;
				long a = FAssociatedDataSize;
				if (a < 0xFF00)
					alen = new byte[] { (byte)(a >> 8), (byte)a };
				else if (a <= 0xFFFFFFFFL)
					alen = new byte[] { 0xFF, 0xFE, (byte)(a >> 24), (byte)(a >> 16), (byte)(a >> 8), (byte)a };
				else
				{
					alen = new byte[10];
					alen[0] = 0xFF; alen[1] = 0xFF;
					for (int i = 9; i >= 2; i--) { alen[i] = (byte)a; a >>= 8; }
				}
				CcmMacAbsorb(alen, 0, alen.Length);
			}
			// Counter blocks A_i = (q - 1) || N || i; A_0 masks the tag, payload starts at A_1.
			FCcmA0 = new byte[16];
			FCcmA0[0] = (byte)(q - 1);
			Array.Copy(n, 0, FCcmA0, 1, nl);
			FVector = (byte[])FCcmA0.Clone();
			FVector[15] = 1;
			FKeyStream = new byte[16];
			FKeyStreamPos = 16;
			FGcmASize = FGcmCSize = 0;
			FGcmHeld = new byte[FTagSize];
			FGcmHeldSize = 0;
			FAssociatedData = true;
			FTail = new byte[16];
			FTailSize = 0;
			FOperation = Op;
		}

		void CcmCtr(byte[] Input, int Index, byte[] Output, int OutIndex, int Size)
		{
			for (int i = 0; i < Size; i++)
			{
				if (FKeyStreamPos >= 16)
				{
					Array.Copy(FVector, FKeyStream, 16);
					ProcessBlock(FKeyStream, 0, true);
					for (int k = 15; k > 0; k--)
					{
						FVector[k]++;
						if (FVector[k] != 0) break;
					}
					FKeyStreamPos = 0;
				}
				Output[OutIndex + i] = (byte)(Input[Index + i] ^ FKeyStream[FKeyStreamPos++]);
			}
		}

		void CcmEndAssociatedData()
		{
			if (FAssociatedData)
			{
				if (FGcmASize != FAssociatedDataSize)
					throw new EElSymmetricCryptoError(88072, "Invalid input size");
				CcmMacFlush();
				FAssociatedData = false;
			}
		}

		protected internal void CcmUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize, bool Encrypt)
		{
			if (FAssociatedData)
			{
				if (FGcmASize + InSize > FAssociatedDataSize)
					throw new EElSymmetricCryptoError(88072, "Invalid input size");
				CcmMacAbsorb(InBuffer, InIndex, InSize);
				FGcmASize += InSize;
				OutSize = 0;
				return;
			}
			int needed = Encrypt ? InSize : Math.Max(0, FGcmHeldSize + InSize - FTagSize);
			if (needed > 0 && (OutBuffer == null || OutSize == 0))
			{
				OutSize = needed;
				return;
			}
			if (needed > 0 && (OutSize < needed || OutBuffer.Length < OutIndex + needed))
				throw new EElSymmetricCryptoError(88080, "Buffer too small");
			if (FGcmCSize + needed > FPayloadSize)
				throw new EElSymmetricCryptoError(88072, "Invalid input size");
			if (Encrypt)
			{
				CcmMacAbsorb(InBuffer, InIndex, InSize);
				CcmCtr(InBuffer, InIndex, OutBuffer, OutIndex, InSize);
				FGcmCSize += InSize;
				OutSize = InSize;
				return;
			}
			byte[] all = new byte[FGcmHeldSize + InSize];
			Array.Copy(FGcmHeld, 0, all, 0, FGcmHeldSize);
			Array.Copy(InBuffer, InIndex, all, FGcmHeldSize, InSize);
			int cipher = all.Length - Math.Min(all.Length, FTagSize);
			if (cipher > 0)
			{
				CcmCtr(all, 0, OutBuffer, OutIndex, cipher);
				CcmMacAbsorb(OutBuffer, OutIndex, cipher);
				FGcmCSize += cipher;
			}
			FGcmHeldSize = all.Length - cipher;
			Array.Copy(all, cipher, FGcmHeld, 0, FGcmHeldSize);
			OutSize = cipher;
		}

		byte[] CcmTag()
		{
			CcmEndAssociatedData();
			if (FGcmCSize != FPayloadSize)
				throw new EElSymmetricCryptoError(88072, "Invalid input size");
			CcmMacFlush();
			byte[] s0 = (byte[])FCcmA0.Clone();
			ProcessBlock(s0, 0, true);
			byte[] tag = new byte[FTagSize];
			for (int i = 0; i < FTagSize; i++) tag[i] = (byte)(FCcmMac[i] ^ s0[i]);
			return tag;
		}

		protected internal void CcmFinal(ref byte[] OutBuffer, int OutIndex, ref int OutSize, bool Encrypt)
		{
			if (Encrypt)
			{
				if (OutBuffer == null || OutSize == 0)
				{
					OutSize = FTagSize;
					return;
				}
				if (OutSize < FTagSize || OutBuffer.Length < OutIndex + FTagSize)
					throw new EElSymmetricCryptoError(88080, "Buffer too small");
				byte[] tag = CcmTag();
				Array.Copy(tag, 0, OutBuffer, OutIndex, FTagSize);
				OutSize = FTagSize;
			}
			else
			{
				if (FGcmHeldSize != FTagSize)
					throw new EElSymmetricCryptoError(88072, "Invalid input size");
				byte[] tag = CcmTag();
				int diff = 0;
				for (int i = 0; i < FTagSize; i++) diff |= tag[i] ^ FGcmHeld[i];
				if (diff != 0)
				{
					FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
					throw new EElSymmetricCryptoError(88078, "Authentication tag mismatch");
				}
				OutSize = 0;
			}
			FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
		}

		public long AssociatedDataSize
		{
			get { return FAssociatedDataSize; }
			set { FAssociatedDataSize = value; }
		}

		public long PayloadSize
		{
			get { return FPayloadSize; }
			set { FPayloadSize = value; }
		}
	}
}
