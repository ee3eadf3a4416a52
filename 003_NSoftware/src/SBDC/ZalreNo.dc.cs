/*
 * Holds the shared constants, text and boolean conversions and message classes used for exchanging
 * signing operations, plus a factory that turns a serialized node into the right message object.
 * The factory keeps one prototype instance per message class. Given a node, or a stream it first
 * loads into a temporary node, it reads MessageType and finds the first prototype whose type ID
 * matches, ignoring case. That prototype makes a fresh instance, which then loads the node. Each
 * message class writes and reads its own entries in CustomSaveToNode and CustomLoadFromNode,
 * copies them in Assign after a type check, and builds copies through CreateInstance and Clone,
 * while a nested singleton MetaClass creates instances by type.
 */
namespace SBDC {
using System;

using System.Collections.Generic;

using SBTypedLists;

using SBExceptions;

using SBSHA;

using SBHashFunction;

using SBSymmetricCrypto;

using SBMD5;

using SBRandom;

using SBUtils;

using SBStrUtils;

using SBConstants;

using SBCrypto;

using SBSSLPSKParser;

using SBRSA;

using SBStreams;

using SBDumper;

using SBInetUtils;

using SBDCTransport;

using SBLists;

using SBBaseClasses;

using SBDCEnc;

using SBEncoding;

using SBX509;

	using TElDCMessageArray = System.Collections.Generic.List<TElDCBaseMessage>;

///------------------------------------------------------------------------------
///	This unit contains constants, types and utility routines of the 
///     SecureBlackbox digital signature libraries.
///------------------------------------------------------------------------------

public class __Global
{
	/// <summary>
	/// These aliases let switch cases in this class name enum members without the type prefix, as
	/// OperationTypeToStr and RequestedCertificatesToStr do.
	/// </summary>
	public const TSBDCOperation dcUnknown = TSBDCOperation.dcUnknown;
	public const TSBDCOperation dcRawSign = TSBDCOperation.dcRawSign;
	public const TSBDCOperation dcPKCS7Sign = TSBDCOperation.dcPKCS7Sign;
	public const TSBDCRequestedCertificatesOption rcoNone = TSBDCRequestedCertificatesOption.rcoNone;
	public const TSBDCRequestedCertificatesOption rcoSigningOnly = TSBDCRequestedCertificatesOption.rcoSigningOnly;
	public const TSBDCRequestedCertificatesOption rcoChain = TSBDCRequestedCertificatesOption.rcoChain;
	public const TSBDCRequestedCertificatesOption rcoAllAvailable = TSBDCRequestedCertificatesOption.rcoAllAvailable;
	public const TSBDCAsyncSignMethod asmPKCS1 = TSBDCAsyncSignMethod.asmPKCS1;
	public const TSBDCAsyncSignMethod asmPKCS7 = TSBDCAsyncSignMethod.asmPKCS7;

	/// <summary>
	/// Each DC error code below is this base plus an offset, so SB_DC_ERROR_BAD_ASYNC_STATE is
	/// 0x00020001 and SB_DC_ERROR_NO_SIGNING_CERT is 0x00020006; a further code would take offset 7
	/// to stay distinct from them.
	/// </summary>
	public const int ERROR_FACILITY_DC = 0x00020000;

	public const int SB_DC_ERROR_BAD_ASYNC_STATE = ERROR_FACILITY_DC + 1;
	public const int SB_DC_ERROR_BAD_ASYNC_DATA = ERROR_FACILITY_DC + 2;
	public const int SB_DC_ERROR_REMOTE_ERROR = ERROR_FACILITY_DC + 3;
	public const int SB_DC_ERROR_DC_MODULE_UNAVAILABLE = ERROR_FACILITY_DC + 4;
	public const int SB_DC_ERROR_REQUEST_UNAUTHENTICATED = ERROR_FACILITY_DC + 5;
	public const int SB_DC_ERROR_NO_SIGNING_CERT = ERROR_FACILITY_DC + 6;


