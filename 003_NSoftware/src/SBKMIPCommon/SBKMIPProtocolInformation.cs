/*
 * Holds three KMIP information structures (extension, profile and validation) as plain field sets,
 * and converts each one to and from a TElKMIPNode tree. Optional integer fields carry a matching
 * IsSet flag, so SaveToNode writes a child only when a value was actually given; for strings, an
 * empty value means absent. SaveToNode first checks IsSet, which names the required fields, and
 * throws if they are missing. LoadFromNode checks the node's tag, calls Clear, scans the children
 * by tag name, and then demands the same IsSet condition. Enumerated fields are range-checked both
 * in their setters and while loading.
 */
using System;
using SBConstants;
using SBUtils;
using System.Net.Sockets;
using SBTypes;
using SBExceptions;
using SBASN1;
using SBX509;
using SBCryptoProv;
using SBStringList;
using SBCustomCertStorage;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPProtocolCore;
using SBKMIPProtocolServer;
using SBKMIPTypes;
using SBKMIPClient;
using SBKMIPServer;
using SBKMIPProtocolClient;
using SBKMIPEncodingCommon;
using SBBaseClasses;

namespace SBKMIPCommon {
	/// <summary>
	/// One extension entry: a required name plus an optional tag and type, each with a flag that
	/// records whether it was given.
	/// </summary>
	public class TElKMIPExtensionInformation :  TSBDisposableBase {
protected internal string FExtensionName;
protected internal int FExtensionTag;
protected internal int FExtensionType;
/// <summary>
/// Becomes true once SetExtensionTag runs, so a tag value of 0 is still written by SaveToNode when
/// it was set explicitly.
/// </summary>
protected internal bool FIsSetExtensionTag;
protected internal bool FIsSetExtensionType;


protected internal void SetExtensionTag(int Value)
{
	FIsSetExtensionTag = true;
	FExtensionTag = Value;
}

protected internal void SetExtensionType(int Value)
{
	FIsSetExtensionType = true;
	FExtensionType = Value;
}

/// <summary>
/// Resets the name and both flags but leaves FExtensionTag and FExtensionType untouched; the old
/// numbers stay readable through the properties, but SaveToNode no longer writes them.
/// </summary>
protected internal void Clear()
{
	FExtensionName = "";
	FIsSetExtensionTag = false;
	FIsSetExtensionType = false;
}

/// <summary>
/// Clear runs before the name is stored, so an instance built with the default empty name reports
/// IsSet false and cannot be saved until ExtensionName is assigned.
/// </summary>
public  TElKMIPExtensionInformation(string ExtensionName = "") : base()
{
	Clear();
	FExtensionName = ExtensionName;
}

public bool IsSet()
{
	// The name is the only required field, and an empty string counts as missing.
	bool Result = FExtensionName != "" ;
	return Result;
}

/// <summary>
/// Fills the caller's node in place: it sets the structure tag, adds the name child, then adds the
/// tag and type children only if their flags are set; it throws before touching the node when no
/// name is present.
/// </summary>
public void SaveToNode(TElKMIPNode ANode)
{
	if (!IsSet())
		throw new EElKMIPError("Invalid Extension Information");
	ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_INFORMATION;
	// All three SaveToNode methods give their container this same type code; children use 7 for
	// strings, 2 for flagged integers and 5 for the range-checked enumerated values.
	ANode.TagType = 1;
	ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_NAME, 7, FExtensionName)
	);
	if (FIsSetExtensionTag)
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_TAG, 2, FExtensionTag)
		);
	if (FIsSetExtensionType)
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_TYPE, 2, FExtensionType)
		);
}

/// <summary>
/// Accepts only a node carrying the extension tag and throws "Wrong Tag Name" for any other; the
/// object is cleared first, so values from an earlier load never mix with the new ones.
/// </summary>
public void LoadFromNode(TElKMIPNode ANode)
{
	if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_INFORMATION)) {
		Clear();
		// Loop idiom used throughout: with 3 children, stop__ starts at 2, becomes 3 after the
		// increment, and i__ runs 0, 1, 2; with no children stop__ is -1 and the body is skipped
		// entirely.
		int i__ = 0;
		int stop__ = ANode.ChildNodesCount - 1;
		if (i__ <= stop__) {
			stop__++;
			do {
				// Children matching none of the three tags are ignored, and a repeated tag
				// overwrites the earlier value, so the last occurrence wins.
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_NAME))
					FExtensionName = ANode[i__].ValueAsString;
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_TAG))
					SetExtensionTag (ANode[i__].ValueAsInteger);
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_TYPE))
					SetExtensionType (ANode[i__].ValueAsInteger);
				i__++;
			} while (i__ != stop__);
		}
		// A node without a non-empty name child fails here; any tag or type already read stays in
		// the object when the exception is thrown.
		if (!IsSet())
			throw new EElKMIPError("Invalid Extension Information");

	} else
		throw new EElKMIPError("Wrong Tag Name");
}

