/*
 * Holds the request and response settings an HTTP(S) server fills in while it handles a
 * connection, a user list that only deals in one user type, two exception types, and shared
 * constants and helpers. Request params carry the parsed request line, header flags and
 * authentication state, and IsAuthenticated folds the SkipAuth, RequireAuth, session and OAuth2
 * flags into one verdict. Response params carry the settings for the reply. Both Clone methods
 * build a fresh instance and copy into it through Assign, so a clone holds only what Assign and
 * its base copy. The static __Global class supplies messages, HTML templates, default reason
 * phrases and random bytes.
 */
using System;

using SBArrayUtils;
using SBAuthorizationCommon;
using SBBaseClasses;
using SBCertificate;
using SBConstants;
using SBDNSCommon;
using SBDNSClient;
using SBDNSServer;
using SBDumper;
using SBHTTPSConstants;
using SBHTTPSCommon;
using SBPluggableAuthenticationCommon;
using SBResolverCommon;
using SBSockets;
using SBSSLCommon;
using SBSSLConstants;
using SBSSLServer;
using SBSSLKeyStorage;
using SBTypes;
using SBUserLockout;
using SBUserLocker;
using SBUserStorage;
using SBUsers;
using SBUtils;
using SBWebSocketCommon;
using SBWebSocketServer;
using SBWebSocketUtils;
using SBX509;

namespace SBHTTPSServer
{
	/// <summary>
	/// Per-request state. Header-derived flags are mostly public read-only, so they are set by code
	/// inside the assembly or in subclasses, which reach the protected internal fields directly.
	/// </summary>
	public class TElHTTPServerRequestParams : TElHTTPCustomRequestParams
	{
		#region Attributes

		/// <summary>
		/// Exposed only through the read-only AuthMethod property, so only code with field access
		/// can set it.
		/// </summary>
		protected internal string FAuthMethod;
		protected internal TSBHTTPVersion FHTTPVersion;
		protected internal TSBHTTPMethod FMethod;
		protected internal string FMethodStr;
		protected internal string FCustomMethod;
		protected internal string FURL;
		/// <summary>
		/// No property exposes this counter; it is reachable only from the assembly or derived
		/// classes.
		/// </summary>
		protected internal long FContentReceived;
		/// <summary>
		/// The transfer and accept flags from here to FAcceptIdentity have public getters at most,
		/// and several have no property at all, so outside code can read these values but never set
		/// them.
		/// </summary>
		protected internal bool FTransferEncSet;
		protected internal bool FInvalidTransferEnc;
		protected internal bool FChunked;
		protected internal bool FCompressed;
		protected internal bool FGZipped;
		protected internal bool FDeflated;
		protected internal bool FIdentity;
		protected internal bool FAcceptCompression;
		protected internal bool FAcceptChunked;
		protected internal bool FAcceptGZip;
		protected internal bool FAcceptDeflate;
		protected internal bool FPreferGzip;
		protected internal bool FAcceptIdentity;
		protected internal bool FExpects100Continue;
		protected internal bool FKeepAlive;
		protected internal bool FRequireAuth;
		/// <summary>
		/// When true, IsAuthenticated returns true before any other flag is looked at.
		/// </summary>
		protected internal bool FSkipAuth;
		protected internal bool FWebSocketRequest;
		/// <summary>
		/// Per-request authentication result, checked as an alternative to the session's own
		/// Authenticated flag.
		/// </summary>
		protected internal bool FAuthenticated;
		/// <summary>
		/// May be null; IsAuthenticated tests for null before it reads the session's flags.
		/// </summary>
		protected internal TElHTTPSession FSession;
		protected internal bool FRequireOAuth2;

		#endregion

		#region Properties
		public string CustomMethod { get { return FCustomMethod; } set { FCustomMethod = value; } }

		public bool Expects100Continue { get { return FExpects100Continue; } set { FExpects100Continue = value; } }

		public TSBHTTPVersion HTTPVersion { get { return FHTTPVersion; } set { FHTTPVersion = value; } }

