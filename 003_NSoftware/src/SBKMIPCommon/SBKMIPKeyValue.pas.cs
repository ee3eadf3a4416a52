/*
 * Models several KMIP structures as objects that write themselves into and read themselves from a
 * TElKMIPNode tree: key information (a unique identifier plus optional cryptographic parameters),
 * device credentials and attestation credentials. Each type follows the same cycle. IsSet decides
 * whether the object holds enough to be written. SaveToNode sets the node's tag name and structure
 * type and appends children. LoadFromNode checks the tag, clears the object, scans the children by
 * tag and then re-checks IsSet. Two factories pick a concrete class from a numeric credential type
 * or key format, from an existing instance, or from a parsed node, and return an empty object
 * without reading the node's values into it.
 */
using System;
using System.Runtime;
using System.Security.Cryptography.X509Certificates;
using SBRSA;
using SBDSA;
using SBDH;
using SBAttributes;
using SBX509;
using SBUtils;
using SBConstants;
using SBASN1Tree;
using System.Security.Cryptography;
using SBRDN;
using SBCustomCertStorage;
using SBPublicKeyCert;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBASN1;
using SBASN1Debug;
using SBBaseClasses;
using Microsoft.Win32.SafeHandles;
using SBKMIPAttributes;
using SBKMIPCommon;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using SBECCommon;
using SBECKeyStorage;
using SBSHA;
using SBECDSA;
using SBHMAC;
using SBSHA2;
using SBSHA3;
using SBSHA1;
using SBXMLDefs;
using SBXMLWriter;
using SBSLexCommon;
using SBDataArrayOutputWriter;
using SBLDAP;
using SBLDAPUtils;
using SBPKCS8;
using SBEncUtils;
using SBHMACUtils;
using SBConfigAttrs;
using SBLDAPConstants;
using SBWinCertStorage;
using SBDNSCommon;
using SBDNSMessages;
using SBDNS;
using SBDS;
using SBSymmetricCrypto;
using SBTOTP;
using SBDCSC;
using SBDCSCCommon;
using SBDCSCClient;
using SBDCSCCloudServices;
using SBX509Crl;
using SBX509Ext;
using SBStrUtils;
using SBWebSocketCommon;
using SBWebSocket;
using SBArrayBuffer;
using SBSSLCommon;
using SBECPEM;
using SBECPKCS10;
using SBECPKCS7;
using SBPrivateKeyStorage;
using SBCertValidation;
using SBOCSPCommon;
using SBOCSP;
using SBCryptoProv;
using SBCustomCrypto;
using SBPrivateKeyInfo;
using SBDSAPrivateKeyStorage;
using SBPKIXCMP;
using SBPEM;
using SBPKIXTSP;
using SBCluster;
using System.Dynamic;
using SBSharedResource;
using SBLDIF;
using SBLDAPClient;
using SBRTFDefs;
using SBRTFReader;
using SBTSC;
using SBDSAKeyGeneration;
using SBDH2;
using SBHTTPCommon;
using SBHTTPWebSocketCommon;
using SBHTTP;
using SBRex;
using SBHTTPWebSocket;
using SBEDK;
using SBHTTPUtils;
using SBHTTPConnectionInfo;
using SBHTTPWebSocketConnectionInfo;
using SBHTTPConstants;
using SBRSAStorage;
using SBTSPUtils;
using SBBlacklistCommon;
using SBOCSPCache;
using SBCACache;
using SBCertificateValidatorBackend;
using SBAlgorithmIdentifier;
using SBPEMUtils;
using SBSharedMessage;
using SBPKCS11T;
using SBPKCS11;
using static SBUtils.__Global;
using static SBKMIPEncodingCommon.__Global;
using static SBKMIPConstants.__Global;

