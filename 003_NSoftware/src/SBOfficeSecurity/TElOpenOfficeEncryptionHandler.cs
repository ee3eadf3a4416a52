/*
 * Encrypts and decrypts the entries of an OpenOffice package with a password. The password is
 * hashed into a start key, and a PBKDF2-style loop stretches it into a key using the manifest
 * entry's salt. On write, EncryptStream deflates the data, checksums the compressed bytes,
 * encrypts them and records the checksum and size in the entry. On read, DecryptStream reverses
 * this, checking the checksum and trimming the output to the recorded size. LoadFromManifest must
 * run before IsPasswordValid, since it stores the package and chooses the entry that password
 * checks decrypt; the result is cached until the password changes.
 */
namespace SBOfficeSecurity
{
using System;

using SBOfficeSecurity;
using SBCustomCertStorage;
using SBBaseProps;
using SBConstants;
using SBBaseCIDGen;
using SBLDAPClient;
using SBHashFromText;
using SBColString;
using SBClientServer;
using SBHTTPCommon;
using SBHTTPFormat;
using SBHTTPS;
using SBHTTPClient;
using SBBufferPool;
using SBAlgIDs;
using SBConstantsNET;
using SBBaseEnum;
using SBStrUtils;
using SBUtils;
using SBBaseClasses;
using SBTypes;
using SBRandom;
using SBYarrow;
using SBZlib;
using SBOfficeCommon;
using SBSymmetricCrypto;
using SBCryptoProv;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBOffice;
using SBHashFunction;

// TElOpenOfficeEncryptionHandler

public class TElOpenOfficeEncryptionHandler : TElOpenOfficeCustomEncryptionHandler
{
	/// <summary>
	/// Registers the handler type so it can be created by its metaclass; Instance is a singleton
	/// built in the static constructor.
	/// </summary>
	public class MetaClass : TElOpenOfficeCustomEncryptionHandler.MetaClass
	{
		public static readonly TElOpenOfficeEncryptionHandler.MetaClass Instance;
		static MetaClass() {
			Instance = new TElOpenOfficeEncryptionHandler.MetaClass();
		}
		protected MetaClass()
		{
		}
		public override Type ActualType()
		{
			return typeof(TElOpenOfficeEncryptionHandler);
		}
		
		public override Object @new(TSBComponentBase Owner)
		{
			return new TElOpenOfficeEncryptionHandler(Owner);
		}
		
		public override Object @new()
		{
			return new TElOpenOfficeEncryptionHandler();
		}
		
	}
	
