/*
 * Shared WebDAV helpers: constants plus static functions that convert wire strings to typed values
 * and back, and that normalize request paths. Dates move between DateTime and the compact CalDAV
 * form. Depth and lock-scope header values move between strings and enums. Privilege names map to
 * single-bit codes, which PrivilegesArray splits back out of a mask. The URL functions treat a
 * trailing slash as marking a collection, build on CollectionURL, and add or strip that slash
 * before comparing or joining; no function keeps state between calls.
 */
using System;

#pragma warning disable CS0090
#pragma warning disable CS0109
#pragma warning disable CS1591
#pragma warning disable CS3021

namespace SBWebDAVCommon
{
	/// <summary>
	/// Every member is const or static, so the class is used without an instance.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Enum members repeated as const fields so they can be named without the enum type;
		/// DepthToStr and ScopeToStr use them as bare case labels.
		/// </summary>
		public const SBWebDAVCommon.TSBWebDAVDepth wddZero = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
		public const SBWebDAVCommon.TSBWebDAVDepth wddOne = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
		public const SBWebDAVCommon.TSBWebDAVDepth wddInfinity = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
		public const SBWebDAVCommon.TSBWebDAVLockScope wlsExclusive = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
		public const SBWebDAVCommon.TSBWebDAVLockScope wlsShared = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
		public const SBWebDAVCommon.TSBWebDAVFilterTest wdftAnyOf = SBWebDAVCommon.TSBWebDAVFilterTest.wdftAnyOf;
		public const SBWebDAVCommon.TSBWebDAVFilterTest wdftAllOf = SBWebDAVCommon.TSBWebDAVFilterTest.wdftAllOf;
		public const SBWebDAVCommon.TSBWebDAVFilterTextMatchCollation wdfcAscii = SBWebDAVCommon.TSBWebDAVFilterTextMatchCollation.wdfcAscii;
		public const SBWebDAVCommon.TSBWebDAVFilterTextMatchCollation wdfcUnicode = SBWebDAVCommon.TSBWebDAVFilterTextMatchCollation.wdfcUnicode;
		public const SBWebDAVCommon.TSBWebDAVFilterTextMatchCollation wdfcOctet = SBWebDAVCommon.TSBWebDAVFilterTextMatchCollation.wdfcOctet;
		public const SBWebDAVCommon.TSBWebDAVFilterTextMatchType wdfmEquals = SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmEquals;
		public const SBWebDAVCommon.TSBWebDAVFilterTextMatchType wdfmContains = SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmContains;
		public const SBWebDAVCommon.TSBWebDAVFilterTextMatchType wdfmStartsWith = SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmStartsWith;
		public const SBWebDAVCommon.TSBWebDAVFilterTextMatchType wdfmEndsWith = SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmEndsWith;
		public const SBWebDAVCommon.TSBPrincipalType wptNone = SBWebDAVCommon.TSBPrincipalType.wptNone;
		public const SBWebDAVCommon.TSBPrincipalType wptAll = SBWebDAVCommon.TSBPrincipalType.wptAll;
		public const SBWebDAVCommon.TSBPrincipalType wptAuthenticated = SBWebDAVCommon.TSBPrincipalType.wptAuthenticated;
		public const SBWebDAVCommon.TSBPrincipalType wptUnauthenticated = SBWebDAVCommon.TSBPrincipalType.wptUnauthenticated;
		public const SBWebDAVCommon.TSBPrincipalType wptSelf = SBWebDAVCommon.TSBPrincipalType.wptSelf;
		public const SBWebDAVCommon.TSBPrincipalType wptHref = SBWebDAVCommon.TSBPrincipalType.wptHref;
		public const SBWebDAVCommon.TSBPrincipalType wptProperty = SBWebDAVCommon.TSBPrincipalType.wptProperty;
		public const SBWebDAVCommon.TSBPrincipalType wptPropertyOwner = SBWebDAVCommon.TSBPrincipalType.wptPropertyOwner;
		public const SBWebDAVCommon.TSBPrincipalType wptPropertyGroup = SBWebDAVCommon.TSBPrincipalType.wptPropertyGroup;
		public const SBWebDAVCommon.TSBWebDAVACLError waeNone = SBWebDAVCommon.TSBWebDAVACLError.waeNone;
		public const SBWebDAVCommon.TSBWebDAVACLError waeNoACEConflict = SBWebDAVCommon.TSBWebDAVACLError.waeNoACEConflict;
		public const SBWebDAVCommon.TSBWebDAVACLError waeNoProtectedACEConflict = SBWebDAVCommon.TSBWebDAVACLError.waeNoProtectedACEConflict;
		public const SBWebDAVCommon.TSBWebDAVACLError waeNoInheritedACEConflict = SBWebDAVCommon.TSBWebDAVACLError.waeNoInheritedACEConflict;
		public const SBWebDAVCommon.TSBWebDAVACLError waeLimitedNumberOfACEs = SBWebDAVCommon.TSBWebDAVACLError.waeLimitedNumberOfACEs;
		public const SBWebDAVCommon.TSBWebDAVACLError waeDenyBeforeGrant = SBWebDAVCommon.TSBWebDAVACLError.waeDenyBeforeGrant;
		public const SBWebDAVCommon.TSBWebDAVACLError waeGrantOnly = SBWebDAVCommon.TSBWebDAVACLError.waeGrantOnly;
		public const SBWebDAVCommon.TSBWebDAVACLError waeNoInvert = SBWebDAVCommon.TSBWebDAVACLError.waeNoInvert;
		public const SBWebDAVCommon.TSBWebDAVACLError waeNoAbstract = SBWebDAVCommon.TSBWebDAVACLError.waeNoAbstract;
		public const SBWebDAVCommon.TSBWebDAVACLError waeNoSupportedPrivilege = SBWebDAVCommon.TSBWebDAVACLError.waeNoSupportedPrivilege;
		public const SBWebDAVCommon.TSBWebDAVACLError waeMissingRequiredPrincipal = SBWebDAVCommon.TSBWebDAVACLError.waeMissingRequiredPrincipal;
		public const SBWebDAVCommon.TSBWebDAVACLError waeRecognizedPrincipal = SBWebDAVCommon.TSBWebDAVACLError.waeRecognizedPrincipal;
		public const SBWebDAVCommon.TSBWebDAVACLError wasAllowedPrincipal = SBWebDAVCommon.TSBWebDAVACLError.wasAllowedPrincipal;
		/// <summary>
		/// Message texts handed to EElWebDAVError or Exception by the functions below, such as
		/// SInvalidDepthParameter in StrToDepth and SInternalError in the privilege mappers.
		/// </summary>
		public const string SNotImplemented = "Not implemented";
		public const string SInternalError = "Internal error";
		public const string SNotAllPropertiesSet = "Not all standard WebDAV property classes set";
		public const string SNotAllPropertyHandlersSet = "Not all WebDAV property handlers set";
		public const string SFSAdapterNotSet = "FileSystemAdapter property is not set";
		public const string SFSAdapterEventsNotSet = "FileSystemAdapter events are not set";
		public const string SInvalidDepthParameter = "Invalid depth parameter";
		public const string SInvalidMethodParameters = "Invalid method parameters";
		public const string SInvalidScopeParameter = "Invalid scope parameter";
		public const string SInvalidXML = "Invalid XML structure";
		public const string SInvalidLocksXML = "Invalid serialized XML structure";
		public const string SCollectionExpected = "Collection object or URL is expected as a parameter";
		public const string SDocumentExpected = "Document object or URL is expected as a parameter";
		public const string SInvalidTimeout = "Invalid timeout";
		public const string SHttpError = "HTTP error";
		public const string SWrongFileSize = "Can not read file size";
		public const string SResumeOffsetTooLarge = "Resume offset %d is too large";
		public const string SErrorStatusCode = "Status code error: %s";
		public const string SUsernameNotFound = "Username not found";
		public const string SGroupNotFound = "Group name not found";
		public const string SPreconditionError = "Precondition error";
		public const string SVCardContentType = "text/vcard";
		public const string SResourceAlreadyExistsOrProtected = "Resource already exists or is protected";
		public const string SFileSystemError = "File system error: %s";
		public const string SDocsAndMetaRootError = "Both documents and metadata folders should be set and should not be equal";
		public const string SWrongMetadataFile = "Wrong metadata file content";
		/// <summary>
		/// Privilege codes are distinct powers of two, so a set of privileges fits in one bitmask.
		/// StrToPrivilege, PrivilegeToStr and PrivilegesArray repeat these numbers as literals, so
		/// a change here has to be made there as well.
		/// </summary>
		public const int wdpcRead = 1;
		public const int wdpcWrite = 2;
		public const int wdpcAll = 4;
		public const short wdpcWriteProps = 8;
		public const short wdpcWriteContent = 16;
		public const short wdpcWriteACL = 32;
		public const short wdpcBind = 64;
		public const short wdpcUnbind = 128;
		public const short wdpcReadACL = 256;
		public const short wdpcReadCurrUserPrivilegeSet = 512;
		public const short wdpcUnlock = 1024;
		public const int wdpcCalReadFreeBusy = 2048;
		/// <summary>
		/// Ten names, as many as the 1..10 span given by SB_WEBDAV_PROPERTY_FIRST and
		/// SB_WEBDAV_PROPERTY_LAST.
		/// </summary>
		public static readonly string[] WebDAVStandardProperties = new string[] {"creationdate", 
		"displayname", "getcontentlanguage", "getcontentlength", "getcontenttype", "getetag", "getlastmodified", 
		"lockdiscovery", "resourcetype", "supportedlock"};
		public const string SB_WEBDAV_DEFAULT_PROPERTY_NAMESPACE = "DAV:";
		public const string SB_CARDDAV_DEFAULT_PROPERTY_NAMESPACE = "urn:ietf:params:xml:ns:carddav";
		public const string SB_CALDAV_DEFAULT_PROPERTY_NAMESPACE = "urn:ietf:params:xml:ns:caldav";
		public const string SB_MS_DEFAULT_PROPERTY_NAMESPACE = "urn:schemas-microsoft-com:";
		public const int SB_WEBDAV_LOCK_INFINITE_TIMEOUT = 0;
		public const int SB_WEBDAV_LOCK_TOKEN_LEN = 32;
		public const int SB_WEBDAV_ETAG_LEN = 20;
		public const int SB_WEBDAV_IF_HEADER_MAX_RESOURCES = 256;
		/// <summary>
		/// Error codes are the facility plus a group flag plus a small index: 176128 + 2048 + 1 =
		/// 178177 for invalid XML, 176128 + 2304 + 1 = 178433 for the first client code, and 176128
		/// + 2560 + 1 = 178689 for the first server code. A new code built the same way stays
		/// inside its group's range.
		/// </summary>
		public const int ERROR_FACILITY_WEBDAV = 176128;
		public const int ERROR_WEBDAV_ERROR_FLAG = 2048;
		public const int ERROR_WEBDAVCLI_ERROR_FLAG = 2304;
		public const int ERROR_WEBDAVSRV_ERROR_FLAG = 2560;
		public const int SB_WEBDAV_ERROR_INVALID_XML = 178177;
		public const int SB_WEBDAV_ERROR_INVALID_LOCKS_XML = 178178;
		public const int SB_WEBDAV_ERROR_INTERNAL = 178256;
		public const int SB_WEBDAV_CLIENT_ERROR_COLLECTION_EXPECTED = 178433;
		public const int SB_WEBDAV_CLIENT_ERROR_DOCUMENT_EXPECTED = 178434;
		public const int SB_WEBDAV_CLIENT_ERROR_HTTPSWEBDAVCLIENT = 178435;
		public const int SB_WEBDAV_CLIENT_ERROR_STATUSCODE = 178436;
		public const int SB_WEBDAV_CLIENT_ERROR_NO_FILESIZE = 178437;
		public const int SB_WEBDAV_CLIENT_ERROR_OFFSET_TOO_LARGE = 178438;
		public const int SB_WEBDAV_CLIENT_ERROR_PRECONDITION_FAILED = 178439;
		public const int SB_WEBDAV_CLIENT_ERROR_PROTECTED_OR_INHERITED_ACE = 178440;
		public const int SB_WEBDAV_CLIENT_ERROR_HTTP_ERROR = 178441;
		public const int SB_WEBDAV_SERVER_ERROR_INVALID_DEPTH = 178689;
		public const int SB_WEBDAV_SERVER_ERROR_INVALID_SCOPE = 178690;
		public const int SB_WEBDAV_SERVER_ERROR_INVALID_TIMEOUT = 178691;
		public const int SB_WEBDAV_PRECOND_ERROR_SUPPORTED_COLLATION = 178692;
		public const int SB_WEBDAV_SERVER_ERROR_RESOUCE_EXISTS_OR_PROTECTED = 178693;
		public const int SB_WEBDAV_SERVER_ERROR_FILESYSTEM = 178694;
		public const int SB_WEBDAV_PROPERTY_FIRST = 1;
		public const int SB_WEBDAV_PROPERTY_LAST = 10;
		public const int SB_WEBDAV_PROTECTED_PROPERTY_FIRST = 1;
		public const int SB_WEBDAV_PROTECTED_PROPERTY_LAST = 19;
		public const int SB_WEBDAV_ACL_PROPERTY_FIRST = 1;
		public const int SB_WEBDAV_ACL_PROPERTY_LAST = 12;
		public const int SB_WEBDAV_PRINCIPAL_PROPERTY_FIRST = 1;
		public const int SB_WEBDAV_PRINCIPAL_PROPERTY_LAST = 3;
		/// <summary>
		/// Lock-entry fragments written without namespace prefixes; the inner scope elements have
		/// the same shape as the "&lt;exclusive/&gt;" and "&lt;shared/&gt;" forms that StrToScope
		/// accepts.
		/// </summary>
		public const string SB_WEBDAV_SUPPORT_EXCLUSIVE_LOCKS_XML = "<lockentry><lockscope><exclusive/></lockscope><locktype><write/></locktype></lockentry>";
		public const string SB_WEBDAV_SUPPORT_SHARED_LOCKS_XML = "<lockentry><lockscope><shared/></lockscope><locktype><write/></locktype></lockentry>";
		
		
		#pragma warning disable 1591

