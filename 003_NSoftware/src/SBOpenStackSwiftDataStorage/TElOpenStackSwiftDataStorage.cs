/*
 * Stores and retrieves objects in an OpenStack Swift object store behind the TElCustomDataStorage
 * interface, using Keystone v3 for authentication. InternalAutorize posts a JSON credential or
 * token request to the Keystone tokens endpoint and keeps the returned subject token, which later
 * calls send in an X-Auth-Token header. Container and object calls build account, container and
 * object URLs from a service entry and an account, then send their requests through one shared
 * TElHTTPSClient. Each request helper first calls CheckTransport, which points the client's output
 * at a private MemoryStream; ParseResponse turns that buffer into JSON or into a synthetic error
 * object. Object reads and writes go through the base-class DS* overrides, wrapped in proxy
 * streams that report progress. Secure metadata is kept in an X-Object-Meta header named by
 * SecMetadataID.
 */
using System;
using System.IO;
using SBDataStorage;
using SBDataStorageUtils;
using SBDumper;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBJSON;
using SBStringList;
using SBStrUtils;
using SBUtils;
using TBytesUtils = SBUtils.__Global;
using TStringUtils = SBStrUtils.__Global;
using TStreamUtils = SBStreams.__Global;
using TUtilsEncoding = SBEncoding.__Global;
using TSBDumper = SBDumper.__Global;

namespace SBOpenStackSwiftDataStorage
{
	/// <summary>
	/// Every request changes the same client's custom headers, content type and output stream, and
	/// reads back through the same buffer and progress counters. Two operations interleaved on one
	/// instance would therefore overwrite each other's headers and response data.
	/// </summary>
	public class TElOpenStackSwiftDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Base address of the Keystone identity service. NormalURL strips one trailing slash
		/// before "/v3/..." paths are appended, so a value with or without a final slash gives the
		/// same request URL.
		/// </summary>
		protected internal string FKeystoneURL;

		/// <summary>
		/// Login name for AuthorizeByPassword. It is sent together with a domain because
		/// AuthorizeByPassword never passes a user id.
		/// </summary>
		protected internal string FUserName;

		/// <summary>
		/// Domain name sent with the user name when FDomainId is empty. If both are empty,
		/// InternalAutorize sends the domain name "Default".
		/// </summary>
		protected internal string FDomainName;

		/// <summary>
		/// Domain id sent with the user name. It takes precedence over FDomainName when both are
		/// set.
		/// </summary>
		protected internal string FDomainId;

		/// <summary>
		/// Password placed in the password-method request body by AuthorizeByPassword.
		/// </summary>
		protected internal string FPassword;

		/// <summary>
		/// Existing Keystone token that AuthorizeByToken exchanges for a new token through the
		/// token method.
		/// </summary>
		protected internal string FTokenId;

		/// <summary>
		/// Filled from token.user.id in the authorization response. ListAccounts builds its
		/// "/v3/users/{id}/projects" path from it, so that call only works after a successful
		/// authorization.
		/// </summary>
		protected internal string FUserId;

		/// <summary>
		/// Value of the X-Subject-Token response header from the last authorization. ListServices
		/// and ListAccounts send it as X-Auth-Token; CloseSession resets it to empty.
		/// </summary>
		protected internal string FAuthorizationToken;

		/// <summary>
		/// Expiry parsed from token.expires_at. It is set to the empty date at the start of every
		/// authorization attempt and by CloseSession.
		/// </summary>
		protected internal DateTime FTokenExpiresAt;

		/// <summary>
		/// Client supplied from outside. This class detaches its buffer from the client and drops
		/// the reference, but never frees the client itself.
		/// </summary>
		protected internal TElHTTPSClient FHttpClient;
		/// <summary>
		/// Response buffer owned by this instance. CheckTransport creates it lazily; SetHttpClient
		/// and CloseSession free it.
		/// </summary>
		protected internal MemoryStream FHttpOutput;

		/// <summary>
		/// When true, InternalList skips listing entries that fail to load and UploadObject logs,
		/// instead of rethrowing, a failure to copy fresh object info.
		/// </summary>
		protected internal bool FLiberalMode;

		/// <summary>
		/// Suffix of the X-Object-Meta header that carries secure metadata. When embedded metadata
		/// mode is off, a non-empty value under this name marks an object as secured.
		/// </summary>
		protected internal string FSecMetadataID;

		/// <summary>
		/// Bytes counted so far by the active proxy stream's event handlers. CreateProxyStream
		/// resets it to zero.
		/// </summary>
		protected internal long FProxyProcessed;

		/// <summary>
		/// Progress total for the active proxied transfer. -1 means unknown; on a download,
		/// HandleProxyAfterWrite then takes the total from the client's ContentLength.
		/// </summary>
		protected internal long FProxyTotal;

		/// <summary>
		/// Callback that the proxy handlers forward to ReportProgress. It is shared state, so only
		/// one proxied transfer at a time gets correct progress.
		/// </summary>
		protected internal TSBDataStorageProgressFunc FProxyCurrProgressFunc;

		/// <summary>
		/// Before switching clients, the private buffer is detached from the old client and freed.
		/// The old client then holds no reference to a freed stream. CheckTransport builds a fresh
		/// buffer for the new client on its next request.
		/// </summary>
		protected internal void SetHttpClient(TElHTTPSClient Value)
		{
			if (FHttpClient != null)
			{
				// The old client's output is cleared only if it is still this buffer. A stream the
				// caller put there is left alone.
				if (FHttpClient.OutputStream == FHttpOutput)
				{
					FHttpClient.OutputStream = null;
				}

				object tmp0_ = FHttpOutput;
				TBytesUtils.FreeAndNil(ref tmp0_);
				FHttpOutput = (MemoryStream)tmp0_;
			}

			FHttpClient = Value;
			if (FHttpClient != null)
			{
			}
		}

		/// <summary>
		/// Within this class the field is only set by the constructor, to true, because the setter
		/// below always throws.
		/// </summary>
		protected internal override bool GetEmbeddedMetadataMode()
		{
			var result = FEmbeddedMetadataMode;
			return result;
		}

		/// <summary>
		/// Any assignment to the EmbeddedMetadataMode property lands here and raises, so the mode
		/// cannot be switched on this storage.
		/// </summary>
		protected internal override void SetEmbeddedMetadataMode(bool Value)
		{
			throw new EElOpenStackSwiftDataStorageError(0x1F802, "Unsupported operation");
		}

		/// <summary>
		/// Removes one trailing '/' so that appended paths such as "/v3/auth/tokens" do not produce
		/// a double slash. For example, "host/identity/" becomes "host/identity", while
		/// "host/identity//" only loses its last slash.
		/// </summary>
		protected internal string NormalURL(string Value)
		{
			var result = default(string);
			if (Value[((Value != null) ? Value.Length : 0) - 1] == '/')
			{
				result = TStringUtils.StringRemove(Value, ((Value != null) ? Value.Length : 0) - 1);
			}
			else
			{
				result = Value;
			}

			return result;
		}

