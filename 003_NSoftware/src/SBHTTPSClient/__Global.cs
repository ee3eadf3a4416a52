namespace SBHTTPSClient {
public class __Global {

public const TSBHTTPClientConnStage csHandshake = TSBHTTPClientConnStage.csHandshake;
public const TSBHTTPClientConnStage csRequest = TSBHTTPClientConnStage.csRequest;
public const TSBHTTPClientConnStage csResponse = TSBHTTPClientConnStage.csResponse;

/// <summary>Standard HTTP-defined logic will be used.</summary>
public const TSBHTTPKeepAlivePolicy kapStandardDefined = TSBHTTPKeepAlivePolicy.kapStandardDefined;
/// <summary>Will send a "Keep-Alive" header and keep the connection alive every time.</summary>
public const TSBHTTPKeepAlivePolicy kapPreferKeepAlive = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
public const TSBHTTPKeepAlivePolicy kapRelyOnServer = TSBHTTPKeepAlivePolicy.kapRelyOnServer;
/// <summary>Will force a new connection to be opened for every request. Useful for some HTTP compatibility cases.</summary>
public const TSBHTTPKeepAlivePolicy kapKeepAlivesDisabled = TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled;

public const string SCannotSend = "Cannot perform \"send\" on socket.";
/// <summary>
/// The %d placeholder is printf-style, unlike the {0} in SInvalidProtocol, so the two kinds of
/// message need different formatting.
/// </summary>
public const string SSocketError = "Socket error occured. Code is %d.";
public const string SDNSError = "DNS error occured. Code is %d.";
public const string SInvalidDigestResponse = "Cannot get valid Digest response from server.";
public const string SInvalidNegotiateResponse = "Cannot get valid Negotiate response from server.";
public const string SInvalidDate = "Invalid date/time value";
/// <summary>
/// This matches the HTTP 101 Switching Protocols status returned when a WebSocket upgrade succeeds.
/// </summary>
public const int SB_WEBSOCKET_SUCCESS = 101;
internal const string SInvalidResponse = "Invalid server response. Maybe, you are connecting not to HTTP port?";
internal const string SCannotParseGZHeader = "Invalid GZIP header.";
internal const string SInvalidDateTime = "Invalid date/time parameter";
internal const string SInvalidProtocol = "Unsupported protocol name ({0}) specified in URL";
internal const string SUnknownTransferEncoding = "Unknown encoding in Transfer-Encoding header";
internal const string STransferDecodingError = "Error while decoding response Transfer-Encoding";
internal const string SMultipartResponseContentType = "multipart/";
// this variable contains value to send as HTTP User-Agent header
internal static string HTTPUserAgent;

/// <summary>Returns HTTP User-Agent string value that is currently used by all HTTP(S) client components.</summary>
public static string HTTPGetUserAgent(){
	string rv;
	// An empty or never-set HTTPUserAgent falls back to the product name, so requests always carry
	// a non-empty User-Agent unless the caller sets one.
	if (SBStrUtils.__Global.StringIsEmpty(HTTPUserAgent))
		rv = "SecureBlackbox";
	else    
		rv = HTTPUserAgent;
	return rv;
}

/// <summary>Changes default User-Agent string value that is used by all HTTP(S) client components.</summary>
public static void HTTPSetUserAgent(string Value){
	// The value is stored as given and shared process-wide; passing an empty string restores the
	// default on the next read.
	HTTPUserAgent = Value;
} // function HTTPSetUserAgent

/// <summary>Replaces all the spaces in the provided "path" with "%20" symbols.</summary>
internal static string SafePath(string Value){
	string rv;
	// Only spaces are encoded; other characters that are unsafe in a URL path are passed through
	// unchanged, so a path like "a b/c d" becomes "a%20b/c%20d".
	if (SBStrUtils.__Global.StringIndexOf(Value, ' ') >= 0)
		rv = SBStrUtils.__Global.StringReplace(Value, " ", "%20");
	else    
		rv = Value;
	return rv;
}

} // __Global

} // SBHTTPSClient
