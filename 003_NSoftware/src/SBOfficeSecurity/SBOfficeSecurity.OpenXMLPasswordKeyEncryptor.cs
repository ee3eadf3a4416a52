/*
 * Derives keys from a password to wrap and unwrap a document key and to check that password,
 * keeping the salt, the encrypted verifier and the wrapped key as state. The first call that needs
 * a key while FSaltValue is empty runs GenerateEncryptionInfo, which creates a random salt and an
 * encrypted verifier pair. From then on the setters for algorithm, chaining, salt size and spin
 * count throw. Each key is a salted, iterated hash of the password ended with a per-purpose block
 * key, and the IV comes from the salt. IsPasswordValid decrypts the verifier and caches its
 * verdict until the password changes. DecryptEncryptionKey unwraps only after that check passes,
 * and CreateXMLKeyEncryptor exports the state for serialization.
 */
namespace SBOfficeSecurity {
using SBOfficeBinaryCore;
using SBCryptoProv;
using SBHashFunction;
using SBRandom;
using SBSymmetricCrypto;
using SBOfficeCommon;
using SBUtils;
using SBOfficeXMLCore;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBOfficeBinaryCore.__Global;
using static SBOfficeSecurity.__Global;
public partial class TElOfficeOpenXMLPasswordKeyEncryptor : 
    TElOfficeOpenXMLKeyEncryptor
{
    string FPassword;
    /// <summary>
    /// An empty salt marks the encryptor as not yet set up; every method tests its length to decide
    /// whether to generate encryption info, reject property changes, or report that the document is
    /// not encrypted.
    /// </summary>
    byte[] FSaltValue;
    byte[] FEncryptedVerifierHashInput;
    byte[] FEncryptedVerifierHashValue;
    byte[] FEncryptedKeyValue;
    /// <summary>
    /// Sizes are in bytes except FKeyBits, which GenerateEncryptionKey divides by 8 to get the key
    /// length; FHashSize is reset from the real digest length once encryption info is generated.
    /// </summary>
    int FSaltSize;
    int FHashSize;
    int FBlockSize;
    int FKeyBits;
    int FHashAlgorithm;
    int FCipherAlgorithm;
    TSBSymmetricCryptoMode FCipherChaining;
    int FSpinCount;
    /// <summary>
    /// Builds a fresh cipher for FCipherAlgorithm through a temporary factory that is freed before
    /// returning; the returned cipher belongs to the caller, and every caller frees it in a finally
    /// block.
    /// </summary>
    TElSymmetricCrypto GetSymmetricCrypto() {
        TElSymmetricCryptoFactory C_ElSymmetricCryptoFactory =  default(TElSymmetricCryptoFactory);
        C_ElSymmetricCryptoFactory = new TElSymmetricCryptoFactory();
        try
        { 
            // The handler's provider manager is passed on only when a handler exists; otherwise
            // the factory keeps its own.
            if (FHandler != null) {
                C_ElSymmetricCryptoFactory.CryptoProviderManager = FHandler.CryptoProviderManager;
            }
            // For this one algorithm id the configured chaining is ignored and the default mode is
            // requested.
            if (FCipherAlgorithm == 28673) {
                return C_ElSymmetricCryptoFactory.CreateInstance(FCipherAlgorithm, TSBSymmetricCryptoMode.cmDefault);
            }
            else {
                return C_ElSymmetricCryptoFactory.CreateInstance(FCipherAlgorithm, FCipherChaining);
            }
        }
        finally
        {object TempObj = C_ElSymmetricCryptoFactory; FreeAndNil(ref TempObj); C_ElSymmetricCryptoFactory = (TElSymmetricCryptoFactory)TempObj;}
    }
    
    /// <summary>
    /// Creates the random salt and a random verifier input, then stores the verifier input and its
    /// hash, each encrypted under its own derived key. The salt must be set before any key is
    /// derived, because GenerateEncryptionKey and GenerateIV would otherwise call back into this
    /// method.
    /// </summary>
    void GenerateEncryptionInfo() {
        byte[] TempBuffer = null;
        byte[] Digest = null;
        try
        { 
            // FSaltSize is at least 1 (SetSaltSize enforces it), so the salt is non-empty after
            // this step and the nested key derivation does not recurse.
            SetLength(ref FSaltValue, FSaltSize);
            SetLength(ref TempBuffer, FSaltSize);
            // Both the salt and the verifier input are FSaltSize bytes from SBRndGenerate.
            SBRndGenerate(ref FSaltValue , (FSaltValue != null ? FSaltValue.Length : 0));
            SBRndGenerate(ref TempBuffer , (TempBuffer != null ? TempBuffer.Length : 0));
            TElHashFunction TempHash =
                new TElHashFunction(FHashAlgorithm, (TElCPParameters)null, FHandler.CryptoProviderManager, null);
            try
            { 
                TempHash.Update(TempBuffer);
                Digest = TempHash.Finish();
            }
            finally
            {object TempObj = TempHash; FreeAndNil(ref TempObj); TempHash = (TElHashFunction)TempObj;}
            // The digest length becomes FHashSize, so IsPasswordValid later compares exactly this
            // many bytes.
            FHashSize = (Digest != null ? Digest.Length : 0);
            TElSymmetricCrypto Cipher = GetSymmetricCrypto();
            TElSymmetricKeyMaterial CryptoKeyMaterial = new TElSymmetricKeyMaterial(FHandler.CryptoProviderManager, null);
            try
            { 
                // The verifier input and the verifier hash use different block keys, so they are
                // encrypted under different keys while sharing the same salt-based IV.
                CryptoKeyMaterial.Key = GenerateEncryptionKey(AGILE_ENCRYPTED_VERIFIER_HASH_INPUT_BLOCK_KEY);
                CryptoKeyMaterial.IV = GenerateIV(EmptyByteArray());
                Cipher.KeyMaterial = CryptoKeyMaterial;
                Cipher.Padding = TSBSymmetricCipherPadding.cpNone;
                // Padding is off, so the input is rounded up to a whole number of blocks: with a
                // 16-byte salt and FBlockSize 16, (16 + 15) / 16 * 16 = 16, so the length is
                // unchanged.
                SetLength(ref TempBuffer, ((TempBuffer != null ? TempBuffer.Length : 0) + FBlockSize - 1) / FBlockSize * FBlockSize);
                int BytesCount = 0;
    			// The first Encrypt call starts with BytesCount 0, and the count it reports sizes
    			// FEncryptedVerifierHashInput before the second call writes into it.
    			Cipher.Encrypt(TempBuffer, 0, (TempBuffer != null ? TempBuffer.Length : 0), ref FEncryptedVerifierHashInput, 0, ref BytesCount);
                SetLength(ref FEncryptedVerifierHashInput, BytesCount);
                Cipher.Encrypt(TempBuffer, 0, (TempBuffer != null ? TempBuffer.Length : 0), ref FEncryptedVerifierHashInput, 0, ref BytesCount);
                SetLength(ref FEncryptedVerifierHashInput, BytesCount);
                CryptoKeyMaterial.Key = GenerateEncryptionKey(AGILE_ENCRYPTED_VERIFIER_HASH_VALUE_BLOCK_KEY);
                CryptoKeyMaterial.IV = GenerateIV(EmptyByteArray());
                // A 20-byte digest with FBlockSize 16 becomes (20 + 15) / 16 * 16 = 32 bytes, the
                // extra 12 bytes being zeros added by SetLength.
                SetLength(ref Digest, ((Digest != null ? Digest.Length : 0) + FBlockSize - 1) / FBlockSize * FBlockSize);
                BytesCount = 0;
                // The cipher keeps the key material object set above, whose Key and IV were just
                // replaced, so this encryption uses the verifier-hash key.
                Cipher.Encrypt(Digest, 0, (Digest != null ? Digest.Length : 0), ref FEncryptedVerifierHashValue, 0, ref BytesCount);
                SetLength(ref FEncryptedVerifierHashValue, BytesCount);
                Cipher.Encrypt(Digest, 0, (Digest != null ? Digest.Length : 0), ref FEncryptedVerifierHashValue, 0, ref BytesCount);
                SetLength(ref FEncryptedVerifierHashValue, BytesCount);
            }
            finally
            {
                object TempObj = Cipher; FreeAndNil(ref TempObj); Cipher = (TElSymmetricCrypto)TempObj;
                TempObj = CryptoKeyMaterial; FreeAndNil(ref TempObj); CryptoKeyMaterial = (TElSymmetricKeyMaterial)TempObj;
            }
        }
        finally
        {
            ReleaseArray(ref TempBuffer);
            ReleaseArray(ref Digest);
        }
    }
    /// <summary>
    /// Derives a key as the hash of salt and UTF-16 password, rehashed FSpinCount times with a
    /// 4-byte loop counter placed before the previous digest, then hashed once more with BlockKey.
    /// The result is cut or extended to FKeyBits / 8 bytes.
    /// </summary>
    byte[] GenerateEncryptionKey(byte[] BlockKey) {
        // Deriving a key on an encryptor with no salt first creates the whole encryption info,
        // salt included.
        if ((FSaltValue != null ? FSaltValue.Length : 0) == 0) GenerateEncryptionInfo();
        TElHashFunction TempHash =
            new TElHashFunction(FHashAlgorithm, (TElCPParameters)null, FHandler.CryptoProviderManager, null);
        byte[] TempDigest = null;
        byte[] Buffer = null;
        byte[] Result = null;
        try
        { 
            TempHash.Update(FSaltValue, 0, (FSaltValue != null ? FSaltValue.Length : 0));
            // Encoding.Unicode yields UTF-16 little-endian, two bytes per character for most
            // passwords, so "ab" hashes as four bytes.
            Buffer = System.Text.Encoding.Unicode.GetBytes(FPassword);
            TempHash.Update(Buffer, 0, (Buffer != null ? Buffer.Length : 0));
            // The password buffer is reused as the 4-byte counter buffer for the loop.
            SetLength(ref Buffer, 4);
            TempDigest = TempHash.Finish();
    		// With a spin count of 0 the loop is skipped and the first digest goes straight to the
    		// final hash with the block key.
    		for (int i = 0; i <= FSpinCount - 1; i++) {
                TempHash.Reset();
                UInt32ToBuffer(ref Buffer, 0, (uint)i);
                TempHash.Update(Buffer, 0, (Buffer != null ? Buffer.Length : 0));
                TempHash.Update(TempDigest);
                TempDigest = TempHash.Finish();
            }
            TempHash.Reset();
            TempHash.Update(TempDigest);
            TempHash.Update(BlockKey, 0, (BlockKey != null ? BlockKey.Length : 0));
            TempDigest = TempHash.Finish();
            // With FKeyBits 128 the key is 16 bytes, so a 20-byte digest is cut to its first 16
            // bytes.
            SetLength(ref Result, FKeyBits >> 3);
            if ((Result != null ? Result.Length : 0) <= (TempDigest != null ? TempDigest.Length : 0)) {
                SBMove(TempDigest, 0, Result, 0, (Result != null ? Result.Length : 0));
            }
            else {
                // When the key is longer than the digest, for example 32 bytes from a 20-byte
                // digest, the last 12 bytes are set to 0x36.
                SBMove(TempDigest, 0, Result, 0, (TempDigest != null ? TempDigest.Length : 0));
    			for (int i = (TempDigest != null ? TempDigest.Length : 0); i <= (Result != null ? Result.Length : 0) - 1; i++) {
                    Result[i] = 0x36;
                }
            }
        }
        finally
        {
            object TempObj = TempHash; FreeAndNil(ref TempObj); TempHash = (TElHashFunction)TempObj;
            ReleaseArray(ref TempDigest);
            ReleaseArray(ref Buffer);
        }
        return Result;
    }
    
    /// <summary>
    /// Returns an IV of exactly FBlockSize bytes, built from a copy of the salt when BlockKey is
    /// empty or from the hash of salt and BlockKey otherwise. Every call in this class passes an
    /// empty array, so the IV is the salt fitted to the block size.
    /// </summary>
    byte[] GenerateIV(byte[] BlockKey) {
        byte[] result = default(byte[]);
        if ((FSaltValue != null ? FSaltValue.Length : 0) == 0) GenerateEncryptionInfo();
        if ((BlockKey != null ? BlockKey.Length : 0) == 0) {
            result = CloneArray(FSaltValue);
        }
        else {
            TElHashFunction C_ElHashFunction =  default(TElHashFunction);
            C_ElHashFunction = new TElHashFunction(FHashAlgorithm, (TElCPParameters)null, FHandler.CryptoProviderManager, null);
            try
            { 
                C_ElHashFunction.Update(FSaltValue);
                C_ElHashFunction.Update(BlockKey, 0, (BlockKey != null ? BlockKey.Length : 0));
                result = C_ElHashFunction.Finish();
            }
            finally
            {object TempObj = C_ElHashFunction; FreeAndNil(ref TempObj); C_ElHashFunction = (TElHashFunction)TempObj;}
        }
        // A 16-byte salt with FBlockSize 16 is used as is, while an 8-byte salt gets 8 bytes of
        // 0x36 appended by the loop below.
        if ((result != null ? result.Length : 0) >= FBlockSize) {
            SetLength(ref result, FBlockSize);
        }
        else {
            int I = 0;
            I = result != null ? result.Length : 0;
            SetLength(ref result, FBlockSize);
            for (; I < (result != null ? result.Length : 0); ++I) {
                result[I] = 0x36;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Only CBC and CFB8 are accepted, and only before any salt exists.
    /// </summary>
    void SetCipherChaining(TSBSymmetricCryptoMode Value) {
        if ((FSaltValue != null ? FSaltValue.Length : 0) != 0) throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)"); 
        if (Value != TSBSymmetricCryptoMode.cmCBC && Value != TSBSymmetricCryptoMode.cmCFB8) throw new EElOfficeSecurityError(733443, "Invalid cipher mode"); 
        FCipherChaining = Value;
    }
    
    void SetHashAlgorithm(int Value) {
        if ((FSaltValue != null ? FSaltValue.Length : 0) != 0) throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)"); 
        // The hash algorithm must be one of the listed ids; the lock on existing salt is checked
        // first, so a locked encryptor rejects even a valid id.
        if  (Value != 28929
                && Value != 28932
                && Value != 28933
                && Value != 28934
                && Value != 28946
                && Value != 28944
                && Value != 28945
                && Value != 28947
                && Value != 28948
                && Value != 28949
                && Value != 28950
                && Value != 28951
                && Value != 28952
                && Value != 28953
                && Value != 28954
                && Value != 28930
                && Value != 28936
                && Value != 28937)
		    throw new EElOfficeSecurityError(733442, "Unsupported hash algorithm ({0})", Value); 
        FHashAlgorithm = Value;
        // FHashSize follows the new algorithm's digest size in bytes until GenerateEncryptionInfo
        // measures a real digest.
        FHashSize = GetDigestSizeBits(FHashAlgorithm) >> 3;
    }
    
    /// <summary>
    /// The password is the only setting that can change after encryption info exists, and its
    /// length in characters must be from 1 to 255.
    /// </summary>
    void SetPassword(string Value) {
        if ((Value != null ? Value.Length : 0) <= 0) throw new EElOfficeSecurityError(733466, "Password is too short"); 
        if ((Value != null ? Value.Length : 0) > 255) throw new EElOfficeSecurityError(733467, "Password is too long"); 
        FPassword = Value;
        // Clearing the cached check makes the next IsPasswordValid test the new password instead
        // of returning the old verdict.
        FUserInfoChecked = false;
    }
    
    void SetSaltSize(int Value) {
        if ((FSaltValue != null ? FSaltValue.Length : 0) != 0) throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)"); 
        if (Value < 1 || Value > 65536) throw new EElOfficeSecurityError(733451, "Invalid salt size"); 
        FSaltSize = Value;
    }
    
    void SetSpinCount(int Value) {
        if ((FSaltValue != null ? FSaltValue.Length : 0) != 0) throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)"); 
        if (Value < 0 || Value > 10000000) throw new EElOfficeSecurityError(733454, "Invalid spin count"); 
        FSpinCount = Value;
    }
    