		/// <summary>
		/// Every request helper calls this first. It guarantees an assigned client whose output
		/// goes into the private buffer, and that the buffer is empty before the new response
		/// arrives.
		/// </summary>
		protected internal void CheckTransport()
		{
			// Raised when no client has been assigned through HTTPClient. The constructor leaves
			// the client null.
			if (FHttpClient == null)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F80F, "HTTP client not found");
			}

			// Responses must land somewhere ParseResponse can read. Our own buffer is created
			// lazily and attached in place of any other stream the client has.
			if (FHttpClient.OutputStream != FHttpOutput || FHttpOutput == null)
			{
				if (FHttpOutput == null)
				{
					FHttpOutput = new MemoryStream();
				}

				FHttpClient.OutputStream = FHttpOutput;
			}
			else
			{
				if (FHttpClient.OutputStream == FHttpOutput)
				{
					// The buffer is already attached, so it is emptied. Otherwise it would still
					// hold the previous response when ParseResponse reads it.
					TStreamUtils.StreamClear(FHttpOutput);
				}
			}
		}

		/// <summary>
		/// Builds a Keystone v3 authentication request, posts it, and returns the token from the
		/// X-Subject-Token header. Only HTTP 201 counts as success. As a side effect it stores the
		/// user id in FUserId and writes the parsed expiry into ATokenExpiresAt. An empty ATokenId
		/// selects the password method; a non-empty one selects the token method.
		/// </summary>
		protected internal string InternalAutorize(string ATokenId, string AUserId, string AUserName,
			string ADomainId, string ADomainName, string APassword, string AAccountId, ref DateTime ATokenExpiresAt)
		{
			var Request = default(TElJsonObject);
			var Authentication = default(TElJsonObject);
			var User = default(TElJsonObject);
			var Domain = default(TElJsonObject);
			var Methods = default(TElJsonObject);
			var Scope = default(TElJsonObject);
			var AllProject = default(TElJsonObject);
			var PasswordJson = default(TElJsonObject);
			var Token = default(TElJsonObject);
			var JsonEntity = default(TElJsonEntity);
			var TokenInfo = default(TElJsonObject);
			var UserInfo = default(TElJsonObject);
			var Methodsarray = default(TElJsonArray);
			byte[] body = null;
			object tmpObj;

			var result = default(string);

			result = TStringUtils.EmptyString;
			// The expiry is cleared before any network work. A call that throws later leaves the
			// empty date in place, not the previous expiry.
			ATokenExpiresAt = TBytesUtils.EmptyDateTime();

			// Called before the body is built, so a missing client raises before any JSON objects
			// are allocated.
			CheckTransport();

			// Password branch. With AUserId empty and no domain given, the body has this shape:
			// {"auth":{"identity":{"methods":["password"],"password":{"user":{"name":...,"domain":{"name":"Default"},"password":...}}},"scope":{"system":{"all":true}}}}.
			if (TStringUtils.StringIsEmpty(ATokenId))
			{
				Request = new TElJsonObject();
				Authentication = new TElJsonObject();
				Methods = new TElJsonObject();
				PasswordJson = new TElJsonObject();
				User = new TElJsonObject();
				Domain = new TElJsonObject();
				AllProject = new TElJsonObject();
				Scope = new TElJsonObject();
				Methodsarray = new TElJsonArray();
				try
				{
					// A user id identifies the user on its own. A user name needs a domain, chosen
					// in order: domain id, then domain name, then "Default".
					if (TStringUtils.StringIsEmpty(AUserId))
					{
						User.SetStringValue("name", AUserName);
						if (!TStringUtils.StringIsEmpty(ADomainId))
						{
							Domain.SetStringValue("id", ADomainId);
						}
						else if (!TStringUtils.StringIsEmpty(ADomainName))
						{
							Domain.SetStringValue("name", ADomainName);
						}
						else
						{
							Domain.SetStringValue("name", "Default");
						}
						User.SetObject("domain", Domain);
					}
					else
					{
						User.SetStringValue("id", AUserId);
					}

					// The password is added in both branches, whether the user is given by id or
					// by name.
					User.SetStringValue("password", APassword);

					PasswordJson.SetObject("user", User);

					Methodsarray.Append("password");
					Methods.SetArray("methods", Methodsarray);
					Methods.SetObject("password", PasswordJson);
					Authentication.SetObject("identity", Methods);
					// With no account id the request asks for system scope ({"all":true});
					// otherwise it asks for project scope with that id. AuthorizeByPassword and
					// AuthorizeByToken both pass an empty account id, so both request system
					// scope.
					if (TStringUtils.StringIsEmpty(AAccountId))
					{
						AllProject.SetBooleanValue("all", true);
						Scope.SetObject("system", AllProject);
					}
					else
					{
						AllProject.SetStringValue("id", AAccountId);
						Scope.SetObject("project", AllProject);
					}

					Authentication.SetObject("scope", Scope);

					Request.SetObject("auth", Authentication);

					TBytesUtils.SetLength(ref body, 0);
					Request.Write(ref body, 0);
				}
				finally
				{
					tmpObj = Domain;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Domain = (TElJsonObject)tmpObj;
					tmpObj = User;
					TBytesUtils.FreeAndNil(ref tmpObj);
					User = (TElJsonObject)tmpObj;
					tmpObj = PasswordJson;
					TBytesUtils.FreeAndNil(ref tmpObj);
					PasswordJson = (TElJsonObject)tmpObj;
					tmpObj = Methods;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Methods = (TElJsonObject)tmpObj;
					tmpObj = AllProject;
					TBytesUtils.FreeAndNil(ref tmpObj);
					AllProject = (TElJsonObject)tmpObj;
					tmpObj = Scope;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Scope = (TElJsonObject)tmpObj;
					tmpObj = Authentication;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Authentication = (TElJsonObject)tmpObj;
					tmpObj = Request;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Request = (TElJsonObject)tmpObj;
				}
			}
			else
			{
				// Token branch. The body has this shape:
				// {"auth":{"identity":{"methods":["token"],"token":{"id":...}},"scope":...}}, and
				// the scope is chosen the same way as in the password branch.
				Request = new TElJsonObject();
				Authentication = new TElJsonObject();
				Scope = new TElJsonObject();
				AllProject = new TElJsonObject();
				Methods = new TElJsonObject();
				Token = new TElJsonObject();
				Methodsarray = new TElJsonArray();
				try
				{
					Token.SetStringValue("id", ATokenId);
					Methodsarray.Append("token");
					Methods.SetArray("methods", Methodsarray);
					Methods.SetObject("token", Token);
					Authentication.SetObject("identity", Methods);
					if (TStringUtils.StringIsEmpty(AAccountId))
					{
						AllProject.SetBooleanValue("all", true);
						Scope.SetObject("system", AllProject);
					}
					else
					{
						AllProject.SetStringValue("id", AAccountId);
						Scope.SetObject("project", AllProject);
					}

					Authentication.SetObject("scope", Scope);

					Request.SetObject("auth", Authentication);
					TBytesUtils.SetLength(ref body, 0);
					Request.Write(ref body, 0);
				}
				finally
				{
					tmpObj = Token;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Token = (TElJsonObject)tmpObj;
					tmpObj = Methods;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Methods = (TElJsonObject)tmpObj;
					tmpObj = AllProject;
					TBytesUtils.FreeAndNil(ref tmpObj);
					AllProject = (TElJsonObject)tmpObj;
					tmpObj = Scope;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Scope = (TElJsonObject)tmpObj;
					tmpObj = Authentication;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Authentication = (TElJsonObject)tmpObj;
					tmpObj = Request;
					TBytesUtils.FreeAndNil(ref tmpObj);
					Request = (TElJsonObject)tmpObj;
				}
			}

			// For example, a KeystoneURL of "host/identity/" gives "host/identity/v3/auth/tokens".
			var strurl = NormalURL(FKeystoneURL) + "/v3" + "/auth/tokens";

			// Custom headers are cleared so that an X-Auth-Token left over from an earlier call is
			// not sent with the credentials.
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			FHttpClient.RequestParameters.ContentType = "application/json";
			try
			{
				FHttpClient.Post(strurl, body);
			}
			finally
			{
				// The content type is reset and the serialized body, which holds the password, is
				// released even when Post throws.
				FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
				TBytesUtils.ReleaseArray(ref body);
			}

			// The body is parsed before the status is checked, so a rejected request can carry the
			// server's error JSON in the raised exception.
			JsonEntity = ParseResponse();
			try
			{
				if (FHttpClient.ServerStatusCode != 201)
				{
					if (JsonEntity == null)
					{
						throw new EElOpenStackSwiftServerError(
							FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
					}
					else
					{
						throw new EElOpenStackSwiftServerError(FHttpClient.ServerStatusCode,
							FHttpClient.ServerReasonPhrase, JsonEntity);
					}
				}

				if (!(JsonEntity is TElJsonObject))
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}

				// The token itself comes from a response header. The JSON body only supplies the
				// expiry and the user id, and a missing "token" or "user" object is treated as an
				// invalid response.
				result = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "X-Subject-Token");
				TokenInfo = (JsonEntity as TElJsonObject).GetObjectIfExists("token");
				if (TokenInfo != null)
				{
					// A missing expires_at is passed to ParseOpenStackDateTime as an empty string.
					ATokenExpiresAt = __Global.ParseOpenStackDateTime(TokenInfo.GetStringValue("expires_at",
						TStringUtils.EmptyString));
					UserInfo = TokenInfo.GetObjectIfExists("user");
					if (UserInfo != null)
					{
						FUserId = UserInfo.GetStringValue("id", TStringUtils.EmptyString);
					}
					else
					{
						throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
					}
				}
				else
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}
			}
			finally
			{
				tmpObj = JsonEntity;
				TBytesUtils.FreeAndNil(ref tmpObj);
				JsonEntity = (TElJsonEntity)tmpObj;
			}

			return result;
		}

		/// <summary>
		/// Sends a GET carrying the caller's headers and the X-Auth-Token header, and returns the
		/// parsed body. The result is null for an empty body, and the caller must free a non-null
		/// result. A null or empty ExpectedStatuses accepts any status. Otherwise the server status
		/// must equal one of the listed codes, or an EElOpenStackSwiftServerError is raised with
		/// the parsed body when there is one.
		/// </summary>
		protected internal TElJsonEntity PerformGet(string Url, string AuthToken, TElStringList AdditionalParameters,
			string DataType, int[] ExpectedStatuses)
		{
			var response = default(TElJsonEntity);

			CheckTransport();

			try
			{
				FHttpClient.RequestParameters.CustomHeaders.Clear();
				FHttpClient.RequestParameters.ContentType = "application/json";
				if (AdditionalParameters != null)
				{
					FHttpClient.RequestParameters.CustomHeaders.Assign(AdditionalParameters);
				}

				// The token header is added after the caller's headers are copied in, so it
				// accompanies every request made here.
				FHttpClient.RequestParameters.CustomHeaders.Add("X-Auth-Token:" + AuthToken);
				FHttpClient.Get(Url);
			}
			finally
			{
				FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
			}

			var correctResult = default(bool);
			int i;
			int iLen;
			// For example, with {200, 204} a 204 reply passes and a 404 fails. With null or an
			// empty array, any status passes and the body is returned as parsed.
			if ((((ExpectedStatuses != null) ? ((Array)ExpectedStatuses).Length : 0) > 0))
			{
				correctResult = false;
				if (ExpectedStatuses != null)
				{
					for (i = 0, iLen = ExpectedStatuses.Length; i < iLen; i++)
					{
						if (FHttpClient.ServerStatusCode == ExpectedStatuses[i])
						{
							correctResult = true;
							break;
						}
					}
				}
			}
			else
			{
				correctResult = true;
			}

			// The body is parsed whether or not the status matched, so a failure can report the
			// server's error text.
			response = ParseResponse();
			if (!correctResult)
			{
				if (response == null)
				{
					throw new EElOpenStackSwiftServerError(
						FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
				}
				else
				{
					try
					{
						throw new EElOpenStackSwiftServerError(FHttpClient.ServerStatusCode,
							FHttpClient.ServerReasonPhrase, response);
					}
					finally
					{
						object tmp2_ = response;
						TBytesUtils.FreeAndNil(ref tmp2_);
						response = (TElJsonEntity)tmp2_;
					}
				}
			}

			return response;
		}

		/// <summary>
		/// Same flow as PerformGet but uses a body-less PUT. It serves container creation, where
		/// headers carry ACLs and metadata, and server-side copy, where X-Copy-From names the
		/// source.
		/// </summary>
		protected internal TElJsonEntity PerformPut(string Url, string AuthToken, TElStringList AdditionalParameters,
			string DataType, int[] ExpectedStatuses)
		{
			var response = default(TElJsonEntity);

			CheckTransport();
			try
			{
				FHttpClient.RequestParameters.CustomHeaders.Clear();
				FHttpClient.RequestParameters.ContentType = "application/json";
				if (AdditionalParameters != null)
				{
					FHttpClient.RequestParameters.CustomHeaders.Assign(AdditionalParameters);
				}

				FHttpClient.RequestParameters.CustomHeaders.Add("X-Auth-Token:" + AuthToken);
				FHttpClient.Put(Url);
			}
			finally
			{
				FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
			}

			var correctResult = default(bool);
			int i;
			int iLen;
			if ((((ExpectedStatuses != null) ? ((Array)ExpectedStatuses).Length : 0) > 0))
			{
				correctResult = false;
				if (ExpectedStatuses != null)
				{
					for (i = 0, iLen = ExpectedStatuses.Length; i < iLen; i++)
					{
						if (FHttpClient.ServerStatusCode == ExpectedStatuses[i])
						{
							correctResult = true;
							break;
						}
					}
				}
			}
			else
			{
				correctResult = true;
			}

			response = ParseResponse();
			if (!correctResult)
			{
				if (response == null)
				{
					throw new EElOpenStackSwiftServerError(
						FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
				}
				else
				{
					try
					{
						throw new EElOpenStackSwiftServerError(FHttpClient.ServerStatusCode,
							FHttpClient.ServerReasonPhrase, response);
					}
					finally
					{
						object tmp2_ = response;
						TBytesUtils.FreeAndNil(ref tmp2_);
						response = (TElJsonEntity)tmp2_;
					}
				}
			}

			return response;
		}

		/// <summary>
		/// Sends a DELETE with the token header. An ExpectedStatus of 0 accepts any reply.
		/// Otherwise a mismatch raises a server error carrying only the status code and reason
		/// phrase, because this method never parses the response body.
		/// </summary>
		protected internal void PerformDelete(string Url, string AuthToken, int ExpectedStatus)
		{
			CheckTransport();
			try
			{
				FHttpClient.RequestParameters.CustomHeaders.Clear();
				FHttpClient.RequestParameters.CustomHeaders.Add("X-Auth-Token:" + AuthToken);
				FHttpClient.RequestParameters.ContentType = "application/json";
				FHttpClient.Delete(Url);
			}
			finally
			{
				FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
			}

			// Callers in this class pass 204 for both object and container deletion.
			if (ExpectedStatus != 0)
			{
				if (FHttpClient.ServerStatusCode != ExpectedStatus)
				{
					throw new EElOpenStackSwiftServerError(
						FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
				}
			}
		}

		/// <summary>
		/// Sends an empty-body POST with the caller's headers plus the token. UpdateContainer uses
		/// it to change container ACLs and metadata. Unlike the GET and PUT helpers, it leaves the
		/// content type untouched, and on a status mismatch it raises without parsing the body.
		/// </summary>
		protected internal void PerformPost(string Url, string AuthToken, TElStringList AdditionalParameters,
			string DataType, int ExpectedStatus)
		{
			CheckTransport();

			FHttpClient.RequestParameters.CustomHeaders.Clear();
			if (AdditionalParameters != null)
			{
				FHttpClient.RequestParameters.CustomHeaders.Assign(AdditionalParameters);
			}

			FHttpClient.RequestParameters.CustomHeaders.Add("X-Auth-Token:" + AuthToken);
			FHttpClient.Post(Url, "");

			if (ExpectedStatus != 0)
			{
				if (FHttpClient.ServerStatusCode != ExpectedStatus)
				{
					throw new EElOpenStackSwiftServerError(
						FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
				}
			}
		}

		/// <summary>
		/// Uploads RequestStream as the body of a PUT, or sends a PUT without a body when the
		/// stream is null. No token header is added here, so the caller must include X-Auth-Token
		/// in AdditionalParameters, as UploadObject does.
		/// </summary>
		protected internal void PerformContentPut(string Url, TElStringList AdditionalParameters, int ExpectedStatus,
			Stream RequestStream)
		{
			CheckTransport();
			try
			{
				FHttpClient.RequestParameters.CustomHeaders.Clear();
				if (AdditionalParameters != null)
				{
					FHttpClient.RequestParameters.CustomHeaders.Assign(AdditionalParameters);
				}

				if (RequestStream == null)
				{
					FHttpClient.Put(Url);
				}
				else
				{
					FHttpClient.Put(Url, RequestStream, false);
				}
			}

			finally
			{
				FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
			}

			// The response body is parsed only on a status mismatch, so that its error text can go
			// into the exception.
			if (ExpectedStatus != 0)
			{
				if (FHttpClient.ServerStatusCode != ExpectedStatus)
				{
					var response = ParseResponse();
					if (response == null)
					{
						throw new EElOpenStackSwiftServerError(
							FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
					}
					else
					{
						try
						{
							throw new EElOpenStackSwiftServerError(
								FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase, response);
						}
						finally
						{
							object tmp0_ = response;
							TBytesUtils.FreeAndNil(ref tmp0_);
							response = (TElJsonEntity)tmp0_;
						}
					}
				}
			}
		}

		/// <summary>
		/// CloseSession runs first so the client is detached from the private buffer and that
		/// buffer is freed. The stored token is then released. The client reference is dropped
		/// without freeing it, because it belongs to whoever assigned it.
		/// </summary>
		public override void Destroy()
		{
			var self = this;
			self.CloseSession();
			TBytesUtils.ReleaseString(ref FAuthorizationToken);
			FHttpClient = null;
			base.Destroy();
		}

		/// <summary>
		/// Downloads straight into ResponseStream, not the private buffer, and accepts the statuses
		/// listed, or any status when none are listed. No token header is added here, so
		/// DownloadObject supplies it in AdditionalParameters.
		/// </summary>
		protected internal void PerformContentGet(string Url, TElStringList AdditionalParameters,
			int[] ExpectedStatuses, Stream ResponseStream)
		{
			CheckTransport();
			try
			{
				FHttpClient.RequestParameters.CustomHeaders.Clear();
				if (AdditionalParameters != null)
				{
					FHttpClient.RequestParameters.CustomHeaders.Assign(AdditionalParameters);
				}

				FHttpClient.OutputStream = ResponseStream;
				FHttpClient.Get(Url);
			}
			finally
			{
				// Resetting OutputStream to null means the next CheckTransport sees a mismatch and
				// reattaches the private buffer. The caller's stream is never written by a later
				// request.
				FHttpClient.OutputStream = null;
				FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
			}

			var correctResult = default(bool);
			int i;
			int iLen;
			if ((((ExpectedStatuses != null) ? ((Array)ExpectedStatuses).Length : 0) > 0))
			{
				correctResult = false;
				if (ExpectedStatuses != null)
				{
					for (i = 0, iLen = ExpectedStatuses.Length; i < iLen; i++)
					{
						if (FHttpClient.ServerStatusCode == ExpectedStatuses[i])
						{
							correctResult = true;
							break;
						}
					}
				}
			}
			else
			{
				correctResult = true;
			}

			if (!correctResult)
			{
				var response = ParseResponse();
				if (response == null)
				{
					throw new EElOpenStackSwiftServerError(
						FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
				}
				else
				{
					try
					{
						throw new EElOpenStackSwiftServerError(FHttpClient.ServerStatusCode,
							FHttpClient.ServerReasonPhrase, response);
					}
					finally
					{
						object tmp2_ = response;
						TBytesUtils.FreeAndNil(ref tmp2_);
						response = (TElJsonEntity)tmp2_;
					}
				}
			}
		}

		/// <summary>
		/// Turns the private buffer into a JSON entity that the caller then owns. An empty buffer
		/// gives null. A Content-Type that starts with "application/json", compared
		/// case-insensitively so that a charset suffix still matches, is parsed as JSON, and a
		/// parse failure gives null. Any other content type is wrapped in a synthetic error object.
		/// </summary>
		protected internal TElJsonEntity ParseResponse()
		{
			var result = default(TElJsonEntity);

			if (TStreamUtils.StreamSize(FHttpOutput) == 0)
			{
				return result;
			}

			var sContentType = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Type");
			if (TStringUtils.StringStartsWith(sContentType, "application/json", true))
			{
				var Data = TStreamUtils.StreamReadAll(FHttpOutput);
				try
				{
					var Entity = TElJsonEntity.Read(Data);
					result = Entity;
				}
				catch (Exception E)
				{
					// Parse failures are only written to the dumper at debug level when dumping is
					// enabled. The caller then sees a null result and falls back to a status-only
					// error.
					if (TSBDumper.Dumper != null && TSBDumper.Dumper.Level != TSBDumperDetailLevel.ddlOff)
					{
						TSBDumper.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
							"Cloud", "SBOpenStackSwiftDataStorage", "TElOpenStackSwiftDataStorage", "ParseResponse",
							E);
					}

					result = null;
				}

				TBytesUtils.ReleaseArray(ref Data);
			}
			else
			{
				// For example, a 404 reply with a text/plain body "Not Found" becomes
				// {"error":{"code":"404","message":"Not Found"}}. Callers therefore always get an
				// object to attach to their exception when the body was not JSON.
				result = new TElJsonObject();
				var ErrorObject = new TElJsonObject();
				ErrorObject.SetStringValue("code", TStringUtils.IntToStr(FHttpClient.ServerStatusCode));
				ErrorObject.SetStringValue(
					"message", TBytesUtils.StringOfBytes(TStreamUtils.StreamReadAll(FHttpOutput)));
				(result as TElJsonObject).SetObject("error", ErrorObject);
			}

			return result;
		}

		/// <summary>
		/// Wraps BaseStream so that transfer progress reaches ProgressFunc. On upload the HTTP
		/// client reads the request body from the proxy, so the after-read event is hooked; on
		/// download it writes into the proxy, so the after-write event is hooked. The shared
		/// counters are reset here, so a second proxied transfer started on the same instance would
		/// take over the first one's progress state.
		/// </summary>
		protected internal Stream CreateProxyStream(Stream BaseStream, long TotalBytes, bool UploadMode,
			TSBDataStorageProgressFunc ProgressFunc)
		{
			var ProxyStm = new TElProxyStream(BaseStream);
			if (UploadMode)
			{
				ProxyStm.OnAfterRead += HandleProxyAfterRead;
			}
			else
			{
				ProxyStm.OnAfterWrite += HandleProxyAfterWrite;
			}

			var result = ProxyStm;
			FProxyProcessed = 0;
			FProxyTotal = TotalBytes;
			FProxyCurrProgressFunc = ProgressFunc;
			return result;
		}

		/// <summary>
		/// Hooks reads only and leaves the progress counters and callback untouched. Its events
		/// report with whatever state the last call to the four-argument overload left behind.
		/// </summary>
		protected internal Stream CreateProxyStream(Stream BaseStream)
		{
			var ProxyStm = new TElProxyStream(BaseStream);
			ProxyStm.OnAfterRead += HandleProxyAfterRead;

			var result = ProxyStm;
			return result;
		}

		/// <summary>
		/// Reports upload progress using the count from before this chunk, then adds the chunk. For
		/// example, with a total of 1000 and reads of 400, 400 and 200, the reports are 0, 400 and
		/// 800 of 1000.
		/// </summary>
		protected internal void HandleProxyAfterRead(object Sender, long Count)
		{
			var self = this;
			self.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoWrite,
				FProxyTotal, FProxyProcessed);
			FProxyProcessed += Count;
		}

		/// <summary>
		/// If the total is still unknown (-1), it is taken from the response's ContentLength at the
		/// first write, and a zero-progress report goes out before any bytes are counted. For
		/// example, with a Content-Length of 500 and writes of 300 then 200, the reports are (500,
		/// 0), (500, 300) and (500, 500).
		/// </summary>
		protected internal void HandleProxyAfterWrite(object Sender, long Count)
		{
			var self = this;
			if (FProxyTotal == -1)
			{
				FProxyTotal = FHttpClient.ContentLength;
				if (FProxyProcessed == 0)
				{
					self.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead,
						FProxyTotal, 0);
				}
			}

			FProxyProcessed += Count;
			self.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal,
				FProxyProcessed);
		}

		/// <summary>
		/// Does nothing when no callback is given. When the callback sets cancel, the raised error
		/// leaves the proxy stream's event and aborts the HTTP transfer in progress.
		/// </summary>
		protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc,
			TSBDataStorageOperation Operation, long Total, long Current)
		{
			if (ProgressFunc != null)
			{
				var cancel = false;
				ProgressFunc(Operation, Total, Current, null, ref cancel);
				if (cancel)
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F812
						, "Synchronous operation has been cancelled");
				}
			}
		}

		/// <summary>
		/// Accepts names of 6 to 256 characters inclusive that contain no '/'. For example, "photo"
		/// (5 characters) is rejected and "photos" is accepted. A null name counts as length 0 and
		/// is rejected.
		/// </summary>
		protected internal void ValidateContainerName(string Name)
		{
			if (((Name != null) ? Name.Length : 0) < 6) //6 to 256 limitation
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid container name");
			}

			if (((Name != null) ? Name.Length : 0) > 256)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid container name");
			}

			if (TStringUtils.StringIndexOf(Name, '/') >= 0)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid container name");
			}
		}

		/// <summary>
		/// Accepts names of 1 to 1024 characters that have no control character below 32, no DEL
		/// (127) and no backslash. The name may not start or end with '/' or contain "//". For
		/// example, "docs/a.txt" passes, while "/docs", "docs/" and "docs//a.txt" fail.
		/// </summary>
		protected internal void ValidateObjectName(string Name)
		{
			// The length checks come first, and they also guarantee that the Name[0] and Name[sLen
			// - 1] reads below stay in range.
			var sLen = ((Name != null) ? Name.Length : 0);
			if (sLen < 1)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid object name");
			}

			if (sLen > 1024)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid object name");
			}

			int i;
			int iLen;
			iLen = sLen - 1;
			i = 0;
			if (i <= iLen)
			{
				iLen++;
				do
				{
					if (
						(Name[i] < 32 || Name[i] == 127) || (Name[i] == '\\'))
					{
						throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid object name");
					}

					i++;
				} while (i != iLen);
			}

			if (Name[0] == '/')
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid object name");
			}

			if (Name[sLen - 1] == '/')
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid object name");
			}

			if (TStringUtils.StringIndexOf(Name, "//") > -1)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F810, "Invalid object name");
			}
		}

		/// <summary>
		/// Builds the account's storage URL from the service endpoint template. A "$(project_id)s"
		/// placeholder, or failing that a "$(tenant_id)s" placeholder, is replaced with Account.Id.
		/// Otherwise the id is appended with no separator, so for example "host/v1/AUTH_" and id
		/// "abc" give "host/v1/AUTH_abc".
		/// </summary>
		protected internal string ComposeAccountUrl(TElOpenStackSwiftDataStorageService Service
			, TElOpenStackSwiftDataStorageAccount Account)
		{
			var result = Service.URL;
			if (TStringUtils.StringIndexOf(result, "$(project_id)s") >= 0)
			{
				result = TStringUtils.StringReplace(result, "$(project_id)s", Account.Id);
			}
			else if (TStringUtils.StringIndexOf(result, "$(tenant_id)s") >= 0)
			{
				result = TStringUtils.StringReplace(result, "$(tenant_id)s", Account.Id);
			}
			else
			{
				result += Account.Id;
			}

			return result;
		}

		/// <summary>
		/// The container name is URL-encoded and joined to the account URL with a single '/'.
		/// </summary>
		protected internal string ComposeContainerUrl(TElOpenStackSwiftDataStorageService Service
			, TElOpenStackSwiftDataStorageAccount Account, string ContainerName)
		{
			var self = this;
			var result = self.ComposeAccountUrl(Service, Account) + "/" + TUtilsEncoding.URLEncode(ContainerName);
			return result;
		}

		/// <summary>
		/// Takes the service and account from the container object itself.
		/// </summary>
		protected internal string ComposeContainerUrl(
			TElOpenStackSwiftDataStorageContainer Container)
		{
			var self = this;
			var result = self.ComposeContainerUrl(Container.GetService(), Container.GetAccount(), Container.Name);
			return result;
		}

		/// <summary>
		/// The object name is URL-encoded as a single unit after the container URL.
		/// </summary>
		protected internal string ComposeObjectUrl(TElOpenStackSwiftDataStorageContainer Container,
			string ObjectName)
		{
			var self = this;
			var result = self.ComposeContainerUrl(Container) + "/" + TUtilsEncoding.URLEncode(ObjectName);
			return result;
		}

		/// <summary>
		/// Issues a HEAD for the object and builds a new object description, which the caller owns.
		/// Anything other than 200 raises. Size falls back to 0 when Content-Length does not parse.
		/// The request uses the account's current token as it is and does not refresh it.
		/// </summary>
		protected internal TElOpenStackSwiftDataStorageObject GetObjectInfo(
			TElOpenStackSwiftDataStorageContainer Container, string ObjectName)
		{
			var self = this;
			int i;
			CheckTransport();

			var url = self.ComposeObjectUrl(Container, ObjectName);
			var sName = default(string);
			var sLine = default(string);
			var arrTmp = default(string[]);
			var RawSecMetadata = default(byte[]);
			var Params = default(TElOpenStackSwiftObjectReadParams);

			FHttpClient.RequestParameters.CustomHeaders.Clear();
			FHttpClient.RequestParameters.CustomHeaders.Add("X-Auth-Token: "
				+ Container.GetAccount().AuthorizationToken);
			FHttpClient.Head(url);
			if (FHttpClient.ServerStatusCode != 200)
			{
				throw new EElOpenStackSwiftServerError(
					FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
			}

			var result = new TElOpenStackSwiftDataStorageObject(Container);
			result.FName = ObjectName;
			result.FSize = TStringUtils.StrToIntDef(
				FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Length"), 0);
			result.FLastModified = TElHTTPUtils.HTTPTimeToDateTime(
				FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Last-Modified"));
			result.FContentType = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Type");

			// Copies each X-Object-Meta-* header into Info after stripping the 14-character
			// prefix. For example, "X-Object-Meta-Color: red" becomes Color=red. A line that
			// splits on ':' into anything other than two parts is not copied.
			int iLen;
			iLen = FHttpClient.ResponseHeaders.Count - 1;
			i = 0;
			if (i <= iLen)
			{
				iLen++;
				do
				{
					sLine = FHttpClient.ResponseHeaders[i];
					if (TStringUtils.StringStartsWith(sLine, "X-Object-Meta-", true))
					{
						arrTmp = TStringUtils.StringSplit(sLine, ':');
						if (((arrTmp != null) ? ((Array)arrTmp).Length : 0) == 2)
						{
							sName = TStringUtils.StringTrim(
								TStringUtils.StringSubstring(arrTmp[0], 14));
							result.Info.Add(sName, TStringUtils.StringTrim(arrTmp[1]));
						}
					}

					i++;
				} while (i != iLen);
			}

			result.FMetadataRetrieved = true;

			// Without embedded metadata, "secured" means a non-empty header value under
			// FSecMetadataID. In embedded mode the base-class DSGetEmbSecMetadata is asked for the
			// raw bytes instead, and any non-zero length marks the object as secured.
			if (!FEmbeddedMetadataMode)
			{
				if (!TStringUtils.StringIsEmpty(
					result.Info.ValueByName(FSecMetadataID)))
				{
					result.FSecured = true;
				}
			}
			else
			{
				RawSecMetadata = TBytesUtils.EmptyArray();
				Params = new TElOpenStackSwiftObjectReadParams(Container, ObjectName);
				try
				{
					DSGetEmbSecMetadata(null, Params, ref RawSecMetadata);
					if (((RawSecMetadata != null) ? ((Array)RawSecMetadata).Length : 0) > 0)
					{
						result.FSecured = true;
					}
				}
				finally
				{
					object tmp2_ = Params;
					TBytesUtils.FreeAndNil(ref tmp2_);
					Params = (TElOpenStackSwiftObjectReadParams)tmp2_;
				}
			}

			return result;
		}

		/// <summary>
		/// Lists one page of a container as JSON and appends the entries to ObjList. LastObjectName
		/// works in both directions: it goes out as the "marker" query value, and it comes back as
		/// the name of the page's last entry. That round trip is how DSList and ListNext page
		/// through a container.
		/// </summary>
		protected internal void InternalList(TElOpenStackSwiftDataStorageContainer Container
			, string Prefix, string Delim, int MaxObjectCount, TElDataStorageObjectList ObjList,
			ref string LastObjectName)
		{
			var self = this;
			int i;
			var Elm = default(TElJsonEntity);
			// For example, prefix "img/", delimiter "/", limit 100 and a marker give
			// "...?format=json&prefix=...&delimiter=...&limit=100&marker=...", with each text
			// value URL-encoded. Empty values and a non-positive count are left out.
			var url =
				self.ComposeContainerUrl(Container) + "?" +
				"format=json";

			if (!TStringUtils.StringIsEmpty(Prefix))
			{
				url = url + "&prefix=" + TUtilsEncoding.URLEncode(Prefix);
			}

			if (!TStringUtils.StringIsEmpty(Delim))
			{
				url = url + "&delimiter=" + TUtilsEncoding.URLEncode(Delim);
			}

			if (MaxObjectCount > 0)
			{
				url = url + "&limit=" + TStringUtils.IntToStr(MaxObjectCount);
			}

			if (!TStringUtils.StringIsEmpty(LastObjectName))
			{
				url = url + "&marker=" + TUtilsEncoding.URLEncode(LastObjectName);
			}

			Elm = self.PerformGet(url, Container.GetAccount().AuthorizationToken, null,
				"application/json", new [] {200});

			try
			{
				if (!(Elm is TElJsonArray))
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}

				// Cleared before the loop, so an empty JSON array returns an empty marker.
				LastObjectName = TStringUtils.EmptyString;
				var Obj = default(TElOpenStackSwiftDataStorageObject);
				int iLen;
				iLen = (Elm as TElJsonArray).Length - 1;
				i = 0;
				if (i <= iLen)
				{
					iLen++;
					do
					{
						try
						{
							if (!((Elm as TElJsonArray)[i] is TElJsonObject))
							{
								throw new EElOpenStackSwiftDataStorageError(0x1F824,
									"Invalid JSON response");
							}

							Obj = new TElOpenStackSwiftDataStorageObject(Container);
							Obj.LoadFromJSON((Elm as TElJsonArray)[i] as TElJsonObject);
							// With embedded metadata off, listing entries are marked as secured
							// from their Info, in the same way as in GetObjectInfo.
							if (!FEmbeddedMetadataMode)
							{
								if (!TStringUtils.StringIsEmpty(Obj.Info.ValueByName(
									FSecMetadataID)))
								{
									Obj.FSecured = true;
								}
							}

							Obj.AddToList(ObjList);
							if (i == (Elm as TElJsonArray).Length - 1)
							{
								LastObjectName = Obj.Name;
							}
						}
						catch (Exception)
						{
							if (!self.LiberalMode)
							{
								throw new EElOpenStackSwiftDataStorageError(0x1F824,
									"Invalid JSON response");
							}
						}

						i++;
					} while (i != iLen);
				}
			}
			finally
			{
				object tmp2_ = Elm;
				TBytesUtils.FreeAndNil(ref tmp2_);
				Elm = (TElJsonEntity)tmp2_;
			}
		}

		/// <summary>
		/// Uploads Stream under ObjName, then reads the object back with a HEAD and copies that
		/// info into OrigObject, or into a new object when OrigObject is null. Headers carry the
		/// token, the Content-Length, the optional content type and disposition, one X-Object-Meta
		/// header per Info entry, and the secure metadata. Only 201 counts as success for the PUT.
		/// </summary>
		protected internal TElOpenStackSwiftDataStorageObject UploadObject(
			TElOpenStackSwiftDataStorageContainer Container, string ObjName, string ContentType,
			string ContentDisposition, TElOpenStackSwiftInfo Info,
			byte[] SecMetadata, Stream Stream, TElOpenStackSwiftDataStorageObject OrigObject)
		{
			var self = this;
			int i;
			var url = self.ComposeObjectUrl(Container, ObjName);
			var headers = new TElStringList();
			var result = default(TElOpenStackSwiftDataStorageObject);
			try
			{
				headers.Add("X-Auth-Token: " + Container.GetAccount().AuthorizationToken);
				// The length comes from the stream passed in. DSRawWriteObject passes the progress
				// proxy here, not the caller's stream.
				headers.Add("Content-Length: " + TStringUtils.IntToStr(SBDataStorageUtils.__Global.TryGetStreamSize(Stream)));
				if (!TStringUtils.StringIsEmpty(ContentType))
				{
					headers.Add("Content-Type: " + ContentType);
				}

				if (!TStringUtils.StringIsEmpty(ContentDisposition))
				{
					headers.Add("Content-Disposition: " + ContentDisposition);
				}

				if (Info != null)
				{
					int iLen;
					iLen = Info.Count - 1;
					i = 0;
					if (i <= iLen)
					{
						iLen++;
						do
						{
							// For example, an Info entry Color=red becomes the header
							// "X-Object-Meta-Color: red".
							headers.Add("X-Object-Meta-" + Info[i] + ": " + Info.get_Values(i));
							i++;
						} while (i != iLen);
					}
				}

				if (((SecMetadata != null) ? ((Array)SecMetadata).Length : 0) > 0)
				{
					// The bytes are turned into header text with BinaryToString. DSGetSecMetadata
					// reads them back with StringToBinary.
					headers.Add("X-Object-Meta-" + FSecMetadataID + ": " + TBytesUtils.BinaryToString(SecMetadata));
				}

				self.PerformContentPut(url, headers, 201, Stream);
				var Obj = self.AcquireObject(Container, ObjName);
				try
				{
					if (OrigObject != null)
					{
						result = OrigObject;
					}
					else
					{
						result = new TElOpenStackSwiftDataStorageObject(Container);
					}

					// If copying the fresh info fails, a newly created result is freed and becomes
					// null, while a caller's OrigObject is kept as it stands. In liberal mode the
					// error is only logged and that value is returned.
					try
					{
						result.Assign(Obj);
					}
					catch (Exception E)
					{
						if (OrigObject == null)
						{
							object tmp3_ = result;
							TBytesUtils.FreeAndNil(ref tmp3_);
							result = (TElOpenStackSwiftDataStorageObject)tmp3_;
						}

						if (!self.LiberalMode)
						{
							throw;
						}
						else
						{
							if (TSBDumper.Dumper != null &&
								TSBDumper.Dumper.Level != TSBDumperDetailLevel.ddlOff)
							{
								TSBDumper.Dumper.WriteException(
									TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud",
									"SBOpenStackSwiftDataStorage", "TElOpenStackSwiftDataStorage",
									"UploadObject", E);
							}
						}
					}
				}
				finally
				{
					// The temporary object from AcquireObject is freed in every case, because only
					// its data is copied into the result.
					object tmp3_ = Obj;
					TBytesUtils.FreeAndNil(ref tmp3_);
					Obj = (TElOpenStackSwiftDataStorageObject)tmp3_;
				}
			}
			finally
			{
				object tmp2_ = headers;
				TBytesUtils.FreeAndNil(ref tmp2_);
				headers = (TElStringList)tmp2_;
			}

			return result;
		}

		/// <summary>
		/// Downloads the object into Stream, accepting 200 for a full reply and 206 for a partial
		/// one. -1 in Offset or Size means "not given". For example, Offset 100 and Size 50 give
		/// "bytes=100-149", Offset -1 and Size 50 give "bytes=0-49", Offset 100 and Size -1 give
		/// "bytes=100-", and both -1 send no Range header.
		/// </summary>
		protected internal void DownloadObject(TElOpenStackSwiftDataStorageContainer Container, string ObjName,
			long Offset, long Size, Stream Stream, TElOpenStackSwiftDataStorageObject OrigObject)
		{
			var self = this;
			var url = self.ComposeObjectUrl(Container, ObjName);
			var headers = new TElStringList();
			var sRange = default(string);
			try
			{
				headers.Add("X-Auth-Token: " + Container.GetAccount().AuthorizationToken);
				if ((Offset != -1) || (Size != -1))
				{
					sRange = "bytes=";
					if (Offset == -1)
					{
						Offset = 0;
					}

					sRange = sRange + TStringUtils.IntToStr(Offset) + "-";
					if (Size != -1)
					{
						sRange += TStringUtils.IntToStr(Offset + Size - 1);
					}

					headers.Add("Range:" + sRange);
				}

				self.PerformContentGet(url, headers, new [] {200, 206} , Stream);
			}
			finally
			{
				object tmp0_ = headers;
				TBytesUtils.FreeAndNil(ref tmp0_);
				headers = (TElStringList)tmp0_;
			}
		}

		/// <summary>
		/// Accepts only TElOpenStackSwiftBaseParams and fetches the object's current info with a
		/// HEAD through GetObjectInfo. The returned object belongs to the caller.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSAcquireObject(
			object Data)
		{
			var self = this;
			self.DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			if (!((Data != null) && (Data is TElOpenStackSwiftBaseParams)))
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F806, "Bad parameters");
			}

			var result = self.GetObjectInfo(
				((Data as TElOpenStackSwiftBaseParams).Container as TElOpenStackSwiftDataStorageContainer),
				(Data as TElOpenStackSwiftBaseParams).ObjectName);
			self.DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
			return result;
		}

		/// <summary>
		/// Accepts only list parameters. The marker is copied from the params into InternalList and
		/// back, which lets ListNext resume where the previous page ended.
		/// </summary>
		protected internal override void DSList(object Data, TElDataStorageObjectList ObjList)
		{
			var self = this;
			self.DSStartOperation(TSBDataStorageOperation.dsoList);
			if (Data is TElOpenStackSwiftObjectListParams)
			{
				var Container = default(TElOpenStackSwiftDataStorageContainer);
				var Prefix = default(string);
				var Delimiter = default(string);
				var MaxCount = default(int);
				var LastObjectName = default(string);

				Container =
					(Data as TElOpenStackSwiftObjectListParams).Container as TElOpenStackSwiftDataStorageContainer;
				Prefix = (Data as TElOpenStackSwiftObjectListParams).Prefix;
				Delimiter = (Data as TElOpenStackSwiftObjectListParams).Delimiter;
				MaxCount = (Data as TElOpenStackSwiftObjectListParams).MaxObjectCount;
				LastObjectName = (Data as TElOpenStackSwiftObjectListParams).FLastObjectName;
				self.InternalList(Container, Prefix, Delimiter, MaxCount, ObjList, ref LastObjectName);
				(Data as TElOpenStackSwiftObjectListParams).FLastObjectName = LastObjectName;
			}
			else
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F806, "Bad parameters");
			}

			self.DSFinishOperation(TSBDataStorageOperation.dsoList);
		}

		/// <summary>
		/// Only objects of this storage's object type may be released here; any other type raises
		/// before anything is freed.
		/// </summary>
		protected internal override void DSReleaseObject(ref TElCustomDataStorageObject Obj, object Data)
		{
			if (!(Obj is TElOpenStackSwiftDataStorageObject))
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F806, "Bad parameters");
			}
			else
			{
				object tmp0_ = Obj;
				TBytesUtils.FreeAndNil(ref tmp0_);
				Obj = (TElCustomDataStorageObject)tmp0_;
			}
		}

		/// <summary>
		/// The target comes from the params when given, otherwise from Obj. Only 204 counts as a
		/// successful delete. After the delete succeeds, a non-null Obj is freed and the caller's
		/// reference set to null.
		/// </summary>
		protected internal override void DSDeleteObject(ref TElCustomDataStorageObject Obj, object Data)
		{
			var self = this;
			var Container = default(TElOpenStackSwiftDataStorageContainer);
			var ObjectName = default(string);

			self.DSStartOperation(TSBDataStorageOperation.dsoDelete);

			if (Data is TElOpenStackSwiftBaseParams)
			{
				Container = (Data as TElOpenStackSwiftBaseParams).Container;
				ObjectName = (Data as TElOpenStackSwiftBaseParams).ObjectName;
			}
			else if (Obj is TElOpenStackSwiftDataStorageObject)
			{
				Container = (Obj as TElOpenStackSwiftDataStorageObject).Container;
				ObjectName = (Obj as TElOpenStackSwiftDataStorageObject).Name;
			}
			else
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F806, "Bad parameters");
			}

			var url = self.ComposeObjectUrl(Container, ObjectName);

			self.PerformDelete(url, Container.GetAccount().AuthorizationToken, 204);

			self.DSFinishOperation(TSBDataStorageOperation.dsoDelete);

			if (Obj != null)
			{
				object tmp1_ = Obj;
				TBytesUtils.FreeAndNil(ref tmp1_);
				Obj = (TElCustomDataStorageObject)tmp1_;
			}
		}

		/// <summary>
		/// Partial writes are refused; objects are written whole through DSRawWriteObject.
		/// </summary>
		protected internal override void DSRawWriteBlock(Stream Stream, long Count, long Offset, byte[] SecMetadata,
			bool OverwriteMetadata, ref long Written, TElCustomDataStorageObject Obj, object Data,
			TSBDataStorageProgressFunc ProgressFunc)
		{
			throw new EElOpenStackSwiftDataStorageError(0x1F802, "Unsupported operation");
		}

		/// <summary>
		/// Uploads a whole object. Container, name, content type, disposition and Info come from
		/// write params when given, otherwise from Obj, in which case the disposition is left
		/// empty. An empty content type becomes "application/octet-stream". Secure metadata bytes
		/// are refused in embedded mode.
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] SecMetadata,
			TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			var self = this;
			var Container = default(TElOpenStackSwiftDataStorageContainer);
			var ObjName = default(string);
			var ContentType = default(string);
			var ContentDisposition = default(string);
			var Info = default(TElOpenStackSwiftInfo);

			if (FEmbeddedMetadataMode && (((SecMetadata != null) ? ((Array)SecMetadata).Length : 0) > 0))
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F803,
					"Attempt to access metadata files in embedded metadata mode");
			}

			var WriteParams = Data as TElOpenStackSwiftObjectWriteParams;
			if (WriteParams != null)
			{
				Container = WriteParams.Container;
				ObjName = WriteParams.ObjName;
				ContentType = WriteParams.ContentType;
				ContentDisposition = WriteParams.ContentDisposition;
				Info = WriteParams.Info;
			}
			else
			{
				if (!(Obj is TElOpenStackSwiftDataStorageObject))
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F806, "Bad parameters");
				}

				Container = (Obj as TElOpenStackSwiftDataStorageObject).Container;
				ObjName = (Obj as TElOpenStackSwiftDataStorageObject).Name;
				ContentType = (Obj as TElOpenStackSwiftDataStorageObject).ContentType;
				ContentDisposition = TStringUtils.EmptyString;
				Info = (Obj as TElOpenStackSwiftDataStorageObject).Info;
			}

			if (((ContentType != null) ? ContentType.Length : 0) == 0)
			{
				ContentType = "application/octet-stream";
			}

			// The progress total is the stream size, capped by Count when Count is positive. For
			// example, a 1000-byte stream with Count 600 gives 600, and with Count 0 it gives
			// 1000.
			var RealCount = SBDataStorageUtils.__Global.TryGetStreamSize(Stream);
			if ((Count > 0) && (RealCount > Count))
			{
				RealCount = Count;
			}

			self.DSStartOperation(TSBDataStorageOperation.dsoWrite);

			// Upload mode hooks the proxy's reads, because the HTTP client reads the request body
			// from it.
			var ProxyStream = self.CreateProxyStream(Stream, RealCount, true, ProgressFunc);

			try
			{
				self.UploadObject(Container, ObjName, ContentType,
					ContentDisposition, Info, SecMetadata, ProxyStream,
					Obj as TElOpenStackSwiftDataStorageObject);
			}
			finally
			{
				object tmp4_ = ProxyStream;
				TBytesUtils.FreeAndNil(ref tmp4_);
				ProxyStream = (Stream)tmp4_;
			}

			self.DSFinishOperation(TSBDataStorageOperation.dsoWrite);
		}

		/// <summary>
		/// Downloads Size bytes from Offset, with -1 meaning "not given" as in DownloadObject,
		/// through a proxy that reports progress. Read is then set to the destination stream's size
		/// after the download.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, Stream
			Stream, ref long Read, TElCustomDataStorageObject Obj, object Data,
			TSBDataStorageProgressFunc ProgressFunc)
		{
			var self = this;
			var Container = default(TElOpenStackSwiftDataStorageContainer);
			var ObjName = default(string);

			var ReadParams = Data as TElOpenStackSwiftObjectReadParams;
			if (ReadParams != null)
			{
				Container = ReadParams.Container;
				ObjName = ReadParams.ObjectName;
			}
			else
			{
				if (!(Obj is TElOpenStackSwiftDataStorageObject))
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F806, "Bad parameters");
				}

				Container = (Obj as TElOpenStackSwiftDataStorageObject).Container;
				ObjName = (Obj as TElOpenStackSwiftDataStorageObject).Name;
			}

			self.DSStartOperation(TSBDataStorageOperation.dsoRead);

			// Passing Size as the total means a whole-object read (-1) takes its total from the
			// response's Content-Length in HandleProxyAfterWrite.
			var ProxyStream = self.CreateProxyStream(Stream, Size, false, ProgressFunc);
			try
			{
				self.DownloadObject(Container, ObjName, Offset, Size,
					ProxyStream, Obj as TElOpenStackSwiftDataStorageObject);
			}
			finally
			{
				if (ProxyStream != Stream)
				{
					object tmp0_ = ProxyStream;
					TBytesUtils.FreeAndNil(ref tmp0_);
					ProxyStream = (Stream)tmp0_;
				}
			}

			// A zero-length reply triggers no write events, so this single (0, 0) report is the
			// only one the callback receives for it.
			if (FHttpClient.ContentLength == 0)
			{
				self.ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoRead, 0, 0);
			}

			Read = TStreamUtils.StreamSize(Stream);

			self.DSFinishOperation(TSBDataStorageOperation.dsoRead);
		}

		/// <summary>
		/// -1 for both offset and size sends no Range header, so the whole object is fetched. The
		/// byte count is discarded.
		/// </summary>
		protected internal override void DSRawReadObject(Stream Stream,
			TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			var self = this;
			var FakeSize = default(long);
			FakeSize = 0;
			self.DSRawReadBlock(-1, -1, Stream, ref FakeSize, Obj, Data, ProgressFunc);
		}

		/// <summary>
		/// Copies on the server: a PUT to the destination URL with an X-Copy-From header naming the
		/// source as "container/object", where only 201 counts as success. The fresh destination
		/// info is then returned via AcquireObject and belongs to the caller. Without copy params,
		/// the copy stays in the source object's container under the first free name from
		/// GetCopyName.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSRawCopyObject(
			TElCustomDataStorageObject Obj, object Data, byte[] SecMetadata, bool PreserveMetadata,
			TSBDataStorageProgressFunc ProgressFunc)
		{
			var self = this;
			int i;
			var CustomHeaders = default(TElStringList);
			var SourceContainer = default(TElOpenStackSwiftDataStorageContainer);
			var SourceName = default(string);
			var DestName = default(string);
			var DestContainer = default(TElOpenStackSwiftDataStorageContainer);
			var DestURL = default(string);
			var Obj1 = default(TElOpenStackSwiftDataStorageObject);

			if (FEmbeddedMetadataMode && (((SecMetadata != null) ? ((Array)SecMetadata).Length : 0) > 0))
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F803,
					"Attempt to access metadata files in embedded metadata mode");
			}

			self.DSStartOperation(TSBDataStorageOperation.dsoCopy);

			if (Data is TElOpenStackSwiftObjectCopyParams)
			{
				SourceContainer = (Data as TElOpenStackSwiftObjectCopyParams).SrcContainer as TElOpenStackSwiftDataStorageContainer;
				SourceName = (Data as TElOpenStackSwiftObjectCopyParams).SrcObjName;
				DestContainer = (Data as TElOpenStackSwiftObjectCopyParams).DestContainer as TElOpenStackSwiftDataStorageContainer;
				DestName = (Data as TElOpenStackSwiftObjectCopyParams).DestObjName;
			}
			else
			{
				if (Obj is TElOpenStackSwiftDataStorageObject)
				{
					SourceContainer = (Obj as TElOpenStackSwiftDataStorageObject).Container as TElOpenStackSwiftDataStorageContainer;
					SourceName = (Obj as TElOpenStackSwiftDataStorageObject).Name;
					DestContainer = (Obj as TElOpenStackSwiftDataStorageObject).Container as TElOpenStackSwiftDataStorageContainer;
					// Each candidate is probed with ObjectExists, which lists the container by
					// prefix. For example, "a.txt" tries "a.txt.copy", then "a.txt.copy.1",
					// "a.txt.copy.2" and so on until one is free.
					bool found = false;
					i = 0;
					do
					{
						DestName = GetCopyName(SourceName, i);
						if (!self.ObjectExists(DestContainer, DestName))
						{
							found = true;
							break;
						}
						else
						{
							i++;
						}
					} while (!found);
				}
				else
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F806, "Bad parameters");
				}
			}

			// Validated here so that explicit destination names and generated copy names pass the
			// same checks.
			self.ValidateObjectName(DestName);

			DestURL = self.ComposeObjectUrl(DestContainer, DestName);

			CustomHeaders = new TElStringList();

			try
			{
				CustomHeaders.Add("X-Copy-From: " + TUtilsEncoding.URLEncode(SourceContainer.Name + "/"
					+ SourceName));
				self.PerformPut(DestURL, DestContainer.GetAccount().AuthorizationToken,
					CustomHeaders, "application/json", new [] {201});
				Obj1 = self.AcquireObject(DestContainer, DestName);

				return Obj1;
			}
			finally
			{
				object tmp3_ = CustomHeaders;
				TBytesUtils.FreeAndNil(ref tmp3_);
				CustomHeaders = (TElStringList)tmp3_;
			}
		}

		/// <summary>
		/// Reads secure metadata from the FSecMetadataID header through a HEAD, which is only
		/// possible when embedded metadata mode is off. The target comes from Obj first, then from
		/// base params, then from read params. The method returns true after the header text has
		/// been converted into SecMetadata.
		/// </summary>
		protected internal override bool DSGetSecMetadata(TElCustomDataStorageObject Obj,
			object Data, ref byte[] SecMetadata)
		{
			var self = this;
			var Container = default(TElOpenStackSwiftDataStorageContainer);
			var ObjectName = default(string);
			int iRead;
			var Info = default(TElOpenStackSwiftDataStorageObject);
			var result = false;

			if (FEmbeddedMetadataMode)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F803,
					"Attempt to access metadata files in embedded metadata mode");
			}
			else
			{
				self.DSStartOperation(TSBDataStorageOperation.dsoReadInfo);

				if (Obj is TElOpenStackSwiftDataStorageObject)
				{
					Container = (Obj as TElOpenStackSwiftDataStorageObject).Container as TElOpenStackSwiftDataStorageContainer;
					ObjectName = (Obj as TElOpenStackSwiftDataStorageObject).Name;
				}
				else
				{
					if (Data is TElOpenStackSwiftBaseParams)
					{
						Container = (Data as TElOpenStackSwiftBaseParams).Container as TElOpenStackSwiftDataStorageContainer;
						ObjectName = (Data as TElOpenStackSwiftBaseParams).ObjectName;
					}
					else
					{
						if (Data is TElOpenStackSwiftObjectReadParams)
						{
							Container =
								(Data as TElOpenStackSwiftObjectReadParams).Container as TElOpenStackSwiftDataStorageContainer;
							ObjectName = (Data as TElOpenStackSwiftObjectReadParams).ObjectName;
						}
						else
						{
							throw new EElOpenStackSwiftDataStorageError(
								0x1F806, "Bad parameters");
						}
					}
				}

				result = true;
				SecMetadata = TBytesUtils.EmptyArray();

				try
				{
					Info = self.GetObjectInfo(Container, ObjectName);
					try
					{
						if (Info != null)
						{
							iRead = 0;
							TBytesUtils.StringToBinary(
								Info.Info.ValueByName(FSecMetadataID), ref SecMetadata, ref iRead);
							TBytesUtils.SetLength(ref SecMetadata, iRead);
							TBytesUtils.StringToBinary(
								Info.Info.ValueByName(FSecMetadataID), ref SecMetadata, ref iRead);
							TBytesUtils.SetLength(ref SecMetadata, iRead);
						}
					}
					finally
					{
						object tmp2_ = Info;
						TBytesUtils.FreeAndNil(ref tmp2_);
						Info = (TElOpenStackSwiftDataStorageObject)tmp2_;
					}
				}
				catch (Exception E1)
				{
					// DefaultExceptionHandler decides whether the error is rethrown. If it is not,
					// the method returns false and still finishes the operation.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E1, self.InternalObjectID))
					{
						throw;
					}

					result = false;
				}

				self.DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
				return result;
			}
		}

		/// <summary>
		/// Secure metadata cannot be set on its own; it is only written with the object body in
		/// UploadObject.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] SecMetadata, TElCustomDataStorageObject Obj,
			object Data)
		{
			throw new EElOpenStackSwiftDataStorageError(0x1F802, "Unsupported operation");
		}

		/// <summary>
		/// Defaults: embedded metadata mode is on and Overwrite is off, so CreateObject checks for
		/// an existing object first. No HTTP client is assigned, so any request raises in
		/// CheckTransport until HTTPClient is set.
		/// </summary>
		public TElOpenStackSwiftDataStorage()
		{
			FKeystoneURL = "http://localhost/identity";
			FUserName = TStringUtils.EmptyString;
			FUserId = TStringUtils.EmptyString;
			FDomainName = TStringUtils.EmptyString;
			FDomainId = TStringUtils.EmptyString;
			FPassword = TStringUtils.EmptyString;
			FTokenId = TStringUtils.EmptyString;
			FAuthorizationToken = TStringUtils.EmptyString;
			FSecMetadataID = "eldosdefsecinfo";
			FHttpClient = null;
			FHttpOutput = null;
			FOverwrite = false;
			FEmbeddedMetadataMode = true;
		}

		/// <summary>
		/// Always authenticates by user name plus domain, since an empty user id is passed. On
		/// success the token, its expiry and FUserId are replaced.
		/// </summary>
		public void AuthorizeByPassword()
		{
			var self = this;
			FAuthorizationToken = self.InternalAutorize(
				TStringUtils.EmptyString, TStringUtils.EmptyString, FUserName, FDomainId, FDomainName, FPassword,
				TStringUtils.EmptyString, ref FTokenExpiresAt);
		}

		/// <summary>
		/// Exchanges the existing FTokenId for a new token. No user name, domain or password is
		/// sent.
		/// </summary>
		public void AuthorizeByToken()
		{
			var self = this;
			FAuthorizationToken = self.InternalAutorize(FTokenId,
				TStringUtils.EmptyString, TStringUtils.EmptyString, TStringUtils.EmptyString,
				TStringUtils.EmptyString, TStringUtils.EmptyString, TStringUtils.EmptyString, ref FTokenExpiresAt);
		}

		/// <summary>
		/// The buffer is detached from the client before it is freed, and the connection is closed.
		/// The token and its expiry are cleared. FUserId is kept.
		/// </summary>
		public void CloseSession()
		{
			if (FHttpClient != null)
			{
				FHttpClient.OutputStream = null;
				FHttpClient.Close(false);
			}

			object tmp0_ = FHttpOutput;
			TBytesUtils.FreeAndNil(ref tmp0_);
			FHttpOutput = (MemoryStream)tmp0_;
			FAuthorizationToken = TStringUtils.EmptyString;
			FTokenExpiresAt = TBytesUtils.EmptyDateTime();
		}

		/// <summary>
		/// Queries Keystone for object-store services using the session token. For each service
		/// object it then requests that service's public endpoints and adds the service, with its
		/// first enabled endpoint, to Services. A service with no enabled endpoint is not added. A
		/// reply without a "services" array raises.
		/// </summary>
		public void ListServices(TElOpenStackSwiftDataStorageServiceList Services)
		{
			var self = this;
			int i;
			int j;
			CheckTransport();

			var url =
				self.NormalURL(FKeystoneURL) + "/v3/services?" +
				"type=object-store";
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			FHttpClient.RequestParameters.CustomHeaders.Add("X-Auth-Token:" + FAuthorizationToken);
			FHttpClient.RequestParameters.ContentType = "application/json";
			try
			{
				FHttpClient.Get(url);
			}
			finally
			{
				FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
			}

			var sID = default(string);
			var sName = default(string);
			var sDescription = default(string);
			var bEnabled = default(bool);

			var Response = self.ParseResponse();
			var SrvList = default(TElJsonEntity);
			var EndpointList = default(TElJsonArray);
			var Tmp = default(TElJsonArray);
			try
			{
				if (FHttpClient.ServerStatusCode != 200)
				{
					if (Response == null)
					{
						throw new EElOpenStackSwiftServerError(FHttpClient.ServerStatusCode,
							FHttpClient.ServerReasonPhrase);
					}
					else
					{
						throw new EElOpenStackSwiftServerError(FHttpClient.ServerStatusCode,
							FHttpClient.ServerReasonPhrase, Response);
					}
				}

				if (!((Response is TElJsonObject)))
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}

				Tmp = (Response as TElJsonObject).GetArrayIfExists("services");
				if (Tmp != null)
				{
					int iLen;
					iLen = Tmp.Length - 1;
					i = 0;
					if (i <= iLen)
					{
						iLen++;
						do
						{
							if ((Tmp[i] is TElJsonObject))
							{
								sID = (Tmp[i] as TElJsonObject).GetStringValue("id", TStringUtils.EmptyString);
								sName = (Tmp[i] as TElJsonObject).GetStringValue("name", TStringUtils.EmptyString);
								sDescription = (Tmp[i] as TElJsonObject).GetStringValue("description",
									TStringUtils.EmptyString);
								bEnabled = (Tmp[i] as TElJsonObject).GetBooleanValue("enabled", false);
								// The buffer is cleared by hand because CheckTransport is not
								// called again inside the loop. The custom headers, including the
								// token, are reused from the first request.
								TStreamUtils.StreamClear(FHttpOutput);
								url =
									self.NormalURL(FKeystoneURL) + "/v3/endpoints?service_id=" + sID + "&" +
									"interface=public";
								FHttpClient.RequestParameters.ContentType = "application/json";
								try
								{
									FHttpClient.Get(url);
								}
								finally
								{
									FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
								}

								SrvList = self.ParseResponse();
								try
								{
									if (FHttpClient.ServerStatusCode != 200)
									{
										if (SrvList == null)
										{
											throw new EElOpenStackSwiftServerError(
												FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
										}
										else
										{
											throw new EElOpenStackSwiftServerError(
												FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase, SrvList);
										}
									}

									if (!((SrvList is TElJsonObject)))
									{
										throw new EElOpenStackSwiftDataStorageError(0x1F824,
											"Invalid JSON response");
									}

									EndpointList = (SrvList as TElJsonObject).GetArrayIfExists("endpoints");
									if (EndpointList != null)
									{
										int iLen1;
										iLen1 = EndpointList.Length - 1;
										j = 0;
										if (j <= iLen1)
										{
											iLen1++;
											do
											{
												if ((EndpointList[j] is TElJsonObject) &&
													((EndpointList[j] as TElJsonObject)
													 .GetBooleanValue("enabled", false)))
												{
													if (Services != null)
													{
														var tmp0_ = (EndpointList[j] as TElJsonObject);
														Services.AddService(
															sID, sName, sDescription, bEnabled, tmp0_
															.GetStringValue("id", TStringUtils.EmptyString),
															tmp0_.GetStringValue(
																"region_id", TStringUtils.EmptyString),
															tmp0_.GetStringValue("region", TStringUtils.EmptyString),
															tmp0_.GetStringValue("url", TStringUtils.EmptyString)
															);
													}

													break;
												}

												j++;
											} while (j != iLen1);
										}

										object tmp1_ = EndpointList;
										TBytesUtils.FreeAndNil(ref tmp1_);
										EndpointList = (TElJsonArray)tmp1_;
									}
								}
								finally
								{
								}
							}

							i++;
						} while (i != iLen);
					}
				}
				else
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}
			}
			finally
			{
				object tmp_ = Response;
				TBytesUtils.FreeAndNil(ref tmp_);
				Response = (TElJsonEntity)tmp_;
			}
		}

		/// <summary>
		/// Lists the projects of the user recorded by the last authorization and adds each one to
		/// Accounts as an account. Entries that are not JSON objects are skipped, and a reply
		/// without a "projects" array raises.
		/// </summary>
		public void ListAccounts(TElOpenStackSwiftDataStorageAccountList Accounts)
		{
			var self = this;
			int i;
			CheckTransport();

			var url =
				self.NormalURL(FKeystoneURL) + "/v3/users/" + FUserId + "/projects";
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			FHttpClient.RequestParameters.CustomHeaders.Add("X-Auth-Token:" + FAuthorizationToken);
			FHttpClient.RequestParameters.ContentType = "application/json";
			try
			{
				FHttpClient.Get(url);
			}
			finally
			{
				FHttpClient.RequestParameters.ContentType = TStringUtils.EmptyString;
			}

			var Response = self.ParseResponse();
			try
			{
				if (FHttpClient.ServerStatusCode != 200)
				{
					if (Response == null)
					{
						throw new EElOpenStackSwiftServerError(FHttpClient.ServerStatusCode,
							FHttpClient.ServerReasonPhrase);
					}
					else
					{
						throw new EElOpenStackSwiftServerError(FHttpClient.ServerStatusCode,
							FHttpClient.ServerReasonPhrase, Response);
					}
				}

				if (!((Response is TElJsonObject)))
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}

				var Tmp = (Response as TElJsonObject).GetArrayIfExists("projects");
				if (Tmp != null)
				{
					int iLen;
					iLen = Tmp.Length - 1;
					i = 0;
					if (i <= iLen)
					{
						iLen++;
						do
						{
							if ((Tmp[i] is TElJsonObject))
							{
								if (Accounts != null)
								{
									Accounts.AddAccount((Tmp[i] as TElJsonObject)
										.GetStringValue("id", TStringUtils.EmptyString),
										(Tmp[i] as TElJsonObject).GetStringValue("name", TStringUtils.EmptyString),
										(Tmp[i] as TElJsonObject).GetStringValue("description",
											TStringUtils.EmptyString),
										(Tmp[i] as TElJsonObject).GetBooleanValue("enabled", false),
										(Tmp[i] as TElJsonObject).GetStringValue("domain_id",
											TStringUtils.EmptyString),
										(Tmp[i] as TElJsonObject).GetStringValue("parent_id",
											TStringUtils.EmptyString)
										);
								}
							}

							i++;
						} while (i != iLen);
					}
				}
				else
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}
			}
			finally
			{
				object tmp_ = Response;
				TBytesUtils.FreeAndNil(ref tmp_);
				Response = (TElJsonEntity)tmp_;
			}
		}

		/// <summary>
		/// Confirms the container exists with a prefix listing, then builds a container object and
		/// loads its ACLs and metadata with a HEAD. The caller owns the result and releases it with
		/// ReleaseContainer.
		/// </summary>
		public TElOpenStackSwiftDataStorageContainer AcquireContainer(TElOpenStackSwiftDataStorageService
				Service, TElOpenStackSwiftDataStorageAccount Account, string ContainerName)
		{
			var self = this;
			var result = default(TElOpenStackSwiftDataStorageContainer);
			if (self.ContainerExists(Service, Account, ContainerName))
			{
				result = new TElOpenStackSwiftDataStorageContainer(this, Service, Account);
				result.FName = ContainerName;
				self.RefreshContainerMetadata(ref result);
			}
			else
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F80A, "Container does not exist");
			}

			return result;
		}

		/// <summary>
		/// Frees the container object and sets the caller's reference to null.
		/// </summary>
		public void ReleaseContainer(ref TElOpenStackSwiftDataStorageContainer Container)
		{
			object tmp0_ = Container;
			TBytesUtils.FreeAndNil(ref tmp0_);
			Container = (TElOpenStackSwiftDataStorageContainer)tmp0_;
		}

		public void ListContainers(TElOpenStackSwiftDataStorageContainerList Containers,
			TElOpenStackSwiftDataStorageService Service, TElOpenStackSwiftDataStorageAccount Account)
		{
			var self = this;
			self.ListContainers(Containers, Service, Account, TStringUtils.EmptyString);
		}

		/// <summary>
		/// Lists the account's containers as JSON, optionally filtered by prefix. The service and
		/// account are checked and the account token refreshed first. Both 200 and 204 are
		/// accepted.
		/// </summary>
		public void ListContainers(TElOpenStackSwiftDataStorageContainerList Containers
			, TElOpenStackSwiftDataStorageService Service, TElOpenStackSwiftDataStorageAccount Account,
			string Prefix)
		{
			var self = this;
			var url = default(string);
			var Listing = default(TElJsonEntity);
			if (Service == null)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F846, "OpenStackSwift service component not found");
			}

			if (Account == null)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F847, "OpenStackSwift account component not found");
			}

			Account.RefreshToken(true);

			url = self.ComposeAccountUrl(Service, Account) + "?" + "format=json";

			if (!TStringUtils.StringIsEmpty(Prefix))
			{
				url = url + "&prefix=" + TUtilsEncoding.URLEncode(Prefix);
			}

			Listing = self.PerformGet(url, Account.AuthorizationToken, null, "application/json",
				new [] {200, 204});

			try
			{
				// A null listing is allowed, because a 204 reply has no body.
				if ((Listing != null) && !(Listing is TElJsonArray))
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}

				if ((Containers != null) && (Listing != null))
				{
					Containers.LoadFromJSON(Listing as TElJsonArray, Service, Account);
				}
				else if (Containers != null)
				{
					// An empty answer (204) lists no containers.
					Containers.Clear();
				}
			}
			finally
			{
				object tmp0_ = Listing;
				TBytesUtils.FreeAndNil(ref tmp0_);
				Listing = (TElJsonEntity)tmp0_;
			}
		}

		public void ListContainers(TElStringList Containers, TElOpenStackSwiftDataStorageService Service,
			TElOpenStackSwiftDataStorageAccount Account)
		{
			var self = this;
			self.ListContainers(Containers, Service, Account, TStringUtils.EmptyString);
		}

		/// <summary>
		/// Names are appended to Containers; entries already in the list are kept.
		/// </summary>
		public void ListContainers(TElStringList Containers, TElOpenStackSwiftDataStorageService Service,
			TElOpenStackSwiftDataStorageAccount Account, string Prefix)
		{
			var self = this;
			int i;
			var List = default(TElOpenStackSwiftDataStorageContainerList);

			List = new TElOpenStackSwiftDataStorageContainerList(this);
			try
			{
				self.ListContainers(List, Service, Account, Prefix);
				if (Containers != null)
				{
					int iLen;
					iLen = List.Count - 1;
					i = 0;
					if (i <= iLen)
					{
						iLen++;
						do
						{
							Containers.Add(List[i].Name);
							i++;
						} while (i != iLen);
					}
				}
			}
			finally
			{
				object tmp4_ = List;
				TBytesUtils.FreeAndNil(ref tmp4_);
				List = (TElOpenStackSwiftDataStorageContainerList)tmp4_;
			}
		}

		public string[] ListContainers(TElOpenStackSwiftDataStorageService Service,
			TElOpenStackSwiftDataStorageAccount Account)
		{
			var self = this;
			var result = self.ListContainers(Service, Account, TStringUtils.EmptyString);
			return result;
		}

		/// <summary>
		/// Returns the container names as an array sized to the listing.
		/// </summary>
		public string[] ListContainers(TElOpenStackSwiftDataStorageService Service,
			TElOpenStackSwiftDataStorageAccount Account, string Prefix)
		{
			var self = this;
			int i;
			var List = default(TElOpenStackSwiftDataStorageContainerList);
			var result = default(string[]);
			List = new TElOpenStackSwiftDataStorageContainerList(this);
			try
			{
				self.ListContainers(List, Service, Account, Prefix);
				TBytesUtils.SetLength(ref result, List.Count);
				int iLen;
				iLen = List.Count - 1;
				i = 0;
				if (i <= iLen)
				{
					iLen++;
					do
					{
						result[i] = List[i].Name;
						i++;
					} while (i != iLen);
				}
			}
			finally
			{
				object tmp4_ = List;
				TBytesUtils.FreeAndNil(ref tmp4_);
				List = (TElOpenStackSwiftDataStorageContainerList)tmp4_;
			}

			return result;
		}

		public TElOpenStackSwiftDataStorageContainer CreateContainer(
			TElOpenStackSwiftDataStorageService Service, TElOpenStackSwiftDataStorageAccount Account,
			string ContainerName)
		{
			var self = this;
			var result = self.CreateContainer(Service, Account, ContainerName, TStringUtils.EmptyString,
				TStringUtils.EmptyString, null);
			return result;
		}

		/// <summary>
		/// Validates the name before any network call, then sends a PUT carrying optional read and
		/// write ACL headers and one X-Container-Meta header per Info entry. Both 201 and 202 are
		/// accepted. The container is then fetched back through AcquireContainer, which costs a
		/// listing and a HEAD.
		/// </summary>
		public TElOpenStackSwiftDataStorageContainer CreateContainer(
			TElOpenStackSwiftDataStorageService Service, TElOpenStackSwiftDataStorageAccount Account,
			string ContainerName, string ReadACL, string WriteACL, TElOpenStackSwiftInfo Info)
		{
			var self = this;
			int i;
			var url = default(string);
			var headers = new TElStringList();
			try
			{
				if (Service == null)
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F846,
						"OpenStackSwift service component not found");
				}

				if (Account == null)
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F847, "OpenStackSwift account component not found");
				}

				self.ValidateContainerName(ContainerName);

				Account.RefreshToken(true);
				url = self.ComposeContainerUrl(Service, Account, ContainerName);

				if (!TStringUtils.StringIsEmpty(ReadACL))
				{
					headers.Add("X-Container-Read: " + ReadACL);
				}

				if (!TStringUtils.StringIsEmpty(WriteACL))
				{
					headers.Add("X-Container-Write: " + WriteACL);
				}

				if (Info != null)
				{
					int iLen;
					iLen = Info.Count - 1;
					i = 0;
					if (i <= iLen)
					{
						iLen++;
						do
						{
							headers.Add("X-Container-Meta-"
								+ Info[i] + ": " + Info.get_Values(i));
							i++;
						} while (i != iLen);
					}
				}

				self.PerformPut(url, Account.AuthorizationToken, headers, "application/json", 
					new []{201, 202});
			}
			finally
			{
				object tmp0_ = headers;
				TBytesUtils.FreeAndNil(ref tmp0_);
				headers = (TElStringList)tmp0_;
			}

			return self.AcquireContainer(Service, Account, ContainerName);
		}

		/// <summary>
		/// Reloads the container's ACLs and metadata with a HEAD, where only 204 counts as success.
		/// Info is cleared first, then refilled from the X-Container-Meta-* headers with their
		/// 17-character prefix removed. For example, "X-Container-Meta-Owner: ops" becomes
		/// Owner=ops.
		/// </summary>
		public void RefreshContainerMetadata(ref TElOpenStackSwiftDataStorageContainer Container)
		{
			var self = this;
			int i;
			var url = default(string);
			var sName = default(string);
			var sLine = default(string);
			var arrTmp = default(string[]);

			CheckTransport();
			if (Container.GetService() == null)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F846, "OpenStackSwift service component not found");
			}

			if (Container.GetAccount() == null)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F847, "OpenStackSwift account component not found");
			}

			Container.GetAccount().RefreshToken(true);
			url = self.ComposeContainerUrl(Container.GetService(), Container.GetAccount(), Container.Name);
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			FHttpClient.RequestParameters.CustomHeaders.Add("X-Auth-Token: "
				+ Container.GetAccount().AuthorizationToken);
			FHttpClient.Head(url);
			if (FHttpClient.ServerStatusCode != 204)
			{
				throw new EElOpenStackSwiftServerError(
					FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
			}

			Container.FACLRead = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "X-Container-Read");
			Container.FACLWrite = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "X-Container-Write");
			Container.Info.Clear();

			int iLen;
			iLen = FHttpClient.ResponseHeaders.Count - 1;
			i = 0;
			if (i <= iLen)
			{
				iLen++;
				do
				{
					sLine = FHttpClient.ResponseHeaders[i];
					if (TStringUtils.StringStartsWith(sLine, "X-Container-Meta-", true))
					{
						arrTmp = TStringUtils.StringSplit(sLine, ':');
						if (((arrTmp != null) ? ((Array)arrTmp).Length : 0) == 2)
						{
							sName = TStringUtils.StringTrim(
								TStringUtils.StringSubstring(arrTmp[0], 17));
							Container.Info.Add(sName, TStringUtils.StringTrim(arrTmp[1]));
						}
					}

					i++;
				} while (i != iLen);
			}
		}

		/// <summary>
		/// Deletes a container by URL. Any status other than 204 raises.
		/// </summary>
		public void DeleteContainer(TElOpenStackSwiftDataStorageService Service,
			TElOpenStackSwiftDataStorageAccount Account, string ContainerName)
		{
			var self = this;
			var url = default(string);
			if (Service == null)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F846, "OpenStackSwift service component not found");
			}

			if (Account == null)
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F847, "OpenStackSwift account component not found");
			}			
			
			Account.RefreshToken(true);
			url = self.ComposeContainerUrl(Service, Account, ContainerName);
			self.PerformDelete(url, Account.AuthorizationToken, 204);
		}

		/// <summary>
		/// If the delete raises, the container object is not released and the caller's reference
		/// stays valid.
		/// </summary>
		public void DeleteContainer(ref TElOpenStackSwiftDataStorageContainer Container)
		{
			var self = this;
			self.DeleteContainer(Container.GetService(), Container.GetAccount(), Container.Name);
			self.ReleaseContainer(ref Container);
		}

		/// <summary>
		/// Uses the name as a listing prefix, then requires an exact match. For example, a prefix
		/// "photos" may list "photos" and "photos-old", but only an entry equal to ContainerName
		/// counts.
		/// </summary>
		public bool ContainerExists(TElOpenStackSwiftDataStorageService Service,
			TElOpenStackSwiftDataStorageAccount Account, string ContainerName)
		{
			var self = this;
			int i;
			var List = default(TElOpenStackSwiftDataStorageContainerList);
			List = new TElOpenStackSwiftDataStorageContainerList(this);
			var result = false;
			try
			{
				self.ListContainers(List, Service, Account, ContainerName);
				int iLen;
				iLen = List.Count - 1;
				i = 0;
				if (i <= iLen)
				{
					iLen++;
					do
					{
						if (TStringUtils.StringEquals(List[i].Name, ContainerName))
						{
							result = true;
							break;
						}

						i++;
					} while (i != iLen);
				}
			}
			finally
			{
				object tmp4_ = List;
				TBytesUtils.FreeAndNil(ref tmp4_);
				List = (TElOpenStackSwiftDataStorageContainerList)tmp4_;
			}

			return result;
		}

		public bool ContainerExists(TElOpenStackSwiftDataStorageContainer Container)
		{
			var self = this;
			var result = self.ContainerExists(Container.GetService(), Container.GetAccount(), Container.Name);
			return result;
		}

		/// <summary>
		/// Sends a POST that can set ACLs, add or replace metadata, and remove metadata. Each name
		/// in RemoveInfoNames is sent with an empty value, for example "X-Container-Meta-Owner: ".
		/// Empty ACL strings add no header. The container object's cached fields are not reloaded;
		/// RefreshContainerMetadata does that.
		/// </summary>
		public void UpdateContainer(ref TElOpenStackSwiftDataStorageContainer Container, string ReadACL,
			string WriteACL, TElOpenStackSwiftInfo Info, TElStringList RemoveInfoNames)
		{
			var self = this;
			int i;
			var url = default(string);
			var headers = new TElStringList();
			try
			{
				if (Container.GetService() == null)
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F846,
						"OpenStackSwift service component not found");
				}

				if (Container.GetAccount() == null)
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F847,
						"OpenStackSwift account component not found");
				}

				Container.GetAccount().RefreshToken(true);
				url = self.ComposeContainerUrl(Container.GetService(), Container.GetAccount(), Container.Name);

				if (!TStringUtils.StringIsEmpty(ReadACL))
				{
					headers.Add("X-Container-Read: " + ReadACL);
				}

				if (!TStringUtils.StringIsEmpty(WriteACL))
				{
					headers.Add("X-Container-Write: " + WriteACL);
				}

				int iLen;
				if (Info != null)
				{
					iLen = Info.Count - 1;
					i = 0;
					if (i <= iLen)
					{
						iLen++;
						do
						{
							headers.Add("X-Container-Meta-" + Info[i] + ": " + Info.get_Values(i));
							i++;
						} while (i != iLen);
					}
				}

				if (RemoveInfoNames != null)
				{
					iLen = RemoveInfoNames.Count - 1;
					i = 0;
					if (i <= iLen)
					{
						iLen++;
						do
						{
							headers.Add("X-Container-Meta-" + RemoveInfoNames[i] + ": ");
							i++;
						} while (i != iLen);
					}
				}

				self.PerformPost(url, Container.GetAccount().AuthorizationToken, headers, "application/json", 204);
			}
			finally
			{
				object tmp2_ = headers;
				TBytesUtils.FreeAndNil(ref tmp2_);
				headers = (TElStringList)tmp2_;
			}
		}
		
		/// <summary>
		/// Goes through DSAcquireObject, and so through a HEAD, and the caller owns the returned
		/// object. The temporary params are freed either way.
		/// </summary>
		public TElOpenStackSwiftDataStorageObject AcquireObject(TElOpenStackSwiftDataStorageContainer Container
			, string ObjName)
		{
			var self = this;
			var Data = new TElOpenStackSwiftBaseParams(Container, ObjName);
			try
			{
				var result = self.DSAcquireObject(Data) as TElOpenStackSwiftDataStorageObject;
				return result;
			}
			finally
			{
				object tmp3_ = Data;
				TBytesUtils.FreeAndNil(ref tmp3_);
				Data = (TElOpenStackSwiftBaseParams)tmp3_;
			}
		}

		public void List(TElOpenStackSwiftDataStorageContainer Container, TElDataStorageObjectList Objects)
		{
			var self = this;
			self.List(Container, Objects, TStringUtils.EmptyString, TStringUtils.EmptyString, -1);
		}

		/// <summary>
		/// Lists one page through DSList. A MaxCount of -1 or 0 omits the limit, so the server's
		/// default page size applies.
		/// </summary>
		public void List(TElOpenStackSwiftDataStorageContainer Container
			, TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount)
		{
			var self = this;
			var Data = new TElOpenStackSwiftObjectListParams(Container, Prefix, Delimiter, MaxCount);
			try
			{
				self.DSList(Data, Objects);
			}
			finally
			{
				object tmp4_ = Data;
				TBytesUtils.FreeAndNil(ref tmp4_);
				Data = (TElOpenStackSwiftObjectListParams)tmp4_;
			}
		}

		public string[] List(TElOpenStackSwiftDataStorageContainer Container
			)
		{
			var self = this;
			var result = self.List(Container, TStringUtils.EmptyString, TStringUtils.EmptyString, -1);
			return result;
		}

		/// <summary>
		/// Returns the names of the listed objects as an array.
		/// </summary>
		public string[] List(TElOpenStackSwiftDataStorageContainer Container
			, string Prefix, string Delimiter, int MaxCount)
		{
			var self = this;
			int i;
			var List = default(TElDataStorageObjectList);
			var result = default(string[]);
			List = new TElDataStorageObjectList();
			try
			{
				self.List(Container, List, Prefix, Delimiter, MaxCount);
				TBytesUtils.SetLength(ref result, List.Count);
				int iLen;
				iLen = List.Count - 1;
				i = 0;
				if (i <= iLen)
				{
					iLen++;
					do
					{
						result[i] = List[i].Name;
						i++;
					} while (i != iLen);
				}
			}
			finally
			{
				object tmp4_ = List;
				TBytesUtils.FreeAndNil(ref tmp4_);
				List = (TElDataStorageObjectList)tmp4_;
			}

			return result;
		}

		public TElOpenStackSwiftDataStorageListState ListInit(TElOpenStackSwiftDataStorageContainer
			Container)
		{
			var self = this;
			var result = self.ListInit(Container, TStringUtils.EmptyString, TStringUtils.EmptyString);
			return result;
		}

		/// <summary>
		/// Creates a paging state only; no request is sent until ListNext.
		/// </summary>
		public TElOpenStackSwiftDataStorageListState ListInit(
			TElOpenStackSwiftDataStorageContainer Container, string Prefix, string Delimiter)
		{
			var result = new TElOpenStackSwiftDataStorageListState(Container, Prefix, Delimiter);
			return result;
		}

		public void ListNext(TElOpenStackSwiftDataStorageListState State,
			TElDataStorageObjectList Objects)
		{
			var self = this;
			self.ListNext(State, Objects, -1);
		}

		/// <summary>
		/// Raises once the state reports completion. Otherwise it fetches the page that follows the
		/// state's marker, stores the new marker, and marks the state as executed.
		/// </summary>
		public void ListNext(TElOpenStackSwiftDataStorageListState State,
			TElDataStorageObjectList Objects, int MaxCount)
		{
			var self = this;
			var Data = default(TElOpenStackSwiftObjectListParams);
			if (State.Completed())
			{
				throw new EElOpenStackSwiftDataStorageError(0x1F807,
					"Listing has been completed by previous calls");
			}

			Data = new TElOpenStackSwiftObjectListParams(State.FContainer, State.FPrefix, State.FDelimiter, MaxCount,
				State.FLastObjectName);
			try
			{
				self.DSList(Data, Objects);
				State.FLastObjectName = Data.FLastObjectName;
				State.FExecuted = true;
			}
			finally
			{
				object tmp4_ = Data;
				TBytesUtils.FreeAndNil(ref tmp4_);
				Data = (TElOpenStackSwiftObjectListParams)tmp4_;
			}
		}

		public string[] ListNext(TElOpenStackSwiftDataStorageListState State)
		{
			var self = this;
			var result = self.ListNext(State, -1);
			return result;
		}

		/// <summary>
		/// The result array is sized from the page, then each object's name is copied in.
		/// </summary>
		public string[] ListNext(TElOpenStackSwiftDataStorageListState State, int MaxCount)
		{
			var self = this;
			int i;
			var List = default(TElDataStorageObjectList);
			var result = default(string[]);
			List = new TElDataStorageObjectList();
			try
			{
				self.ListNext(State, List, MaxCount);
				TBytesUtils.SetLength(ref result, List.Count);
				int iLen;
				iLen = (((result != null) ? ((Array)result).Length : 0)) - 1;
				i = 0;
				if (i <= iLen)
				{
					iLen++;
					do
					{
						result[i] = List[i].Name;
						i++;
					} while (i != iLen);
				}
			}
			finally
			{
				object tmp4_ = List;
				TBytesUtils.FreeAndNil(ref tmp4_);
				List = (TElDataStorageObjectList)tmp4_;
			}

			return result;
		}

		/// <summary>
		/// Frees the paging state and sets the caller's reference to null.
		/// </summary>
		public void ListFinal(ref TElOpenStackSwiftDataStorageListState State)
		{
			object tmp0_ = State;
			TBytesUtils.FreeAndNil(ref tmp0_);
			State = (TElOpenStackSwiftDataStorageListState)tmp0_;
		}

		public TElOpenStackSwiftDataStorageObject CreateObject(
			TElOpenStackSwiftDataStorageContainer Container, string ObjName)
		{
			var self = this;
			var result = self.CreateObject(Container, ObjName, TStringUtils.EmptyString,
				TStringUtils.EmptyString, null, null);
			return result;
		}

		public TElOpenStackSwiftDataStorageObject CreateObject(
			TElOpenStackSwiftDataStorageContainer Container, string ObjName,
			TElCustomDataStorageSecurityHandler Handler)
		{
			var self = this;
			var result = self.CreateObject(Container, ObjName, TStringUtils.EmptyString,
				TStringUtils.EmptyString, null, Handler);
			return result;
		}

		public TElOpenStackSwiftDataStorageObject CreateObject(
			TElOpenStackSwiftDataStorageContainer Container, string ObjName, string ContentType,
			string ContentDisposition, TElOpenStackSwiftInfo Info)
		{
			var self = this;
			var result = self.CreateObject(Container, ObjName, ContentType, ContentDisposition, Info, null);
			return result;
		}

		/// <summary>
		/// With Overwrite off, an existing object raises first. A zero-byte object is then written
		/// from an empty MemoryStream through WriteObject and read back with AcquireObject; the
		/// caller owns the result.
		/// </summary>
		public TElOpenStackSwiftDataStorageObject CreateObject(
			TElOpenStackSwiftDataStorageContainer Container, string ObjName, string ContentType,
			string ContentDisposition, TElOpenStackSwiftInfo Info, TElCustomDataStorageSecurityHandler Handler)
		{
			var self = this;
			if (!FOverwrite)
			{
				if (self.ObjectExists(Container, ObjName))
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F808, "Object already exists");
				}
			}

			var tmpStm = new MemoryStream();
			try
			{
				self.WriteObject(Container, ObjName, tmpStm, ContentType, ContentDisposition, Info, Handler);
				var result = self.AcquireObject(Container, ObjName);
				return result;
			}
			finally
			{
				object tmp3_ = tmpStm;
				TBytesUtils.FreeAndNil(ref tmp3_);
				tmpStm = (MemoryStream)tmp3_;
			}
		}

		/// <summary>
		/// Obj is null, so DSDeleteObject takes the target from the params and frees nothing.
		/// </summary>
		public void DeleteObject(TElOpenStackSwiftDataStorageContainer Container,
			string ObjName)
		{
			var self = this;
			var Data = new TElOpenStackSwiftBaseParams(Container, ObjName);
			try
			{
				TElCustomDataStorageObject Obj = null;
				self.DSDeleteObject(ref Obj, Data);
			}
			finally
			{
			}
		}

		/// <summary>
		/// After the delete, the object is released and the caller's reference set to null.
		/// </summary>
		public void DeleteObject(ref TElOpenStackSwiftDataStorageObject Obj)
		{
			var self = this;
			self.DeleteObject(Obj.Container, Obj.Name);

			TElCustomDataStorageObject tmp0_ = Obj;
			self.ReleaseObject(ref tmp0_);
			Obj = null;
		}

		/// <summary>
		/// Lists the container with ObjName as prefix and no limit, then requires an exact name
		/// match. For example, checking "a.txt" may also list "a.txt.copy", which does not count.
		/// </summary>
		public bool ObjectExists(TElOpenStackSwiftDataStorageContainer Container
			, string ObjName)
		{
			var self = this;
			int i;
			var List = default(TElDataStorageObjectList);
			List = new TElDataStorageObjectList();
			var result = false;
			try
			{
				self.List(Container, List, ObjName, TStringUtils.EmptyString, -1);
				int iLen;
				iLen = List.Count - 1;
				i = 0;
				if (i <= iLen)
				{
					iLen++;
					do
					{
						if (TStringUtils.StringEquals(List[i].Name, ObjName))
						{
							result = true;
							break;
						}

						i++;
					} while (i != iLen);
				}
			}
			finally
			{
				object tmp4_ = List;
				TBytesUtils.FreeAndNil(ref tmp4_);
				List = (TElDataStorageObjectList)tmp4_;
			}

			return result;
		}

		public bool ObjectExists(TElOpenStackSwiftDataStorageObject Obj)
		{
			var self = this;
			var result = self.ObjectExists(Obj.Container, Obj.Name);
			return result;
		}

		/// <summary>
		/// Copies a fresh HEAD result into Obj, replacing its cached size, dates, content type and
		/// metadata.
		/// </summary>
		public void RefreshObject(TElOpenStackSwiftDataStorageObject Obj)
		{
			var self = this;
			var tmp = self.GetObjectInfo(Obj.Container, Obj.Name);
			Obj.Assign(tmp);
		}

		public void WriteObject(TElOpenStackSwiftDataStorageContainer Container
			, string ObjName, Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			var self = this;
			self.WriteObject(Container, ObjName, Data, TStringUtils.EmptyString,
				TStringUtils.EmptyString, null, Handler);
		}

		/// <summary>
		/// Validates the name, then hands the stream to the base-class DSWriteObject with write
		/// params and the optional security handler.
		/// </summary>
		public void WriteObject(TElOpenStackSwiftDataStorageContainer Container
			, string ObjName, Stream Data, string ContentType, string ContentDisposition,
			TElOpenStackSwiftInfo Info, TElCustomDataStorageSecurityHandler Handler)
		{
			var self = this;
			var Params = default(TElOpenStackSwiftObjectWriteParams);
			self.ValidateObjectName(ObjName);

			Params = new TElOpenStackSwiftObjectWriteParams(Container, ObjName, ContentType,
				ContentDisposition, Info);
			try
			{
				self.DSWriteObject(Data, 0, null, Params, Handler);
			}
			finally
			{
				object tmp0_ = Params;
				TBytesUtils.FreeAndNil(ref tmp0_);
				Params = (TElOpenStackSwiftObjectWriteParams)tmp0_;
			}
		}

		public void WriteObject(TElOpenStackSwiftDataStorageObject Obj, Stream Data,
			TElCustomDataStorageSecurityHandler Handler)
		{
			var self = this;
			self.WriteObject(Obj.Container, Obj.Name, Data, TStringUtils.EmptyString,
				TStringUtils.EmptyString, null, Handler);
		}

		public void WriteObject(TElOpenStackSwiftDataStorageObject Obj, Stream Data,
			string ContentType, string ContentDisposition, TElOpenStackSwiftInfo Info,
			TElCustomDataStorageSecurityHandler
				Handler)
		{
			var self = this;
			self.WriteObject(Obj.Container, Obj.Name, Data, ContentType, ContentDisposition, Info, Handler);
		}

		/// <summary>
		/// Any security handler that the base read produces is freed here, because nothing keeps
		/// it.
		/// </summary>
		public void ReadObject(TElOpenStackSwiftDataStorageContainer Container, string ObjName, Stream Strm)
		{
			var self = this;
			var Params = default(TElOpenStackSwiftObjectReadParams);
			var H = default(TElCustomDataStorageSecurityHandler);
			Params = new TElOpenStackSwiftObjectReadParams(Container, ObjName);
			try
			{
				H = null;
				self.DSReadObject(Strm, null, Params, ref H);
				if (H != null)
				{
					object tmp1_ = H;
					TBytesUtils.FreeAndNil(ref tmp1_);
					H = (TElCustomDataStorageSecurityHandler)tmp1_;
				}
			}
			finally
			{
				object tmp0_ = Params;
				TBytesUtils.FreeAndNil(ref tmp0_);
				Params = (TElOpenStackSwiftObjectReadParams)tmp0_;
			}
		}

		/// <summary>
		/// The object's handler is passed in. If the read returns a different handler, the object's
		/// old handler is freed and the new one stored, so the object owns it from then on.
		/// </summary>
		public void ReadObject(TElOpenStackSwiftDataStorageObject Obj, Stream Strm)
		{
			var self = this;
			var Params = default(TElOpenStackSwiftObjectReadParams);
			TElCustomDataStorageSecurityHandler H;
			if (Obj.FHandler != null)
			{
				H = Obj.FHandler;
			}
			else
			{
				H = null;
			}

			Params = new TElOpenStackSwiftObjectReadParams(Obj.Container, Obj.Name);
			try
			{
				self.DSReadObject(Strm, Obj, Params, ref H);
				if (H != null && (H != Obj.FHandler))
				{
					if (Obj.FHandler != null)
					{
						object tmp1_ = Obj.FHandler;
						TBytesUtils.FreeAndNil(ref tmp1_);
						Obj.FHandler = (TElCustomDataStorageSecurityHandler)tmp1_;
					}

					Obj.FHandler = H;
				}
			}
			finally
			{
				object tmp0_ = Params;
				TBytesUtils.FreeAndNil(ref tmp0_);
				Params = (TElOpenStackSwiftObjectReadParams)tmp0_;
			}
		}

		/// <summary>
		/// Reads Size bytes from Offset, where -1 means not given, and frees any handler that the
		/// base read produces.
		/// </summary>
		public void ReadBlock(TElOpenStackSwiftDataStorageContainer Container, string ObjName, Stream Strm,
			long Offset, long Size, ref long Read)
		{
			var self = this;
			var Params = default(TElOpenStackSwiftObjectReadParams);
			var H = default(TElCustomDataStorageSecurityHandler);
			Params = new TElOpenStackSwiftObjectReadParams(Container, ObjName);
			try
			{
				H = null;
				self.DSReadBlock(Offset, Size, Strm, ref Read, null, Params, ref H);
				if (H != null)
				{
					object tmp1_ = H;
					TBytesUtils.FreeAndNil(ref tmp1_);
					H = (TElCustomDataStorageSecurityHandler)tmp1_;
				}
			}
			finally
			{
				object tmp0_ = Params;
				TBytesUtils.FreeAndNil(ref tmp0_);
				Params = (TElOpenStackSwiftObjectReadParams)tmp0_;
			}
		}

		/// <summary>
		/// Same handler ownership as ReadObject(Obj, Strm). The object itself is passed as the
		/// target.
		/// </summary>
		public void ReadBlock(TElOpenStackSwiftDataStorageObject Obj, Stream Strm, long Offset,
			long Size, ref long Read)
		{
			var self = this;
			var Params = default(TElOpenStackSwiftObjectReadParams);
			TElCustomDataStorageSecurityHandler H;
			if (Obj.FHandler != null)
			{
				H = Obj.FHandler;
			}
			else
			{
				H = null;
			}

			Params = new TElOpenStackSwiftObjectReadParams(Obj.Container, Obj.Name);
			try
			{
				self.DSReadBlock(Offset, Size, Strm, ref Read, Obj, null, ref H);
				if (H != null && (H != Obj.FHandler))
				{
					if (Obj.FHandler != null)
					{
						object tmp1_ = Obj.FHandler;
						TBytesUtils.FreeAndNil(ref tmp1_);
						Obj.FHandler = (TElCustomDataStorageSecurityHandler)tmp1_;
					}

					Obj.FHandler = H;
				}
			}
			finally
			{
				object tmp0_ = Params;
				TBytesUtils.FreeAndNil(ref tmp0_);
				Params = (TElOpenStackSwiftObjectReadParams)tmp0_;
			}
		}

		/// <summary>
		/// Copies to an explicit destination. An empty secure-metadata array is passed, so the
		/// embedded-mode check in DSRawCopyObject does not raise.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(TElOpenStackSwiftDataStorageContainer SourceContainer,
			string SourceObjName, TElOpenStackSwiftDataStorageContainer DestContainer,
			string DestObjName)
		{
			var self = this;
			var Params = default(TElOpenStackSwiftObjectCopyParams);
			Params = new TElOpenStackSwiftObjectCopyParams(SourceContainer, SourceObjName, DestContainer,
				DestObjName);
			try
			{
				return self.DSRawCopyObject(null, Params, TBytesUtils.EmptyArray(), true, null);
			}
			finally
			{
				object tmp3_ = Params;
				TBytesUtils.FreeAndNil(ref tmp3_);
				Params = (TElOpenStackSwiftObjectCopyParams)tmp3_;
			}
		}

		public string KeystoneURL
		{
			get { return FKeystoneURL; }
			set { FKeystoneURL = value; }
		}

		public string UserName
		{
			get { return FUserName; }
			set { FUserName = value; }
		}

		public string DomainName
		{
			get { return FDomainName; }
			set { FDomainName = value;}
		}

		public string DomainId
		{
			get { return FDomainId; }
			set { FDomainId = value;}
		}

		public string Password
		{
			get { return FPassword; }
			set { FPassword = value; }
		}

		public string TokenId
		{
			get { return FTokenId; }
			set { FTokenId = value; }
		}

		/// <summary>
		/// Read-only; set by a successful authorization.
		/// </summary>
		public string UserId
		{
			get { return FUserId; }
		}

		/// <summary>
		/// Read-only; holds the token from the last successful authorization, or empty after
		/// CloseSession.
		/// </summary>
		public string AuthorizationToken
		{
			get { return FAuthorizationToken; }
		}

		public DateTime TokenExpiresAt
		{
			get { return FTokenExpiresAt; }
		}

		/// <summary>
		/// Assigning through SetHttpClient makes sure the private buffer is detached from, and
		/// freed with respect to, the previous client.
		/// </summary>
		public TElHTTPSClient HTTPClient
		{
			get { return FHttpClient; }
			set
			{
				var self = this;
				self.SetHttpClient(value);
			}
		}

		public bool LiberalMode
		{
			get { return FLiberalMode; }
			set { FLiberalMode = value; }
		}

		/// <summary>
		/// Objects stored under a previous name are not seen as secured after this changes, because
		/// lookups use the current value.
		/// </summary>
		public string SecMetadataID
		{
			get { return FSecMetadataID; }
			set { FSecMetadataID = value;  }
		}

		public override bool Overwrite
		{
			get { return FOverwrite; }
			set { FOverwrite = value; }
		}

		/// <summary>
		/// Reading returns the field; any assignment raises.
		/// </summary>
		public override bool EmbeddedMetadataMode
		{
			get { return GetEmbeddedMetadataMode(); }
			set { SetEmbeddedMetadataMode(value); }
		}

		/// <summary>
		/// For example, "a.txt" with index 0 gives "a.txt.copy", and with index 2 gives
		/// "a.txt.copy.2".
		/// </summary>
		private static string GetCopyName(string OrigName, int NameIdx)
		{
			var result =
				(NameIdx == 0) ? OrigName + ".copy" : OrigName + ".copy." + TStringUtils.IntToStr(NameIdx);
			return result;
		}
	}
}