namespace SBKMIPCommon
{
/// <summary>
/// Holds the identifier of a key together with optional cryptographic parameters. SaveToNode writes
/// them as either an encryption or a MAC/signature key-information structure, depending on the type
/// the caller passes in.
/// </summary>
public class TElKMIPKeyInformation : TSBDisposableBase
{
protected internal string FUniqueIdentifier;
/// <summary>
/// Owned by this object: SetCryptographicParameters, Clear and Destroy all release it. It stays
/// null until parameters are set or loaded.
/// </summary>
protected internal TElKMIPCryptographicParameters FCryptographicParameters;
/// <summary>
/// Releases any current parameters first. For a non-null value it then stores a fresh instance
/// filled through Assign, so the stored object is never the caller's instance. A null value leaves
/// the field released.
/// </summary>
protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters  Value)
{
	if (FCryptographicParameters != null) {
		object TempObj0 = FCryptographicParameters;
		SBUtils.__Global.FreeAndNil(ref TempObj0);
		FCryptographicParameters = (TElKMIPCryptographicParameters) TempObj0;
	}
	if (Value != null) {
		FCryptographicParameters = new TElKMIPCryptographicParameters();
		FCryptographicParameters.Assign(Value);
	}
}

/// <summary>
/// Resets to the unset state: the empty identifier makes IsSet false, and the owned parameters are
/// released.
/// </summary>
protected internal void Clear()
{
	FUniqueIdentifier = "";
	if (FCryptographicParameters != null) {
		object TempObj1 = FCryptographicParameters;
		SBUtils.__Global.FreeAndNil(ref TempObj1);
		FCryptographicParameters = (TElKMIPCryptographicParameters) TempObj1;
	}
}

/// <summary>
/// Parameters start as null, and the default empty identifier leaves the object unset.
/// </summary>
public TElKMIPKeyInformation(string UniqueIdentifier = "") : base()
{
	FUniqueIdentifier = UniqueIdentifier;
	FCryptographicParameters = null;
}

/// <summary>
/// Releases the owned parameters before the base destruction runs.
/// </summary>
public override void Destroy()
{
	TElKMIPKeyInformation Self = this;
	if (Self.CryptographicParameters != null) {
		object TempObj0 = FCryptographicParameters;
		SBUtils.__Global.FreeAndNil(ref TempObj0);
		FCryptographicParameters = (TElKMIPCryptographicParameters) TempObj0;
	}
	base.Destroy();
}

/// <summary>
/// Only the identifier counts; parameters alone never make the object set.
/// </summary>
public bool IsSet()
{
	bool Result;
	Result = FUniqueIdentifier != "";
	return Result;
}

/// <summary>
/// Throws before touching the node when the identifier is empty. The node becomes a structure whose
/// first child added here is the Unique Identifier text string. Cryptographic Parameters follow
/// only when present and themselves set. A KeyInformationType other than the two handled cases
/// leaves the node's tag name unchanged.
/// </summary>
public void SaveToNode(TElKMIPNode ANode, TSBKMIPKeyInformationType KeyInformationType)
{
	TElKMIPKeyInformation Self = this;
	if (!Self.IsSet()) {
		throw new EElKMIPError("Invalid Key information");
	}
	switch (KeyInformationType) {
		case TSBKMIPKeyInformationType.kitEncryption:
			ANode.TagName = SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION;
			break;
		case TSBKMIPKeyInformationType.kitMACSignature:
			ANode.TagName = SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION;
			break;
	}
	ANode.TagType = SB_KMIP_TTYPE_STRUCTURE;
	ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TTYPE_TEXT_STRING, FUniqueIdentifier));
	if ((FCryptographicParameters != null) && FCryptographicParameters.IsSet()) {
		// AddChildNode returns the new child's index, which is used to hand that child to the
		// parameters' own SaveToNode.
		FCryptographicParameters.SaveToNode(ANode[ANode.AddChildNode(null)], false);
	}
}

/// <summary>
/// Accepts either key-information tag, so a structure saved as encryption info can be loaded by the
/// same object. Existing contents are cleared first. When a child tag appears more than once, the
/// last one read wins.
/// </summary>
public void LoadFromNode(TElKMIPNode ANode)
{
	TElKMIPKeyInformation Self = this;
	if (CompareContent(ANode.TagName, SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION) || CompareContent(ANode.TagName, SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION)) {
		Self.Clear();
		for (int I = 0, loopTo = ANode.ChildNodesCount - 1; I <= loopTo; I++) {
			if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
				FUniqueIdentifier = ANode[I].ValueAsString;
			}
			if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS)) {
				FCryptographicParameters = new TElKMIPCryptographicParameters();
				FCryptographicParameters.LoadFromNode(ANode[I], false);
			}
		}
		// Rejects a structure that yielded no non-empty identifier; parameters read in the loop
		// stay in the object.
		if (!Self.IsSet()) {
			throw new EElKMIPError("Invalid Key information");
		}
	}
	else {
		throw new EElKMIPError("Wrong Tag Name");
	}
}

