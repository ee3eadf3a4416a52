/*
 * Holds the shared parts of an OAuth 2 client: a holder for an outgoing HTTP request, three
 * exception types, and a static __Global class with enum aliases, numeric error codes, message
 * texts, protocol literals and small text helpers. TElOAuth2Request exposes only getters over
 * protected internal fields, so the body, method and URL are set by subclasses or code in the same
 * assembly, and Clear returns the object to its empty state for reuse. EElOAuth2ServerError turns
 * an error name sent by the server into one of the SB_OAUTH2_SERVER_ERROR codes defined in
 * __Global. The helpers pull the query or fragment out of a URL, read parameters from query
 * strings and header values, and find or replace "Name: value" lines in a TElStringList.
 */
namespace SBOAuth2
{
	using System;

	using SBBaseClasses;
	using SBStringList;

	/// <summary>
	/// Request holder whose state is written through protected internal fields. From outside it is
	/// read-only except for the header list, which the Header getter hands out as a live, mutable
	/// object.
	/// </summary>
	public class TElOAuth2Request : TSBDisposableBase
	{
		protected internal byte[] FBody;
		/// <summary>
		/// Header lines as plain strings; the __Global helpers GetHeaderByName and SetHeaderByName
		/// read and write entries of the form "Name: value" in such a list.
		/// </summary>
		protected internal TElStringList FHeader;
		/// <summary>
		/// Stays 0 after Clear; this code gives no other meaning to the values.
		/// </summary>
		protected internal int FMethod;
		protected internal string FURL;

		public TElOAuth2Request() : base()
		{
			// The list must exist before Clear runs, because Clear calls FHeader.Clear() and would
			// throw a NullReferenceException on a null field.
			FHeader = new TElStringList();
			Clear();
		}
		
		/// <summary>
		/// Resets every field. The header list is emptied in place rather than replaced, so any
		/// reference a caller got from Header stays valid and now sees an empty list.
		/// </summary>
		public void Clear()
		{
			// Shrinks the body to a zero-length array, so Body returns an empty array rather than
			// null after Clear.
			SBUtils.__Global.SetLength(ref FBody, 0);
			FHeader.Clear();
			FMethod = 0;
			FURL = SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Returns the stored array itself, not a copy, so writes into the returned array change
		/// the request's body.
		/// </summary>
		public byte[] Body
		{
			get { return FBody; }
		}

		/// <summary>
		/// Same list instance as FHeader, so a caller can add or edit header lines through it even
		/// though there is no setter.
		/// </summary>
		public TElStringList Header
		{
			get { return FHeader; }
		}

		public int Method
		{
			get { return FMethod; }
		}

		public string URL
		{
			get { return FURL; }
		}
	}

	/// <summary>
	/// Exception for an error reported by the authorization server. It keeps the raw error name,
	/// description, URI and state text alongside the numeric code chosen by ServerErrorCode.
	/// </summary>
	public class EElOAuth2ServerError : ESecureBlackboxError
	{

		protected internal string FDescription;
		protected internal string FError;
		protected internal string FState;
		protected internal string FURI;

		/// <summary>
		/// An error the authorization server returned (RFC 6749 4.1.2.1, 5.2): its error name picks
		/// the code, the description (or the name when there is none) is the message.
		/// </summary>
		public EElOAuth2ServerError(string Error, string Description, string URI, string State)
			: base(ServerErrorCode(Error), string.IsNullOrEmpty(Description) ? Error : Description)
		{
			// The raw name is stored even though the base class gets only the mapped code. This
			// lets a caller tell apart names that ServerErrorCode collapses to the UNKNOWN code.
			FError = Error;
			// Stored exactly as passed in; when it was empty, the message uses Error instead, but
			// this field stays empty.
			FDescription = Description;
			FURI = URI;
			FState = State;
		}