	public const String SB_AST_STANDARD = "standard";
	public const String SB_ASST_PKCS1SIG = "pkcs1sig";
	public const String SB_ASST_PKCS7SIG = "pkcs7sig";
	public const String SB_DC_SIGTYPE_PKCS1 = "pkcs1";
	public const String SB_DC_SIGTYPE_PSK = "psk";

	public const String SB_DC_SIGPARAM_HASHALG = "HashAlg";
	public const String SB_DC_SIGPARAM_SIGNING_CERTIFICATE = "SigningCertificate";
	public const String SB_DC_SIGPARAM_OTHER_CERTIFICATE = "OtherCertificate";
	public const String SB_DC_SIGPARAM_SALT = "Salt";
	public const String SB_DC_SIGPARAM_KEYID = "KeyID";

	public const String SB_DC_DEF_PSK = "1E1206E4-0A2D-48B5-964C-50D8B66B943E";
	public const int SB_DC_PSK_ITERATIONS = 1024;
	public const int SB_DC_PSK_SALT_LENGTH = 16;
	/// <summary>
	/// Message texts for EElDCMessageError: StrToBoolean throws with SBadBooleanValue, and every
	/// Assign override in this file throws with SBadObjectType.
	/// </summary>
	internal const String SInvalidFormat = "Invalid format";
	internal const String SDocumentElementExpected = "Document element expected";
	internal const String SRequiredNodeNotFound = "Required node not found";
	internal const String SUnsupportedMessageType = "Unsupported message type";
	internal const String SBadBooleanValue = "Bad boolean value";
	internal const String SBadObjectType = "Bad object type";
	internal const String SBadStateFormat = "Bad asynchronous state format";
	internal const String SEncodingObjectNotFound = "Encoding object not found";
			
	/// <summary>
	/// Operation names; StrToOperationType matches them ignoring case, so "sign.raw" also yields
	/// dcRawSign.
	/// </summary>
	internal const String OP_STR_RAWSIGN = "Sign.Raw";
	internal const String OP_STR_PKCS7SIGN = "Sign.PKCS7";
	internal const String OP_STR_UNKNOWN = "Unknown";

	/// <summary>
	/// Requested-certificate names; RC_STR_UNKNOWN is only produced by RequestedCertificatesToStr
	/// and reads back as rcoNone.
	/// </summary>
	internal const String RC_STR_NONE = "None";
	internal const String RC_STR_SIGNING_ONLY = "Signing";
	internal const String RC_STR_CHAIN = "Chain";
	internal const String RC_STR_ALL = "All";
	internal const String RC_STR_UNKNOWN = "Unknown";

    // Support routines for byte array <-> boolean convertations
public static String DCBoolToStr(bool B)
{
    String result;
    
	// Produces lowercase "true" or "false", the same spellings DCStrToBool looks for, so a value
	// written here reads back unchanged.
	if (B)
        result = "true";
    else
        result = "false";
    return result;
}
    
public static bool DCStrToBool(String S, bool Def)
{
    bool result;
    
	// Text other than the two words, including empty, yields Def: "yes" with Def true returns
	// true, and with Def false returns false. How letter case is treated is up to StringEquals.
	if (SBStrUtils.__Global.StringEquals(S, "true"))
        result = true;
    else if (SBStrUtils.__Global.StringEquals(S, "false"))
        result = false;
    else
        result = Def;
    return result;
}

public static byte[] DCBoolToByteArray(bool B)
{
    // Encodes the text form as UTF-8, so true becomes the four bytes of "true" and false the five
    // bytes of "false"; DCByteArrayToBool reverses this.
    byte[] result = SBStrUtils.__Global.StrToUTF8(DCBoolToStr(B));
    return result;
}

public static bool DCByteArrayToBool(byte[] S, bool Def)
{
    // Decodes UTF-8 and then applies DCStrToBool, so bytes that do not spell one of the two words
    // give Def instead of an error.
    bool result = DCStrToBool(SBStrUtils.__Global.UTF8ToStr(S), Def);
    return result;
}

/// <summary>
/// Position i of the FROM_CODE array is the option whose code is i, so code 2 gives rcoChain; both
/// arrays must keep the same order, and a code above 3 indexes past the end and throws.
/// </summary>
public static readonly byte[] SB_DC_REQUESTED_CERTIFICATES_OPTION_TO_CODE = new byte[]{ 0, 1, 2, 3 };
public static readonly TSBDCRequestedCertificatesOption[] SB_DC_REQUESTED_CERTIFICATES_OPTION_FROM_CODE = new TSBDCRequestedCertificatesOption[]{ TSBDCRequestedCertificatesOption.rcoNone, TSBDCRequestedCertificatesOption.rcoSigningOnly, TSBDCRequestedCertificatesOption.rcoChain, TSBDCRequestedCertificatesOption.rcoAllAvailable };
	/// <summary>
	/// Counter shared by all callers of TickCounter, which adds one per call; nothing here resets
	/// it.
	/// </summary>
	internal static long G_TickCounter = 0;