/// <summary>
/// Clears first so that a source without parameters leaves this object with none. The setter then
/// makes its own parameters instance from the source's.
/// </summary>
public void Assign(TElKMIPKeyInformation Source)
{
	TElKMIPKeyInformation Self = this;
	Self.Clear();
	FUniqueIdentifier = Source.UniqueIdentifier;
	Self.SetCryptographicParameters(Source.CryptographicParameters);
}

public string UniqueIdentifier
{
	get
	{
		return FUniqueIdentifier;
	}
	set
	{
		FUniqueIdentifier = value;
	}
}

/// <summary>
/// The setter goes through SetCryptographicParameters, so assigning never stores the given
/// reference itself. The getter returns the owned instance directly.
/// </summary>
public TElKMIPCryptographicParameters CryptographicParameters
{
	get
	{
		return FCryptographicParameters;
	}
	set
	{
		TElKMIPKeyInformation Self = this;
		Self.SetCryptographicParameters(value);
	}
}

} /* class TElKMIPKeyInformation */

/// <summary>
/// Credential made of up to six optional text fields. It counts as set when at least one field is
/// non-empty, and only non-empty fields are written.
/// </summary>
public class TElKMIPDeviceCredential : TElKMIPCredential
{
protected internal string FDeviceSerialNumber;
protected internal string FPassword;
protected internal string FDeviceIdentifier;
protected internal string FNetworkIdentifier;
protected internal string FMachineIdentifier;
protected internal string FMediaIdentifier;
/// <summary>
/// Empties all six strings, which makes IsSet false until one is filled again.
/// </summary>
protected internal override void Clear()
{
	FDeviceSerialNumber = "";
	FPassword = "";
	FDeviceIdentifier = "";
	FNetworkIdentifier = "";
	FMachineIdentifier = "";
	FMediaIdentifier = "";
}

/// <summary>
/// Passes the device credential type code to the base constructor. The all-empty defaults give an
/// unset credential, which is the form both factories create.
/// </summary>
public TElKMIPDeviceCredential(string DeviceSerialNumber = "", string Password = "", string DeviceIdentifier = "", string NetworkIdentifier = "", string MachineIdentifier = "", string MediaIdentifier = "") : base(SB_KMIP_CREDTYPE_DEVICE)
{
	FDeviceSerialNumber = DeviceSerialNumber;
	FPassword = Password;
	FDeviceIdentifier = DeviceIdentifier;
	FNetworkIdentifier = NetworkIdentifier;
	FMachineIdentifier = MachineIdentifier;
	FMediaIdentifier = MediaIdentifier;
}

public override bool IsSet()
{
	bool Result;
	Result = ((((((FDeviceSerialNumber != "") || (FPassword != "")) || (FDeviceIdentifier != "")) || (FNetworkIdentifier != "")) || (FMachineIdentifier != "")) || (FMediaIdentifier != ""));
	return Result;
}

/// <summary>
/// Writes a Credential structure holding a Credential Type enumeration taken from FCredentialType,
/// followed by a Credential Value node. Each non-empty field goes inside that value node. For
/// example, with only a serial number and a password set, the value node gets two text-string
/// children.
/// </summary>
public override void SaveToNode(TElKMIPNode ANode)
{
	if (!IsSet()) {
		throw new EElKMIPError("Invalid Credential");
	}
	ANode.TagName = SB_KMIP_TAG_CREDENTIAL;
	ANode.TagType = SB_KMIP_TTYPE_STRUCTURE;
	ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CREDENTIAL_TYPE, SB_KMIP_TTYPE_ENUMERATION, FCredentialType));
	// Keeps the index of the value node so each field below is appended inside it rather than
	// beside it.
	int Index__1 = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CREDENTIAL_VALUE));
	if (FDeviceSerialNumber != "") {
		ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DEVICE_SERIAL_NUMBER, SB_KMIP_TTYPE_TEXT_STRING, FDeviceSerialNumber));
	}
	if (FPassword != "") {
		ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PASSWORD, SB_KMIP_TTYPE_TEXT_STRING, FPassword));
	}
	if (FDeviceIdentifier != "") {
		ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DEVICE_IDENTIFIER, SB_KMIP_TTYPE_TEXT_STRING, FDeviceIdentifier));
	}
	if (FNetworkIdentifier != "") {
		ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_NETWORK_IDENTIFIER, SB_KMIP_TTYPE_TEXT_STRING, FNetworkIdentifier));
	}
	if (FMachineIdentifier != "") {
		ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MACHINE_IDENTIFIER, SB_KMIP_TTYPE_TEXT_STRING, FMachineIdentifier));
	}
	if (FMediaIdentifier != "") {
		ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MEDIA_IDENTIFIER, SB_KMIP_TTYPE_TEXT_STRING, FMediaIdentifier));
	}
}