		/// <summary>
		/// Exact, case-sensitive match on the error name. The labels are the same texts as the
		/// CError* constants in __Global. Any other text, including "Invalid_Grant" with different
		/// case, falls to default and gives SB_OAUTH2_SERVER_ERROR_UNKNOWN (174336). A null string
		/// matches no case in a C# string switch and also lands in default.
		/// </summary>
		private static int ServerErrorCode(string Error)
		{
			switch (Error)
			{
				case "access_denied": return __Global.SB_OAUTH2_SERVER_ERROR_ACCESS_DENIED;
				case "invalid_client": return __Global.SB_OAUTH2_SERVER_ERROR_INVALID_CLIENT;
				case "invalid_grant": return __Global.SB_OAUTH2_SERVER_ERROR_INVALID_GRANT;
				case "invalid_request": return __Global.SB_OAUTH2_SERVER_ERROR_INVALID_REQUEST;
				case "invalid_scope": return __Global.SB_OAUTH2_SERVER_ERROR_INVALID_SCOPE;
				case "server_error": return __Global.SB_OAUTH2_SERVER_ERROR_SERVER_FAILURE;
				case "temporarily_unavailable": return __Global.SB_OAUTH2_SERVER_ERROR_TEMPORARILY;
				case "unauthorized_client": return __Global.SB_OAUTH2_SERVER_ERROR_UNAUTH_CLIENT;
				case "unsupported_grant_type": return __Global.SB_OAUTH2_SERVER_ERROR_UNSUPPORTED_GRANT;
				case "unsupported_response_type": return __Global.SB_OAUTH2_SERVER_ERROR_UNSUPPORTED_RESPONSE;
				default: return __Global.SB_OAUTH2_SERVER_ERROR_UNKNOWN;
			}
		}

		public string Description
		{
			get { return FDescription; }
		}

		public string Error
		{
			get { return FError; }
		}

		public string State
		{
			get { return FState; }
		}

		public string URI
		{
			get { return FURI; }
		}

	}

	/// <summary>
	/// Static constants and helpers shared by the OAuth 2 types in this namespace.
	/// </summary>
	public static class __Global{

		/// <summary>
		/// Aliases that let callers write the enum values without the enum type prefix.
		/// </summary>
		public const TSBOAuth2GrantType oauthAuthorizationCode = TSBOAuth2GrantType.oauthAuthorizationCode;
		public const TSBOAuth2GrantType oauthImplicit = TSBOAuth2GrantType.oauthImplicit;
		public const TSBOAuth2GrantType oauthResourceOwnerPassword = TSBOAuth2GrantType.oauthResourceOwnerPassword;
		public const TSBOAuth2GrantType oauthClientCredentials = TSBOAuth2GrantType.oauthClientCredentials;

		public const TSBOAuth2PKCEMode pkceNone = TSBOAuth2PKCEMode.pkceNone;
		public const TSBOAuth2PKCEMode pkcePlain = TSBOAuth2PKCEMode.pkcePlain;
		public const TSBOAuth2PKCEMode pkceS256 = TSBOAuth2PKCEMode.pkceS256;
		/// <summary>
		/// Base for every numeric OAuth 2 error code below.
		/// </summary>
		public const int ERROR_FACILITY_OAUTH2 = 172032;

		/// <summary>
		/// Each SB_OAUTH2_ERROR code is the facility plus this flag plus a small index. For
		/// example, 172032 + 2048 + 1 = 174081 for INVALID_HTTP_CODE, and the list runs up to + 8 =
		/// 174088 for SOCKET_ERROR.
		/// </summary>
		public const int ERROR_OAUTH2_ERROR_FLAG = 2048;
		public const int SB_OAUTH2_ERROR_INVALID_HTTP_CODE = 174081;
		public const int SB_OAUTH2_ERROR_INVALID_RESPONSE_FORMAT = 174082;
		public const int SB_OAUTH2_ERROR_INVALID_STATE_PARAMETER = 174083;
		public const int SB_OAUTH2_ERROR_NO_CODE_RECEIVED = 174084;
		public const int SB_OAUTH2_ERROR_NO_REFRESH_TOKEN = 174085;
		public const int SB_OAUTH2_ERROR_INVALID_PARAMETER = 174086;
		public const int SB_OAUTH2_ERROR_INVALID_HTTP_HEADER = 174087;
		public const int SB_OAUTH2_ERROR_SOCKET_ERROR = 174088;

