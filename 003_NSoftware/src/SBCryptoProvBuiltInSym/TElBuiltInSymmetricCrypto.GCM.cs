using System;

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// GCM (NIST SP 800-38D) over any 16-byte block cipher of the built-in engine. After
	/// InitializeEncryption/Decryption the updates are associated data until AssociatedData is set
	/// to false (the AEAD calls of TElSymmetricCrypto do so through the context property); then
	/// they are payload. Encryption writes the tag (TagSize bytes, default 16) in the final call;
	/// decryption holds the last TagSize input bytes back as the tag and checks it in the final call.
	/// </summary>
	public partial class TElBuiltInSymmetricCrypto
	{
		protected internal bool FAssociatedData;
		protected internal int FTagSize = 16;
		protected internal ulong FGcmHHi, FGcmHLo;
		protected internal ulong FGcmXHi, FGcmXLo;
		protected internal byte[] FGcmJ0;
		protected internal byte[] FGcmPart;
		protected internal int FGcmPartSize;
		protected internal long FGcmASize, FGcmCSize;
		protected internal byte[] FGcmHeld;
		protected internal int FGcmHeldSize;

		protected internal bool IsGcm()
		{
			return !GetIsStreamCipher() && EffectiveMode() == TSBBuiltInSymmetricCryptoMode.cmGCM;
		}

		static ulong ReadBE(byte[] B, int I)
		{
			ulong r = 0;
			for (int k = 0; k < 8; k++) r = (r << 8) | B[I + k];
			return r;
		}

		static void WriteBE(ulong V, byte[] B, int I)
		{
			for (int k = 7; k >= 0; k--) { B[I + k] = (byte)V; V >>= 8; }
		}

		/// <summary>
		/// X = (X xor Block) * H in GF(2^128) with the GCM bit order (right shift, R = 0xE1 || 0^120).
		/// </summary>
		void GhashBlock(byte[] Block, int Index)
		{
			ulong xh = FGcmXHi ^ ReadBE(Block, Index), xl = FGcmXLo ^ ReadBE(Block, Index + 8);
			ulong zh = 0, zl = 0, vh = FGcmHHi, vl = FGcmHLo;
			for (int i = 0; i < 128; i++)
			{
				ulong bit = i < 64 ? (xh >> (63 - i)) & 1 : (xl >> (127 - i)) & 1;
				if (bit != 0) { zh ^= vh; zl ^= vl; }
				bool lsb = (vl & 1) != 0;
				vl = (vl >> 1) | (vh << 63);
				vh >>= 1;
				if (lsb) vh ^= 0xE100000000000000UL;
			}
			FGcmXHi = zh;
			FGcmXLo = zl;
		}

		void GhashFlushPart()
		{
			if (FGcmPartSize > 0)
			{
				for (int i = FGcmPartSize; i < 16; i++) FGcmPart[i] = 0;
				GhashBlock(FGcmPart, 0);
				FGcmPartSize = 0;
			}
		}

		void GhashAbsorb(byte[] Data, int Index, int Size)
		{
			while (Size > 0)
			{
				int take = Math.Min(16 - FGcmPartSize, Size);
				Array.Copy(Data, Index, FGcmPart, FGcmPartSize, take);
				FGcmPartSize += take;
				Index += take;
				Size -= take;
				if (FGcmPartSize == 16)
				{
					GhashBlock(FGcmPart, 0);
					FGcmPartSize = 0;
				}
			}
		}

		static void Inc32(byte[] Counter)
		{
			for (int k = 15; k >= 12; k--)
			{
				Counter[k]++;
				if (Counter[k] != 0) break;
			}
		}

		protected internal void GcmStart(TSBBuiltInSymmetricCryptoOperation Op)
		{
			if (FBlockSize != 16)
				throw new EElSymmetricCryptoError(88071, "Invalid block size");
			if (FTagSize < 4 || FTagSize > 16)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			ExpandKeyForEncryption();
			byte[] h = new byte[16];
			ProcessBlock(h, 0, true);
			FGcmHHi = ReadBE(h, 0);
			FGcmHLo = ReadBE(h, 8);
			FGcmPart = new byte[16];
			FGcmPartSize = 0;
			FKeyStream = new byte[16];
			FKeyStreamPos = 16;
			FGcmASize = FGcmCSize = 0;
			FGcmHeld = new byte[FTagSize];
			FGcmHeldSize = 0;
			FAssociatedData = true;
			FTail = new byte[16];
			FTailSize = 0;
			FOperation = Op;
			// The nonce may come later (set per record, before the first data, as the TLS callers do).
			FGcmJ0 = null;
			GcmApplyNonce();
		}

		/// <summary>
		/// J0 and the first counter from the current nonce; only before any data went in.
		/// </summary>
		protected internal void GcmApplyNonce()
		{
			byte[] iv = FNonce;
			if (iv == null || iv.Length == 0 || FOperation == TSBBuiltInSymmetricCryptoOperation.coNone || !IsGcm())
				return;
			if (FGcmASize != 0 || FGcmCSize != 0 || FGcmPartSize != 0 || FGcmHeldSize != 0 || !FAssociatedData)
				return;
			FGcmXHi = FGcmXLo = 0;
			FGcmJ0 = new byte[16];
			if (iv.Length == 12)
			{
				Array.Copy(iv, FGcmJ0, 12);
				FGcmJ0[15] = 1;
			}
			else
			{
				// J0 = GHASH(IV || 0-pad || [0]64 || [len(IV) bits]64)
				GhashAbsorb(iv, 0, iv.Length);
				GhashFlushPart();
				byte[] len = new byte[16];
				WriteBE((ulong)iv.Length * 8, len, 8);
				GhashBlock(len, 0);
				WriteBE(FGcmXHi, FGcmJ0, 0);
				WriteBE(FGcmXLo, FGcmJ0, 8);
				FGcmXHi = FGcmXLo = 0;
			}
			FVector = (byte[])FGcmJ0.Clone();
			Inc32(FVector);
			FKeyStreamPos = 16;
		}

		void GcmCheckNonce()
		{
			if (FGcmJ0 == null)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}

		void GcmCtr(byte[] Input, int Index, byte[] Output, int OutIndex, int Size)
		{
			for (int i = 0; i < Size; i++)
			{
				if (FKeyStreamPos >= 16)
				{
					Array.Copy(FVector, FKeyStream, 16);
					ProcessBlock(FKeyStream, 0, true);
					Inc32(FVector);
					FKeyStreamPos = 0;
				}
				Output[OutIndex + i] = (byte)(Input[Index + i] ^ FKeyStream[FKeyStreamPos++]);
			}
		}

		void GcmEndAssociatedData()
		{
			if (FAssociatedData)
			{
				GhashFlushPart();
				FAssociatedData = false;
			}
		}

		protected internal void GcmUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize, bool Encrypt)
		{
			GcmCheckNonce();
			if (FAssociatedData)
			{
				GhashAbsorb(InBuffer, InIndex, InSize);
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
			if (Encrypt)
			{
				GcmCtr(InBuffer, InIndex, OutBuffer, OutIndex, InSize);
				GhashAbsorb(OutBuffer, OutIndex, InSize);
				FGcmCSize += InSize;
				OutSize = InSize;
				return;
			}
			// The held bytes and the input together; all but the last TagSize of them are ciphertext.
			byte[] all = new byte[FGcmHeldSize + InSize];
			Array.Copy(FGcmHeld, 0, all, 0, FGcmHeldSize);
			Array.Copy(InBuffer, InIndex, all, FGcmHeldSize, InSize);
			int cipher = all.Length - Math.Min(all.Length, FTagSize);
			if (cipher > 0)
			{
				GhashAbsorb(all, 0, cipher);
				GcmCtr(all, 0, OutBuffer, OutIndex, cipher);
				FGcmCSize += cipher;
			}
			FGcmHeldSize = all.Length - cipher;
			Array.Copy(all, cipher, FGcmHeld, 0, FGcmHeldSize);
			OutSize = cipher;
		}

		byte[] GcmTag()
		{
			GcmEndAssociatedData();
			GhashFlushPart();
			byte[] len = new byte[16];
			WriteBE((ulong)FGcmASize * 8, len, 0);
			WriteBE((ulong)FGcmCSize * 8, len, 8);
			GhashBlock(len, 0);
			byte[] tag = (byte[])FGcmJ0.Clone();
			ProcessBlock(tag, 0, true);
			byte[] s = new byte[16];
			WriteBE(FGcmXHi, s, 0);
			WriteBE(FGcmXLo, s, 8);
			for (int i = 0; i < 16; i++) tag[i] ^= s[i];
			return tag;
		}

		protected internal void GcmFinal(ref byte[] OutBuffer, int OutIndex, ref int OutSize, bool Encrypt)
		{
			GcmCheckNonce();
			if (Encrypt)
			{
				if (OutBuffer == null || OutSize == 0)
				{
					OutSize = FTagSize;
					return;
				}
				if (OutSize < FTagSize || OutBuffer.Length < OutIndex + FTagSize)
					throw new EElSymmetricCryptoError(88080, "Buffer too small");
				byte[] tag = GcmTag();
				Array.Copy(tag, 0, OutBuffer, OutIndex, FTagSize);
				OutSize = FTagSize;
			}
			else
			{
				if (FGcmHeldSize != FTagSize)
					throw new EElSymmetricCryptoError(88072, "Invalid input size");
				byte[] tag = GcmTag();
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

		/// <summary>
		/// True while updates are GCM/CCM associated data; setting false starts the payload.
		/// </summary>
		public bool AssociatedData
		{
			get { return FAssociatedData; }
			set
			{
				if (value)
					FAssociatedData = true;
				else if (FOperation != TSBBuiltInSymmetricCryptoOperation.coNone && IsGcm())
					GcmEndAssociatedData();
				else if (FOperation != TSBBuiltInSymmetricCryptoOperation.coNone && IsCcm())
					CcmEndAssociatedData();
				else
					FAssociatedData = false;
			}
		}

		public int TagSize
		{
			get { return FTagSize; }
			set { FTagSize = value; }
		}
	}
}