/// <summary>
/// Works in two passes. The first finds the credential type and the index of the Credential Value
/// child, taking the last one if it is repeated. The second reads the known field tags from that
/// child and ignores any others. A type mismatch, a missing value node, or a value node with no
/// non-empty field throws.
/// </summary>
public override void LoadFromNode(TElKMIPNode ANode)
{
	if (CompareContent(ANode.TagName, SB_KMIP_TAG_CREDENTIAL)) {
		Clear();
		int ValueNode = -1;
		int CredType = -1;
		for (int I = 0, loopTo = ANode.ChildNodesCount - 1; I <= loopTo; I++) {
			if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_CREDENTIAL_TYPE)) {
				CredType = ANode[I].ValueAsInteger;
			}
			if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_CREDENTIAL_VALUE)) {
				ValueNode = I;
			}
		}
		// A node whose credential type differs from FCredentialType is refused here even though
		// the outer tag matches.
		if ((CredType == FCredentialType) && (ValueNode > -1)) {
			for (int I = 0, loopTo1 = ANode[ValueNode].ChildNodesCount - 1; I <= loopTo1; I++) {
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_DEVICE_SERIAL_NUMBER)) {
					FDeviceSerialNumber = ANode[ValueNode][I].ValueAsString;
				}
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_PASSWORD)) {
					FPassword = ANode[ValueNode][I].ValueAsString;
				}
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_DEVICE_IDENTIFIER)) {
					FDeviceIdentifier = ANode[ValueNode][I].ValueAsString;
				}
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_NETWORK_IDENTIFIER)) {
					FNetworkIdentifier = ANode[ValueNode][I].ValueAsString;
				}
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_MACHINE_IDENTIFIER)) {
					FMachineIdentifier = ANode[ValueNode][I].ValueAsString;
				}
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_MEDIA_IDENTIFIER)) {
					FMediaIdentifier = ANode[ValueNode][I].ValueAsString;
				}
			}
			if (!IsSet()) {
				throw new EElKMIPError("Invalid Credential");
			}
		}
		else {
			throw new EElKMIPError("Invalid Credential");
		}
	}
	else {
		throw new EElKMIPError("Wrong Tag Name");
	}
}

/// <summary>
/// Only another device credential is accepted. The base part is copied through the inherited Assign
/// before the six strings.
/// </summary>
public override void Assign(TElKMIPCredential Source)
{
	if (!(Source is TElKMIPDeviceCredential)) {
		throw new EElKMIPError("Invalid type cast");
	}
	base.Assign(Source);
	FDeviceSerialNumber = (Source as TElKMIPDeviceCredential).DeviceSerialNumber;
	FPassword = (Source as TElKMIPDeviceCredential).Password;
	FDeviceIdentifier = (Source as TElKMIPDeviceCredential).DeviceIdentifier;
	FNetworkIdentifier = (Source as TElKMIPDeviceCredential).NetworkIdentifier;
	FMachineIdentifier = (Source as TElKMIPDeviceCredential).MachineIdentifier;
	FMediaIdentifier = (Source as TElKMIPDeviceCredential).MediaIdentifier;
}

public string DeviceSerialNumber
{
	get
	{
		return FDeviceSerialNumber;
	}
	set
	{
		FDeviceSerialNumber = value;
	}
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

public string DeviceIdentifier
{
	get
	{
		return FDeviceIdentifier;
	}
	set
	{
		FDeviceIdentifier = value;
	}
}

public string NetworkIdentifier
{
	get
	{
		return FNetworkIdentifier;
	}
	set
	{
		FNetworkIdentifier = value;
	}
}

public string MachineIdentifier
{
	get
	{
		return FMachineIdentifier;
	}
	set
	{
		FMachineIdentifier = value;
	}
}

public string MediaIdentifier
{
	get
	{
		return FMediaIdentifier;
	}
	set
	{
		FMediaIdentifier = value;
	}
}
} /* class TElKMIPDeviceCredential */