		public bool KeepAlive { get { return FKeepAlive; } set { FKeepAlive = value; } }

		public TSBHTTPMethod Method { get { return FMethod; } set { FMethod = value; } }

		public string URL { get { return FURL; } set { FURL = value; } }

		public bool Chunked { get { return FChunked; } }

		public bool PreferGzip { get { return FPreferGzip; } }

		public bool AcceptGZip { get { return FAcceptGZip; } }

		public bool AcceptDeflate { get { return FAcceptDeflate; } }

		public bool AcceptChunked { get { return FAcceptChunked; } }

		public bool AcceptIdentity { get { return FAcceptIdentity; } }

		public string AuthMethod { get { return FAuthMethod; } }

		public bool RequireAuth { get { return FRequireAuth; } set { FRequireAuth = value; } }

		public bool Authenticated { get { return FAuthenticated; } set { FAuthenticated = value; } }

		public bool WebSocketRequest { get { return FWebSocketRequest; } }

		public TElHTTPSession Session { get { return FSession; } set { FSession = value; } }

		public bool RequireOAuth2 { get { return FRequireOAuth2; } set { FRequireOAuth2 = value; } }

        public bool SkipAuth { get { return FSkipAuth; } set { FSkipAuth = value; } }        

        #endregion

        #region Methods

        /// <summary>
        /// URL and CustomMethod start as empty strings rather than null, so callers can compare or
        /// concatenate them right after construction.
        /// </summary>
        public TElHTTPServerRequestParams() : base()
		{
			FURL = "";
			FCustomMethod = "";
			FWebSocketRequest = false;
			FSession = null;
			FRequireOAuth2 = false;
            FSkipAuth = false;
            FAuthenticated = false;
        }

		/// <summary>
		/// Clears this class's strings before base.Destroy runs, so subclass state is released
		/// before the base tears down its own.
		/// </summary>
		public override void Destroy()
		{
			FURL = "";
			FCustomMethod = "";
			base.Destroy();
		}

		/// <summary>
		/// The base copies its shared fields first. The request-line fields and the WebSocket flag
		/// are copied only when Source is also a request-params object. KeepAlive, the accept and
		/// transfer flags, the auth flags and Session are not copied, so a copy keeps the
		/// constructor defaults for them.
		/// </summary>
		public void Assign(object Source)
		{
			base.Assign(Source);
			if (Source is TElHTTPServerRequestParams)
			{
				this.HTTPVersion = (Source as TElHTTPServerRequestParams).HTTPVersion;
				this.Method = (Source as TElHTTPServerRequestParams).Method;
				this.CustomMethod = (Source as TElHTTPServerRequestParams).CustomMethod;
				this.URL = (Source as TElHTTPServerRequestParams).URL;
				// Written through the field because the WebSocketRequest property has no setter.
				FWebSocketRequest = (Source as TElHTTPServerRequestParams).WebSocketRequest;
			}
		}

		/// <summary>
		/// Returned as object, so callers must cast. The result holds only the fields Assign
		/// copies.
		/// </summary>
		public override object Clone()
		{
			TElHTTPServerRequestParams result;
			result = new TElHTTPServerRequestParams();
			result.Assign(this);
			return result;
		}

		#endregion

        #region IsAuthenticated

        /// <summary>
        /// With SkipAuth false, the basic check passes if auth is not required, or if it is
        /// required and either this request or its session is marked authenticated. Example:
        /// RequireAuth true, request flag false, session Authenticated true, RequireOAuth2 true,
        /// session OAuth2Authenticated false. The basic check yields true, and the OAuth2 step
        /// turns the result to false.
        /// </summary>
        public bool IsAuthenticated()
        {
            bool result;
            if (FSkipAuth)
                return true;
            // RequireAuth false makes the basic check true on its own. An RequireOAuth2 request
            // still needs an OAuth2-authenticated session, even when RequireAuth is off.
            result = ((RequireAuth && FAuthenticated) || (RequireAuth && FSession != null && FSession.Authenticated)) || (!RequireAuth);
            // The OAuth2 check runs only after the basic check passed, and a request with
            // RequireOAuth2 set and no session attached is reported as not authenticated.
            if (result && FRequireOAuth2)
                result = result && FSession != null && FSession.OAuth2Authenticated;
            return result;
        }

