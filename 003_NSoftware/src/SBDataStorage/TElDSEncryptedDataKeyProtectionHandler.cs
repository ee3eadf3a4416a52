/*
 * Holds a key inside a PKCS#7 encryptedData blob and recovers the key only when it is asked for.
 * Load keeps the blob and runs a keyless decrypt, which checks the structure and reads the
 * algorithm. GetKey and KeyAvailable later call DecryptKey. DecryptKey passes each secret in
 * GenericKeys through GenerateRawEncryptionKey until one decrypts the blob, then caches the
 * plaintext in FCachedKey. SetKey works the other way: it encrypts a key under EncryptionKey with
 * the current Algorithm and BitsInKey and replaces the blob. Load calls Reset, which clears the
 * candidate list, so candidates must be added after Load.
 */
using System;
using SBBaseClasses;
using SBCustomCertStorage;
using SBLists;
using SBCrypto;
using SBPKCS7;
using SBX509;
using SBRSA;
using SBPKCS1;
using SBPEM;
using SBMath;
using SBSymmetricCrypto;
using SBUtils;
using SBMessages;
using SBPublicKeyCrypto;
using SBConstants;

namespace SBDataStorage {
public partial class TElDSEncryptedDataKeyProtectionHandler : TElDSCustomKeyProtectionHandler {
/// <summary>
/// Algorithm and BitsInKey are passed to the encryptor in SetKey. Load overwrites FAlgorithm with
/// the algorithm read from the blob, and DecryptKey uses it when deriving each candidate key.
/// </summary>
protected int FAlgorithm; public int BitsInKey { get {
return FBitsInKey;
} set {
FBitsInKey = value;
} }
protected int FBitsInKey; public int Algorithm { get {
return FAlgorithm;
} set {
FAlgorithm = value;
} }protected byte[] FEncryptionKey; public byte[] EncryptionKey { get {
return FEncryptionKey;
} set {
FEncryptionKey = value;
} }
/// <summary>
/// Empty means the plaintext key is not known yet, so GetKey and KeyAvailable decrypt on demand.
/// ClearCache empties it again, so the next request decrypts anew.
/// </summary>
protected byte[] FCachedKey;
/// <summary>
/// The PKCS#7 blob as loaded or as last produced by SetKey; Save returns this array itself.
/// </summary>
protected byte[] FEncryptedData;
/// <summary>
/// Candidate secrets for DecryptKey. Reset clears the list, so Load drops any earlier entries.
/// </summary>
protected TElByteArrayList FGenericKeys; public TElByteArrayList GenericKeys { get {
return FGenericKeys;
}}
/// <summary>
/// Tries the candidates in list order and keeps the first one whose decrypt returns 0. buf is sized
/// to the blob length and serves as the output buffer for every attempt.
/// </summary>
protected void DecryptKey() {
TElMessageDecryptor dec = null;
byte[] buf = null;
int sz = 0;
int res = 0;
byte[] ek = null;
dec = new TElMessageDecryptor();
try {
dec.DecryptionOptions = 1;
sz = SBUtils.__Global.GetLength(FEncryptedData);
SBUtils.__Global.SetLength(ref buf, sz);
// With an empty list the loop never runs and the error below reports code 0; otherwise it reports
// the result of the last candidate tried.
for (int i = 0; i <= FGenericKeys.Count - 1; i++) {
ek = GenerateRawEncryptionKey(FGenericKeys[i], FAlgorithm);
// sz is an in/out length, so it is set back to the buffer size before each candidate.
sz = SBUtils.__Global.GetLength(FEncryptedData);
res = dec.Decrypt(FEncryptedData, 0, SBUtils.__Global.GetLength(FEncryptedData), buf, 0, ref sz, ek);
if (res == 0) {
// Only the first sz bytes of buf hold plaintext after a successful decrypt, so the copy is cut to
// sz.
FCachedKey = SBUtils.__Global.CloneArray(buf, 0, sz);
return;
}
}
throw new EElKeyProtectionHandlerError(string.Format("Decryption error ({0})", res));
}
finally { object decObj = dec; SBUtils.__Global.FreeAndNil(ref decObj); dec = null; SBUtils.__Global.ReleaseArray(ref buf); SBUtils.__Global.ReleaseArray(ref ek); }
    
}


public TElDSEncryptedDataKeyProtectionHandler()
                                               : base() {
// FGenericKeys must exist before Reset runs, because Reset calls Clear on it.
FCachedKey = new byte[0]; FEncryptedData = new byte[0]; FEncryptionKey = new byte[0]; FGenericKeys = new TElByteArrayList();;
Reset();
}

public override void Destroy() {
// Reset runs before the list is freed for the same reason, since it clears FGenericKeys.
Reset();
object keysObj = FGenericKeys;
SBUtils.__Global.FreeAndNil(ref keysObj);
FGenericKeys = null;
SBUtils.__Global.ReleaseArray(ref FCachedKey);
SBUtils.__Global.ReleaseArray(ref FEncryptedData);
SBUtils.__Global.ReleaseArray(ref FEncryptionKey);
base.Destroy();
}

public override byte[] GetOID() {
byte[] Result;
Result = (byte[])(SBPKCS7.__Global.SB_OID_PKCS7_ENCRYPTED_DATA);
return Result;
}

public override string GetDescription() {
string Result;
Result = "PKCS7-compliant encryptedData key container handler";
return Result;
}

public override TElDSCustomKeyProtectionHandler CreateInstance() {
TElDSCustomKeyProtectionHandler Result;
Result = new TElDSEncryptedDataKeyProtectionHandler();
return Result;
}

public override void Load(byte[] Buffer) {
TElMessageDecryptor dec = null;
byte[] buf = null;
int sz = 0;
int res = 0;
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDataStorage", "TElDSEncryptedDataKeyProtectionHandler", "Load", "Buffer:");
SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDataStorage", "TElDSEncryptedDataKeyProtectionHandler", "Load", Buffer, 0, (SBUtils.__Global.GetLength(Buffer)));
}
// Reset does not empty FCachedKey, so it is emptied here before the new blob is loaded.
Reset();
SBUtils.__Global.SetLength(ref FCachedKey, 0);
FEncryptedData = SBUtils.__Global.CloneArray(Buffer);
dec = new TElMessageDecryptor();
try {
dec.DecryptionOptions = 1;
sz = SBUtils.__Global.GetLength(Buffer);
SBUtils.__Global.SetLength(ref buf, sz);
// The decrypt runs with an empty key only to parse the blob. buf is discarded, and apart from the
// two codes checked below any result is accepted before the algorithm is read.
res = dec.Decrypt(Buffer, 0, SBUtils.__Global.GetLength(Buffer), buf, 0, ref sz, SBUtils.__Global.EmptyArray());
if (res == 8193 || res == 8198)
    throw new EElKeyProtectionHandlerError("Bad enveloped data");
FAlgorithm = dec.Algorithm;
} finally { SBUtils.__Global.ReleaseArray(ref buf); object decObj = dec; SBUtils.__Global.FreeAndNil(ref decObj); dec = null; }
}

public override byte[] Save() {
byte[] Result;
Result = FEncryptedData;
return Result;
}

public override byte[] GetKey() {
byte[] Result;
if (SBUtils.__Global.GetLength(FCachedKey) == 0)
    DecryptKey();
Result = FCachedKey;
return Result;
}

public override void SetKey(byte[] Key) {
TElMessageEncryptor enc = null;
byte[] buf = null;
int sz = 0;
byte[] ek = null;
int res = 0;
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDataStorage", "TElDSEncryptedDataKeyProtectionHandler", "SetKey", "Key:");
SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDataStorage", "TElDSEncryptedDataKeyProtectionHandler", "SetKey", Key, 0, (SBUtils.__Global.GetLength(Key)));
}
enc = new TElMessageEncryptor();
try {
// The raw key is derived from EncryptionKey with the current Algorithm, so Algorithm must be set
// before SetKey is called.
ek = GenerateRawEncryptionKey(FEncryptionKey, FAlgorithm);
enc.EncryptionOptions = 2;
enc.Algorithm = FAlgorithm;
enc.BitsInKey = FBitsInKey;
enc.UseUndefSize = false;
// The first Encrypt call, with a null buffer and sz of 0, is a sizing pass that reports the needed
// length in sz. Its result code is ignored, and the second call fills the buffer.
sz = 0;
enc.Encrypt(Key, 0, SBUtils.__Global.GetLength(Key), buf, 0, ref sz, ek);
SBUtils.__Global.SetLength(ref buf, sz);
res = enc.Encrypt(Key, 0, SBUtils.__Global.GetLength(Key), buf, 0, ref sz, ek);
if (res == 0) {
FEncryptedData = SBUtils.__Global.CloneArray(buf, 0, sz);
} else
    throw new EElKeyProtectionHandlerError(string.Format("Encryption error ({0})", res));
// The cache holds the caller's array itself, so GetKey later returns that same array.
FCachedKey = Key;
} finally { object encObj = enc; SBUtils.__Global.FreeAndNil(ref encObj); enc = null; SBUtils.__Global.ReleaseArray(ref buf); SBUtils.__Global.ReleaseArray(ref ek); }
}



