/*
 * Encrypts ZIP entry data as a stream in two schemes, both driven in the order
 * InitializeProcessing, then ProcessBlock any number of times, then FinalizeProcessing, with all
 * output sent through DoOutputData. The strong-encryption unit derives a file key from a random IV
 * plus a random block. It writes a header holding the IV, the algorithm, the key size and that
 * block encrypted under a password-derived key, then a CRC-checked verification block, then the
 * entry data. The old-style unit keys a stream context from the password and writes a 12-byte
 * encrypted header before the data. In both units the header is produced lazily on the first
 * ProcessBlock, and FinalizeProcessing forces it out for entries with no data.
 */
using System;

using SBArcBase;
using SBSymmetricCrypto;
using SBCryptoProv;

namespace SBArcZip
{
	class TElZipStrongEncryptionEncryptingUnit : TElZipStrongEncryptionBaseUnit
	{
		/// <summary>
		/// Algorithm id passed to ZipCipherIVSize and ZipCipherInstance and written into the
		/// header; the constructor sets it to 0x660E.
		/// </summary>
		protected uint FEncryptionAlgorithm;
		protected uint FEncryptionKeySize;
		/// <summary>
		/// The 128-byte random block after encryption under the password-derived key; kept from
		/// GenerateKeyData until SendHeaders copies it into the header.
		/// </summary>
		protected byte[] FRandomData;
		/// <summary>
		/// Random IV whose length comes from ZipCipherIVSize; it serves as the file cipher IV and
		/// is written to the header.
		/// </summary>
		protected byte[] FIV;
		/// <summary>
		/// When set, the random block is encrypted with cipher 0x6603 and a password key of length
		/// 192, and the header flags gain 0x4000.
		/// </summary>
		protected bool FUseTripleDES;
		protected TElSymmetricCrypto FFileCrypto;
		protected TElSymmetricKeyMaterial FFileKey;
		protected bool FHeadersSent;
		/// <summary>
		/// Builds the keys for one entry. The file key comes from IV plus random block and does not
		/// depend on the password; the password-derived key only encrypts that block into
		/// FRandomData. This must run before SendHeaders, which reads FIV and FRandomData and uses
		/// FFileCrypto.
		/// </summary>
		protected void GenerateKeyData()
		{
			byte[] DerivedKey = null;
			byte[] Key = null;
			byte[] CipherKey = null;
			byte[] SrcBlock = null;
			int SrcSize;
			TElSymmetricCrypto Crypto;
			TElSymmetricKeyMaterial KeyMaterial;

			try
			{
				SrcSize = SBZipUtils.__Global.ZipCipherIVSize((int) FEncryptionAlgorithm);

				// generate random IV
				SBUtils.__Global.SetLength(ref FIV, SrcSize);
				SBRandom.__Global.SBRndGenerate(FIV, 0, SrcSize);

				// generate random source block
				SBUtils.__Global.SetLength(ref SrcBlock, 128);
				SBRandom.__Global.SBRndGenerate(SrcBlock, 0, (SrcBlock != null) ?  SrcBlock.Length : 0 );

				// Allocate Key for DeriveKey function
				SBUtils.__Global.SetLength(ref Key, SrcSize + ((SrcBlock != null) ? SrcBlock.Length : 0));
				// Key is the IV followed by the random block; for example, a 16-byte IV gives a
				// 144-byte input with the block starting at offset 16.
				SBUtils.__Global.SBMove(FIV, 0, Key, 0, SrcSize);
				SBUtils.__Global.SBMove(SrcBlock, 0, Key, SrcSize, (SrcBlock != null) ? SrcBlock.Length : 0);

				// DerivedKey store the deriver key for bulk cipher
				DerivedKey = DeriveKey( Key, (int)FEncryptionKeySize );

				byte[] tmpSBUtils_BytesOfString1 = SBUtils.__Global.BytesOfString(FPassword);
				
				try
				{
					// Derive the key used to encrypt the random data
					if (FUseTripleDES)
					{
						// In triple-DES mode the password key length and the cipher are fixed,
						// whatever FEncryptionAlgorithm says; only the file cipher below follows
						// FEncryptionAlgorithm.
						CipherKey = DeriveKey( tmpSBUtils_BytesOfString1, 192 );
						Crypto = ZipCipherInstance( 0x6603 );
					}
					else
					{
						CipherKey = DeriveKey( tmpSBUtils_BytesOfString1, (int)FEncryptionKeySize );
						Crypto = ZipCipherInstance( FEncryptionAlgorithm );
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref tmpSBUtils_BytesOfString1, true);
				}

				// An unknown algorithm id yields no cipher and stops with error 124944 before
				// anything is encrypted.
				if (Crypto == null)
				{
					throw new SBZipUtils.EElZipError( 124944,"Invalid encryption algorithm"  );
				}

				KeyMaterial = new TElSymmetricKeyMaterial( FCryptoProviderManager, (TElCustomCryptoProvider)null );

				KeyMaterial.Key = CipherKey;

				// Build the IV block from the file IV
				SBUtils.__Global.SetLength(ref Key, Crypto.BlockSize);
				// The IV for this cipher is exactly one block: zero-filled, then the start of FIV
				// copied in. For example, a 16-byte FIV with an 8-byte block uses only its first 8
				// bytes, while a shorter FIV leaves trailing zeros.
				SBUtils.__Global.FillChar(Key, (Key != null) ? Key.Length : 0, (byte)(0), 0);
				SrcSize = (FIV != null) ? FIV.Length : 0;
				if ( SrcSize > ((Key != null) ? Key.Length : 0))
				{
					SrcSize = (Key != null) ?  Key.Length : 0;
				}

				SBUtils.__Global.SBMove(FIV, 0, Key, 0, SrcSize);

				KeyMaterial.IV = Key;

				try
				{
					// The first Encrypt call, with SrcSize 0 and no buffer, only reports the
					// needed size; the second call fills the buffer allocated from that size.
					SrcSize = 0;
					Crypto.KeyMaterial = KeyMaterial;

					Crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
					// PKCS5 padding on a 128-byte input always adds a full block, so FRandomData
					// is 136 bytes for an 8-byte block or 144 for a 16-byte block.
					Crypto.Encrypt(SrcBlock, 0, (SrcBlock != null) ? SrcBlock.Length : 0, ref FRandomData, 0, ref SrcSize);
					SBUtils.__Global.SetLength(ref FRandomData, SrcSize);
					Crypto.Encrypt(SrcBlock, 0, (SrcBlock != null) ? SrcBlock.Length : 0, ref FRandomData, 0, ref SrcSize);
				}
				finally
				{
					// The cipher and key material used for the random block are freed even if
					// encryption throws; only the file cipher outlives this method.
					Object tmpCrypto = Crypto;
					SBUtils.__Global.FreeAndNil( ref tmpCrypto );
					Crypto = (TElSymmetricCrypto) tmpCrypto;
					Object tmpKeyMaterial = KeyMaterial;
					SBUtils.__Global.FreeAndNil( ref tmpKeyMaterial );
					KeyMaterial = (TElSymmetricKeyMaterial) tmpKeyMaterial;
				}

				// The file cipher uses the full, untruncated FIV and the derived key, and
				// InitializeEncryption readies it for the EncryptUpdate calls in SendHeaders and
				// ProcessBlock.
				FFileCrypto = ZipCipherInstance(FEncryptionAlgorithm);
				if ( FFileCrypto == null )
				{
					throw new SBZipUtils.EElZipError( 124944,"Invalid encryption algorithm"  );
				}

				FFileKey = new TElSymmetricKeyMaterial( FCryptoProviderManager, (TElCustomCryptoProvider)null );

				FFileKey.Key = DerivedKey;
				FFileKey.IV = FIV;

				FFileCrypto.KeyMaterial = FFileKey;
				FFileCrypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				FFileCrypto.InitializeEncryption();
			}
			finally
			{
				// Temporary arrays are released on every path; FIV and FRandomData are fields and
				// survive for SendHeaders.
				SBUtils.__Global.ReleaseArray(ref Key);
				SBUtils.__Global.ReleaseArray(ref SrcBlock);
				SBUtils.__Global.ReleaseArray(ref DerivedKey);
				SBUtils.__Global.ReleaseArray(ref CipherKey);
			}
		}
		/// <summary>
		/// Writes, in order: UInt16 IV length, the IV, a UInt32 length placeholder, UInt16 3,
		/// algorithm, key size, flags, random-data length, the random data, UInt32 0, UInt16
		/// RandomBlockSize. It then sends the verification block encrypted with the file cipher.
		/// </summary>
		protected void SendHeaders()
		{
			byte[] Header = null;
			byte[] Block = null;
			int Size = 0;

			SBUtils.__Global.SetLength(ref Header, 2);
			SBZipUtils.__Global.UINT16ToBuffer(ref Header, Size, (uint)((FIV != null) ? FIV.Length : 0));
			Size += 2;

			if ((FIV != null ? FIV.Length : 0) > 0)
			{
				SBUtils.__Global.SetLength(ref Header, Size + ((FIV != null) ?  FIV.Length : 0));
				SBUtils.__Global.SBMove(FIV, 0, Header, Size, (FIV != null) ? FIV.Length : 0);
				Size += (FIV != null) ? FIV.Length : 0;
			}


			// The 14 bytes cover the 4-byte placeholder plus five UInt16 fields; Size skips the
			// placeholder, which is filled in at the end.
			SBUtils.__Global.SetLength(ref Header, Size + 14);

			Size += 4;
			SBZipUtils.__Global.UINT16ToBuffer(ref Header, Size, 3);
			Size += 2;

			SBZipUtils.__Global.UINT16ToBuffer(ref Header, Size, FEncryptionAlgorithm);
			Size += 2;

			SBZipUtils.__Global.UINT16ToBuffer(ref Header, Size, FEncryptionKeySize);
			Size += 2;

			// Flags always start at 1; 0x4000 is added only when the random block was encrypted in
			// triple-DES mode.
			uint flags = 1;
			if ( FUseTripleDES )
			{
				flags |= 0x4000;
			}

			SBZipUtils.__Global.UINT16ToBuffer(ref Header, Size, flags);
			Size += 2;

			SBZipUtils.__Global.UINT16ToBuffer(ref Header, Size, (FRandomData != null) ? (uint)(FRandomData.Length) : 0);
			Size += 2;

			SBUtils.__Global.SetLength(ref Header, Size + ((FRandomData != null) ? FRandomData.Length : 0));
			SBUtils.__Global.SBMove(FRandomData, 0, Header, Size, (FRandomData != null) ? FRandomData.Length : 0);
			Size += (FRandomData != null) ? FRandomData.Length : 0;

			SBUtils.__Global.SetLength(ref Header, Size + 4);

			SBZipUtils.__Global.UINT32ToBuffer(ref Header, Size, 0);
			Size += 4;

			int RandomBlockSize = 16;
			SBUtils.__Global.SetLength(ref Header, Size + 2);

			SBZipUtils.__Global.UINT16ToBuffer(ref Header, Size, (uint)RandomBlockSize);
			Size += 2;

			// Fills the placeholder with the count of every byte after it plus the 16-byte block
			// sent next. For example, with a 16-byte IV and 144 bytes of random data, Size is 182
			// and the stored value is 182 - 6 - 16 + 16 = 176.
			SBZipUtils.__Global.UINT32ToBuffer(ref Header, 2 + ((FIV != null) ? FIV.Length : 0), (uint)(Size - 6 - ((FIV != null) ? FIV.Length : 0) + RandomBlockSize));

			DoOutputData(Header, 0, (int)(Size));

			SBUtils.__Global.SetLength(ref Block, RandomBlockSize);

			// The verification block is 12 random bytes followed by their CRC-32 in the last 4
			// bytes; it is the first data passed through the file cipher.
			SBRandom.__Global.SBRndGenerate(Block, 0, RandomBlockSize - 4);
			uint CRC = SBCRC.__Global.CRC32(Block, 0, RandomBlockSize - 4); // standard CRC-32 (SBCRC.CRC32 inverts in and out)

			SBZipUtils.__Global.UINT32ToBuffer(ref Block, RandomBlockSize - 4, CRC);

			int SrcSize = 0;

			// Header is reused as the output buffer after it has been sent. If the cipher returns
			// nothing yet, those bytes appear later from ProcessBlock or FinalizeEncryption.
			FFileCrypto.EncryptUpdate(Block, 0, RandomBlockSize, ref Header, 0, ref SrcSize);

			if ( SrcSize > 0 )
			{
				SBUtils.__Global.SetLength(ref Header, SrcSize);
				FFileCrypto.EncryptUpdate(Block, 0, RandomBlockSize, ref Header, 0, ref SrcSize);
				DoOutputData(Header, 0, SrcSize);
			}

			SBUtils.__Global.ReleaseArrays( ref Header, ref Block);
		}
		/// <summary>
		/// EncryptionKeySize and Password are not set here; FEncryptionKeySize starts at 0.
		/// </summary>
		public TElZipStrongEncryptionEncryptingUnit() {
			FEncryptionAlgorithm = 0x660E;
			FUseTripleDES = true;
			FHeadersSent = false;
			FFileCrypto = null;
			FFileKey = null;
		}

