/*
 * Holds the shared constants of the Azure File Service storage: the message texts and templates
 * used for exceptions, the service host suffix, the XML element names read from listing and error
 * responses, and the HTTP header names. The FormatWithHttp and FormatWithJson helpers fill the two
 * server error templates, and the storage code builds requests and reads responses with the names.
 */
using System;
using System.Text;

using SBUtils;
using SBStrUtils;
using SBConverter;
using SBXMLDefs;
using SBXMLCore;
using SBSocket;
using SBHTTPConsts;
using SBAzureCommon;

namespace SBAzureFileServiceDataStorage
{
public partial class __Global
{
	// constant definitions
	internal const String SHTTPClientNotFound = "HTTP client not found";
	internal const String SStorageNotFound = "No owner storage assigned";
	internal const String SShareNotFound = "No owner share assigned";
	internal const String SEmptyAccountName = "AccountName must not be empty";
	internal const String SShareDoesNotExist = "Share does not exist";
	internal const String SListingHasBeenCompleted = "Listing has been completed by previous calls";
	internal const String SOperationInterruptedByUser = "Operation interrupted by user";
	/// <summary>
	/// The placeholders are {0} for the numeric status and {1} for the message.
	/// </summary>
	internal const String SHttpRequestFailed = "HTTP request failed with code {0}, message is {1}";
	
	/// <summary>
	/// This template is filled by FormatWithHttp with the status and reason phrase. It is also the
	/// first line of SServerXMLErrorTemplate, so both forms begin the same way.
	/// </summary>
	internal const String SServerHttpErrorTemplate = "AzureFileService server reports the following error: {0} \"{1}\"";
	/// <summary>
	/// FormatWithJson fills the four placeholders with the status, the reason phrase, the server's
	/// Code text and its Message text. The lines are separated by CRLF.
	/// </summary>
	internal const string SServerXMLErrorTemplate = "AzureFileService server reports the following error: {0} \"{1}\"\r\n" +
		"Error code: {2}\r\n" +
		"Summary: {3}";

	/// <summary>
	/// This is a host suffix that begins with a dot.
	/// </summary>
	internal const String AzureFileServiceEndpoint = ".file.core.windows.net";
	/// <summary>
	/// These are XML element names. FormatWithJson reads Code, Error and Message, and the rest name
	/// elements of share and directory listings.
	/// </summary>
	internal const String CCode = "Code";
	/// <summary>
	/// Standard HTTP header names follow, with their x-ms- prefixed counterparts after them.
	/// </summary>
	internal const String CContentEncoding = "Content-Encoding";
	internal const String CContentDisposition = "Content-Disposition";
	internal const String CContentLanguage = "Content-Language";
	internal const String CContentLength = "Content-Length";
	internal const String CContentMD5 = "Content-MD5";
	internal const String CContentType = "Content-Type";
	internal const String CDirectory = "Directory";
	internal const String CDirectoryPath = "DirectoryPath";
	internal const String CEntries = "Entries";
	internal const String CEnumerationResults = "EnumerationResults";
	internal const String CError = "Error";
	internal const String CEtag = "Etag";
	internal const String CFile = "File";
	internal const String CLastModified = "Last-Modified";
	internal const String CMessage = "Message";
	internal const String CMetadata = "Metadata";
	internal const String CName = "Name";
	internal const String CNextMarker = "NextMarker";
	internal const String CProperties = "Properties";
	internal const String CQuota = "Quota";
	internal const String CShare = "Share";
	internal const String CShares = "Shares";
	internal const String CXMsContentDisposition = "x-ms-content-disposition";
	internal const String CXMsContentEncoding = "x-ms-content-encoding";
	internal const String CXMsContentLanguage = "x-ms-content-language";
	internal const String CXMsContentLength = "x-ms-content-length";
	internal const String CXMsContentMd5 = "x-ms-content-md5";
	internal const String CXMsContentType = "x-ms-content-type";
	internal const String CXMsCopySource = "x-ms-copy-source";
	/// <summary>
	/// This prefix ends in a hyphen; appending a metadata key to it forms the full header name for
	/// that entry.
	/// </summary>
	internal const String CXMsMeta = "x-ms-meta-";
	internal const String CXMsRange = "x-ms-range";
	internal const String CXMsServerEncrypted = "x-ms-server-encrypted";
	internal const String CXMsShareQuota = "x-ms-share-quota";
	/// <summary>
	/// Unlike the other header constants, this one and the next hold a complete "name: value"
	/// header line rather than just a name.
	/// </summary>
	internal const String CXMsTypeFile = "x-ms-type: file";
	internal const String CXMsWriteUpdate = "x-ms-write: update";
}
}