    /// <summary>
    /// Wraps the document key under the key-value block key and stores the ciphertext in
    /// FEncryptedKeyValue, generating salt and verifier first if none exist yet.
    /// </summary>
    protected internal override void EncryptEncryptionKey(byte[] Key) {
        if ((FSaltValue != null ? FSaltValue.Length : 0) == 0) GenerateEncryptionInfo();
        TElSymmetricCrypto Cipher = GetSymmetricCrypto();
        TElSymmetricKeyMaterial CryptoKeyMaterial = new TElSymmetricKeyMaterial(FHandler.CryptoProviderManager, null);
        try
        { 
            CryptoKeyMaterial.Key = GenerateEncryptionKey(AGILE_ENCRYPTED_KEY_VALUE_BLOCK_KEY);
            CryptoKeyMaterial.IV = GenerateIV(EmptyByteArray());
            Cipher.KeyMaterial = CryptoKeyMaterial;
            Cipher.Padding = TSBSymmetricCipherPadding.cpNone;
            // The key is rounded up to a whole number of blocks because padding is off; a 16-byte
            // key with 16-byte blocks stays 16 bytes.
            SetLength(ref Key, ((Key != null ? Key.Length : 0) + FBlockSize - 1) / FBlockSize * FBlockSize);
            int BytesCount = 0;
            Cipher.Encrypt(Key, 0, (Key != null ? Key.Length : 0), ref FEncryptedKeyValue, 0, ref BytesCount);
            SetLength(ref FEncryptedKeyValue, BytesCount);
            Cipher.Encrypt(Key, 0, (Key != null ? Key.Length : 0), ref FEncryptedKeyValue, 0, ref BytesCount);
            SetLength(ref FEncryptedKeyValue, BytesCount);
        }
        finally
        {
            object TempObj = Cipher; FreeAndNil(ref TempObj); Cipher = (TElSymmetricCrypto)TempObj;
            TempObj = CryptoKeyMaterial; FreeAndNil(ref TempObj); CryptoKeyMaterial = (TElSymmetricKeyMaterial)TempObj;
        }
    }
    
