/*
 * Drives an OAuth 2.0 client exchange as a state machine that builds requests and reads replies
 * but never sends anything itself. Start resets the token state and produces the first request for
 * the chosen grant type. Each reply is passed to Process, which parses it and either returns the
 * next request to send or marks the exchange complete. Refresh produces a token-refresh request,
 * and the next Process call parses its reply. State lives in the F-fields: for example, whether
 * FCode or FRefreshToken is empty decides which branch Process takes, so calls must follow Start,
 * Process… or Refresh, Process.
 */
using System;
using System.Text;
using SBBaseClasses;
using SBCryptoProv;
using SBStringList;
using SBTypes;

namespace SBOAuth2
{

	// ---------------------------------------------------------------------------
	// TElOAuth2Client class
	// ---------------------------------------------------------------------------
// ---------------------------------------------------------------------------
// TElOAuth2Client Class
// ---------------------------------------------------------------------------
[PopulateAsyncMethods(true)]
public class TElOAuth2Client: TSBDisposableBase
{

	protected internal string FAccessToken;
	
	protected internal string FAuthURL;
	
	protected internal string FCacheControl;
	
	protected internal string FClientID;
	
	protected internal string FClientSecret;
	
	/// <summary>
	/// Filled from the redirect reply; while it is non-empty, Process treats the next reply as the
	/// token-endpoint answer.
	/// </summary>
	protected internal string FCode;
	
	/// <summary>
	/// Made fresh by GetCodeChallenge in each Start with PKCE, and sent back as code_verifier in
	/// the token request.
	/// </summary>
	protected internal string FCodeVerifier;
	
	protected internal bool FComplete;
	
	/// <summary>
	/// Stays null while no custom parameters exist; every reader checks for null first.
	/// </summary>
	protected internal SBStringList.TElStringList FCustomParams;
	
	/// <summary>
	/// Set to one year from now (UTC) by Start, Refresh and the constructor, and replaced only when
	/// a reply carries a lifetime.
	/// </summary>
	protected internal DateTime FExpiresAt;
	
	protected internal int FExpiresIn;
	
	protected internal TSBOAuth2GrantType FGrantType;
	
	protected internal string FIdToken;
	
	protected internal string FPassword;
	
	protected internal TSBOAuth2PKCEMode FPKCEMode;
	
	protected internal string FRedirectURL;
	
	/// <summary>
	/// Whenever this is non-empty, Process takes its refresh branch, so setting it by hand
	/// redirects the next Process call.
	/// </summary>
	protected internal string FRefreshToken;
	
	protected internal string FScope;
	
	/// <summary>
	/// Sent with authorization requests and compared with the state in replies; RaiseUrlError
	/// overwrites it with the state from the reply.
	/// </summary>
	protected internal string FState;
	
	protected internal string FTokenType;
	
	protected internal string FTokenURL;
	
	protected internal bool FUseURLParams;
	
	protected internal string FUserName;

	/// <summary>
	/// Appends each custom pair after the built-in parameters, so a custom name equal to a built-in
	/// one adds a second pair rather than replacing it.
	/// </summary>
	protected internal void AppendCustomParams(StringBuilder SB)
	{
		TElOAuth2Client self = this;
		if (FCustomParams == null)
			return;
		int i = 0;
		int stop = FCustomParams.Count - 1;
		// The do-while runs only when the list has at least one entry, and it visits indices
		// 0..Count-1.
		if (i <= stop)
			do
			{
				string nm = FCustomParams.Name(i);
				string val = FCustomParams.Value(i);
				self.AppendParam(SB, nm, val);
				i++;
			}
			while (!(i == stop + 1));
	}
	
	protected internal void AppendParam(StringBuilder SB, string Name, string Value)
	{
		int SBLen = SB.Length;
		if (SBLen != 0 && SB[SBLen - 1] != '?')
			SB.Append('&');
		SB.Append(Name);
		SB.Append('=');
		SB.Append(SBEncoding.__Global.URLEncode(Value));
	}
	