/// <summary>
/// Credential built from a nonce, an attestation type limited to 1, 2 or 3, and optional
/// measurement and assertion byte strings. It counts as set only when the nonce is set and a type
/// has been chosen. The two byte strings are optional on both save and load.
/// </summary>
public class TElKMIPAttestationCredential : TElKMIPCredential
{
/// <summary>
/// Created in the constructor and kept until Destroy. Clear only empties it, so the Nonce property
/// does not return null before destruction.
/// </summary>
protected internal TElKMIPNonce FNonce;
/// <summary>
/// Zero means no type has been chosen; the setter accepts only 1, 2 and 3.
/// </summary>
protected internal int FAttestationType;
protected internal byte[] FAttestationMeasurement;
protected internal byte[] FAttestationAssertion;
/// <summary>
/// Rejects any value outside 1 to 3 with an error and leaves the previous type in place. For
/// example, 0 cannot be set this way, so only Clear resets the type.
/// </summary>
protected internal void SetAttestationType(int Value)
{
	switch (Value) {
		case 1:
		case 2:
		case 3:
			FAttestationType = Value;
			break;
		default:
			throw new EElKMIPError("Unknown Attestation Type");
	}
}

/// <summary>
/// Stores the result of CloneArray rather than the caller's reference; the assertion setter below
/// works the same way.
/// </summary>
protected internal void SetAttestationMeasurement(byte[] Value)
{
	FAttestationMeasurement = CloneArray(Value);
}

protected internal void SetAttestationAssertion(byte[] Value)
{
	FAttestationAssertion = CloneArray(Value);
}

/// <summary>
/// Dereferences FNonce, so it must only run after the nonce exists; the constructor creates the
/// nonce before calling Clear.
/// </summary>
protected internal override void Clear()
{
	FNonce.Clear();
	FAttestationType = 0;
	FAttestationMeasurement = EmptyArray();
	FAttestationAssertion = EmptyArray();
}

public TElKMIPAttestationCredential() : base(SB_KMIP_CREDTYPE_ATTESTATION)
{
	FNonce = new TElKMIPNonce(null, null);
	Clear();
}

/// <summary>
/// Chains to the parameterless constructor, so the nonce exists and the fields are cleared before
/// the given values are set. An attestation type outside 1 to 3 throws from the constructor.
/// </summary>
public TElKMIPAttestationCredential(byte[] NonceID, byte[] NonceValue, int AttestationType, byte[] AttestationMeasurement = null, byte[] AttestationAssertion = null) : this()
{
	TElKMIPAttestationCredential Self = this;
	FNonce.ID = NonceID;
	FNonce.Value = NonceValue;
	Self.SetAttestationType(AttestationType);
	FAttestationMeasurement = CloneArray(AttestationMeasurement);
	FAttestationAssertion = CloneArray(AttestationAssertion);
}

public override void Destroy()
{
	object TempObj0 = FNonce;
	SBUtils.__Global.FreeAndNil(ref TempObj0);
	FNonce = (TElKMIPNonce) TempObj0;
	base.Destroy();
}

/// <summary>
/// Measurement and assertion play no part in this check: a set nonce plus a type is enough.
/// </summary>
public override bool IsSet()
{
	bool Result;
	Result = FNonce.IsSet() && (FAttestationType > 0);
	return Result;
}

/// <summary>
/// The value node holds the nonce, then the attestation type enumeration. Each byte string follows
/// only when it is non-null and non-empty.
/// </summary>
public override void SaveToNode(TElKMIPNode ANode)
{
	if (!IsSet()) {
		throw new EElKMIPError("Invalid Credential");
	}
	ANode.TagName = SB_KMIP_TAG_CREDENTIAL;
	ANode.TagType = SB_KMIP_TTYPE_STRUCTURE;
	ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CREDENTIAL_TYPE, SB_KMIP_TTYPE_ENUMERATION, FCredentialType));
	int Index__1 = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CREDENTIAL_VALUE));
	// The nonce is written into a child added to the value node, located by the index that
	// AddChildNode returns.
	FNonce.SaveToNode(ANode[Index__1][ANode[Index__1].AddChildNode(null)]);
	ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTESTATION_TYPE, SB_KMIP_TTYPE_ENUMERATION, FAttestationType));
		if (((FAttestationMeasurement != null) ? FAttestationMeasurement.Length : 0) > 0) {
		ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTESTATION_MEASUREMENT, SB_KMIP_TTYPE_BYTE_STRING, FAttestationMeasurement));
	}
		if (((FAttestationAssertion != null) ? FAttestationAssertion.Length : 0) > 0) {
		ANode[Index__1].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTESTATION_ASSERTION, SB_KMIP_TTYPE_BYTE_STRING, FAttestationAssertion));
	}
}