		/// <summary>
		/// Parses the compact CalDAV form: eight digits for year, month and day, then optionally
		/// 'T', six digits for hour, minute and second, and an optional trailing 'Z'. A string
		/// shorter than eight characters, or one whose fields don't parse as integers, yields
		/// SBUtils' empty date-time instead of throwing.
		/// </summary>
		public static DateTime CalDAVTimeToDateTime(string Value)
		{
			int y = 0, mon = 0, d = 0, h = 0, m = 0, s = 0, TSep = 0;
			string ys = null, mons = null, ds = null, hs = null, ms = null, ss = null;
			DateTime Result = SBUtils.__Global.EmptyDateTime();
			if ((Value != null ? Value.Length : 0) < 8)
				return Result;
			// The date fields sit at fixed offsets 0, 4 and 6 in both branches.
			ys = SBStrUtils.__Global.StringSubstring(Value, 0, 4);
			mons = SBStrUtils.__Global.StringSubstring(Value, 4, 2);
			ds = SBStrUtils.__Global.StringSubstring(Value, 6, 2);
			// The position of 'T' only chooses the branch. The time fields are always read at
			// offsets 9, 11 and 13, so the separator is expected at index 8.
			TSep = SBStrUtils.__Global.StringIndexOf(Value, 'T');
			if (TSep < 0)
			{
				// Date-only input: characters after the eighth are ignored, and the time is
				// midnight.
				if (SBStrUtils.__Global.TryStrToInt(ys, out y) && SBStrUtils.__Global.TryStrToInt(mons, out mon) && SBStrUtils.__Global.TryStrToInt(ds, out d))
					Result = SBUtils.__Global.SBEncodeDateTime(y, mon, d, 0, 0, 0, 0);
			}
			else
			{
				// With a time part, the length must be 15 (no suffix) or 16 (one trailing
				// character such as 'Z'). For example, a 15-character value ending in "T093000"
				// gives h=9, m=30, s=0.
				if (((Value != null ? Value.Length : 0) < 15) || ((Value != null ? Value.Length : 0) > 16))
					return Result;
				hs = SBStrUtils.__Global.StringSubstring(Value, 9, 2);
				ms = SBStrUtils.__Global.StringSubstring(Value, 11, 2);
				ss = SBStrUtils.__Global.StringSubstring(Value, 13, 2);
				// All six fields must parse; a single failure leaves Result as the empty
				// date-time.
				if (SBStrUtils.__Global.TryStrToInt(ys, out y) && SBStrUtils.__Global.TryStrToInt(mons, out mon) && SBStrUtils.__Global.TryStrToInt(ds, out d) && SBStrUtils.__Global.TryStrToInt(hs, out h) && SBStrUtils.__Global.TryStrToInt(ms, out m) && SBStrUtils.__Global.TryStrToInt(ss, out s))
				{
					Result = SBUtils.__Global.SBEncodeDateTime(y, mon, d, h, m, s, 0);
					// A trailing 'Z' marks the parsed value as UTC without changing its fields.
					// Without the 'Z' the value is returned exactly as parsed.
					if ((Value != null ? Value[(Value != null ? Value.Length : 0) - 1] : '\0') == 'Z')
						Result = DateTime.SpecifyKind(Result, DateTimeKind.Utc);
				}
			}
			return Result;
		}

