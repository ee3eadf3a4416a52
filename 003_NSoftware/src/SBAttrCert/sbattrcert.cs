/*
 * Reads and builds parts of attribute certificates as ASN.1 trees: each class copies its fields
 * out of a TElASN1ConstrainedTag in LoadFromTag and writes them back into a tag in SaveToTag. Load
 * methods check field counts and tag types (2 INTEGER, 3 BIT STRING, 6 OID, 10 ENUMERATED, 48
 * SEQUENCE, 49 SET) and throw EElAttrCertificateError with the wrong-format code on a mismatch.
 * Save methods report absent or out-of-range values with the field-missing and wrong-field codes.
 * Bit strings pass through ACWriteBitString and ACReadBitString, which add or strip the leading
 * unused-bits byte. Attribute loading can first take the OID with ExtractOID and pick a subclass
 * with CreateInstance.
 */
using System;
using SBCustomCertStorage;
using SBCertValidation;
using SBPKCS7;
using SBPKCS8;
using SBCRLCommon;
using SBASN1Tree;
using SBBaseClasses;
using SBCRL;
using SBUtilsCore;
using SBUtils;
using SBLDAPUtils;
using SBStrUtils;
using SBConstants;
using SBTypes;
using SBASN1;
using SBX509Ext;
using SBX509;
using SBRDN;
using SBAlgorithmIdentifier;

namespace SBAttrCert
{
	//////////////////////////////////////////////////////////////////////////
	//  SBAttrCert UNIT
	//////////////////////////////////////////////////////////////////////////
	public class __Global
	{
        public const TSBDigestedObjectType dotUnknown = TSBDigestedObjectType.dotUnknown;
        public const TSBDigestedObjectType dotPublicKey = TSBDigestedObjectType.dotPublicKey;
        public const TSBDigestedObjectType dotPublicKeyCert = TSBDigestedObjectType.dotPublicKeyCert;
        /// <summary>
        /// The three error codes below are this facility base plus 1, 2 and 3.
        /// </summary>
        public const int ERROR_FACILITY_ATTRCERT = 0x9200;
        public const int SB_ATTRCER_ERROR_WRONG_FORMAT = 0x9201;
        public const int SB_ATTRCER_ERROR_FIELD_MISSING = 0x9202;
        public const int SB_ATTRCER_ERROR_WRONG_FIELD = 0x9203;
        internal const string SWrongAttrCertFormat = "Wrong attribute certificate format";
        internal const string SMandatoryFieldMissing = "Mandatory certificate field is missing";
        internal const string SWrongFieldValue = "Wrong certificate field value";
        /// <summary>
        /// CreateInstance compares the content of an attribute's OID tag with these constants, so
        /// they hold OID content bytes without a tag or length header.
        /// </summary>
        public static readonly TByteArrayConst SB_OID_ATTRIBUTE_CERT = (TByteArrayConst)"\x0\x4a";
        public static readonly TByteArrayConst SB_OID_AC_AUDIT_IDENTITY = (TByteArrayConst)"\x0\x2a";
        public static readonly TByteArrayConst SB_OID_AC_PROXYING = (TByteArrayConst)"\x0\x5a";
        public static readonly TByteArrayConst SB_OID_AC_TARGET_INFORMATION = (TByteArrayConst)"\x55\x1d\x37";
        public static readonly TByteArrayConst SB_OID_AC_AA_CONTROLS = (TByteArrayConst)"\x0\x6a";
        public static readonly TByteArrayConst SB_OID_AC_AUTHENTICATION_INFO = (TByteArrayConst)"\x0\x1a";
        public static readonly TByteArrayConst SB_OID_AC_ACCESS_IDENTITY = (TByteArrayConst)"\x0\x7a";
        public static readonly TByteArrayConst SB_OID_AC_CHARGING_IDENTITY = (TByteArrayConst)"\x0\x8a";
        public static readonly TByteArrayConst SB_OID_AC_GROUP = (TByteArrayConst)"\x0\x9a";
        public static readonly TByteArrayConst SB_OID_AC_ENC_ATTRS = (TByteArrayConst)"\x0\x3a";
        public static readonly TByteArrayConst SB_OID_AC_AT_ROLE = (TByteArrayConst)"\x55\x04\x48";
        public static readonly TByteArrayConst SB_OID_AC_AT_CLEARANCE = (TByteArrayConst)"\x55\x01\x05\x37";
        public static readonly TByteArrayConst SB_OID_AC_NO_REV_AVAIL = (TByteArrayConst)"\x55\x1d\x38";
	    /// <summary>
	    /// Prepends a zero unused-bits byte, so the bit string always covers whole bytes; for Buf
	    /// {0xAB} the result is {0x00, 0xAB}.
	    /// </summary>
	    public static byte[] ACWriteBitString(byte[] Buf)
	    {
		    byte[] Result = SBUtils.__Global.SBConcatArrays((byte)0, Buf);
		    return Result;
	    }