	internal static void TickCounter()
	{
		G_TickCounter++;
	}

	internal static String BooleanToStr(bool V)
	{
		// Indexes BooleanStrings with 1 for true and 0 for false, so the output depends on that
		// table's entries, not on DCBoolToStr.
		String result = SBConstants.__Global.BooleanStrings[V? 1 : 0];
		return result;
	}

	internal static bool StrToBoolean(String S)
	{
		bool result;
		// The text is lowercased first, so "TRUE" and "False" are accepted. Unlike DCStrToBool
		// there is no default: any other text, such as "1" or empty, throws EElDCMessageError with
		// SBadBooleanValue.
		String S1 = SBStrUtils.__Global.LowerCase(S);
		
		if (S1 == "true")
			result = true;
		else if (S1 == "false")
			result = false;
		else
			throw new EElDCMessageError(SBadBooleanValue);

		return result;
	}

	internal static String OperationTypeToStr(TSBDCOperation Op)
	{
		String result;

		// dcUnknown, and any value not listed, falls to "Unknown", which StrToOperationType maps
		// back to dcUnknown, so all three members survive a round trip.
		switch ( Op ) 
		{
			case dcRawSign:
				result = OP_STR_RAWSIGN;
				break;
			
			case dcPKCS7Sign:
				result = OP_STR_PKCS7SIGN;
				break;
			
			default:
				result = OP_STR_UNKNOWN;
				break;
		} 
		
		return result;
		
	}
	
	internal static TSBDCOperation StrToOperationType(String Op)
	{
		TSBDCOperation result;
		
		// Both sides are lowercased before CompareStr, which makes the match case-insensitive; any
		// other text, including empty, gives dcUnknown rather than an error.
		if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Op), SBStrUtils.__Global.LowerCase(OP_STR_RAWSIGN)) == 0)
			result = dcRawSign;
		else if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Op), SBStrUtils.__Global.LowerCase(OP_STR_PKCS7SIGN)) == 0)
			result = dcPKCS7Sign;
		else
			result = dcUnknown;
		
		return result;
	}
	
	internal static String RequestedCertificatesToStr(TSBDCRequestedCertificatesOption Rc)
	{
		String result;
	
		// Each of the four options has its own name; only a value outside them reaches the
		// default.
		switch ( Rc ) 
		{
			case rcoNone:
				result = RC_STR_NONE;
				break;
			
			case rcoSigningOnly:
				result = RC_STR_SIGNING_ONLY;
				break;
			
			case rcoChain:
				result = RC_STR_CHAIN;
				break;
			
			case rcoAllAvailable:
				result = RC_STR_ALL;
				break;
			
			default:
				result = RC_STR_UNKNOWN;
				break;
		} 
		
		return result;
	}
	
	internal static TSBDCRequestedCertificatesOption StrToRequestedCertificates(String Rc)
	{
		TSBDCRequestedCertificatesOption result;
		
		// Case-insensitive matching as in StrToOperationType, but text that matches nothing,
		// including "Unknown" written by RequestedCertificatesToStr, falls back to rcoNone rather
		// than to a separate unknown value.
		if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Rc), SBStrUtils.__Global.LowerCase(RC_STR_NONE)) == 0)
			result = rcoNone;
		else if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Rc), SBStrUtils.__Global.LowerCase(RC_STR_SIGNING_ONLY)) == 0)
			result = rcoSigningOnly;
		else if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Rc), SBStrUtils.__Global.LowerCase(RC_STR_CHAIN)) == 0)
			result = rcoChain;
		else if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Rc), SBStrUtils.__Global.LowerCase(RC_STR_ALL)) == 0)
			result = rcoAllAvailable;
		else
			result = rcoNone;
		
		return result;
	}
}