	/// <summary>
	/// Builds a new verifier from 32 random bytes, Base64 then Base64Url encoded, and stores it in
	/// FCodeVerifier. Any mode other than pkceS256 returns the verifier itself; pkceS256 returns
	/// the Base64Url form of the verifier's hash. Each call replaces the verifier, so only the
	/// challenge from the latest Start matches what Process sends.
	/// </summary>
	protected internal string GetCodeChallenge()
	{
		byte[] RndBuf = null;
		SBUtils.__Global.ReleaseString(ref FCodeVerifier);
		SBUtils.__Global.SetLength(ref RndBuf, 32);
		SBRandom.__Global.SBRndGenerate(ref RndBuf, 32);
		string Base64 = SBEncoding.__Global.Base64EncodeArray(RndBuf, false);
		SBUtils.__Global.ReleaseArray(ref RndBuf);
		FCodeVerifier = SBEncoding.__Global.Base64ToBase64Url(Base64);
		SBUtils.__Global.ReleaseString(ref Base64);
		string result;
		if (FPKCEMode != TSBOAuth2PKCEMode.pkceS256)
			result = FCodeVerifier;
		else
		{
			// The hash is created with no crypto provider and freed in the finally block even if
			// hashing throws.
			SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(28932, (TElCustomCryptoProvider)null);
			try
			{
				RndBuf = SBUtils.__Global.BytesOfString(FCodeVerifier);
				Hash.Update(RndBuf);
				SBUtils.__Global.ReleaseArray(ref RndBuf);
				RndBuf = Hash.Finish();
				Base64 = SBEncoding.__Global.Base64EncodeArray(RndBuf, false);
				SBUtils.__Global.ReleaseArray(ref RndBuf);
				result = SBEncoding.__Global.Base64ToBase64Url(Base64);
				SBUtils.__Global.ReleaseString(ref Base64);
			}
			finally
			{
				object o = Hash;
				SBUtils.__Global.FreeAndNil(ref o);
				Hash = (SBHashFunction.TElHashFunction)o;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Requires a Content-Type header whose value, as reduced by GetHeaderParam, is one of five
	/// JSON or JavaScript media types, and requires the body root to be a JSON object. The caller
	/// owns the returned object and must free it.
	/// </summary>
	protected internal SBJSON.TElJsonObject ParseJsonResponse(TElStringList ResponseHeader, byte[] ResponseBody)
	{
		TElOAuth2Client self = this;
		string ct = __Global.GetHeaderByName(ResponseHeader, "Content-Type");
		if (SBStrUtils.__Global.StringIsEmpty(ct))
			throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "No content type specified in the response header");
		ct = __Global.GetHeaderParam(ct, SBStrUtils.__Global.EmptyString);
		if (!SBStrUtils.__Global.StringEquals(ct, "application/js", true) && !SBStrUtils.__Global.StringEquals(ct, "application/json", true) && !SBStrUtils.__Global.StringEquals(ct, "application/javascript", true) && !SBStrUtils.__Global.StringEquals(ct, "application/x-javascript", true) && !SBStrUtils.__Global.StringEquals(ct, "text/javascript", true))
			throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", ct);
		try
		{
			SBJSON.TElJsonEntity Root = SBJSON.TElJsonEntity.Read(ResponseBody);
			// A non-object root is freed before the throw; that throw is caught by the handler
			// below like any other parse failure.
			if (!(Root is SBJSON.TElJsonObject))
			{
				object o = Root;
				SBUtils.__Global.FreeAndNil(ref o);
				Root = (SBJSON.TElJsonEntity)o;
				throw new EElOAuth2Error(174082, "JSON root entity must be an object");
			}
			return Root as SBJSON.TElJsonObject;
		}
		catch (Exception E)
		{
			// If DefaultExceptionHandler returns true, the original exception propagates;
			// otherwise it is wrapped as a response-format error carrying its message.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
				throw;
			throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", E.Message);
		}
	}
	
	/// <summary>
	/// Parses a token-endpoint JSON reply into the token fields. access_token and token_type are
	/// required strings; expires_in, refresh_token, scope and id_token are optional and overwrite a
	/// field only when present. The parsed object is freed in the finally block on every path.
	/// </summary>
	protected internal void ProcessJsonResponse(TElStringList ResponseHeader, byte[] ResponseBody)
	{
		TElOAuth2Client self = this;
		int i;
		SBJSON.TElJsonObject JO = self.ParseJsonResponse(ResponseHeader, ResponseBody);
		try
		{
			SBJSON.TElJsonEntity Entity;
			// The state is only checked when one was sent and the reply carries it. It must then
			// be a string and match exactly.
			if (!SBStrUtils.__Global.StringIsEmpty(FState) && JO.IndexOf("state") >= 0)
			{
				i = JO.IndexOf("state");
				if (i < 0)
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid state parameter value");
				Entity = JO.ValueAtIndex(i);
				if (!(Entity is SBJSON.TElJsonValue) || !(Entity as SBJSON.TElJsonValue).IsString)
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid state parameter value");
				if (!SBStrUtils.__Global.StringEquals((Entity as SBJSON.TElJsonValue).AsString, FState))
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid state parameter value");
			}
			// Checked after state, so a reply whose state does not match fails on state before any
			// server error is reported.
			if (JO.IndexOf("error") >= 0)
				self.RaiseJsonError(JO);
			i = JO.IndexOf("access_token");
			if (i < 0)
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "No access token returned by authorization server");
			Entity = JO.ValueAtIndex(i);
			if (!(Entity is SBJSON.TElJsonValue) || !(Entity as SBJSON.TElJsonValue).IsString)
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid access token value type");
			FAccessToken = (Entity as SBJSON.TElJsonValue).AsString;
			i = JO.IndexOf("token_type");
			if (i < 0)
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "No token type returned by authorization server");
			Entity = JO.ValueAtIndex(i);
			if (!(Entity is SBJSON.TElJsonValue) || !(Entity as SBJSON.TElJsonValue).IsString)
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid token type value type");
			FTokenType = (Entity as SBJSON.TElJsonValue).AsString;
			i = JO.IndexOf("expires_in");
			if (i >= 0)
			{
				Entity = JO.ValueAtIndex(i);
				if (!(Entity is SBJSON.TElJsonValue))
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid expires value type");
				try
				{
					// The number is converted with Convert.ToInt32, so a value outside the Int32
					// range fails conversion and is reported as an invalid expires type.
					FExpiresIn = Convert.ToInt32((Entity as SBJSON.TElJsonValue).AsNumber);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
						throw;
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid expires value type");
				}
				// E.g. expires_in 3600 gives an expiry one hour after the current UTC time.
				FExpiresAt = SBUtils.__Global.DateTimeAddSeconds(SBUtils.__Global.DateTimeUtcNow(), FExpiresIn);
			}
			i = JO.IndexOf("refresh_token");
			if (i >= 0)
			{
				Entity = JO.ValueAtIndex(i);
				if (!(Entity is SBJSON.TElJsonValue) || !(Entity as SBJSON.TElJsonValue).IsString)
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid refresh token value type");
				FRefreshToken = (Entity as SBJSON.TElJsonValue).AsString;
			}
			i = JO.IndexOf("scope");
			if (i >= 0)
			{
				Entity = JO.ValueAtIndex(i);
				if (!(Entity is SBJSON.TElJsonValue) || !(Entity as SBJSON.TElJsonValue).IsString)
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid scope value type");
				FScope = (Entity as SBJSON.TElJsonValue).AsString;
			}
			Entity = JO.GetValueIfExists("id_token");
			if (Entity != null)
				FIdToken = (Entity as SBJSON.TElJsonValue).AsString;
		}
		finally
		{
			object o = JO;
			SBUtils.__Global.FreeAndNil(ref o);
			JO = (SBJSON.TElJsonObject)o;
		}
	}
	