	    /// <summary>
	    /// Strips the first byte only when it is 0, so {0x00, 0xAB} gives {0xAB}, while content
	    /// starting with any other byte, such as {0x03, 0xA8}, is copied unchanged with that byte
	    /// kept. Null or empty input takes the plain-copy branch.
	    /// </summary>
	    public static byte[] ACReadBitString(byte[] Buf)
	    {
		    byte[] Result = null;
		    if ((Buf != null ? Buf.Length : 0) > 0 && Buf[0] == 0)
			    Result = SBStrUtils.__Global.SBCopy(Buf, 1, Buf.Length - 1);
		    else
			    Result = SBStrUtils.__Global.SBCopy(Buf);
		    return Result;
	    }

	}

	// dummy unit-scoping class
	public class Unit : __Global {}

	// ElAttrCertificateError
	public class EElAttrCertificateError : ESecureBlackboxError
	{
		// constructors


	    public EElAttrCertificateError(string AMessage) : base(AMessage) { }

	    /// <summary>
	    /// The constructors only forward their arguments to ESecureBlackboxError.
	    /// </summary>
	    public EElAttrCertificateError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

	    public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

	    public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

	    public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

	    public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

	    public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

	    public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

	    public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	// ElACIssuerSerial
	public class TElACIssuerSerial : TSBDisposableBase
	{
		// Fields

	    protected internal TElGeneralNames FIssuer;

	    protected internal byte[] FSerial;

	    /// <summary>
	    /// Held without the bit-string prefix byte; when it is empty, SaveToTag leaves out the
	    /// optional third field.
	    /// </summary>
	    protected internal byte[] FIssuerUID;

		// methods

	    public TElACIssuerSerial()
	    {
		    // The issuer names are owned here and freed in Destroy; the Issuer property has no
		    // setter, so callers change the names in place.
		    FIssuer = new TElGeneralNames();
		    FSerial = SBUtils.__Global.BytesOfString("\x0");
		    FIssuerUID = SBUtils.__Global.EmptyArray();
	    }

	    public override void Destroy()
	    {
            // FreeAndNil takes an object by reference, so the field is copied to a local of that
            // type, freed there, and the nulled local is written back.
            object localissuer = FIssuer;
            SBUtils.__Global.FreeAndNil(ref localissuer);
            FIssuer = (TElGeneralNames)localissuer;
		    SBUtils.__Global.ReleaseArrays(ref FIssuerUID, ref FSerial);
		    base.Destroy();
	    }