/// <summary>
/// Restores the defaults for a fresh container. EncryptionKey and the cached key are left as they
/// are.
/// </summary>
public override void Reset() {
SBUtils.__Global.SetLength(ref FEncryptedData, 0);
FAlgorithm = 28679;
FBitsInKey = 256;
FGenericKeys.Clear();
}

public override bool KeyAvailable() {
bool Result;
if (SBUtils.__Global.GetLength(FCachedKey) > 0)
    Result = true;
else {
// A failed decrypt is passed to DefaultExceptionHandler. If the handler returns true the exception
// is rethrown; otherwise the method reports false.
try {
DecryptKey();
Result = SBUtils.__Global.GetLength(FCachedKey) > 0;
} catch (System.Exception E) {
if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
    throw;
Result = false;
}
}
return Result;
}

public override void ClearCache() {
SBUtils.__Global.SetLength(ref FCachedKey, 0);
}
public class MetaClass : TElDSCustomKeyProtectionHandler.MetaClass {
public static readonly MetaClass Instance;

static MetaClass() {
Instance = new MetaClass();
}
protected MetaClass() : base() {}
public override Type ActualType() {
return typeof(TElDSEncryptedDataKeyProtectionHandler);
}
public override object @new() {
return new TElDSEncryptedDataKeyProtectionHandler();
}
}
public override TElDSCustomKeyProtectionHandler.MetaClass GetMetaClass() {
return MetaClass.Instance;
}
}
}