	/// <summary>
	/// Reads the authorization redirect. The first header line is one of three things: an HTTP
	/// status line, whose code must be 302 and whose Location header is then used; a "GET" request
	/// line, whose target is taken; or otherwise the URL itself.
	/// </summary>
	protected internal void ProcessUrlResponse(TElStringList ResponseHeader)
	{
		TElOAuth2Client self = this;
		if (ResponseHeader == null || ResponseHeader.Count == 0)
			throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "No Location field in the response");
		string Location = ResponseHeader[0];
		string resUrl;
		int p;
		int i;
		if (SBStrUtils.__Global.StringStartsWith(Location, "HTTP/1.", true))
		{
			p = SBStrUtils.__Global.StringIndexOf(Location, ' ');
			if (p >= 0)
			{
				i = SBStrUtils.__Global.StringIndexOf(Location, ' ', p + 1);
				if (i >= 0)
				{
					// E.g. "HTTP/1.1 302 Found": p=8 and i=12, so the substring is "302". Without
					// a second space the code is not checked at all.
					Location = SBStrUtils.__Global.StringSubstring(Location, p + 1, i - p - 1);
					int code = SBStrUtils.__Global.StrToIntDef(Location, 0);
					if (code != 302)
						throw new EElOAuth2Error(174081, code, "Invalid HTTP response code received (%d) while %d expected", code, 302);
				}
			}
			Location = __Global.GetHeaderByName(ResponseHeader, "Location");
			if (SBStrUtils.__Global.StringIsEmpty(Location))
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "No Location field in the response");
		}
		else if (SBStrUtils.__Global.StringStartsWith(Location, "GET ", true))
		{
			i = SBStrUtils.__Global.StringLastIndexOf(Location, ' ');
			// E.g. "GET /cb?code=x HTTP/1.1" becomes "/cb?code=x", the text between "GET " and the
			// last space, trimmed.
			Location = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(Location, 4, i - 4 - 0));
		}
		// The authorization-code grant reads the query part; every other grant reads the fragment.
		if (FGrantType == TSBOAuth2GrantType.oauthAuthorizationCode)
			resUrl = __Global.GetQueryFromURL(Location);
		else
			resUrl = __Global.GetFragmentFromURL(Location);
		if (SBStrUtils.__Global.StringIsEmpty(resUrl))
			throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "No authorization result data");
		// Drops the leading separator character so that parameter lookup starts at the first name.
		resUrl = SBStrUtils.__Global.StringRemove(resUrl, 0, 1);
		if (!SBStrUtils.__Global.StringIsEmpty(FState))
		{
			Location = __Global.GetQueryParam(resUrl, "state");
			// Unlike the JSON path, a state that was sent must be present in the reply and equal
			// to FState.
			if (SBStrUtils.__Global.StringIsEmpty(Location) || !SBStrUtils.__Global.StringEquals(Location, FState))
				throw new EElOAuth2Error(174083, "Invalid state parameter value");
		}
		if (!SBStrUtils.__Global.StringIsEmpty(__Global.GetQueryParam(resUrl, "error")))
			self.RaiseUrlError(resUrl);
		// Code, access token and token type are always overwritten, possibly with empty strings;
		// refresh token and scope below keep their old values when the reply omits them.
		FCode = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(resUrl, "code"), false);
		FAccessToken = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(resUrl, "access_token"), false);
		FTokenType = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(resUrl, "token_type"), false);
		// A missing or non-numeric expires_in becomes 0, and then ExpiresAt is left unchanged.
		FExpiresIn = SBStrUtils.__Global.StrToIntDef(__Global.GetQueryParam(resUrl, "expires_in"), 0);
		if (FExpiresIn > 0)
			FExpiresAt = SBUtils.__Global.DateTimeAddSeconds(SBUtils.__Global.DateTimeUtcNow(), FExpiresIn);
		Location = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(resUrl, "refresh_token"), false);
		if (!SBStrUtils.__Global.StringIsEmpty(Location))
			FRefreshToken = Location;
		Location = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(resUrl, "scope"), false);
		if (!SBStrUtils.__Global.StringIsEmpty(Location))
			FScope = Location;
	}
	
	/// <summary>
	/// Always throws. A missing or non-string "error" entry becomes a format error; otherwise a
	/// server error is raised with the description and URI, each empty when absent, plus the
	/// client's own FState.
	/// </summary>
	protected internal void RaiseJsonError(SBJSON.TElJsonObject Error)
	{
		string Err = SBStrUtils.__Global.EmptyString;
		string ErrDesc = SBStrUtils.__Global.EmptyString;
		string ErrURI = SBStrUtils.__Global.EmptyString;
		SBJSON.TElJsonEntity ValueEntity;
		int i = Error.IndexOf("error");
		if (i < 0)
			throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "No error specifier received");
		ValueEntity = Error.ValueAtIndex(i);
		if (!(ValueEntity is SBJSON.TElJsonValue) || !(ValueEntity as SBJSON.TElJsonValue).IsString)
			throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid error specified value type");
		Err = (ValueEntity as SBJSON.TElJsonValue).AsString;
		i = Error.IndexOf("error_description");
		if (i >= 0)
		{
			ValueEntity = Error.ValueAtIndex(i);
			if (!(ValueEntity is SBJSON.TElJsonValue) || !(ValueEntity as SBJSON.TElJsonValue).IsString)
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid error description value type");
			ErrDesc = (ValueEntity as SBJSON.TElJsonValue).AsString;
		}
		i = Error.IndexOf("error_uri");
		if (i >= 0)
		{
			ValueEntity = Error.ValueAtIndex(i);
			if (!(ValueEntity is SBJSON.TElJsonValue) || !(ValueEntity as SBJSON.TElJsonValue).IsString)
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: %s", "Invalid error URI value type");
			ErrURI = (ValueEntity as SBJSON.TElJsonValue).AsString;
		}
		throw new EElOAuth2ServerError(Err, ErrDesc, ErrURI, FState);
	}
	
	/// <summary>
	/// Always throws a server error built from the URL-decoded parameters. It stores the reply's
	/// state in FState first, so the State property afterwards shows what the server sent.
	/// </summary>
	protected internal void RaiseUrlError(string Params)
	{
		TElOAuth2Client self = this;
		string Err = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(Params, "error"), false);
		string ErrDesc = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(Params, "error_description"), false);
		string ErrURI = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(Params, "error_uri"), false);
		FState = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(Params, "state"), false);
		throw new EElOAuth2ServerError(Err, ErrDesc, ErrURI, self.State);
	}
	
	/// <summary>
	/// Returns true once the exchange is complete. It returns false when the out parameters and
	/// RequestHeader describe another request the caller must send and whose reply must come back
	/// here. The outputs default to method 0, an empty URL and an empty body.
	/// </summary>
	public bool Process(TElStringList ResponseHeader, byte[] ResponseBody, out int Method, out string URL, TElStringList RequestHeader, out byte[] RequestBody)
	{
		TElOAuth2Client self = this;
		string FormData;
		StringBuilder FormDataBuilder;
		bool result = false;
		FormDataBuilder = new StringBuilder();
		Method = 0;
		FormData = SBStrUtils.__Global.EmptyString;
		URL = SBStrUtils.__Global.EmptyString;
		RequestBody = null;
		SBUtils.__Global.SetLength(ref RequestBody, 0);
		if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
		{
			// Cleared before parsing, so the reply's refresh_token (if any) becomes the new one;
			// if parsing throws, it stays empty and Refresh will then refuse.
			FRefreshToken = SBStrUtils.__Global.EmptyString;
			self.ProcessJsonResponse(ResponseHeader, ResponseBody);
			FComplete = true;
			result = true;
			return result;
		}
		switch (FGrantType)
		{
			case TSBOAuth2GrantType.oauthAuthorizationCode:
				if (SBStrUtils.__Global.StringIsEmpty(FCode))
				{
					// The first step of the authorization-code grant: take the code from the
					// redirect, then build the token request. The return value false tells the
					// caller to send it.
					self.ProcessUrlResponse(ResponseHeader);
					Method = 2;
					URL = FTokenURL;
					__Global.SetHeaderByName(RequestHeader, "Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
					if (!SBStrUtils.__Global.StringIsEmpty(FCacheControl))
						__Global.SetHeaderByName(RequestHeader, "Cache-Control", FCacheControl);
					self.AppendParam(FormDataBuilder, "grant_type", "authorization_code");
					self.AppendParam(FormDataBuilder, "code", FCode);
					// redirect_uri is always sent here, even when empty, whereas Start includes it
					// only when set.
					self.AppendParam(FormDataBuilder, "redirect_uri", FRedirectURL);
					if (!SBStrUtils.__Global.StringIsEmpty(FClientID))
					{
						self.AppendParam(FormDataBuilder, "client_id", FClientID);
						if (!SBStrUtils.__Global.StringIsEmpty(FClientSecret))
							self.AppendParam(FormDataBuilder, "client_secret", FClientSecret);
					}
					if (!SBStrUtils.__Global.StringIsEmpty(FState))
						self.AppendParam(FormDataBuilder, "state", FState);
					if (!SBStrUtils.__Global.StringIsEmpty(FCodeVerifier))
						self.AppendParam(FormDataBuilder, "code_verifier", FCodeVerifier);
					self.AppendCustomParams(FormDataBuilder);
					FormData = FormDataBuilder.ToString();
					object o = FormDataBuilder;
					SBUtils.__Global.FreeAndNil(ref o);
					FormDataBuilder = (StringBuilder)o;
					RequestBody = SBUtils.__Global.BytesOfString(FormData);
					SBUtils.__Global.ReleaseString(ref FormData);
					// Content-Length is the byte count of the encoded body, 0 when the body is
					// null.
					__Global.SetHeaderByName(RequestHeader, "Content-Length", SBStrUtils.__Global.IntToStr((RequestBody == null) ? 0 : (RequestBody.GetUpperBound(0) + 1)));
					result = false;
				}
				else
				{
					// The code is cleared before parsing; if parsing throws, the next Process call
					// goes back to reading a redirect.
					FCode = SBStrUtils.__Global.EmptyString;
					self.ProcessJsonResponse(ResponseHeader, ResponseBody);
					FComplete = true;
					result = true;
				}
				break;
			case TSBOAuth2GrantType.oauthImplicit:
				self.ProcessUrlResponse(ResponseHeader);
				FComplete = true;
				result = true;
				break;
			case TSBOAuth2GrantType.oauthResourceOwnerPassword:
				self.ProcessJsonResponse(ResponseHeader, ResponseBody);
				FComplete = true;
				result = true;
				break;
			case TSBOAuth2GrantType.oauthClientCredentials:
				self.ProcessJsonResponse(ResponseHeader, ResponseBody);
				FComplete = true;
				result = true;
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Wraps the out-parameter form in a request object. When the exchange completes, or an
	/// exception escapes, the object is released through FreeAndNil, and the reference that call
	/// leaves behind is returned or dropped.
	/// </summary>
	public TElOAuth2Request Process(TElStringList ResponseHeader, byte[] ResponseBody)
	{
		TElOAuth2Client self = this;
		TElOAuth2Request result = new TElOAuth2Request();
		try
		{
			if (self.Process(ResponseHeader, ResponseBody, out result.FMethod, out result.FURL, result.FHeader, out result.FBody))
			{
				object o = result;
				SBUtils.__Global.FreeAndNil(ref o);
				result = (TElOAuth2Request)o;
			}
		}
		catch (Exception)
		{
			object o = result;
			SBUtils.__Global.FreeAndNil(ref o);
			result = (TElOAuth2Request)o;
			throw;
		}
		return result;
	}
	
	/// <summary>
	/// Builds a refresh_token grant request and clears the current token fields, but keeps
	/// FRefreshToken so the next Process call takes its refresh branch. Client ID and secret always
	/// go in the form body here, regardless of UseURLParams. Throws when no refresh token is held.
	/// </summary>
	public void Refresh(out int Method, out string URL, TElStringList RequestHeader, out byte[] RequestBody)
	{
		TElOAuth2Client self = this;
		if (SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
			throw new EElOAuth2Error(174085, "No refresh token returned by authorization server");
		FAccessToken = SBStrUtils.__Global.EmptyString;
		FComplete = false;
		FExpiresIn = 0;
		FExpiresAt = SBUtils.__Global.DateTimeAddYears(SBUtils.__Global.DateTimeUtcNow(), 1);
		FTokenType = SBStrUtils.__Global.EmptyString;
		Method = 2;
		URL = FTokenURL;
		string FormData = SBStrUtils.__Global.EmptyString;
		StringBuilder FormDataBuilder = new StringBuilder();
		__Global.SetHeaderByName(RequestHeader, "Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
		if (!SBStrUtils.__Global.StringIsEmpty(FCacheControl))
			__Global.SetHeaderByName(RequestHeader, "Cache-Control", FCacheControl);
		self.AppendParam(FormDataBuilder, "grant_type", "refresh_token");
		self.AppendParam(FormDataBuilder, "refresh_token", FRefreshToken);
		if (!SBStrUtils.__Global.StringIsEmpty(FClientID))
		{
			self.AppendParam(FormDataBuilder, "client_id", FClientID);
			if (!SBStrUtils.__Global.StringIsEmpty(FClientSecret))
				self.AppendParam(FormDataBuilder, "client_secret", FClientSecret);
		}
		self.AppendCustomParams(FormDataBuilder);
		FormData = FormDataBuilder.ToString();
		object o = FormDataBuilder;
		SBUtils.__Global.FreeAndNil(ref o);
		FormDataBuilder = (StringBuilder)o;
		RequestBody = SBUtils.__Global.BytesOfString(FormData);
		SBUtils.__Global.ReleaseString(ref FormData);
		__Global.SetHeaderByName(RequestHeader, "Content-Length", SBStrUtils.__Global.IntToStr((RequestBody == null) ? 0 : (RequestBody.GetUpperBound(0) + 1)));
	}
	
	/// <summary>
	/// Same wrapper pattern as the Process overload: the request object is released before any
	/// exception is rethrown.
	/// </summary>
	public TElOAuth2Request Refresh()
	{
		TElOAuth2Client self = this;
		TElOAuth2Request result = new TElOAuth2Request();
		try
		{
			self.Refresh(out result.FMethod, out result.FURL, result.FHeader, out result.FBody);
		}
		catch (Exception)
		{
			object o = result;
			SBUtils.__Global.FreeAndNil(ref o);
			result = (TElOAuth2Request)o;
			throw;
		}
		return result;
	}
	
	/// <summary>
	/// Resets all token results and builds the first request for the grant type; FState, FScope and
	/// the credentials are kept. The two browser-based grants return only a URL built on FAuthURL,
	/// with an empty body and untouched headers. The password and client-credentials grants return
	/// a form POST to FTokenURL.
	/// </summary>
	public void Start(out int Method, out string URL, TElStringList RequestHeader, out byte[] RequestBody)
	{
		TElOAuth2Client self = this;
		string FormData;
		StringBuilder FormBuilder = new StringBuilder();
		FAccessToken = SBStrUtils.__Global.EmptyString;
		FCode = SBStrUtils.__Global.EmptyString;
		FCodeVerifier = SBStrUtils.__Global.EmptyString;
		FComplete = false;
		FExpiresAt = SBUtils.__Global.DateTimeAddYears(SBUtils.__Global.DateTimeUtcNow(), 1);
		FExpiresIn = 0;
		FIdToken = SBStrUtils.__Global.EmptyString;
		FRefreshToken = SBStrUtils.__Global.EmptyString;
		FTokenType = SBStrUtils.__Global.EmptyString;
		Method = 0;
		URL = SBStrUtils.__Global.EmptyString;
		FormData = SBStrUtils.__Global.EmptyString;
		RequestBody = null;
		SBUtils.__Global.SetLength(ref RequestBody, 0);
		switch (FGrantType)
		{
			case TSBOAuth2GrantType.oauthAuthorizationCode:
				Method = 1;
				FormBuilder.Append(FAuthURL);
				FormBuilder.Append('?');
				self.AppendParam(FormBuilder, "response_type", "code");
				// client_id is always added here, even when empty.
				self.AppendParam(FormBuilder, "client_id", FClientID);
				if (!SBStrUtils.__Global.StringIsEmpty(FRedirectURL))
					self.AppendParam(FormBuilder, "redirect_uri", FRedirectURL);
				if (!SBStrUtils.__Global.StringIsEmpty(FScope))
					self.AppendParam(FormBuilder, "scope", FScope);
				if (!SBStrUtils.__Global.StringIsEmpty(FState))
					self.AppendParam(FormBuilder, "state", FState);
				// PKCE applies only to this grant; plain mode sends the verifier itself as the
				// challenge, with no method parameter.
				if (FPKCEMode != TSBOAuth2PKCEMode.pkceNone)
				{
					FormData = self.GetCodeChallenge();
					self.AppendParam(FormBuilder, "code_challenge", FormData);
					SBUtils.__Global.ReleaseString(ref FormData);
					if (FPKCEMode == TSBOAuth2PKCEMode.pkceS256)
						self.AppendParam(FormBuilder, "code_challenge_method", "S256");
				}
				self.AppendCustomParams(FormBuilder);
				URL = FormBuilder.ToString();
				break;
			case TSBOAuth2GrantType.oauthImplicit:
				Method = 1;
				FormBuilder.Append(FAuthURL);
				FormBuilder.Append('?');
				self.AppendParam(FormBuilder, "response_type", "token");
				self.AppendParam(FormBuilder, "client_id", FClientID);
				if (!SBStrUtils.__Global.StringIsEmpty(FRedirectURL))
					self.AppendParam(FormBuilder, "redirect_uri", FRedirectURL);
				if (!SBStrUtils.__Global.StringIsEmpty(FScope))
					self.AppendParam(FormBuilder, "scope", FScope);
				if (!SBStrUtils.__Global.StringIsEmpty(FState))
					self.AppendParam(FormBuilder, "state", FState);
				self.AppendCustomParams(FormBuilder);
				URL = FormBuilder.ToString();
				break;
			case TSBOAuth2GrantType.oauthResourceOwnerPassword:
				Method = 2;
				URL = FTokenURL;
				__Global.SetHeaderByName(RequestHeader, "Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
				if (!SBStrUtils.__Global.StringIsEmpty(FCacheControl))
					__Global.SetHeaderByName(RequestHeader, "Cache-Control", FCacheControl);
				// Without UseURLParams, the credentials go in a Basic Authorization header as
				// Base64 of "id:secret"; an empty secret still gives "id:". With UseURLParams they
				// go in the form body instead. Nothing is sent when ClientID is empty.
				if (!FUseURLParams && !SBStrUtils.__Global.StringIsEmpty(FClientID))
				{
					FormData = SBEncoding.__Global.Base64EncodeString(FClientID + ":" + FClientSecret, false);
					__Global.SetHeaderByName(RequestHeader, "Authorization", "Basic " + FormData);
					SBUtils.__Global.ReleaseString(ref FormData);
				}
				self.AppendParam(FormBuilder, "grant_type", "password");
				// Username and password are UTF-8 encoded first and then URL-encoded by
				// AppendParam.
				self.AppendParam(FormBuilder, "username", __Global.UTF8Encode(FUserName));
				self.AppendParam(FormBuilder, "password", __Global.UTF8Encode(FPassword));
				if (FUseURLParams && !SBStrUtils.__Global.StringIsEmpty(FClientID))
				{
					self.AppendParam(FormBuilder, "client_id", FClientID);
					if (!SBStrUtils.__Global.StringIsEmpty(FClientSecret))
						self.AppendParam(FormBuilder, "client_secret", FClientSecret);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(FScope))
					self.AppendParam(FormBuilder, "scope", FScope);
				self.AppendCustomParams(FormBuilder);
				FormData = FormBuilder.ToString();
				object o = FormBuilder;
				SBUtils.__Global.FreeAndNil(ref o);
				FormBuilder = (StringBuilder)o;
				RequestBody = SBUtils.__Global.BytesOfString(FormData);
				SBUtils.__Global.ReleaseString(ref FormData);
				__Global.SetHeaderByName(RequestHeader, "Content-Length", SBStrUtils.__Global.IntToStr((RequestBody == null) ? 0 : (RequestBody.GetUpperBound(0) + 1)));
				break;
			case TSBOAuth2GrantType.oauthClientCredentials:
				Method = 2;
				URL = FTokenURL;
				__Global.SetHeaderByName(RequestHeader, "Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
				if (!SBStrUtils.__Global.StringIsEmpty(FCacheControl))
					__Global.SetHeaderByName(RequestHeader, "Cache-Control", FCacheControl);
				// Same credential placement rule as the password grant: a Basic header unless
				// UseURLParams is set.
				if (!FUseURLParams && !SBStrUtils.__Global.StringIsEmpty(FClientID))
				{
					FormData = SBEncoding.__Global.Base64EncodeString(FClientID + ":" + FClientSecret, false);
					__Global.SetHeaderByName(RequestHeader, "Authorization", "Basic " + FormData);
					SBUtils.__Global.ReleaseString(ref FormData);
				}
				self.AppendParam(FormBuilder, "grant_type", "client_credentials");
				if (FUseURLParams && !SBStrUtils.__Global.StringIsEmpty(FClientID))
				{
					self.AppendParam(FormBuilder, "client_id", FClientID);
					if (!SBStrUtils.__Global.StringIsEmpty(FClientSecret))
						self.AppendParam(FormBuilder, "client_secret", FClientSecret);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(FScope))
					self.AppendParam(FormBuilder, "scope", FScope);
				self.AppendCustomParams(FormBuilder);
				FormData = FormBuilder.ToString();
				object o_ = FormBuilder;
				SBUtils.__Global.FreeAndNil(ref o_);
				FormBuilder = (StringBuilder)o_;
				RequestBody = SBUtils.__Global.BytesOfString(FormData);
				SBUtils.__Global.ReleaseString(ref FormData);
				__Global.SetHeaderByName(RequestHeader, "Content-Length", SBStrUtils.__Global.IntToStr((RequestBody == null) ? 0 : (RequestBody.GetUpperBound(0) + 1)));
				break;
		}
	}
	
	public TElOAuth2Request Start()
	{
		TElOAuth2Client self = this;
		TElOAuth2Request result = new TElOAuth2Request();
		try
		{
			self.Start(out result.FMethod, out result.FURL, result.FHeader, out result.FBody);
		}
		catch (Exception)
		{
			object o = result;
			SBUtils.__Global.FreeAndNil(ref o);
			result = (TElOAuth2Request)o;
			throw;
		}
		return result;
	}

	/// <summary>
	/// Returns an empty string when no custom list exists; otherwise the list's value for Name.
	/// </summary>
	public string GetCustomParam(string Name)
	{
		string result;
		if (FCustomParams == null)
			result = SBStrUtils.__Global.EmptyString;
		else
			result = FCustomParams.Value(Name);
		return result;
	}
	
	/// <summary>
	/// Rejects an empty name. When no list exists and Value is empty, nothing is created. If the
	/// list is empty after the set, it is freed so FCustomParams goes back to null.
	/// </summary>
	public void SetCustomParam(string Name, string Value)
	{
		if (SBStrUtils.__Global.StringIsEmpty(Name))
			throw new EElOAuth2Error(174086, "Name of custom parameter must not be empty");
		if (FCustomParams == null)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Value))
				return;
			FCustomParams = new TElStringList();
		}
		FCustomParams.SetValue(Name, Value);
		if (FCustomParams.Count == 0)
		{
			object o = FCustomParams;
			SBUtils.__Global.FreeAndNil(ref o);
			FCustomParams = (TElStringList)o;
		}
	}
	
	/// <summary>
	/// The defaults are the resource-owner password grant, no PKCE, no custom parameters, and an
	/// expiry one year from now in UTC.
	/// </summary>
	public TElOAuth2Client()
	{
		FAccessToken = SBStrUtils.__Global.EmptyString;
		FAuthURL = SBStrUtils.__Global.EmptyString;
		FClientID = SBStrUtils.__Global.EmptyString;
		FClientSecret = SBStrUtils.__Global.EmptyString;
		FCode = SBStrUtils.__Global.EmptyString;
		FCodeVerifier = SBStrUtils.__Global.EmptyString;
		FComplete = false;
		FCustomParams = null;
		FExpiresAt = SBUtils.__Global.DateTimeAddYears(SBUtils.__Global.DateTimeUtcNow(), 1);
		FExpiresIn = 0;
		FGrantType = TSBOAuth2GrantType.oauthResourceOwnerPassword;
		FIdToken = SBStrUtils.__Global.EmptyString;
		FPassword = SBStrUtils.__Global.EmptyString;
		FPKCEMode = TSBOAuth2PKCEMode.pkceNone;
		FRedirectURL = SBStrUtils.__Global.EmptyString;
		FRefreshToken = SBStrUtils.__Global.EmptyString;
		FScope = SBStrUtils.__Global.EmptyString;
		FState = SBStrUtils.__Global.EmptyString;
		FTokenType = SBStrUtils.__Global.EmptyString;
		FTokenURL = SBStrUtils.__Global.EmptyString;
		FUseURLParams = false;
		FUserName = SBStrUtils.__Global.EmptyString;
	}
	
	/// <summary>
	/// Frees the owned custom parameter list before the base class teardown.
	/// </summary>
	public override void Destroy()
	{
		object o = FCustomParams;
		SBUtils.__Global.FreeAndNil(ref o);
		FCustomParams = (TElStringList)o;
		base.Destroy();
	}
	
	/// <summary>
	/// A null argument clears all custom parameters; otherwise their contents are copied into this
	/// client's own list, replacing the previous entries.
	/// </summary>
	public void ApplyCustomParams(TElStringList Params)
	{
		TElOAuth2Client self = this;
		if (Params == null)
			self.ClearCustomParams();
		else
		{
			if (FCustomParams == null)
				FCustomParams = new TElStringList();
			FCustomParams.Assign(Params);
		}
	}
	
	public void ClearCustomParams()
	{
		object o = FCustomParams;
		SBUtils.__Global.FreeAndNil(ref o);
		FCustomParams = (TElStringList)o;
	}

	/// <summary>
	/// Set only by reply parsing in Process; Start and Refresh clear it.
	/// </summary>
	public string AccessToken
	{
		get
		{
			return FAccessToken;
		}
	}
	
	public string AuthURL
	{
		get
		{
			return FAuthURL;
		}
		set
		{
			FAuthURL = value;
		}
	}
	
	public string CacheControl
	{
		get
		{
			return FCacheControl;
		}
		set
		{
			FCacheControl = value;
		}
	}
	
	public string ClientID
	{
		get
		{
			return FClientID;
		}
		set
		{
			FClientID = value;
		}
	}
	
	public string ClientSecret
	{
		get
		{
			return FClientSecret;
		}
		set
		{
			FClientSecret = value;
		}
	}
	
	/// <summary>
	/// Set true by Process when the final reply has been parsed; Start and Refresh reset it.
	/// </summary>
	public bool Complete
	{
		get
		{
			return FComplete;
		}
	}
	
	public DateTime ExpiresAt
	{
		get
		{
			return FExpiresAt;
		}
	}
	
	public int ExpiresIn
	{
		get
		{
			return FExpiresIn;
		}
	}
	
	/// <summary>
	/// Selects the branches taken in Start and Process, and whether redirect data is read from the
	/// query or the fragment.
	/// </summary>
	public TSBOAuth2GrantType GrantType
	{
		get
		{
			return FGrantType;
		}
		set
		{
			FGrantType = value;
		}
	}
	
	public string IDToken
	{
		get
		{
			return FIdToken;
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
	
	/// <summary>
	/// Used only by the authorization-code grant in Start.
	/// </summary>
	public TSBOAuth2PKCEMode PKCEMode
	{
		get
		{
			return FPKCEMode;
		}
		set
		{
			FPKCEMode = value;
		}
	}
	
	public string RedirectURL
	{
		get
		{
			return FRedirectURL;
		}
		set
		{
			FRedirectURL = value;
		}
	}
	
	/// <summary>
	/// Setting a non-empty value enables Refresh and makes the next Process call expect a token
	/// reply.
	/// </summary>
	public string RefreshToken
	{
		get
		{
			return FRefreshToken;
		}
		set
		{
			FRefreshToken = value;
		}
	}
	
	public string Scope
	{
		get
		{
			return FScope;
		}
		set
		{
			FScope = value;
		}
	}
	
	public string State
	{
		get
		{
			return FState;
		}
		set
		{
			FState = value;
		}
	}
	
	public string TokenType
	{
		get
		{
			return FTokenType;
		}
	}
	
	public string TokenURL
	{
		get
		{
			return FTokenURL;
		}
		set
		{
			FTokenURL = value;
		}
	}
	
	/// <summary>
	/// Affects only the password and client-credentials grants in Start, by moving the client
	/// credentials from the Basic header into the form body.
	/// </summary>
	public bool UseURLParams
	{
		get
		{
			return FUseURLParams;
		}
		set
		{
			FUseURLParams = value;
		}
	}
	
	public string UserName
	{
		get
		{
			return FUserName;
		}
		set
		{
			FUserName = value;
		}
	}
}
}
