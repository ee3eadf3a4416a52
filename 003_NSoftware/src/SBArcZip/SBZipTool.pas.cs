/*
 * Defines processing units for ZIP entries. Each unit derives from TElZipProcessingUnit and
 * follows the same lifecycle: InitializeProcessing, then any number of ProcessBlock calls, then
 * FinalizeProcessing, with results passed onward through DoOutputData. The Deflate, BZip2 and LZMA
 * compressing units update the CRC-32 over uncompressed input and keep a per-entry library context
 * between those calls. The hashing unit passes data through unchanged while computing one digest
 * for each distinct signature hash algorithm of the entry. The two password-based units look up a
 * password the same way, preferring a stored password over the OnPasswordNeeded event, and the
 * WinZip AES encrypting unit closes each entry by writing a truncated HMAC.
 */
using System;
using System.IO;
using SBUtils;
using System.Security;
using SBBaseClasses;
using SBConstants;
using SBPublicTypes;
using SBStrUtils;
using SBTSUtils;
using SBLog;
using SBDPUtils;
using SBCryptoProvManager;
using SBCryptoProv;
using SBCertChain;
using SBCustomCertStorage;
using SBCustomCertStorageUtils;
using SBMessages;
using SBZlibConst;
using SBZlib;
using SBBzip2Const;
using SBBzip2;
using SBLzmaConst;
using SBLzma;
using SBZipConst;
using SBZipUtils;
using SBCDP;
using SBCDPRulesEngine;
using SBX509Extensions;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBX509Utils;
using SBTFXParser;
using SBX509Cache;

using SBRandom;
using SBLists;
using SBRandomPool;
using SBPGP;


namespace SBArcZip
{
	  /// <summary>
	  /// Holds the password lookup, cipher selection and key derivation that are shared by
	  /// subclasses; it has no ProcessBlock of its own.
	  /// </summary>
	  internal class TElZipStrongEncryptionBaseUnit : TElZipProcessingUnit
	  {
	  	 /// <summary>
	  	 /// A non-empty value here takes priority over OnPasswordNeeded in DoPasswordNeeded.
	  	 /// </summary>
	  	 protected string FPassword;
		 protected TSBZipPasswordNeededEvent FOnPasswordNeeded;
		 