/// <summary>
/// Follows the same two-pass pattern as the device credential, reading the Nonce, Attestation Type,
/// Attestation Measurement and Attestation Assertion children of the Credential Value node. An
/// attestation type outside 1 to 3 throws at once. A result without a set nonce or without any type
/// fails the final IsSet check.
/// </summary>
public override void LoadFromNode(TElKMIPNode ANode)
{
	TElKMIPAttestationCredential Self = this;
	if (CompareContent(ANode.TagName, SB_KMIP_TAG_CREDENTIAL)) {
		Clear();
		int ValueNode = -1;
		int CredType = -1;
		int AttestationType;
		for (int I = 0, loopTo = ANode.ChildNodesCount - 1; I <= loopTo; I++) {
			if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_CREDENTIAL_TYPE)) {
				CredType = ANode[I].ValueAsInteger;
			}
			if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_CREDENTIAL_VALUE)) {
				ValueNode = I;
			}
		}
		if ((CredType == FCredentialType) && (ValueNode > -1)) {
			for (int I = 0, loopTo1 = ANode[ValueNode].ChildNodesCount - 1; I <= loopTo1; I++) {
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_NONCE)) {
					FNonce.LoadFromNode(ANode[ValueNode][I]);
				}
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_ATTESTATION_TYPE)) {
					AttestationType = ANode[ValueNode][I].ValueAsInteger;
					switch (AttestationType) {
						case 1:
						case 2:
						case 3:
							Self.SetAttestationType(AttestationType);
							break;
						default:
							throw new EElKMIPError("Unknown Attestation Type");
					}
				}
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_ATTESTATION_MEASUREMENT)) {
					// Byte values read from the node pass through CloneArray before being kept.
					FAttestationMeasurement = CloneArray(ANode[ValueNode][I].ValueAsByteArray);
				}
				if (CompareContent(ANode[ValueNode][I].TagName, SB_KMIP_TAG_ATTESTATION_ASSERTION)) {
					FAttestationAssertion = CloneArray(ANode[ValueNode][I].ValueAsByteArray);
				}
			}
			if (!IsSet()) {
				throw new EElKMIPError("Invalid Credential");
			}
		}
		else {
			throw new EElKMIPError("Invalid Credential");
		}
	}
	else {
		throw new EElKMIPError("Wrong Tag Name");
	}
}

/// <summary>
/// Accepts only another attestation credential. Because it goes through SetAttestationType, a
/// source whose type is still 0 makes this call throw after the nonce has already been copied.
/// </summary>
public override void Assign(TElKMIPCredential Source)
{
	TElKMIPAttestationCredential Self = this;
	if (!(Source is TElKMIPAttestationCredential)) {
		throw new EElKMIPError("Invalid type cast");
	}
	base.Assign(Source);
	FNonce.Assign((Source as TElKMIPAttestationCredential).Nonce);
	Self.SetAttestationType((Source as TElKMIPAttestationCredential).AttestationType);
	Self.SetAttestationMeasurement((Source as TElKMIPAttestationCredential).AttestationMeasurement);
	Self.SetAttestationAssertion((Source as TElKMIPAttestationCredential).AttestationAssertion);
}

/// <summary>
/// Read-only: callers change the nonce's contents through the returned object rather than replacing
/// it.
/// </summary>
public TElKMIPNonce Nonce
{
	get
	{
		return FNonce;
	}
}

public int AttestationType
{
	get
	{
		return FAttestationType;
	}
	set
	{
		TElKMIPAttestationCredential Self = this;
		Self.SetAttestationType(value);
	}
}

public byte[] AttestationMeasurement
{
	get
	{
		return FAttestationMeasurement;
	}
	set
	{
		TElKMIPAttestationCredential Self = this;
		Self.SetAttestationMeasurement(value);
	}
}

public byte[] AttestationAssertion
{
	get
	{
		return FAttestationAssertion;
	}
	set
	{
		TElKMIPAttestationCredential Self = this;
		Self.SetAttestationAssertion(value);
	}
}

} /* class TElKMIPAttestationCredential */

public class Unit : __Global
{
public Unit()
{
}
} /* class Unit */

