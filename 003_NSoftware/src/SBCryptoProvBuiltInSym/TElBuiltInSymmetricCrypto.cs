using System;
using SBBaseClasses;
using SBCryptoProv;

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// Common ancestor of the built-in ciphers: it keeps the key material, the mode and padding, and
	/// runs the modes of operation (ECB, CBC, CTR, CFB8) over the block functions the subclasses
	/// supply (EncryptBlock8/16, DecryptBlock8/16), or hands data straight to EncryptStreamBlock and
	/// DecryptStreamBlock for stream ciphers. Words of a block are read big-endian.
	/// </summary>
	public partial class TElBuiltInSymmetricCrypto : TSBDisposableBase
	{
		protected internal TElCustomCryptoKey FKeyMaterial;
		protected internal TSBBuiltInSymmetricCryptoMode FMode;
		protected internal TSBBuiltInSymmetricCipherPadding FPadding;
		protected internal TSBBuiltInSymmetricCryptoOperation FOperation;
		protected internal int FKeySize;
		protected internal int FBlockSize;
		protected internal byte[] FOID;
		protected internal byte[] FNonce;
		protected internal byte[] FVector;
		protected internal byte[] FTail;
		protected internal int FTailSize;
		protected internal byte[] FKeyStream;
		protected internal int FKeyStreamPos;

		public TElBuiltInSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base()
		{
			FMode = Mode;
			FPadding = TSBBuiltInSymmetricCipherPadding.cpNone;
			FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
		}

		public TElBuiltInSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(Mode)
		{
		}

		public TElBuiltInSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(Mode)
		{
		}

		public override void Destroy()
		{
			if (FVector != null) Array.Clear(FVector, 0, FVector.Length);
			if (FTail != null) Array.Clear(FTail, 0, FTail.Length);
			if (FKeyStream != null) Array.Clear(FKeyStream, 0, FKeyStream.Length);
			base.Destroy();
		}

		protected internal virtual void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			FKeyMaterial = Material;
			FNonce = Material != null ? Material.IV : null;
		}

		protected internal virtual void EncryptBlock8(ref uint B0, ref uint B1)
		{
			throw new EElSymmetricCryptoError(88066, "Unsupported feature");
		}

		protected internal virtual void DecryptBlock8(ref uint B0, ref uint B1)
		{
			throw new EElSymmetricCryptoError(88066, "Unsupported feature");
		}

		protected internal virtual void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			throw new EElSymmetricCryptoError(88066, "Unsupported feature");
		}

		protected internal virtual void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			throw new EElSymmetricCryptoError(88066, "Unsupported feature");
		}

		protected internal virtual void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			throw new EElSymmetricCryptoError(88066, "Unsupported feature");
		}

		protected internal virtual void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			throw new EElSymmetricCryptoError(88066, "Unsupported feature");
		}

		protected internal virtual void ExpandKeyForEncryption()
		{
		}

		protected internal virtual void ExpandKeyForDecryption()
		{
		}

		protected internal virtual bool GetIsStreamCipher()
		{
			return GetMetaClass().StreamCipher();
		}

		protected internal void UIntsToBlock16(uint B0, uint B1, uint B2, uint B3, byte[] Block)
		{
			PutWord(B0, Block, 0);
			PutWord(B1, Block, 4);
			PutWord(B2, Block, 8);
			PutWord(B3, Block, 12);
		}

		protected internal void BlockToUints16(byte[] Block, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			B0 = GetWord(Block, 0);
			B1 = GetWord(Block, 4);
			B2 = GetWord(Block, 8);
			B3 = GetWord(Block, 12);
		}

		static uint GetWord(byte[] B, int I)
		{
			return ((uint)B[I] << 24) | ((uint)B[I + 1] << 16) | ((uint)B[I + 2] << 8) | B[I + 3];
		}

		static void PutWord(uint W, byte[] B, int I)
		{
			B[I] = (byte)(W >> 24);
			B[I + 1] = (byte)(W >> 16);
			B[I + 2] = (byte)(W >> 8);
			B[I + 3] = (byte)W;
		}

		/// <summary>
		/// Encrypts or decrypts one block of FBlockSize bytes in place, through the 8- or 16-byte
		/// block function of the subclass.
		/// </summary>
		protected internal void ProcessBlock(byte[] Block, int Index, bool Encrypt)
		{
			if (FBlockSize == 8)
			{
				uint b0 = GetWord(Block, Index), b1 = GetWord(Block, Index + 4);
				if (Encrypt) EncryptBlock8(ref b0, ref b1); else DecryptBlock8(ref b0, ref b1);
				PutWord(b0, Block, Index);
				PutWord(b1, Block, Index + 4);
			}
			else if (FBlockSize == 16)
			{
				uint b0 = GetWord(Block, Index), b1 = GetWord(Block, Index + 4), b2 = GetWord(Block, Index + 8), b3 = GetWord(Block, Index + 12);
				if (Encrypt) EncryptBlock16(ref b0, ref b1, ref b2, ref b3); else DecryptBlock16(ref b0, ref b1, ref b2, ref b3);
				PutWord(b0, Block, Index);
				PutWord(b1, Block, Index + 4);
				PutWord(b2, Block, Index + 8);
				PutWord(b3, Block, Index + 12);
			}
			else
				throw new EElSymmetricCryptoError(88071, "Invalid block size");
		}

		protected internal TSBBuiltInSymmetricCryptoMode EffectiveMode()
		{
			return FMode == TSBBuiltInSymmetricCryptoMode.cmDefault ? TSBBuiltInSymmetricCryptoMode.cmCBC : FMode;
		}

		bool IsBlockMode()
		{
			TSBBuiltInSymmetricCryptoMode m = EffectiveMode();
			return !GetIsStreamCipher() && (m == TSBBuiltInSymmetricCryptoMode.cmECB || m == TSBBuiltInSymmetricCryptoMode.cmCBC);
		}

		bool UsesPadding()
		{
			return IsBlockMode() && FPadding != TSBBuiltInSymmetricCipherPadding.cpNone;
		}

		void StartOperation(TSBBuiltInSymmetricCryptoOperation Op)
		{
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			TSBBuiltInSymmetricCryptoMode m = EffectiveMode();
			if (!GetIsStreamCipher() && m == TSBBuiltInSymmetricCryptoMode.cmGCM)
			{
				GcmStart(Op);
				return;
			}
			if (!GetIsStreamCipher() && m == TSBBuiltInSymmetricCryptoMode.cmCCM)
			{
				CcmStart(Op);
				return;
			}
			if (!GetIsStreamCipher())
			{
				if (m == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				if (FBlockSize != 8 && FBlockSize != 16)
					throw new EElSymmetricCryptoError(88071, "Invalid block size");
			}
			// CTR and CFB8 run the forward cipher in both directions.
			if (Op == TSBBuiltInSymmetricCryptoOperation.coDecryption && IsBlockMode())
				ExpandKeyForDecryption();
			else
				ExpandKeyForEncryption();
			FVector = new byte[FBlockSize > 0 ? FBlockSize : 0];
			if (!GetIsStreamCipher() && m != TSBBuiltInSymmetricCryptoMode.cmECB)
			{
				byte[] iv = FKeyMaterial.IV;
				int ivLen = iv != null ? iv.Length : 0;
				if (ivLen != FBlockSize)
					throw new EElSymmetricCryptoError(88070, "Invalid key material");
				Array.Copy(iv, 0, FVector, 0, FBlockSize);
			}
			FTail = new byte[FBlockSize > 0 ? FBlockSize : 1];
			FTailSize = 0;
			FKeyStream = new byte[FBlockSize > 0 ? FBlockSize : 1];
			FKeyStreamPos = FBlockSize;
			FOperation = Op;
		}

		public virtual void InitializeEncryption()
		{
			StartOperation(TSBBuiltInSymmetricCryptoOperation.coEncryption);
		}

		public virtual void InitializeDecryption()
		{
			StartOperation(TSBBuiltInSymmetricCryptoOperation.coDecryption);
		}

		/// <summary>
		/// Upper bound of what an update of Size bytes writes.
		/// </summary>
		protected internal int UpdateOutputSize(int Size, bool Encrypt)
		{
			if (!IsBlockMode())
				return Size;
			int total = FTailSize + Size;
			int full = (total / FBlockSize) * FBlockSize;
			// With padding, decryption keeps the last whole block back for FinalizeDecryption.
			if (!Encrypt && UsesPadding() && full == total && full > 0)
				full -= FBlockSize;
			return full;
		}

		void CheckOutput(ref byte[] OutBuffer, int OutIndex, ref int OutSize, int Needed, out bool Query)
		{
			Query = Needed > 0 && (OutBuffer == null || OutSize == 0);
			if (Query)
			{
				OutSize = Needed;
				return;
			}
			if (OutSize < Needed || OutBuffer.Length < OutIndex + Needed)
				throw new EElSymmetricCryptoError(88080, "Buffer too small");
		}

		void ProcessBlockChained(byte[] Block, bool Encrypt)
		{
			if (EffectiveMode() == TSBBuiltInSymmetricCryptoMode.cmCBC)
			{
				if (Encrypt)
				{
					for (int i = 0; i < FBlockSize; i++) Block[i] ^= FVector[i];
					ProcessBlock(Block, 0, true);
					Array.Copy(Block, 0, FVector, 0, FBlockSize);
				}
				else
				{
					byte[] c = (byte[])Block.Clone();
					ProcessBlock(Block, 0, false);
					for (int i = 0; i < FBlockSize; i++) Block[i] ^= FVector[i];
					Array.Copy(c, 0, FVector, 0, FBlockSize);
				}
			}
			else
				ProcessBlock(Block, 0, Encrypt);
		}

		void StreamModeProcess(byte[] Buffer, int Index, int Size, byte[] OutBuffer, int OutIndex, bool Encrypt)
		{
			TSBBuiltInSymmetricCryptoMode m = EffectiveMode();
			if (m == TSBBuiltInSymmetricCryptoMode.cmCFB8)
			{
				byte[] reg = new byte[FBlockSize];
				for (int i = 0; i < Size; i++)
				{
					Array.Copy(FVector, reg, FBlockSize);
					ProcessBlock(reg, 0, true);
					byte inb = Buffer[Index + i];
					byte outb = (byte)(inb ^ reg[0]);
					OutBuffer[OutIndex + i] = outb;
					Array.Copy(FVector, 1, FVector, 0, FBlockSize - 1);
					FVector[FBlockSize - 1] = Encrypt ? outb : inb;
				}
			}
			else if (m == TSBBuiltInSymmetricCryptoMode.cmCTR)
			{
				for (int i = 0; i < Size; i++)
				{
					if (FKeyStreamPos >= FBlockSize)
					{
						Array.Copy(FVector, FKeyStream, FBlockSize);
						ProcessBlock(FKeyStream, 0, true);
						for (int k = FBlockSize - 1; k >= 0; k--)
						{
							FVector[k]++;
							if (FVector[k] != 0) break;
						}
						FKeyStreamPos = 0;
					}
					OutBuffer[OutIndex + i] = (byte)(Buffer[Index + i] ^ FKeyStream[FKeyStreamPos++]);
				}
			}
			else
				throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
		}

		void InternalUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize, bool Encrypt)
		{
			TSBBuiltInSymmetricCryptoOperation op = Encrypt ? TSBBuiltInSymmetricCryptoOperation.coEncryption : TSBBuiltInSymmetricCryptoOperation.coDecryption;
			if (FOperation != op)
				throw new EElSymmetricCryptoError(88075, "Cipher not initialized");
			if (IsGcm())
			{
				GcmUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, Encrypt);
				return;
			}
			if (IsCcm())
			{
				CcmUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, Encrypt);
				return;
			}
			int needed = UpdateOutputSize(InSize, Encrypt);
			bool query;
			CheckOutput(ref OutBuffer, OutIndex, ref OutSize, needed, out query);
			if (query)
				return;
			if (GetIsStreamCipher())
			{
				if (InSize > 0)
				{
					if (Encrypt) EncryptStreamBlock(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
					else DecryptStreamBlock(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
				}
				OutSize = InSize;
				return;
			}
			if (!IsBlockMode())
			{
				StreamModeProcess(InBuffer, InIndex, InSize, OutBuffer, OutIndex, Encrypt);
				OutSize = InSize;
				return;
			}
			int written = 0;
			int pos = InIndex;
			int left = InSize;
			byte[] block = new byte[FBlockSize];
			while (written < needed)
			{
				int take = FBlockSize - FTailSize;
				if (take > left) take = left;
				Array.Copy(InBuffer, pos, FTail, FTailSize, take);
				FTailSize += take;
				pos += take;
				left -= take;
				if (FTailSize < FBlockSize)
					break;
				Array.Copy(FTail, block, FBlockSize);
				ProcessBlockChained(block, Encrypt);
				Array.Copy(block, 0, OutBuffer, OutIndex + written, FBlockSize);
				written += FBlockSize;
				FTailSize = 0;
			}
			if (left > 0)
			{
				Array.Copy(InBuffer, pos, FTail, FTailSize, left);
				FTailSize += left;
			}
			OutSize = written;
		}

		public virtual void EncryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			InternalUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, true);
		}

		public virtual void DecryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			InternalUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, false);
		}

		public virtual void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (FOperation != TSBBuiltInSymmetricCryptoOperation.coEncryption)
				throw new EElSymmetricCryptoError(88075, "Cipher not initialized");
			if (IsGcm())
			{
				GcmFinal(ref OutBuffer, OutIndex, ref OutSize, true);
				return;
			}
			if (IsCcm())
			{
				CcmFinal(ref OutBuffer, OutIndex, ref OutSize, true);
				return;
			}
			int needed = 0;
			if (IsBlockMode())
			{
				if (UsesPadding())
					needed = FBlockSize;
				else if (FTailSize != 0)
					throw new EElSymmetricCryptoError(88072, "Invalid input size");
			}
			bool query;
			CheckOutput(ref OutBuffer, OutIndex, ref OutSize, needed, out query);
			if (query)
				return;
			if (needed > 0)
			{
				byte[] block = new byte[FBlockSize];
				Array.Copy(FTail, block, FTailSize);
				int pad = FBlockSize - FTailSize;
				for (int i = FTailSize; i < FBlockSize; i++)
					block[i] = FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5 ? (byte)pad : (byte)0;
				block[FBlockSize - 1] = (byte)pad;
				ProcessBlockChained(block, true);
				Array.Copy(block, 0, OutBuffer, OutIndex, FBlockSize);
			}
			OutSize = needed;
			FTailSize = 0;
			FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
		}

		public virtual void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (FOperation != TSBBuiltInSymmetricCryptoOperation.coDecryption)
				throw new EElSymmetricCryptoError(88075, "Cipher not initialized");
			if (IsGcm())
			{
				GcmFinal(ref OutBuffer, OutIndex, ref OutSize, false);
				return;
			}
			if (IsCcm())
			{
				CcmFinal(ref OutBuffer, OutIndex, ref OutSize, false);
				return;
			}
			if (!UsesPadding())
			{
				if (IsBlockMode() && FTailSize != 0)
					throw new EElSymmetricCryptoError(88072, "Invalid input size");
				if (OutBuffer != null || OutSize != 0)
					OutSize = 0;
				FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
				return;
			}
			if (FTailSize != FBlockSize)
				throw new EElSymmetricCryptoError(88072, "Invalid input size");
			bool query;
			CheckOutput(ref OutBuffer, OutIndex, ref OutSize, FBlockSize, out query);
			if (query)
				return;
			byte[] block = new byte[FBlockSize];
			Array.Copy(FTail, block, FBlockSize);
			ProcessBlockChained(block, false);
			int pad = block[FBlockSize - 1];
			if (pad < 1 || pad > FBlockSize)
				throw new EElSymmetricCryptoError(88077, "Invalid padding");
			if (FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5)
			{
				for (int i = FBlockSize - pad; i < FBlockSize; i++)
					if (block[i] != pad)
						throw new EElSymmetricCryptoError(88077, "Invalid padding");
			}
			Array.Copy(block, 0, OutBuffer, OutIndex, FBlockSize - pad);
			OutSize = FBlockSize - pad;
			FTailSize = 0;
			FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
		}

		/// <summary>
		/// One-shot encryption. A null OutBuffer or an OutSize of 0 asks for the size only.
		/// </summary>
		public virtual void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int estimate = InSize + (FBlockSize > 0 ? FBlockSize : 0);
			if (OutBuffer == null || OutSize == 0)
			{
				OutSize = estimate;
				return;
			}
			InitializeEncryption();
			int sz1 = OutSize;
			EncryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref sz1);
			byte[] tmp = new byte[FBlockSize > 0 ? FBlockSize : 1];
			int tsz = tmp.Length;
			FinalizeEncryption(ref tmp, 0, ref tsz);
			if (sz1 + tsz > OutSize)
				throw new EElSymmetricCryptoError(88080, "Buffer too small");
			if (tsz > 0)
				Array.Copy(tmp, 0, OutBuffer, OutIndex + sz1, tsz);
			OutSize = sz1 + tsz;
		}

		public virtual void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (OutBuffer == null || OutSize == 0)
			{
				OutSize = InSize;
				return;
			}
			InitializeDecryption();
			int sz1 = OutSize;
			DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref sz1);
			byte[] tmp = new byte[FBlockSize > 0 ? FBlockSize : 1];
			int tsz = tmp.Length;
			FinalizeDecryption(ref tmp, 0, ref tsz);
			if (sz1 + tsz > OutSize)
				throw new EElSymmetricCryptoError(88080, "Buffer too small");
			if (tsz > 0)
				Array.Copy(tmp, 0, OutBuffer, OutIndex + sz1, tsz);
			OutSize = sz1 + tsz;
		}

		public virtual void Reset()
		{
			FTailSize = 0;
			FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
		}

		public TElCustomCryptoKey KeyMaterial
		{
			get { return FKeyMaterial; }
			set { SetKeyMaterial(value); }
		}

		public TSBBuiltInSymmetricCryptoMode Mode
		{
			get { return FMode; }
		}

		public TSBBuiltInSymmetricCipherPadding Padding
		{
			get { return FPadding; }
			set { FPadding = value; }
		}

		public byte[] Nonce
		{
			get { return FNonce; }
			set { FNonce = value; GcmApplyNonce(); }
		}

		public int KeySize
		{
			get { return FKeySize; }
		}

		public int BlockSize
		{
			get { return FBlockSize; }
		}

		public byte[] OID
		{
			get { return FOID; }
		}

		public bool IsStreamCipher
		{
			get { return GetIsStreamCipher(); }
		}

		public virtual TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInSymmetricCrypto.MetaClass.Instance;
		}

		/// <summary>
		/// Class-level description of a built-in cipher: which algorithms it takes, its default
		/// lengths, and how to create an instance.
		/// </summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass()
			{
			}

			public virtual Type ActualType()
			{
				return typeof(TElBuiltInSymmetricCrypto);
			}

			protected internal virtual bool StreamCipher()
			{
				return false;
			}

			protected internal virtual bool IsAlgorithmSupported(int AlgID)
			{
				return false;
			}

			protected internal virtual bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				return false;
			}

			protected internal virtual bool IsAlgorithmSupported(byte[] AlgOID)
			{
				return false;
			}

			protected internal virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 0;
				BlockLen = 0;
			}

			protected internal virtual void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 0;
				BlockLen = 0;
			}

			public virtual object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInSymmetricCrypto(AlgID, Mode);
			}

			public virtual object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInSymmetricCrypto(AlgOID, Mode);
			}

			public virtual object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInSymmetricCrypto(Mode);
			}
		}
	}
}