		 /// <summary>
		 /// Maps an algorithm identifier read from an entry to a cipher instance. Most identifiers
		 /// get CBC mode, while 0x6602, 0x6702 and 0x6801 get cmDefault. The identifiers 0x6602 and
		 /// 0x6702 produce the same cipher. Any identifier not listed returns null, so callers must
		 /// check the result before using it.
		 /// </summary>
		 protected SBSymmetricCrypto.TElSymmetricCrypto ZipCipherInstance(uint Algorithm)
		 {
		 	SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
		 	try
		 	{
		 		// Assigning the unit's provider manager makes the created cipher use the same
		 		// providers as the rest of the unit.
		 		Factory.CryptoProviderManager = FCryptoProviderManager;
		 		switch (Algorithm) 
		 		{
		 			case 0x6601:
		 				return Factory.CreateInstance(0x7002, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
		 			case 0x6602:
		 				return Factory.CreateInstance(0x7004, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
		 			case 0x6603:
		 				return Factory.CreateInstance(0x7003, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
		 			case 0x660E:
		 				return Factory.CreateInstance(0x7005, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
		 			case 0x660F:
		 				return Factory.CreateInstance(0x7006, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
		 			case 0x6610:
		 				return Factory.CreateInstance(0x7007, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
		 			case 0x6702:
		 				return Factory.CreateInstance(0x7004, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
		 			case 0x6720:
		 				return Factory.CreateInstance(0x7010, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
		 			case 0x6721:
		 				return Factory.CreateInstance(0x7011, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
		 			case 0x6801:
		 				return Factory.CreateInstance(0x7001, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
		 			default:
		 				return null;
		 		}
		 	}
		 	finally
		 	{
		 		// Only the factory is freed here; the cipher instance it created is returned to
		 		// the caller, who owns it from then on. FreeAndNil takes an object by ref, so a
		 		// local object variable is needed.
		 		object FactoryObj = Factory;
		 		SBUtils.__Global.FreeAndNil(ref FactoryObj);
		 	}
		 }
		 
		 /// <summary>
		 /// Key derivation of the strong encryption scheme: the SHA-1 hash of Data is XORed into a
		 /// 64-byte block of 0x36 and one of 0x5C, both blocks are hashed again, and the key is the
		 /// first KeyBits / 8 bytes of the two hashes joined.
		 /// </summary>
		 protected byte[] DeriveKey(byte[] Data, int KeyBits)
		 {
		 	// A null Data is hashed as an empty array rather than throwing.
		 	byte[] Hash = System.Security.Cryptography.SHA1.HashData(Data ?? new byte[0]);
		 	byte[] Inner = new byte[64];
		 	byte[] Outer = new byte[64];
		 	for (int i = 0; i < 64; i++)
		 	{
		 		Inner[i] = 0x36;
		 		Outer[i] = 0x5C;
		 	}
		 	// SHA-1 output is 20 bytes, so only the first 20 of the 64 bytes in each block are
		 	// changed; the rest stay 0x36 or 0x5C.
		 	for (int i = 0; i < Hash.Length; i++)
		 	{
		 		Inner[i] ^= Hash[i];
		 		Outer[i] ^= Hash[i];
		 	}
		 	byte[] Joined = new byte[40];
		 	System.Buffer.BlockCopy(System.Security.Cryptography.SHA1.HashData(Inner), 0, Joined, 0, 20);
		 	System.Buffer.BlockCopy(System.Security.Cryptography.SHA1.HashData(Outer), 0, Joined, 20, 20);
		 	// The length is KeyBits / 8, capped at 40. For example, KeyBits 256 gives 32 bytes:
		 	// all 20 of the inner hash plus the first 12 of the outer hash. KeyBits 128 gives 16
		 	// bytes taken from the inner hash alone. Remainder bits are dropped, and a negative
		 	// KeyBits makes the array allocation throw.
		 	byte[] Result = new byte[System.Math.Min(40, KeyBits / 8)];
		 	System.Buffer.BlockCopy(Joined, 0, Result, 0, Result.Length);
		 	return Result;
		 }
		 
		 /// <summary>
		 /// Lookup order: a stored non-empty FPassword is returned with Cancel set to true, without
		 /// calling the handler. Otherwise the OnPasswordNeeded handler decides both values. If
		 /// there is no handler, an empty passphrase is returned with Cancel set to true.
		 /// </summary>
		 protected void DoPasswordNeeded(object Param, ref string Passphrase, ref bool Cancel)
		 {
		 	if ((FPassword != null ? FPassword.Length : 0) > 0)
		 	{
		 		Passphrase = FPassword;
		 		Cancel = true;
		 	}
		 	else if (FOnPasswordNeeded != null)
		 	{
		 		FOnPasswordNeeded(this, Param, ref Passphrase, ref Cancel);
		 	}
		 	else
		 	{
		 		Passphrase = "";
		 		Cancel = true;
		 	}
		 }
		 
		 public override void Destroy()
		 {
		 	// The password string is released before the base teardown.
		 	SBUtils.__Global.ReleaseString(ref FPassword);
		 	base.Destroy();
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
	  
	  internal partial class TElZipOldStyleDecryptingUnit : TElZipProcessingUnit
	  {
	  	 /// <summary>
	  	 /// Per-entry decryption state. FHeaderData and FHeaderRead are reset at the start of every
	  	 /// entry by InitializeProcessing.
	  	 /// </summary>
	  	 protected SBZipUtils.TSBZIPEncryptionContext FCtx;
		 protected string FPassword;
		 protected byte[] FHeaderData;
		 protected bool FHeaderRead;
		 protected bool FIgnorePasswordCheck;
		 protected bool FTryAltPasswordEncoding;
		 protected TSBZipPasswordNeededEvent FOnPasswordNeeded;
		 
		 /// <summary>
		 /// Follows the same lookup order as the strong-encryption base unit: stored password, then
		 /// handler, then an empty passphrase with Cancel set to true.
		 /// </summary>
		 protected void DoPasswordNeeded(object Param, ref string Passphrase, ref bool Cancel)
		 {
		 	if ((FPassword != null ? FPassword.Length : 0) > 0)
		 	{
		 		Passphrase = FPassword;
		 		Cancel = true;
		 	}
		 	else if (FOnPasswordNeeded != null)
		 	{
		 		FOnPasswordNeeded(this, Param, ref Passphrase, ref Cancel);
		 	}
		 	else
		 	{
		 		Passphrase = "";
		 		Cancel = true;
		 	}
		 }
		 
		 /// <summary>
		 /// Defaults: empty password and header buffer, header not yet read, and both
		 /// password-check options off.
		 /// </summary>
		 public TElZipOldStyleDecryptingUnit() : base()
		 {
		 	FIgnorePasswordCheck = false;
		 	FPassword = "";
		 	FHeaderRead = false;
		 	FHeaderData = SBUtils.__Global.EmptyArray();
		 	FTryAltPasswordEncoding = false;
		 }
		 
		 public override void Destroy()
		 {
		 	SBUtils.__Global.ReleaseArray(ref FHeaderData);
		 	SBUtils.__Global.ReleaseString(ref FPassword);
		 	base.Destroy();
		 }
		 
		 public override void InitializeProcessing()
		 {
		 	base.InitializeProcessing();
		 	// The check runs after the base initialization and only when the manager is the
		 	// FIPS-compliant type. Any other manager, or none, lets processing continue.
		 	if ((FCryptoProviderManager != null) && (FCryptoProviderManager is SBCryptoProvManager.TElFIPSCompliantCryptoProviderManager))
		 	{
		 		throw new SBZipUtils.EElZipError(124956, "Old-style encryption is not available in FIPS mode");
		 	}
		 	// Clears the header buffer so that each entry's header is read from scratch rather
		 	// than reusing the previous entry's bytes.
		 	SBUtils.__Global.SetLength(ref FHeaderData, 0);
		 	FHeaderRead = false;
		 }
		 
		 public override void FinalizeProcessing()
		 {
		 	base.FinalizeProcessing();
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
		 
		 public bool HeaderRead
		 {
		 	get
		 	{
		 		return FHeaderRead;
		 	}
		 }
		 
		 public bool IgnorePasswordCheck
		 {
		 	get
		 	{
		 		return FIgnorePasswordCheck;
		 	}
		 	set
		 	{
		 		FIgnorePasswordCheck = value;
		 	}
		 }
		 
		 public bool TryAltPasswordEncoding
		 {
		 	get
		 	{
		 		return FTryAltPasswordEncoding;
		 	}
		 	set
		 	{
		 		FTryAltPasswordEncoding = value;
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
	  /// Passes data through unchanged while hashing it. When an entry is set, it computes a digest
	  /// for each distinct hash algorithm among the entry's signatures and stores it in those
	  /// signatures' ContentHash. Without an entry, it uses the single HashAlgorithm.
	  /// </summary>
	  internal class TElZipStrongEncryptionHashingUnit : TElZipProcessingUnit
	  {
	  	 internal uint FHashAlgorithm;
		 internal byte[] FHash;
		 internal SBLists.TSBDisposableObjectList FHashFunctions;
		 
		 /// <summary>
		 /// Frees each hash function before emptying the list, because Clear alone would leave the
		 /// objects unfreed. This is called on initialize, on finalize and on destroy.
		 /// </summary>
		 internal void ClearHashFunctions()
		 {
		 	for (int i = 0; i <= FHashFunctions.Count - 1; i++)
		 		((SBHashFunction.TElHashFunction)(FHashFunctions[i])).Free();
		 	FHashFunctions.Clear();
		 }
		 
		 public TElZipStrongEncryptionHashingUnit() : base()
		 {
		 	FHashFunctions = new SBLists.TSBDisposableObjectList();
		 	FHash = SBUtils.__Global.EmptyArray();
		 }
		 
		 public override void Destroy()
		 {
		 	// Finalizing first writes digests into any entry still being processed, before the
		 	// hash functions are freed below.
		 	if (FProcessingInProgress)
		 		FinalizeProcessing();
		 	ClearHashFunctions();
		 	object HashFunctionsObj = FHashFunctions;
		 	SBUtils.__Global.FreeAndNil(ref HashFunctionsObj);
		 	FHashFunctions = (SBLists.TSBDisposableObjectList)HashFunctionsObj;
		 	SBUtils.__Global.ReleaseArray(ref FHash);
		 	base.Destroy();
		 }
		 
		 public override void InitializeProcessing()
		 {
		 	int i;
		 	int j;
		 	int Algorithm;
		 	SBHashFunction.TElHashFunction HashFunction;
		 	base.InitializeProcessing();
		 	ClearHashFunctions();
		 	// With an entry, one hash function is created for each distinct algorithm. For
		 	// example, three signatures where two share an algorithm give two functions.
		 	// Algorithms that map to SB_ALGORITHM_UNKNOWN are skipped.
		 	if (FProcessingEntry != null)
		 	{
		 		for (i = 0; i <= FProcessingEntry.SignatureCount - 1; i++)
		 		{
		 			Algorithm = SBZipUtils.__Global.ZipHashAlgorithmToSBB((int)(FProcessingEntry.Signatures[i].HashAlgorithm));
		 			// Marking an already present algorithm as unknown is how duplicates are
		 			// skipped by the check below.
		 			for (j = 0; j <= FHashFunctions.Count - 1; j++)
		 			{
		 				if (((SBHashFunction.TElHashFunction)(FHashFunctions[j])).Algorithm == Algorithm)
		 				{
		 					Algorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
		 					break;
		 				}
		 			}
		 			if (Algorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
		 			{
		 				HashFunction = new SBHashFunction.TElHashFunction(Algorithm, (SBCryptoProv.TElCPParameters)(null), FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)(null));
		 				FHashFunctions.Add(HashFunction);
		 			}
		 		}
		 	}
		 	else
		 	{
		 		// Without an entry, FHashAlgorithm alone is used. An unmapped value leaves the
		 		// list empty, so no hashing is done and FHash is left unchanged.
		 		Algorithm = SBZipUtils.__Global.ZipHashAlgorithmToSBB((int)(FHashAlgorithm));
		 		if (Algorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
		 		{
		 			HashFunction = new SBHashFunction.TElHashFunction(Algorithm, (SBCryptoProv.TElCPParameters)(null), FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)(null));
		 			FHashFunctions.Add(HashFunction);
		 		}
		 	}
		 }
		 
		 public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		 {
		 	int i;
		 	// Every hash function sees the same bytes, and the block is then forwarded unchanged.
		 	// Empty blocks are neither hashed nor forwarded.
		 	if (Size > 0)
		 	{
		 		for (i = 0; i <= FHashFunctions.Count - 1; i++)
		 			((SBHashFunction.TElHashFunction)(FHashFunctions[i])).Update(Buffer, Index, Size);
		 		DoOutputData(Buffer, (int)Index, (int)Size);
		 	}
		 }
		 
		 public override void FinalizeProcessing()
		 {
		 	int i;
		 	int j;
		 	int Algorithm;
		 	for (i = 0; i <= FHashFunctions.Count - 1; i++)
		 	{
		 		// FHash is overwritten on each pass, so the Hash property read below returns this
		 		// function's digest. After the loop, FHash holds the digest of the last function
		 		// in the list.
		 		FHash = ((SBHashFunction.TElHashFunction)(FHashFunctions[i])).Finish();
		 		if (FProcessingEntry != null)
		 		{
		 			for (j = 0; j <= FProcessingEntry.SignatureCount - 1; j++)
		 			{
		 				Algorithm = SBZipUtils.__Global.ZipHashAlgorithmToSBB((int)(FProcessingEntry.Signatures[j].HashAlgorithm));
		 				if (Algorithm == ((SBHashFunction.TElHashFunction)(FHashFunctions[i])).Algorithm)
		 				{
		 					// Every signature whose algorithm matches receives the same digest,
		 					// including signatures that were skipped as duplicates during
		 					// initialization.
		 					FProcessingEntry.Signatures[j].ContentHash = Hash;
		 				}
		 			}
		 		}
		 	}
		 	// The functions are already finished here, so they are freed so that the next entry
		 	// starts with a fresh list.
		 	ClearHashFunctions();
		 	base.FinalizeProcessing();
		 }
		 
		 public uint HashAlgorithm
		 {
		 	get
		 	{
		 		return FHashAlgorithm;
		 	}
		 	set
		 	{
		 		FHashAlgorithm = value;
		 	}
		 }
		 
		 public byte[] Hash
		 {
		 	get
		 	{
		 		return FHash;
		 	}
		 }
	  }

	  /// <summary>
	  /// Adds no members. Each constructor passes its arguments unchanged to the matching
	  /// EElZipError constructor, so only the exception type tells a cancellation apart.
	  /// </summary>
	  internal class EElZipOperationCancelledError : SBZipUtils.EElZipError
	  {
	  	 public EElZipOperationCancelledError(string AMessage) : base(AMessage)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
	  }
	  
	  /// <summary>
	  /// Compresses entry data with zlib at FCompressionLevel (default 6). The CRC-32 is computed
	  /// over the uncompressed input.
	  /// </summary>
	  internal class TElZipDeflateCompressingUnit : TElZipProcessingUnit
	  {
	  	 protected SBZlib.TZlibContext FZLibCtx;
		 protected uint FCompressionLevel;
		 protected bool FDeflate64;
		 
		 public TElZipDeflateCompressingUnit() : base()
		 {
		 	FCompressionLevel = 6;
		 	FDeflate64 = false;
		 }
		 
		 public override void InitializeProcessing()
		 {
		 	base.InitializeProcessing();
		 	// Deflate64 is chosen by passing 16 instead of 15 as the last argument of
		 	// InitializeCompressionEx. The choice is made once per entry, so changing Deflate64
		 	// during processing has no effect until the next initialization.
		 	if (!FDeflate64)
		 	{
		 		SBZlib.__Global.InitializeCompressionEx(ref FZLibCtx, (int)FCompressionLevel, 15);
		 	}
		 	else
		 	{
		 		SBZlib.__Global.InitializeCompressionEx(ref FZLibCtx, (int)FCompressionLevel, 16);
		 	}
		 }
		 
		 public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		 {
		 	byte[] output = null;
		 	byte[] tmp;
		 	uint outputSize;
		 	if (Size > 0)
		 	{
		 		UpdateCRC32(Buffer, Index, Size);
		 		// The output buffer is sized as input plus 32768 + 512 bytes. For example, a
		 		// 1000-byte block gets a 34280-byte buffer. After the call, outputSize holds the
		 		// number of bytes actually produced.
		 		outputSize = (uint)(Size + 32768 + 512);
		 		SBUtils.__Global.SetLength(ref output, (int)outputSize);
		 		// CompressEx is given no start offset, so a block that does not start at index 0
		 		// is first copied into its own array.
		 		if (Index > 0)
		 		{
		 			tmp = SBStrUtils.__Global.Copy(Buffer, Index, Size);
		 			SBZlib.__Global.CompressEx(ref FZLibCtx, tmp, (uint)Size, ref output, ref outputSize, false);
		 			SBUtils.__Global.ReleaseArray(ref tmp);
		 		}
		 		else
		 		{
		 			SBZlib.__Global.CompressEx(ref FZLibCtx, Buffer, (uint)Size, ref output, ref outputSize, false);
		 		}
		 		// Only the produced bytes are forwarded. A block can yield zero bytes if zlib
		 		// holds the data back until later calls or FinalizeProcessing.
		 		DoOutputData(output, 0, (int)outputSize);
		 		SBUtils.__Global.ReleaseArray(ref output);
		 	}
		 }
		 
		 public override void FinalizeProcessing()
		 {
		 	byte[] output = null;
		 	uint outputSize;
		 	// A fixed 64 KiB buffer receives the flushed remainder of the stream. outputSize is
		 	// then updated to the length actually written.
		 	outputSize = 65536;
		 	SBUtils.__Global.SetLength(ref output, (int)outputSize);
		 	SBZlib.__Global.FinalizeCompressionEx(ref FZLibCtx, ref output, ref outputSize);
		 	DoOutputData(output, 0, (int)outputSize);
		 	SBUtils.__Global.ReleaseArray(ref output);
		 	base.FinalizeProcessing();
		 }
		 
		 public uint CompressionLevel
		 {
		 	get
		 	{
		 		return FCompressionLevel;
		 	}
		 	set
		 	{
		 		FCompressionLevel = value;
		 	}
		 }
		 
		 public bool Deflate64
		 {
		 	get
		 	{
		 		return FDeflate64;
		 	}
		 	set
		 	{
		 		FDeflate64 = value;
		 	}
		 }

	  }
	  
	  /// <summary>
	  /// Compresses entry data with BZip2 (default level 9). Compressed output reaches DoOutputData
	  /// through the ComprOutput callback rather than through a returned buffer.
	  /// </summary>
	  internal class TElZipBZip2CompressingUnit : TElZipProcessingUnit
	  {
	  	 protected SBBzip2.TBzip2Context FBZip2Ctx;
		 protected uint FCompressionLevel;
		 /// <summary>
		 /// The library calls this for each chunk it produces. Returning true always lets
		 /// compression continue.
		 /// </summary>
		 protected bool ComprOutput(byte[] Buffer, int StartIndex, int Size, object Param)
		 {
		 	bool result = false;
		 	DoOutputData(Buffer, StartIndex, Size);
		 	result = true;
		 	return result;
		 }
		 
		 public TElZipBZip2CompressingUnit() : base()
		 {
		 	FCompressionLevel = 9;
		 }
		 
		 public override void InitializeProcessing()
		 {
		 	base.InitializeProcessing();
		 	// The level comes from CompressionLevel at the time of initialization.
		 	SBBzip2.__Global.InitializeCompression(ref FBZip2Ctx, (int)FCompressionLevel, 0, 30);
		 }
		 
		 public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		 {
		 	if (Size > 0)
		 	{
		 		UpdateCRC32(Buffer, Index, Size);
		 		// The CRC is updated before compressing so that it covers the uncompressed bytes.
		 		// The callback may run zero or more times during this call.
		 		SBBzip2.__Global.Compress(ref FBZip2Ctx, Buffer, (int)Index, (uint)Size, new SBBzip2.TSBBzip2OutputFunc(ComprOutput), null);
		 	}
		 }
		 
		 public override void FinalizeProcessing()
		 {
		 	SBBzip2.__Global.FinalizeCompression(ref FBZip2Ctx, new SBBzip2.TSBBzip2OutputFunc(ComprOutput), null);
		 	base.FinalizeProcessing();
		 }
		 
		 public uint CompressionLevel
		 {
		 	get
		 	{
		 		return FCompressionLevel;
		 	}
		 	set
		 	{
		 		FCompressionLevel = value;
		 	}
		 }
	  }
	  
	  /// <summary>
	  /// Compresses with LZMA by pulling input from InputStream through DoInputData rather than
	  /// from the blocks given to ProcessBlock.
	  /// </summary>
	  internal class TElZipLzmaCompressingUnit : TElZipProcessingUnit
	  {
	  	 protected SBLzma.TLzmaContext FLzmaCtx;
		 protected Stream FInputStream;
		 protected TSBLzmaOnProgressFunc DoProgressFunc;
		 protected SBLzma.TSBLzmaInputFunc DoInputFunc;
		 protected SBLzma.TSBLzmaOutputFunc DoOutputFunc;
		 protected uint FCompressionLevel;
		 
		 public TElZipLzmaCompressingUnit() : base()
		 {
		 	// Connects the LZMA input and output callbacks to this unit's DoInputData and the base
		 	// DoOutputData.
		 	TElZipLzmaCompressingUnit parent = this;
		 	parent.DoInput = new SBLzma.TSBLzmaInputFunc(DoInputData);
		 	parent.DoOutput = new SBLzma.TSBLzmaOutputFunc(DoOutputData);
		 	FCompressionLevel = 5;
		 }
		 
		 public override void Destroy()
		 {
		 	// The stream reference is only dropped, not closed.
		 	FInputStream = null;
		 	base.Destroy();
		 }
		 
		 public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		 {
		 	 if (Size > 0)
		 	 {
		 		// The block contents are not used. The stream is rewound and the entire stream is
		 		// compressed in one call, so InputStream must hold the whole entry.
		 		InputStream.Position = 0;
		 		SBLzma.__Global.Compress(ref FLzmaCtx);
		 		// Size is reported back as the entry's full file size, because the whole file was
		 		// consumed, not just this block.
		 		Size = (int)ProcessingEntry.GetFileSize();
		 	}
		 }
		 
		 public override void FinalizeProcessing()
		 {
		 	SBLzma.__Global.FinalizeCompression(ref FLzmaCtx);
		 	base.FinalizeProcessing();
		 }
		 
		 /// <summary>
		 /// Reads up to Size bytes into Buffer at index and updates the CRC over the bytes actually
		 /// read. It returns 0 when no stream is set, which the caller sees as end of input.
		 /// </summary>
		 public int DoInputData(byte[] Buffer, int index, int Size)
		 {
			 TElZipLzmaCompressingUnit parent = this;

		 	int result = 0;
		 	if (parent.InputStream != null)
		 	{
		 		result = parent.InputStream.Read(Buffer, index, Size);
		 		UpdateCRC32(Buffer, index, result);
		 	}
		 	return result;
		 }
		 
		 #region Properties
		 public uint CompressionLevel
		 {
		 	get
		 	{
		 		return FCompressionLevel;
		 	}
		 	set
		 	{
		 		FCompressionLevel = value;
		 	}
		 }
		 
		 public Stream InputStream
		 {
		 	get
		 	{
		 		return FInputStream;
		 	}
		 	set
		 	{
		 		FInputStream = value;
		 	}
		 }
		 
		 public TSBLzmaOnProgressFunc DoProgress
		 {
		 	get
		 	{
		 		return DoProgressFunc;
		 	}
		 	set
		 	{
		 		DoProgressFunc = value;
		 	}
		 }
		 
		 public SBLzma.TSBLzmaInputFunc DoInput
		 {
		 	get
		 	{
		 		return DoInputFunc;
		 	}
		 	set
		 	{
		 		DoInputFunc = value;
		 	}
		 }
		 
		 public SBLzma.TSBLzmaOutputFunc DoOutput
		 {
		 	get
		 	{
		 		return DoOutputFunc;
		 	}
		 	set
		 	{
		 		DoOutputFunc = value;
		 	}
		 }
		#endregion 
	  }

	 /// <summary>
	 /// Completes WinZip AES encryption for an entry. The salt length is chosen from the entry's
	 /// key size, and finalization appends a 10-byte HMAC and releases the cipher and HMAC
	 /// contexts.
	 /// </summary>
	 internal class TElZipWinZipAesEncryptingUnit : TElZipWinZipAesBaseUnit
	 {
	 	protected bool FHeaderWritten;
		protected  int FSaltSize;
		
		public TElZipWinZipAesEncryptingUnit() : base()
		{
			FHeaderWritten = false;
			FSaltSize = 0;
		}
		
		public override void Destroy()
		{
			if (FProcessingInProgress)
				FinalizeProcessing();
			base.Destroy();
		}
		
		public override void InitializeProcessing()
		{
			base.InitializeProcessing();
			// The salt length is the key size divided by 16: 128 gives 8, 192 gives 12 and 256
			// gives 16 bytes. Any other key size throws before any output is produced.
			if (FProcessingEntry.WinZipAesKeySize == 128)
				FSaltSize = 8;
			else
				if (FProcessingEntry.WinZipAesKeySize == 192)
					FSaltSize = 12;
				else
					if (FProcessingEntry.WinZipAesKeySize == 256)
						FSaltSize = 16;
					else
						throw new SBZipUtils.EElZipError(124944, "Invalid key size");
			FHeaderWritten = false;
		}
		
		public override void FinalizeProcessing()
		{
			byte[] PV = null;
			int Size;
			object Obj;
			// If no data block ever arrived, ProcessBlock is called once with an empty buffer so
			// that the entry still goes through it before the HMAC is finished.
			if (!FHeaderWritten)
			{
				Size = 0;
				SBUtils.__Global.SetLength(ref PV, 0);
				ProcessBlock(PV, 0, ref Size);
			}
			PV = FHMACCtx.Finish();
			// Only the first 10 bytes of the HMAC result are written after the encrypted data.
			DoOutputData(PV, 0, 10);
			SBUtils.__Global.ReleaseArray(ref PV);
			// Each context and key is freed and its field set to null. This is done through an
			// object temporary because FreeAndNil takes an object by ref.
			Obj = FHMACCtx;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FHMACCtx = (SBHashFunction.TElHashFunction)Obj;
			Obj = FHMACKey;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FHMACKey = (SBHashFunction.TElHMACKeyMaterial)Obj;
			Obj = FAESCtx;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAESCtx = (SBSymmetricCrypto.TElSymmetricCrypto)Obj;
			Obj = FAESKey;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAESKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Obj;
			base.FinalizeProcessing();
		}
	}
}