		/// <summary>
		/// Writes the 16-character form that CalDAVTimeToDateTime reads back: a four-digit year,
		/// two digits each for month, day, hour, minute and second, and a final 'Z'. The 'Z' is
		/// appended whatever DT.Kind is, and no time-zone conversion happens. Milliseconds are
		/// dropped, so a round trip keeps only whole seconds and returns with Kind Utc.
		/// </summary>
		public static string DateTimeToCalDAV(DateTime DT)
		{
			ushort y = (ushort) DT.Year;
			ushort mon = (ushort) DT.Month;
			ushort d = (ushort) DT.Day;
			string ys = "", mons = "", ds = "";
			string Result = null;
			ys = SBStrUtils.__Global.IntToStr(y);
			// The year is left-padded to four digits; 987 becomes "0987".
			while ((ys != null ? ys.Length : 0) < 4)
				ys = "0" + ys;

			mons = SBStrUtils.__Global.IntToStr(mon);
			if ((mons != null ? mons.Length : 0) == 1)
				mons = "0" + mons;

			ds = SBStrUtils.__Global.IntToStr(d);
			if ((ds != null ? ds.Length : 0) == 1)
				ds = "0" + ds;

			Result = ys + mons + ds;
			// The date variables are reused for hour, minute and second, and each is padded to two
			// digits, so 9 becomes "09".
			ys = DT.Hour.ToString();
			mons = DT.Minute.ToString();
			ds = DT.Second.ToString();
			if ((ys != null ? ys.Length : 0) == 1)
				ys = "0" + ys;

			if ((mons != null ? mons.Length : 0) == 1)
				mons = "0" + mons;

			if ((ds != null ? ds.Length : 0) == 1)
				ds = "0" + ds;

			Result = Result + "T" + ys + mons + ds + "Z";
			return Result;
		}

