/*
 * Maps RSA algorithm-identifier parameters between an ASN.1 tree and plain integer and string
 * fields, for two identifier kinds: one used for signing and one used for encryption. In each
 * kind, LoadParameters first resets every field to its defaults, then reads the optional
 * context-tagged children of the parameter SEQUENCE and overwrites only the fields it finds.
 * SaveParameters reverses this: when every value equals its default it writes a bare NULL,
 * otherwise it writes a SEQUENCE holding only the fields that differ. Assign copies settings from
 * an identifier of the same kind, resets to defaults when given a plain RSA identifier, and
 * rejects any other source.
 */
#pragma warning disable

using System;
using SBUtils;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBPEM;
using SBPKCS12;
using SBCRL;
using SBX509Ext;
using SBPEMImportPrivate;
using SBPublicKeyAlgorithms;
using SBSocket;
using SBConstants;
using SBEncryptionAlgorithm;
using SBConverter;
using SBRegEx;
using SBStrUtils;
using SBSecretDecoder;
using SBHashFunction;
using SBPrivateKeyDecoder;
using SBPEMDecoder;
using SBSecureBlackbox;
using SBScanAwareStream;
using SBStream;
using SBDecoder;
using SBSymmetricCryptoProvider;
using SBSymmetricCrypto;
using SBSymmetricKeyCryptoProvider;
using SBPublicKeyCrypto;
using SBPublicKeyCryptoProvider;
using SBAsymmetricKeyCrypto;
using SBAlgorithmIdentifier;
using SBDSAUtils;
using SBRSAUtils;
using SBDHUtils;
using SBHMACSignatureUtils;
using SBRSASignatureUtils;
using SBDSASignatureUtils;
using SBHashSignatureUtils;