///------------------------------------------------------------------------------
	/// EElDCMessageError class
	///	Message-related exception
	///------------------------------------------------------------------------------
	public class EElDCMessageError : ESecureBlackboxError
	{
		/// <summary>
		/// Every constructor passes its arguments unchanged to ESecureBlackboxError; this file uses
		/// the message-only form.
		/// </summary>
		public EElDCMessageError(String AMessage)
			:base(AMessage) {}

		public EElDCMessageError(int AErrorCode, String AMessage)
			:base(AErrorCode, AMessage) {}

		public EElDCMessageError(int AErrorCode, int ASupplErrorCode, String AMessage)
			:base(AErrorCode, ASupplErrorCode, AMessage) {}

		public EElDCMessageError(int AErrorCode, String AMessage, Exception InnerException)
			:base(AErrorCode, AMessage, InnerException) {}

		public EElDCMessageError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage)
			:base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, String Param1)
			:base(AErrorCode, AMessageFormat, Param1) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, int Param1)
			:base(AErrorCode, AMessageFormat, Param1) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
			:base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
			:base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
			:base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
			:base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
			:base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
			:base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElDCMessageError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			:base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public EElDCMessageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
			:base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElDCMessageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
			:base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElDCMessageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
			:base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElDCMessageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
			:base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElDCMessageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
			:base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}


/// <summary>
/// Adds nothing to __Global; its constants and static routines are reachable through this name by
/// inheritance.
/// </summary>
public class Unit: __Global
{
}

///------------------------------------------------------------------------------
///	TElDCMessageFactory class
///	Used for creating messages
///------------------------------------------------------------------------------

public class TElDCMessageFactory : TSBDisposableBase {

	/// <summary>
	/// One prototype instance per registered message class, kept in registration order;
	/// CreateInstance(TElDCNode) scans it front to back, and the first matching type ID wins.
	/// </summary>
	protected internal SBLists.ArrayList FRegisteredClasses;

	/// <summary>
	/// RegisterClass appends, so a class registered later with the same type ID as one of these
	/// defaults is never reached by the scan.
	/// </summary>
	protected internal void RegisterDefaultMessageClasses() {
		RegisterClass(new TElDCBaseMessage());
		RegisterClass(new TElDCOperationRequestMessage());
		RegisterClass(new TElDCOperationResponseMessage());
		RegisterClass(new TElDCBatchMessage());
		RegisterClass(new TElDCMessageMDCMessage());
		RegisterClass(new TElDCUnsupportedMessage());
		RegisterClass(new TElDCErrorMessage());
		RegisterClass(new TElDCDataMessage());
		RegisterClass(new TElDCParametersMessage());
		RegisterClass(new TElDCSignatureMessage());
	}

	/// <summary>
	/// Only empties the list; Destroy calls it before releasing the list object.
	/// </summary>
	protected internal void UnregisterClasses() {
		FRegisteredClasses.Clear();
	}

	/// <summary>
	/// The list must exist before RegisterDefaultMessageClasses runs, because RegisterClass adds to
	/// it directly.
	/// </summary>
	public TElDCMessageFactory() {
		FRegisteredClasses = new SBLists.ArrayList();
		RegisterDefaultMessageClasses();
	}

	public override void Destroy() {
		UnregisterClasses();
		// FreeAndNil takes a ref object, and a ref argument must match the parameter type exactly,
		// so the field goes through an object variable and the result is written back.
		object Classes = FRegisteredClasses;
		SBUtils.__Global.FreeAndNil(ref Classes);
		FRegisteredClasses = (SBLists.ArrayList) Classes;
		base.Destroy();
	}

