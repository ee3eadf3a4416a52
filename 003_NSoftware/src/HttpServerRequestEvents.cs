/// <summary>
/// The request events of an HTTP-based server component (Restserver) the HTTP server core base (sbx200cb) raises by
/// the request's method; the handler answers through the core's response members and sets handled.
/// </summary>
public partial interface sbx200b9
{
	void FireDeleteRequest(long connectionID, string URI, bool[] handled);
	void FireGetRequest(long connectionID, string URI, bool[] handled);
	void FireHeadRequest(long connectionID, string URI, bool[] handled);
	void FireOptionsRequest(long connectionID, string URI, bool[] handled);
	void FirePostRequest(long connectionID, string URI, bool[] handled);
	void FirePutRequest(long connectionID, string URI, bool[] handled);
	void FireTraceRequest(long connectionID, string URI, bool[] handled);
}
