using System;
using SBSymmetricCrypto;
using SBCryptoProv;

namespace SBArcZip
{
	internal partial class TElZipOldStyleDecryptingUnit
	{
		private bool CheckHeader(byte[] Key)
		{
			SBZipUtils.__Global.ZipInitializeEncryption(ref FCtx);
			SBZipUtils.__Global.ZipUpdateKeys(ref FCtx, Key, 0, Key.Length);
			byte[] Plain = new byte[12];
			SBZipUtils.__Global.ZipDecrypt(ref FCtx, FHeaderData, 0, 12, ref Plain, 0);
			if (FIgnorePasswordCheck || FProcessingEntry == null)
				return true;
			uint Crc = FProcessingEntry.CRC32;
			if (FProcessingEntry.VersionToExtract >= 20)
			{
				if (Plain[11] == (byte)(Crc >> 24))
					return true;
				// archives written with a data descriptor check against the time instead
				return Plain[11] == (byte)(FProcessingEntry.Attributes.RawLastModTime >> 8);
			}
			// the high word of the CRC, low byte first; archives written earlier with the two
			// bytes swapped are still accepted
			return (Plain[10] == (byte)((Crc >> 16) & 0xFF) && Plain[11] == (byte)(Crc >> 24))
				|| (Plain[10] == (byte)(Crc >> 24) && Plain[11] == (byte)((Crc >> 16) & 0xFF));
		}