namespace SBAlgorithmIdentifier
{
/// <summary>
/// Parameters for the signing identifier: hash code, mask-generation code and its hash code, salt
/// size and trailer value, each with a default that the constructor, LoadParameters and Assign all
/// use.
/// </summary>
public class TElRSAPSSAlgorithmIdentifier : TElAlgorithmIdentifier
{
/// <summary>
/// Standard ASN.1 tag bytes: 2, 5 and 6 are the universal INTEGER, NULL and OBJECT IDENTIFIER tags,
/// 48 is SEQUENCE with the constructed bit set, and 160 to 163 are the context-specific constructed
/// tags [0] to [3].
/// </summary>
private const int SB_ASN1_INTEGER = 2;
private const int SB_ASN1_NULL = 5;
private const int SB_ASN1_OBJECT = 6;
private const int SB_ASN1_SEQUENCE = 48;
private const int SB_ASN1_A0 = 160;
private const int SB_ASN1_A1 = 161;
private const int SB_ASN1_A2 = 162;
private const int SB_ASN1_A3 = 163;
/// <summary>
/// These fields are internal rather than private, so Assign can copy them straight from another
/// instance; the public properties below wrap them with no checks.
/// </summary>
internal int FHashAlgorithm;
internal int FSaltSize;
internal int FTrailerField;
internal int FMGF;
internal int FMGFHashAlgorithm;
/// <summary>
/// Expects the algorithm OID at field 0 of Tag and optional parameters at field 1, and fills the
/// fields from those parameters or leaves them at defaults.
/// </summary>
internal override void LoadParameters(TElASN1ConstrainedTag Tag)
{
// Alias used only to go through the SaltSize and TrailerField property setters below.
TElRSAPSSAlgorithmIdentifier s = this;
// Defaults are set before parsing, so any tagged field missing from the input keeps its default
// and values from an earlier load are not carried over.
FHashAlgorithm = 28929;
FSaltSize = 20;
FTrailerField = 1;
FMGF = 513;
FMGFHashAlgorithm = 28929;
// Missing parameters or an explicit NULL both mean every default applies; for example an
// identifier holding only the OID returns here with salt size 20 and trailer 1.
if (Tag.Count < 2 || Tag.GetField(1).CheckType(SB_ASN1_NULL, false))
return;
if (!Tag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
TElASN1ConstrainedTag ParamTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(1)));
// Only four tagged fields, [0] to [3], are defined, so a longer SEQUENCE is rejected before any
// field is read.
if (ParamTag.Count > 4)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// Records the highest field accepted so far, numbered one past its tag; each branch rejects a tag
// whose number is below this value, so fields must come in ascending order and none may repeat.
// For example [2] then [0] fails, because [2] sets this to 3 and [0] needs it to be 0.
int MinimumValidParamTag = 0;
int i = 0;
while ((MinimumValidParamTag < 4) && (i < ParamTag.Count))
{
// Each context tag is an explicit wrapper, so it must be constructed and hold exactly one child.
if (!ParamTag.GetField(i).IsConstrained)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
TElASN1ConstrainedTag ChildTag;
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ParamTag.GetField(i)));
i++;
if (ChildTag.Count != 1)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
if (ChildTag.TagId == SB_ASN1_A0)
{
// The [0] hash field must come first and must wrap a nested AlgorithmIdentifier SEQUENCE.
if (MinimumValidParamTag > 0 || !ChildTag.GetField(0).IsConstrained)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ChildTag.GetField(0)));
// That inner SEQUENCE holds an OID and at most one more element, which must be NULL if present.
if (ChildTag.Count > 2 || ChildTag.Count < 1 || !ChildTag.GetField(0).CheckType(SB_ASN1_OBJECT, false))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
if ((ChildTag.Count > 1) && !ChildTag.GetField(1).CheckType(SB_ASN1_NULL, false))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// The OID is turned into the library's hash code; the result is stored without any check here.
FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))).Content);
MinimumValidParamTag = 1;
}
else
if (ChildTag.TagId == SB_ASN1_A1)
{
// The [1] field is accepted only if [1] or a later field has not been read yet, and it must wrap a
// SEQUENCE.
if (MinimumValidParamTag > 1 || !ChildTag.GetField(0).IsConstrained)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ChildTag.GetField(0)));
// The mask-generation identifier must be exactly an OID plus a nested hash AlgorithmIdentifier
// SEQUENCE.
if (ChildTag.Count != 2 || !ChildTag.GetField(0).CheckType(SB_ASN1_OBJECT, false) || !ChildTag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// Only the MGF1 OID is accepted, so FMGF keeps the default value set above and is never read from
// the input.
if (!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))).Content, SBConstants.__Global.SB_OID_MGF1))
throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
// Moves down into the hash AlgorithmIdentifier that parameterises MGF1; it follows the same
// OID-plus-optional-NULL rule as the [0] field.
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ChildTag.GetField(1)));
if (ChildTag.Count > 2 || ChildTag.Count < 1 || !ChildTag.GetField(0).CheckType(SB_ASN1_OBJECT, false) || (ChildTag.Count > 1 && !ChildTag.GetField(1).CheckType(SB_ASN1_NULL, false)))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
FMGFHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))).Content);
MinimumValidParamTag = 2;
}
else
if (ChildTag.TagId == SB_ASN1_A2)
{
// The [2] field wraps one INTEGER, the salt size.
if (MinimumValidParamTag > 2 || !ChildTag.GetField(0).CheckType(SB_ASN1_INTEGER, false))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// Written through the SaltSize property, which simply stores the value; the value is not
// range-checked here.
s.SaltSize = SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))));
MinimumValidParamTag = 3;
}
else
if (ChildTag.TagId == SB_ASN1_A3)
{
if (MinimumValidParamTag > 3 || !ChildTag.GetField(0).CheckType(SB_ASN1_INTEGER, false))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// The trailer is read into the field first and checked afterwards, so a value other than 1 stays
// stored when the exception is thrown.
s.TrailerField = SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))));
if (s.TrailerField != 1)
throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
MinimumValidParamTag = 4;
}
else
{
// Any tag other than [0] to [3], for example a universal tag placed directly in the SEQUENCE, is
// rejected.
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
}
}
/// <summary>
/// Appends the parameters to Tag, which must already hold exactly one field (the OID), because the
/// code reads back the new field at index 1.
/// </summary>
internal override void SaveParameters(TElASN1ConstrainedTag Tag)
{
TElRSAPSSAlgorithmIdentifier CustomThis = this;
TElASN1ConstrainedTag OuterTag;
TElASN1SimpleTag InnerTag;
// Only the mask-generation code 513 can be encoded, because the MGF1 OID is the only one written
// below.
if (FMGF != 513)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// When all four values equal their defaults, a NULL is written instead of an empty SEQUENCE, which
// LoadParameters reads back as the same defaults.
if ((FHashAlgorithm == 28929) && (FSaltSize == 20) && (FMGFHashAlgorithm == 28929) && (FTrailerField == 1))
{
Tag.AddField(false);
Tag.GetField(1).TagId = SB_ASN1_NULL;
return;
}
// AddField returns the new field's index; wrapping it in GetField fetches the tag that was just
// created so it can be filled in.
Tag.AddField(true);
Tag.GetField(1).TagId = SB_ASN1_SEQUENCE;
Tag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(1)));
// The [0] hash field is written only when it differs from the default code 28929.
if (FHashAlgorithm != 28929)
{
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(Tag.AddField(true))));
OuterTag.TagId = SB_ASN1_A0;
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)OuterTag.GetField(OuterTag.AddField(true))));
OuterTag.TagId = SB_ASN1_SEQUENCE;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_OBJECT;
InnerTag.Content = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_NULL;
}
// The [1] field nests three levels: [1] wraps a SEQUENCE of the MGF1 OID plus an inner SEQUENCE
// holding the mask hash OID and a NULL.
if (FMGFHashAlgorithm != 28929)
{
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(Tag.AddField(true))));
OuterTag.TagId = SB_ASN1_A1;
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)OuterTag.GetField(OuterTag.AddField(true))));
OuterTag.TagId = SB_ASN1_SEQUENCE;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_OBJECT;
InnerTag.Content = (byte[])SBConstants.__Global.SB_OID_MGF1;
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)OuterTag.GetField(OuterTag.AddField(true))));
OuterTag.TagId = SB_ASN1_SEQUENCE;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_OBJECT;
InnerTag.Content = SBConstants.__Global.GetOIDByHashAlgorithm(FMGFHashAlgorithm);
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_NULL;
}
// The salt [2] field is written whenever a SEQUENCE is written, even at the default value 20. For
// example, hash 28929, salt 32 and trailer 1 give SEQUENCE { [2] { INTEGER 32 } }.
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(Tag.AddField(true))));
OuterTag.TagId = SB_ASN1_A2;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_INTEGER;
SBASN1Tree.__Global.ASN1WriteInteger(InnerTag, CustomThis.SaltSize);
// The [3] trailer is written only when it is not 1, although LoadParameters rejects any trailer
// other than 1 when reading.
if (FTrailerField != 1)
{
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(Tag.AddField(true))));
OuterTag.TagId = SB_ASN1_A3;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_INTEGER;
SBASN1Tree.__Global.ASN1WriteInteger(InnerTag, CustomThis.TrailerField);
}
}
/// <summary>
/// Matches only the RSA-PSS OID constant.
/// </summary>
internal override bool CheckAlgorithmOID(byte[] OID)
{
bool result = SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS);
return result;
}
/// <summary>
/// This identifier reports itself as a signature and public-key algorithm but not an encryption
/// algorithm.
/// </summary>
internal override bool GetIsSignatureAlgorithm()
{
bool result = true;
return result;
}

