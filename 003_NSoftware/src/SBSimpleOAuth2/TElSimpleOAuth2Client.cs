namespace SBSimpleOAuth2
{
	using System;
	using System.IO;
	using SBBaseClasses;
	using SBOAuth2;
	using SBStringList;
	using SBUtils;
	using SBTypes;
	using SBHTTPSClient;
	using SBEncoding;
	using SBStrUtils;
	using SBStreams;

	/// <summary>
	/// A simple OAuth2 client object.
	/// 
	/// </summary>
	/// <remarks>
	/// TElSimpleOAuth2Client object is capable of obtaining and managing OAuth2 access tokens.
	/// Depending on the OAuth2 flavor supported by a particular server at hand, obtaining a
	/// token may involve redirecting the user’s browser and monitoring HTTP traffic, managing
	/// temporary web server. TElSimpleOAuth2Client handles all of these tasks automatically,
	/// so that even an access token can be obtained by a single method call. 
	/// 
	/// </remarks>
	[PopulateAsyncMethods(true)]
	public class TElSimpleOAuth2Client : TSBComponentBase
	{
		/// <summary>
		/// Holds the value of the AccessToken property.
		/// </summary>
		protected internal string FAccessToken = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the AuthURL property.
		/// </summary>
		protected internal string FAuthURL = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the AutoRefresh property.
		/// </summary>
		protected internal bool FAutoRefresh = false;
		/// <summary>
		/// Holds the value of the CacheControl property.
		/// </summary>
		protected internal string FCacheControl = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the ClientID property.
		/// </summary>
		protected internal string FClientID = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the ClientSecret property.
		/// </summary>
		protected internal string FClientSecret = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the values of custom parameters.
		/// </summary>
		protected internal TElStringList FCustomParams;
		/// <summary>
		/// Holds the value of the ExpiresAt property.
		/// </summary>
		protected internal DateTime FExpiresAt = SBUtils.__Global.EmptyDateTime();
		/// <summary>
		/// Holds the value of the ExpiresIn property.
		/// </summary>
		protected internal int FExpiresIn = 0;
		/// <summary>
		/// Holds the value of the FailureResponse property.
		/// </summary>
		protected internal TElStringList FFailureResponse;
		/// <summary>
		/// Holds the value of the GrantType property.
		/// </summary>
		protected internal TSBOAuth2GrantType FGrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
		/// <summary>
		/// Holds the value of the HTTPClient property.
		/// </summary>
		protected internal TElHTTPSClient FHttpClient = null;
		/// <summary>
		/// Holds a pointer to the HTTP output stream.
		/// </summary>
		protected internal Stream FHttpOutput = null;
		/// <summary>
		/// Holds the value of the IDToken property.
		/// </summary>
		protected internal string FIdToken = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the OAuth2 client component.
		/// </summary>
		protected internal TElOAuth2Client FOAuthClient = null;
		/// <summary>
		/// Holds the value of the Password property.
		/// </summary>
		protected internal string FPassword = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the PKCEMode property.
		/// </summary>
		protected internal TSBOAuth2PKCEMode FPKCEMode = SBOAuth2.TSBOAuth2PKCEMode.pkceNone;
		/// <summary>
		/// Holds the value of the RedirectURL property.
		/// </summary>
		protected internal string FRedirectURL = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the RefreshToken property.
		/// </summary>
		protected internal string FRefreshToken = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the Scope property.
		/// </summary>
		protected internal string FScope = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the State property.
		/// </summary>
		protected internal string FState = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the SuccessResponse property.
		/// </summary>
		protected internal TElStringList FSuccessResponse;
		/// <summary>
		/// Holds the value of the Timeout property.
		/// </summary>
		protected internal int FTimeout = 120000;
		/// <summary>
		/// Holds the value of the TokenType property.
		/// </summary>
		protected internal string FTokenType = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the TokenURL property.
		/// </summary>
		protected internal string FTokenURL = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Holds the value of the Username property.
		/// </summary>
		protected internal string FUsername = SBStrUtils.__Global.EmptyString;
		/// <summary>
		/// Fires when the user authentication process requires the browser to be opened.
		/// </summary>
		/// <remarks>
		/// TElSimpleOAuth2Client invokes this event to instruct your application to launch a system browser
		/// at the provided URL.
		/// 
		/// </remarks>
		protected internal TSBSimpleOAuth2LaunchBrowserEvent FOnLaunchBrowser;
		/// <summary>
		/// Fires when TElSimpleOAuth2Client is waiting for inbound client connection.
		/// </summary>
		/// <remarks>
		/// TElSimpleOAuth2Client invokes this event to instruct your application to wait
		/// for the completion of the external server authentication.
		/// 
		/// </remarks>
		protected internal TSBSimpleOAuth2WaitEvent FOnWait;
		/// <summary>
		/// A private implementation of the long authorization process for Authorization Code flow.
		/// </summary>
		protected internal bool PerformAuthorizationCodeFlow()
		{
			TElSimpleOAuth2Client _;
			string AuthURL = (_ = this).StartAuthorization();
			bool Stop = false;

			// An empty URL means StartAuthorization already obtained a token through the refresh
			// token. No browser step is needed, so this counts as success.
			if (SBStrUtils.__Global.StringIsEmpty(AuthURL))
			{
				return true;
			}

			_.CheckHttpClient();

			uint TS;

			uint TL = 0;
			uint Elapsed;

			TElOAuth2RedirectReceiver AuthRec = CreateRedirectReceiver();

			try
			{
				AuthRec.Activate(FRedirectURL);

				DoLaunchBrowser(AuthURL);

				TS = SBUtils.__Global.GetTickCount();

				// Receive() is polled until the redirect arrives. On each pass the time left is
				// recomputed from the single start tick TS, so the wait is bounded by FTimeout in
				// total and not per poll.
				while (!AuthRec.Receive())
				{
					Elapsed = SBUtils.__Global.TickDiff(TS, SBUtils.__Global.GetTickCount());
					// Clamps to zero rather than letting the unsigned subtraction wrap. For
					// example, with FTimeout 120000 and 125000 ms elapsed, TL becomes 0 instead of
					// a huge value.
					TL = Elapsed < (uint)FTimeout ? (uint)FTimeout - Elapsed : 0;

					// The OnWait handler always sees the time left, including the final zero,
					// before the timeout is raised. It can set Stop to abandon the flow quietly.
					DoWait(TL, ref Stop);
					if (Stop)
					{
						// Returning false here means the user cancelled. No exception is raised,
						// and the finally block still frees the receiver.
						return false;
					}

					if (TL <= 0)
					{
						throw new EElSimpleOAuth2ClientError(2566, "Timeout exceeded while waiting for authorization code");
					}
				}

				// The redirect arrived but carried no code (for example, the provider returned an
				// error). This is reported as false instead of an exception.
				if (SBStrUtils.__Global.StringIsEmpty(AuthRec.AuthorizationCode))
				{
					return false;
				}

				// Exchanges the code using the FOAuthClient created by StartAuthorization. Freeing
				// the receiver first would not matter, but StartAuthorization must have run.
				_.CompleteAuthorization(AuthRec.AuthorizationCode);
			}
			finally
			{
				object tempObject = AuthRec;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				AuthRec = (TElOAuth2RedirectReceiver)tempObject;
			}

			return true;
		}

		/// <summary>
		/// A private implementation of the long authorization process for Implicit flow.
		/// </summary>
		protected internal bool PerformImplicitFlow()
		{
			TElSimpleOAuth2Client _;
			string AuthURL = (_ = this).StartAuthorization();
			bool Stop = false;
			// An empty URL means the token was renewed through the refresh token, so the browser
			// round trip is skipped.
			if (SBStrUtils.__Global.StringIsEmpty(AuthURL))
			{
				return true;
			}

			_.CheckHttpClient();

			uint TS;

			uint TL = 0;
			uint Elapsed;

			TElOAuth2RedirectReceiver AuthRec = CreateRedirectReceiver();

			try
			{
				AuthRec.Activate(FRedirectURL);

				DoLaunchBrowser(AuthURL); 
				
				TS = SBUtils.__Global.GetTickCount();

				// The first redirect brings the token in the URL fragment. That fragment never
				// reaches the listener, so HandleRedirectComplete answers with a script that
				// resends the URL with the fragment turned into a query.
				while (!AuthRec.Receive())
				{
					Elapsed = SBUtils.__Global.TickDiff(TS, SBUtils.__Global.GetTickCount());
					TL = Elapsed < (uint)FTimeout ? (uint)FTimeout - Elapsed : 0;
						
					DoWait(TL, ref Stop);

					if (Stop)
					{
						return false;
					}

					if (TL <= 0)
					{
						throw new EElSimpleOAuth2ClientError(2566, "Timeout exceeded while waiting for authorization code");
					}
				}

				// The receiver is reset and reactivated to accept the second request produced by
				// that script. The deadline still runs from the same TS, so both waits share one
				// FTimeout budget.
				AuthRec.Reset();
				AuthRec.Activate(FRedirectURL);

				while (!AuthRec.Receive())
				{
					Elapsed = SBUtils.__Global.TickDiff(TS, SBUtils.__Global.GetTickCount());
					TL = Elapsed < (uint)FTimeout ? (uint)FTimeout - Elapsed : 0;

					DoWait(TL, ref Stop);

					if (Stop)
					{
						return false;
					}

					if (TL <= 0)
					{
						throw new EElSimpleOAuth2ClientError(2566, "Timeout exceeded while waiting for authorization code");
					}
				}

				if (SBStrUtils.__Global.StringIsEmpty(AuthRec.AccessToken))
				{
					return false;
				}

				FAccessToken = AuthRec.AccessToken;
				FExpiresIn = AuthRec.ExpiresIn;

				// A zero ExpiresIn means the provider gave no lifetime. FExpiresAt then keeps its
				// empty value, which GetAccessToken treats as a token that never expires.
				if (FExpiresIn != 0)
				{
					FExpiresAt = SBUtils.__Global.DateTimeAddSeconds(SBUtils.__Global.DateTimeUtcNow(), FExpiresIn);
				}

				FScope = AuthRec.Scope;
				FState = AuthRec.State;
				FTokenType = AuthRec.TokenType;

				// No token endpoint is called in this flow, so the shared HTTP client is detached
				// from the internal output stream here.
				FHttpClient.RequestParameters.CustomHeaders.Clear();
				FHttpClient.OutputStream = null;
				{
					object tempObject2 = FHttpOutput;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					FHttpOutput = (Stream)tempObject2;
				}
			}
			finally
			{
				object tempObject3 = AuthRec;
				SBUtils.__Global.FreeAndNil(ref tempObject3);
				AuthRec = (TElOAuth2RedirectReceiver)tempObject3;
				{
					// The OAuth client from StartAuthorization is not needed after an implicit
					// flow. It is freed on every exit path, including cancellation and timeout.
					object tempObject4 = FOAuthClient;
					SBUtils.__Global.FreeAndNil(ref tempObject4);
					FOAuthClient = (TElOAuth2Client)tempObject4;
				}
			}


			return true;
		}

		/// <summary>
		/// A private implementation of the long authorization process for Resource Owner Password and 
		/// Client Credentials grant types flow.
		/// </summary>
		protected internal void PerformSimpleFlow()
		{
			TElSimpleOAuth2Client _ = this;
			TElOAuth2Request StartReq = null;
			byte[] Body = null;

			// Drops any previous connection and internal output stream, so CheckHttpClient starts
			// from a fresh MemoryStream.
			_.CloseSession();

			_.CheckHttpClient();

			// Turned off so the HTTP client does not try to add its own OAuth2 authorization to
			// the token request itself.
			FHttpClient.UseOAuth2 = false;

			TElOAuth2Client OAuth2Client = _.CreateOAuthClient();

			try
			{
				StartReq = OAuth2Client.Start();

				try
				{
					FHttpClient.RequestParameters.CustomHeaders.Assign(StartReq.Header);

					SBStreams.__Global.StreamClear(FHttpOutput);

					try
					{
						// Custom headers are cleared in the finally block, so the token request
						// headers never leak into later requests made with the same HTTP client.
						FHttpClient.Post(StartReq.URL, StartReq.Body);
					}
					finally
					{
						FHttpClient.RequestParameters.CustomHeaders.Clear();
					}

					// The response body is copied out of the internal stream before the stream is
					// freed. A size of zero leaves Body empty, and that empty body is still passed
					// to Process.
					SBUtils.__Global.SetLength(ref Body, (int)SBStreams.__Global.StreamSize(FHttpOutput));

					if (SBUtils.__Global.GetArrayLength(Body) > 0)
					{
						SBStreams.__Global.StreamRewind(FHttpOutput);
						SBStreams.__Global.StreamRead(FHttpOutput, ref Body, 0, SBUtils.__Global.GetArrayLength(Body));

						SBStreams.__Global.StreamClear(FHttpOutput);
					}

					FHttpClient.OutputStream = null;

					{
						object tempObject = (StartReq);
						SBUtils.__Global.FreeAndNil(ref tempObject);
						StartReq = (TElOAuth2Request)tempObject;
					}
					// Process returns null when the response completed the exchange. Any request
					// it returns means another step was wanted, which this one-step flow treats as
					// failure.
					StartReq = OAuth2Client.Process(FHttpClient.ResponseHeaders, Body);
					if (StartReq != null)
					{
						throw new EElSimpleOAuth2ClientError(2564, "Authorization failed");
					}

					FAccessToken = OAuth2Client.AccessToken;
					FExpiresAt = OAuth2Client.ExpiresAt;
					FExpiresIn = OAuth2Client.ExpiresIn;
					FScope = OAuth2Client.Scope;
					FTokenType = OAuth2Client.TokenType;
				}
				finally
				{

					SBUtils.__Global.ReleaseArray(ref Body);
					{
						object tempObject2 = FHttpOutput;
						SBUtils.__Global.FreeAndNil(ref tempObject2);
						FHttpOutput = (Stream)tempObject2;
					}
					{
						object tempObject3 = (StartReq);
						SBUtils.__Global.FreeAndNil(ref tempObject3);
						StartReq = (TElOAuth2Request)tempObject3;
					}
				}
			}
			finally
			{
				object tempObject4 = OAuth2Client;
				SBUtils.__Global.FreeAndNil(ref tempObject4);
				OAuth2Client = (TElOAuth2Client)tempObject4;
			}
		}

		/// <summary>
		/// Performs the actual task of cancelling an authorization.
		/// </summary>
		protected internal void CancelAuthorization()
		{
			// Clears only the token state. RefreshToken is kept, so the next StartAuthorization
			// can still try a silent refresh.
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FExpiresAt = SBUtils.__Global.EmptyDateTime();
			FExpiresIn = 0;
			FIdToken = SBStrUtils.__Global.EmptyString;
			FTokenType = SBStrUtils.__Global.EmptyString;
			{
				object tempObject = FOAuthClient;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOAuthClient = (TElOAuth2Client)tempObject;
			}
		}

		/// <summary>
		/// Verifies that the HttpClient property is initialized.
		/// </summary>
		protected internal void CheckHttpClient()
		{
			if (FHttpClient == null)
			{
				throw new EElSimpleOAuth2ClientError(2561, "Property TElSimpleOAuth2Client.HTTPClient does not point to a transport component");
			}

			// This class attaches its own MemoryStream, which it owns and later frees, in place of
			// any other output stream, since the response is read back from it.
			if (FHttpClient.OutputStream != FHttpOutput || FHttpOutput == null)
			{
				if (FHttpOutput == null)
				{
					FHttpOutput = new MemoryStream();
				}
				FHttpClient.OutputStream = FHttpOutput;
			}
		}

		/// <summary>
		/// Closes current HTTP connection.
		/// </summary>
		protected internal void CloseSession()
		{
			if (FHttpClient != null)
			{
				FHttpClient.Close(false);

				// The stream is freed only if it is this class's own stream, so a caller-supplied
				// output stream is never freed here.
				if (FHttpClient.OutputStream == FHttpOutput)
				{
					object tempObject = FHttpOutput;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FHttpOutput = (Stream)tempObject;
				}
				FHttpClient.OutputStream = null;
			}
		}

		/// <summary>
		/// Prepares an OAuth2 client for authorization process.
		/// </summary>
		protected internal virtual TElOAuth2Client CreateOAuthClient()
		{
			TElOAuth2Client result = new TElOAuth2Client();


			result.AuthURL = FAuthURL;
			result.CacheControl = FCacheControl;
			result.ClientID = FClientID;
			result.ClientSecret = FClientSecret;
			result.GrantType = FGrantType;
			result.Password = FPassword;
			result.PKCEMode = FPKCEMode;
			result.RedirectURL = FRedirectURL;
			result.Scope = FScope;
			result.State = FState;
			result.TokenURL = FTokenURL;
			result.UserName = FUsername;
			result.UseURLParams = false;
			result.ApplyCustomParams(FCustomParams);

			return result;
		}

		protected internal virtual TElOAuth2RedirectReceiver CreateRedirectReceiver()
		{
			TElOAuth2RedirectReceiver result = new TElOAuth2RedirectReceiver();

			// A blank or whitespace-only FailureResponse falls back to the built-in failure page.
			// This page is shown until HandleRedirectComplete replaces it on success.
			if (SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(FFailureResponse.Text)))
			{
				result.ResponsePage.Text = "<html><head><title>Authorization failed</title></head><body><center><h1 style=\"color:red\">Authorization failed</h1>Please close the tab or window</center></body></html>";
			}
			else
			{
				result.ResponsePage = FFailureResponse;
			}

			result.OnComplete += new TNotifyEvent(HandleRedirectComplete);

			if (FHttpClient != null)
			{
				// Matches the listener's address family to the HTTP client, so the redirect
				// listener binds to the same IP version.
				result.UseIPv6 = FHttpClient.UsingIPv6;
			}

			return result;
		}

		/// <summary>
		/// Invokes the OnLaunchBrowser event handler, checking if it is set.
		/// </summary>
		protected internal virtual void DoLaunchBrowser(string URL)
		{
			// Browser flows cannot go on without a way to open the URL, so a missing handler is an
			// error rather than a no-op.
			if (FOnLaunchBrowser == null)
			{
				throw new EElSimpleOAuth2ClientError(2565, "No TElSimpleOAuth2Client.OnLaunchBrowser event handler available");
			}

			FOnLaunchBrowser(this, URL);
		}

		/// <summary>
		/// Invokes the OnWait event handler, if it is set.
		/// </summary>
		protected internal virtual void DoWait(uint TimeLeft, ref bool Stop)
		{
			if (FOnWait != null)
			{
				FOnWait(this, TimeLeft, ref Stop);
			}
		}

		/// <summary>
		/// Returns the value of the AccessToken property.
		/// </summary>
		protected internal string GetAccessToken()
		{

			TElSimpleOAuth2Client _ = this;
			if (FAutoRefresh)
			{
				// If the settings needed to re-authorize are missing, the stored token is returned
				// as is, even when it has expired.
				if (!_.CanRefresh())
				{
					return FAccessToken;
				}

				// A token is renewed when it is empty or past FExpiresAt. An empty FExpiresAt
				// never counts as expired. Authorize may open the browser, so reading AccessToken
				// can block until the flow finishes.
				if ((SBStrUtils.__Global.StringIsEmpty(FAccessToken)) || ((!SBUtils.__Global.IsEmptyDateTime(FExpiresAt)) && SBUtils.__Global.DateTimeAfter(SBUtils.__Global.DateTimeUtcNow(), FExpiresAt)))
				{
					if (!_.Authorize())
					{
						throw new EElSimpleOAuth2ClientError(2567, "The user has cancelled the autothorization process");
					}
				}
			}
			else
			{
				// Without AutoRefresh, an expired token raises an error instead of being returned.
				if ((!SBUtils.__Global.IsEmptyDateTime(FExpiresAt)) && SBUtils.__Global.DateTimeCompare(FExpiresAt, SBUtils.__Global.DateTimeUtcNow()) < 0)
				{
					throw new EElSimpleOAuth2ClientError(2568, "Current access token has expired at {0} (UTC)", SBUtils.__Global.DateTimeToString(FExpiresAt));
				}
			}


			return FAccessToken;
		}

		/// <summary>
		/// Handles completion of the redirect request - either with the authorization code
		/// set, or with the error set.
		/// </summary>
		protected internal virtual void HandleRedirectComplete(object Sender)
		{
			object tempObject = Sender;
			TElOAuth2RedirectReceiver Receiver = tempObject as TElOAuth2RedirectReceiver;
			try
			{
				switch (FGrantType)
				{
					case SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode:
						// Success content is set only when a code is present. Otherwise the
						// failure page chosen in CreateRedirectReceiver stays.
						string Code = Receiver.AuthorizationCode;
						if (!SBStrUtils.__Global.StringIsEmpty(Code))
						{
							if (SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(FSuccessResponse.Text)))
							{
								Receiver.ResponsePage.Text = "<html><head><title>Authorization succeeded</title></head><body><center><h1 style=\"color:green\">Authorization succeeded</h1>Please close the tab or window</center></body></html>";
							}
							else
							{
								Receiver.ResponsePage = FSuccessResponse;
							}
						}
						break;
					case SBOAuth2.TSBOAuth2GrantType.oauthImplicit:
						try
						{
							// Reading AccessToken can throw. Error 174082 is treated as the case
							// where the token arrived in a URL fragment the listener cannot see,
							// and a relay page that resends it as a query string is served
							// instead.
							string AccessToken = Receiver.AccessToken;
							if (SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(FSuccessResponse.Text)))
							{
								Receiver.ResponsePage.Text = "<html><head><title>Authorization succeeded</title></head><body><center><h1 style=\"color:green\">Authorization succeeded</h1>Please close the tab or window</center></body></html>";
							}
							else
							{
								Receiver.ResponsePage = FSuccessResponse;
							}
						}

						catch (EElOAuth2Error E)
						{
							if (E.ErrorCode != 174082)
							{
								throw;
							}

							Receiver.ResponsePage.Text = "<html><head><link rel=\"icon\" href=\"data:,\"></head><body><script>function sendAnchor() { var newurl = document.URL.replace(\"#\", \"?\"); setTimeout(() => { window.location.href = newurl; }, 500); } window.onload = sendAnchor;</script></body></html>";
						}
						break;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sets the HttpClient property.
		/// </summary>
		protected internal void SetHttpClient(TElHTTPSClient Value)
		{
			// Before switching clients, the internal stream is detached from the old client and
			// freed, so the old client is not left writing into a freed stream.
			if (FHttpClient != null && FHttpOutput != null)
			{
				if (FHttpClient.OutputStream == FHttpOutput)
				{
					FHttpClient.OutputStream = null;
				}

				{
					object tempObject = FHttpOutput;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FHttpOutput = (Stream)tempObject;
				}
			}

			FHttpClient = Value;
		}

		/// <summary>
		/// Sets the Timeout property value.
		/// </summary>
		protected internal void SetTimeout(int Value)
		{
			// Zero or negative values are ignored and the previous timeout is kept.
			if (Value > 0)
			{
				FTimeout = Value;
			}
		}

		/// <summary>
		/// Sets the FailureResponse property value.
		/// </summary>
		protected internal void SetFailureResponse(TElStringList Value)
		{
			if (Value == null)
			{
				FFailureResponse.Clear();
			}
			else
			{
				FFailureResponse.Assign(Value);
			}
		}

		/// <summary>
		/// Sets the SuccessResponse property value.
		/// </summary>
		protected internal void SetSuccessResponse(TElStringList Value)
		{
			if (Value == null)
			{
				FSuccessResponse.Clear();
			}
			else
			{
				FSuccessResponse.Assign(Value);
			}
		}

		/// <summary>
		/// Returns the value of a custom parameter.
		/// </summary>
		public string GetCustomParam(string Name)
		{
			if (FCustomParams == null)
			{
				return SBStrUtils.__Global.EmptyString;
			}
			else
			{
				return FCustomParams.Value(Name);
			}
		}

		/// <summary>
		/// Sets the value of a custom parameter.
		/// </summary>
		public void SetCustomParam(string Name, string Value)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElOAuth2Error(174086, "Name of custom parameter must not be empty");
			}

			// The list is created on first use, but never just to store an empty value. It is
			// freed again once it becomes empty, so a null FCustomParams means there are no
			// parameters.
			if (FCustomParams == null)
			{
				if (SBStrUtils.__Global.StringIsEmpty(Value))
				{
					return;
				}

				FCustomParams = new TElStringList();
			}

			FCustomParams.SetValue(Name, Value);

			if (FCustomParams.Count == 0)
			{
				object tempObject = FCustomParams;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FCustomParams = (TElStringList)tempObject;
			}
		}

		public TElSimpleOAuth2Client() : base()
		{
			FFailureResponse = new TElStringList();
			FSuccessResponse = new TElStringList();
		}

		public override void Destroy()
		{
			TElSimpleOAuth2Client _ = this;
			// Token state and the session are released before the string lists, because
			// CloseSession still needs FHttpClient.
			_.CancelAuthorization();
			_.CloseSession();

			{
				object tempObject = (FCustomParams);
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FCustomParams = (TElStringList)tempObject;
			}
			{
				object tempObject = (FFailureResponse);
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FFailureResponse = (TElStringList)tempObject;
			}
			{
				object tempObject = (FSuccessResponse);
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FSuccessResponse = (TElStringList)tempObject;
			}
			SBUtils.__Global.ReleaseString(ref FAccessToken);
			SBUtils.__Global.ReleaseString(ref FAuthURL);
			SBUtils.__Global.ReleaseString(ref FCacheControl);
			SBUtils.__Global.ReleaseString(ref FClientID);
			SBUtils.__Global.ReleaseString(ref FClientSecret);
			SBUtils.__Global.ReleaseString(ref FRedirectURL);
			SBUtils.__Global.ReleaseString(ref FRefreshToken);
			SBUtils.__Global.ReleaseString(ref FScope);
			SBUtils.__Global.ReleaseString(ref FState);
			SBUtils.__Global.ReleaseString(ref FTokenType);
			SBUtils.__Global.ReleaseString(ref FTokenURL);
			base.Destroy();
		}

		/// <summary>
		/// Starts the  authorization process.
		/// </summary>
		/// <returns>
		/// Returns an URL which needs to be opened in the system browser.
		/// </returns>
		/// <remarks>
		/// This method exists to facilitate writing asynchronous authorization logic.
		/// 
		/// Under normal circumstances, you will not need to call this method.
		/// Instead you should call Authorize which encapsulates both this and CompleteAuthorization methods.
		/// 
		/// </remarks>
		public string StartAuthorization()
		{
			TElSimpleOAuth2Client _;
			TElOAuth2Request StartReq;
			byte[] Body = null;

			string result = SBStrUtils.__Global.EmptyString;

			(_ = this).CancelAuthorization();
			_.CloseSession();

			// Only the browser-based grants go through Start/CompleteAuthorization. Password and
			// client credentials use Authorize instead.
			if (FGrantType != SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode && FGrantType != SBOAuth2.TSBOAuth2GrantType.oauthImplicit)
			{
				throw new EElSimpleOAuth2ClientError(2569, "Invalid or inappropriate grant type");
			}
			_.CheckHttpClient();

			FHttpClient.UseOAuth2 = false;

			FOAuthClient = CreateOAuthClient();
			// If a refresh token is stored, a silent refresh is tried first. When it succeeds, an
			// empty string is returned, meaning no browser step is needed.
			if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
			{
				FOAuthClient.RefreshToken = FRefreshToken;
				StartReq = FOAuthClient.Refresh();

				try
				{
					FHttpClient.RequestParameters.CustomHeaders.Assign(StartReq.Header);
					SBStreams.__Global.StreamClear(FHttpOutput);

					try
					{
						FHttpClient.Post(StartReq.URL, StartReq.Body);
					}
					finally
					{
						FHttpClient.RequestParameters.CustomHeaders.Clear();
					}

					SBUtils.__Global.SetLength(ref Body, (int)SBStreams.__Global.StreamSize(FHttpOutput));

					if (SBUtils.__Global.GetArrayLength(Body) > 0)
					{
						SBStreams.__Global.StreamRewind(FHttpOutput);
						SBStreams.__Global.StreamRead(FHttpOutput, ref Body, 0, SBUtils.__Global.GetArrayLength(Body));

						SBStreams.__Global.StreamClear(FHttpOutput);
					}

					{
						object tempObject = (StartReq);
						SBUtils.__Global.FreeAndNil(ref tempObject);
						StartReq = (TElOAuth2Request)tempObject;
					}
					StartReq = FOAuthClient.Process(FHttpClient.ResponseHeaders, Body);
					// Null means the refresh succeeded. A non-null request means the refresh was
					// refused, and the code falls through to the normal browser start below with
					// FOAuthClient still alive.
					if (StartReq == null)
					{
						FAccessToken = FOAuthClient.AccessToken;
						FExpiresAt = FOAuthClient.ExpiresAt;
						FExpiresIn = FOAuthClient.ExpiresIn;
						FIdToken = FOAuthClient.IDToken;
						FTokenType = FOAuthClient.TokenType;
						// Some providers leave out the refresh token on renewal, so the stored
						// token is replaced only when a new one arrives.
						if (!SBStrUtils.__Global.StringIsEmpty(FOAuthClient.RefreshToken))
						{
							FRefreshToken = FOAuthClient.RefreshToken;
						}

						FHttpClient.RequestParameters.CustomHeaders.Clear();
						FHttpClient.OutputStream = null;
						{
							object tempObject2 = FOAuthClient;
							SBUtils.__Global.FreeAndNil(ref tempObject2);
							FOAuthClient = (TElOAuth2Client)tempObject2;
						}
						{
							object tempObject3 = FHttpOutput;
							SBUtils.__Global.FreeAndNil(ref tempObject3);
							FHttpOutput = (Stream)tempObject3;
						}

						return result;
					}
				}
				finally
				{
					{
						object tempObject4 = (StartReq);
						SBUtils.__Global.FreeAndNil(ref tempObject4);
						StartReq = (TElOAuth2Request)tempObject4;
					}
				}
			}

			StartReq = FOAuthClient.Start();

			try
			{
				result = StartReq.URL;
			}

			finally
			{
				{
					object tempObject5 = (StartReq);
					SBUtils.__Global.FreeAndNil(ref tempObject5);
					StartReq = (TElOAuth2Request)tempObject5;
				}
			}


			return result;
		}

		/// <summary>
		/// Completes the authorization process with the provided code.
		/// </summary>
		/// <remarks>
		/// In order to successfully exchange the authorization code for an access token,
		/// an OAuth 2 provider will need to access ClientSecret property value. Make sure
		/// it is set prior to calling this method.
		/// 
		/// This method exists to facilitate writing asynchronous authorization logic.
		/// 
		/// Under normal circumstances, you will not need to call this method.
		/// Instead you should call Authorize which encapsulates both this and StartAthorization methods.
		/// 
		/// </remarks>
		public void CompleteAuthorization(string AuthCode)
		{
			TElSimpleOAuth2Client _ = this;
			TElOAuth2Request RespReq;
			TElStringList Strings;
			byte[] Body = null;

			// FOAuthClient exists only between StartAuthorization and completion, so this check
			// enforces the call order.
			if (FOAuthClient == null)
			{
				throw new EElSimpleOAuth2ClientError(2562, "Authorization not started; call StartAuthorization() method first");
			}
			if (SBStrUtils.__Global.StringIsEmpty(AuthCode))
			{
				throw new EElSimpleOAuth2ClientError(2563, "Authorization code could not be empty");
			}

			RespReq = new TElOAuth2Request();

			try
			{
				Strings = new TElStringList();

				try
				{
					// A synthetic redirect request line is built around the code, so the OAuth
					// client handles it as if the provider's redirect had hit the listener. The
					// code is URL-encoded to keep the line parseable.
					Strings.Add("GET /?code=" + SBEncoding.__Global.URLEncode(AuthCode) + " HTTP/1.1");

					{
						object tempObject = (RespReq);
						SBUtils.__Global.FreeAndNil(ref tempObject);
						RespReq = (TElOAuth2Request)tempObject;
					}
					RespReq = FOAuthClient.Process(Strings, SBUtils.__Global.EmptyArray());
				}
				finally
				{
					{
						object tempObject2 = (Strings);
						SBUtils.__Global.FreeAndNil(ref tempObject2);
						Strings = (TElStringList)tempObject2;
					}
				}

				FHttpClient.RequestParameters.CustomHeaders.Assign(RespReq.Header);
				SBStreams.__Global.StreamClear(FHttpOutput);

				try
				{
					FHttpClient.Post(RespReq.URL, RespReq.Body);
				}
				finally
				{
					FHttpClient.RequestParameters.CustomHeaders.Clear();
				}

				SBUtils.__Global.SetLength(ref Body, (int)SBStreams.__Global.StreamSize(FHttpOutput));

				if (SBUtils.__Global.GetArrayLength(Body) > 0)
				{
					FHttpOutput.Position = 0;
					SBStreams.__Global.StreamRead(FHttpOutput, ref Body, 0, SBUtils.__Global.GetArrayLength(Body));

					SBStreams.__Global.StreamClear(FHttpOutput);
				}
				{
					object tempObject3 = (RespReq);
					SBUtils.__Global.FreeAndNil(ref tempObject3);
					RespReq = (TElOAuth2Request)tempObject3;
				}
				RespReq = FOAuthClient.Process(FHttpClient.ResponseHeaders, Body);
				// Any follow-up request means the token exchange did not finish, which is reported
				// as failure.
				if (RespReq != null)
				{
					throw new EElSimpleOAuth2ClientError(2564, "Authorization failed");
				}
				SBUtils.__Global.ReleaseArray(ref Body);
			}

			finally
			{
				{
					object tempObject4 = (RespReq);
					SBUtils.__Global.FreeAndNil(ref tempObject4);
					RespReq = (TElOAuth2Request)tempObject4;
				}
			}

			FAccessToken = FOAuthClient.AccessToken;
			FExpiresAt = FOAuthClient.ExpiresAt;
			FExpiresIn = FOAuthClient.ExpiresIn;
			FIdToken = FOAuthClient.IDToken;
			FTokenType = FOAuthClient.TokenType;

			// The earlier refresh token is kept when the provider does not return a new one.
			if (!SBStrUtils.__Global.StringIsEmpty(FOAuthClient.RefreshToken))
			{
				FRefreshToken = FOAuthClient.RefreshToken;
			}

			{
				object tempObject5 = (FOAuthClient);
				SBUtils.__Global.FreeAndNil(ref tempObject5);
				FOAuthClient = (TElOAuth2Client)tempObject5;
			}

			// Frees the internal output stream and detaches it from the HTTP client after a
			// completed exchange.
			_.CloseSession();
		}

		/// <summary>
		/// Performs a long authorization process.
		/// </summary>
		/// <returns>
		/// Returns True is the client has been authorized, and False otherwise.
		/// </returns>
		public bool Authorize()
		{

			TElSimpleOAuth2Client _;

			bool result = false;

			switch (FGrantType)
			{
				case SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode:
					result = (_ = this).PerformAuthorizationCodeFlow();
					break;
				case SBOAuth2.TSBOAuth2GrantType.oauthImplicit:
					result = (_ = this).PerformImplicitFlow();
					break;
				case SBOAuth2.TSBOAuth2GrantType.oauthResourceOwnerPassword:
				// These grants have no user interaction that can be cancelled, so failure shows up
				// as an exception and the result is always true.
				case SBOAuth2.TSBOAuth2GrantType.oauthClientCredentials:
					(_ = this).PerformSimpleFlow();
					result = true;
					break;
				default:
					throw new EElSimpleOAuth2ClientError(2569, "Invalid or inappropriate grant type");
			}


			return result;
		}

		/// <summary>
		/// Returns True if it is possible to (re)start the authorization process.
		/// </summary>
		public bool CanRefresh()
		{
			bool result = false;
			switch (FGrantType)
			{
				case SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode:
				case SBOAuth2.TSBOAuth2GrantType.oauthImplicit:
					// Browser flows need the authorization endpoint and redirect target. TokenURL
					// is not checked here.
					result = (!SBStrUtils.__Global.StringIsEmpty(FAuthURL)) && (!SBStrUtils.__Global.StringIsEmpty(FClientID)) && (!SBStrUtils.__Global.StringIsEmpty(FRedirectURL));
					break;
				case SBOAuth2.TSBOAuth2GrantType.oauthResourceOwnerPassword:
					result = (!SBStrUtils.__Global.StringIsEmpty(FTokenURL)) && (!SBStrUtils.__Global.StringIsEmpty(FClientID)) && (!SBStrUtils.__Global.StringIsEmpty(FUsername));
					break;
				case SBOAuth2.TSBOAuth2GrantType.oauthClientCredentials:
					result = (!SBStrUtils.__Global.StringIsEmpty(FTokenURL)) && (!SBStrUtils.__Global.StringIsEmpty(FClientID));
					break;
				default:
					result = false;
					break;
			}

			return result;
		}

		/// <summary>
		/// Clears all the previously set custom parameters.
		/// </summary>
		public void ClearCustomParams()
		{
			if (FCustomParams != null)
			{
				FCustomParams.Clear();
			}
		}

		/// <summary>
		/// An access token obtained from the remote service.
		/// </summary>
		/// <remarks>
		/// When read, this property checks whether it is time to refresh the access token,
		/// and if AutoRefresh property is enabled, does so automatically.
		/// </remarks>
		public string AccessToken
		{
			get => GetAccessToken();
			set => FAccessToken = value;
		}

		/// <summary>
		/// Access token expiration date.
		/// </summary>
		public DateTime ExpiresAt
		{
			get => FExpiresAt;
			set => FExpiresAt = value;
		}

		/// <summary>
		/// Remaining number of seconds before expiration of current access token.
		/// </summary>
		public int ExpiresIn => FExpiresIn;

		/// <summary>
		/// An ID token (JWT) containing identity information about the user, obtained from
		/// the providerin OpenID Connect mode.
		/// </summary>
		public string IDToken => FIdToken;

		/// <summary>
		/// Access token type obtained from the remote service.
		/// </summary>
		public string TokenType => FTokenType;

		/// <summary>
		/// Authorization endpoint for Authorization Code or Implicit OAuth2 flows.
		/// </summary>
		public string AuthURL
		{
			get => FAuthURL;
			set => FAuthURL = value;
		}

		/// <summary>
		/// Whether to refresh the token automatically as soon as it expires.
		/// </summary>
		public bool AutoRefresh
		{
			get => FAutoRefresh;
			set => FAutoRefresh = value;
		}

		/// <summary>
		/// A value for the Cache-Control header of token and refresh requests.
		/// </summary>
		public string CacheControl
		{
			get => FCacheControl;
			set => FCacheControl = value;
		}

		/// <summary>
		/// Application ID (or Client ID) assigned to the application, which is unique for the
		/// application: an OAuth2 provider enables an application to communicate using the API.
		/// </summary>
		public string ClientID
		{
			get => FClientID;
			set => FClientID = value;
		}

		/// <summary>
		/// A Client Secret value that, combined with an application ID, uniquely identifies an
		/// application that uses an API. Some OAuth2 providers do not utilize it.
		/// </summary>
		public string ClientSecret
		{
			get => FClientSecret;
			set => FClientSecret = value;
		}
		/// <summary>
		/// Access this property to set failure response page and get the code that has
		/// been set there last time.
		/// </summary>
		public TElStringList FailureResponse
		{
			get => FFailureResponse;
			set => SetFailureResponse(value);
		}

		/// <summary>
		/// Selects an OAuth2 flow type to be used.
		/// </summary>
		public TSBOAuth2GrantType GrantType
		{
			get => FGrantType;
			set => FGrantType = value;
		}

		/// <summary>
		/// A reference to HTTP client component to be used.
		/// </summary>
		/// <remarks>
		/// HTTPClient component performs a network transfer of HTTP requests and responses to
		/// and from an OAuth2 provider. Make sure you call Close method of the provided component
		/// prior to re-using it after TElSimpleOAuth2Client object is destroyed.
		/// 
		/// </remarks>
		public TElHTTPSClient HTTPClient
		{
			get => FHttpClient;
			set => SetHttpClient(value);
		}

		/// <summary>
		/// Consent password of the account on whose behalf the application is authorized, for Resource Owner Password grant type.
		/// </summary>
		public string Password
		{
			get => FPassword;
			set => FPassword = value;
		}

		/// <summary>
		/// Selects the PKCE security mode to apply in Authorization Code grant type.
		/// </summary>
		public TSBOAuth2PKCEMode PKCEMode
		{
			get => FPKCEMode;
			set => FPKCEMode = value;
		}

		/// <summary>
		/// An endpoint where the provider should redirect the browser once authorization is complete.
		/// </summary>
		public string RedirectURL
		{
			get => FRedirectURL;
			set => FRedirectURL = value;
		}

		/// <summary>
		/// Refresh token obtained from the remote service.
		/// </summary>
		/// <remarks>
		/// Some providers only return refresh token once (at initial authorization), others
		/// return this token every time they issue their response to an authorization request.
		/// TElSimpleOAuth2Client expects your application to remember the refresh token returned
		/// after initial authorization, and pass it back in for re-authorization.
		/// 
		/// </remarks>
		public string RefreshToken
		{
			get => FRefreshToken;
			set => FRefreshToken = value;
		}

		/// <summary>
		/// A space-separated list of scopes defining areas of user’s data to be accessed.
		/// </summary>
		public string Scope
		{
			get => FScope;
			set => FScope = value;
		}

		/// <summary>
		/// A state value to be passed to the provider for Authorization Code and Implicit flows.
		/// </summary>
		public string State
		{
			get => FState;
			set => FState = value;
		}
		/// <summary>
		/// Access this property to set success response page and get the code that has
		/// been set there last time.
		/// </summary>
		public TElStringList SuccessResponse
		{
			get => FSuccessResponse;
			set => SetSuccessResponse(value);
		}
		/// <summary>
		/// HTTP connection timeout, Authorization Code or Implicit flow timeout in milliseconds.
		/// </summary>
		public int Timeout
		{
			get => FTimeout;
			set => SetTimeout(value);
		}

		/// <summary>
		/// Token endpoint for Authorization Code, Resource Owner Password or Client Credentials flows.
		/// </summary>
		public string TokenURL
		{
			get => FTokenURL;
			set => FTokenURL = value;
		}

		/// <summary>
		/// Username of the account on whose behalf the application is authorized, for Resource Owner Password grant type.
		/// </summary>
		public string Username
		{
			get => FUsername;
			set => FUsername = value;
		}
		/// <summary>
		/// Fires when the user authentication process requires the browser to be opened.
		/// </summary>
		/// <remarks>
		/// TElSimpleOAuth2Client invokes this event to instruct your application to launch a system browser
		/// at the provided URL.
		/// 
		/// </remarks>
		public event TSBSimpleOAuth2LaunchBrowserEvent OnLaunchBrowser
		{
			add => FOnLaunchBrowser = (TSBSimpleOAuth2LaunchBrowserEvent)Delegate.Combine(FOnLaunchBrowser, value);
			remove => FOnLaunchBrowser = (TSBSimpleOAuth2LaunchBrowserEvent)Delegate.Remove(FOnLaunchBrowser, value);
		}
		/// <summary>
		/// Fires when TElSimpleOAuth2Client is waiting for inbound client connection.
		/// </summary>
		/// <remarks>
		/// TElSimpleOAuth2Client invokes this event to instruct your application to wait
		/// for the completion of the external server authentication.
		/// 
		/// </remarks>
		public event TSBSimpleOAuth2WaitEvent OnWait
		{
			add => FOnWait = (TSBSimpleOAuth2WaitEvent)Delegate.Combine(FOnWait, value);
			remove => FOnWait = (TSBSimpleOAuth2WaitEvent)Delegate.Remove(FOnWait, value);
		}
	}
}
