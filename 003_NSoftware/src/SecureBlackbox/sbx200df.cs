/*
 * Exposes an OAuth 2 client as a component that is configured through plain getters, setters and
 * integer codes, and reached by name through the cb/cc overrides. The constructor builds one
 * TElHTTPSClient and one TElSimpleOAuth2Client, wires the HTTP client into the OAuth client, and
 * routes browser, wait, error and byte-count callbacks back through this object. Most calls that
 * can reach the network (Authorize, and an access-token read that may refresh) run BeforeCall,
 * then ApplyCustomParams, then the OAuth call, with AfterCall in a finally block. The nested
 * ClassInfo singleton is the factory and registration handle that sbx200bq uses for this type.
 */
using System;
using System.Diagnostics;

namespace SecureBlackbox
{
	public class sbx200df : sbx200bq
	{
		/// <summary>
		/// Set only when the owner passed to the constructor is an sbx200de; otherwise null, and
		/// each event forwarder checks it, so events are dropped when there is no such owner.
		/// </summary>
		protected sbx200de component;
		protected SBSimpleOAuth2.TElSimpleOAuth2Client oauthClient;
		/// <summary>
		/// Assigned to oauthClient.HTTPClient in the constructor, so its keep-alive policy and byte
		/// counters belong to the same connection the OAuth client uses.
		/// </summary>
		protected SBHTTPSClient.TElHTTPSClient httpClient;
		/// <summary>
		/// Name/value pairs that reach oauthClient only when ApplyCustomParams runs; editing the
		/// collection between calls changes nothing until then.
		/// </summary>
		protected sbx200b6 customParams;

		#region Globals

		/// <summary>
		/// Counterpart to BeforeCall; callers place it in a finally block so it runs even when the
		/// OAuth call throws.
		/// </summary>
		protected void AfterCall()
		{
			this.dr();
		}

		/// <summary>
		/// An empty collection clears the client's custom parameters; otherwise each pair is set in
		/// index order, e.g. with two entries stop is 1 and i takes 0 then 1.
		/// </summary>
		protected void ApplyCustomParams()
		{
			if (this.customParams.Count == 0)
			{
				this.oauthClient.ClearCustomParams();
			}
			else
			{
				int i;
				sbx200h4 prm;
				{
					int stop = this.customParams.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						prm = this.customParams.a(i);
						this.oauthClient.SetCustomParam(prm.Name, prm.Value);
					}
				}
			}
		}

		/// <summary>
		/// Runs ds() and then hands the shared httpClient to the inherited a(...) before each OAuth
		/// call.
		/// </summary>
		protected void BeforeCall()
		{
			this.ds();
			this.a(this.httpClient);
		}

		protected override void ae(string value, bool[] result)
		{
			if (component != null)
				this.component.FireCertificateValidate(value, result);
		}

		protected override void af(string operationId, string operationType, string hashAlgorithm, string parameters, string[] data)
		{
			if (component != null)
				this.component.FireExternalSign(operationId, operationType, hashAlgorithm, parameters, data);
		}

		/// <summary>
		/// Registered on bii in the constructor; the sender is ignored and the count is read from
		/// the shared httpClient, which also serves the OAuth requests.
		/// </summary>
		protected long GetTotalBytesSent(object sender)
		{
			long ret = this.httpClient.TotalBytesSent;
            return ret;
		}

		protected long GetTotalBytesReceived(object sender)
		{
			long ret = this.httpClient.TotalBytesReceived;
            return ret;
		}