/// <summary>
/// Copies values and flags straight into the fields, so an unset tag or type in Source stays unset
/// here instead of being marked set by the property setters.
/// </summary>
public void Assign(TElKMIPExtensionInformation Source)
{
	FExtensionName = Source.ExtensionName;
	FExtensionTag = Source.ExtensionTag;
	FIsSetExtensionTag = Source.IsSetExtensionTag;
	FExtensionType = Source.ExtensionType;
	FIsSetExtensionType = Source.IsSetExtensionType;
}

public string ExtensionName {
	get { return FExtensionName; }
	set { FExtensionName = value; }
}


/// <summary>
/// Assigning through this property also marks the tag as set; only Clear turns the flag off again.
/// </summary>
public int ExtensionTag {
	get { return FExtensionTag; }
	set { SetExtensionTag( value); }
}


public int ExtensionType {
	get { return FExtensionType; }
	set { SetExtensionType( value); }
}


public bool IsSetExtensionTag {
	get { return FIsSetExtensionTag; }
}


public bool IsSetExtensionType {
	get { return FIsSetExtensionType; }
}

	}

	/// <summary>
	/// One profile entry: a required profile name number with an optional server URI and port.
	/// </summary>
	public class TElKMIPProfileInformation :  TSBDisposableBase {
protected internal int FProfileName;
protected internal string FServerURI;
protected internal int FServerPort;
protected internal bool FIsSetServerPort;


protected internal void SetProfileName(int Value)
{
	// Accepts 1 through 120; anything else throws and keeps the previous value. Because 0 is
	// outside this range, a name can never be reset to the unset state through the setter.
	if ((Value >= 1 & Value <= 120)) {
		FProfileName = Value;
	} else
		throw new EElKMIPError("Unknown Profile Name");
}

protected internal void SetServerPort(int Value)
{
	FIsSetServerPort = true;
	FServerPort = Value;
}

protected internal void Clear()
{
	FProfileName = 0;
	FServerURI = "";
	FIsSetServerPort = false;
}

public  TElKMIPProfileInformation() : base()
{
	Clear();
}

/// <summary>
/// Chains to the parameterless constructor so Clear runs first; an out-of-range number makes
/// construction itself throw.
/// </summary>
public  TElKMIPProfileInformation(int ProfileName) : this()
{
			SetProfileName(ProfileName);
}

public bool IsSet()
{
	// A profile counts as present once the name is above zero, which SetProfileName or Assign from
	// a set source can produce.
	bool Result = FProfileName > 0;
	return Result;
}

public void SaveToNode(TElKMIPNode ANode)
{
	if (!IsSet())
		throw new EElKMIPError("Invalid Profile Information");
	ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_INFORMATION;
	ANode.TagType = 1;
	ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_NAME, 5, FProfileName)
	);
	// The URI has no flag; an empty string simply omits the child.
	if (FServerURI != "")
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_URI, 7, FServerURI)
		);
	if (FIsSetServerPort)
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_PORT, 2, FServerPort)
		);
}

public void LoadFromNode(TElKMIPNode ANode)
{
	if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_INFORMATION)) {
		Clear();
		int ProfileName = 0;
		int i__ = 0;
		int stop__ = ANode.ChildNodesCount - 1;
		if (i__ <= stop__) {
			stop__++;
			do {
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_NAME)) {
					ProfileName = ANode[i__].ValueAsInteger;
					// Repeats the setter's range check, so an out-of-range value from the wire
					// fails the load with the same message.
					if ((ProfileName >= 1 & ProfileName <= 120)) {
						SetProfileName (ProfileName);
					} else
						throw new EElKMIPError("Unknown Profile Name");
				}
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_URI))
					FServerURI = ANode[i__].ValueAsString;
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_PORT))
					SetServerPort (ANode[i__].ValueAsInteger);
				i__++;
			} while (i__ != stop__);
		}
		// Fails when no profile-name child was present, because the name is still the 0 written by
		// Clear.
		if (!IsSet())
			throw new EElKMIPError("Invalid Profile Information");

	} else
		throw new EElKMIPError("Wrong Tag Name");
}