    /// <summary>
    /// Unwraps FEncryptedKeyValue with the key derived from the current password. The result is as
    /// long as the ciphertext, so it keeps any block-rounding bytes added when the key was wrapped.
    /// </summary>
    protected internal override byte[] DecryptEncryptionKey() {
        if ((FSaltValue != null ? FSaltValue.Length : 0) == 0) throw new EElOfficeSecurityError(733196, "Document is not encrypted");
        // A wrong password is rejected here rather than producing a wrongly decrypted key, and the
        // check's result is cached.
        if (!IsPasswordValid()) throw new EElOfficeSecurityError(733444, "Invalid password");
        TElSymmetricCrypto Cipher = GetSymmetricCrypto();
        TElSymmetricKeyMaterial CryptoKeyMaterial = new TElSymmetricKeyMaterial(FHandler.CryptoProviderManager, null);
        byte[] Result = null;
        int BytesCount = 0;
        try
        { 
            CryptoKeyMaterial.Key = GenerateEncryptionKey(AGILE_ENCRYPTED_KEY_VALUE_BLOCK_KEY);
            CryptoKeyMaterial.IV = GenerateIV(EmptyByteArray());
            Cipher.KeyMaterial = CryptoKeyMaterial;
            Cipher.Padding = TSBSymmetricCipherPadding.cpNone;
			BytesCount = 0;
            // As with encryption, the first call's count sizes Result before the second call fills
            // it.
            Cipher.Decrypt(FEncryptedKeyValue, 0, (FEncryptedKeyValue != null ? FEncryptedKeyValue.Length : 0), ref Result, 0, ref BytesCount);
            SetLength(ref Result, BytesCount);
            Cipher.Decrypt(FEncryptedKeyValue, 0, (FEncryptedKeyValue != null ? FEncryptedKeyValue.Length : 0), ref Result, 0, ref BytesCount);
            SetLength(ref Result, BytesCount);
        }
        finally
        {
            object TempObj = Cipher; FreeAndNil(ref TempObj); Cipher = (TElSymmetricCrypto)TempObj;
            TempObj = CryptoKeyMaterial; FreeAndNil(ref TempObj); CryptoKeyMaterial = (TElSymmetricKeyMaterial)TempObj;
        }
        return Result;
    }
    