	/// <summary>
	/// Set by LoadFromManifest; IsPasswordValid reads the test entry's stream from it.
	/// </summary>
	private TElOpenOfficePackage FPackage = null;
	/// <summary>
	/// The encrypted manifest entry that IsPasswordValid decrypts.
	/// </summary>
	private TElOpenOfficeXMLManifestFileEntry FFileEntryToCheck = null;
	private int FEncryptionAlgorithm;
	private int FChecksumAlgorithm;
	private int FStartKeyGenerationAlgorithm;
	private string FPassword;
	/// <summary>
	/// FPasswordValid only means something while FPasswordChecked is true; SetPassword clears both.
	/// </summary>
	private bool FPasswordValid;
	private bool FPasswordChecked;
	/// <summary>
	/// Fills a fresh entry's encryption data from the handler's chosen algorithms: a random IV, a
	/// random 16-byte salt, PBKDF2 with 1024 iterations and the checksum type.
	/// </summary>
	private void GenerateEncryptionData(TElOpenOfficeXMLManifestFileEntry FileEntry)
	{
		byte[] Data = null;
		try
		{
			FileEntry.EncryptionData.Algorithm.AlgorithmName = SBOfficeSecurity.__Global.OpenOfficeEncryptionAlgorithmToString(
				FEncryptionAlgorithm);
			int KeySize;
			// The derived key is 24 bytes for 28678, 32 for 28679 and 16 for any other algorithm.
			if (FEncryptionAlgorithm == 28678)
				KeySize = 24;
			else
			{
				if (FEncryptionAlgorithm == 28679)
					KeySize = 32;
				else
					KeySize = 16;
			}
			int IVSize;
			// Algorithm 28688 takes an 8-byte IV; all others take 16 bytes.
			if (FEncryptionAlgorithm == 28688)
				IVSize = 8;
			else
				IVSize = 16;
			SBUtils.__Global.SetLength(ref Data, IVSize);
			
			SBRandom.__Global.SBRndGenerate(ref Data, Data != null ? Data.Length : 0);
			FileEntry.EncryptionData.Algorithm.IV = Data;
			FileEntry.EncryptionData.StartKeyGeneration.StartKeyGenerationName = SBOfficeSecurity.__Global.OpenOfficeDigestAlgorithmToString(
				FStartKeyGenerationAlgorithm);
			// Start key length is 20 bytes for 28929 and 32 for any other start-key hash.
			if (FStartKeyGenerationAlgorithm == 28929)
				FileEntry.EncryptionData.StartKeyGeneration.KeySize = 20;
			else
				FileEntry.EncryptionData.StartKeyGeneration.KeySize = 32;
			FileEntry.EncryptionData.KeyDerivation.KeyDerivationName = "PBKDF2";
			FileEntry.EncryptionData.KeyDerivation.IterationCount = 1024;
			FileEntry.EncryptionData.KeyDerivation.KeySize = KeySize;
			// A new array is allocated for the salt so that filling it does not overwrite the
			// array just stored as the IV.
			Data = null;
			SBUtils.__Global.SetLength(ref Data, 16);
			
			SBRandom.__Global.SBRndGenerate(ref Data, Data != null ? Data.Length : 0);
			FileEntry.EncryptionData.KeyDerivation.Salt = Data;
			FileEntry.EncryptionData.ChecksumType = SBOfficeSecurity.__Global.OpenOfficeChecksumAlgorithmToString(
				FChecksumAlgorithm, true);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Data);
		}
	}
	