	public TElDCBaseMessage CreateInstance(System.IO.Stream Stream, TElDCEncoding Encoding) {
		// The node is only a temporary parse target. It is loaded from the stream at offset 0 with
		// the given encoding, passed to the node overload, and freed in the finally block even if
		// loading or lookup throws.
		TElDCNode Node = new TElDCNode();
		try {
			Node.LoadFromStream(Stream, 0, Encoding);
			return CreateInstance(Node);
		}
		finally {
			object NodeObj = Node;
			SBUtils.__Global.FreeAndNil(ref NodeObj);
			Node = (TElDCNode) NodeObj;
		}
	}

	public TElDCBaseMessage CreateInstance(TElDCNode Node) {
		TElDCBaseMessage result = null;
		
		// The MessageType entry alone selects the message class below.
		String MsgType = Node.ReadString("MessageType", "", true);
		
		TElDCBaseMessage CurMsg;

		// Counts down to the last index and then back up, so the loop runs i = 0 to Count-1. With
		// 10 prototypes, Count goes 9 then 10, and i visits 0 to 9. With an empty list, 0 <= -1
		// fails and the body is skipped.
		int Count = FRegisteredClasses.Count - 1;int i = 0;if (i <= Count) { Count++; do {
		    CurMsg = FRegisteredClasses[i] as TElDCBaseMessage;
		    // Both IDs are lowercased, so "message.data" selects TElDCDataMessage. The prototype
		    // itself is never returned: a fresh instance from its CreateInstance loads the whole
		    // node.
		    if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(CurMsg.GetMessageTypeID()), SBStrUtils.__Global.LowerCase(MsgType)) == 0) {
		        result = CurMsg.CreateInstance();
		        result.LoadFromNode(Node);
		        break;
		    }
		    i++;
		} while (i != Count); }
		
		// When nothing matches, including an empty registry, the caller gets a new
		// TElDCUnsupportedMessage that has not loaded the node. A node whose type is
		// "Message.Unsupported" instead matches the registered prototype and is loaded.
		if (result == null) {
		    result = new TElDCUnsupportedMessage();
		}
		
		return result;
	}

	/// <summary>
	/// Appends without checking for duplicates, so registering the same type ID twice leaves the
	/// earlier entry in effect.
	/// </summary>
	public void RegisterClass(TElDCBaseMessage Cls) {
		FRegisteredClasses.Add(Cls);
	}
}

///------------------------------------------------------------------------------
/// SecureBlackbox SBDC: unsupported message class.
/// The class represents an uknown type of message.
/// Used by TElDCMessageFactory when a proper message type is not found.
///------------------------------------------------------------------------------

public class TElDCUnsupportedMessage : TElDCBaseMessage {

	/// <summary>
	/// The factory also registers this ID, so a node carrying it is loaded like any other type,
	/// while unmatched types get a fresh, unloaded instance.
	/// </summary>
	protected internal override String GetMessageTypeID() {
            return "Message.Unsupported";
	}

	/// <summary>
	/// Writes and reads no entries of its own, so only what the base class handles survives a round
	/// trip.
	/// </summary>
	protected internal override void CustomSaveToNode(TElDCNode Node) {
	}

	protected internal override void CustomLoadFromNode(TElDCNode Node) {
	}

	public TElDCUnsupportedMessage() {
	}

	public TElDCUnsupportedMessage(TElDCBaseMessage OrigMessage) 
		:base(OrigMessage) {
	}

	public override void Assign(TElDCBaseMessage Source) {
		// The is test also admits subclasses. Any other message type throws SBadObjectType before
		// base.Assign runs, which leaves this object unchanged.
		if (!(Source is TElDCUnsupportedMessage)) {
			throw new EElDCMessageError(__Global.SBadObjectType);
		}
		base.Assign(Source);
	}

	public override TElDCBaseMessage CreateInstance() {
		TElDCBaseMessage result = new TElDCUnsupportedMessage();
		return result;
	}