		/// <summary>
		/// Only the error code reaches the component, with an empty message; the fatal and remote
		/// flags are not passed on.
		/// </summary>
		protected void HandleHttpError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (this.component != null)
			{
				this.component.FireError(errorCode, "");
			}
		}

		/// <summary>
		/// The component gets first refusal through a one-element bool box; if there is no
		/// component or it leaves the box false, the URL is passed to Process.Start.
		/// </summary>
		protected void HandleLaunchBrowser(object sender, string url)
		{
			bool handled = false;
			if (this.component != null)
			{
				bool[] handledBox = sbx200jo.b(handled);
				this.component.FireLaunchBrowser(url, handledBox);
				handled = sbx200jo.a(handledBox);
			}
			if (!handled)
            {
                Process.Start(url);
			}
		}
 
		/// <summary>
		/// Cancel round-trips through a one-element box so the component can set it; without a
		/// component, cancel is returned unchanged. The uint interval is cast to int for FireWait.
		/// </summary>
		protected void HandleWait(object sender, uint interval, ref bool cancel)
		{
			if (component == null)
                return;
            bool[] cancelBox = sbx200jo.b(cancel);
            this.component.FireWait((int)interval, cancelBox);
            cancel = sbx200jo.a(cancelBox);
		}

		/// <summary>
		/// Case-insensitive match: "plain" gives pkcePlain, "s256" or "sha256" give pkceS256, and
		/// any other text, empty included, gives pkceNone. For example "SHA256" is stored as
		/// pkceS256 and GetPKCEModeName later reports "s256".
		/// </summary>
		protected SBOAuth2.TSBOAuth2PKCEMode ParsePKCEMode(string value)
		{
			SBOAuth2.TSBOAuth2PKCEMode ret;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "plain"))
			{
				ret = SBOAuth2.TSBOAuth2PKCEMode.pkcePlain;
			}
			else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(value, "s256")) || (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "sha256")))
			{
				ret = SBOAuth2.TSBOAuth2PKCEMode.pkceS256;
			}
			else
			{
				ret = SBOAuth2.TSBOAuth2PKCEMode.pkceNone;
			}
            return ret;
		}

		/// <summary>
		/// Inverse of ParsePKCEMode used by cb; an enum value outside the three known ones yields
		/// an empty string.
		/// </summary>
		protected string GetPKCEModeName()
		{
			string ret;
			switch (oauthClient.PKCEMode)
			{
				case SBOAuth2.TSBOAuth2PKCEMode.pkceNone:
					ret = "none";
                    break;
				case SBOAuth2.TSBOAuth2PKCEMode.pkcePlain:
					ret = "plain";
                    break;
				case SBOAuth2.TSBOAuth2PKCEMode.pkceS256:
					ret = "s256";
                    break;
				default:
					ret = "";
                    break;
			}
			return ret;
		}

        /// <summary>
        /// Name-based getter with case-insensitive names: CacheControl and IDToken are converted
        /// through ClassInfo.Instance.a, PKCEMode through GetPKCEModeName, and any other name falls
        /// through to the base class.
        /// </summary>
        protected override string cb(string name)
		{
			sbx200df _this = this;
            string ret;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CacheControl"))
			{
				ret = sbx200df.ClassInfo.Instance.a(_this.oauthClient.CacheControl);
			}
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IDToken"))
			{
                ret = sbx200df.ClassInfo.Instance.a(_this.oauthClient.IDToken);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PKCEMode"))
			{
				ret = _this.GetPKCEModeName();
			}
			else
			{
				ret = base.cb(name);
			}
			return ret;
		}

        /// <summary>
        /// Setter counterpart of cb; IDToken has no branch here, so setting it by name goes to
        /// base.cc like any unknown name.
        /// </summary>
        protected override void cc(string name, string value)
		{
			var _this = this;
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CacheControl"))
            {
                _this.oauthClient.CacheControl = sbx200df.ClassInfo.Instance.b(value);
            }
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PKCEMode"))
			{
				_this.oauthClient.PKCEMode = _this.ParsePKCEMode(value);
			}
			else
			{
				base.cc(name, value);
			}
		}

		#endregion

		#region Constructor
		/// <summary>
		/// The HTTP client is created and passed to b before the OAuth client takes it. AutoRefresh
		/// starts true, which is what makes GetAccessToken go through the BeforeCall/AfterCall
		/// path.
		/// </summary>
		public sbx200df(object owner, object arg) : base(owner, arg)
		{
			if (owner is sbx200de)
			{
				component = (sbx200de)(owner);
			}
			httpClient = new SBHTTPSClient.TElHTTPSClient();
            this.b(httpClient);
			httpClient.OnError += HandleHttpError;
			oauthClient = new SBSimpleOAuth2.TElSimpleOAuth2Client();
			oauthClient.AutoRefresh = true;
			oauthClient.HTTPClient = httpClient;
			oauthClient.OnLaunchBrowser += HandleLaunchBrowser;
			oauthClient.OnWait += HandleWait;
			bii.OnRefreshBytesSent += GetTotalBytesSent;
			bii.OnRefreshBytesReceived += GetTotalBytesReceived;
			customParams = new sbx200b6();
		}

		/// <summary>
		/// Each owned object is passed by ref through sbx200jo.a and the returned value stored back
		/// into its field; base.cj runs only after all three.
		/// </summary>
		public override void cj()
		{
            {
                object __tmpobj;
				__tmpobj = oauthClient;
				sbx200jo.a(ref __tmpobj);
				oauthClient = (SBSimpleOAuth2.TElSimpleOAuth2Client)__tmpobj;
            }
			{
                object __tmpobj;
                __tmpobj = httpClient;
				sbx200jo.a(ref __tmpobj);
				httpClient = (SBHTTPSClient.TElHTTPSClient)__tmpobj;
            }
			{
                object __tmpobj;
                __tmpobj = customParams;
				sbx200jo.a(ref __tmpobj);
				customParams = (sbx200b6)__tmpobj;
            }
			base.cj();
		}
		#endregion

        #region Class Init

		/// <summary>
		/// Registers the ClassInfo singleton with sbx200bq; ClassFinalize passes the same instance
		/// to the matching unregister call.
		/// </summary>
		public static void ClassInitialize()
		{
			sbx200bq.b(sbx200df.ClassInfo.Instance);
		}

		public static void ClassFinalize()
		{
			sbx200bq.a(sbx200df.ClassInfo.Instance);
		}
		#endregion

		#region Methods

		public bool Authorize()
		{
			sbx200df _this = this;
			_this.BeforeCall();
			_this.ApplyCustomParams();
			// Both clients are handed to the inherited a(...) under BeforeAuthorize tags, and the
			// OAuth client again under an AfterAuthorize tag once the call returns or fails.
			_this.a(0, "OAuthClient.BeforeAuthorize.SimpleOAuth2Client", (object)oauthClient);
			_this.a(0, "OAuthClient.BeforeAuthorize.HTTPSClient", (object)httpClient);
			bool retval;
			try
			{
				try
				{
					// An exception here is handed to sbx200ki.a and turned into a false result, so
					// the After step and AfterCall still run.
					retval = oauthClient.Authorize();
				}
				catch (Exception ex)
				{
					retval = false;
					sbx200ki.a(ex);
				}
				_this.a(0, "OAuthClient.AfterAuthorize.SimpleOAuth2Client", (object)oauthClient);
			}
			finally
			{
				_this.AfterCall();
			}
			return retval;
		}

		/// <summary>
		/// With AutoRefresh on but CanRefresh false, the token is returned directly with no
		/// BeforeCall or AfterCall. When a refresh is possible, the read is wrapped like Authorize.
		/// With AutoRefresh off, it is a plain read, and AfterCall is skipped to match the skipped
		/// BeforeCall.
		/// </summary>
		public string GetAccessToken()
		{
			sbx200df _this = this;
			string retval = default(string);
			if (oauthClient.AutoRefresh)
			{
				if (!oauthClient.CanRefresh())
				{
					retval = oauthClient.AccessToken;
					return retval;
				}
				_this.BeforeCall();
				_this.ApplyCustomParams();
			}
			try
			{
				try
				{
					retval = oauthClient.AccessToken;
				}
				catch (Exception ex)
				{
					// On an exception the method returns the default null after passing the
					// exception to sbx200ki.a.
					sbx200ki.a(ex);
				}
			}
			finally
			{
				if (oauthClient.AutoRefresh)
				{
					_this.AfterCall();
				}
			}
			return retval;
		}

		public string GetAuthURL()
		{
			string ret = oauthClient.AuthURL;
			return ret;
		}

		public bool GetAutoRefresh()
		{
			var ret = oauthClient.AutoRefresh;
			return ret;
		}

		public string GetClientID()
		{
			var ret = oauthClient.ClientID;
			return ret;
		}

		public string GetClientSecret()
		{
			var ret = oauthClient.ClientSecret;
			return ret;
		}

		public sbx200b6 GetCustomParameters()
		{
			var ret = customParams;
			return ret;
		}

		public string GetExpiresAt()
		{
			// ExpiresAt is exposed as text through sbx200jo.d; SetExpiresAt converts it back with
			// sbx200jo.w.
			var ret = sbx200jo.d(oauthClient.ExpiresAt);
			return ret;
		}

		public int GetExpiresIn()
		{
			var ret = oauthClient.ExpiresIn;
			return ret;
		}

		public string GetFailureResponse()
		{
            string ret;
			// When the list has no entries, sbx200jo.i() is returned instead of reading Text.
			if (oauthClient.FailureResponse.Count == 0)
			{
				ret = sbx200jo.i();
			}
			else
			{
				ret = oauthClient.FailureResponse.Text;
			}
			return ret;
		}

		/// <summary>
		/// Maps the grant type to codes 0–3 in the same order SetGrantType accepts them; any other
		/// value goes to sbx200jo.b, and 0 is returned if that call returns.
		/// </summary>
		public int GetGrantType()
		{
            int ret = default(int);
            switch (oauthClient.GrantType)
			{
				case SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode:
					ret = 0;
                    break;
				case SBOAuth2.TSBOAuth2GrantType.oauthImplicit:
					ret = 1;
                    break;
				case SBOAuth2.TSBOAuth2GrantType.oauthResourceOwnerPassword:
					ret = 2;
                    break;
				case SBOAuth2.TSBOAuth2GrantType.oauthClientCredentials:
					ret = 3;
                    break;
				default:
					sbx200jo.b(1048580, "Unsupported OAuth grant type");
					break;
			}
			return ret;
		}

		/// <summary>
		/// Codes 0–3 mirror SetKeepAlivePolicy; an unknown policy goes to sbx200jo.b, and 0 is
		/// returned if that call returns.
		/// </summary>
		public int GetKeepAlivePolicy()
		{
			int ret = default(int);
            switch (httpClient.KeepAlivePolicy)
			{
				case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined:
					ret = 0;
                    break;
				case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive:
					ret = 1;
                    break;
				case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer:
					ret = 2;
                    break;
				case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled:
					ret = 3;
                    break;
				default:
					sbx200jo.b(19922945, "Unsupported keep-alive policy");
					break;
			}
			return ret;
		}

		public string GetPassword()
		{
			var ret = oauthClient.Password;
			return ret;
		}

		public string GetRedirectURL()
		{
			var ret = oauthClient.RedirectURL;
			return ret;
		}

		public string GetRefreshToken()
		{
			var ret = oauthClient.RefreshToken;
			return ret;
		}

		public string GetScope()
		{
			var ret = oauthClient.Scope;
			return ret;
		}

		public string GetState()
		{
			var ret = oauthClient.State;
			return ret;
		}

		public string GetSuccessResponse()
		{
            string ret;
			if (oauthClient.SuccessResponse.Count == 0)
			{
				ret = sbx200jo.i();
			}
			else
			{
				ret = oauthClient.SuccessResponse.Text;
			}
			return ret;
		}

		public int GetTimeout()
		{
			var ret = oauthClient.Timeout;
			return ret;
		}

		public string GetTokenType()
		{
			var ret = oauthClient.TokenType;
			return ret;
		}

		public string GetTokenURL()
		{
			var ret = oauthClient.TokenURL;
			return ret;
		}

		public string GetUsername()
		{
			var ret = oauthClient.Username;
			return ret;
		}

		public void SetAccessToken(string value)
		{
            oauthClient.AccessToken = value;
		}

		public void SetAuthURL(string value)
		{
            oauthClient.AuthURL = value;
		}

		public void SetAutoRefresh(bool value)
		{
            oauthClient.AutoRefresh = value;
		}

		public void SetClientID(string value)
		{
            oauthClient.ClientID = value;
		}

		public void SetClientSecret(string value)
		{
            oauthClient.ClientSecret = value;
		}

		public void SetExpiresAt(string value)
		{
            oauthClient.ExpiresAt = sbx200jo.w(value);
		}

		public void SetFailureResponse(string value)
		{
			// When sbx200jo.y(value) holds, the list is cleared instead of assigning Text.
			if (sbx200jo.y(value))
			{
				oauthClient.FailureResponse.Clear();
			}
			else
			{
				oauthClient.FailureResponse.Text = value;
			}
		}

		/// <summary>
		/// Code 0 means authorization code, 1 implicit, 2 resource-owner password and 3 client
		/// credentials. Other codes are passed to sbx200jo.b and leave GrantType unchanged.
		/// </summary>
		public void SetGrantType(int value)
		{
			switch (value)
			{
				case 0:
					oauthClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
                    break;
				case 1:
					oauthClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthImplicit;
                    break;
				case 2:
					oauthClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthResourceOwnerPassword;
                    break;
				case 3:
					oauthClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthClientCredentials;
                    break;
				default:
					sbx200jo.b(1048580, "Unsupported OAuth grant type");
					break;
			}
		}

		public void SetKeepAlivePolicy(int value)
		{
			// Same 0–3 code table as GetKeepAlivePolicy; other codes leave the policy unchanged
			// after sbx200jo.b is called.
			switch (value)
			{
				case 0:
					httpClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined;
                    break;
				case 1:
					httpClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
                    break;
				case 2:
					httpClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer;
                    break;
				case 3:
					httpClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled;
                    break;
				default:
					sbx200jo.b(1048580, "Unsupported keep-alive policy");
					break;
			}
		}

		public void SetPassword(string value)
		{
            oauthClient.Password = value;
		}

		public void SetRedirectURL(string value)
		{
            oauthClient.RedirectURL = value;
		}

		public void SetRefreshToken(string value)
		{
            oauthClient.RefreshToken = value;
		}

		public void SetScope(string value)
		{
            oauthClient.Scope = value;
		}

		public void SetState(string value)
		{
            oauthClient.State = value;
		}

		public void SetSuccessResponse(string value)
		{
            if (sbx200jo.y(value))
			{
				oauthClient.SuccessResponse.Clear();
			}
			else
			{
				oauthClient.SuccessResponse.Text = value;
			}
		}

		public void SetTimeout(int value)
		{
            oauthClient.Timeout = value;
		}

		public void SetTokenURL(string value)
		{
            oauthClient.TokenURL = value;
		}

		public void SetUsername(string value)
		{
            oauthClient.Username = value;
		}
		#endregion

        #region Properties

        /// <summary>
        /// Reading goes through GetAccessToken, so a plain property read can run BeforeCall,
        /// ApplyCustomParams and AfterCall; writing goes straight to the OAuth client.
        /// </summary>
        public string AccessToken
		{
			get
			{
				sbx200df _this = this;
                return _this.GetAccessToken();
            }
			set
			{
				sbx200df _this = this;
                _this.SetAccessToken(value);
            }
		}

		public string AuthURL
		{
			get
			{
				sbx200df _this = this;
                return _this.GetAuthURL();
            }
			set
			{
				sbx200df _this = this;
                _this.SetAuthURL(value);
            }
		}

		public bool AutoRefresh
		{
			get
			{
				sbx200df _this = this;
                return _this.GetAutoRefresh();
            }
			set
			{
				sbx200df _this = this;
                _this.SetAutoRefresh(value);
            }
		}

		public string ClientID
		{
			get
			{
				sbx200df _this = this;
                return _this.GetClientID();
            }
			set
			{
				sbx200df _this = this;
                _this.SetClientID(value);
            }
		}

		public string ClientSecret
		{
			get
			{
				sbx200df _this = this;
                return _this.GetClientSecret();
            }
			set
			{
				sbx200df _this = this;
                _this.SetClientSecret(value);
            }
		}

		/// <summary>
		/// Read-only; it returns the live collection, so callers edit it in place and the edits
		/// apply at the next ApplyCustomParams.
		/// </summary>
		public sbx200b6 CustomParameters
		{
			get
			{
				sbx200df _this = this;
                return _this.GetCustomParameters();
            }
		}

		public string ExpiresAt
		{
			get
			{
				sbx200df _this = this;
                return _this.GetExpiresAt();
            }
			set
			{
				sbx200df _this = this;
                _this.SetExpiresAt(value);
            }
		}

		public int ExpiresIn
		{
			get
			{
				sbx200df _this = this;
                return _this.GetExpiresIn();
            }
		}

		public string FailureResponse
		{
			get
			{
				sbx200df _this = this;
                return _this.GetFailureResponse();
            }
            set
			{
				sbx200df _this = this;
                _this.SetFailureResponse(value);
            }
		}

		public int GrantType
		{
			get
			{
				sbx200df _this = this;
                return _this.GetGrantType();
            }
            set
			{
				sbx200df _this = this;
                _this.SetGrantType(value);
            }
		}

		public int KeepAlivePolicy
		{
			get
			{
				sbx200df _this = this;
                return _this.GetKeepAlivePolicy();
            }
			set
			{
				sbx200df _this = this;
                _this.SetKeepAlivePolicy(value);
            }
		}

		public string Password
		{
			get
			{
				sbx200df _this = this;
                return _this.GetPassword();
            }
			set
			{
				sbx200df _this = this;
                _this.SetPassword(value);
            }
		}

		public string RedirectURL
		{
			get
			{
				sbx200df _this = this;
                return _this.GetRedirectURL();
            }
			set
			{
				sbx200df _this = this;
                _this.SetRedirectURL(value);
            }
		}

		public string Username
		{
			get
			{
				sbx200df _this = this;
                return _this.GetUsername();
            }
			set
			{
				sbx200df _this = this;
                _this.SetUsername(value);
            }
		}

		#endregion

        #region Localization
		/// <summary>
		/// Each instance returns the same shared ClassInfo singleton.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return sbx200df.ClassInfo.Instance;
		}
		static public void InitializeClassInfo(sbx200t.lj info)
		{
			 sbx200bq.b(info);
		}
		static public void FinalizeClassInfo(sbx200t.lj info)
		{
			 sbx200bq.a(info);
		}

        /// <summary>
        /// Singleton built in the static constructor: ce reports sbx200df as the type, cf creates a
        /// new instance for the given owner and argument, and cg and ch route to the static helpers
        /// that register and unregister it with sbx200bq.
        /// </summary>
        public class ClassInfo : sbx200bq.ml
		{
			protected ClassInfo()
			{
            }
			public static readonly sbx200df.ClassInfo Instance;
			static ClassInfo()
			{
				Instance = new sbx200df.ClassInfo();
			}
			public override Type ce()
			{
				return typeof(sbx200df);
			}
			public override object cf(object owner, object arg)
			{
				return new sbx200df(owner, arg);
			}
			public override void cg()
			{
				sbx200df.InitializeClassInfo(this);
			}
			public override void ch()
			{
				sbx200df.FinalizeClassInfo(this);
			}
		}
		#endregion
	}
}
