/*
 * Parses SSH wire-format public key blobs for DSS and for ECDSA/EdDSA keys into the object's key
 * fields, and rebuilds such blobs from those fields. It also loads RSA and DSA private keys from
 * PKCS#8 and derives key bytes with a bcrypt-based PBKDF. The methods share state: FAlgorithm and
 * FCurveID select the format, and must be set before ParsePublicKeyECDSA or GetKeyBlob runs. The
 * parsers fill FDSS*, FECC* and FECEdPublic, while GetKeyBlob and the PKCS#8 loaders fill
 * FPublicKeyBlob and FKeyBlob. Parsers return false on malformed input, and caught exceptions go
 * to DefaultExceptionHandler, which decides whether to rethrow.
 */
using System;

using SBConstants;
using SBSSHConstants;
using SBUtils;
using SBASN1Tree;
using SBPublicKeyCrypto;
using SBPKCS8;
using SBHashFunction;
using SBTypes;

namespace SBSSHKeyStorage
{
public partial class TElSSHKey : SBBaseClasses.TSBDisposableBase
{
/// <summary>
/// Expects the DSS prefix followed by four length-prefixed fields, p, q, g and y, in that order.
/// Each field is cleared first so values from an earlier key do not survive. On failure, fields
/// parsed before the bad one stay filled.
/// </summary>
protected internal bool ParsePublicKeyDSS(byte[] Buffer, int Size)
{
bool result = false;
SBUtils.__Global.SetLength(ref FDSSP, 0);
SBUtils.__Global.SetLength(ref FDSSQ, 0);
SBUtils.__Global.SetLength(ref FDSSG, 0);
SBUtils.__Global.SetLength(ref FDSSY, 0);
int bufLen = 0;
int offset = 0;
try
{
if (!SBUtils.__Global.CompareMem(Buffer, 0, (byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_DSS)))
{
return result;
}
// Parsing resumes at byte 11, just after the prefix matched above.
offset = 11;
if (Size - offset < 0)
{
return result;
}
// Each field is a 4-byte length followed by that many bytes. A negative length, or one larger than
// what remains, fails the parse. For example, with Size 100 and offset 15 after the length, a
// length of 90 fails because only 85 bytes remain.
bufLen = ReadLength(Buffer, Size - offset, offset);
offset += 4;
if ((bufLen < 0) || ((Size - offset) < Convert.ToInt64(bufLen)))
{
return result;
}
SBUtils.__Global.SetLength(ref FDSSP, bufLen);
SBUtils.__Global.SBMove(Buffer, offset, FDSSP, 0, bufLen);
offset += bufLen;
bufLen = ReadLength(Buffer, Size - offset, offset);
offset += 4;
if ((bufLen < 0) || ((Size - offset) < Convert.ToInt64(bufLen)))
{
return result;
}
SBUtils.__Global.SetLength(ref FDSSQ, bufLen);
SBUtils.__Global.SBMove(Buffer, offset, FDSSQ, 0, bufLen);
offset += bufLen;
if (Size - offset < 0)
{
return result;
}
bufLen = ReadLength(Buffer, Size - offset, offset);
offset += 4;
if ((bufLen < 0) || ((Size - offset) < Convert.ToInt64(bufLen)))
{
return result;
}
SBUtils.__Global.SetLength(ref FDSSG, bufLen);
SBUtils.__Global.SBMove(Buffer, offset, FDSSG, 0, bufLen);
offset += bufLen;
if (Size - offset < 0)
{
return result;
}
bufLen = ReadLength(Buffer, Size - offset, offset);
offset += 4;
if ((bufLen < 0) || ((Size - offset) < Convert.ToInt64(bufLen)))
{
return result;
}
SBUtils.__Global.SetLength(ref FDSSY, bufLen);
SBUtils.__Global.SBMove(Buffer, offset, FDSSY, 0, bufLen);
// TrimParams runs only once all four values have been copied.
TrimParams();
result = true;
}
catch(Exception E)
{
// When the handler returns true the exception is rethrown; otherwise it is swallowed and false is
// returned.
if ( SBBaseClasses.__Global.DefaultExceptionHandler(E, "") )
{
throw;
}
}
return result;
}
/// <summary>
/// The layout depends on FAlgorithm and FCurveID, which must already be set. The Ed branch reads a
/// name and a raw public key. The other branch checks two identifier strings against the curve,
/// then reads an uncompressed point.
/// </summary>
protected internal bool ParsePublicKeyECDSA(byte[] Buffer, int Size)
{
bool result = false;
byte[] curveName = null;
SBUtils.__Global.SetLength(ref FECCQX, 0);
SBUtils.__Global.SetLength(ref FECCQY, 0);
SBUtils.__Global.SetLength(ref FECEdPublic, 0);
int bufLen = 0;
int offset = 0;
string curveId = default;
int qLen = default;
int idLen, nameLen;

try
{
offset = 0;
if (FAlgorithm == 3)
{
// Reads the leading algorithm-name string; its 4-byte length plus its text give the offset of the
// key field.
curveId = SBSSHUtils.__Global.ReadString(Buffer, 0, Size);
// Curve 12 must carry the Ed25519 prefix and curve 13 the Ed448 prefix. Other curve IDs skip the
// prefix check.
if (FCurveID == 12 && !SBUtils.__Global.CompareMem(Buffer, 0, (byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519)))
{
return result;
}
if (FCurveID == 13 && !SBUtils.__Global.CompareMem(Buffer, 0, (byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_ED448, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ED448)))
{
return result;
}
offset = 4 + (curveId != null ? curveId.Length : 0);
bufLen = ReadLength(Buffer, Size - offset, offset);
offset += 4;
if ((bufLen < 0) || ((Size - offset) < Convert.ToInt64(bufLen)))
{
return result;
}
FECEdPublic = SBUtils.__Global.CloneArray(Buffer, offset, bufLen);
}
else
{
try
{
// The first string must be SSH_ECDSA_ID immediately followed by the curve name, as in the SSH form
// "ecdsa-sha2-nistp256". The second string must be the curve name alone.
curveName = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID]);
byte[] ecdsaId = SBSSHConstants.__Global.SSH_ECDSA_ID;
idLen = ecdsaId != null ? ecdsaId.Length : 0;
nameLen = curveName != null ? curveName.Length : 0;

bufLen = ReadLength(Buffer, Size - offset, offset);
offset += 4;
if ((bufLen < 0) || ((Size - offset) < Convert.ToInt64(bufLen)))
{
return result;
}
// The length must match exactly, so a longer name that merely starts with the expected one is
// rejected.
if (bufLen != idLen + nameLen)
{
return result;
}

if (!SBUtils.__Global.CompareMem(Buffer, offset, ecdsaId, 0, idLen))
{
return result;
}
if (!SBUtils.__Global.CompareMem(Buffer, offset + idLen, curveName, 0, nameLen))
{
return result;
}
offset += bufLen;

bufLen = ReadLength(Buffer, Size - offset, offset);
offset += 4;
if ((bufLen < 0) || ((Size - offset) < Convert.ToInt64(bufLen)))
{
return result;
}
if (bufLen != nameLen)
{
return result;
}
if (!SBUtils.__Global.CompareMem(Buffer, offset, curveName, 0, nameLen))
{
return result;
}
offset += bufLen;
}
finally
{
// curveName is released whether the checks pass or return early.
SBUtils.__Global.ReleaseArray(ref curveName);
}

bufLen = ReadLength(Buffer, Size - offset, offset);
offset += 4;
if ((bufLen < 0) || ((Size - offset) < Convert.ToInt64(bufLen)))
{
return result;
}
// A first byte of 0x04 marks an uncompressed point holding X then Y; other point encodings are
// rejected.
if (Buffer[offset] != 0x04)
{
return result;
}

offset++;
// X and Y take equal halves of the bytes after the marker. A 65-byte point gives qLen 32: X is
// bytes 1–32 and Y is bytes 33–64.
qLen = (bufLen - 1) >> 1;
SBUtils.__Global.SetLength(ref FECCQX, qLen);
SBUtils.__Global.SetLength(ref FECCQY, qLen);
SBUtils.__Global.SBMove(Buffer, offset, FECCQX, 0, qLen);
SBUtils.__Global.SBMove(Buffer, offset + qLen, FECCQY, 0, qLen);
// For example, if the point's bytes start at offset 50, X is read at 51, Y at 83, and
// FPrivKeyOffset becomes 115.
FPrivKeyOffset = offset + qLen * 2;

TrimParams();
}
// Both branches reach here, but TrimParams is called only on the ECDSA path.
result = true;
}
catch(Exception E)
{
if ( SBBaseClasses.__Global.DefaultExceptionHandler(E, "") )
{
throw;
}
}
return result;
}
/// <summary>
/// Builds the SSH public key blob for the current FAlgorithm and returns it. As a side effect it
/// sets FPublicKeyBlob in a different, algorithm-specific encoding: an RSA encoding from
/// EncodePublicKey, a DER INTEGER of y for DSS, 0x04‖X‖Y for ECDSA, and the raw key for Ed curves.
/// An unmatched FAlgorithm returns an empty array and leaves FPublicKeyBlob untouched.
/// </summary>
protected internal byte[] GetKeyBlob()
{
byte[] result = default;
int tempSize = 0;
TElASN1SimpleTag asn1Tag = default;
TElRSAKeyMaterial rsaMaterial = default;
object obj;
SBUtils.__Global.SetLength(ref result, 0);
if (FAlgorithm == 0)
{
result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, __Global.WriteInt(FRSAPublicExponent), __Global.WriteInt(FRSAPublicModulus)});
tempSize = 0;
rsaMaterial = new TElRSAKeyMaterial();
try
{
// Two passes: the first call reports the needed size in tempSize, the buffer is sized to it, and
// the second call writes. The final SetLength trims to the bytes actually written.
rsaMaterial.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(), ref FPublicKeyBlob, ref tempSize, true);
SBUtils.__Global.SetLength(ref FPublicKeyBlob, tempSize);
rsaMaterial.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(), ref FPublicKeyBlob, ref tempSize, true);
SBUtils.__Global.SetLength(ref FPublicKeyBlob, tempSize);
}
finally
{
obj = rsaMaterial;
SBUtils.__Global.FreeAndNil(ref obj);
}
}
else if (FAlgorithm == 1)
{
result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, __Global.WriteInt(FDSSP), __Global.WriteInt(FDSSQ), __Global.WriteInt(FDSSG), __Global.WriteInt(FDSSY)});
asn1Tag = TElASN1SimpleTag.CreateInstance();
// Tag 2 is the ASN.1 INTEGER type, so FPublicKeyBlob holds y as a DER integer.
asn1Tag.TagId = 2;
asn1Tag.Content = FDSSY;
tempSize = 0;
// Same size-then-write pattern: the first SaveToBuffer sets tempSize, and the second fills the
// resized buffer.
asn1Tag.SaveToBuffer(ref FPublicKeyBlob, ref tempSize);
SBUtils.__Global.SetLength(ref FPublicKeyBlob, tempSize);
asn1Tag.SaveToBuffer(ref FPublicKeyBlob, ref tempSize);
obj = asn1Tag;
SBUtils.__Global.FreeAndNil(ref obj);
}
else if (FAlgorithm == 2)
{
if (FCurveID == 12)
{
// Fields follow the order ParsePublicKeyECDSA reads: identifier with curve name, curve name alone,
// then the 0x04-led point. Curve 12 uses a different prefix constant.
result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID]), __Global.WriteInt(SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID])), __Global.WriteInt(SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{SBUtils.__Global.GetByteArrayFromByte(0x04), FECCQX, FECCQY}))});
}
else
{
result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID]), __Global.WriteInt(SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID])), __Global.WriteInt(SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{SBUtils.__Global.GetByteArrayFromByte(0x04), FECCQX, FECCQY}))});
}
FPublicKeyBlob = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{SBUtils.__Global.GetByteArrayFromByte(0x04), FECCQX, FECCQY});
}
else if (FAlgorithm == 3)
{
if (FCurveID == 12)
{
result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519, __Global.WriteInt(FECEdPublic)});
}
else if (FCurveID == 13)
{
result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[]) SBSSHConstants.__Global.SSHKEY_PREFIX_ED448, __Global.WriteInt(FECEdPublic)});
}
else
{
// Curves other than 12 and 13 yield an empty blob, but FPublicKeyBlob is still set from
// FECEdPublic.
result = SBUtils.__Global.EmptyArray();
}
FPublicKeyBlob = SBUtils.__Global.CloneArray(FECEdPublic);
}
return result;
}
/// <summary>
/// Loads a PKCS#8 key, decrypted with Passphrase when needed; LoadFromBuffer returning 0 means
/// success. The key algorithm OID picks RSA or DSA, and any other OID returns false. FAlgorithm is
/// set before decoding, so a failed decode leaves it changed.
/// </summary>
protected internal bool ParsePrivateKeyPKCS8(byte[] Buffer, int Size, string Passphrase)
{
bool result = false;
TElPKCS8PrivateKey pkcs8Key = default;
int bufSize = 0;
int modSize = 0;
int pubExpSize = 0;
int privExpSize = 0;
int pSize = 0;
int qSize = 0;
int gSize = 0;
int ySize = 0;
int xSize = 0;
byte[] buf = null;
byte[] buf1 = null;
object obj;

SBUtils.__Global.SetLength(ref buf, 0);

pkcs8Key = new TElPKCS8PrivateKey();
try
{
result = pkcs8Key.LoadFromBuffer(Buffer, 0, Size, Passphrase) == 0;
if (result)
{
buf = pkcs8Key.KeyMaterial;
bufSize = buf != null ? buf.Length : 0;
if (SBUtils.__Global.CompareContent(pkcs8Key.KeyAlgorithm, SBConstants.__Global.SB_OID_RSAENCRYPTION))
{
FAlgorithm = 0;
privExpSize = 0;
pubExpSize = 0;
modSize = 0;
TElRSAKeyMaterial tempRSAKeyMaterial = new TElRSAKeyMaterial();
try
{
buf1 = null;
// With null buffers this call only reports the three component sizes. A zero or negative size
// means the material could not be decoded.
tempRSAKeyMaterial.DecodePrivateKey(buf, 0, bufSize, ref buf1, 0, ref modSize, ref buf1, 0, ref pubExpSize, ref buf1, 0, ref privExpSize);
if ((privExpSize <= 0) || (pubExpSize <= 0) || (modSize <= 0))
{
// Returning here still runs both finally blocks, so the key objects and buffers are freed.
return false;
}
SBUtils.__Global.SetLength(ref FRSAPublicModulus, modSize);
SBUtils.__Global.SetLength(ref FRSAPublicExponent, pubExpSize);
SBUtils.__Global.SetLength(ref FRSAPrivateExponent, privExpSize);
if (!tempRSAKeyMaterial.DecodePrivateKey(buf, 0, bufSize, ref FRSAPublicModulus, 0, ref modSize, ref FRSAPublicExponent, 0, ref pubExpSize, ref FRSAPrivateExponent, 0, ref privExpSize))
{
return false;
}
}
finally
{
obj = tempRSAKeyMaterial;
SBUtils.__Global.FreeAndNil(ref obj);
}
TrimParams();
// FKeyBlob keeps the decrypted PKCS#8 key material as it was loaded.
SBUtils.__Global.SetLength(ref FKeyBlob, bufSize);
SBUtils.__Global.SBMove(buf, 0, FKeyBlob, 0, bufSize);
}
else if (SBUtils.__Global.CompareContent(pkcs8Key.KeyAlgorithm, SBConstants.__Global.SB_OID_DSA))
{
FAlgorithm = 1;
pSize = 0;
qSize = 0;
gSize = 0;
ySize = 0;
xSize = 0;
TElDSAKeyMaterial tempDSAKeyMaterial = new TElDSAKeyMaterial();
try
{
buf1 = null;
// If the key material alone does not yield all five DSA values, ExtractDSAParamsFromPKCS8 reads
// them from another layout.
tempDSAKeyMaterial.DecodePrivateKey(buf, 0, bufSize, ref buf1, 0, ref pSize, ref buf1, 0, ref qSize, ref buf1, 0, ref gSize, ref buf1, 0, ref ySize, ref buf1, 0, ref xSize);
if ((xSize <= 0) || (ySize <= 0) || (pSize <= 0) || (qSize <= 0) || (gSize <= 0))
{
return ExtractDSAParamsFromPKCS8(pkcs8Key);
}
SBUtils.__Global.SetLength(ref FDSSP, pSize);
SBUtils.__Global.SetLength(ref FDSSQ, qSize);
SBUtils.__Global.SetLength(ref FDSSG, gSize);
SBUtils.__Global.SetLength(ref FDSSY, ySize);
SBUtils.__Global.SetLength(ref FDSSX, xSize);
if (!tempDSAKeyMaterial.DecodePrivateKey(buf, 0, bufSize, ref FDSSP, 0, ref pSize, ref FDSSQ, 0, ref qSize, ref FDSSG, 0, ref gSize, ref FDSSY, 0, ref ySize, ref FDSSX, 0, ref xSize))
{
return ExtractDSAParamsFromPKCS8(pkcs8Key);
}
SBUtils.__Global.SetLength(ref FKeyBlob, bufSize);
SBUtils.__Global.SBMove(buf, 0, FKeyBlob, 0, bufSize);
}
finally
{
obj = tempDSAKeyMaterial;
SBUtils.__Global.FreeAndNil(ref obj);
}
}
else
{
result = false;
}
}
}
finally
{
obj = pkcs8Key;
SBUtils.__Global.FreeAndNil(ref obj);
SBUtils.__Global.ReleaseArray(ref buf);
SBUtils.__Global.ReleaseArray(ref buf1);
}
return result;
}
/// <summary>
/// Handles DSA keys whose key material is a single INTEGER x and whose algorithm parameters are a
/// SEQUENCE of p, q and g. It derives y, then re-encodes all five values into FKeyBlob.
/// </summary>
protected internal bool ExtractDSAParamsFromPKCS8(TElPKCS8PrivateKey Key)
{
const int Asn1Integer = 2;
// 0x30 is the DER SEQUENCE tag, checked as a constructed type.
const int Asn1Sequence = 0x30;
bool result = false;
TElASN1ConstrainedTag priv = default;
TElASN1ConstrainedTag seq = default;
TElASN1ConstrainedTag dssParams = default;
byte[] emptyBuf = null;
object obj;

priv = TElASN1ConstrainedTag.CreateInstance();
try
{
if (!priv.LoadFromBuffer(Key.KeyMaterial, 0, Key.KeyMaterial != null ? Key.KeyMaterial.Length : 0))
{
return result;
}
if (priv.Count == 1 && priv.GetField(0).CheckType(Asn1Integer, false))
{
// FDSSX is set before the parameters are checked, so it stays set if the later checks fail.
FDSSX = ((TElASN1SimpleTag) priv.GetField(0)).Content;
}
else
{
return result;
}
}
finally
{
obj = priv;
SBUtils.__Global.FreeAndNil(ref obj);
}
seq = TElASN1ConstrainedTag.CreateInstance();
try
{
if (!seq.LoadFromBuffer(Key.KeyAlgorithmParams, 0, Key.KeyAlgorithmParams != null ? Key.KeyAlgorithmParams.Length : 0))
{
return result;
}
if (seq.Count != 1 || !seq.GetField(0).CheckType(Asn1Sequence, true))
{
return result;
}
dssParams = (TElASN1ConstrainedTag) seq.GetField(0);
if (dssParams.Count == 3 && dssParams.GetField(0).CheckType(Asn1Integer, false) && dssParams.GetField(1).CheckType(Asn1Integer, false) && dssParams.GetField(2).CheckType(Asn1Integer, false))
{
FDSSP = ((TElASN1SimpleTag) dssParams.GetField(0)).Content;
FDSSQ = ((TElASN1SimpleTag) dssParams.GetField(1)).Content;
FDSSG = ((TElASN1SimpleTag) dssParams.GetField(2)).Content;
// GetPublicKey is called only after P, Q, G and X have been assigned.
FDSSY = GetPublicKey();
}
else
{
return result;
}
}
finally
{
obj = seq;
SBUtils.__Global.FreeAndNil(ref obj);
}
int bufSize = 0;
TElDSAKeyMaterial dsaPubKey = new TElDSAKeyMaterial();
try
{
// Size query first: with emptyBuf the call reports bufSize, then FKeyBlob is sized and filled by
// the second call.
dsaPubKey.EncodePrivateKey(FDSSP, 0, FDSSP != null ? FDSSP.Length : 0, FDSSQ, 0, FDSSQ != null ? FDSSQ.Length : 0, FDSSG, 0, FDSSG != null ? FDSSG.Length : 0, FDSSY, 0, FDSSY != null ? FDSSY.Length : 0, FDSSX, 0, FDSSX != null ? FDSSX.Length : 0, ref emptyBuf, 0, ref bufSize);
SBUtils.__Global.SetLength(ref FKeyBlob, bufSize);
dsaPubKey.EncodePrivateKey(FDSSP, 0, FDSSP != null ? FDSSP.Length : 0, FDSSQ, 0, FDSSQ != null ? FDSSQ.Length : 0, FDSSG, 0, FDSSG != null ? FDSSG.Length : 0, FDSSY, 0, FDSSY != null ? FDSSY.Length : 0, FDSSX, 0, FDSSX != null ? FDSSX.Length : 0, ref FKeyBlob, 0, ref bufSize);
SBUtils.__Global.SetLength(ref FKeyBlob, bufSize);
}
finally
{
obj = dsaPubKey;
SBUtils.__Global.FreeAndNil(ref obj);
}
result = true;
return result;
}
/// <summary>
/// Derives KeyLength bytes from Password and Salt in bcrypt_pbkdf style. The password's SHA-512
/// hash is the bcrypt key. Each block's salt input is SHA-512 of Salt plus a big-endian block
/// counter, and Rounds-1 further rounds are XORed in. Output bytes are interleaved across blocks by
/// stride.
/// </summary>
protected internal byte[] BCrypt_PBKDF(string Password, byte[] Salt, int KeyLength, int Rounds)
{
byte[] result = default;
byte[] shash = default, acount = default;
byte[] tmpout = null;
byte[] out1 = null;
byte[] saltb = null;

int i1, keyIndex, round, count, amt, stride, saltLen;
byte[] passwordb = default;
SBUtils.__Global.SetLength(ref result, KeyLength);
SBUtils.__Global.SetLength(ref tmpout, 32);
SBUtils.__Global.SetLength(ref out1, 32);
amt = KeyLength;
passwordb = SBStrUtils.__Global.StrToUTF8(Password);
// stride is the number of 32-byte blocks needed, and count is the bytes taken from each block. For
// KeyLength 48: stride is 2 and count is 24. Block 1 fills indexes 0,2,…,46 and block 2 fills
// 1,3,…,47.
stride = (amt + tmpout.Length - 1) / tmpout.Length;
count = (amt + stride - 1) / stride;
shash = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA512, passwordb, 0, passwordb != null ? passwordb.Length : 0);
SBUtils.__Global.ReleaseArray(ref passwordb, true);
saltLen = Salt != null ? Salt.Length : 0;
// Four extra bytes hold the block counter, rewritten each pass.
SBUtils.__Global.SetLength(ref saltb, saltLen + 4);
SBUtils.__Global.SBMove(Salt, 0, saltb, 0, saltLen);
keyIndex = 1;
while (amt > 0)
{
saltb[saltLen + 0] = (byte) ((keyIndex >> 24) & 0xff);
saltb[saltLen + 1] = (byte) ((keyIndex >> 16) & 0xff);
saltb[saltLen + 2] = (byte) ((keyIndex >> 8) & 0xff);
saltb[saltLen + 3] = (byte) ((keyIndex) & 0xff);
acount = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA512, saltb, 0, saltLen + 4);
SBBCrypt.TElBCrypt.EncryptRaw32(shash, acount, ref out1);
SBUtils.__Global.SBMove(out1, 0, tmpout, 0, tmpout.Length);
// With Rounds of 1 or less, only the first bcrypt output is used.
for (round = 1; round <= Rounds - 1; round++)
{
acount = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA512, out1, 0, out1 != null ? out1.Length : 0);
SBBCrypt.TElBCrypt.EncryptRaw32(shash, acount, ref out1);
SBUtils.__Global.ReleaseArray(ref acount);
for (i1 = 0; i1 < tmpout.Length; i1++) tmpout[i1] ^= out1[i1];
}
// Narrows count to the bytes still needed, so the last block writes no more than remain.
count = Convert.ToInt32(SBUtils.__Global.Min(count, amt));
for (i1 = 0; i1 < count; i1++)
{
if (i1 * stride + (keyIndex - 1) >= KeyLength)
{
break;
}
result[i1 * stride + (keyIndex - 1)] = tmpout[i1];
}
// i1 equals the number of bytes written from this block, which ends the loop once amt reaches
// zero.
amt -= i1;
keyIndex++;
}
SBUtils.__Global.ReleaseArray(ref tmpout, true);
SBUtils.__Global.ReleaseArray(ref out1, true);
SBUtils.__Global.ReleaseArray(ref saltb);
return result;
}
}
}
