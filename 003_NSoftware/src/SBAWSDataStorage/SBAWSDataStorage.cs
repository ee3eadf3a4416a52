/*
 * Collects the AWS S3 storage enum values as plain constants, option bit flags and internal
 * message strings, plus three static helpers. GetNodeInnerXML returns a node's text only when
 * every child is text or an entity reference. CalculateStringHash hashes the bytes of a string.
 * CopyStreamAndCalculateHashes reads a source stream in 64 KiB chunks, feeds each chunk to up to
 * two hash functions and optionally copies it to a destination, then puts the source back at its
 * starting position. Unit adds nothing, so every member here is also reachable through it.
 */
using System;
using System.Security;

using SBUtils;
using SBX509;
using SBHTTPCommon;
using SBHTTPClient;
using SBXML;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;
using SBSharedResource;
using SBCryptoProv;
using SBHashFunction;
using SBSimpleDataStorage;

namespace SBAWSDataStorage
{
public class __Global
{
/// <summary>
/// Each constant equals its enum member, so code can refer to the value through __Global or Unit
/// without naming the enum type.
/// </summary>
public const TSBAWSProtocol awspREST = TSBAWSProtocol.awspREST;
public const TSBAWSProtocol awspSOAP = TSBAWSProtocol.awspSOAP;
public const TSBAWSAuthType awsaAccessKey = TSBAWSAuthType.awsaAccessKey;
public const TSBAWSAuthType awsaCertificate = TSBAWSAuthType.awsaCertificate;
public const TSBAWSS3ReadObjectCondition awsrNone = TSBAWSS3ReadObjectCondition.awsrNone;
public const TSBAWSS3ReadObjectCondition awsrIfModifiedSince = TSBAWSS3ReadObjectCondition.awsrIfModifiedSince;
public const TSBAWSS3ReadObjectCondition awsrIfUnmodifiedSince = TSBAWSS3ReadObjectCondition.awsrIfUnmodifiedSince;
public const TSBAWSS3ReadObjectCondition awsrIfMatch = TSBAWSS3ReadObjectCondition.awsrIfMatch;
public const TSBAWSS3ReadObjectCondition awsrIfNoneMatch = TSBAWSS3ReadObjectCondition.awsrIfNoneMatch;
public const TSBAWSS3BucketAccessType awsbatAuto = TSBAWSS3BucketAccessType.awsbatAuto;
public const TSBAWSS3BucketAccessType awsbatVirtualHost = TSBAWSS3BucketAccessType.awsbatVirtualHost;
public const TSBAWSS3BucketAccessType awsbatVirtualPath = TSBAWSS3BucketAccessType.awsbatVirtualPath;
public const TSBAWSS3AccessControlGranteeType acqtUnknown = TSBAWSS3AccessControlGranteeType.acqtUnknown;
public const TSBAWSS3AccessControlGranteeType acgtCanonicalUser = TSBAWSS3AccessControlGranteeType.acgtCanonicalUser;
public const TSBAWSS3AccessControlGranteeType acgtAmazonCustomerByEmail = TSBAWSS3AccessControlGranteeType.acgtAmazonCustomerByEmail;
public const TSBAWSS3AccessControlGranteeType acgtGroup = TSBAWSS3AccessControlGranteeType.acgtGroup;
public const TSBAWSS3AccessControlGranteeType acgtAuthenticatedUsersGroup = TSBAWSS3AccessControlGranteeType.acgtAuthenticatedUsersGroup;
public const TSBAWSS3AccessControlGranteeType acgtAllUsersGroup = TSBAWSS3AccessControlGranteeType.acgtAllUsersGroup;
public const TSBAWSS3AccessControlGranteeType acgtLogDeliveryGroup = TSBAWSS3AccessControlGranteeType.acgtLogDeliveryGroup;
public const TSBAWSS3AccessControlPermission acpUnknown = TSBAWSS3AccessControlPermission.acpUnknown;
public const TSBAWSS3AccessControlPermission acpRead = TSBAWSS3AccessControlPermission.acpRead;
public const TSBAWSS3AccessControlPermission acpWrite = TSBAWSS3AccessControlPermission.acpWrite;
public const TSBAWSS3AccessControlPermission acpReadACP = TSBAWSS3AccessControlPermission.acpReadACP;
public const TSBAWSS3AccessControlPermission acpWriteACP = TSBAWSS3AccessControlPermission.acpWriteACP;
public const TSBAWSS3AccessControlPermission acpFullControl = TSBAWSS3AccessControlPermission.acpFullControl;
public const TSBAWSS3BucketVersioning bvEnabled = TSBAWSS3BucketVersioning.bvEnabled;
public const TSBAWSS3BucketVersioning bvSuspended = TSBAWSS3BucketVersioning.bvSuspended;
public const TSBAWSS3BucketVersioning bvDisabled = TSBAWSS3BucketVersioning.bvDisabled;
public const TSBAWSS3Region awsrCustom = TSBAWSS3Region.awsrCustom;
public const TSBAWSS3Region awsrDefault = TSBAWSS3Region.awsrDefault;
public const TSBAWSS3Region awsrUSStandard = TSBAWSS3Region.awsrUSStandard;
public const TSBAWSS3Region awsrUSWestOregon = TSBAWSS3Region.awsrUSWestOregon;
public const TSBAWSS3Region awsrUSWestNCalifornia = TSBAWSS3Region.awsrUSWestNCalifornia;
public const TSBAWSS3Region awsrEUIreland = TSBAWSS3Region.awsrEUIreland;
public const TSBAWSS3Region awsrEUFrankfurt = TSBAWSS3Region.awsrEUFrankfurt;
public const TSBAWSS3Region awsrAPSingapore = TSBAWSS3Region.awsrAPSingapore;
public const TSBAWSS3Region awsrAPSydney = TSBAWSS3Region.awsrAPSydney;
public const TSBAWSS3Region awsrAPTokyo = TSBAWSS3Region.awsrAPTokyo;
public const TSBAWSS3Region awsrSASaoPaulo = TSBAWSS3Region.awsrSASaoPaulo;
public const TSBAWSS3Region awsrAPSeoul = TSBAWSS3Region.awsrAPSeoul;
public const TSBAWSS3Region awsrUSEastOhio = TSBAWSS3Region.awsrUSEastOhio;
public const TSBAWSS3Region awsrCanadaCentral = TSBAWSS3Region.awsrCanadaCentral;
public const TSBAWSS3Region awsrAPMumbai = TSBAWSS3Region.awsrAPMumbai;
public const TSBAWSS3Region awsrEULondon = TSBAWSS3Region.awsrEULondon;
/// <summary>
/// These option values are distinct bits and can be combined with OR; for example 1 | 4 = 5 sets
/// both the detailed-list and liberal-naming options.
/// </summary>
public const int awsoptDetailedList = 1;
public const int awsoptUseHeadRequests = 2;
public const int awsoptLiberalBucketNaming = 4;
internal const string SHTTPClientNotFound = "HTTP client not found";
internal const string SInvalidBucketName = "Invalid bucket name";
internal const string SInvalidKeyName = "Invalid key name";
internal const string SAWSS3StorageNotFound = "AWS S3 data storage component not found";
internal const string SUseDSRawReadBlockInstead = "Use DSRawReadBlock() method instead";
internal const string SCanUseCRCCheckOnlyInPassthroughMode = "CRC check can be only used in passthrough mode";
internal const string SObjectAlreadyExists = "Object already exists";
internal const string SBucketDoesNotExist = "Bucket does not exist";
internal const string SNotImplemented = "Not implemented";
internal const string SOperationInterruptedByUser = "Operation interrupted by user";
internal const string SDisabledVersioningCannotBeSet = "\"Disabled\" versioning type cannot be applied to buckets";
internal const string SBadNotificationConfiguration = "Bad notification configuration";
internal const string SListingHasBeenCompleted = "Listing has been completed by previous calls";
internal const string SAttemptToAccessMetadataFilesInEmbMDMode = "An attempt to access external metadata objects was performed while in embedded metadata mode";
internal const string SUnsupportedHashAlgorithm = "Unsupported hash algorithm";
/// <summary>
/// The placeholders are filled by the caller. The Ex form adds an error-code line and a message
/// line after the status line.
/// </summary>
internal const string SHTTPRequestFailed = "HTTP request failed with code {0} ({1})";
internal const string SHTTPRequestFailedEx = "HTTP request failed with code {0} ({1})\r\nError code: {2}\r\nMessage: {3}";
internal const string SOperationFailed = "Operation failed. Error code: {0}, message: {1}, request id: {2}, host id: {3}.";
/// <summary>
/// Returns "" for a null node or for any node with a non-text child. For example,
/// &lt;a&gt;x&lt;b/&gt;&lt;/a&gt; yields "" because &lt;b/&gt; is an element. Otherwise elements
/// give their TextContent, and other nodes give the concatenated values of their text and
/// entity-reference children.
/// </summary>
public static string GetNodeInnerXML(TElXMLDOMNode XmlNode)
{
	int i;
	string result = "";
	if (XmlNode != null)
	{
		int LastIndex;
		if (XmlNode.ChildNodes != null)
		{
			LastIndex = XmlNode.ChildNodes.Length - 1;
			for (i = 0; i <= LastIndex; i++)
			{
				// At this point result is still "", so mixed content returns an empty string
				// rather than partial text.
				if (!(XmlNode.ChildNodes[i] is TElXMLDOMText) && !(XmlNode.ChildNodes[i] is TElXMLDOMEntityReference))
					return result;
			}
		}
		// Elements take TextContent directly, and the loop below is used only for non-element
		// nodes.
		if (XmlNode is TElXMLDOMElement)
		{
			result = (XmlNode as TElXMLDOMElement).TextContent;
		}
		else if (XmlNode.ChildNodes != null)
		{
			LastIndex = XmlNode.ChildNodes.Length - 1;
			for (i = 0; i <= LastIndex; i++)
			{
				if ((XmlNode.ChildNodes[i] is TElXMLDOMText) || (XmlNode.ChildNodes[i] is TElXMLDOMEntityReference))
					result = result + XmlNode.ChildNodes[i].NodeValue;
			}
		}
	}
	return result;
}
/// <summary>
/// Turns the string into bytes with BytesOfString and hashes them with the given algorithm id and
/// no explicit crypto provider.
/// </summary>
internal static byte[] CalculateStringHash(int HashAlg, string S)
{
	TElHashFunction HashFunction = new TElHashFunction(HashAlg, (TElCustomCryptoProvider)null);
	try
	{
		byte[] V1Arr = SBUtils.__Global.BytesOfString(S);
		// A null byte array is passed with length 0, so an empty input hashes as empty data.
		HashFunction.Update(V1Arr, 0, (V1Arr != null) ? ((V1Arr.Length)) : (0));
		return HashFunction.Finish();
	}
	finally
	{
		// FreeAndNil takes an object by reference, so the hash function goes through a temporary
		// and is freed even when Update or Finish throws.
		object T;
		T = HashFunction;
		SBUtils.__Global.FreeAndNil(ref T);
		HashFunction = (TElHashFunction)T;
	}
}
/// <summary>
/// Hash1 and Hash2 receive the digests for HashAlg1 and HashAlg2. DestStream may be null, in which
/// case the data is only hashed. The source stream's position is the same after the call as before
/// it.
/// </summary>
internal static void CopyStreamAndCalculateHashes(System.IO.Stream SrcStream, long Count, System.IO.Stream DestStream, int HashAlg1, int HashAlg2, ref byte[] Hash1, ref byte[] Hash2)
{
	// Passing 32767 for an algorithm skips that hash, and its output stays an empty array.
	const int HashAlgorithmNone = 32767;
	TElHashFunction HashFunction1;
	TElHashFunction HashFunction2;
	bool IgnoreCount = false;
	long OldPosition = 0;
	long ByteCt = 0;
	long BytesRead = 0;
	long BytesToRead = 0;
	long Position;
	byte[] Buffer = null;
	// Diagnostics run only when a dumper exists and is enabled. The whole source stream is dumped
	// at trace level, while the count and algorithm ids are dumped at debug level.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlDisabled)
	{
		if (SrcStream != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", "Source stream:");
			SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", SrcStream);
		}
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", "Count: " + SBStrUtils.__Global.IntToStr(Count));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", "HashAlg1: " + SBStrUtils.__Global.IntToStr((int)(HashAlg1)));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", "HashAlg2: " + SBStrUtils.__Global.IntToStr((int)(HashAlg2)));
	}
	// Both outputs start empty, so a skipped algorithm, or an exception before Finish, leaves an
	// empty array rather than the caller's old value.
	Hash1 = SBUtils.__Global.EmptyArray();
	Hash2 = SBUtils.__Global.EmptyArray();
	// A positive Count limits how many bytes are read. Zero or a negative value means read until
	// the stream ends.
	if (Count > 0)
	{
		BytesRead = Count;
		IgnoreCount = false;
	}
	else
	{
		BytesRead = 0;
		IgnoreCount = true;
	}
	Position = 0;
	if (HashAlg1 != HashAlgorithmNone)
		HashFunction1 = new TElHashFunction(HashAlg1, (TElCustomCryptoProvider)null);
	else
		HashFunction1 = null;
	try
	{
		if (HashAlg2 != HashAlgorithmNone)
			HashFunction2 = new TElHashFunction(HashAlg2, (TElCustomCryptoProvider)null);
		else
			HashFunction2 = null;
		try
		{
			// The starting position is saved here and restored in the finally below, even when
			// reading or writing throws. The destination stream is not rewound.
			OldPosition = SrcStream.Position;
			try
			{
				SBUtils.__Global.SetLength(ref Buffer, 1024 * 64);
				try
				{
					for (; ; )
					{
						// With Count = 100000, the first read asks for 65536 bytes and the next
						// asks for min(65536, 100000 - 65536) = 34464, after which Position equals
						// Count.
						if (IgnoreCount)
							BytesToRead = 1024 * 64;
						else
							BytesToRead = SBUtils.__Global.Min(1024 * 64, BytesRead - Position);
						// Read may return fewer bytes than requested. Position advances by the
						// actual amount, and the loop keeps going until the count is met.
						ByteCt = SrcStream.Read(Buffer, 0, (int)(BytesToRead));
						Position += ByteCt;
						if (ByteCt > 0)
						{
							if (HashFunction1 != null)
								HashFunction1.Update(Buffer, 0, (int)(ByteCt));
							if (HashFunction2 != null)
								HashFunction2.Update(Buffer, 0, (int)(ByteCt));
							if (DestStream != null)
								DestStream.Write(Buffer, 0, (int)(ByteCt));
						}
						// A zero-byte read ends the loop even when Count has not been reached. A
						// source shorter than Count is therefore hashed and copied only up to its
						// end, without an error.
						if ((!IgnoreCount && Position == BytesRead) || (ByteCt == 0))
							break;
					}
				}
				finally
				{
					// The buffer is released even if a hash update or a destination write throws.
					SBUtils.__Global.ReleaseArray(ref Buffer);
				}
			}
			finally
			{
				SrcStream.Position = OldPosition;
			}
			// Hash2 is finished inside this try, so its hash function is freed in the finally
			// right after, whether or not Finish succeeded.
			if (HashFunction2 != null)
				Hash2 = HashFunction2.Finish();
		}
		finally
		{
			object T;
			T = HashFunction2;
			SBUtils.__Global.FreeAndNil(ref T);
			HashFunction2 = (TElHashFunction)T;
		}
		// Hash1 is finished only after the second hash function has been freed. Both digests cover
		// exactly the same bytes.
		if (HashFunction1 != null)
			Hash1 = HashFunction1.Finish();
	}
	finally
	{
		object T;
		T = HashFunction1;
		SBUtils.__Global.FreeAndNil(ref T);
		HashFunction1 = (TElHashFunction)T;
	}
	// The resulting digests are dumped at debug level. A skipped hash shows as a zero-length dump.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlDisabled)
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", "Hash1:");
		SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", Hash1, 0, (Hash1 != null) ? ((Hash1.Length)) : (0));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", "Hash2:");
		SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBAWSDataStorage", "", "CopyStreamAndCalculateHashes", Hash2, 0, (Hash2 != null) ? ((Hash2.Length)) : (0));
	}
}
}

/// <summary>
/// Unit derives from __Global with no members of its own, so Unit.awspREST and __Global.awspREST
/// name the same constant.
/// </summary>
public class Unit : __Global
{
}
}