		// Destructor TElZipStrongEncryptionEncryptingUnit.Destroy
		public override void Destroy()
		{
			// An entry still in progress is finalized first, so its remaining ciphertext and
			// padding are written before the cipher is freed.
			if (FProcessingInProgress)
			{
				FinalizeProcessing();
			}

			if ( FFileCrypto != null )
			{
				Object tmpFFileCrypto = FFileCrypto;
				SBUtils.__Global.FreeAndNil( ref tmpFFileCrypto );
				FFileCrypto = (TElSymmetricCrypto) tmpFFileCrypto;
			}
			if ( FFileKey != null )
			{
				Object tmpFFileKey = FFileKey;
				SBUtils.__Global.FreeAndNil( ref tmpFFileKey );
				FFileKey = (TElSymmetricKeyMaterial) tmpFFileKey;
			}
			SBUtils.__Global.ReleaseArray(ref FRandomData, true);
			SBUtils.__Global.ReleaseArray(ref FIV, true);
			base.Destroy();
		}

		// procedure TElZipStrongEncryptionEncryptingUnit.InitializeProcessing
		public override void InitializeProcessing()
		{
			// Clearing FHeadersSent and dropping the old cipher makes the next ProcessBlock
			// generate a fresh IV, random block and keys for the new entry.
			base.InitializeProcessing();
			FHeadersSent = false;

			if ( FFileCrypto != null )
			{
				Object tmpFFileCrypto = FFileCrypto;
				SBUtils.__Global.FreeAndNil( ref tmpFFileCrypto );
				FFileCrypto = (TElSymmetricCrypto) tmpFFileCrypto;
			}
			if ( FFileKey != null )
			{
				Object tmpFFileKey = FFileKey;
				SBUtils.__Global.FreeAndNil( ref tmpFFileKey );
				FFileKey = (TElSymmetricKeyMaterial) tmpFFileKey;
			}
		}