    /// <summary>
    /// Copies the parameters and stored byte arrays into an XML descriptor, turning the numeric
    /// cipher, chaining and hash ids into their string forms.
    /// </summary>
    protected internal override TElOfficeXMLKeyEncryptor CreateXMLKeyEncryptor() {
        TElOfficeXMLPasswordKeyEncryptor result = null;
        result = new TElOfficeXMLPasswordKeyEncryptor();
        result.SaltSize = FSaltSize;
        result.BlockSize = FBlockSize;
        result.KeyBits = FKeyBits;
        result.HashSize = FHashSize;
        result.CipherAlgorithm = AgileEncryptionCipherAlgorithmToString(FCipherAlgorithm);
        result.CipherChaining = AgileEncryptionCipherChainingToString(FCipherChaining);
        result.HashAlgorithm = AgileEncryptionHashAlgorithmToString(FHashAlgorithm);
        result.SaltValue = FSaltValue;
        result.SpinCount = FSpinCount;
        result.EncryptedVerifierHashInput = FEncryptedVerifierHashInput;
        result.EncryptedVerifierHashValue = FEncryptedVerifierHashValue;
        result.EncryptedKeyValue = FEncryptedKeyValue;
        return result;
    }
    
    /// <summary>
    /// The defaults are a 128-bit key, 16-byte blocks and salt, a 20-byte hash and a spin count of
    /// 100000, with empty arrays, so nothing is generated until a key is first needed.
    /// </summary>
    public TElOfficeOpenXMLPasswordKeyEncryptor(TElOfficeOpenXMLAgileEncryptionHandler Handler) : base(Handler) {
        FCipherAlgorithm = 28677;
        FCipherChaining = TSBSymmetricCryptoMode.cmCBC;
        FKeyBits = 128;
        FBlockSize = 16;
        FHashAlgorithm = 28929;
        FHashSize = 20;
        FSaltSize = 16;
        FSpinCount = 100000;
        FPassword = "";
        FSaltValue = EmptyArray();
        FEncryptedVerifierHashInput = EmptyArray();
        FEncryptedVerifierHashValue = EmptyArray();
        FEncryptedKeyValue = EmptyArray();
    }
    