/// <summary>
/// Copies the name straight into the field without the range check; an unset source, with name 0,
/// leaves this instance unset too.
/// </summary>
public void Assign(TElKMIPProfileInformation Source)
{
	FProfileName = Source.ProfileName;
	FServerURI = Source.ServerURI;
	FServerPort = Source.ServerPort;
	FIsSetServerPort = Source.IsSetServerPort;
}

public int ProfileName {
	get { return FProfileName; }
	set { SetProfileName( value); }
}


public string ServerURI {
	get { return FServerURI; }
	set { FServerURI = value; }
}


public int ServerPort {
	get { return FServerPort; }
	set { SetServerPort( value); }
}


public bool IsSetServerPort {
	get { return FIsSetServerPort; }
}

	}

	/// <summary>
	/// One validation entry: four required values (authority type, major version, validation type,
	/// level), several optional strings, and a list of profile strings.
	/// </summary>
	public class TElKMIPValidationInformation :  TSBDisposableBase {
/// <summary>
/// Owned string list, created in each constructor before Clear runs and freed in Destroy; Clear
/// empties it and Assign replaces its contents.
/// </summary>
protected internal TElStringList FValidationProfiles;
protected internal int FValidationAuthorityType;
protected internal string FValidationAuthorityCountry;
protected internal string FValidationAuthorityURI;
protected internal int FValidationVersionMajor;
protected internal int FValidationVersionMinor;
protected internal int FValidationType;
protected internal int FValidationLevel;
protected internal string FValidationCertificateIdentifier;
protected internal string FValidationCertificateURI;
protected internal string FValidationVendorURI;
protected internal bool FIsSetValidationVersionMajor;
protected internal bool FIsSetValidationVersionMinor;
protected internal bool FIsSetValidationLevel;


/// <summary>
/// Accepts 1 through 3; any other value throws and leaves the field unchanged.
/// </summary>
protected internal void SetValidationAuthorityType(int Value)
{
	if ((Value >= 1 & Value <= 3)) {
		FValidationAuthorityType = Value;
	} else
		throw new EElKMIPError("Unknown Validation Authority Type");
}

protected internal void SetValidationVersionMajor(int Value)
{
	FIsSetValidationVersionMajor = true;
	FValidationVersionMajor = Value;
}

protected internal void SetValidationVersionMinor(int Value)
{
	FIsSetValidationVersionMinor = true;
	FValidationVersionMinor = Value;
}

/// <summary>
/// Accepts 1 through 5; any other value throws and leaves the field unchanged.
/// </summary>
protected internal void SetValidationType(int Value)
{
	if ((Value >= 1 & Value <= 5)) {
		FValidationType = Value;
	} else
		throw new EElKMIPError("Unknown Validation Type");
}

protected internal void SetValidationLevel(int Value)
{
	FIsSetValidationLevel = true;
	FValidationLevel = Value;
}

/// <summary>
/// An Index at or past Count throws EElKMIPError instead of reaching the list.
/// </summary>
protected internal string GetValidationProfiles(int Index)
{
	string Result;
	if (Index < FValidationProfiles.Count) {
		Result = FValidationProfiles[Index];
	} else
		throw new EElKMIPError("List index out of bounds");
	return Result;
}

protected internal int GetValidationProfilesCount()
{
	int Result = FValidationProfiles.Count;
	return Result;
}

/// <summary>
/// Type fields go back to 0 and the flags to false, which makes IsSet false. The major, minor and
/// level numbers keep their old values but stay hidden from SaveToNode. The profile list is
/// emptied, so it must already exist.
/// </summary>
protected internal void Clear()
{
	FValidationAuthorityType = 0;
	FValidationAuthorityCountry = "";
	FValidationAuthorityURI = "";
	FIsSetValidationVersionMajor = false;
	FIsSetValidationVersionMinor = false;
	FValidationType = 0;
	FIsSetValidationLevel = false;
	FValidationCertificateIdentifier = "";
	FValidationCertificateURI = "";
	FValidationVendorURI = "";
	FValidationProfiles.Clear();
}

public  TElKMIPValidationInformation() : base()
{
	// The list is created before Clear because Clear calls FValidationProfiles.Clear().
	FValidationProfiles = new TElStringList();
	Clear();
}

/// <summary>
/// Sets all four required values; either range-checked setter may throw. For example, (1, 2, 1, 3)
/// passes both checks, sets both flags, and yields IsSet true.
/// </summary>
public  TElKMIPValidationInformation(int ValidationAuthorityType, int ValidationVersionMajor, int ValidationType, int ValidationLevel) : base()
{
	FValidationProfiles = new TElStringList();
	Clear();
	SetValidationAuthorityType(ValidationAuthorityType);
	SetValidationVersionMajor(ValidationVersionMajor);
	SetValidationType(ValidationType);
	SetValidationLevel(ValidationLevel);
}

/// <summary>
/// The list field is passed through an object-typed local because the ref parameter needs that
/// exact type; whatever the call leaves in the local is written back before the base Destroy runs.
/// </summary>
public override void Destroy()
{
	object __dest_FValidationProfiles = FValidationProfiles;
	SBUtils.__Global.FreeAndNil(ref __dest_FValidationProfiles);
	FValidationProfiles = (TElStringList)__dest_FValidationProfiles;
	base.Destroy();
}

public bool IsSet()
{
	// All four required values must be present: the two enumerated ones above zero and the major
	// version and level flagged as set.
	bool Result = FValidationAuthorityType > 0 && FIsSetValidationVersionMajor && FValidationType > 0 && FIsSetValidationLevel;
	return Result;
}

/// <summary>
/// Writes children in a fixed order: authority type, country, URI, major, optional minor, type,
/// level, the three optional strings, and finally one child per stored profile.
/// </summary>
public void SaveToNode(TElKMIPNode ANode)
{
	if (!IsSet())
		throw new EElKMIPError("Invalid Validation Information");
	ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_INFORMATION;
	ANode.TagType = 1;
	ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE, 5, FValidationAuthorityType)
	);
	if (FValidationAuthorityCountry != "")
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_AUTHORITY_COUNTRY, 7, FValidationAuthorityCountry)
		);
	if (FValidationAuthorityURI != "")
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_AUTHORITY_URI, 7, FValidationAuthorityURI)
		);
	ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_VERSION_MAJOR, 2, FValidationVersionMajor)
	);
	if (FIsSetValidationVersionMinor)
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_VERSION_MINOR, 2, FValidationVersionMinor)
		);
	ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_TYPE, 5, FValidationType)
	);
	ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_LEVEL, 2, FValidationLevel)
	);
	if (FValidationCertificateIdentifier != "")
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_CERTIFICATE_IDENTIFIER, 7, FValidationCertificateIdentifier)
		);
	if (FValidationCertificateURI != "")
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_CERTIFICATE_URI, 7, FValidationCertificateURI)
		);
	if (FValidationVendorURI != "")
		ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_VENDOR_URI, 7, FValidationVendorURI)
		);
	// Profiles are written in list order, including empty strings; with no profiles stop__ is -1
	// and nothing is added.
	int i__ = 0;
	int stop__ = FValidationProfiles.Count - 1;
	if (i__ <= stop__) {
		stop__++;
		do {
			ANode.AddChildNode (new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_PROFILE, 7, FValidationProfiles[i__])
			);
			i__++;
		} while (i__ != stop__);
	}
}