		/// <summary>
		/// The first call, even with Size 0, generates keys and sends headers, so the properties
		/// apply only if set before it. Size is read but never changed.
		/// </summary>
		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			int EncSize;
			byte[] EncBuffer = null;

			if ( !FHeadersSent )
			{
				GenerateKeyData();
				SendHeaders();
				FHeadersSent = true;
			}

			if (Size > 0)
			{
				EncSize = 0;
				// Same two-pass sizing as above. The cipher may hold back part of a block, so the
				// output length can differ from Size and can be 0, in which case nothing is
				// output.
				FFileCrypto.EncryptUpdate( Buffer, Index, Size, ref EncBuffer, 0, ref EncSize);

				if ( EncSize > 0 )
				{
					SBUtils.__Global.SetLength(ref EncBuffer, EncSize);

					FFileCrypto.EncryptUpdate(Buffer, Index, Size, ref EncBuffer, 0, ref EncSize);
					DoOutputData( EncBuffer, 0, EncSize);
					SBUtils.__Global.ReleaseArray(ref EncBuffer);
				}
			}

		}

		public override void FinalizeProcessing()
		{
			byte[] EmptyBlock = null;

			int EncSize;
			byte[] EncBuffer = null;

			// An entry with no data still needs its header and verification block, so an empty
			// ProcessBlock call produces them first.
			if (!FHeadersSent)
			{
				EncSize = 0;
				SBUtils.__Global.SetLength(ref EmptyBlock, 0);
				ProcessBlock(EmptyBlock, 0, ref EncSize);
			}

			if ( FFileCrypto != null )
			{
				EncSize = 0;
				// Flushes held-back bytes and PKCS5 padding with the same two-pass sizing. The
				// cipher is then freed, so a second call skips this block.
				FFileCrypto.FinalizeEncryption(ref EncBuffer, 0, ref EncSize);
				if ( EncSize > 0 )
				{
					SBUtils.__Global.SetLength(ref EncBuffer, EncSize);

					FFileCrypto.FinalizeEncryption(ref EncBuffer, 0, ref EncSize);
					DoOutputData(EncBuffer, 0, EncSize);
					SBUtils.__Global.ReleaseArray(ref EncBuffer);
				}

				Object tmpFFileCrypto = FFileCrypto;
				SBUtils.__Global.FreeAndNil(ref tmpFFileCrypto);
				FFileCrypto = (TElSymmetricCrypto) tmpFFileCrypto;
				Object tmpFFileKey = FFileKey;
				SBUtils.__Global.FreeAndNil(ref tmpFFileKey);
				FFileKey = (TElSymmetricKeyMaterial) tmpFFileKey;
			}

			base.FinalizeProcessing();
		}