		/// <summary>
		/// Both ISO helpers pass straight through to SBXMLUtils' XML date-time conversion.
		/// </summary>
		public static DateTime ISOTimeToDateTime(string s)
		{
			DateTime Result = SBXMLUtils.__Global.XMLStringToDateTime(s);
			return Result;
		}
		
		public static string DateTimeToISOTime(DateTime DT)
		{
			string Result = SBXMLUtils.__Global.DateTimeToXMLString(DT);
			return Result;
		}
		
		/// <summary>
		/// Gives the Depth header text for the enum; a value outside the three cases returns null.
		/// </summary>
		public static string DepthToStr(SBWebDAVCommon.TSBWebDAVDepth Depth)
		{
			string Result = null;
			switch (Depth)
			{
				case wddZero:
				{
					Result = "0";
					break;
				}
				
				case wddOne:
				{
					Result = "1";
					break;
				}
				
				case wddInfinity:
				{
					Result = "Infinity";
				break;
				}
				
			}
			
			return Result;
		}
		
		/// <summary>
		/// Inverse of DepthToStr. "0" and "1" must match exactly and "infinity" may be in any
		/// letter case. Anything else throws EElWebDAVError carrying the invalid-depth code.
		/// </summary>
		public static SBWebDAVCommon.TSBWebDAVDepth StrToDepth(string Depth)
		{
			SBWebDAVCommon.TSBWebDAVDepth Result;
			
			if (Depth == "0")
				Result = wddZero;
			else if (Depth == "1")
				Result = wddOne;
			else if (SBStrUtils.__Global.LowerCase(Depth) == "infinity")
				Result = wddInfinity;
			else
				throw new EElWebDAVError(SB_WEBDAV_SERVER_ERROR_INVALID_DEPTH, SInvalidDepthParameter);
			
			return Result;
		}
		