public void LoadFromNode(TElKMIPNode ANode)
{
	if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_INFORMATION)) {
		Clear();
		int ValidationAuthorityType = 0;
		int ValidationType = 0;
		int i__ = 0;
		int stop__ = ANode.ChildNodesCount - 1;
		if (i__ <= stop__) {
			stop__++;
			do {
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE)) {
					ValidationAuthorityType = ANode[i__].ValueAsInteger;
					// Repeats the setter's 1 to 3 check, so bad wire values fail the load with the
					// same message.
					if ((ValidationAuthorityType >= 1 & ValidationAuthorityType <= 3)) {
						SetValidationAuthorityType (ValidationAuthorityType);
					} else
						throw new EElKMIPError("Unknown Validation Authority Type");
				}
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_AUTHORITY_COUNTRY))
					FValidationAuthorityCountry = ANode[i__].ValueAsString;
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_AUTHORITY_URI))
					FValidationAuthorityURI = ANode[i__].ValueAsString;
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_VERSION_MAJOR))
					SetValidationVersionMajor (ANode[i__].ValueAsInteger);
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_VERSION_MINOR))
					SetValidationVersionMinor (ANode[i__].ValueAsInteger);
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_TYPE)) {
					ValidationType = ANode[i__].ValueAsInteger;
					// Repeats the setter's 1 to 5 check before storing the value.
					if ((ValidationType >= 1 & ValidationType <= 5)) {
						SetValidationType (ValidationType);
					} else
						throw new EElKMIPError("Unknown Validation Type");
				}
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_LEVEL))
					SetValidationLevel (ANode[i__].ValueAsInteger);
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_CERTIFICATE_IDENTIFIER))
					FValidationCertificateIdentifier = ANode[i__].ValueAsString;
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_CERTIFICATE_URI))
					FValidationCertificateURI = ANode[i__].ValueAsString;
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_VENDOR_URI))
					FValidationVendorURI = ANode[i__].ValueAsString;
				// Each profile child is appended rather than overwritten, so repeated profile
				// children all survive in node order; Clear already emptied the list, so old
				// entries do not remain.
				if (SBUtils.__Global.CompareContent(ANode[i__].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_PROFILE))
					AddValidationProfile (ANode[i__].ValueAsString);
				i__++;
			} while (i__ != stop__);
		}
		// A node missing any of the four required children fails here, even if profiles and
		// strings were read.
		if (!IsSet())
			throw new EElKMIPError("Invalid Validation Information");

	} else
		throw new EElKMIPError("Wrong Tag Name");
}