        #endregion
    }

	/// <summary>
	/// Settings for the reply sent back on a connection. The Real-prefixed fields have no
	/// properties and are reachable only from inside the assembly or from subclasses.
	/// </summary>
	public class TElHTTPServerResponseParams : TElHTTPParams
	{
		#region Attributes

		protected internal bool FRealKeepAlive;
		protected internal bool FRealChunked;
		protected internal bool FRealCompressed;
		protected internal bool FGZipped;
		protected internal bool FDeflated;
		protected internal bool FPreferGzip;
		/// <summary>
		/// Starts at -1 and is exposed as CompressionLevel. Assign does not copy it, so a clone
		/// always has -1.
		/// </summary>
		protected internal int FCompLevel;
		protected internal TSBHTTPVersion FHTTPVersion;
		protected internal bool FAcceptRanges;
		protected internal string FLocation;
		protected internal int FStatusCode;
		protected internal bool FUseKeepAlive;
		protected internal string FServer;
		/// <summary>
		/// Expires and LastModified start at DateTime(0), the same value as DateTime.MinValue.
		/// </summary>
		protected internal DateTime FExpires;
		protected internal bool FUseCompression;
		protected internal bool FUseChunkedTransfer;
		protected internal DateTime FLastModified;
		protected internal string FReasonPhrase;
		protected internal bool FWebSocketResponse;

		#endregion

		#region Properties

		public bool AcceptRanges { get { return FAcceptRanges; } set { FAcceptRanges = value; } }

		public string Location { get { return FLocation; } set { FLocation = value; } }

		public int StatusCode { get { return FStatusCode; } set { FStatusCode = value; } }

		public DateTime Expires { get { return FExpires; } set { FExpires = value; } }

		public DateTime LastModified { get { return FLastModified; } set { FLastModified = value; } }

		public string ReasonPhrase { get { return FReasonPhrase; } set { FReasonPhrase = value; } }

		public string Server { get { return FServer; } set { FServer = value; } }

		public bool UseChunkedTransfer { get { return FUseChunkedTransfer; } set { FUseChunkedTransfer = value; } }

		public bool UseCompression { get { return FUseCompression; } set { FUseCompression = value; } }

		public int CompressionLevel { get { return FCompLevel; } set { FCompLevel = value; } }

		public bool UseKeepAlive { get { return FUseKeepAlive; } set { FUseKeepAlive = value; } }

		public bool WebSocketResponse { get { return FWebSocketResponse; } set { FWebSocketResponse = value; } }
       
        #endregion

        #region Methods

        /// <summary>
        /// Chunked transfer and AcceptRanges start on. UseCompression and UseKeepAlive keep the
        /// bool default of false until a caller sets them.
        /// </summary>
        public TElHTTPServerResponseParams() : base()
		{
			FLastModified = new DateTime(0);
			FExpires = new DateTime(0);
			FUseChunkedTransfer = true;
			FAcceptRanges = true;
			FCompLevel = -1;
			FLocation = "";
			FContentType = "";
			FServer = "";
			FReasonPhrase = "";
			FWebSocketResponse = false;
		}

		public override void Destroy()
		{
			FLocation = "";
			FContentType = "";
			FServer = "";
			FReasonPhrase = "";
			base.Destroy();
		}