	/// <summary>
	/// Derives the cipher key in the PBKDF2 manner: each output block is an HMAC over salt plus a
	/// big-endian block counter, iterated IterationCount times with the results XORed together.
	/// </summary>
	private byte[] GenerateEncryptionKey(TElOpenOfficeXMLManifestFileEntry FileEntry)
	{
		byte[] Result = null;
		byte[] StartKey = null;
		byte[] Tmp = null;
		byte[] Temp = null;
		try
		{
			StartKey = GenerateEncryptionStartKey(FileEntry);
			SBUtils.__Global.SetLength(ref Result, FileEntry.EncryptionData.KeyDerivation.KeySize);
			int Written = 0;
			uint Counter = 1;
			// Blocks of up to 20 bytes fill Result. For a 24-byte key, block 1 gives 20 bytes and
			// block 2 gives the last 4; a 16-byte key needs one block, cut to 16.
			while (Written < (Result != null ? Result.Length : 0))
			{
				int SaltSize = (FileEntry.EncryptionData.KeyDerivation.Salt != null ? FileEntry.EncryptionData.KeyDerivation.Salt.Length : 0);
				SBUtils.__Global.SetLength(ref Tmp, SaltSize + 4);
				
				SBUtils.__Global.SBMove(FileEntry.EncryptionData.KeyDerivation.Salt, 0, Tmp, 0, SaltSize);
				SBUtils.__Global.GetByteArrayFromDWordBE(Counter, Tmp, SaltSize);
				// The HMAC is keyed with the hashed start key, not the raw password.
				TElHMACKeyMaterial KeyMaterial = new TElHMACKeyMaterial((TElCustomCryptoProvider)null);
				KeyMaterial.Key = StartKey;
				TElHashFunction HashFunc = new TElHashFunction(29441,
					KeyMaterial, FCryptoProviderManager, (TElCustomCryptoProvider)null);
				try
				{
					HashFunc.Update(Tmp);
					// Tmp is replaced by the first HMAC output, so later iterations chain on the
					// previous digest instead of on salt and counter.
					Tmp = HashFunc.Finish();
					Temp = SBUtils.__Global.CloneArray(Tmp);
					
					int i, j;
					// Temp holds the running XOR of all iteration outputs. With IterationCount 1
					// the loop is skipped and the block is just the first HMAC.
					for (i = 1; i < FileEntry.EncryptionData.KeyDerivation.IterationCount; i++)
					{
						HashFunc.Reset();
						HashFunc.Update(Tmp);
						Tmp = HashFunc.Finish();
						if (Tmp != null)
						{
							for (j = 0; j < Tmp.Length; j++)
								Temp[j] ^= Tmp[j];
						}
					}
				}
				finally
				{
					Object __tmpHashFunc = HashFunc;
					SBUtils.__Global.FreeAndNil(ref __tmpHashFunc);
					HashFunc = (TElHashFunction)__tmpHashFunc;
					Object __tmpKeyMaterial = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref __tmpKeyMaterial);
					KeyMaterial = (TElHMACKeyMaterial)__tmpKeyMaterial;
				}
				
				SBUtils.__Global.SBMove(Temp, 0, Result, Written,
					(int)(SBUtils.__Global.Min((Result != null ? Result.Length : 0) - Written, 20 /* SB_SHA1_DIGEST_SIZE */)));
				// Written advances by a whole block even when fewer bytes were copied, which ends
				// the loop on the last partial block.
				Written += 20;
				Counter++;
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Temp);
			SBUtils.__Global.ReleaseArray(ref StartKey);
			SBUtils.__Global.ReleaseArray(ref Tmp);
		}
		return Result;
	}
	
	/// <summary>
	/// Turns the password into the HMAC key: its UTF-8 bytes, hashed by the entry's start-key
	/// algorithm when one is named.
	/// </summary>
	private byte[] GenerateEncryptionStartKey(TElOpenOfficeXMLManifestFileEntry FileEntry)
	{
		byte[] Input = SBStrUtils.__Global.StrToUTF8(FPassword);
		if ((FileEntry.EncryptionData.StartKeyGeneration.StartKeyGenerationName != null ? FileEntry.EncryptionData.StartKeyGeneration.StartKeyGenerationName.Length : 0) > 0)
		{
			int AlgID = SBOfficeSecurity.__Global.OpenOfficeDigestStringToAlgorithm(FileEntry.EncryptionData.StartKeyGeneration.StartKeyGenerationName);
			TElHashFunction HashFunc = new TElHashFunction(AlgID, (TElCPParameters)null, FCryptoProviderManager,
                (TElCustomCryptoProvider)null);
			try
			{
				HashFunc.Update(Input);
				Input = HashFunc.Finish();
			}
			finally
			{
				Object __tmpHashFunc = HashFunc;
				SBUtils.__Global.FreeAndNil(ref __tmpHashFunc);
				HashFunc = (TElHashFunction)__tmpHashFunc;
			}
			// A positive KeySize resizes the digest to that length; with no algorithm name, the
			// raw UTF-8 bytes are returned unchanged.
			if (FileEntry.EncryptionData.StartKeyGeneration.KeySize > 0)
				SBUtils.__Global.SetLength(ref Input, FileEntry.EncryptionData.StartKeyGeneration.KeySize);
		}
		byte[] Result = Input;
		return Result;
	}
	
	/// <summary>
	/// Builds the cipher for an entry: 28688 runs in CFB8 with no padding, every other algorithm in
	/// CBC with PKCS5 padding. The factory is freed here, and the caller owns and frees the
	/// returned instance.
	/// </summary>
	private TElSymmetricCrypto GetSymmetricCrypto(TElOpenOfficeXMLManifestFileEntry FileEntry)
	{
		TElSymmetricCryptoFactory f = new TElSymmetricCryptoFactory();
		TElSymmetricCrypto result;
		try
		{
			f.CryptoProviderManager = FCryptoProviderManager;
			int AlgID = SBOfficeSecurity.__Global.OpenOfficeEncryptionStringToAlgorithm(FileEntry.EncryptionData.Algorithm.AlgorithmName);
			if (AlgID == 28688)
			{
				result = f.CreateInstance(AlgID, TSBSymmetricCryptoMode.cmCFB8);
				result.Padding = TSBSymmetricCipherPadding.cpNone;
			}
			else
			{
				result = f.CreateInstance(AlgID, TSBSymmetricCryptoMode.cmCBC);
				result.Padding = TSBSymmetricCipherPadding.cpPKCS5;
			}
		}
		finally
		{
			Object __tmpf = f;
			SBUtils.__Global.FreeAndNil(ref __tmpf);
			f = (TElSymmetricCryptoFactory)__tmpf;
		}
		return result;
	}
	
	/// <summary>
	/// Carries decryption progress into the static helpers. Being a struct, it is always passed by
	/// ref, so changes to BytesToHashLeft and ZlibCtx persist between blocks.
	/// </summary>
	private struct TDecryptionState
	{
		public TElHashFunction HashFunc;
		public TElOpenOfficeXMLManifestFileEntry FileEntry;
		public long BytesToHashLeft;
		public int OutSize;
		public byte[] OutBuffer;
		public TZlibContext ZlibCtx;
		public TElOpenOfficeEncryptionHandler Handler;
		public System.IO.Stream Dest;
	}
	
	/// <summary>
	/// Completes the checksum hash and compares it with the value stored in the manifest entry,
	/// throwing 733456 on mismatch.
	/// </summary>
	private static void VerifyChecksum(ref TDecryptionState State)
	{
		byte[] ChecksumTmp = State.HashFunc.Finish();
		if (!SBUtils.__Global.CompareMem(ChecksumTmp, State.FileEntry.EncryptionData.Checksum))
		{
			SBUtils.__Global.ReleaseArray(ref ChecksumTmp);
			throw new SBOfficeCommon.EElOfficeSecurityError(733456, "Invalid checksum");
		}
		SBUtils.__Global.ReleaseArray(ref ChecksumTmp);
	}
	
	/// <summary>
	/// Hashes the decrypted but still compressed bytes while the checksum budget lasts, then
	/// inflates the block into Dest.
	/// </summary>
	private static void ProcessDecryptedBlock(ref TDecryptionState State)
	{
		if (State.BytesToHashLeft > 0)
		{
			// With a 1024-byte budget and 16384 decrypted bytes, only 1024 are hashed; the budget
			// then reaches zero and the checksum is verified right away.
			int BytesToHash = (int)SBUtils.__Global.Min(State.OutSize, State.BytesToHashLeft);
			State.HashFunc.Update(State.OutBuffer, 0, BytesToHash);
			State.BytesToHashLeft -= BytesToHash;
			if (State.BytesToHashLeft == 0)
				VerifyChecksum(ref State);
		}
		SBZlib.__Global.DecompressEx(ref State.ZlibCtx, State.OutBuffer, (uint)(State.OutSize), new SBZlib.TSBZLibOutputFunc(State.Handler.HandleZlibOutput), State.Dest);
	}
	
	/// <summary>
	/// Zlib output callback: writes inflated bytes to the stream passed as Param, and returns false
	/// when Param is null.
	/// </summary>
	private bool HandleZlibOutput(byte[] Buffer, int Size, Object Param)
	{
		bool result;
		if (Param != null)
		{
			(Param as System.IO.Stream).Write(Buffer, 0, Size);
			result = true;
		}
		else
			result = false;
		return result;
	}
	
	/// <summary>
	/// Accepts only 28929 or 28932; setting the current value returns early without validation.
	/// </summary>
	private void SetChecksumAlgorithm(int Value)
	{
		if (Value == FChecksumAlgorithm)
			return;
		if (Value != 28929 && Value != 28932)
			throw new SBOfficeCommon.EElOfficeSecurityError(733442, "Unsupported hash algorithm ({0})", Value);
		FChecksumAlgorithm = Value;
	}
	
	/// <summary>
	/// Accepts only the four listed algorithm IDs; the key and IV sizes are chosen from them in
	/// GenerateEncryptionData.
	/// </summary>
	private void SetEncryptionAlgorithm(int Value)
	{
		if (Value == FEncryptionAlgorithm)
			return;
		if (Value != 28688 && Value != 28677 && Value != 28678 && Value != 28679)
			throw new SBOfficeCommon.EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", Value);
		FEncryptionAlgorithm = Value;
	}
	
	private void SetStartKeyGenerationAlgorithm(int Value)
	{
		if (Value == FStartKeyGenerationAlgorithm)
			return;
		if (Value != 28929 && Value != 28932)
			throw new SBOfficeCommon.EElOfficeSecurityError(733442, "Unsupported hash algorithm ({0})", Value);
		FStartKeyGenerationAlgorithm = Value;
	}
	
	/// <summary>
	/// Password must be 1 to 255 characters. Any accepted change clears the cached IsPasswordValid
	/// result.
	/// </summary>
	private void SetPassword(string Value)
	{
		if ((Value != null ? Value.Length : 0) <= 0)
			throw new SBOfficeCommon.EElOfficeSecurityError(733466, "Password is too short");
		if ((Value != null ? Value.Length : 0) > 255)
			throw new SBOfficeCommon.EElOfficeSecurityError(733467, "Password is too long");
		FPassword = Value;
		FPasswordChecked = false;
		FPasswordValid = false;
	}
	
	protected internal override bool IsEncryptionVersionSupported(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat)
	{
		// Only OpenOffice-format documents of encryption version 1.0 are handled.
		bool result = (DocumentFormat == TSBOfficeDocumentFormat.dfOpenOffice) && (Version.Major == 1) && (Version.Minor == 0);
		return result;
	}
	
	protected internal override TElOfficeCustomSecurityHandler NewInstance()
	{
		TElOfficeCustomSecurityHandler result = new TElOpenOfficeEncryptionHandler();
		return result;
	}
	
	/// <summary>
	/// Chooses the entry used for password checks and reads the algorithms from its encryption
	/// data.
	/// </summary>
	protected internal override void LoadFromManifest(TElOpenOfficeXMLManifest Manifest, TElOpenOfficePackage Package)
	{
		FPackage = Package;
		int i;
		int Last = 0;
		for (i = 0; i <= Manifest.Count - 1; i++)
		{
			if (Manifest[i].IsEncrypted)
			{
				// The choice grows while the chosen size is below 64 and shrinks toward the
				// smallest entry above 64. Sizes 10, 500, 100 give 10, then 500, then 100.
				if ((FFileEntryToCheck == null || (Last < 64 && Manifest[i].Size > Last)) || (Manifest[i].Size > 64 && Manifest[i].Size < Last))
				{
					FFileEntryToCheck = Manifest[i];
					Last = Manifest[i].Size;
				}
			}
		}
		
		// 32767 marks the algorithms as unknown; it is kept when no encrypted entry exists.
		FEncryptionAlgorithm = 32767;
		FChecksumAlgorithm = 32767;
		if (FFileEntryToCheck == null)
			return;
		try
		{
			FEncryptionAlgorithm = SBOfficeSecurity.__Global.OpenOfficeEncryptionStringToAlgorithm(
				FFileEntryToCheck.EncryptionData.Algorithm.AlgorithmName);
			FChecksumAlgorithm = SBOfficeSecurity.__Global.OpenOfficeChecksumStringToAlgorithm(
				FFileEntryToCheck.EncryptionData.ChecksumType);
			FStartKeyGenerationAlgorithm = SBOfficeSecurity.__Global.OpenOfficeDigestStringToAlgorithm(
				FFileEntryToCheck.EncryptionData.StartKeyGeneration.StartKeyGenerationName);
		}
		catch (Exception E)
		{
			// The exception is rethrown only when DefaultExceptionHandler returns true; otherwise
			// it is swallowed and fields keep whatever was set before the failure.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;
		}
	}
	
	/// <summary>
	/// Decrypts Source from its current position to the end in 16 KiB chunks, checks the checksum
	/// and writes the inflated result to Dest.
	/// </summary>
	protected internal override void DecryptStream(System.IO.Stream Source, System.IO.Stream Dest, TElOpenOfficeXMLManifestFileEntry FileEntry)
	{
		TDecryptionState State = new TDecryptionState();
		State.FileEntry = FileEntry;
		State.Handler = this;
		State.Dest = Dest;
		long BytesToProcess;
		TElSymmetricCrypto Crypto;
		TElSymmetricKeyMaterial KeyMaterial;
		byte[] InputBuffer = null;
		int InputSize;
		try
		{
			if (!State.FileEntry.IsEncrypted)
				throw new SBOfficeCommon.EElOfficeSecurityError(733469, "File entry is not encrypted");
			SBUtils.__Global.SetLength(ref InputBuffer, 16384);
			
			SBUtils.__Global.SetLength(ref State.OutBuffer, 16384);
			
			BytesToProcess = Source.Length - Source.Position;
			// A 1K checksum type covers only the first 1024 compressed bytes; any other type
			// effectively covers them all.
			if (SBOfficeSecurity.__Global.OpenOfficeChecksumStringIs1K(State.FileEntry.EncryptionData.ChecksumType))
				State.BytesToHashLeft = 1024;
			else
				State.BytesToHashLeft = Int32.MaxValue;
			SBZlib.__Global.InitializeDecompressionEx(ref State.ZlibCtx, false);
			
			State.HashFunc = new TElHashFunction(SBOfficeSecurity.__Global.OpenOfficeChecksumStringToAlgorithm(State.FileEntry.EncryptionData.ChecksumType),
				(TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
			KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
			Crypto = GetSymmetricCrypto(State.FileEntry);
			try
			{
				KeyMaterial.Key = GenerateEncryptionKey(State.FileEntry);
				KeyMaterial.IV = State.FileEntry.EncryptionData.Algorithm.IV;
				Crypto.KeyMaterial = KeyMaterial;
				Crypto.InitializeDecryption();
				while (BytesToProcess > 0)
				{
					InputSize = Source.Read(InputBuffer, 0, (int)(SBUtils.__Global.Min(16384, BytesToProcess)));
					BytesToProcess -= InputSize;
					State.OutSize = 16384;
					// OutSize is reset to the buffer capacity before each call because
					// DecryptUpdate overwrites it with the bytes actually produced.
					Crypto.DecryptUpdate(InputBuffer, 0, InputSize, ref State.OutBuffer, 0, ref State.OutSize);
					if (State.OutSize > 0)
						ProcessDecryptedBlock(ref State);
				}
				State.OutSize = 16384;
				Crypto.FinalizeDecryption(ref State.OutBuffer, 0, ref State.OutSize);
				if (State.OutSize > 0)
					ProcessDecryptedBlock(ref State);
				// When the hash budget was never used up, as with the non-1K type, the checksum is
				// checked once, after the final block.
				if (State.BytesToHashLeft > 0)
					VerifyChecksum(ref State);
			}
			finally
			{
				Object __tmpCrypto = Crypto;
				SBUtils.__Global.FreeAndNil(ref __tmpCrypto);
				Crypto = (TElSymmetricCrypto)__tmpCrypto;
				Object __tmpKeyMaterial = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref __tmpKeyMaterial);
				KeyMaterial = (TElSymmetricKeyMaterial)__tmpKeyMaterial;
				Object __tmpHashFunc = State.HashFunc;
				SBUtils.__Global.FreeAndNil(ref __tmpHashFunc);
				State.HashFunc = (TElHashFunction)__tmpHashFunc;
				SBZlib.__Global.FinalizeDecompressionEx(ref State.ZlibCtx);
			}
			// Inflated output shorter than the entry's recorded size is rejected; longer output is
			// cut to that size, with the position pulled back first so it stays within the new
			// length.
			if (State.Dest.Length < State.FileEntry.Size)
				throw new SBOfficeCommon.EElOfficeSecurityError(733457, "Invalid file entry size value");
			if (State.Dest.Position > State.FileEntry.Size)
				State.Dest.Position = State.FileEntry.Size;
			State.Dest.SetLength(State.FileEntry.Size);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref InputBuffer);
			SBUtils.__Global.ReleaseArray(ref State.OutBuffer);
		}
	}
	
	/// <summary>
	/// Deflates Source at level 6, encrypts the compressed bytes into Dest and stores the
	/// uncompressed size and the checksum in the entry.
	/// </summary>
	protected internal override void EncryptStream(System.IO.Stream Source, System.IO.Stream Dest, TElOpenOfficeXMLManifestFileEntry FileEntry)
	{
		TElSymmetricCrypto Crypto;
		TElSymmetricKeyMaterial KeyMaterial;
		TElHashFunction HashFunc;
		TZlibContext ZlibCtx = new SBZlib.TZlibContext();
		byte[] InputBuffer = null;
		byte[] OutBuffer = null;
		int InSize;
		uint OutSize;
		// Encryption data is generated only when the entry has no salt; an existing salt, IV and
		// algorithm settings are reused.
		if ((FileEntry.EncryptionData.KeyDerivation.Salt != null ? FileEntry.EncryptionData.KeyDerivation.Salt.Length : 0) == 0)
			GenerateEncryptionData(FileEntry);
		try
		{
			FileEntry.Size = (int)(Source.Length - Source.Position);
			SBUtils.__Global.SetLength(ref InputBuffer, 16908);
			
			SBUtils.__Global.SetLength(ref OutBuffer, 16908);
			
			long BytesToProcess = Source.Length - Source.Position;
			long BytesToHash;
			if (SBOfficeSecurity.__Global.OpenOfficeChecksumStringIs1K(FileEntry.EncryptionData.ChecksumType))
				BytesToHash = 1024;
			else
				BytesToHash = Int32.MaxValue;
			SBZlib.__Global.InitializeCompressionEx(ref ZlibCtx, 6);
			HashFunc = new TElHashFunction(SBOfficeSecurity.__Global.OpenOfficeChecksumStringToAlgorithm(FileEntry.EncryptionData.ChecksumType),
				(TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
			KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
			Crypto = GetSymmetricCrypto(FileEntry);
			try
			{
				KeyMaterial.Key = GenerateEncryptionKey(FileEntry);
				KeyMaterial.IV = FileEntry.EncryptionData.Algorithm.IV;
				Crypto.KeyMaterial = KeyMaterial;
				Crypto.InitializeEncryption();
				while (BytesToProcess > 0)
				{
					InSize = Source.Read(InputBuffer, 0, (int)(SBUtils.__Global.Min(16384, BytesToProcess)));
					BytesToProcess -= InSize;
					OutSize = (uint)(OutBuffer != null ? OutBuffer.Length : 0);
					// The compressed chunk goes into OutBuffer, which frees InputBuffer to receive
					// the ciphertext.
					SBZlib.__Global.CompressEx(ref ZlibCtx, InputBuffer, (uint)(InSize), ref OutBuffer, ref OutSize,
						false);
					// The checksum covers the compressed bytes, capped at 1024 for 1K types, which
					// matches what DecryptStream hashes.
					if (BytesToHash > 0)
					{
						int HashSize = (int)(SBUtils.__Global.Min(OutSize, BytesToHash));
						HashFunc.Update(OutBuffer, 0, HashSize);
						BytesToHash -= HashSize;
					}
					InSize = (InputBuffer != null ? InputBuffer.Length : 0);
					Crypto.EncryptUpdate(OutBuffer, 0, (int)OutSize, ref InputBuffer, 0, ref InSize);
					Dest.Write(InputBuffer, 0, InSize);
				}

				OutSize = (uint)(OutBuffer != null ? OutBuffer.Length : 0);
				// The compressor's remaining output is flushed and hashed before Finish, so the
				// checksum covers the full stream.
				SBZlib.__Global.FinalizeCompressionEx(ref ZlibCtx, ref OutBuffer, ref OutSize);
				if (BytesToHash > 0 && OutSize != 0)
				{
					int HashSize = (int)(SBUtils.__Global.Min((long)(OutSize), BytesToHash));
					HashFunc.Update(OutBuffer, 0, HashSize);
				}
				FileEntry.EncryptionData.Checksum = HashFunc.Finish();

				InSize = (InputBuffer != null ? InputBuffer.Length : 0);
				Crypto.EncryptUpdate(OutBuffer, 0, (int)OutSize, ref InputBuffer, 0, ref InSize);
				Dest.Write(InputBuffer, 0, InSize);
				InSize = (InputBuffer != null ? InputBuffer.Length : 0);
				// Flushes the cipher's last block, which includes padding in CBC mode.
				Crypto.FinalizeEncryption(ref InputBuffer, 0, ref InSize);
				if (InSize > 0)
					Dest.Write(InputBuffer, 0, InSize);
			}
			finally
			{
				Object __tmpCrypto = Crypto;
				SBUtils.__Global.FreeAndNil(ref __tmpCrypto);
				Crypto = (TElSymmetricCrypto)__tmpCrypto;
				Object __tmpKeyMaterial = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref __tmpKeyMaterial);
				KeyMaterial = (TElSymmetricKeyMaterial)__tmpKeyMaterial;
				Object __tmpHashFunc = HashFunc;
				SBUtils.__Global.FreeAndNil(ref __tmpHashFunc);
				HashFunc = (TElHashFunction)__tmpHashFunc;
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref InputBuffer);
			SBUtils.__Global.ReleaseArray(ref OutBuffer);
		}
	}
	
	/// <summary>
	/// Defaults: checksum 28932, cipher 28688, start-key hash 28929, empty password.
	/// </summary>
	public TElOpenOfficeEncryptionHandler(TSBComponentBase Owner)
		: base(Owner)
	{
		FChecksumAlgorithm = 28932;
		FEncryptionAlgorithm = 28688;
		FStartKeyGenerationAlgorithm = 28929;
		FPassword = "";
		FPasswordChecked = false;
		FPasswordValid = false;
		FPackage = null;
		FFileEntryToCheck = null;
	}
	
	public TElOpenOfficeEncryptionHandler()
		: this((TSBComponentBase)null)
	{
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FPassword, true);
		FPackage = null;
		FFileEntryToCheck = null;
		base.Destroy();
	}
	
	public override string GetName()
	{
		string result = "OpenOffice Encryption";
		return result;
	}
	
	/// <summary>
	/// Restores the default checksum and cipher, clears the password, the cached check and the
	/// package links. The start-key algorithm is kept.
	/// </summary>
	public override void Reset()
	{
		FChecksumAlgorithm = 28932;
		FEncryptionAlgorithm = 28688;
		FPassword = "";
		FPasswordChecked = false;
		FPasswordValid = false;
		FPackage = null;
		FFileEntryToCheck = null;
	}
	
	/// <summary>
	/// Checks the password by fully decrypting the chosen entry into memory. Any error that
	/// DefaultExceptionHandler does not rethrow, such as a checksum mismatch, means the password is
	/// invalid.
	/// </summary>
	public bool IsPasswordValid()
	{
		System.IO.Stream Source;
		System.IO.MemoryStream Dest;
		bool result;
		if (FPasswordChecked)
		{
			result = FPasswordValid;
			return result;
		}
		// With no encrypted entry the answer is false and is not cached.
		if (FFileEntryToCheck == null)
		{
			result = false;
			return result;
		}
		result = true;
		Source = FPackage.GetStream(FFileEntryToCheck.FullPath);
		Dest = new System.IO.MemoryStream();
		try
		{
			try
			{
				DecryptStream(Source, Dest, FFileEntryToCheck);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				result = false;
			}
		}
		finally
		{
			Object __tmpDest = Dest;
			SBUtils.__Global.FreeAndNil(ref __tmpDest);
			Dest = (System.IO.MemoryStream)__tmpDest;
			FPackage.CloseStream(Source);
		}
		// The result is cached until SetPassword clears it.
		FPasswordValid = result;
		FPasswordChecked = true;
		return result;
	}
	
	public int ChecksumAlgorithm
	{
		get { return FChecksumAlgorithm; }
		set { SetChecksumAlgorithm(value); }
	}
	
	public int EncryptionAlgorithm
	{
		get { return FEncryptionAlgorithm; }
		set { SetEncryptionAlgorithm(value); }
	}
	
	public int StartKeyGenerationAlgorithm
	{
		get { return FStartKeyGenerationAlgorithm; }
		set { SetStartKeyGenerationAlgorithm(value); }
	}
	
	public string Password
	{
		get { return FPassword; }
		set { SetPassword(value); }
	}
	
	public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
	{
		return TElOpenOfficeEncryptionHandler.MetaClass.Instance;
	}
	
}

}