	    public void LoadFromTag(TElASN1ConstrainedTag Tag)
	    {
		    // Expects issuer names, then an INTEGER serial, and reads a BIT STRING issuer UID only
		    // when exactly three fields are present; with four or more fields nothing past the
		    // serial is read. A field of the other tag kind than expected makes the cast throw
		    // InvalidCastException.
		    if (Tag.Count < 2)
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    TElASN1ConstrainedTag IssuerTag = (TElASN1ConstrainedTag)(Tag.GetField(0));
		    FIssuer.LoadFromTag(IssuerTag, false);
		    TElASN1SimpleTag SerialTag = (TElASN1SimpleTag)(Tag.GetField(1));
		    if (!SerialTag.CheckType(2, false))
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    // Serial keeps the tag's content bytes as given, not a decoded number.
		    FSerial = SerialTag.Content;
		    if (Tag.Count == 3)
		    {
			    SerialTag = (TElASN1SimpleTag)(Tag.GetField(2));
			    if (!SerialTag.CheckType(3, false))
				    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
			    FIssuerUID = __Global.ACReadBitString(SerialTag.Content);
		    }
	    }

	    public void SaveToTag(TElASN1ConstrainedTag Tag)
	    {
		    // Mirrors LoadFromTag: a SEQUENCE holding the issuer names, then the serial as
		    // INTEGER, then the UID as a BIT STRING only when it is non-empty.
		    Tag.TagId = 48;
		    // AddField(true) adds a constrained child and AddField(false) a simple one; the
		    // returned index is passed to GetField and the result is cast to match.
		    TElASN1ConstrainedTag IssuerTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
		    FIssuer.SaveToTag(IssuerTag);
		    TElASN1SimpleTag SerialTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
		    SerialTag.TagId = 2;
		    SerialTag.Content = FSerial;
		    if (((FIssuerUID != null) ? FIssuerUID.Length : 0) > 0)
		    {
			    SerialTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			    SerialTag.TagId = 3;
			    SerialTag.Content = __Global.ACWriteBitString(FIssuerUID);
		    }
	    }

	    public TElGeneralNames Issuer { get { return FIssuer; } }
	    public byte[] Serial { get { return FSerial; } set { FSerial = value; } }
	    public byte[] IssuerUID { get { return FIssuerUID; } set { FIssuerUID = value; } }
	}

	// ElACObjectDigestInfo
	public class TElACObjectDigestInfo : TSBDisposableBase
	{
		// Fields

	    protected internal TSBDigestedObjectType FDigestedObjType;

	    /// <summary>
	    /// Null until LoadFromTag or the DigestAlg setter fills it, and SaveToTag throws
	    /// field-missing while it is null; Destroy frees whatever object it holds, including one
	    /// assigned through the setter.
	    /// </summary>
	    protected internal TElAlgorithmIdentifier FDigestAlg;

	    protected internal byte[] FObjDigest;

	    public TElACObjectDigestInfo()
	    {
		    FDigestedObjType = TSBDigestedObjectType.dotUnknown;
		    FObjDigest = SBUtils.__Global.EmptyArray();
	    }

	    public override void Destroy()
	    {
            object localdigestAlg = FDigestAlg;
            SBUtils.__Global.FreeAndNil(ref localdigestAlg);
            FDigestAlg = (TElAlgorithmIdentifier)localdigestAlg;
		    SBUtils.__Global.ReleaseArray(ref FObjDigest);
		    base.Destroy();
	    }

	    /// <summary>
	    /// Reads three fields in order: an ENUMERATED whose value 0 maps to dotPublicKey and 1 to
	    /// dotPublicKeyCert, an algorithm identifier, and a BIT STRING digest. Any other enumerated
	    /// value throws, and fields after the third are ignored.
	    /// </summary>
	    public void LoadFromTag(TElASN1ConstrainedTag Tag)
	    {
		    if (Tag.Count < 3)
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    TElASN1ConstrainedTag SeqTag;
		    TElASN1SimpleTag SimpTag = (TElASN1SimpleTag)(Tag.GetField(0));
		    if (!SimpTag.CheckType(10, false))
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    switch (SBASN1Tree.__Global.ASN1ReadInteger(SimpTag))
		    {
			    case 0:
				    FDigestedObjType = TSBDigestedObjectType.dotPublicKey;
				    break;
			    case 1:
				    FDigestedObjType = TSBDigestedObjectType.dotPublicKeyCert;
				    break;
			    default:
				    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    }
		    SeqTag = (TElASN1ConstrainedTag)(Tag.GetField(1));
		    FDigestAlg = TElAlgorithmIdentifier.CreateFromTag(SeqTag);
		    SimpTag = (TElASN1SimpleTag)(Tag.GetField(2));
		    if (!SimpTag.CheckType(3, false))
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    FObjDigest = __Global.ACReadBitString(SimpTag.Content);
	    }