		/// <summary>
		/// After the base copy, only the range, chunked, location, status, expiry, keep-alive,
		/// reason, server and last-modified settings are copied. The compression settings,
		/// FWebSocketResponse and the Real-prefixed fields keep this instance's values.
		/// </summary>
		public void Assign(object Source)
		{
			base.Assign(Source);
			if (Source is TElHTTPServerResponseParams)
			{
				FAcceptRanges = (Source as TElHTTPServerResponseParams).FAcceptRanges;
				FUseChunkedTransfer = (Source as TElHTTPServerResponseParams).FUseChunkedTransfer;
				FLocation = (Source as TElHTTPServerResponseParams).Location;
				FStatusCode = (Source as TElHTTPServerResponseParams).FStatusCode;
				this.Expires = (Source as TElHTTPServerResponseParams).Expires;
				this.UseKeepAlive = (Source as TElHTTPServerResponseParams).UseKeepAlive;
				this.Location = (Source as TElHTTPServerResponseParams).Location;
				this.ReasonPhrase = (Source as TElHTTPServerResponseParams).ReasonPhrase;
				this.Server = (Source as TElHTTPServerResponseParams).Server;
				this.StatusCode = (Source as TElHTTPServerResponseParams).StatusCode;
				this.LastModified = (Source as TElHTTPServerResponseParams).LastModified;
			}
		}

		/// <summary>
		/// Yields a new response-params object. Fields that Assign skips keep constructor defaults,
		/// such as CompressionLevel at -1.
		/// </summary>
		public override object Clone()
		{
			TElHTTPServerResponseParams result;
			result = new TElHTTPServerResponseParams();
			result.Assign(this);
			return result;
		}
        #endregion
	}

	/// <summary>
	/// User list whose entries are created and returned as TElHTTPSUser. It also holds the
	/// authentication realm, which starts at the SAuthRealm constant.
	/// </summary>
	public class TElHTTPSUsers : TElUsers
	{
		#region Attributes

		protected internal object FOwner;
		protected internal string FAuthRealm;

		#endregion

		#region Properties

		/// <summary>
		/// Gives the indexer the metadata name HTTPSUsers instead of the default Item, so .NET
		/// languages that see indexers by name use that name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("HTTPSUsers")]
		public TElHTTPSUser this[int Index] { get { return GetHTTPSUsers(Index); } }

		public object Owner { get { return FOwner; } }

		public string AuthRealm { get { return FAuthRealm; } set { FAuthRealm = value; } }

        #endregion

        #region Methods

        /// <summary>
        /// Factory hook used when the base list creates a user itself, so those entries are
        /// TElHTTPSUser instances with an empty name.
        /// </summary>
        protected internal override TElCustomUser DoCreateNewUser()
        {
            TElCustomUser result;
            result = new TElHTTPSUser("");
            return result;
        }

        /// <summary>
        /// Throws EElUserStorageError when the entry is of another user class. A null entry also
        /// fails the type test and throws.
        /// </summary>
        protected internal TElHTTPSUser GetHTTPSUsers(int Index)
        {
            TElHTTPSUser result;
            TElCustomUser FUser;

            FUser = base[Index];
            if (FUser is TElHTTPSUser)
                result = FUser as TElHTTPSUser;
            else
                throw new EElUserStorageError("Invalid user class");

            return result;
        }

        /// <summary>
        /// Passes null to the base constructor and keeps the owner only in FOwner, which the Owner
        /// property returns.
        /// </summary>
        public TElHTTPSUsers(object Owner) : base(null)
		{
			FOwner = Owner;
			FAuthRealm = __Global.SAuthRealm;
		}

		public override void Destroy()
		{
			// Clears the realm string by reference before the owner link is dropped and the base
			// list is destroyed.
			SBUtils.__Global.ReleaseString(ref FAuthRealm);
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// The password goes through the Password property setter. The new user then enters the
		/// list through the base AddUser.
		/// </summary>
		public void AddHTTPSUser(string UserName, string Password)
		{
			TElHTTPSUser FUser;

			FUser = new TElHTTPSUser(UserName);
			FUser.Password = Password;
			AddUser(FUser);
		}

		/// <summary>
		/// Replaces the entry rather than editing it. The new user gets only the name and password,
		/// so other settings on the old user object do not carry over.
		/// </summary>
		public void UpdateHTTPSUser(string UserName, string Password)
		{
			DeleteUser(UserName);
			AddHTTPSUser(UserName, Password);
		}

		/// <summary>
		/// Returns null both when no user has that name and when the match is not a TElHTTPSUser.
		/// Unlike the indexer, it never throws for a wrong type.
		/// </summary>
		public TElHTTPSUser FindHTTPSUser(string UserName)
		{
			TElHTTPSUser result;
			TElCustomUser FUser;

			FUser = FindUser(UserName);
			if (FUser is TElHTTPSUser)
				result = FUser as TElHTTPSUser;
			else
				result = null;
			return result;
		}

		/// <summary>
		/// Builds an HTTPS user from an already hashed record. Salt and hash go through
		/// SetHashedPassword, and PasswordHA1 is written straight into the field instead of being
		/// derived from a plain password.
		/// </summary>
		public override void AddUniversalUser(TElUniversalUser User)
		{
			TElHTTPSUser FUser;

			FUser = new TElHTTPSUser(User.Name);
			FUser.SetHashedPassword(User.Salt, User.Password, false);
			FUser.FPasswordHA1 = User.PasswordHA1;
			AddUser(FUser);
		}

        #endregion
    }