		/// <summary>
		/// The first 12 bytes are the encryption header: the keys are set up from the password
		/// and the header is decrypted; its last byte (two bytes before version 2.0) must match
		/// the CRC, otherwise the password is asked for again or EElZipInvalidPasswordError is
		/// raised. The rest is decrypted as it arrives.
		/// </summary>
		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			int Used = 0;
			if (!FHeaderRead)
			{
				int Have = FHeaderData == null ? 0 : FHeaderData.Length;
				int Take = Math.Min(12 - Have, Size);
				byte[] Grown = new byte[Have + Take];
				if (Have > 0)
					System.Buffer.BlockCopy(FHeaderData, 0, Grown, 0, Have);
				System.Buffer.BlockCopy(Buffer, Index, Grown, Have, Take);
				FHeaderData = Grown;
				Used = Take;
				if (FHeaderData.Length < 12)
					return;
				while (true)
				{
					string Passphrase = "";
					bool Cancel = false;
					DoPasswordNeeded(FProcessingEntry, ref Passphrase, ref Cancel);
					if (CheckHeader(SBUtils.__Global.BytesOfString(Passphrase)))
						break;
					if (FTryAltPasswordEncoding && CheckHeader(SBStrUtils.__Global.StrToUTF8(Passphrase)))
						break;
					if (Cancel || (FPassword != null && FPassword.Length > 0))
						throw new EElZipInvalidPasswordError(124931, "Invalid password");
				}
				FHeaderRead = true;
			}
			int Rest = Size - Used;
			if (Rest > 0)
			{
				byte[] Out = new byte[Rest];
				SBZipUtils.__Global.ZipDecrypt(ref FCtx, Buffer, Index + Used, Rest, ref Out, 0);
				DoOutputData(Out, 0, Rest);
			}
		}
	}

	/// <summary>
	/// Reads an entry written by TElZipStrongEncryptionEncryptingUnit: the decryption header
	/// (IV, format, algorithm, key size, flags, the random data encrypted under the password key,
	/// the check block length), then the data encrypted under the key derived from IV and random
	/// data, starting with the check block (12 random bytes and their CRC-32). Only password
	/// encryption is read; certificate-encrypted entries raise EElZipError.
	/// </summary>
	internal class TElZipStrongEncryptionDecryptingUnit : TElZipStrongEncryptionBaseUnit
	{
		protected byte[] FHeader;
		protected bool FHeaderRead;
		protected TElSymmetricCrypto FFileCrypto;
		protected TElSymmetricKeyMaterial FFileKey;
		protected int FCheckSize;
		protected byte[] FCheckData;
		protected uint FFileCRC32;
		protected long FFileSize;
		protected TSBZipPrivateKeyNeededEvent FOnPrivateKeyNeeded;

		public TElZipStrongEncryptionDecryptingUnit() : base()
		{
			FPassword = "";
			FHeader = new byte[0];
			FCheckData = new byte[0];
		}

		public override void Destroy()
		{
			FreeCrypto();
			base.Destroy();
		}

		private void FreeCrypto()
		{
			if (FFileCrypto != null)
			{
				FFileCrypto.Free();
				FFileCrypto = null;
			}
			if (FFileKey != null)
			{
				FFileKey.Free();
				FFileKey = null;
			}
		}

		public override void InitializeProcessing()
		{
			base.InitializeProcessing();
			FreeCrypto();
			FHeader = new byte[0];
			FHeaderRead = false;
			FCheckData = new byte[0];
			FCheckSize = 0;
		}

		private static ushort U16(byte[] B, int I) { return (ushort)(B[I] | (B[I + 1] << 8)); }
		private static uint U32(byte[] B, int I) { return (uint)(B[I] | (B[I + 1] << 8) | (B[I + 2] << 16) | (B[I + 3] << 24)); }

		/// <summary>
		/// Length of the whole header in FHeader when it is complete, else -1.
		/// </summary>
		private int HeaderLength()
		{
			if (FHeader.Length < 2)
				return -1;
			int P = 2 + U16(FHeader, 0);
			if (FHeader.Length < P + 14)
				return -1;
			int ErdSize = U16(FHeader, P + 12);
			int Q = P + 14 + ErdSize;
			if (FHeader.Length < Q + 4)
				return -1;
			if (U32(FHeader, Q) != 0)
				throw new SBZipUtils.EElZipError(124944, "Certificate-based strong encryption is not supported");
			if (FHeader.Length < Q + 6)
				return -1;
			return Q + 6;
		}

		private byte[] Decrypt(TElSymmetricCrypto Crypto, byte[] Data)
		{
			int OutSize = 0;
			byte[] Out = null;
			Crypto.Decrypt(Data, 0, Data.Length, ref Out, 0, ref OutSize);
			Out = new byte[OutSize];
			Crypto.Decrypt(Data, 0, Data.Length, ref Out, 0, ref OutSize);
			if (OutSize != Out.Length)
				Array.Resize(ref Out, OutSize);
			return Out;
		}

		private void SetupKeys()
		{
			int IVSize = U16(FHeader, 0);
			byte[] IV = new byte[IVSize];
			Array.Copy(FHeader, 2, IV, 0, IVSize);
			int P = 2 + IVSize + 4;
			uint Algorithm = U16(FHeader, P + 2);
			int KeyBits = U16(FHeader, P + 4);
			uint Flags = U16(FHeader, P + 6);
			int ErdSize = U16(FHeader, P + 8);
			byte[] Erd = new byte[ErdSize];
			Array.Copy(FHeader, P + 10, Erd, 0, ErdSize);
			FCheckSize = U16(FHeader, FHeader.Length - 2);
			bool TripleDES = (Flags & 0x4000) != 0;

			string Passphrase = "";
			bool Cancel = false;
			DoPasswordNeeded(FProcessingEntry, ref Passphrase, ref Cancel);
			byte[] PasswordBytes = SBUtils.__Global.BytesOfString(Passphrase);
			byte[] CipherKey = DeriveKey(PasswordBytes, TripleDES ? 192 : KeyBits);
			TElSymmetricCrypto Crypto = ZipCipherInstance(TripleDES ? 0x6603u : Algorithm);
			if (Crypto == null)
				throw new SBZipUtils.EElZipError(124944, "Invalid encryption algorithm");
			TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
			byte[] Random;
			try
			{
				KeyMaterial.Key = CipherKey;
				byte[] IVBlock = new byte[Crypto.BlockSize];
				Array.Copy(IV, 0, IVBlock, 0, Math.Min(IV.Length, IVBlock.Length));
				KeyMaterial.IV = IVBlock;
				Crypto.KeyMaterial = KeyMaterial;
				Crypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				try
				{
					Random = Decrypt(Crypto, Erd);
				}
				catch (Exception)
				{
					throw new EElZipInvalidPasswordError(124931, "Invalid password");
				}
			}
			finally
			{
				Crypto.Free();
				KeyMaterial.Free();
			}
			byte[] Joined = new byte[IV.Length + Random.Length];
			Array.Copy(IV, 0, Joined, 0, IV.Length);
			Array.Copy(Random, 0, Joined, IV.Length, Random.Length);
			FFileCrypto = ZipCipherInstance(Algorithm);
			if (FFileCrypto == null)
				throw new SBZipUtils.EElZipError(124944, "Invalid encryption algorithm");
			FFileKey = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
			FFileKey.Key = DeriveKey(Joined, KeyBits);
			FFileKey.IV = IV;
			FFileCrypto.KeyMaterial = FFileKey;
			FFileCrypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
			FFileCrypto.InitializeDecryption();
		}

		/// <summary>
		/// Plain bytes of the entry: the check block is held back and verified, the rest goes on.
		/// </summary>
		private void Emit(byte[] Plain, int Count)
		{
			int Used = 0;
			if (FCheckData.Length < FCheckSize)
			{
				int Take = Math.Min(FCheckSize - FCheckData.Length, Count);
				byte[] Grown = new byte[FCheckData.Length + Take];
				Array.Copy(FCheckData, Grown, FCheckData.Length);
				Array.Copy(Plain, 0, Grown, FCheckData.Length, Take);
				FCheckData = Grown;
				Used = Take;
				if (FCheckData.Length == FCheckSize && FCheckSize >= 4)
				{
					uint Crc = SBCRC.__Global.CRC32(FCheckData, 0, FCheckSize - 4); // standard CRC-32 (SBCRC.CRC32 inverts in and out)
					if (Crc != U32(FCheckData, FCheckSize - 4))
						throw new EElZipInvalidPasswordError(124931, "Invalid password");
				}
			}
			if (Count > Used)
				DoOutputData(Plain, Used, Count - Used);
		}

		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			int Used = 0;
			if (!FHeaderRead)
			{
				int Len;
				while ((Len = HeaderLength()) < 0 && Used < Size)
				{
					byte[] Grown = new byte[FHeader.Length + 1];
					Array.Copy(FHeader, Grown, FHeader.Length);
					Grown[FHeader.Length] = Buffer[Index + Used];
					FHeader = Grown;
					Used++;
				}
				if (Len < 0)
					return;
				SetupKeys();
				FHeaderRead = true;
			}
			int Rest = Size - Used;
			if (Rest > 0)
			{
				int OutSize = 0;
				byte[] Out = null;
				FFileCrypto.DecryptUpdate(Buffer, Index + Used, Rest, ref Out, 0, ref OutSize);
				if (OutSize > 0)
				{
					Out = new byte[OutSize];
					FFileCrypto.DecryptUpdate(Buffer, Index + Used, Rest, ref Out, 0, ref OutSize);
					Emit(Out, OutSize);
				}
			}
		}

		public override void FinalizeProcessing()
		{
			if (FFileCrypto != null)
			{
				int OutSize = 0;
				byte[] Out = null;
				FFileCrypto.FinalizeDecryption(ref Out, 0, ref OutSize);
				if (OutSize > 0)
				{
					Out = new byte[OutSize];
					FFileCrypto.FinalizeDecryption(ref Out, 0, ref OutSize);
					Emit(Out, OutSize);
				}
				FreeCrypto();
			}
			base.FinalizeProcessing();
		}

		public string Password
		{
			get { return FPassword; }
			set { FPassword = value; }
		}

		public uint FileCRC32
		{
			get { return FFileCRC32; }
			set { FFileCRC32 = value; }
		}

		public long FileSize
		{
			get { return FFileSize; }
			set { FFileSize = value; }
		}

		public TSBZipPrivateKeyNeededEvent OnPrivateKeyNeeded
		{
			get { return FOnPrivateKeyNeeded; }
			set { FOnPrivateKeyNeeded = value; }
		}
	}
}