internal override bool GetIsPublicKeyAlgorithm()
{
bool result = true;
return result;
}

internal override bool GetIsEncryptionAlgorithm()
{
bool result = false;
return result;
}
/// <summary>
/// The hash used for signatures is the [0] hash field, not the mask-generation hash.
/// </summary>
internal override int GetSignatureHashAlgorithm()
{
TElRSAPSSAlgorithmIdentifier CustomThis = this;
int result = CustomThis.HashAlgorithm;
return result;
}
/// <summary>
/// Uses the same defaults as LoadParameters and sets the algorithm code and OID that the base class
/// uses.
/// </summary>
public TElRSAPSSAlgorithmIdentifier() : base()
{
FHashAlgorithm = 28929;
FSaltSize = 20;
FTrailerField = 1;
FMGF = 513;
FMGFHashAlgorithm = 28929;
FAlgorithm = (int)SBRTTI.TSBPublicKeyAlgorithm.caaRsaPss;
FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_RSAPSS;
}
/// <summary>
/// The base class copies its own state first; this method then fills only the fields this subclass
/// adds.
/// </summary>
public override void Assign(TElAlgorithmIdentifier Source)
{
base.Assign(Source);
// A plain RSA identifier carries no PSS settings, so every field goes back to its default.
if ((System.Object)Source is TElRSAAlgorithmIdentifier)
{
FHashAlgorithm = 28929;
FSaltSize = 20;
FTrailerField = 1;
FMGF = 513;
FMGFHashAlgorithm = 28929;
}
else
if ((System.Object)Source is TElRSAPSSAlgorithmIdentifier)
{
// The type test above already guarantees the cast succeeds, so the 0 branches of these expressions
// are never taken.
FHashAlgorithm = (System.Object)Source as TElRSAPSSAlgorithmIdentifier != null ? ((TElRSAPSSAlgorithmIdentifier)Source).FHashAlgorithm : 0;
FSaltSize = (System.Object)Source as TElRSAPSSAlgorithmIdentifier != null ? ((TElRSAPSSAlgorithmIdentifier)Source).FSaltSize : 0;
FTrailerField = (System.Object)Source as TElRSAPSSAlgorithmIdentifier != null ? ((TElRSAPSSAlgorithmIdentifier)Source).FTrailerField : 0;
FMGF = (System.Object)Source as TElRSAPSSAlgorithmIdentifier != null ? ((TElRSAPSSAlgorithmIdentifier)Source).FMGF : 0;
FMGFHashAlgorithm = (System.Object)Source as TElRSAPSSAlgorithmIdentifier != null ? ((TElRSAPSSAlgorithmIdentifier)Source).FMGFHashAlgorithm : 0;
}
else
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
}
}
/// <summary>
/// None of these setters validate input; an unsupported MGF value only fails when SaveParameters
/// runs.
/// </summary>
public int HashAlgorithm
{
get {
    return FHashAlgorithm; }
set {
    FHashAlgorithm = value; }
}
public int SaltSize
{
get {
    return FSaltSize; }
set {
    FSaltSize = value; }
}
public int TrailerField
{
get {
    return FTrailerField; }
set {
    FTrailerField = value; }
}
public int MGF
{
get {
    return FMGF; }
set {
    FMGF = value; }
}
public int MGFHashAlgorithm
{
get {
    return FMGFHashAlgorithm; }
set {
    FMGFHashAlgorithm = value; }
}
}
/// <summary>
/// Parameters for the encryption identifier: hash code, mask-generation code and its hash code, and
/// a label string. A flag can force default fields to be written out.
/// </summary>
public class TElRSAOAEPAlgorithmIdentifier : TElAlgorithmIdentifier
{
/// <summary>
/// Same tag numbering as the signing class, plus universal tag 4 for OCTET STRING, which carries
/// the label.
/// </summary>
private const int SB_ASN1_OCTSTRING = 4;
private const int SB_ASN1_NULL = 5;
private const int SB_ASN1_OBJECT = 6;
private const int SB_ASN1_SEQUENCE = 48;
private const int SB_ASN1_A0 = 160;
private const int SB_ASN1_A1 = 161;
private const int SB_ASN1_A2 = 162;
internal int FHashAlgorithm;
internal int FMGF;
internal int FMGFHashAlgorithm;
/// <summary>
/// Label stored as a string; it is turned into bytes and back through the library's StringOfBytes
/// and BytesOfString.
/// </summary>
internal string FStrLabel;
/// <summary>
/// When true, SaveParameters writes the hash and mask fields even when they hold their defaults.
/// </summary>
internal bool FWriteDefaults;
/// <summary>
/// Reads field 1 of Tag as the parameters, after resetting the hash, mask and label fields to their
/// defaults.
/// </summary>
internal override void LoadParameters(TElASN1ConstrainedTag Tag)
{
FHashAlgorithm = 28929;
FMGFHashAlgorithm = 28929;
FMGF = 513;
FStrLabel = "";
// An explicit NULL means every default applies, including an empty label.
if (Tag.GetField(1).CheckType(SB_ASN1_NULL, false))
return;
if (!Tag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
TElASN1ConstrainedTag ParamTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(1)));
// Only the three tagged fields [0] to [2] are defined, so a longer SEQUENCE is rejected.
if (ParamTag.Count > 3)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
int MinimumValidParamTag = 0;
int i = 0;
// The loop stops after the last input field or once the [2] label has been accepted.
while ((MinimumValidParamTag < 3) && (i < ParamTag.Count))
{
if (!ParamTag.GetField(i).IsConstrained)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
TElASN1ConstrainedTag ChildTag;
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ParamTag.GetField(i)));
i++;
if (!ChildTag.IsConstrained || ChildTag.Count != 1)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// The [0] hash field is allowed only as the first field read, and it follows the same
// OID-plus-optional-NULL layout as in the signing class.
if (ChildTag.TagId == SB_ASN1_A0)
{
if (MinimumValidParamTag > 0 || !ChildTag.GetField(0).IsConstrained)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ChildTag.GetField(0)));
if (ChildTag.Count > 2 || ChildTag.Count < 1 || !ChildTag.GetField(0).CheckType(SB_ASN1_OBJECT, false))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
if ((ChildTag.Count > 1) && !ChildTag.GetField(1).CheckType(SB_ASN1_NULL, false))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))).Content);
MinimumValidParamTag = 1;
}
else
if (ChildTag.TagId == SB_ASN1_A1)
{
if (MinimumValidParamTag > 10 || !ChildTag.GetField(0).IsConstrained)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// Parses MGF1 and its hash exactly as the signing class does; any other mask OID is reported as
// unsupported.
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ChildTag.GetField(0)));
if (ChildTag.Count != 2 || !ChildTag.GetField(0).CheckType(SB_ASN1_OBJECT, false) || !ChildTag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
if (!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))).Content, SBConstants.__Global.SB_OID_MGF1))
throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ChildTag.GetField(1)));
if (ChildTag.Count > 2 || ChildTag.Count < 1 || !ChildTag.GetField(0).CheckType(SB_ASN1_OBJECT, false) || (ChildTag.Count > 1 && !ChildTag.GetField(1).CheckType(SB_ASN1_NULL, false)))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
FMGFHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))).Content);
MinimumValidParamTag = 2;
}
else
if (ChildTag.TagId == SB_ASN1_A2)
{
// The [2] field wraps a SEQUENCE holding the label-source OID and an OCTET STRING.
if (MinimumValidParamTag > 2 || !ChildTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
ChildTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)ChildTag.GetField(0)));
if (ChildTag.Count != 2 || !ChildTag.GetField(0).CheckType(SB_ASN1_OBJECT, false))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// Only the specified-source OID is accepted as the label source.
if (!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(0))).Content, SBConstants.__Global.SB_OID_OAEP_SRC_SPECIFIED))
throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
if (!ChildTag.GetField(1).CheckType(SB_ASN1_OCTSTRING, false))
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// The octet string's bytes become the label.
FStrLabel = SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)((System.Object)ChildTag.GetField(1))).Content);
MinimumValidParamTag = 3;
}
else
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
}
}
/// <summary>
/// Like the signing class, expects Tag to hold only the OID, so the parameters land at index 1.
/// </summary>
internal override void SaveParameters(TElASN1ConstrainedTag Tag)
{
TElRSAOAEPAlgorithmIdentifier CustomThis = this;
TElASN1ConstrainedTag OuterTag;
TElASN1SimpleTag InnerTag;
if (FMGF != 513)
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
// A null label counts as empty here. For example, default hash codes, a null label and
// WriteDefaults false produce a single NULL.
if (!FWriteDefaults && (FHashAlgorithm == 28929) && ((FStrLabel != null ? FStrLabel.Length : 0) == 0) && (FMGFHashAlgorithm == 28929))
{
Tag.AddField(false);
Tag.GetField(1).TagId = SB_ASN1_NULL;
return;
}
Tag.AddField(true);
Tag.GetField(1).TagId = SB_ASN1_SEQUENCE;
Tag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(1)));
// WriteDefaults forces the [0] field even when the hash is the default 28929.
if (FWriteDefaults || (FHashAlgorithm != 28929))
{
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(Tag.AddField(true))));
OuterTag.TagId = SB_ASN1_A0;
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)OuterTag.GetField(OuterTag.AddField(true))));
OuterTag.TagId = SB_ASN1_SEQUENCE;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_OBJECT;
InnerTag.Content = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_NULL;
}
// The [1] layout matches the signing class: MGF1 OID, then a SEQUENCE holding the hash OID and a
// NULL.
if (FWriteDefaults || (FMGFHashAlgorithm != 28929))
{
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(Tag.AddField(true))));
OuterTag.TagId = SB_ASN1_A1;
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)OuterTag.GetField(OuterTag.AddField(true))));
OuterTag.TagId = SB_ASN1_SEQUENCE;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_OBJECT;
InnerTag.Content = (byte[])SBConstants.__Global.SB_OID_MGF1;
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)OuterTag.GetField(OuterTag.AddField(true))));
OuterTag.TagId = SB_ASN1_SEQUENCE;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_OBJECT;
InnerTag.Content = SBConstants.__Global.GetOIDByHashAlgorithm(FMGFHashAlgorithm);
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_NULL;
}
// The label is written only when it is non-empty, even if WriteDefaults is set. For example, label
// "x" with default hashes gives SEQUENCE { [2] { SEQUENCE { OID, OCTET STRING } } }.
if (!SBStrUtils.__Global.StringIsEmpty(CustomThis.StrLabel))
{
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)Tag.GetField(Tag.AddField(true))));
OuterTag.TagId = SB_ASN1_A2;
OuterTag = ((SBASN1Tree.TElASN1ConstrainedTag)((System.Object)OuterTag.GetField(OuterTag.AddField(true))));
OuterTag.TagId = SB_ASN1_SEQUENCE;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_OBJECT;
InnerTag.Content = (byte[])SBConstants.__Global.SB_OID_OAEP_SRC_SPECIFIED;
InnerTag = ((SBASN1Tree.TElASN1SimpleTag)((System.Object)OuterTag.GetField(OuterTag.AddField(false))));
InnerTag.TagId = SB_ASN1_OCTSTRING;
InnerTag.Content = SBUtils.__Global.BytesOfString(CustomThis.StrLabel);
}
}