	/// <summary>
	/// Server exception whose constructors all forward their arguments unchanged to the same-shaped
	/// base constructors. It derives from ESecureBlackboxError, not from the SSL server error
	/// types.
	/// </summary>
	public class EElHTTPSServerError : ESecureBlackboxError
	{
        #region Constructors

        public EElHTTPSServerError(string AMessage) : base(AMessage)
		{
		}

		public EElHTTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		#region Overloads with 2 error codes
		public EElHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		#endregion

		public EElHTTPSServerError(int AErrorCode, string AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElHTTPSServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

        #region Overloads with a single message and a single formatting param

        public EElHTTPSServerError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}			
		#endregion

		#region Overloads with two formatting params
		public EElHTTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHTTPSServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		#endregion

		#region Overloads with three formatting params
		public EElHTTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		#endregion

		#region Overloads with four formatting params
		public EElHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		#endregion

        #region Overloads with two error codes and a message format and a single formatting params
        public EElHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		#endregion

		#region Overloads with two error codes and a message format and two params
		public EElHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		#endregion

        #endregion
    }

    /// <summary>
    /// Same constructor set as EElHTTPSServerError, but it derives from EElSimpleSSLServerError. A
    /// handler catching that SSL base type also catches this one.
    /// </summary>
    public class EElSimpleHTTPSServerError : EElSimpleSSLServerError
	{
        #region Constructors

        public EElSimpleHTTPSServerError(string AMessage) : base(AMessage)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		#region Overloads with 2 error codes
		public EElSimpleHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		#endregion

		public EElSimpleHTTPSServerError(int AErrorCode, string AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

        #region Overloads with a single message and a single formatting param

        public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}			
		#endregion

		#region Overloads with two formatting params
		public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		#endregion

		#region Overloads with three formatting params
		public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		#endregion

		#region Overloads with four formatting params
		public EElSimpleHTTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		#endregion

        #region Overloads with two error codes and a message format and a single formatting params
        public EElSimpleHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		#endregion

		#region Overloads with two error codes and a message format and two params
		public EElSimpleHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleHTTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		#endregion

        #endregion
    }

    /// <summary>
    /// Module-level constants and helpers shared by the HTTPS server code.
    /// </summary>
    public static class __Global
	{
		#region Constants

		#region TSBHTTPServerConnStage enum
		/// <summary>
		/// Enum members repeated as constants so callers can write csHeader and the like without
		/// qualifying the enum type.
		/// </summary>
		public const TSBHTTPServerConnStage csHeader = TSBHTTPServerConnStage.csHeader;
		public const TSBHTTPServerConnStage csBody = TSBHTTPServerConnStage.csBody;
		public const TSBHTTPServerConnStage csTunnel = TSBHTTPServerConnStage.csTunnel;
		#endregion

		#region TSBOAUTH2ErrorReportType enum
		public const TSBOAUTH2ErrorReportType oerNone = TSBOAUTH2ErrorReportType.oerNone;
		public const TSBOAUTH2ErrorReportType oerParam = TSBOAUTH2ErrorReportType.oerParam;
		public const TSBOAUTH2ErrorReportType oerFragment = TSBOAUTH2ErrorReportType.oerFragment;
		#endregion