    /// <summary>
    /// The salt, verifier, wrapped key and password are released before the base class is
    /// destroyed.
    /// </summary>
    public override void Destroy() {
        ReleaseArray(ref FSaltValue);
        ReleaseArray(ref FEncryptedVerifierHashInput);
        ReleaseArray(ref FEncryptedVerifierHashValue);
        ReleaseArray(ref FEncryptedKeyValue);
        ReleaseString(ref FPassword, true);
        base.Destroy();
    }
    
    /// <summary>
    /// Decrypts the verifier input and verifier hash with keys from the current password, hashes
    /// the first FSaltSize bytes of the input and compares the result with the stored hash. Throws
    /// when no salt exists, and caches the verdict until SetPassword clears it.
    /// </summary>
    public bool IsPasswordValid() {
        bool result = false;
        if ((FSaltValue != null ? FSaltValue.Length : 0) == 0) {
            throw new EElOfficeSecurityError(733196, "Document is not encrypted");
        }
        // A cached verdict is returned without any key derivation, which avoids another FSpinCount
        // hash rounds.
        if (FUserInfoChecked) {
            result = FUserInfoValid;
            return result;
        }
        byte[] DecryptedSalt = null;
        byte[] Digest = null;
        byte[] StoredHash = null;
        try
        { 
            TElSymmetricCrypto Cipher = GetSymmetricCrypto();
            TElSymmetricKeyMaterial CryptoKeyMaterial =
                new TElSymmetricKeyMaterial(FHandler.CryptoProviderManager, null);
            try
            { 
                CryptoKeyMaterial.Key = GenerateEncryptionKey(AGILE_ENCRYPTED_VERIFIER_HASH_INPUT_BLOCK_KEY);
                CryptoKeyMaterial.IV = GenerateIV(EmptyByteArray());
                Cipher.KeyMaterial = CryptoKeyMaterial;
                Cipher.Padding = TSBSymmetricCipherPadding.cpNone;
				int BytesCount = 0;
                Cipher.Decrypt(FEncryptedVerifierHashInput, 0, (FEncryptedVerifierHashInput != null ? FEncryptedVerifierHashInput.Length : 0), ref DecryptedSalt, 0, ref BytesCount);
                SetLength(ref DecryptedSalt, BytesCount);
                Cipher.Decrypt(FEncryptedVerifierHashInput, 0, (FEncryptedVerifierHashInput != null ? FEncryptedVerifierHashInput.Length : 0), ref DecryptedSalt, 0, ref BytesCount);
                SetLength(ref DecryptedSalt, BytesCount);
                // Only the key changes for the second decryption; the IV is rebuilt from the same
                // salt, so it matches the one used to encrypt the verifier hash.
                CryptoKeyMaterial.Key = GenerateEncryptionKey(AGILE_ENCRYPTED_VERIFIER_HASH_VALUE_BLOCK_KEY);
                CryptoKeyMaterial.IV = GenerateIV(EmptyByteArray());
                BytesCount = 0;
                Cipher.Decrypt(FEncryptedVerifierHashValue, 0, (FEncryptedVerifierHashValue != null ? FEncryptedVerifierHashValue.Length : 0), ref StoredHash, 0, ref BytesCount);
                SetLength(ref StoredHash, BytesCount);
                Cipher.Decrypt(FEncryptedVerifierHashValue, 0, (FEncryptedVerifierHashValue != null ? FEncryptedVerifierHashValue.Length : 0), ref StoredHash, 0, ref BytesCount);
                SetLength(ref StoredHash, BytesCount);
            }
            finally
            {
                object TempObj = Cipher; FreeAndNil(ref TempObj); Cipher = (TElSymmetricCrypto)TempObj;
                TempObj = CryptoKeyMaterial; FreeAndNil(ref TempObj); CryptoKeyMaterial = (TElSymmetricKeyMaterial)TempObj;
            }
            // Decrypted input shorter than the salt size cannot hold the verifier, so the method
            // returns false without caching that result.
            if ((DecryptedSalt != null ? DecryptedSalt.Length : 0) < FSaltSize) {
                result = false;
                return result;
            }
            TElHashFunction C_ElHashFunction =  default(TElHashFunction);
            C_ElHashFunction = new TElHashFunction(FHashAlgorithm, (TElCPParameters)null, FHandler.CryptoProviderManager, null);
            try
            { 
                // Only FSaltSize bytes are hashed, because the decrypted input may carry
                // block-rounding bytes after the verifier.
                C_ElHashFunction.Update(DecryptedSalt, 0, FSaltSize);
                Digest = C_ElHashFunction.Finish();
            }
            finally
            {object TempObj = C_ElHashFunction; FreeAndNil(ref TempObj); C_ElHashFunction = (TElHashFunction)TempObj;}
            // The stored hash may also be block-rounded, for example 32 bytes for a 20-byte
            // digest, so only its first FHashSize bytes are compared.
            result = (Digest != null ? Digest.Length : 0) == FHashSize && (StoredHash != null ? StoredHash.Length : 0) >= FHashSize
                && CompareMem(StoredHash, 0, Digest, 0, (Digest != null ? Digest.Length : 0));
            FUserInfoValid = result;
            FUserInfoChecked = true;
        }
        finally
        {
            ReleaseArray(ref DecryptedSalt);
            ReleaseArray(ref StoredHash);
            ReleaseArray(ref Digest);
        }
        return result;
    }
    
    public int CipherAlgorithm { get {
            return FCipherAlgorithm;
        }
        set {
            SetCipherAlgorithm(value);
        } }
    
    public TSBSymmetricCryptoMode CipherChaining { get {
            return FCipherChaining;
        }
        // Changing the chaining, hash algorithm, salt size or spin count goes through setters that
        // throw once a salt exists.
        set {
            SetCipherChaining(value);
        } }
    
    public int HashAlgorithm { get {
            return FHashAlgorithm;
        }
        set {
            SetHashAlgorithm(value);
        } }
    
    public int SaltSize { get {
            return FSaltSize;
        }
        set {
            SetSaltSize(value);
        } }
    
    public int SpinCount { get {
            return FSpinCount;
        }
        set {
            SetSpinCount(value);
        } }
    
    public string Password { get {
            return FPassword;
        }
        set {
            SetPassword(value);
        } }
}
}
