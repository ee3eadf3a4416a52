/*
 * Stores a key with no protection: the loaded buffer, the saved bytes and the key are all one
 * array, FData. Load and SetKey replace FData from their input, while Save and GetKey hand it
 * back. A key that is set is therefore saved unchanged. KeyAvailable reports true even when FData
 * is empty, and ClearCache does nothing because there is no separate cache.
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
public class TElDSPlainKeyProtectionHandler : TElDSCustomKeyProtectionHandler {
/// <summary>
/// Holds the key in the clear, serving at once as the stored form and as the key itself.
/// </summary>
protected byte[] FData;
public TElDSPlainKeyProtectionHandler()
                                       : base() {
FData = new byte[0];;
}

public override void Destroy() {
SBUtils.__Global.ReleaseArray(ref FData);
base.Destroy();
}

public override byte[] GetOID() {
byte[] Result;
Result = (byte[])(SBPKCS7.__Global.SB_OID_PKCS7_DATA);
return Result;
}

public override string GetDescription() {
string Result;
Result = "Plain key container handler";
return Result;
}

public override TElDSCustomKeyProtectionHandler CreateInstance() {
TElDSCustomKeyProtectionHandler Result;
Result = new TElDSPlainKeyProtectionHandler();
return Result;
}

public override void Load(byte[] Buffer) {
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDataStorage", "TElDSPlainKeyProtectionHandler", "Load", "Buffer:");
SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDataStorage", "TElDSPlainKeyProtectionHandler", "Load", Buffer, 0, (SBUtils.__Global.GetLength(Buffer)));
}
Reset();
FData = SBUtils.__Global.CloneArray(Buffer);
}

public override byte[] Save() {
byte[] Result;
// Save and GetKey return the same array, so a change made through one result shows in the other.
Result = FData;
return Result;
}

public override byte[] GetKey() {
byte[] Result;
Result = FData;
return Result;
}

public override void SetKey(byte[] Key) {
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDataStorage", "TElDSPlainKeyProtectionHandler", "SetKey", "Key:");
SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDataStorage", "TElDSPlainKeyProtectionHandler", "SetKey", Key, 0, (SBUtils.__Global.GetLength(Key)));
}
FData = SBUtils.__Global.CloneArray(Key);
}

public override void Reset() {
SBUtils.__Global.SetLength(ref FData, 0);
}

public override bool KeyAvailable() {
bool Result;
// With no protection there is nothing to unlock, so a key is reported as available even when FData
// is empty.
Result = true;
return Result;
}

/// <summary>
/// There is nothing to clear, because the key is kept nowhere but FData, and emptying FData would
/// lose the stored key.
/// </summary>
public override void ClearCache() {
}
public class MetaClass : TElDSCustomKeyProtectionHandler.MetaClass {
public static readonly MetaClass Instance;

static MetaClass() {
Instance = new MetaClass();
}
protected MetaClass() : base() {}
public override Type ActualType() {
return typeof(TElDSPlainKeyProtectionHandler);
}
public override object @new() {
return new TElDSPlainKeyProtectionHandler();
}
}
public override TElDSCustomKeyProtectionHandler.MetaClass GetMetaClass() {
return MetaClass.Instance;
}
}
}
