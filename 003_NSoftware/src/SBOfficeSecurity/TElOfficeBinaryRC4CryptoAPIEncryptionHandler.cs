/*
 * Implements CryptoAPI RC4 encryption for legacy binary Office documents. It reads and writes the
 * encryption header and verifier, checks a password against that verifier, and encrypts or
 * decrypts stream data in fixed-size blocks. Every RC4 key comes from GenerateEncryptionKey, which
 * first hashes the salt and password into an intermediate digest and then hashes that digest with
 * a 4-byte block number. LoadFromStream supplies the salt and verifier for decryption. When no
 * salt exists yet, SaveToStream or the first EncryptBlock call creates them through
 * GenerateEncryptionInfo. ResetBlock must run before the block methods, because it sizes the block
 * buffers and sets the byte count that drives their loops.
 */
using System;
using System.IO;
using System.Text;
using SBSymmetricCrypto;
using SBOfficeCommon;
using SBOfficeBinaryCore;
using SBOffice;
using SBUtils;
using SBHashFunction;
using SBStrUtils;
using SBRandom;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBOfficeBinaryCore.__Global;

namespace SBOfficeSecurity
{
	/// <summary>
	/// Represents the encryption handler for legacy Office formats with encryption based on CryptoAPI and RC4 symmetric encryption algorithm. 
	/// </summary>
	public class TElOfficeBinaryRC4CryptoAPIEncryptionHandler : TElOfficeBinaryCustomEncryptionHandler
	{
		/// <summary>
		/// Values that LoadFromStream requires in the header's AlgID and AlgIDHash fields and that
		/// SaveToStream writes back. The two IDs below are the library codes used to build the RC4
		/// cipher and hash objects.
		/// </summary>
		private const int cSB_BINARY_RC4_CRYPTOAPI_CIPHER = 0x6801;
		private const int cSB_BINARY_RC4_CRYPTOAPI_HASH = 0x8004;
		private const int cRC4AlgorithmID = 28673;
		private const int cSHA1AlgorithmID = 28929;
		private const string cSB_DEFAULT_OFFICE_BINARY_CRYPTOAPI_PROVIDER = "Microsoft Strong Cryptographic Provider";

		private const int cSB_ERR_NOT_YET_ENCRYPTED = 733196;
		private const int cSB_ERR_INVALID_PASSWORD = 733444;
		private const int cSB_ERR_INVALID_ENCRYPTION_HEADER_INFO = 733446;
		private const int cSB_ERR_UNSUPPORTED_ENCRYPTION_ALGORITHM = 733447;
		private const int cSB_ERR_UNSUPPORTED_HASH_ALGORITHM = 733448;
		private const int cSB_ERR_INVALID_ENCRYPTION_KEY_SIZE = 733449;
		private const int cSB_ERR_INVALID_ENCRYPTION_VERFIER_SALT_INFO = 733451;
		private const int cSB_ERR_NOT_SUPPORTED_VERIFIER_HASH_SIZE = 733458;
		private const int cSB_ERR_INVALID_KEY_LENGTH_SPECIFIED = 733459;
		private const int cSB_ERR_INSUFFICIENT_DATA = 733460;
		private const int cSB_ERR_NON_EMPTY_ENCRYPTION_PRORERTIES = 733463;
		private const int cSB_ERR_PASSWORD_TOO_SHORT = 733466;
		private const int cSB_ERR_PASSWORD_TOO_LONG = 733467;

		/// <summary>
		/// The cipher and its key material are created lazily by the first DecryptBlock or
		/// EncryptBlock call. They are kept between calls, so the RC4 keystream continues across
		/// calls within one block.
		/// </summary>
		private TElRC4SymmetricCrypto FCrypto;
		private TElSymmetricKeyMaterial FKeyMaterial;
		/// <summary>
		/// The hash object that GenerateEncryptionKey reuses; it is reset between digests.
		/// </summary>
		private TElHashFunction FHashFunc;
		private byte[] FSalt;
		private byte[] FEncryptedVerifier;
		private byte[] FEncryptedVerifierHash;
		private string FPassword;
		/// <summary>
		/// Holds the key for block FBlock. It is emptied when the block advances, on ResetBlock and
		/// on a password change, so the next block call derives a fresh key and re-initializes the
		/// cipher.
		/// </summary>
		private byte[] FEncryptionKey;
		/// <summary>
		/// Hash of salt and password, hardened when enabled. It does not depend on the block
		/// number, so it is computed once per password and reused for every block key.
		/// </summary>
		private byte[] FEncryptionKeyIntermediateDigest;
		/// <summary>
		/// FBlock is the current block number, FBlockCount the bytes left in the current block, and
		/// FBlockSize the full block length set by ResetBlock.
		/// </summary>
		private UInt32 FBlock;
		private Int64 FBlockCount;
		private int FBlockSize;
		private byte[] FBlockInBuffer;
		private byte[] FBlockOutBuffer;
		private int FKeyLength;
		/// <summary>
		/// Result of the last IsPasswordValid run; it is only meaningful while FPasswordChecked is
		/// true.
		/// </summary>
		private bool FPasswordValid;
		private bool FPasswordChecked;
		private bool FEncryptDocumentProperties;
		private bool FHardenedKeyGeneration;
		/// <summary>
		/// When false, reaching a block boundary neither bumps FBlock nor clears the key, so one
		/// RC4 keystream runs on across blocks.
		/// </summary>
		private bool FAutoIncrementBlock;