		/// <summary>
		/// Server error codes follow the same pattern with this flag. UNKNOWN is 172032 + 2304 + 0
		/// = 174336, and the named server errors take indexes 1 to 10, ending at 174346.
		/// </summary>
		public const int ERROR_OAUTH2_SERVER_ERROR_FLAG = 2304;
		public const int SB_OAUTH2_SERVER_ERROR_UNKNOWN = 174336;
		public const int SB_OAUTH2_SERVER_ERROR_ACCESS_DENIED = 174337;
		public const int SB_OAUTH2_SERVER_ERROR_INVALID_CLIENT = 174338;
		public const int SB_OAUTH2_SERVER_ERROR_INVALID_GRANT = 174339;
		public const int SB_OAUTH2_SERVER_ERROR_INVALID_REQUEST = 174340;
		public const int SB_OAUTH2_SERVER_ERROR_INVALID_SCOPE = 174341;
		public const int SB_OAUTH2_SERVER_ERROR_SERVER_FAILURE = 174342;
		public const int SB_OAUTH2_SERVER_ERROR_TEMPORARILY = 174343;
		public const int SB_OAUTH2_SERVER_ERROR_UNAUTH_CLIENT = 174344;
		public const int SB_OAUTH2_SERVER_ERROR_UNSUPPORTED_GRANT = 174345;
		public const int SB_OAUTH2_SERVER_ERROR_UNSUPPORTED_RESPONSE = 174346;

		/// <summary>
		/// Fixed message texts with no placeholders.
		/// </summary>
		internal const string SNoLocationField = "No Location field in the response";
		internal const string SNoContentTypeField = "No Content-Type field in the response";
		internal const string SInvalidStateParameter = "Invalid state parameter value";
		internal const string SNoContentType = "No content type specified in the response header";
		internal const string SNoAccessToken = "No access token returned by authorization server";
		internal const string SNoRefreshToken = "No refresh token returned by authorization server";
		internal const string SInvalidAccessToken = "Invalid access token value type";
		internal const string SNoTokenType = "No token type returned by authorization server";
		internal const string SInvalidTokenType = "Invalid token type value type";
		internal const string SInvalidExpiresType = "Invalid expires value type";
		internal const string SInvalidRefreshToken = "Invalid refresh token value type";
		internal const string SInvalidScope = "Invalid scope value type";
		internal const string SInvalidJsonRoot = "JSON root entity must be an object";
		internal const string SNoQueryOrFragmentUrlPart = "No authorization result data";
		internal const string SNoErrorSpecifier = "No error specifier received";
		internal const string SInvalidErrorSpecifier = "Invalid error specified value type";
		internal const string SInvalidErrorDescription = "Invalid error description value type";
		internal const string SInvalidErrorUri = "Invalid error URI value type";
		internal const string SRedirectReceiverNotActive = "Redirect receiver is not active; call an Activate() method first";
		internal const string SIncompleteHttpHeader = "Incomplete HTTP header received";
		internal const string SEmptyCustomParamName = "Name of custom parameter must not be empty";
		/// <summary>
		/// Message templates with %d and %s placeholders. Their shapes fit the format-and-parameter
		/// constructor overloads of the exception classes below; for example, this one takes two
		/// ints.
		/// </summary>
		internal const string SInvalidHttpCode = "Invalid HTTP response code received (%d) while %d expected";
		internal const string SServerError = "Server reports: %s\r\nDescription: %s\r\nURI: %s\r\n";
		internal const string SInvalidResponseFormat = "Invalid OAuth response format: %s";
		internal const string SInvalidContentType = "Invalid response content type: %s";
		internal const string SRedirectReceiverCannotBind = "Redirect receiver cannot bind to %s:%d. Error: %d";
		internal const string SRedirectReceiverCannotListen = "Redirect receiver cannot listen on %s:%d. Error: %d";
		internal const string SRedirectReceiverCannotReceive = "Redirect receiver cannot receive data. Error: %d";
		internal const string SRedirectReceiverCannotAccept = "Redirect receiver cannot accept incoming connection. Error: %d";
		internal const string SRedirectReceiverCannotSend = "Redirect receiver cannot sent the response page. Error: %d";
		internal const string STooLongHeaderLine = "Too long HTTP header line received. Maximum allowed length is %d bytes";
		internal const string SErrorAccessDenied = "Access Denied";
		internal const string SErrorInvalidClient = "Invalid Client";
		internal const string SErrorInvalidGrant = "Invalid Grant";
		internal const string SErrorInvalidRequest = "Invalid Request";
		internal const string SErrorInvalidScope = "Invalid Scope";
		internal const string SErrorServerFailure = "Server Failure";
		internal const string SErrorTemporaryUnavailable = "Temporarily Unavailable";
		internal const string SErrorUnauthorizedClient = "Unauthorized Client";
		internal const string SErrorUnsupportedGrantType = "Unsupported Grant Type";
		internal const string SErrorUnsupportedResponseType = "Unsupported Response Type";