/// <summary>
/// Matches only the RSA-OAEP OID constant.
/// </summary>
internal override bool CheckAlgorithmOID(byte[] OID)
{
bool result = SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP);
return result;
}

/// <summary>
/// This identifier reports itself as an encryption and public-key algorithm but not a signature
/// algorithm.
/// </summary>
internal override bool GetIsSignatureAlgorithm()
{
bool result = false;
return result;
}
internal override bool GetIsPublicKeyAlgorithm()
{
bool result = true;
return result;
}
internal override bool GetIsEncryptionAlgorithm()
{
bool result = true;
return result;
}
/// <summary>
/// WriteDefaults starts false, so a freshly built identifier saves as NULL.
/// </summary>
public TElRSAOAEPAlgorithmIdentifier() : base()
{
FHashAlgorithm = 28929;
FMGF = 513;
FMGFHashAlgorithm = 28929;
FStrLabel = "";
FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_RSAOAEP;
FAlgorithm = (int)SBRTTI.TSBPublicKeyAlgorithm.caaRsaOaep;
FWriteDefaults = false;
}
/// <summary>
/// Same pattern as the signing class: the base state is copied first, then the subclass fields are
/// reset or copied depending on the source's type.
/// </summary>
public override void Assign(TElAlgorithmIdentifier Source)
{
base.Assign(Source);
if ((System.Object)Source is TElRSAAlgorithmIdentifier)
{
FHashAlgorithm = 28929;
FStrLabel = "";
FMGF = 513;
FMGFHashAlgorithm = 28929;
}
else
if ((System.Object)Source is TElRSAOAEPAlgorithmIdentifier)
{
FHashAlgorithm = (System.Object)Source as TElRSAOAEPAlgorithmIdentifier != null ? ((TElRSAOAEPAlgorithmIdentifier)Source).FHashAlgorithm : 0;
// Strings are immutable, so sharing the source's label reference is enough.
FStrLabel = (System.Object)Source as TElRSAOAEPAlgorithmIdentifier != null ? ((TElRSAOAEPAlgorithmIdentifier)Source).FStrLabel : null;
FMGF = (System.Object)Source as TElRSAOAEPAlgorithmIdentifier != null ? ((TElRSAOAEPAlgorithmIdentifier)Source).FMGF : 0;
FMGFHashAlgorithm = (System.Object)Source as TElRSAOAEPAlgorithmIdentifier != null ? ((TElRSAOAEPAlgorithmIdentifier)Source).FMGFHashAlgorithm : 0;
}
else
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
}
}
/// <summary>
/// None of these setters validate input; only SaveParameters checks the MGF value.
/// </summary>
public int HashAlgorithm
{
get {
    return FHashAlgorithm; }
set {
    FHashAlgorithm = value; }
}
public int MGF
{
get {
    return FMGF; }
set {
    FMGF = value; }
}
public int MGFHashAlgorithm
{
get {
    return FMGFHashAlgorithm; }
set {
    FMGFHashAlgorithm = value; }
}
public string StrLabel
{
get {
    return FStrLabel; }
set {
    FStrLabel = value; }
}
/// <summary>
/// Affects only SaveParameters; LoadParameters neither reads nor changes this flag.
/// </summary>
public bool WriteDefaults
{
get {
    return FWriteDefaults; }
set {
    FWriteDefaults = value; }
}
}
}