/// <summary>
/// Maps a credential type code, an existing credential, or a Credential node to a new, empty
/// credential of the matching class. None of these methods copy values into the result.
/// </summary>
public class TElKMIPCredentialFactory : TSBDisposableBase
{
public TElKMIPCredentialFactory() : base()
{
}

public override void Destroy()
{
	base.Destroy();
}

/// <summary>
/// Only the three type constants handled below are known; any other code throws.
/// </summary>
public TElKMIPCredential CreateInstance(int CredentialType)
{
	TElKMIPCredential Result;
	switch (CredentialType) {
		case SB_KMIP_CREDTYPE_USERNAME_AND_PASSWORD:
			Result = new TElKMIPPasswordCredential("", "");
			break;
		case SB_KMIP_CREDTYPE_DEVICE:
			Result = new TElKMIPDeviceCredential("", "", "", "", "", "");
			break;
		case SB_KMIP_CREDTYPE_ATTESTATION:
			Result = new TElKMIPAttestationCredential();
			break;
		default:
			throw new EElKMIPError("Unknown Credential Type");
	}
	return Result;
}

/// <summary>
/// Chooses by the runtime class of Source, and the first matching check wins. A null or
/// unrecognised source falls through to the exception.
/// </summary>
public TElKMIPCredential CreateInstance(TElKMIPCredential Source)
{
	TElKMIPCredential Result;
	if (Source is TElKMIPPasswordCredential) {
		Result = new TElKMIPPasswordCredential("", "");
	}
	else if (Source is TElKMIPDeviceCredential) {
		Result = new TElKMIPDeviceCredential("", "", "", "", "", "");
	}
	else if (Source is TElKMIPAttestationCredential) {
		Result = new TElKMIPAttestationCredential();
	}
	else {
		throw new EElKMIPError("Unknown Credential Type");
	}
	return Result;
}

/// <summary>
/// Scans for the first Credential Type child and stops there. A Credential node with no such child
/// returns null rather than throwing, while an unknown type code throws.
/// </summary>
public TElKMIPCredential CreateInstance(TElKMIPNode ANode)
{
	TElKMIPCredential Result = null;
	if (CompareContent(ANode.TagName, SB_KMIP_TAG_CREDENTIAL)) {
		for (int I = 0, loopTo = ANode.ChildNodesCount - 1; I <= loopTo; I++) {
			if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_CREDENTIAL_TYPE)) {
				switch (ANode[I].ValueAsInteger) {
					case SB_KMIP_CREDTYPE_USERNAME_AND_PASSWORD:
						Result = new TElKMIPPasswordCredential("", "");
						break;
					case SB_KMIP_CREDTYPE_DEVICE:
						Result = new TElKMIPDeviceCredential("", "", "", "", "", "");
						break;
					case SB_KMIP_CREDTYPE_ATTESTATION:
						Result = new TElKMIPAttestationCredential();
						break;
					default:
						throw new EElKMIPError("Unknown Credential Type");
				}
				break;
			}
		}
	}
	else {
		throw new EElKMIPError("Wrong Tag Name");
	}
	return Result;
}
} /* class TElKMIPCredentialFactory */