		/// <summary>
		/// Returns the lowercase lock-scope word; a value outside the two cases gives null.
		/// </summary>
		public static string ScopeToStr(SBWebDAVCommon.TSBWebDAVLockScope Scope)
		{
			string Result = null;
			switch (Scope)
			{
				case wlsExclusive:
				{
					Result = "exclusive";
					break;
				}
				
				case wlsShared:
				{
					Result = "shared";
				break;
				}
				
			}
			
			return Result;
		}
		
		/// <summary>
		/// Accepts the bare word or the empty-element form, case-insensitively, so "Shared" and
		/// "&lt;SHARED/&gt;" both give wlsShared. Other input throws with the invalid-scope code.
		/// </summary>
		public static SBWebDAVCommon.TSBWebDAVLockScope StrToScope(string Scope)
		{
			SBWebDAVCommon.TSBWebDAVLockScope Result;
			
			if ((SBStrUtils.__Global.LowerCase(Scope) == "exclusive") || (SBStrUtils.__Global.LowerCase(Scope) == "<exclusive/>"))
				Result = wlsExclusive;
			else if ((SBStrUtils.__Global.LowerCase(Scope) == "shared") || (SBStrUtils.__Global.LowerCase(Scope) == "<shared/>"))
				Result = wlsShared;
			else
				throw new EElWebDAVError(SB_WEBDAV_SERVER_ERROR_INVALID_SCOPE, SInvalidScopeParameter);
			
			return Result;
		}
		
		/// <summary>
		/// Unlike string.Substring, EndIndex is an inclusive position rather than a length:
		/// Substring("abcdef", 1, 3) gives "bcd". Both indices must lie inside S. An EndIndex below
		/// StartIndex gives an empty string.
		/// </summary>
		public static string Substring(string S, int StartIndex, int EndIndex)
		{
			int i = 0;
			string Result = "";
			
			i = StartIndex;
			while (i <= EndIndex)
			{
				Result += S[i];
				i++;
			}
			
			
			return Result;
		}
		
		/// <summary>
		/// Equal when the paths match after one side gains a trailing slash to agree with the
		/// other, so "/docs" and "/docs/" compare equal. Null or empty counts as the root "/", and
		/// the root never gains a second slash. The final test is ordinal and case-sensitive.
		/// </summary>
		public static bool URLComparePaths(string URL1, string URL2)
		{
			if ((URL1 != null ? URL1.Length : 0) == 0)
				URL1 = "/";
			
			if ((URL2 != null ? URL2.Length : 0) == 0)
				URL2 = "/";
			
			if (CollectionURL(URL1) && (URL2 != "/") && !CollectionURL(URL2))
				URL2 = URL2 + "/";
			else if (CollectionURL(URL2) && (URL1 != "/") && !CollectionURL(URL1))
				URL1 = URL1 + "/";
			bool Result = (URL1 == URL2);
			
			return Result;
		}
		
		/// <summary>
		/// True when SubURL is URL itself or lies below it, judged as a prefix test after both get
		/// a trailing slash. That slash keeps siblings apart: for URL "/a", SubURL "/ab" becomes
		/// "/ab/", which does not start with "/a/" and fails, while "/a/b" becomes "/a/b/" and
		/// passes. An empty URL is the root "/".
		/// </summary>
		public static bool URLChild(string URL, string SubURL)
		{
			if ((URL != null ? URL.Length : 0) == 0)
				URL = "/";
			else
				URL = URLAddPostfixSlash(URL);
			
			if ((SubURL != null ? SubURL.Length : 0) == 0)
				SubURL = "/";
			else
				SubURL = URLAddPostfixSlash(SubURL);
			
			if (CollectionURL(URL) && (SubURL != "/") && !CollectionURL(SubURL))
				SubURL = SubURL + "/";
			
			bool Result = SBStrUtils.__Global.StringIndexOf(SubURL, URL) == 0;
			
			return Result;
		}
		
		/// <summary>
		/// Returns the parent collection with its trailing slash. "/a/b/" first drops its final
		/// slash to "/a/b"; then everything after the last '/' is cut, giving "/a/". s must be
		/// non-empty because its last character is read first. A name without any '/' gives an
		/// empty string.
		/// </summary>
		public static string URLExtractParent(string s)
		{
			int len = 0;
			string Result = null;
			
			len = (s != null ? s.Length : 0) - 1;
			if (s[len] == '/')
				s = SBStrUtils.__Global.StringRemove(s, len, 1);
			
			int pos = s.LastIndexOf('/') + 1;
			Result = s.Remove(pos, s.Length - pos);
			
			
			return Result;
		}
		
		/// <summary>
		/// Returns the text after the last '.', such as "txt" for "/a/file.txt". With no dot,
		/// LastIndexOf returns -1 and the whole string comes back. A dot in a folder name also
		/// counts, so "/a.b/c" gives "b/c".
		/// </summary>
		public static string URLExtractExtension(string s)
		{
			string Result = null;
			
			if ((s != null ? s.Length : 0) == 0)
			{
				Result = "";
				return Result;
			}
			
			Result = s.Substring(s.LastIndexOf('.') + 1);
			return Result;
		}
		