		/// <summary>
		/// Creates a random 16-byte salt and a random 16-byte verifier and hashes the verifier. It
		/// then encrypts the verifier and then its hash with one RC4 stream keyed for block 0. The
		/// hash is encrypted with the keystream that continues after the verifier's 16 bytes, so
		/// IsPasswordValid must decrypt in the same order. FPassword must be set, because the key
		/// derivation encodes it.
		/// </summary>
		private void GenerateEncryptionInfo()
		{
			byte[] tmpVerifier = null;
			byte[] tmpVerifierHash = null;

			try
			{
				SetLength(ref FSalt, 16);
				SetLength(ref tmpVerifier, 16);

				SBRndGenerate(ref FSalt, FSalt == null ? 0 : FSalt.Length);
				SBRndGenerate(ref tmpVerifier, tmpVerifier == null ? 0 : tmpVerifier.Length);

				TElHashFunction hashFunc = new TElHashFunction(cSHA1AlgorithmID, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					hashFunc.Update(tmpVerifier, 0, tmpVerifier == null ? 0 : tmpVerifier.Length);
					tmpVerifierHash = hashFunc.Finish();
				}
				finally
				{
					object tmpObj = hashFunc;
					FreeAndNil(ref tmpObj);
				}
				
				TElSymmetricKeyMaterial keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				TElRC4SymmetricCrypto crypto = new TElRC4SymmetricCrypto(cRC4AlgorithmID, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					keyMaterial.Key = GenerateEncryptionKey(0);
					crypto.KeyMaterial = keyMaterial;
					crypto.Padding = TSBSymmetricCipherPadding.cpNone;
					crypto.InitializeEncryption();

					SetLength(ref FEncryptedVerifier, tmpVerifier == null ? 0 : tmpVerifier.Length);
					int tmpSize = FEncryptedVerifier == null ? 0 : FEncryptedVerifier.Length;
					crypto.EncryptUpdate(tmpVerifier, 0, tmpVerifier == null ? 0 : tmpVerifier.Length, ref FEncryptedVerifier, 0, ref tmpSize);
					SetLength(ref FEncryptedVerifierHash, tmpVerifierHash == null ? 0 : tmpVerifierHash.Length);
					tmpSize = FEncryptedVerifierHash == null ? 0 : FEncryptedVerifierHash.Length;
					crypto.EncryptUpdate(tmpVerifierHash, 0, tmpVerifierHash == null ? 0 : tmpVerifierHash.Length, ref FEncryptedVerifierHash, 0, ref tmpSize);
				}
				finally
				{
					object tmpObj = crypto;
					FreeAndNil(ref tmpObj);
					tmpObj = keyMaterial;
					FreeAndNil(ref tmpObj);
				}
			}
			finally
			{
				ReleaseArray(ref tmpVerifier);
				ReleaseArray(ref tmpVerifierHash);
			}
		}
		