		/// <summary>
		/// Literal header names, OAuth 2 parameter names, content types and grant or response type
		/// values used when building and parsing messages.
		/// </summary>
		internal const string CAuthorization = "Authorization";
		internal const string CCacheControl = "Cache-Control";
		internal const string CContentLength = "Content-Length";
		internal const string CContentType = "Content-Type";
		internal const string CCharset = "charset";
		internal const string CLocation = "Location";
		internal const string CUTF8 = "utf-8";
		internal const string CAccessToken = "access_token";
		internal const string CClientId = "client_id";
		internal const string CClientSecret = "client_secret";
		internal const string CCode = "code";
		internal const string CCodeChallenge = "code_challenge";
		internal const string CCodeChallengeMethod = "code_challenge_method";
		internal const string CCodeVerifier = "code_verifier";
		internal const string CError = "error";
		internal const string CErrorDescription = "error_description";
		internal const string CErrorUri = "error_uri";
		internal const string CExpiresIn = "expires_in";
		internal const string CGrantType = "grant_type";
		internal const string CIdToken = "id_token";
		internal const string CMaxAge0 = "max-age=0";
		internal const string CNoStore = "no-store";
		internal const string CPassword = "password";
		internal const string CRedirectUri = "redirect_uri";
		internal const string CRefreshToken = "refresh_token";
		internal const string CResponseType = "response_type";
		internal const string CS256 = "S256";
		internal const string CScope = "scope";
		internal const string CState = "state";
		internal const string CTokenType = "token_type";
		internal const string CUserName = "username";
		internal const string CAuthorizationBasic = "Basic";
		internal const string CAuthorizationBearer = "Bearer";
		internal const string CApplicationJs = "application/js";
		internal const string CApplicationJson = "application/json";
		internal const string CApplicationJavaScript = "application/javascript";
		internal const string CApplicationXJavaScript = "application/x-javascript";
		internal const string CTextJavaScript = "text/javascript";
		internal const string CUrlEncoded = "application/x-www-form-urlencoded";
		/// <summary>
		/// Error names that a server can return. They match the case labels in
		/// EElOAuth2ServerError.ServerErrorCode.
		/// </summary>
		internal const string CErrorAccessDenied = "access_denied";
		internal const string CErrorInvalidClient = "invalid_client";
		internal const string CErrorInvalidGrant = "invalid_grant";
		internal const string CErrorInvalidRequest = "invalid_request";
		internal const string CErrorInvalidScope = "invalid_scope";
		internal const string CErrorServerFailure = "server_error";
		internal const string CErrorTemporaryUnavailable = "temporarily_unavailable";
		internal const string CErrorUnauthorizedClient = "unauthorized_client";
		internal const string CErrorUnsupportedGrantType = "unsupported_grant_type";
		internal const string CErrorUnsupportedResponseType = "unsupported_response_type";
		internal const string CGrantTypeAuthorizationCode = "authorization_code";
		internal const string CGrantTypeClientCredentials = "client_credentials";
		internal const string CGrantTypePassword = "password";
		internal const string CGrantTypeRefreshToken = "refresh_token";
		internal const string CResponseTypeCode = "code";
		internal const string CResponseTypeToken = "token";

		/// <summary>
		/// Converts the text to its UTF-8 bytes, then packs those bytes into a string with
		/// StringOfBytes. UTF8Decode runs the same two steps in reverse order.
		/// </summary>
		internal static string UTF8Encode(string S)
		{
			string Result;
			byte[] R;

			R = SBStrUtils.__Global.StrToUTF8(S);
			Result = SBUtils.__Global.StringOfBytes(R);
			return Result;
		}

		internal static string UTF8Decode(string S)
		{
			string Result;
			byte[] R;
		
			R = SBUtils.__Global.BytesOfString(S);
			Result = SBStrUtils.__Global.UTF8ToStr(R);
			return Result;
		}

		/// <summary>
		/// Runs the full URL parser and keeps only the fragment. Every out variable starts as an
		/// empty string because C# requires arguments passed by ref to be assigned before the call.
		/// </summary>
		internal static string GetFragmentFromURL(string URL)
		{
			string Scheme;
			string Host;
			ushort Port;
			string Login;
			string Pass;
			string Path;
			string Query;
			string Fragment;

			Scheme = SBStrUtils.__Global.EmptyString;
			Host = SBStrUtils.__Global.EmptyString;
			Login = SBStrUtils.__Global.EmptyString;
			Pass = SBStrUtils.__Global.EmptyString;
			Path = SBStrUtils.__Global.EmptyString;
			Port = (ushort)0;
			Query = SBStrUtils.__Global.EmptyString;
			Fragment = SBStrUtils.__Global.EmptyString;
			// ParseURL takes Fragment before Query in its argument list, so the two must not be
			// swapped when this call is edited.
			SBStrUtils.__Global.ParseURL(URL, true, ref Scheme, ref Login, ref Pass, ref Host, ref Port, ref Path, ref Fragment, ref Query, "");
			return Fragment;
		}