		/// <summary>
		/// Default realm given to every new TElHTTPSUsers list.
		/// </summary>
		internal const string SAuthRealm = "SecureBlackbox";
		internal const string SNotImplemented = "Not implemented";
		internal const string SInvalidRequest = "Invalid client request.";
        internal const string SInvalidMultipartFormContent = "Error parsing multipart/form-data content.";

        internal const string SOnGetUserDigestAuthInfoNotSet = "Unable to authorize the user using Digest authentication: OnGetUserDigestAuthInfo event handler has not been assigned.";
		internal const string SOnVerifyUserAuthInfoNotSet = "Unable to authorize the user: OnVerifyUserAuthInfo event handler has not been assigned.";
		internal const string SAuthRealmNotSet = "Unable to authorize the user: AuthRealm property value not set";

		internal const string SNoSessionCreated = "No session exists for current user to initialize OAuth2";

		internal const string SWrongConnectionId = "Wrong HTTP(S) connection ID";

		internal const string SMethodNotSupportedInWSMode = "The method can not be invoked in WebSockets mode";
		internal const string SMethodSupportedInWSMode = "The method can be invoked only in WebSockets mode";

		internal const string SWrongRequestFilterFormat = "Wrong request filter string format";

		internal const string SJsonInvalidRequest = "{\"error\":\"invalid_request\"}";
		/// <summary>
		/// Composite format string for String.Format, with doubled braces producing literal JSON
		/// braces. Arguments 0 to 3 fill the access token, lifetime, refresh token and token type.
		/// expires_in is left unquoted, so argument 1 must format as a number for the result to be
		/// valid JSON.
		/// </summary>
		internal const string SJsonAccessToken = "{{\"access_token\":\"{0}\", \"expires_in\":{1}, \"refresh_token\":\"{2}\", \"token_type\":\"{3}\"}}";

		/// <summary>
		/// Login page with percent-delimited placeholders that must be replaced before it is
		/// served. %CSRF% and %CSRF_TOKEN% do not overlap as search strings, because a percent sign
		/// follows CSRF in one and an underscore in the other. The two can therefore be replaced in
		/// either order.
		/// </summary>
		internal const string SAuthFormTemplate = "<html>" +
			"<head>" +
				"<title>HTTP Login Page</title>" +
			"</head>" +
			"<body>" +
				"<center>" +
					"<h1>Enter login credentials</h2>" +
					"<form action=\"%URL%\" method=\"POST\">Login:" +
						"<br/>" +
						"<input type=\"text\" name=\"%LOGIN%\"/>" +
						"<br/>" +
						"Password:" +
						"<br/>" +
						"<input type=\"password\" name=\"%PASSWORD%\"/>" +
						"<br/>" +
						"<input type=\"hidden\" name=\"%CSRF%\" value=\"%CSRF_TOKEN%\"/>" +
						"<input type=\"submit\" value=\"Login\"/>" +
					"</form>" +
				"</center>" +
			"</body>" +
		"</html>";

		/// <summary>
		/// OAuth2 consent page with placeholders %APPNAME%, %SCOPE%, %ALLOW_URL% and %DENY_URL%.
		/// The buttons work only through the inline script, which sends the browser to the allow or
		/// deny URL. Those choices are therefore plain navigations and need JavaScript enabled.
		/// </summary>
		internal const string SConfirmPageTemplate = "<html>" +
            "<head>" +
                "<title>SecureBlackbox OAuth2 Confirmation Page</title>" +
            "</head>" +
            "<body>" +
                "<center>" +
                    "<h1>An application would like to connect to your account!</h1>" +
                    "<h2>The application %APPNAME% would like the ability to access:</h2>" +
                    "<h3>%SCOPE%</h3>" +
                    "<button type=\"button\" id=\"yes\">Yes</button>" +
                    "<button type=\"button\" id=\"no\">No</button>" +
                "</center>" +
                "<script>" +  
                    "document.getElementById('yes').onclick = function() {window.location = \"%ALLOW_URL%\";};" +
                    "document.getElementById('no').onclick = function() {window.location = \"%DENY_URL%\";};" +
                "</script>" +
            "</body>" +
        "</html>";