	public override TElDCBaseMessage Clone() {
		// Clone is a new instance plus Assign, so it copies exactly what Assign copies.
		TElDCBaseMessage result = new TElDCUnsupportedMessage();
		result.Assign(this);
		return result;
	}

	public override TElDCBaseMessage.MetaClass GetMetaClass() {
		return TElDCUnsupportedMessage.MetaClass.Instance;
	}




// TElDCUnsupportedMessage.MetaClass 

public new class MetaClass : TElDCBaseMessage.MetaClass {
	/// <summary>
	/// A single shared instance built by the static constructor; the protected constructor stops
	/// outside code from making more, and GetMetaClass returns this one.
	/// </summary>
	public static readonly TElDCUnsupportedMessage.MetaClass Instance;
	protected MetaClass() { }
	static MetaClass() { Instance = new TElDCUnsupportedMessage.MetaClass(); }
	public override Type ActualType() {
		return typeof(TElDCUnsupportedMessage);
	}

	/// <summary>
	/// Lets code create a message from its metaclass without naming the type; the two overloads
	/// mirror the two public constructors.
	/// </summary>
	public override Object @new() {
		return new TElDCUnsupportedMessage();
	}
	public override Object @new(TElDCBaseMessage OrigMessage) {
		return new TElDCUnsupportedMessage(OrigMessage);
	}
}


}

///------------------------------------------------------------------------------
/// SecureBlackbox SBDC: MDC message class.
/// The class represents special message.
///------------------------------------------------------------------------------

public class TElDCMessageMDCMessage : TElDCBaseMessage {

	/// <summary>
	/// Identifier saved and loaded under the Target entry.
	/// </summary>
	protected internal String FTargetID;

	/// <summary>
	/// Bytes stored as text under the MDC entry. Saving uses BinaryToString and loading uses
	/// Base16DecodeString, so the two conversions must stay compatible for a round trip.
	/// </summary>
	protected internal byte[] FMDC;

	protected internal override String GetMessageTypeID() {
            return "Message.MDC";
	}

	protected internal override void CustomSaveToNode(TElDCNode Node) {
		// Logging runs only when a dumper is installed and its level is not ddlNone; the log
		// includes the MDC bytes in text form.
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDC", "TElDCMessageMDCMessage", "CustomSaveToNode", "TargetID: " + FTargetID);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDC", "TElDCMessageMDCMessage", "CustomSaveToNode", "MDC: " + SBUtils.__Global.BinaryToString( FMDC));
		}
		// The entry names Target and MDC must match those read in CustomLoadFromNode.
		Node.AddNode("Target", FTargetID);
		Node.AddNode("MDC", SBUtils.__Global.BinaryToString( FMDC));
	}

	protected internal override void CustomLoadFromNode(TElDCNode Node) {
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
			// Logging reads the node apart from the assignments below, so with a dumper active
			// each entry is read twice.
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDC", "TElDCMessageMDCMessage", "CustomLoadFromNode", "TargetID: " + Node.ReadString("Target", "", false));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDC", "TElDCMessageMDCMessage", "CustomLoadFromNode", "MDC: " + Node.ReadString("MDC", "", false));
		}
		// Missing entries fall back to the empty-string default passed to ReadString.
		FTargetID = Node.ReadString("Target", "", false);
		FMDC = SBEncoding.__Global.Base16DecodeString(Node.ReadString("MDC", "", false));
	}

	protected internal void SetMDC(byte[] Value) {
		FMDC = SBUtils.__Global.CloneArray(Value);
	}

	public TElDCMessageMDCMessage() {
		// Both constructors set defaults, so a message saved before any field is set writes empty
		// values for Target and MDC.
		FMDC = SBUtils.__Global.EmptyArray();
		FTargetID = "";
	}

	public TElDCMessageMDCMessage(TElDCBaseMessage OrigMessage)
		:base(OrigMessage) {
		FMDC = SBUtils.__Global.EmptyArray();
		FTargetID = "";
	}

	public override void Assign(TElDCBaseMessage Source) {
		if (!(Source is TElDCMessageMDCMessage)) {
			throw new EElDCMessageError(__Global.SBadObjectType);
		}
		base.Assign(Source);
		// Target shares the source string, which is immutable; MDC goes through CloneArray, as
		// SetMDC does.
		FTargetID = ((TElDCMessageMDCMessage) Source).FTargetID;
		FMDC = SBUtils.__Global.CloneArray(((TElDCMessageMDCMessage) Source).FMDC);
	}

	public override TElDCBaseMessage CreateInstance() {
		TElDCBaseMessage result = new TElDCMessageMDCMessage();
		return result;
	}

	public override TElDCBaseMessage Clone() {
		TElDCBaseMessage result = new TElDCMessageMDCMessage();
		result.Assign(this);
		return result;
	}

	public String TargetID {
		get { return FTargetID; }
		set { FTargetID = value; }
	}


	public byte[] MDC {
		// The getter hands out the stored array itself, while the setter goes through SetMDC.
		get { return FMDC; }
		set { SetMDC(value); }
	}

	public override TElDCBaseMessage.MetaClass GetMetaClass() {
		return TElDCMessageMDCMessage.MetaClass.Instance;
	}