		/// <summary>
		/// Same parse as GetFragmentFromURL, but returns the query part instead of the fragment.
		/// </summary>
		internal static string GetQueryFromURL(string URL)
		{
			string Scheme;
			string Host;
			ushort Port;
			string Login;
			string Pass;
			string Path;
			string Query;
			string Fragment;

			Scheme = SBStrUtils.__Global.EmptyString;
			Host = SBStrUtils.__Global.EmptyString;
			Login = SBStrUtils.__Global.EmptyString;
			Pass = SBStrUtils.__Global.EmptyString;
			Path = SBStrUtils.__Global.EmptyString;
			Port = (ushort)0;
			Query = SBStrUtils.__Global.EmptyString;
			Fragment = SBStrUtils.__Global.EmptyString;
			SBStrUtils.__Global.ParseURL(URL, true, ref Scheme, ref Login, ref Pass, ref Host, ref Port, ref Path, ref Fragment, ref Query, "");
			return Query;
		}

		/// <summary>
		/// Finds a parameter in a query string. The name is matched without regard to case, and the
		/// value is returned in its original case with no percent-decoding. The result is empty
		/// when the name is absent and also when it has an empty value. Example: for Query
		/// "state=ab&amp;Code=XyZ" and ParamName "code", "code=" is found at index 9 after '&amp;',
		/// P moves to 14, there is no later '&amp;', and the result is "XyZ".
		/// </summary>
		internal static string GetQueryParam(string Query, string ParamName)
		{
			string Result;
			string LowerQuery;
			string LowerParamName;
			int P;
			int I;
			char CH;

			Result = SBStrUtils.__Global.EmptyString;
			LowerQuery = SBStrUtils.__Global.StringToLowerInvariant(Query);
			// The '=' is appended so that a name which is only a prefix of a longer parameter name
			// does not match.
			LowerParamName = SBStrUtils.__Global.StringToLowerInvariant(ParamName) + "=";
			P = 0;
			for (;;)
			{
				P = SBStrUtils.__Global.StringIndexOf(LowerQuery, LowerParamName, P);
				if (P < 0)
				{
					return Result;
				}
				// A match counts only at the start of the string or right after '&' or '?'. This
				// keeps "code=" from matching inside "xcode=", and the '?' case lets a query
				// string with a leading '?' be passed in.
				if (P == 0)
				{
					break;
				}
				CH = Query[P - 1];
				if ((CH == '&') || (CH == '?'))
				{
					break;
				}
				// Skips past a rejected match so the next search starts one character later;
				// without this, the loop would find the same position forever.
				P++;
			}
			P += LowerParamName.Length;
			// The value runs up to the next '&', or to the end of the string when this is the last
			// parameter.
			I = SBStrUtils.__Global.StringIndexOf(LowerQuery, '&', P);
			if (I >= 0)
			{
				Result = SBStrUtils.__Global.StringSubstring(Query, P, I - P);
			}
			else
			{
				Result = SBStrUtils.__Global.StringSubstring(Query, P);
			}
			return Result;
		}