/// <summary>
/// Chooses the key value class from the shape of a Key Value node and, for structured key material,
/// from the key format type supplied by the caller.
/// </summary>
public class TElKMIPKeyValueFactory : TSBDisposableBase
{
public TElKMIPKeyValueFactory() : base()
{
}

public override void Destroy()
{
	base.Destroy();
}

/// <summary>
/// A byte-string Key Value is treated as wrapped, and it is the only case where node data goes into
/// the result. Otherwise the first Key Material child decides: a byte string gives a plaintext
/// value, a structure is resolved through KeyFormatType, and any other tag type throws. No Key
/// Material child, or a structure with an unlisted format code, leaves Found false and throws.
/// </summary>
public TElKMIPKeyValue CreateInstance(int KeyFormatType, TElKMIPNode ANode)
{
	TElKMIPKeyValue Result = null;
	if (CompareContent(ANode.TagName, SB_KMIP_TAG_KEY_VALUE)) {
		if (ANode.TagType == SB_KMIP_TTYPE_BYTE_STRING) {
			Result = new TElKMIPWrappedKeyValue(ANode.ValueAsByteArray);
		}
		else {
			bool Found = false;
			for (int I = 0, loopTo = ANode.ChildNodesCount - 1; I <= loopTo; I++) {
				if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_KEY_MATERIAL)) {
					if (ANode[I].TagType == SB_KMIP_TTYPE_BYTE_STRING) {
						Result = new TElKMIPPlaintextKeyValue(null);
						Found = true;
					}
					else if (ANode[I].TagType == SB_KMIP_TTYPE_STRUCTURE) {
						Found = true;
						switch (KeyFormatType) {
							case SB_KMIP_KEYFORMAT_TRANSPARENT_SYMMETRIC:
								Result = new TElKMIPTransparentSymmetricKeyValue(null);
								break;
							case SB_KMIP_KEYFORMAT_TRANSPARENT_DSA_PRIVATE:
								Result = new TElKMIPTransparentDSAPrivateKeyValue(null, null, null, null);
								break;
							case SB_KMIP_KEYFORMAT_TRANSPARENT_DSA_PUBLIC:
								Result = new TElKMIPTransparentDSAPublicKeyValue(null, null, null, null);
								break;
							case SB_KMIP_KEYFORMAT_TRANSPARENT_RSA_PRIVATE:
								Result = new TElKMIPTransparentRSAPrivateKeyValue(null);
								break;
							case SB_KMIP_KEYFORMAT_TRANSPARENT_RSA_PUBLIC:
								Result = new TElKMIPTransparentRSAPublicKeyValue(null, null);
								break;
							case SB_KMIP_KEYFORMAT_TRANSPARENT_DH_PRIVATE:
								Result = new TElKMIPTransparentDHPrivateKeyValue(null, null, null);
								break;
							case SB_KMIP_KEYFORMAT_TRANSPARENT_DH_PUBLIC:
								Result = new TElKMIPTransparentDHPublicKeyValue(null, null, null);
								break;
							// These numeric codes share the EC private class with the named
							// constant, and the codes in the next group share the EC public class.
							case 14:
							case 16:
							case 18:
							case SB_KMIP_KEYFORMAT_TRANSPARENT_EC_PRIVATE:
								Result = new TElKMIPTransparentECPrivateKeyValue();
								break;
							case 15:
							case 17:
							case 19:
							case SB_KMIP_KEYFORMAT_TRANSPARENT_EC_PUBLIC:
								Result = new TElKMIPTransparentECPublicKeyValue();
								break;
							default:
								Found = false;
								break;
						}
					}
					else {
						throw new EElKMIPError("Invalid Key Value");
					}
					// Leaves the loop after the first Key Material child, so later ones are never
					// examined.
					break;
				}
			}
			if (!Found) {
				throw new EElKMIPError("Invalid Key Value");
			}
		}
	}
	else {
		throw new EElKMIPError("Wrong Tag Name");
	}
	return Result;
}

/// <summary>
/// Returns an empty instance of the same class as Source, checked in the order below, and the first
/// match wins. If one listed class derived from another, the derived check would have to come
/// first. A null or unlisted source throws.
/// </summary>
public TElKMIPKeyValue CreateInstance(TElKMIPKeyValue Source)
{
	if (Source is TElKMIPTransparentECPublicKeyValue)
		return new TElKMIPTransparentECPublicKeyValue();
	if (Source is TElKMIPTransparentECPrivateKeyValue) 
		return new TElKMIPTransparentECPrivateKeyValue();
	if (Source is TElKMIPTransparentDHPublicKeyValue)
		return new TElKMIPTransparentDHPublicKeyValue(null, null, null);
	if (Source is TElKMIPTransparentDHPrivateKeyValue)
		return new TElKMIPTransparentDHPrivateKeyValue(null, null, null);
	if (Source is TElKMIPTransparentRSAPublicKeyValue)
		return new TElKMIPTransparentRSAPublicKeyValue(null, null);
	if (Source is TElKMIPTransparentRSAPrivateKeyValue)
		return new TElKMIPTransparentRSAPrivateKeyValue(null);
	if (Source is TElKMIPTransparentDSAPublicKeyValue)
		return new TElKMIPTransparentDSAPublicKeyValue(null, null, null, null);
	if (Source is TElKMIPTransparentDSAPrivateKeyValue)
		return new TElKMIPTransparentDSAPrivateKeyValue(null, null, null, null);
	if (Source is TElKMIPTransparentSymmetricKeyValue)
		return new TElKMIPTransparentSymmetricKeyValue(null);
	if (Source is TElKMIPPlaintextKeyValue)
		return new TElKMIPPlaintextKeyValue(null);
	if (Source is TElKMIPWrappedKeyValue)
		return new TElKMIPWrappedKeyValue(null);
	throw new EElKMIPError("Invalid Key Value");
}

} /* class TElKMIPKeyValueFactory */

}