		/// <summary>
		/// Returns the last path segment, ignoring one trailing slash: "/a/b/" and "/a/b" both give
		/// "b". Null or empty input gives "".
		/// </summary>
		public static string URLExtractResourceName(string s)
		{
			string Result = null;
			
			if ((s != null ? s.Length : 0) == 0)
			{
				Result = "";
				return Result;
			}
			
			if (s[(s != null ? s.Length : 0) - 1] == '/')
				s = SBStrUtils.__Global.StringRemove(s, (s != null ? s.Length : 0) - 1, 1);
			
			Result = s.Substring(s.LastIndexOf('/') + 1);
			
			return Result;
		}
		
		/// <summary>
		/// A trailing slash is the only collection marker these URL helpers test; null and empty
		/// strings are not collections.
		/// </summary>
		public static bool CollectionURL(string URL)
		{
			bool Result = (URL != null ? URL.Length : 0) > 0 && (URL[(URL != null ? URL.Length : 0) - 1] == '/');
			return Result;
		}
		
		/// <summary>
		/// A value that already starts with '/' is returned untouched. Anything else is parsed as a
		/// full URL, and only its path part is kept.
		/// </summary>
		public static string URLExtractPath(string URL)
		{
			string Result = null;
			
			string SubURL = null, UserInfo = null, Host = null, Port = null, Path = null, Query = null, Fragment = null;
			ushort PortNumber = 0;
			if ((URL != null ? URL.Length : 0) > 0 && URL[0] == '/')
			{
				Result = URL;
				return Result;
			}
			else
			{
				SBStrUtils.__Global.ParseURL(URL, true, ref SubURL, ref UserInfo, ref Host, ref Port, ref PortNumber, ref Path, ref Query, ref Fragment);
				Result = Path;
			}
			SubURL = "";
			UserInfo = "";
			Host = "";
			Port = "";
			Path = "";
			Query = "";
			Fragment = "";
			
			return Result;
		}
		
		/// <summary>
		/// Moves a URL that lies under SrcURL to the matching place under DestURL. URL must begin
		/// with SrcURL, or a plain Exception with the internal-error text is thrown. For a
		/// collection source, the source's trailing slash stays in the remainder, so the remainder
		/// still begins with '/'. Example: SrcURL "/a/", DestURL "/b/" and URL "/a/x/y" remove two
		/// characters to leave "/x/y"; DestURL loses its slash; the result is "/b/x/y". A document
		/// source equal to URL leaves an empty remainder, so DestURL is returned without its
		/// trailing slash.
		/// </summary>
		public static string URLCalculateDestPath(string SrcURL, string DestURL, string URL)
		{
			if (SBStrUtils.__Global.StringIndexOf(URL, SrcURL) != 0)
				throw new Exception(SInternalError);
			int NameLength = 0;
			if (CollectionURL(SrcURL))
				NameLength = (SrcURL != null ? SrcURL.Length : 0) - 1;
			else
				NameLength = (SrcURL != null ? SrcURL.Length : 0);
			URL = SBStrUtils.__Global.StringRemove(URL, 0, NameLength);
			if (CollectionURL(DestURL))
				DestURL = SBStrUtils.__Global.StringRemove(DestURL, (DestURL != null ? DestURL.Length : 0) - 1, 1);
			
			string Result = DestURL + URL;
			
			return Result;
		}
		
		/// <summary>
		/// In all three slash helpers, null, empty and "/" pass through unchanged. Otherwise at
		/// most one slash is added or removed: "a" gives "/a", and "/a//" loses only its final
		/// slash.
		/// </summary>
		public static string URLAddPrefixSlash(string URL)
		{
			string Result = null;
			if (((URL != null ? URL.Length : 0) > 0) && (URL != "/") && (URL[0] != '/'))
				Result = "/" + URL;
			else
				Result = URL;
			return Result;
		}
		
		public static string URLAddPostfixSlash(string URL)
		{
			string Result = null;
			if (((URL != null ? URL.Length : 0) > 0) && (URL != "/") && (URL[(URL != null ? URL.Length : 0) - 1] != '/'))
				Result = URL + "/";
			else
				Result = URL;
			return Result;
		}
		
		public static string URLRemoveSlash(string URL)
		{
			string Result = null;
			if (((URL != null ? URL.Length : 0) > 0) && (URL != "/") && (URL[(URL != null ? URL.Length : 0) - 1] == '/'))
				Result = SBStrUtils.__Global.StringRemove(URL, (URL != null ? URL.Length : 0) - 1, 1);
			else
				Result = URL;
			return Result;
		}
		
		/// <summary>
		/// Turns backslashes into forward slashes; URL must not be null.
		/// </summary>
		public static string URLFixSlashes(string URL)
		{
			string Result = URL.Replace('\\', '/');
			return Result;
		}
		