	    /// <summary>
	    /// Checks values while writing: dotUnknown throws wrong-field and a null DigestAlg throws
	    /// field-missing. Each throw comes after earlier fields were already added, so a failed
	    /// save leaves Tag partly filled.
	    /// </summary>
	    public void SaveToTag(TElASN1ConstrainedTag Tag)
	    {
		    Tag.TagId = 48;
		    TElASN1ConstrainedTag SeqTag;
		    TElASN1SimpleTag SimpTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
		    SimpTag.TagId = 10;
		    if (FDigestedObjType == TSBDigestedObjectType.dotPublicKey)
			    SimpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)(0));
		    else if (FDigestedObjType == TSBDigestedObjectType.dotPublicKeyCert)
			    SimpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)(1));
		    else
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FIELD, __Global.SWrongFieldValue);
		    if (FDigestAlg != null)
		    {
			    SeqTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			    FDigestAlg.SaveToTag(SeqTag);
		    }
		    else
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_FIELD_MISSING, __Global.SMandatoryFieldMissing);
		    SimpTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
		    SimpTag.TagId = 3;
		    SimpTag.Content = __Global.ACWriteBitString(FObjDigest);
	    }

	    public TSBDigestedObjectType DigestedObjType { get { return FDigestedObjType; } set { FDigestedObjType = value; } }
	    public TElAlgorithmIdentifier DigestAlg { get { return FDigestAlg; } set { FDigestAlg = value; } }
	    public byte[] ObjDigest { get { return FObjDigest; } set { FObjDigest = value; } }
	}

	// ElACAttribute
	public class TElACAttribute : TSBDisposableBase
	{
		// Fields

	    protected internal byte[] FType;

	    /// <summary>
	    /// Each entry is a whole serialized value tag, not just its content; SaveToTag writes the
	    /// entries back with WriteHeader off so no second header is added.
	    /// </summary>
	    protected internal SBLists.TElByteArrayList FValues;

		// methods

	    public TElACAttribute()
	    {
		    FType = SBUtils.__Global.EmptyArray();
		    FValues = new SBLists.TElByteArrayList();
	    }

	    public override void Destroy()
	    {
            object localvalues = FValues;
            SBUtils.__Global.FreeAndNil(ref localvalues);
            FValues = (SBLists.TElByteArrayList)localvalues;
		    SBUtils.__Global.ReleaseArray(ref FType);
		    base.Destroy();
	    }

	    /// <summary>
	    /// Applies the same SEQUENCE, two-field and OID checks as LoadFromTag but only returns the
	    /// OID content. A caller can then choose the subclass with CreateInstance before loading
	    /// the tag into it.
	    /// </summary>
	    public static byte[] ExtractOID(TElASN1ConstrainedTag Tag)
	    {
		    if (!Tag.CheckType(48, true))
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    if (Tag.Count != 2)
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    TElASN1SimpleTag SimpTag = (TElASN1SimpleTag)(Tag.GetField(0));
		    if (!SimpTag.CheckType(6, false))
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    byte[] Result = SimpTag.Content;
		    return Result;
	    }

	    /// <summary>
	    /// Returns a new, unloaded instance that the caller still has to fill with LoadFromTag; any
	    /// OID not listed gives a plain TElACAttribute.
	    /// </summary>
	    public static TElACAttribute CreateInstance(byte[] OID)
	    {
		    TElACAttribute Result = null;
		    if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AUTHENTICATION_INFO))
			    Result = new TElACAuthenticationInfoAttribute();
		    else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_ACCESS_IDENTITY))
			    Result = new TElACAccessIndentityAttribute();
		    else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_CHARGING_IDENTITY))
			    Result = new TElACChargingIdentityAttribute();
		    else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_GROUP))
			    Result = new TElACGroupAttribute();
		    else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AT_ROLE))
			    Result = new TElACRoleAttribute();
		    else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AT_CLEARANCE))
			    Result = new TElACClearanceAttribute();
		    else
			    Result = new TElACAttribute();
		    return Result;
	    }

	    /// <summary>
	    /// Accepts only a SEQUENCE of exactly two fields, an OID and a non-empty SET. Values are
	    /// appended without clearing, so loading two tags into one object collects the values of
	    /// both.
	    /// </summary>
	    public virtual void LoadFromTag(TElASN1ConstrainedTag Tag)
	    {
		    if (!Tag.CheckType(48, true))
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    if (Tag.Count != 2)
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    TElASN1SimpleTag SimpTag = (TElASN1SimpleTag)(Tag.GetField(0));
		    if (!SimpTag.CheckType(6, false))
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    FType = SimpTag.Content;
		    TElASN1ConstrainedTag SetTag = (TElASN1ConstrainedTag)(Tag.GetField(1));
		    if ((SetTag.TagId != 49) || (SetTag.Count == 0))
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, __Global.SWrongAttrCertFormat);
		    for (int i = 0, b__1 = SetTag.Count - 1; i <= b__1; i++)
		    {
			    byte[] Buf = null;
			    TElASN1CustomTag ValueTag = SetTag.GetField(i);
			    int Size = 0;
			    // SaveToBuffer runs twice on the same value: first with Buf null and Size 0, then,
			    // after Buf is sized to the Size that call left, to write the bytes. The final
			    // SetLength trims Buf to the written size.
			    ValueTag.SaveToBuffer(ref Buf, 0, ref Size);
			    SBUtils.__Global.SetLength(ref Buf, Size);
			    ValueTag.SaveToBuffer(ref Buf, 0, ref Size);
			    SBUtils.__Global.SetLength(ref Buf, Size);
			    FValues.Add(Buf);
		    }
	    }

	    public virtual void SaveToTag(TElASN1ConstrainedTag Tag)
	    {
		    // An attribute with no values throws field-missing before Tag is changed, matching
		    // LoadFromTag's refusal of an empty SET.
		    if (FValues.Count == 0)
			    throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_FIELD_MISSING, __Global.SMandatoryFieldMissing);
		    Tag.TagId = 48;
		    TElASN1SimpleTag SimpTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
		    SimpTag.TagId = 6;
		    SimpTag.Content = FType;
		    TElASN1ConstrainedTag SetTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
		    SetTag.TagId = 49;
		    for (int i = 0, b__1 = FValues.Count - 1; i <= b__1; i++)
		    {
			    SimpTag = (TElASN1SimpleTag)(SetTag.GetField(SetTag.AddField(false)));
			    SimpTag.WriteHeader = false;
			    SimpTag.Content = FValues[i];
		    }
	    }

	    public byte[] AType { get { return FType; } set { FType = value; } }
	    public SBLists.TElByteArrayList Values { get { return FValues; } }
	}

	// ElACAuthenticationInfoAttribute
	public class TElACAuthenticationInfoAttribute : TElACSvceAuthInfoBasedAttribute
	{
		// methods

	    public TElACAuthenticationInfoAttribute()
	    {
		    // Presets the type to the OID that CreateInstance matches to choose this class;
		    // LoadFromTag still overwrites it with the OID read from the tag.
		    FType = (byte[])__Global.SB_OID_AC_AUTHENTICATION_INFO;
	    }
	}

}