// TElDCMessageMDCMessage.MetaClass 

public new class MetaClass : TElDCBaseMessage.MetaClass {
	public static readonly TElDCMessageMDCMessage.MetaClass Instance;
	protected MetaClass() { }
	static MetaClass() { Instance = new TElDCMessageMDCMessage.MetaClass(); }
	public override Type ActualType() {
		return typeof(TElDCMessageMDCMessage);
	}

	public override Object @new() {
		return new TElDCMessageMDCMessage();
	}
	public override Object @new(TElDCBaseMessage OrigMessage) {
		return new TElDCMessageMDCMessage(OrigMessage);
	}
}


}

///------------------------------------------------------------------------------
/// SecureBlackbox SBDC: data message class.
/// User-defined data are passed through operations using data-type messages.
///------------------------------------------------------------------------------

public class TElDCDataMessage : TElDCBaseMessage {

	/// <summary>
	/// Payload stored as text under the Data entry, with its name under DataID.
	/// </summary>
	protected internal byte[] FData;
	protected internal String FDataID;

	protected internal override String GetMessageTypeID() {
            return "Message.Data";
	}

	protected internal override void CustomSaveToNode(TElDCNode Node) {
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
			// With a dumper active the whole payload is logged in text form, so the log size grows
			// with the data.
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDC", "TElDCDataMessage", "CustomSaveToNode", "Data: " + SBUtils.__Global.BinaryToString( FData));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDC", "TElDCDataMessage", "CustomSaveToNode", "DataID: " + FDataID);
		}
		// Data is converted with BinaryToString here and with Base16DecodeString on load, so the
		// two must stay compatible; the entry names must match CustomLoadFromNode.
		Node.AddNode("Data", SBUtils.__Global.BinaryToString( FData));
		Node.AddNode("DataID", FDataID);
	}

	protected internal override void CustomLoadFromNode(TElDCNode Node) {
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDC", "TElDCDataMessage", "CustomLoadFromNode", "Data: " + Node.ReadString("Data", "", false));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDC", "TElDCDataMessage", "CustomLoadFromNode", "DataID: " + Node.ReadString("DataID", "", false));
		}
		// Missing entries fall back to the empty-string default passed to ReadString.
		FData = SBEncoding.__Global.Base16DecodeString(Node.ReadString("Data", "", false));
		FDataID = Node.ReadString("DataID", "", false);
	}

	protected internal void SetData(byte[] Value) {
		FData = SBUtils.__Global.CloneArray(Value);
	}

	public TElDCDataMessage() {
		// Both constructors set the same defaults, so an unfilled message still saves empty Data
		// and DataID entries.
		FData = SBUtils.__Global.EmptyArray();
		FDataID = "";
	}

	public TElDCDataMessage(TElDCBaseMessage OrigMessage)
		:base(OrigMessage) {
		FData = SBUtils.__Global.EmptyArray();
		FDataID = "";
	}

	public override void Assign(TElDCBaseMessage Source) {
		if (!(Source is TElDCDataMessage)) {
			throw new EElDCMessageError(__Global.SBadObjectType);
		}
		base.Assign(Source);
		// The payload goes through CloneArray, while DataID shares the source's immutable string.
		FData = SBUtils.__Global.CloneArray(((TElDCDataMessage) Source).FData);
		FDataID = ((TElDCDataMessage) Source).FDataID;
	}

	public override TElDCBaseMessage CreateInstance() {
		TElDCBaseMessage result = new TElDCDataMessage();
		return result;
	}

	public override TElDCBaseMessage Clone() {
		TElDCBaseMessage result = new TElDCDataMessage();
		result.Assign(this);
		return result;
	}

	public String DataID {
		get { return FDataID; }
		set { FDataID = value; }
	}


	public byte[] Data {
		// The getter returns the stored array itself; the setter goes through SetData.
		get { return FData; }
		set { SetData(value); }
	}

	public override TElDCBaseMessage.MetaClass GetMetaClass() {
		return TElDCDataMessage.MetaClass.Instance;
	}