/// <summary>
/// Reads the source's list field directly and copies its contents, so the two objects keep separate
/// lists; the flags are copied as-is, so unset values stay unset.
/// </summary>
public void Assign(TElKMIPValidationInformation Source)
{
	FValidationAuthorityType = Source.ValidationAuthorityType;
	FValidationAuthorityCountry = Source.ValidationAuthorityCountry;
	FValidationAuthorityURI = Source.ValidationAuthorityURI;
	FValidationVersionMajor = Source.ValidationVersionMajor;
	FValidationVersionMinor = Source.ValidationVersionMinor;
	FValidationType = Source.ValidationType;
	FValidationLevel = Source.ValidationLevel;
	FValidationCertificateIdentifier = Source.ValidationCertificateIdentifier;
	FValidationCertificateURI = Source.ValidationCertificateURI;
	FValidationVendorURI = Source.ValidationVendorURI;
	FValidationProfiles.Assign(Source.FValidationProfiles);
	FIsSetValidationVersionMajor = Source.IsSetValidationVersionMajor;
	FIsSetValidationVersionMinor = Source.IsSetValidationVersionMinor;
	FIsSetValidationLevel = Source.IsSetValidationLevel;
}

public void RemoveValidationProfile(int Index)
{
	FValidationProfiles.RemoveAt(Index);
}

/// <summary>
/// Returns whatever index the list's Add reports for the new entry; no check for empty or duplicate
/// strings is made here.
/// </summary>
public int AddValidationProfile(string ValidationProfile)
{
	int Result = FValidationProfiles.Add(ValidationProfile);
	return Result;
}

public void ClearValidationProfiles()
{
	FValidationProfiles.Clear();
}

public int ValidationAuthorityType {
	get { return FValidationAuthorityType; }
	set { SetValidationAuthorityType( value); }
}


public string ValidationAuthorityCountry {
	get { return FValidationAuthorityCountry; }
	set { FValidationAuthorityCountry = value; }
}


public string ValidationAuthorityURI {
	get { return FValidationAuthorityURI; }
	set { FValidationAuthorityURI = value; }
}


public int ValidationVersionMajor {
	get { return FValidationVersionMajor; }
	set { SetValidationVersionMajor( value); }
}


public int ValidationVersionMinor {
	get { return FValidationVersionMinor; }
	set { SetValidationVersionMinor( value); }
}


public int ValidationType {
	get { return FValidationType; }
	set { SetValidationType( value); }
}


public int ValidationLevel {
	get { return FValidationLevel; }
	set { SetValidationLevel( value); }
}


public string ValidationCertificateIdentifier {
	get { return FValidationCertificateIdentifier; }
	set { FValidationCertificateIdentifier = value; }
}


public string ValidationCertificateURI {
	get { return FValidationCertificateURI; }
	set { FValidationCertificateURI = value; }
}


public string ValidationVendorURI {
	get { return FValidationVendorURI; }
	set { FValidationVendorURI = value; }
}

/// <summary>
/// Read-only indexer exposed under the name ValidationProfiles; it goes through the same bounds
/// check as GetValidationProfiles.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("ValidationProfiles")]
public string this[int Index] { get { return GetValidationProfiles(Index); }}

public int ValidationProfilesCount { 
	get { return GetValidationProfilesCount(); }
}

/// <summary>
/// Read-only; only the setters, LoadFromNode and Assign change these flags, and only Clear turns
/// them off.
/// </summary>
public bool IsSetValidationVersionMajor {
	get { return FIsSetValidationVersionMajor; }
}


public bool IsSetValidationVersionMinor {
	get { return FIsSetValidationVersionMinor; }
}


public bool IsSetValidationLevel {
	get { return FIsSetValidationLevel; }
}

	}
}