		internal const string SUnknownOAuth2Client = "Unknown OAuth2 client request";
		#endregion
		#region Methods
		/// <summary>
		/// Maps a status code to its standard HTTP reason phrase. For example, 404 gives "Not
		/// Found". Codes with no case, such as 306, 308, 418 or 422, fall through and return an
		/// empty string.
		/// </summary>
		public static string GetDefaultReasonPhrase(int ResponseCode)
		{
			string result;
			result = "";
			switch (ResponseCode)
			{
				case 100:
					result = "Continue";
					break;
				case 101:
					result = "Switching Protocols";
					break;
				case 102:
					result = "Processing";
					break;
				case 200:
					result = "OK";
					break;
				case 201:
					result = "Created";
					break;
				case 202:
					result = "Accepted";
					break;
				case 203:
					result = "Non-Authoritative Information";
					break;
				case 204:
					result = "No Content";
					break;
				case 205:
					result = "Reset Content";
					break;
				case 206:
					result = "Partial Content";
					break;
				case 207:
					result = "Multi-Status";
					break;
				case 300:
					result = "Multiple Choices";
					break;
				case 301:
					result = "Moved Permanently";
					break;
				case 302:
					result = "Found";
					break;
				case 303:
					result = "See Other";
					break;
				case 304:
					result = "Not Modified";
					break;
				case 305:
					result = "Use Proxy";
					break;
				case 307:
					result = "Temporary Redirect";
					break;
				case 400:
					result = "Bad Request";
					break;
				case 401:
					result = "Unauthorized";
					break;
				case 402:
					result = "Payment Required";
					break;
				case 403:
					result = "Forbidden";
					break;
				case 404:
					result = "Not Found";
					break;
				case 405:
					result = "Method Not Allowed";
					break;
				case 406:
					result = "Not Acceptable";
					break;
				case 407:
					result = "Proxy Authentication Required";
					break;
				case 408:
					result = "Request Time-out";
					break;
				case 409:
					result = "Conflict";
					break;
				case 410:
					result = "Gone";
					break;
				case 411:
					result = "Length Required";
					break;
				case 412:
					result = "Precondition Failed";
					break;
				case 413:
					result = "Request Entity Too Large";
					break;
				case 414:
					result = "Request-URI Too Large";
					break;
				case 415:
					result = "Unsupported Media Type";
					break;
				case 416:
					result = "Requested range not satisfiable";
					break;
				case 417:
					result = "Expectation Failed";
					break;
				case 423:
					result = "Locked";
					break;
				case 500:
					result = "Internal Server Error";
					break;
				case 501:
					result = "Not Implemented";
					break;
				case 502:
					result = "Bad Gateway";
					break;
				case 503:
					result = "Service Unavailable";
					break;
				case 504:
					result = "Gateway Time-out";
					break;
				case 505:
					result = "HTTP Version not supported";
					break;
				}
			return result;

		}

		#region GenerateRandomArray
		/// <summary>
		/// Allocates Size bytes, fills them from SBRndGenerate, and then writes the result to the
		/// trace dumper at ddlTrace level.
		/// </summary>
		internal static byte[] GenerateRandomArray(int Size)
		{
			byte[] result = default(byte[]);
			SBUtils.__Global.SetLength(ref result, Size);
			SBRandom.__Global.SBRndGenerate(result, 0, Size);
			// The dumper is used only when one is installed and its level is not ddlNoDump.
			// Otherwise no trace output is produced.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "",  "HTTPServer", "SBHTTPSServer",  "", "GenerateRandomArray", "Result:");
				// The length passed is 0 when the array is null, so the dump call never
				// dereferences a null result.
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, "", "HTTPServer", "SBHTTPSServer", "", "GenerateRandomArray", result, 0, result == null ? 0: result.Length);
			}
			return result;
        }
        #endregion

        #endregion
    }

}