// TElDCDataMessage.MetaClass 

public new class MetaClass : TElDCBaseMessage.MetaClass {
	public static readonly TElDCDataMessage.MetaClass Instance;
	protected MetaClass() { }
	static MetaClass() { Instance = new TElDCDataMessage.MetaClass(); }
	public override Type ActualType() {
		return typeof(TElDCDataMessage);
	}

	public override Object @new() {
		return new TElDCDataMessage();
	}
	public override Object @new(TElDCBaseMessage OrigMessage) {
		return new TElDCDataMessage(OrigMessage);
	}
}


}

///------------------------------------------------------------------------------
/// SecureBlackbox SBDC: operation preferences message class.
/// Used for exchanging client-side operation preferences.
///------------------------------------------------------------------------------

public class TElDCParametersMessage : TElDCBaseMessage {

	/// <summary>
	/// Only the type ID and whatever the base class saves are written for this message, since both
	/// Custom methods are empty.
	/// </summary>
	protected internal override String GetMessageTypeID() {
            return "Message.Pars";
	}

	protected internal override void CustomSaveToNode(TElDCNode Node) {
	}

	protected internal override void CustomLoadFromNode(TElDCNode Node) {
	}

	public TElDCParametersMessage() {
	}

	public TElDCParametersMessage(TElDCBaseMessage OrigMessage) 
		:base(OrigMessage) {
	}

	/// <summary>
	/// Only calls the base Destroy; this class holds no state of its own to release.
	/// </summary>
	public override void Destroy() {
		base.Destroy();
	}

	public override void Assign(TElDCBaseMessage Source) {
		// Only this class and its subclasses are accepted; any other type throws before
		// base.Assign.
		if (!(Source is TElDCParametersMessage)) {
			throw new EElDCMessageError(__Global.SBadObjectType);
		}
		base.Assign(Source);
	}

	public override TElDCBaseMessage CreateInstance() {
		TElDCBaseMessage result = new TElDCParametersMessage();
		return result;
	}

	public override TElDCBaseMessage Clone() {
		TElDCBaseMessage result = new TElDCParametersMessage();
		result.Assign(this);
		return result;
	}

	public override TElDCBaseMessage.MetaClass GetMetaClass() {
		return TElDCParametersMessage.MetaClass.Instance;
	}


// TElDCParametersMessage.MetaClass 

public new class MetaClass : TElDCBaseMessage.MetaClass {
	/// <summary>
	/// A single shared instance built by the static constructor and returned by GetMetaClass.
	/// </summary>
	public static readonly TElDCParametersMessage.MetaClass Instance;
	protected MetaClass() { }
	static MetaClass() { Instance = new TElDCParametersMessage.MetaClass(); }
	public override Type ActualType() {
		return typeof(TElDCParametersMessage);
	}

	public override Object @new() {
		return new TElDCParametersMessage();
	}
	public override Object @new(TElDCBaseMessage OrigMessage) {
		return new TElDCParametersMessage(OrigMessage);
	}
}


}
}