		/// <summary>
		/// Derives a block key as hash(intermediate digest + 4-byte Block), cut to the key length.
		/// It returns the cached key only when one exists and Block equals FBlock, and stores the
		/// result only in that same case. Keys for other blocks, such as block 0 for the verifier,
		/// are therefore recomputed on each call.
		/// </summary>
		private byte[] GenerateEncryptionKey(UInt32 Block )
		{
			byte[] result = null;
			byte[] tmpBytes = null;
			byte[] tmpStr = null;
			int i, j;

            byte[] s = FEncryptionKey;
            int l = (s == null ? 0 : s.Length);
            bool b = (l > 0 && FBlock == Block);
            if (b)
            {
                result = FEncryptionKey;
                return result;
            }
			if (FHashFunc == null)
				FHashFunc = new TElHashFunction(cSHA1AlgorithmID, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			else
				FHashFunc.Reset();

			
            // The intermediate digest is hash(salt + UTF-16LE password). SetPassword and Reset
            // empty it so that a new password gets hashed again.
            int l1 = (FEncryptionKeyIntermediateDigest == null ? 0 : FEncryptionKeyIntermediateDigest.Length);
			if (l1 == 0)
            {
                FHashFunc.Update(FSalt, 0, FSalt == null ? 0 : FSalt.Length);
                tmpStr = Encoding.Unicode.GetBytes(FPassword);
				FHashFunc.Update(tmpStr, 0, tmpStr == null ? 0 : tmpStr.Length);
				tmpBytes = FHashFunc.Finish();
				FHashFunc.Reset();
				// Hardening rehashes 50000 times. The loop runs i from 0 through 49999, and each
				// round hashes the 4-byte counter i followed by the previous digest.
				if (FHardenedKeyGeneration)
				{
					SetLength(ref tmpStr, 4);
                    j = 49999;
					i = 0;
                    if (i <= j)
                    {
                        j++;
                        do
                        {
						    UInt32ToBuffer(ref tmpStr, 0, (UInt32)i);
						    FHashFunc.Update(tmpStr, 0, 4);
						    FHashFunc.Update(tmpBytes);
						    tmpBytes = FHashFunc.Finish();
						    FHashFunc.Reset();
                            i++;
                        }
                        while (i != j);
                    }
                    
				}
				// Cached so that the costly hardening loop runs once per password rather than once
				// per block.
				FEncryptionKeyIntermediateDigest = tmpBytes;
			}
			else
				tmpBytes = FEncryptionKeyIntermediateDigest;
				
			FHashFunc.Update(tmpBytes);

			// tmpStr is reused as a 4-byte buffer for the block number appended to the
			// intermediate digest.
			SetLength(ref tmpStr, 4);
			UInt32ToBuffer(ref tmpStr, 0, Block);
			FHashFunc.Update(tmpStr, 0, tmpStr == null ? 0 : tmpStr.Length);

			tmpBytes = FHashFunc.Finish();
			// A 40-bit key is padded: the digest is cut to 16 bytes and bytes 5 through 15 are
			// zeroed, giving 5 key bytes followed by 11 zeros. Other lengths are plain truncation;
			// 128 bits keeps the first 16 bytes and 56 bits the first 7.
			if (FKeyLength == 40)
			{
				SetLength(ref tmpBytes, 16);
				result = tmpBytes;
                l = (result == null ? 0 : result.Length);
                j = l - 1;
				i = FKeyLength >> 3;
                if (i <= j)
                {
                    j++;
                    do
                    {
                        result[i] = 0;
                        i++;
                    }
                    while (i != j);
                }
                
			}
			else
			{
				SetLength(ref tmpBytes, FKeyLength >> 3);
				result = tmpBytes;
			}
			if (Block == FBlock)
				FEncryptionKey = result;
			ReleaseArray(ref tmpStr);
			return result;
		}
		
		/// <summary>
		/// This setter and the next three property setters throw once a salt exists, whether it was
		/// loaded or generated. Reset empties the salt and unlocks them again.
		/// </summary>
		private void SetEncryptDocumentProperties(bool Value )
		{
			if ((FSalt == null ? 0 : FSalt.Length) != 0)
				throw new EElOfficeSecurityError(cSB_ERR_NON_EMPTY_ENCRYPTION_PRORERTIES, "Cannot modify encryption handler properties (document already encrypted)");

			FEncryptDocumentProperties = Value;
		}
		
		private void SetHardenedKeyGeneration(bool Value )
		{
			if ((FSalt == null ? 0 : FSalt.Length) != 0)
				throw new EElOfficeSecurityError(cSB_ERR_NON_EMPTY_ENCRYPTION_PRORERTIES, "Cannot modify encryption handler properties (document already encrypted)");
			FHardenedKeyGeneration = Value;
		}
		
		private void SetKeyLength(int Value )
		{
			if ((FSalt == null ? 0 : FSalt.Length) != 0)
				throw new EElOfficeSecurityError(cSB_ERR_NON_EMPTY_ENCRYPTION_PRORERTIES, "Cannot modify encryption handler properties (document already encrypted)");
			// Only multiples of 8 from 40 to 128 pass. For example, 44 fails the multiple-of-8
			// test and 136 fails the range test.
			if (((Value & 7) != 0))
				throw new EElOfficeSecurityError(cSB_ERR_INVALID_KEY_LENGTH_SPECIFIED, "Invalid key length");
			if ((Value < 40 || Value > 128))
				throw new EElOfficeSecurityError(cSB_ERR_INVALID_KEY_LENGTH_SPECIFIED, "Invalid key length");
			FKeyLength = Value;
		}
		
		/// <summary>
		/// Accepts 1 to 255 characters. A new password drops the cached validity result, the block
		/// key and the intermediate digest, so all of them are recomputed from the new value.
		/// </summary>
		private void SetPassword(string Value )
		{
			if ((Value == null? 0 : Value.Length) <= 0)
				throw new EElOfficeSecurityError(cSB_ERR_PASSWORD_TOO_SHORT, "Password is too short");
			if ((Value == null? 0 : Value.Length) > 255)
				throw new EElOfficeSecurityError(cSB_ERR_PASSWORD_TOO_LONG, "Password is too long");
			FPassword = Value;
			FPasswordChecked = false;
			ReleaseArray(ref FEncryptionKey, true);
			SetLength(ref FEncryptionKeyIntermediateDigest, 0);
		}

		// protected / internal

		protected internal override bool IsEncryptionVersionSupported(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat)
		{
			// Accepts only versions 2.2, 3.2 and 4.2 of the binary Office document format.
			return DocumentFormat == TSBOfficeDocumentFormat.dfMSOffice &&
				((Version.Major == 2) || (Version.Major == 3) || (Version.Major == 4)) &&
				Version.Minor == 2;
		}

		protected internal override TElOfficeCustomSecurityHandler NewInstance()
		{
            TElOfficeCustomSecurityHandler result;
			result = new TElOfficeBinaryRC4CryptoAPIEncryptionHandler();
			return result;
		}
		
		protected internal override void LoadFromStream(Stream Stream, TSBOfficeBinaryDocumentType DocumentType)
		{
            // Rejects the encryption info unless both flag fields carry the CryptoAPI bit, the
            // algorithms match, the key size is 0 or 40 to 128, the salt is 16 bytes and the
            // verifier hash size is 20.
            TElOfficeEncryptionInfoV2 encInfo = new TElOfficeEncryptionInfoV2();
			try
			{
				// Tells the parser to expect a 20-byte encrypted verifier hash, which matches the
				// size check further down.
				encInfo.EncryptionVerifier.ExpectedEncryptedVerifierHashSize = 20;
				encInfo.LoadFromStream(Stream);
				if ((encInfo.EncryptionHeaderFlags & (uint)TEncryptionHeaderFlags.efCryptoAPI) != (uint)TEncryptionHeaderFlags.efCryptoAPI)
					throw new EElOfficeSecurityError(cSB_ERR_INVALID_ENCRYPTION_HEADER_INFO, "Invalid EncryptionHeader flags");
				if ((encInfo.EncryptionHeader.Flags & (uint)TEncryptionHeaderFlags.efCryptoAPI) != (uint)TEncryptionHeaderFlags.efCryptoAPI)
					throw new EElOfficeSecurityError(cSB_ERR_INVALID_ENCRYPTION_HEADER_INFO, "Invalid EncryptionHeader flags");
				if (encInfo.EncryptionHeader.AlgID != cSB_BINARY_RC4_CRYPTOAPI_CIPHER)
					throw new EElOfficeSecurityError(cSB_ERR_UNSUPPORTED_ENCRYPTION_ALGORITHM, "Invalid encryption algorithm");
				if (encInfo.EncryptionHeader.AlgIDHash != cSB_BINARY_RC4_CRYPTOAPI_HASH)
					throw new EElOfficeSecurityError(cSB_ERR_UNSUPPORTED_HASH_ALGORITHM, "Invalid hash algorithm");
                // A KeySize of 0 passes this check and is turned into 40 below.
                if (((encInfo.EncryptionHeader.KeySize != 0 && encInfo.EncryptionHeader.KeySize < 40) || encInfo.EncryptionHeader.KeySize > 128))
					throw new EElOfficeSecurityError(cSB_ERR_INVALID_ENCRYPTION_KEY_SIZE, "Invalid encryption algorithm key size");
				if ((encInfo.EncryptionVerifier.Salt == null ? 0 : encInfo.EncryptionVerifier.Salt.Length) != 16)
					throw new EElOfficeSecurityError(cSB_ERR_INVALID_ENCRYPTION_VERFIER_SALT_INFO, "Invalid salt size");
				if (encInfo.EncryptionVerifier.VerifierHashSize != 20)
					throw new EElOfficeSecurityError(cSB_ERR_NOT_SUPPORTED_VERIFIER_HASH_SIZE, "Invalid verifier hash size");

				FSalt = encInfo.EncryptionVerifier.Salt;
				FEncryptedVerifier = encInfo.EncryptionVerifier.EncryptedVerifier;
				FEncryptedVerifierHash = encInfo.EncryptionVerifier.EncryptedVerifierHash;
				// The document-properties flag has opposite meanings by document type. For Word,
				// the flag is set when properties are encrypted; for other types, it is set when
				// they are not. SaveToStream writes the flag with the same inversion.
				if (DocumentType== TSBOfficeBinaryDocumentType.dtWord)
					FEncryptDocumentProperties = ((encInfo.EncryptionHeader.Flags & (uint)TEncryptionHeaderFlags.efDocProps) == (uint)TEncryptionHeaderFlags.efDocProps);
				else
					FEncryptDocumentProperties = !((encInfo.EncryptionHeader.Flags & (uint)TEncryptionHeaderFlags.efDocProps) == (uint)TEncryptionHeaderFlags.efDocProps);
				// The efAES flag bit marks hardened key generation here, and SaveToStream sets
				// that bit the same way.
				FHardenedKeyGeneration = ((encInfo.EncryptionHeader.Flags & (uint)TEncryptionHeaderFlags.efAES) == (uint)TEncryptionHeaderFlags.efAES);
				FKeyLength = (int)encInfo.EncryptionHeader.KeySize;
				if (FKeyLength == 0)
					FKeyLength = 40;
			}
			finally
			{
				object tmpObj = encInfo;
				FreeAndNil(ref tmpObj);
			}
		}
		
		/// <summary>
		/// Generates the salt and verifier first if none exist. It then writes a header whose
		/// flags, algorithm IDs and key size pass the checks in LoadFromStream.
		/// </summary>
		protected internal override void SaveToStream(Stream Stream, TSBOfficeBinaryDocumentType DocumentType)
		{
			if ((FSalt == null ? 0 : FSalt.Length) == 0)
				GenerateEncryptionInfo();
			TElOfficeEncryptionInfoV2 encInfo = new TElOfficeEncryptionInfoV2();
			try
			{
				encInfo.EncryptionHeaderFlags = (uint)TEncryptionHeaderFlags.efCryptoAPI;
                if (DocumentType == TSBOfficeBinaryDocumentType.dtWord)
                {
                    if (FEncryptDocumentProperties)
                        encInfo.EncryptionHeaderFlags |= (uint)TEncryptionHeaderFlags.efDocProps;
                }
                else
                {
                    if (!FEncryptDocumentProperties)
                        encInfo.EncryptionHeaderFlags |= (uint)TEncryptionHeaderFlags.efDocProps;
                }
				if (FHardenedKeyGeneration)
					encInfo.EncryptionHeaderFlags |= (uint)TEncryptionHeaderFlags.efAES;

				encInfo.EncryptionHeader.Flags = encInfo.EncryptionHeaderFlags;
				encInfo.EncryptionHeader.AlgID = cSB_BINARY_RC4_CRYPTOAPI_CIPHER;
				encInfo.EncryptionHeader.AlgIDHash = cSB_BINARY_RC4_CRYPTOAPI_HASH;
				encInfo.EncryptionHeader.KeySize = (UInt32)FKeyLength;
				// Provider type and provider name are written as fixed values; LoadFromStream does
				// not check either of them.
				encInfo.EncryptionHeader.ProviderType = 0x1;
				encInfo.EncryptionHeader.CSPName = cSB_DEFAULT_OFFICE_BINARY_CRYPTOAPI_PROVIDER;
				encInfo.EncryptionVerifier.Salt = FSalt;
				encInfo.EncryptionVerifier.EncryptedVerifier = FEncryptedVerifier;
				encInfo.EncryptionVerifier.EncryptedVerifierHash = FEncryptedVerifierHash;
				encInfo.EncryptionVerifier.VerifierHashSize = 20;

				encInfo.SaveToStream(Stream);
			}
			finally
			{
				object tmpObj = encInfo;
				FreeAndNil(ref tmpObj);
			}
		}
		
		/// <summary>
		/// Reports 3.2 when hardened key generation is on and 2.2 otherwise;
		/// IsEncryptionVersionSupported accepts both.
		/// </summary>
		protected internal override TSBOfficeVersion GetEncryptionVersionInfo()
		{
            TSBOfficeVersion result;
			if (FHardenedKeyGeneration)
				result.Major = 3;
			else
				result.Major = 2;
			result.Minor = 2;
			return result;
		}
		
		protected internal override bool CanEncrypt(TSBOfficeBinaryDocumentType DocumentType)
		{
            bool result;
			// Any document type other than dtUnknown can be encrypted.
			result = DocumentType != TSBOfficeBinaryDocumentType.dtUnknown;
			return result;
		}
		
		/// <summary>
		/// Names, per document type, the streams whose data is encrypted. Every other path, and
		/// every path of an unknown type, yields false.
		/// </summary>
		protected internal override bool IsStreamEncrypted(string Path, TSBOfficeBinaryDocumentType DocumentType)
		{
			bool result;
			if (DocumentType == TSBOfficeBinaryDocumentType.dtWord)
				result = (Path == "/1Table" || Path == "/0Table" || Path == "/WordDocument" || Path == "/Data");
			else if (DocumentType == TSBOfficeBinaryDocumentType.dtExcel)
				result = (Path == "/Workbook" || SBStrUtils.__Global.StringStartsWith(Path, "/_SX_DB_CUR/") || Path == "/Revision Log");
			else if (DocumentType == TSBOfficeBinaryDocumentType.dtPowerPoint)
				result = (Path == "/Pictures" || Path == "/PowerPoint Document");
			else
				result = false;
			return result;
		}
		
		/// <summary>
		/// Names the streams encrypted inside the encryption stream. The two summary-information
		/// streams, whose names begin with character code 5, count for any type when properties are
		/// encrypted; three further streams count for Excel only.
		/// </summary>
		protected internal override bool IsStreamEncryptedInEncryptionStream(string Path, TSBOfficeBinaryDocumentType DocumentType)
		{
			bool result;
			if (FEncryptDocumentProperties && (Path == "/\x5" + "DocumentSummaryInformation" || Path == "/\x5" + "SummaryInformation"))
			{
				result = true;
			}
			else if (DocumentType == TSBOfficeBinaryDocumentType.dtExcel)
			{
				result = (Path == "/Ctls" || Path == "/List Data" || Path == "/XML");
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Only Excel storages whose paths start with /MBD or /LNK are encrypted inside the
		/// encryption stream.
		/// </summary>
		protected internal override bool IsStorageEncryptedInEncryptionStream(string Path, TSBOfficeBinaryDocumentType DocumentType)
		{
			bool result;
			if (DocumentType == TSBOfficeBinaryDocumentType.dtExcel)
			{
				result = (SBStrUtils.__Global.StringStartsWith(Path, "/MBD") || SBStrUtils.__Global.StringStartsWith(Path, "/LNK"));
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Starts block processing at BlockNumber with a full block remaining: 512 bytes for Word
		/// and 1024 for all other types. Clearing the key makes the next block call derive this
		/// block's key and restart the RC4 keystream.
		/// </summary>
		protected internal override void ResetBlock(TSBOfficeBinaryDocumentType DocumentType, UInt32 BlockNumber = 0u, bool AutoIncrementBlock = true)
		{
			FBlock = BlockNumber;
			FAutoIncrementBlock = AutoIncrementBlock;
			if (DocumentType == TSBOfficeBinaryDocumentType.dtWord)
				FBlockSize = 0x200;
			else
				FBlockSize = 0x400;
			FBlockCount = FBlockSize;
			SetLength(ref FBlockInBuffer, FBlockSize);
			SetLength(ref FBlockOutBuffer, FBlockSize);
			ReleaseArray(ref FEncryptionKey, true);
		}
		
		/// <summary>
		/// Decrypts Count bytes and switches keys at block boundaries. Example for Word (512-byte
		/// blocks) after ResetBlock with Count 700: the first pass takes k = 512 and empties the
		/// block, so FBlock becomes 1 and the key is cleared. The second pass derives block 1's
		/// key, re-initializes RC4 and takes the remaining 188 bytes, which leaves 324 for a later
		/// call on the same keystream.
		/// </summary>
		protected internal override void DecryptBlock(Stream Source, Stream Dest, long Count, bool IgnoreData = false)
		{
			// Fails on a wrong password. The check result is cached, so only the first call pays
			// for the key derivation and verifier decryption.
			if (!IsPasswordValid())
				throw new EElOfficeSecurityError(cSB_ERR_INVALID_PASSWORD, "Invalid password");
			if (!IgnoreData && Source.Length - Source.Position < Count)
				throw new EElOfficeSecurityError(cSB_ERR_INSUFFICIENT_DATA, "Insufficient data");
			if (FCrypto == null)
			{
				FKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FCrypto = new TElRC4SymmetricCrypto(cRC4AlgorithmID, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FCrypto.KeyMaterial = FKeyMaterial;
				FCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
			}
			while (Count > 0)
			{
				// IsPasswordValid may have cached the block-0 key without loading it into
				// FKeyMaterial. An empty key material therefore also forces the key to be set and
				// the cipher to be initialized.
				if ((FEncryptionKey == null ? 0 : FEncryptionKey.Length) == 0 || (FKeyMaterial.Key == null ? 0 : FKeyMaterial.Key.Length) == 0)
				{
					FKeyMaterial.Key = GenerateEncryptionKey(FBlock);
					FCrypto.InitializeDecryption();
				}
				int k;
				// k is limited by what remains both in the request and in the current block, so
				// one pass never crosses a block boundary.
				if (FBlockCount > Count)
					k = (int)Count;
				else
					k = (int)FBlockCount;
				// With IgnoreData the buffer is decrypted only to move the keystream past skipped
				// bytes; nothing is read from Source or written to Dest.
				if (IgnoreData)
					FillChar(FBlockInBuffer, 0, (byte)k, 0);
				else
					k = Source.Read(FBlockInBuffer, 0, k);
				int ol = FBlockSize;
				FCrypto.DecryptUpdate(FBlockInBuffer, 0, k, ref FBlockOutBuffer, 0, ref ol);
				if (!IgnoreData)
				    Dest.Write(FBlockOutBuffer, 0, ol);
				Count -= k;
				FBlockCount -= k;
				// A filled block resets the byte count. With auto-increment it also moves to the
				// next block number and drops the key, so the next pass rekeys.
				if (FBlockCount == 0)
				{
					FBlockCount = FBlockSize;
					if (FAutoIncrementBlock)
					{
						ReleaseArray(ref FEncryptionKey, true);
						FBlock++;
					}
				}
			}
		}
		
		/// <summary>
		/// Mirrors DecryptBlock for writing, with the same block walk and key switching. It skips
		/// the password check, and it generates the salt and verifier itself when none exist yet.
		/// </summary>
		protected internal override void EncryptBlock(Stream Source, Stream Dest, long Count, bool IgnoreData = false)
		{
			if ((FSalt == null ? 0 : FSalt.Length) == 0)
			{
				GenerateEncryptionInfo();
				// GenerateEncryptionInfo may leave a block-0 key cached. Clearing it and the digest
				// makes the first data block derive its key for the current FBlock.
				FEncryptionKey = null;
				SetLength(ref FEncryptionKeyIntermediateDigest, 0);
			}
			// With IgnoreData the stream length is not checked, since Source is not read in that
			// case.
			if (!IgnoreData && Source.Length - Source.Position < Count)
				throw new EElOfficeSecurityError(cSB_ERR_INSUFFICIENT_DATA, "Insufficient data");
			if (FCrypto == null)
			{
				FKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FCrypto = new TElRC4SymmetricCrypto(cRC4AlgorithmID, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FCrypto.KeyMaterial = FKeyMaterial;
				FCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
			}
			while (Count > 0)
			{
				if ((FEncryptionKey == null ? 0 : FEncryptionKey.Length) == 0)
				{
					FKeyMaterial.Key = GenerateEncryptionKey(FBlock);
					FCrypto.InitializeEncryption();
				}
				int k;
				if (FBlockCount > Count)
					k = (int)Count;
				else
					k = (int)FBlockCount;
				if (IgnoreData)
					FillChar(FBlockInBuffer, k, 0, 0);
				else
					k = Source.Read(FBlockInBuffer, 0, k);
				int ol = FBlockSize;
				FCrypto.EncryptUpdate(FBlockInBuffer, 0, k, ref FBlockOutBuffer, 0, ref ol);
				if (!IgnoreData)
				    Dest.Write(FBlockOutBuffer, 0, ol);
				Count -= k;
				FBlockCount -= k;
				if (FBlockCount == 0)
				{
					FBlockCount = FBlockSize;
					if (FAutoIncrementBlock)
					{
						ReleaseArray(ref FEncryptionKey, true);
						FBlock++;
					}
				}
			}
		}
		
		public TElOfficeBinaryRC4CryptoAPIEncryptionHandler() : this(null)
		{
			
		}

		/// <summary>
		/// Defaults are a 128-bit key, no hardening and unencrypted document properties; Reset
		/// restores the same values.
		/// </summary>
		public TElOfficeBinaryRC4CryptoAPIEncryptionHandler(TSBComponentBase Owner) : base(Owner)
		{
		    FKeyLength = 128;
		    FEncryptDocumentProperties = false;
		    FHardenedKeyGeneration = false;
		}
		
		/// <summary>
		/// Frees the cipher, key material and hash object and releases every buffer, the password
		/// included, before the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			object tmpObj = FHashFunc;
			FreeAndNil(ref tmpObj);
			FHashFunc = (TElHashFunction)tmpObj;
			tmpObj = FCrypto;
			FreeAndNil(ref tmpObj);
			FCrypto = (TElRC4SymmetricCrypto)tmpObj;
			tmpObj = FKeyMaterial;
			FreeAndNil(ref tmpObj);
			FKeyMaterial = (TElSymmetricKeyMaterial)tmpObj;
			ReleaseArray(ref FSalt);
			ReleaseArray(ref FEncryptedVerifier);
			ReleaseArray(ref FEncryptedVerifierHash);
			ReleaseArray(ref FEncryptionKey, true);
			ReleaseArray(ref FEncryptionKeyIntermediateDigest);
			ReleaseArray(ref FBlockInBuffer);
			ReleaseArray(ref FBlockOutBuffer);
			ReleaseString(ref FPassword, true);
			base.Destroy();
		}
		
		public override string GetName()
		{
            string result;
			result = "Binary RC4 CryptoAPI Encryption";
			return result;
		}
		
		/// <summary>
		/// Restores the constructor defaults and empties the salt and verifier. This unlocks the
		/// property setters, and the next save or EncryptBlock call generates new encryption info.
		/// </summary>
		public override void Reset()
		{
			FKeyLength = 128;
			FEncryptDocumentProperties = false;
			FHardenedKeyGeneration = false;
			FPassword = "";
			FPasswordChecked = false;
			SetLength(ref FSalt, 0);
			SetLength(ref FEncryptedVerifier, 0);
			SetLength(ref FEncryptedVerifierHash, 0);
			ReleaseArray(ref FEncryptionKey, true);
			SetLength(ref FEncryptionKeyIntermediateDigest, 0);
		}
		
		/// <summary>
		/// Decrypts the stored verifier and verifier hash in one RC4 stream keyed for block 0, in
		/// the order GenerateEncryptionInfo encrypted them. It then hashes the decrypted verifier
		/// and compares that digest with the decrypted hash. It throws when no salt exists, and the
		/// result is cached until the password changes.
		/// </summary>
		public bool IsPasswordValid()
		{
			bool result;
			TElRC4SymmetricCrypto crypto = null;
			TElSymmetricKeyMaterial keyMaterial = null;
			TElHashFunction hashFunc = null;
			byte[] tmpVerifierHashArr = null;
			byte[] tmpHashBytes = null;
			byte[] tmpHash = null;

            byte[] l = FSalt;
            int l1 = (l == null ? 0 : l.Length);
			if (l1 == 0)
				throw new EElOfficeSecurityError(cSB_ERR_NOT_YET_ENCRYPTED, "Document is not encrypted");
			int tmpSize; 
			try
			{
				// This early return still runs the outer finally, which only releases temporary
				// arrays that are still null at this point.
				if (FPasswordChecked)
				{
					result = FPasswordValid;
					return result;
				}
				
				keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				crypto = new TElRC4SymmetricCrypto(cRC4AlgorithmID, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					keyMaterial.Key = GenerateEncryptionKey(0);
					crypto.KeyMaterial = keyMaterial;
					crypto.Padding = TSBSymmetricCipherPadding.cpNone;
					crypto.InitializeDecryption();

					SetLength(ref tmpHash, FEncryptedVerifier == null ? 0 : FEncryptedVerifier.Length);
					tmpSize = tmpHash == null ? 0 : tmpHash.Length;
					crypto.DecryptUpdate(FEncryptedVerifier, 0, FEncryptedVerifier == null ? 0 : FEncryptedVerifier.Length, ref tmpHash, 0, ref tmpSize);
					SetLength(ref tmpHashBytes, FEncryptedVerifierHash == null ? 0 : FEncryptedVerifierHash.Length);
					tmpSize = tmpHashBytes == null ? 0 : tmpHashBytes.Length;
					crypto.DecryptUpdate(FEncryptedVerifierHash, 0, FEncryptedVerifierHash == null ? 0 : FEncryptedVerifierHash.Length, ref tmpHashBytes, 0, ref tmpSize);
				}
				finally
				{
					object tmpObj = crypto;
					FreeAndNil(ref tmpObj);
					tmpObj = keyMaterial;
					FreeAndNil(ref tmpObj);
				}

				hashFunc = new TElHashFunction(cSHA1AlgorithmID, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					hashFunc.Update(tmpHash, 0, tmpHash == null ? 0 : tmpHash.Length);
					tmpVerifierHashArr = hashFunc.Finish();
				}
				finally
				{
					object tmpObj = hashFunc;
					FreeAndNil(ref tmpObj);
				}
				// Compares as many bytes as the computed digest holds, for example 20 bytes for a
				// 20-byte digest.
				result = CompareMem(tmpHashBytes, 0, tmpVerifierHashArr, 0, tmpVerifierHashArr == null ? 0 : tmpVerifierHashArr.Length);
				FPasswordValid = result;
				FPasswordChecked = true;
			}
			finally
			{
				ReleaseArray(ref tmpHash);
				ReleaseArray(ref tmpHashBytes);
				ReleaseArray(ref tmpVerifierHashArr);
			}
			return result;
		}
		
		/// <summary>
		/// The setter rejects changes once a salt exists.
		/// </summary>
		public bool EncryptDocumentProperties
		{
			get { return FEncryptDocumentProperties; }
			set { SetEncryptDocumentProperties(value); }
		}
		
		public bool HardenedKeyGeneration
		{
			get { return FHardenedKeyGeneration; }
			set { SetHardenedKeyGeneration(value); }
		}
		
		/// <summary>
		/// The value is in bits; the setter allows only multiples of 8 from 40 to 128.
		/// </summary>
		public int KeyLength
		{
			get { return FKeyLength; }
			set { SetKeyLength(value); }
		}

		public string Password
		{
			get { return FPassword; }
			set { SetPassword(value); }
		}

        public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

		#region Metaclass
		/// <summary>
		/// Singleton metaclass that reports this handler's type and creates instances, with or
		/// without an owner.
		/// </summary>
		public new class MetaClass : TElOfficeBinaryCustomEncryptionHandler.MetaClass
		{
		    public static readonly MetaClass Instance;

            protected MetaClass()
            {
                
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }
		    
            public override Type ActualType()
            {
                return typeof(TElOfficeBinaryRC4CryptoAPIEncryptionHandler);      
            }

            public override object @new(TSBComponentBase Owner)
            {
                return new TElOfficeBinaryRC4CryptoAPIEncryptionHandler(Owner);
            }

            public override object @new()
            {
                return new TElOfficeBinaryRC4CryptoAPIEncryptionHandler();
            }
		}
		#endregion
	}
}