		/// <summary>
		/// An empty value, or one starting with '/', is treated as a path and encoded whole.
		/// Anything else is parsed as a full URL: only the parsed query text is encoded, and it is
		/// recomposed with the other parts as parsed. When AllowHashSign is set and a fragment
		/// exists, "#" and the fragment are appended to the query before encoding, so the '#'
		/// itself becomes "%23".
		/// </summary>
		public static string URLEncodeEx(string Data, bool AllowHashSign)
		{
			string Result = null;
			string Scheme = null, UserInfo = null, Host = null, Port = null, Path = null, Query = null, Fragment = null;
			ushort PortNumber = 0;
			
			if (((Data != null ? Data.Length : 0) > 0) && (Data[0] != '/'))
			{
				SBStrUtils.__Global.ParseURL(Data, true, ref Scheme, ref Host, ref Port, ref Path, ref PortNumber, ref Query, ref Fragment, ref UserInfo);
				if (AllowHashSign && ((Fragment != null ? Fragment.Length : 0) > 0))
					Result = SBStrUtils.__Global.ComposeURL(Scheme, Host, Port, Path, PortNumber, URLEncodeEx_(Query + "#" + Fragment), "", "");
				else
					Result = SBStrUtils.__Global.ComposeURL(Scheme, Host, Port, Path, PortNumber, URLEncodeEx_(Query), "", "");
			}
			else
				Result = URLEncodeEx_(Data);
			Scheme = "";
			Host = "";
			Port = "";
			Path = "";
			Query = "";
			Fragment = "";
			UserInfo = "";
			
			return Result;
		}
		
		public static string URLEncodeEx(string Data)
		{
			string Result = URLEncodeEx(Data, false);
			return Result;
		}
		
		/// <summary>
		/// Joins with exactly one slash at the seam when Path has at most one leading slash: "/x"
		/// with "/y" and "/x/" with "y" both give "/x/y".
		/// </summary>
		public static string URLConcat(string URL, string Path)
		{
			if (!SBStrUtils.__Global.StringEndsWith(URL, "/"))
				URL = URL + "/";
			
			if (SBStrUtils.__Global.StringStartsWith(Path, "/"))
				Path = SBStrUtils.__Global.StringSubstring(Path, 1);
			
			string Result = URL + Path;
			return Result;
		}
		
		/// <summary>
		/// True when "200 OK" appears anywhere in S, for example inside a multistatus status line;
		/// no other status text counts as success.
		/// </summary>
		public static bool CheckStatusCode(string S)
		{
			bool Result = SBStrUtils.__Global.StringIndexOf(S, "200 OK") >= 0;
			return Result;
		}
		
		/// <summary>
		/// Returns the first child that is an element, skipping text, comment and other node types,
		/// or null when there is none. Later element children are neither checked nor reported.
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement SingleChildElement(SBXMLCore.TElXMLDOMNode Elem)
		{
			SBXMLCore.TElXMLDOMNode CurrChild;
			SBXMLCore.TElXMLDOMElement Result = null;
			
			for (CurrChild = Elem.FirstChild; CurrChild != null; CurrChild = CurrChild.NextSibling)
			{
				if (CurrChild.NodeType == (int)SBXMLDefs.TXMLNodeType.xeElement)
				{
					Result = CurrChild as SBXMLCore.TElXMLDOMElement;
					return Result;
				}
			}
			return Result;
		}
		
		public static DateTime MaxDateTime()
		{
			DateTime Result = DateTime.MaxValue;
			return Result;
		}
		
		/// <summary>
		/// Fills Len random bytes and keeps each byte's value modulo 16, so the result has exactly
		/// Len uppercase hex digits rather than 2*Len; a byte of 171 gives 'B'. Len 0 gives an
		/// empty string. The buffer is released in the finally block even if generation throws.
		/// </summary>
		public static string GenerateRandomStr(int Len)
		{
			byte[] Buf = null;
			int i = 0;
			string Str = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref Buf, Len);
			try
			{
				SBRandom.__Global.SBRndGenerate(ref Buf, Len);
				int stop = Len - 1;
				i = 0;
				if (i <= stop)
				{
					do
					{
						Str += "0123456789ABCDEF"[Buf[i] % 16];
						i++;
					}
					while (i != stop + 1);
				}
				
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			return Str;
		}
		

		/// <summary>
		/// Maps a namespace and local name to one privilege bit, using the same numbers as the wdpc
		/// constants. Both the namespace and the name must match exactly; any other pair throws
		/// EElWebDAVError with the internal-error text.
		/// </summary>
		public static short StrToPrivilege(string NS, string Name)
		{
			short Result;
			
			if (SBStrUtils.__Global.StringEquals(NS, SB_WEBDAV_DEFAULT_PROPERTY_NAMESPACE))
			{
				if (SBStrUtils.__Global.StringEquals(Name, "write-properties"))
					Result = 8;
				else if (SBStrUtils.__Global.StringEquals(Name, "write-content"))
					Result = 16;
				else if (SBStrUtils.__Global.StringEquals(Name, "write-acl"))
					Result = 32;
				else if (SBStrUtils.__Global.StringEquals(Name, "bind"))
					Result = 64;
				else if (SBStrUtils.__Global.StringEquals(Name, "unbind"))
					Result = 128;
				else if (SBStrUtils.__Global.StringEquals(Name, "read-acl"))
					Result = 256;
				else if (SBStrUtils.__Global.StringEquals(Name, "read-current-user-privilege-set"))
					Result = 512;
				else if (SBStrUtils.__Global.StringEquals(Name, "unlock"))
					Result = 1024;
				else if (SBStrUtils.__Global.StringEquals(Name, "read"))
					Result = 1;
				else if (SBStrUtils.__Global.StringEquals(Name, "write"))
					Result = 2;
				else if (SBStrUtils.__Global.StringEquals(Name, "all"))
					Result = 4;
				else
					throw new EElWebDAVError(SInternalError);
			}
			else if (SBStrUtils.__Global.StringEquals(NS, SB_CALDAV_DEFAULT_PROPERTY_NAMESPACE))
			{
				if (SBStrUtils.__Global.StringEquals(Name, "read-free-busy"))
					Result = 2048;
				else
					throw new EElWebDAVError(SInternalError);
			}
			else
				throw new EElWebDAVError(SInternalError);
			
			return Result;
		}
		
