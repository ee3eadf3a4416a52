/*
 * Implements RC4 password encryption for binary Word and Excel documents of encryption version
 * 1.1. GenerateEncryptionKey turns the password, a random 16-byte salt and a block number into a
 * 16-byte RC4 key. The block-0 key encrypts a random verifier and its hash; SaveToStream writes
 * that data and LoadFromStream reads it back. IsPasswordValid decrypts the two values to test the
 * password, and DecryptBlock and EncryptBlock then process stream data in 512- or 1024-byte
 * blocks, re-keying RC4 at each block boundary. ResetBlock must run before either block method,
 * because it sets the buffer sizes, the starting block and the bytes left in that block.
 */
using System;
using System.IO;
using System.Text;
using SBUtils;
namespace SBOfficeSecurity {
public class TElOfficeBinaryRC4EncryptionHandler : SBOffice.TElOfficeBinaryCustomEncryptionHandler {
	/// <summary>
	/// Algorithm ids passed to every hash and RC4 constructor in this class.
	/// </summary>
	private const int HashAlgorithmId = 28930;
	private const int RC4AlgorithmId = 28673;
	/// <summary>
	/// Cipher and key material shared by DecryptBlock and EncryptBlock, created on the first block
	/// call; FKeyMaterial.Key holds the key of the block being processed.
	/// </summary>
	private SBSymmetricCrypto.TElRC4SymmetricCrypto FCrypto;
	private SBSymmetricCrypto.TElSymmetricKeyMaterial FKeyMaterial;
	/// <summary>
	/// Reused by GenerateEncryptionKey and created there on first use.
	/// </summary>
	private SBHashFunction.TElHashFunction FHashFunc;
	/// <summary>
	/// An empty salt means no encryption info exists yet: EncryptBlock and SaveToStream then
	/// generate it, and IsPasswordValid throws.
	/// </summary>
	private byte[] FSalt;
	private byte[] FEncryptedVerifier;
	private byte[] FEncryptedVerifierHash;
	private String FPassword;
	/// <summary>
	/// Key cached for FBlock; once it is emptied, the block loops derive a new key and
	/// re-initialize the cipher.
	/// </summary>
	private byte[] FEncryptionKey;
	/// <summary>
	/// FBlock is the current block number, FBlockCount the bytes still left in it, and FBlockSize
	/// the block length set by ResetBlock.
	/// </summary>
	private uint FBlock;
	private long FBlockCount;
	private int FBlockSize;
	private byte[] FBlockInBuffer;
	private byte[] FBlockOutBuffer;
	/// <summary>
	/// FPasswordValid is meaningful only while FPasswordChecked is true; SetPassword and Reset
	/// clear that flag.
	/// </summary>
	private bool FPasswordValid;
	private bool FPasswordChecked;
	private void GenerateEncryptionInfo() {
		byte[] tmp = null;
		byte[] calculatedVerifierHash = null;
		try {
			// A fresh 16-byte salt and a random 16-byte verifier in tmp; the verifier itself is
			// never stored, only its encrypted form.
			SBUtils.__Global.SetLength(ref FSalt, 16);
			tmp = new byte[16];
			SBRandom.__Global.SBRndGenerate(ref FSalt, FSalt.Length);
			SBRandom.__Global.SBRndGenerate(ref tmp, tmp.Length);
			SBHashFunction.TElHashFunction hashFunction = new SBHashFunction.TElHashFunction(HashAlgorithmId, (SBCryptoProv.TElCPParameters)null, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try {
				// Hash of the plaintext verifier, which IsPasswordValid later recomputes and
				// compares.
				hashFunction.Update(tmp, 0, tmp.Length);
				calculatedVerifierHash = hashFunction.Finish();
			} finally {
				object obj = hashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			SBSymmetricCrypto.TElSymmetricKeyMaterial cryptoKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			SBSymmetricCrypto.TElRC4SymmetricCrypto crypto = new SBSymmetricCrypto.TElRC4SymmetricCrypto(RC4AlgorithmId, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try {
				// The verifier data always uses the block-0 key.
				cryptoKeyMaterial.Key = this.GenerateEncryptionKey(0);
				crypto.KeyMaterial = cryptoKeyMaterial;
				crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				crypto.InitializeEncryption();
				SBUtils.__Global.SetLength(ref FEncryptedVerifier, tmp.Length);
				int len = FEncryptedVerifier.Length;
				// Both EncryptUpdate calls continue one RC4 keystream, verifier first and then
				// hash, so IsPasswordValid must decrypt them in the same order.
				crypto.EncryptUpdate(tmp, 0, tmp.Length, ref FEncryptedVerifier, 0, ref len);
				SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, calculatedVerifierHash == null ? 0 : calculatedVerifierHash.Length);
				len = FEncryptedVerifierHash.Length;
				crypto.EncryptUpdate(calculatedVerifierHash, 0, calculatedVerifierHash == null ? 0 : calculatedVerifierHash.Length, ref FEncryptedVerifierHash, 0, ref len);
			} finally {
				object obj = crypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				obj = cryptoKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}
		finally {
			SBUtils.__Global.ReleaseArray(ref tmp);
			SBUtils.__Global.ReleaseArray(ref calculatedVerifierHash);
		}
	}
	/// <summary>
	/// Derives the 16-byte RC4 key for one block and, when Block is the current block FBlock,
	/// caches it in FEncryptionKey, reusing the cache
	/// only while FBlock still equals Block. Callers that move to another block must clear the
	/// cache first, as ResetBlock and the block loops do.
	/// </summary>
	private byte[] GenerateEncryptionKey(uint Block) {
		byte[] result = default(byte[]);
		// Cache hit only when a key exists and the request is for the block it was cached for.
		if (FEncryptionKey != null && FEncryptionKey.Length > 0 && FBlock == Block) {
			result = FEncryptionKey;
			return result;
		}
		if (FHashFunc == null)
			FHashFunc = new SBHashFunction.TElHashFunction(HashAlgorithmId, (SBCryptoProv.TElCPParameters)null, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		else
			FHashFunc.Reset();
		byte[] pwd = null;
		try {
			// Encoding.Unicode gives UTF-16LE, so the password "ab" hashes as the four bytes 61 00
			// 62 00.
			pwd = System.Text.Encoding.Unicode.GetBytes(FPassword);
			FHashFunc.Update(pwd, 0, pwd.Length);
			byte[] digest = FHashFunc.Finish();
			FHashFunc.Reset();
			// Hashes the first 5 digest bytes followed by the whole salt, 16 times over; with a
			// 16-byte salt that is 16 × 21 = 336 bytes.
			int i = 0;
			var bound = 16 - 1;
			if (i <= bound) {
				bound++;
				do {
					FHashFunc.Update(digest, 0, 5);
					FHashFunc.Update(FSalt, 0, FSalt == null ? 0 : FSalt.Length);
					i++;
				} while (i != bound);
			}
			digest = FHashFunc.Finish();
			FHashFunc.Reset();
			// The final hash covers the first 5 bytes of the salted digest plus the block number
			// as 4 bytes, so every block gets its own key.
			FHashFunc.Update(digest, 0, 5);
			SBUtils.__Global.SetLength(ref pwd, 4);
			SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref pwd, 0, Block);
			FHashFunc.Update(pwd, 0, pwd.Length);
			digest = FHashFunc.Finish();
			// The final digest is cut or padded to 16 bytes before it is returned.
			SBUtils.__Global.SetLength(ref digest, 16);
			result = digest;
			// A key is cached only for the current block; GenerateEncryptionInfo asks for block 0
			// while FBlock is still 0, so that key gets cached.
			if (FBlock == Block)
				FEncryptionKey = SBUtils.__Global.CloneArray(result);
		}
		finally {
			SBUtils.__Global.ReleaseArray(ref pwd);
		}
		return result;
	}
	private void SetPassword(String Value) {
		// Accepts 1 to 255 characters; a new password empties the cached key and forces
		// IsPasswordValid to check again.
		if (Value == null || Value.Length <= 0)
			throw new SBOfficeCommon.EElOfficeSecurityError(733466, "Password is too short");
		if (Value.Length > 255)
			throw new SBOfficeCommon.EElOfficeSecurityError(733467, "Password is too long");
		FPassword = Value;
		FPasswordChecked = false;
		SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
	}
	public TElOfficeBinaryRC4EncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) {
		FCrypto = null;
		FKeyMaterial = null;
		FHashFunc = null;
		FSalt = SBUtils.__Global.EmptyArray();
		FEncryptedVerifier = SBUtils.__Global.EmptyArray();
		FEncryptedVerifierHash = SBUtils.__Global.EmptyArray();
		FPassword = "";
		FEncryptionKey = SBUtils.__Global.EmptyArray();
		FBlock = 0;
		FBlockCount = 0;
		FBlockSize = 0;
		FBlockInBuffer = SBUtils.__Global.EmptyArray();
		FBlockOutBuffer = SBUtils.__Global.EmptyArray();
		FPasswordValid = false;
		FPasswordChecked = false;
	}
	public TElOfficeBinaryRC4EncryptionHandler() : this(null) {
	}
	/// <summary>
	/// Frees the hash, cipher and key objects, then releases the arrays and the password before the
	/// base cleanup.
	/// </summary>
	public override void Destroy() {
		object obj = FHashFunc;
		SBUtils.__Global.FreeAndNil(ref obj);
		FHashFunc = null;
		obj = FCrypto;
		SBUtils.__Global.FreeAndNil(ref obj);
		FCrypto = null;
		obj = FKeyMaterial;
		SBUtils.__Global.FreeAndNil(ref obj);
		FKeyMaterial = null;
		SBUtils.__Global.ReleaseArray(ref FSalt);
		SBUtils.__Global.ReleaseArray(ref FEncryptedVerifier);
		SBUtils.__Global.ReleaseArray(ref FEncryptedVerifierHash);
		SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
		SBUtils.__Global.ReleaseArray(ref FBlockInBuffer);
		SBUtils.__Global.ReleaseArray(ref FBlockOutBuffer);
		SBUtils.__Global.ReleaseString(ref FPassword, true);
		base.Destroy();
	}
	public override String GetName() {
		String result = "Binary RC4 Encryption";
		return result;
	}
	/// <summary>
	/// After a Reset, the next EncryptBlock or SaveToStream generates new salt and verifier data,
	/// and IsPasswordValid throws until LoadFromStream supplies some.
	/// </summary>
	public override void Reset() {
		FPassword = "";
		FPasswordChecked = false;
		SBUtils.__Global.SetLength(ref FSalt, 0);
		SBUtils.__Global.SetLength(ref FEncryptedVerifier, 0);
		SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, 0);
		SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
	}
	public bool IsPasswordValid() {
		bool result = default(bool);
		byte[] decryptedVerifierHash = null;
		byte[] calculatedVerifierHash = null;
		byte[] digest = null;
		// This throws before the cached result is consulted, so a handler with no salt never
		// reports a password as valid.
		if (FSalt == null || FSalt.Length == 0)
			throw new SBOfficeCommon.EElOfficeSecurityError(733196, "Document is not encrypted");
		try {
			if (FPasswordChecked) {
				result = FPasswordValid;
				return result;
			}
			SBSymmetricCrypto.TElSymmetricKeyMaterial cryptoKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			SBSymmetricCrypto.TElRC4SymmetricCrypto crypto = new SBSymmetricCrypto.TElRC4SymmetricCrypto(RC4AlgorithmId, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try {
				// Uses the block-0 key, which also gets cached in FEncryptionKey when FBlock is 0.
				cryptoKeyMaterial.Key = this.GenerateEncryptionKey(0);
				crypto.KeyMaterial = cryptoKeyMaterial;
				crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				crypto.InitializeDecryption();
				// Decrypts the verifier and then the stored hash in one keystream, matching the
				// order in GenerateEncryptionInfo; calculatedVerifierHash here receives the
				// decrypted stored hash.
				SBUtils.__Global.SetLength(ref decryptedVerifierHash, FEncryptedVerifier == null ? 0 : FEncryptedVerifier.Length);
				int len = decryptedVerifierHash == null ? 0 : decryptedVerifierHash.Length;
				crypto.DecryptUpdate(FEncryptedVerifier, 0, FEncryptedVerifier == null ? 0 : FEncryptedVerifier.Length, ref decryptedVerifierHash, 0, ref len);
				SBUtils.__Global.SetLength(ref calculatedVerifierHash, FEncryptedVerifierHash == null ? 0 : FEncryptedVerifierHash.Length);
				len = calculatedVerifierHash == null ? 0 : calculatedVerifierHash.Length;
				crypto.DecryptUpdate(FEncryptedVerifierHash, 0, FEncryptedVerifierHash == null ? 0 : FEncryptedVerifierHash.Length, ref calculatedVerifierHash, 0, ref len);
			} finally {
				object obj = crypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				obj = cryptoKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			SBHashFunction.TElHashFunction hashFunction = new SBHashFunction.TElHashFunction(HashAlgorithmId, (SBCryptoProv.TElCPParameters)null, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try {
				hashFunction.Update(decryptedVerifierHash, 0, decryptedVerifierHash == null ? 0 : decryptedVerifierHash.Length);
				digest = hashFunction.Finish();
			} finally {
				object obj = hashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			// The password is valid when the hash of the decrypted verifier equals the decrypted
			// stored hash over the digest's length; the outcome stays cached until the password
			// changes or Reset runs.
			result = SBUtils.__Global.CompareMem(calculatedVerifierHash, 0, digest, 0, digest == null ? 0 : digest.Length);
			FPasswordValid = result;
			FPasswordChecked = true;
		}
		finally {
			SBUtils.__Global.ReleaseArray(ref decryptedVerifierHash);
			SBUtils.__Global.ReleaseArray(ref calculatedVerifierHash);
			SBUtils.__Global.ReleaseArray(ref digest);
		}
		return result;
	}
	protected internal override bool IsEncryptionVersionSupported(SBOfficeCommon.TSBOfficeVersion Version, SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat) {
		bool result = default(bool);
		// Accepts only the binary format at version 1.1, the same version GetEncryptionVersionInfo
		// reports.
		result = DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.sbdfBinary && Version.Major == 1 && Version.Minor == 1;
		return result;
	}
	protected internal override SBOffice.TElOfficeCustomSecurityHandler NewInstance() {
		SBOffice.TElOfficeCustomSecurityHandler result = default(SBOffice.TElOfficeCustomSecurityHandler);
		result = new SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler();
		return result;
	}
	protected internal override void LoadFromStream(Stream Stream, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType) {
		SBOfficeBinaryCore.TElOfficeEncryptionInfoV1 info = new SBOfficeBinaryCore.TElOfficeEncryptionInfoV1();
		try {
			info.LoadFromStream(Stream);
			// The handler takes the salt and verifier arrays it read, so IsPasswordValid can run
			// without generating anything.
			FSalt = info.Salt;
			FEncryptedVerifier = info.EncryptedVerifier;
			FEncryptedVerifierHash = info.EncryptedVerifierHash;
		} finally {
			object obj = info;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
	}
	protected internal override void SaveToStream(Stream Stream, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType) {
		// A handler that has only been given a password creates its salt and verifier here, before
		// anything is written.
		if (FSalt == null || FSalt.Length == 0)
			this.GenerateEncryptionInfo();
		SBOfficeBinaryCore.TElOfficeEncryptionInfoV1 info = new SBOfficeBinaryCore.TElOfficeEncryptionInfoV1();
		try {
			info.Salt = FSalt;
			info.EncryptedVerifier = FEncryptedVerifier;
			info.EncryptedVerifierHash = FEncryptedVerifierHash;
			info.SaveToStream(Stream);
		} finally {
			object obj = info;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
	}
	protected internal override SBOfficeCommon.TSBOfficeVersion GetEncryptionVersionInfo() {
		SBOfficeCommon.TSBOfficeVersion result = default(SBOfficeCommon.TSBOfficeVersion);
		result.Major = 1;
		result.Minor = 1;
		return result;
	}
	protected internal override bool CanEncrypt(SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType) {
		bool result = default(bool);
		// Only Word and Excel documents can be encrypted; any other type returns false.
		result = (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.sbodtWord ||
		DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.sbodtExcel);
		return result;
	}
	protected internal override bool IsStreamEncrypted(String Path, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType) {
		bool result = default(bool);
		// Only the listed Excel or Word stream paths are encrypted, plus any stream under
		// /_SX_DB_CUR/ in Excel; every path of any other document type is left plain.
		if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.sbodtExcel) {
			result = Path == "/Workbook" ||
			SBStrUtils.__Global.StringStartsWith(Path, "/_SX_DB_CUR/") ||
			Path == "/Revision Log";
		}
		else if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.sbodtWord) {
			result = Path == "/1Table" ||
			Path == "/0Table" ||
			Path == "/WordDocument" ||
			Path == "/Data";
		}
		else {
			result = false;
		}
		return result;
	}
	/// <summary>
	/// Nothing is kept inside an encryption stream for this scheme, so this and the storage check
	/// below always return false.
	/// </summary>
	protected internal override bool IsStreamEncryptedInEncryptionStream(String Path, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType) {
		bool result = default(bool);
		result = false;
		return result;
	}
	protected internal override bool IsStorageEncryptedInEncryptionStream(String Path, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType) {
		bool result = default(bool);
		result = false;
		return result;
	}
	protected internal override void ResetBlock(SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType, uint BlockNumber = 0, bool AutoIncrementBlock = true) {
		FBlock = BlockNumber;
		// Only auto-incrementing blocks are supported; FBlock is already set when this throws.
		if (!AutoIncrementBlock)
			throw new SBOfficeCommon.EElOfficeSecurityError(733470, "Unsupported auto increment parameter value");
		// Word uses 512-byte blocks and every other type 1024; the full size also counts as the
		// bytes left in the first block.
		if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.sbodtWord)
			FBlockSize = 512;
		else
			FBlockSize = 1024;
		FBlockCount = FBlockSize;
		SBUtils.__Global.SetLength(ref FBlockInBuffer, FBlockSize);
		SBUtils.__Global.SetLength(ref FBlockOutBuffer, FBlockSize);
		// Emptying the key makes the next block call derive the key for BlockNumber and
		// re-initialize the cipher.
		SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
	}
	protected internal override void DecryptBlock(Stream Source, Stream Dest, long Count, bool IgnoreData = false) {
		// The password check runs first, so wrong passwords fail before any data is read.
		if (!this.IsPasswordValid())
			throw new SBOfficeCommon.EElOfficeSecurityError(733444, "Invalid password");
		if (!IgnoreData && Source.Length - Source.Position < Count)
			throw new SBOfficeCommon.EElOfficeSecurityError(733460, "Insufficient data");
		if (FCrypto == null) {
			FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			FCrypto = new SBSymmetricCrypto.TElRC4SymmetricCrypto(RC4AlgorithmId, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			FCrypto.KeyMaterial = FKeyMaterial;
			FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
		}
		while (Count > 0) {
			// The FKeyMaterial check is needed because IsPasswordValid may already have cached the
			// block-0 key; without it the new cipher would never be keyed or initialized.
			if (FEncryptionKey == null || FEncryptionKey.Length == 0 || FKeyMaterial.Key == null || FKeyMaterial.Key.Length == 0) {
				FKeyMaterial.Key = this.GenerateEncryptionKey(FBlock);
				FCrypto.InitializeDecryption();
			}
			int toRead;
			// Reads never cross a block boundary. Example: with 512-byte blocks, a full current
			// block and Count 700, the first pass handles 512 bytes and moves to the next block,
			// and the second handles 188, leaving 324 in that block.
			if (FBlockCount > Count)
				toRead = (int) Count;
			else
				toRead = (int) FBlockCount;
			if (IgnoreData)
				SBUtils.__Global.FillChar(FBlockInBuffer, 0, (byte) toRead, 0);
			else
				toRead = Source.Read(FBlockInBuffer, 0, toRead);
			int destLen = FBlockSize;
			FCrypto.DecryptUpdate(FBlockInBuffer, 0, toRead, ref FBlockOutBuffer, 0, ref destLen);
			if (!IgnoreData)
				Dest.Write(FBlockOutBuffer, 0,destLen);
			Count = Count - toRead;
			FBlockCount = FBlockCount - toRead;
			// When a block is used up, the cached key is emptied and FBlock advances, so the next
			// pass starts a new RC4 keystream with that block's key.
			if (FBlockCount == 0) {
				SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
				FBlockCount = FBlockSize;
				FBlock = FBlock + 1;
			}
		}
	}
	protected internal override void EncryptBlock(Stream Source, Stream Dest, long Count, bool IgnoreData = false) {
		// Emptying the key cached while generating the info makes the loop below key and
		// initialize the new cipher.
		if (FSalt == null || FSalt.Length == 0) {
			this.GenerateEncryptionInfo();
			FEncryptionKey = null;
		}
		if (!IgnoreData && Source.Length - Source.Position < Count)
			throw new SBOfficeCommon.EElOfficeSecurityError(733460, "Insufficient data");
		if (FCrypto == null) {
			FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			FCrypto = new SBSymmetricCrypto.TElRC4SymmetricCrypto(RC4AlgorithmId, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			FCrypto.KeyMaterial = FKeyMaterial;
			FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
		}
		while (Count > 0) {
			// Only the cached key is tested here, so ResetBlock, or the empty key set just above,
			// is what starts encryption.
			if (FEncryptionKey == null || FEncryptionKey.Length == 0) {
				FKeyMaterial.Key = this.GenerateEncryptionKey(FBlock);
				FCrypto.InitializeEncryption();
			}
			int toRead;
			if (FBlockCount > Count)
				toRead = (int) Count;
			else
				toRead = (int) FBlockCount;
			if (IgnoreData)
				SBUtils.__Global.FillChar(FBlockInBuffer, toRead, (byte) 0, 0);
			else
				toRead = Source.Read(FBlockInBuffer, 0, toRead);
			int destLen = FBlockSize;
			FCrypto.EncryptUpdate(FBlockInBuffer, 0, toRead, ref FBlockOutBuffer, 0, ref destLen);
			if (!IgnoreData)
				Dest.Write(FBlockOutBuffer, 0, destLen);
			Count = Count - toRead;
			FBlockCount = FBlockCount - toRead;
			// The same block-boundary rule as in DecryptBlock: empty the key, restore the full
			// count, advance the block.
			if (FBlockCount == 0) {
				SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
				FBlockCount = FBlockSize;
				FBlock = FBlock + 1;
			}
		}
	}
	protected internal override void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value) {
		base.SetCryptoProviderManager(Value);
		// The hash object and cipher are rebuilt only if they already exist, so they use the new
		// provider manager; missing ones are created later with it.
		if (FHashFunc != null) {
			object obj = FHashFunc;
			SBUtils.__Global.FreeAndNil(ref obj);
			FHashFunc = new SBHashFunction.TElHashFunction(HashAlgorithmId, (SBCryptoProv.TElCPParameters)null, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		}
		if (FCrypto != null) {
			object obj = FCrypto;
			SBUtils.__Global.FreeAndNil(ref obj);
			obj = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref obj);
			FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			FCrypto = new SBSymmetricCrypto.TElRC4SymmetricCrypto(RC4AlgorithmId, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			FCrypto.KeyMaterial = FKeyMaterial;
			FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
		}
		// Emptying the key makes the next block call re-key the cipher, which includes a rebuilt
		// one.
		SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
	}
	public class MetaClass : SBOffice.TElOfficeBinaryCustomEncryptionHandler.MetaClass
	{
		/// <summary>
		/// Single shared instance, returned by GetMetaClass; it creates handlers with or without an
		/// owner.
		/// </summary>
		public readonly static MetaClass Instance = new MetaClass();
		protected MetaClass() : base() {}
		public override Type ActualType() {
			return typeof(TElOfficeBinaryRC4EncryptionHandler);
		}
		public override System.Object @new(SBBaseClasses.TSBComponentBase Owner) {
			return new TElOfficeBinaryRC4EncryptionHandler(Owner);
		}
		public override System.Object @new() {
			return new TElOfficeBinaryRC4EncryptionHandler();
		}
	}
	public String Password {
		get {
			return FPassword;
		}
		set {
			SetPassword(value);
		}
	}
	public override SBOffice.TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() {
		return MetaClass.Instance;
	}
}

}