		/// <summary>
		/// Changes take effect the next time GenerateKeyData runs, that is, on the first
		/// ProcessBlock of an entry.
		/// </summary>
		public uint EncryptionAlgorithm
		{
			get
			{
				return FEncryptionAlgorithm;
			}
			set
			{
				FEncryptionAlgorithm = value;
			}
		}

		/// <summary>
		/// Passed to DeriveKey as the length for the file key, and for the password key unless
		/// UseTripleDES is set; it is also written to the header.
		/// </summary>
		public uint EncryptionKeySize
		{
			get
			{
				return FEncryptionKeySize;
			}
			set
			{
				FEncryptionKeySize = value;
			}
		}

		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				FPassword = value;
			}
		}

		public bool UseTripleDES
		{
			get
			{
				return FUseTripleDES;
			}
			set
			{
				FUseTripleDES = value;
			}
		}
	}

	/// <summary>
	/// Password-based stream encryption: each ZipEncrypt call produces exactly as many bytes as it
	/// consumes, after a 12-byte encrypted header.
	/// </summary>
	class TElZipOldStyleEncryptingUnit : TElZipProcessingUnit
	{
		/// <summary>
		/// Cipher state advanced by every ZipEncrypt call, so the header and data must be encrypted
		/// in the same order they are output.
		/// </summary>
		protected SBZipUtils.TSBZIPEncryptionContext FCtx;
		protected string FPassword;
		protected bool FHeaderWritten;
		protected TSBZipPasswordNeededEvent FOnPasswordNeeded;

		public TElZipOldStyleEncryptingUnit()
		{
			FPassword = "";
			FHeaderWritten = false;
		}

		// procedure TElZipOldStyleEncryptingUnit.Destroy
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FPassword);
			base.Destroy();
		}

		// procedure TElZipOldStyleEncryptingUnit.InitializeProcessing
		public override void InitializeProcessing()
		{
			base.InitializeProcessing();

			// A FIPS-compliant provider manager stops the entry with error 124956 before the
			// context is touched.
			if (FCryptoProviderManager != null && (FCryptoProviderManager is SBCryptoProvManager.TElFIPSCompliantCryptoProviderManager))
			{
				throw new SBZipUtils.EElZipError( 124956, "Old-style encryption is not available in FIPS mode" );
			}
			// The context is reset, then fed the password bytes; the byte copy is released even if
			// the update throws.
			SBZipUtils.__Global.ZipInitializeEncryption(ref FCtx);
	
			byte[] tmpSBUtils_BytesOfString1 = SBUtils.__Global.BytesOfString(FPassword);
			
			try
			{
				SBZipUtils.__Global.ZipUpdateKeys(ref FCtx, tmpSBUtils_BytesOfString1, 0, (tmpSBUtils_BytesOfString1 != null) ? tmpSBUtils_BytesOfString1.Length : 0);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpSBUtils_BytesOfString1, true);
			}

			FHeaderWritten = false;
		}

		/// <summary>
		/// On the first call, including one with Size 0, the 12-byte header is encrypted and sent
		/// before any data. ProcessingEntry.CRC32 must therefore already hold the entry's CRC at
		/// that point.
		/// </summary>
		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			byte[] Header = null, EncBuffer = null;
			

			if ( !FHeaderWritten )
			{
				SBUtils.__Global.SetLength(ref Header, 12);
				SBUtils.__Global.SetLength(ref EncBuffer, 12);

				// Example with a CRC32 of 0x1A2B3C4D: when VersionToExtract is 20 or more, byte 11
				// becomes 0x1A. Otherwise byte 10 becomes 0x2B and byte 11 becomes 0x1A.
				SBRandom.__Global.SBRndGenerate(Header, 0, 12);				
				// next we need to add the last byte of Header to comply with WinZip
				if ( ProcessingEntry.VersionToExtract >= 20 )
				{
					// rely on the CRC
					Header[11] =  (byte) (ProcessingEntry.CRC32 >> 24);
				}
				else
				{
					// rely on the two high bytes of the CRC
					Header[10] = (byte) ((ProcessingEntry.CRC32 >> 16) & 0xFF);
					Header[11] = (byte) (ProcessingEntry.CRC32 >> 24);
				}

				SBZipUtils.__Global.ZipEncrypt(ref FCtx, Header, 0, 12, ref EncBuffer, 0);
				DoOutputData(EncBuffer, 0, 12);

				FHeaderWritten = true;

				SBUtils.__Global.ReleaseArray(ref Header);
				SBUtils.__Global.ReleaseArray(ref EncBuffer);
			}

			if (Size > 0)
			{
				// The output buffer has the same length as the input because the cipher works byte
				// by byte.
				SBUtils.__Global.SetLength(ref EncBuffer, Size);
				SBZipUtils.__Global.ZipEncrypt(ref FCtx, Buffer, Index, Size, ref EncBuffer, 0);
				DoOutputData(EncBuffer, 0, Size);
				SBUtils.__Global.ReleaseArray(ref EncBuffer);
			}
		}

		/// <summary>
		/// An entry with no data still gets its encrypted header through an empty ProcessBlock
		/// call.
		/// </summary>
		public override void FinalizeProcessing()
		{
			byte[] Header = null;
			if (!FHeaderWritten)
			{
				int argSize = 0;
				SBUtils.__Global.SetLength(ref Header, 0);
				ProcessBlock(Header, 0, ref argSize);
			}
			base.FinalizeProcessing();
		}

		/// <summary>
		/// Read only in InitializeProcessing, so changing it later does not affect the entry
		/// already started.
		/// </summary>
		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				FPassword = value;
			}
		}

		public TSBZipPasswordNeededEvent OnPasswordNeeded
		{
			get
			{
				return FOnPasswordNeeded;
			}
			set
			{
				FOnPasswordNeeded = value;
			}
		}
	}

	/// <summary>
	/// Indicates an invalid password error.
	/// </summary>
	class EElZipInvalidPasswordError : SBZipUtils.EElZipError {

		/// <summary>
		/// Each constructor forwards its arguments unchanged to the EElZipError constructor with
		/// the same signature.
		/// </summary>
		public EElZipInvalidPasswordError(string AMessage)
			: base(AMessage)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode,
			string AMessage)
			: base(AErrorCode, AMessage)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode,
			string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode,
			string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode,
			string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }
	}
    internal static class TSBZipAddEntryResult
    {
        public static short fwp;
    }
}