		/// <summary>
		/// Inverse of StrToPrivilege for the eleven DAV: privileges only. The input must be exactly
		/// one of those bits, so a combined mask or any other value throws.
		/// </summary>
		public static string PrivilegeToStr(short Privilege)
		{
			string Result = null;
			
			if (Privilege == 8)
				Result = "write-properties";
			else if (Privilege == 16)
				Result = "write-content";
			else if (Privilege == 32)
				Result = "write-acl";
			else if (Privilege == 64)
				Result = "bind";
			else if (Privilege == 128)
				Result = "unbind";
			else if (Privilege == 256)
				Result = "read-acl";
			else if (Privilege == 512)
				Result = "read-current-user-privilege-set";
			else if (Privilege == 1024)
				Result = "unlock";
			else if (Privilege == 1)
				Result = "read";
			else if (Privilege == 2)
				Result = "write";
			else if (Privilege == 4)
				Result = "all";
			else
				throw new EElWebDAVError(SInternalError);
			
			return Result;
		}
		
		/// <summary>
		/// Splits a mask into single-bit entries in a fixed order set by three switches. IncludeAll
		/// admits 1, 2 and 1024; IncludeRead admits 256 and 512; IncludeWrite admits 8, 16, 32, 64
		/// and 128. Bits 4 and 2048 are never emitted. The ten slots cover the 3+2+5 possible
		/// entries, and the array is trimmed to Count at the end. Example: mask 265 (1+8+256) with
		/// all switches set gives [1, 256, 8].
		/// </summary>
		public static short[] PrivilegesArray(short Privileges, bool IncludeAll, bool IncludeRead, bool IncludeWrite)
		{
			int Count = 0;
			short[] Result = null;
			
			SBUtils.__Global.SetLength(ref Result, 10);
			Count = 0;
			
			if (IncludeAll)
			{
				if ((Privileges & 1) == 1)
				{
					Result[Count] = 1;
					Count++;
				}
				
				if ((Privileges & 2) == 2)
				{
					Result[Count] = 2;
					Count++;
				}
				
				if ((Privileges & 1024) == 1024)
				{
					Result[Count] = 1024;
					Count++;
				}
			}
			
			if (IncludeRead)
			{
				if ((Privileges & 256) == 256)
				{
					Result[Count] = 256;
					Count++;
				}
				
				if ((Privileges & 512) == 512)
				{
					Result[Count] = 512;
					Count++;
				}
			}
			
			if (IncludeWrite)
			{
				if ((Privileges & 8) == 8)
				{
					Result[Count] = 8;
					Count++;
				}
				
				if ((Privileges & 16) == 16)
				{
					Result[Count] = 16;
					Count++;
				}
				
				if ((Privileges & 32) == 32)
				{
					Result[Count] = 32;
					Count++;
				}
				
				if ((Privileges & 64) == 64)
				{
					Result[Count] = 64;
					Count++;
				}
				
				if ((Privileges & 128) == 128)
				{
					Result[Count] = 128;
					Count++;
				}
			}
			
			
			SBUtils.__Global.SetLength(ref Result, Count);
			return Result;
		}
		
		/// <summary>
		/// Formats DT as an RFC 822 date through the SBUtils helper and replaces a "+0000" offset
		/// with "GMT". No time-zone conversion happens in this method.
		/// </summary>
		public static string Win32DateTimeToStr(DateTime DT)
		{
			string Result = SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(DT);
			Result = SBStrUtils.__Global.StringReplace(Result, "+0000", "GMT");
			return Result;
		}


		// static declarations
		internal static string URLEncodeEx_(string Data)
		{
			// Percent-encodes the UTF-8 bytes of Data, one escape per byte, so a two-byte
			// character becomes two escapes. Keeping '/' unescaped lets a whole path be encoded
			// without merging its segments.
			byte[] IndataBuf = null;
			int i = 0;
			byte len = 0;
			string Result = "";
			
			try
			{
				IndataBuf = SBStrUtils.__Global.StrToUTF8(Data);
				if (IndataBuf != null)
				{
					for (i = 0; i <= (IndataBuf != null ? IndataBuf.Length - 1 : -1); i++)
					{
						len = IndataBuf[i];
						// Bytes 65–90 and 97–122 are ASCII letters and 48–57 are digits. 45, 46,
						// 95 and 126 are '-', '.', '_' and '~', and 47 is '/'. Every other byte
						// becomes '%' plus two uppercase hex digits, so a space (32) becomes
						// "%20".
						if ((len >= 65 && len <= 90) || (len >= 97 && len <= 122) || (len >= 48 && len <= 57) || (len == 45) || (len == 46) || (len == 95) || (len == 126) || (len == 47))
							Result = Result + Convert.ToChar(len);
						else
							Result = Result + "%" + SBUtils.__Global.IntToHex(len, 2).ToUpper();
					}
				}
				
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref IndataBuf);
			}
			return Result;
		}
    }
}