		/// <summary>
		/// Returns the text after the colon of the first line that starts with Name immediately
		/// followed by ':', with leading whitespace trimmed. It returns an empty string when no
		/// line matches, which looks the same as an empty header value. Example: "Content-Length:
		/// 42" with Name "Content-Length" gives L = 14, S[14] is ':', and the result is "42".
		/// </summary>
		internal static string GetHeaderByName(TElStringList Headers, string Name)
		{
			string Result;
			int I;
			int L;
			int SLen;
			string S;

			Result = "";
			for (I = 0; I <= Headers.Count - 1; I++)
			{
				S = Headers[I];
				L = (Name != null) ? Name.Length : 0;
				SLen = (S != null) ? S.Length : 0;
				// Requiring SLen > L keeps S[L] inside the string. The ':' check stops a shorter
				// name from matching a longer header, such as "Content" against "Content-Length".
				if ((SLen > L) && SBStrUtils.__Global.StringStartsWith(S, Name) && (S[L] == ':'))
				{
					Result = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(S, L + 1));
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Uses the same line match as GetHeaderByName. It overwrites only the first matching line,
		/// leaving any later duplicates in place, and appends a new line when none matches. Lines
		/// are always written with a colon and a single space.
		/// </summary>
		internal static void SetHeaderByName(TElStringList Headers, string Name, string Value)
		{
			int I;
			int L;
			int SLen;
			string S;

			for (I = 0; I <= Headers.Count - 1; I++)
			{
				S = Headers[I];
				L = (Name != null) ? Name.Length : 0;
				SLen = (S != null) ? S.Length : 0;
				if ((SLen > L) && SBStrUtils.__Global.StringStartsWith(S, Name) && (S[L] == ':'))
				{
					Headers[I] = Name + ": " + Value;
					return;
				}
			}
			Headers.Add(Name + ": " + Value);
		}

		/// <summary>
		/// Reads a parameter from a header value such as a content type. With an empty ParamName,
		/// it returns everything before the first ';', or the whole value if there is none.
		/// Otherwise it matches the name without regard to case and returns the value in its
		/// original case, up to the next ';' and untrimmed. Example: for "application/json;
		/// charset=UTF-8" and "charset", "charset=" is found at 18 after a space, P moves to 26,
		/// and the result is "UTF-8".
		/// </summary>
		internal static string GetHeaderParam(string Value, string ParamName)
		{
			string Result;
			int P;
			int I;
			string LSource;
			string LParamName;
			char CH;

			if (SBStrUtils.__Global.StringIsEmpty(ParamName))
			{
				P = SBStrUtils.__Global.StringIndexOf(Value, ';');
				if (P < 0)
				{
					Result = Value;
				}
				else
				{
					Result = SBStrUtils.__Global.StringSubstring(Value, 0, P);
				}
				return Result;
			}
			LSource = SBStrUtils.__Global.StringToLowerInvariant(Value);
			LParamName = SBStrUtils.__Global.StringToLowerInvariant(ParamName) + "=";
			Result = SBStrUtils.__Global.EmptyString;
			P = 0;
			for (;;)
			{
				P = SBStrUtils.__Global.StringIndexOf(LSource, LParamName, P);
				if (P < 0)
				{
					return Result;
				}
				// A match counts only at the start of the string or after a space or ';', so a
				// name such as "xcharset=" is not taken for "charset=".
				if (P == 0)
				{
					break;
				}
				CH = Value[P - 1];
				if ((CH == ' ') || (CH == ';'))
				{
					break;
				}
				P++;
			}
			P += LParamName.Length;
			I = SBStrUtils.__Global.StringIndexOf(LSource, ';', P);
			if (I >= 0)
			{
				Result = SBStrUtils.__Global.StringSubstring(Value, P, I - P);
			}
			else
			{
				Result = SBStrUtils.__Global.StringSubstring(Value, P);
			}
			return Result;
		}
	}

	/// <summary>
	/// OAuth 2 client error. It adds no state of its own, and every constructor passes its
	/// arguments unchanged to the base class.
	/// </summary>
	public class EElOAuth2Error : ESecureBlackboxError
	{

		public EElOAuth2Error(string AMessage) : base(AMessage)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Format overloads like this one fit the %s and %d templates in __Global. For example,
		/// SInvalidResponseFormat and SInvalidContentType each take one string.
		/// </summary>
		public EElOAuth2Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Shape that fits SInvalidHttpCode, which has two %d placeholders: the received code and
		/// the expected one.
		/// </summary>
		public EElOAuth2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElOAuth2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Error raised for the local redirect receiver. Like EElOAuth2Error, it adds no state and only
	/// forwards to the base class.
	/// </summary>
	public class EElOAuth2RedirectReceiverError : ESecureBlackboxError
	{

		public EElOAuth2RedirectReceiverError(string AMessage) : base(AMessage)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Shape that fits the single-%d receiver templates SRedirectReceiverCannotReceive,
		/// SRedirectReceiverCannotAccept, SRedirectReceiverCannotSend and STooLongHeaderLine.
		/// </summary>
		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Fits SRedirectReceiverCannotBind and SRedirectReceiverCannotListen only if the error
		/// number can be left out. Those templates take a host string and two ints, which matches
		/// the three-parameter overload.
		/// </summary>
		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Shape that fits SRedirectReceiverCannotBind and SRedirectReceiverCannotListen: a host
		/// string, then a port and an error number.
		/// </summary>
		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
