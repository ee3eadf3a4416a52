using System;
using System.IO;
using nsoftware.SecureBlackbox;

/// <summary>
/// Core of the Authenticator component: a server-side, multi-step user authentication. StartAuth picks the methods of a
/// user (a listed user: "password" when it has a password, then "otp-h" or "otp-t" by its OTP algorithm; an unknown
/// user: DefaultAuthMethods; the AuthStart handler may rewrite the list), starts the first one and hands out an
/// opaque state (AuthenticationState's text); ContinueAuth checks one method's answer against that state: passwords
/// and one-time passwords of listed users locally (HOTP/TOTP through the OTP server core sbx200d3), unknown users and
/// custom methods through the AuthVerify handler, "dcauth" through the library's DC authenticator (the server
/// certificates it returns go to Certificates and their chain is validated). Results: 1 done, 0 go on, 2 failed.
/// Events reach the owning component (nsoftware.SecureBlackbox.Authenticator) through its Fire* methods.
/// </summary>
[sbx200jc("Authenticator", 9730, "")]
public class sbx200an : sbx200t
{
	const int ErrorNoUserId = 50331649;
	const int ErrorInvalidValue = 1048580;
	const int ErrorEmptyMethods = 1048578;

	protected Authenticator owner;
	protected sbx200ao authInfo;
	protected sbx200ap users;
	protected sbx200ap usersRef;
	protected string defaultAuthMethods;
	protected sbx200ab externalCrypto;
	protected sbx200w signingCertificate;
	protected DateTime validationMoment;
	protected sbx200kx validation;
	protected sbx200u certificates;
	protected int delta;
	protected DateTime baseTime;

	public sbx200an(object A_0, object A_1) : base(A_0, A_1)
	{
		owner = A_0 as Authenticator;
		authInfo = new sbx200ao();
		users = new sbx200ap();
		usersRef = users;
		// unknown users are asked for a password (checked by the AuthVerify handler) unless this is changed
		defaultAuthMethods = "password";
		delta = 0;
		baseTime = SBUtils.__Global.EmptyDateTime();
		externalCrypto = new sbx200ab();
		signingCertificate = null;
		validation = new sbx200kx();
		validationMoment = SBUtils.__Global.EmptyDateTime();
		certificates = new sbx200u();
	}

	public override void cj()
	{
		Free(ref authInfo);
		Free(ref users);
		Free(ref externalCrypto);
		Free(ref signingCertificate);
		Free(ref validation);
		Free(ref certificates);
		base.cj();
	}

	static void Free<T>(ref T value) where T : class
	{
		object o = value;
		sbx200jo.a(ref o);
		value = null;
	}

	// ---- method lists ("a;b" or "a,b") ----

	protected static bool IsCustomAuthMethod(string method)
	{
		return !(SBStrUtils.__Global.StringEquals(method, "password", true) || SBStrUtils.__Global.StringEquals(method, "otp-h", true)
			|| SBStrUtils.__Global.StringEquals(method, "otp-t", true) || SBStrUtils.__Global.StringEquals(method, "dcauth", true));
	}

	/// <summary>The first method of the list ("" for an empty list).</summary>
	protected static string FirstMethod(string methods)
	{
		string list = (methods ?? "").Replace(',', ';');
		int p = list.IndexOf(';');
		return p >= 0 ? list.Substring(0, p) : list;
	}

	/// <summary>The list without its first method, ';'-separated ("" when one or none is left).</summary>
	protected static string RemainingMethods(string methods)
	{
		string list = (methods ?? "").Replace(',', ';');
		int p = list.IndexOf(';');
		return p >= 0 ? list.Substring(p + 1) : "";
	}

	protected SBUserStorage.sbx200hx FindUser(string userId)
	{
		for (int i = 0; i < users.Count; i++)
		{
			SBUserStorage.sbx200hx user = users.a(i);
			// user names match case-sensitively
			if (SBStrUtils.__Global.StringEquals(userId, user.c(), false))
				return user;
		}
		return null;
	}

	/// <summary>
	/// Starts authMethod (already in authInfo): tells the handler which methods will follow, prepares the data the
	/// client needs (dcauth: the signing request; a custom method: what CustomAuthStart gives); returns the method's
	/// own data, kept in the state for AuthVerify.
	/// </summary>
	protected string InvokeAuthStart(string userId, string remaining)
	{
		string result = "";
		authInfo.authMethodPars = "";
		if (owner != null)
			owner.FireAuthAttemptStart(userId, authInfo.authMethod, remaining);
		if (authInfo.authMethod == "dcauth")
		{
			authInfo.authMethodPars = GetDCAuthData(externalCrypto.h());
		}
		else if (IsCustomAuthMethod(authInfo.authMethod) && owner != null)
		{
			string[] pars = new string[] { "" };
			string[] data = new string[] { "" };
			owner.FireCustomAuthStart(userId, authInfo.authMethod, pars, data);
			authInfo.authMethodPars = pars[0] ?? "";
			result = data[0] ?? "";
		}
		return result;
	}

	/// <summary>A listed user's password decides; for an unknown user the AuthVerify handler (no handler: failure).</summary>
	protected int VerifyPassword(string userId, string response)
	{
		SBUserStorage.sbx200hx user = FindUser(userId);
		if (user != null)
			return user.NativeUser.IsValidPassword(response) ? 1 : 2;
		return VerifyByHandler(userId, "password", response, "");
	}

	/// <summary>One-time password of a listed user: HOTP (its OTP value is the counter) or TOTP (the interval).</summary>
	protected int VerifyOneTimePassword(string userId, string method, bool timeBased, string response)
	{
		SBUserStorage.sbx200hx user = FindUser(userId);
		if (user == null)
			return VerifyByHandler(userId, method, response, "");
		sbx200d3 otp = new sbx200d3(null, null);
		try
		{
			otp.a(delta);
			if (timeBased)
			{
				otp.a(sbx200jo.d(baseTime));
				return otp.a(user.r(), user.o(), user.n(), user.m(), response) ? 1 : 2;
			}
			return otp.a(user.r(), user.o(), user.n(), response) ? 1 : 2;
		}
		finally
		{
			Free(ref otp);
		}
	}

	protected int VerifyByHandler(string userId, string method, string response, string methodData)
	{
		if (owner == null)
			return 2;
		bool[] valid = new bool[] { false };
		owner.FireAuthVerify(userId, method, response, methodData, valid);
		return valid[0] ? 1 : 2;
	}

	SBDCAuth.TElBasicDCAuthenticator NewDCAuthenticator(SBCustomCertStorage.TElMemoryCertStorage storage)
	{
		SBDCAuth.TElBasicDCAuthenticator dc = new SBDCAuth.TElBasicDCAuthenticator();
		dc.KeyID = externalCrypto.c();
		dc.KeySecret = externalCrypto.e();
		dc.OnAuthStart += OnDCAuthStart;
		if (signingCertificate != null)
			storage.Add(signingCertificate.akr, false);
		dc.CertStorage = storage;
		dc.SigningCertIndex = 0;
		return dc;
	}

	/// <summary>The message to be signed goes to ExternalCrypto.Data; it is always accepted.</summary>
	void OnDCAuthStart(object sender, byte[] data, DateTime startTime, ref bool doContinue)
	{
		externalCrypto.d(SBStrUtils.__Global.UTF8ToStr(data));
		doContinue = true;
	}

	SBDCEnc.TElDCEncoding DCEncoding()
	{
		// mode 4: JSON, otherwise XML
		return externalCrypto.n() == 4 ? SBDCJSONEnc.__Global.DCJSONEncoding() : SBDCXMLEnc.__Global.DCXMLEncoding();
	}

	/// <summary>The remote-signing request for the data, as text.</summary>
	protected string GetDCAuthData(string data)
	{
		SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage();
		SBDCAuth.TElBasicDCAuthenticator dc = NewDCAuthenticator(storage);
		try
		{
			SBDC.TElDCAsyncState request = dc.StartAuthentication(SBStrUtils.__Global.StrToUTF8(data ?? ""));
			try
			{
				using (MemoryStream ms = new MemoryStream())
				{
					request.SaveToStream(ms, DCEncoding());
					return SBStrUtils.__Global.UTF8ToStr(ms.ToArray());
				}
			}
			finally
			{
				Free(ref request);
			}
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception e)
		{
			throw new sbx200n(e, sbx200n.b(e), "Failed to process the request: " + e.Message);
		}
		finally
		{
			Free(ref dc);
			Free(ref storage);
		}
	}

	/// <summary>
	/// Loads the signed response and maps the DC outcome (1 done, 0 further steps, 2 failed); the server's certificates
	/// go to Certificates and their chain is validated at ValidationMoment (empty: now). Any failure is raised.
	/// </summary>
	protected int VerifyDCAuth(string response)
	{
		SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage();
		SBDCAuth.TElBasicDCAuthenticator dc = NewDCAuthenticator(storage);
		try
		{
			SBDC.TElDCAsyncState signed = new SBDC.TElDCAsyncState();
			SBDC.TElDCAsyncState next = null;
			SBDCAuth.TElDCAuthToken token = null;
			int result;
			try
			{
				using (MemoryStream ms = new MemoryStream(SBStrUtils.__Global.StrToUTF8(response)))
					signed.LoadFromStream(ms, DCEncoding());
				SBDCAuth.TSBAuthResult outcome = dc.ContinueAuthentication(signed, ref next, ref token);
				result = outcome == SBDCAuth.TSBAuthResult.arSuccess ? 1 : outcome == SBDCAuth.TSBAuthResult.arFurtherAuthNeeded ? 0 : 2;
				sbx200kk.a(dc.ServerCertStorage, certificates, true);
			}
			finally
			{
				Free(ref signed);
				Free(ref next);
				Free(ref token);
			}
			ValidateChain(dc.ServerCertStorage, SBUtils.__Global.IsEmptyDateTime(validationMoment) ? SBUtils.__Global.UTCNow() : validationMoment);
			return result;
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception e)
		{
			throw new sbx200n(e, sbx200n.b(e), "Failed to process the request: " + e.Message);
		}
		finally
		{
			Free(ref dc);
			Free(ref storage);
		}
	}

	/// <summary>
	/// Validates the first certificate of the storage (the signer) with the others as extra certificates, by the
	/// validation settings (trusted/known/blocked lists, revocation, offline mode); result, details and log are kept; a
	/// chain that is not valid is refused unless IgnoreChainValidationErrors is set.
	/// </summary>
	protected void ValidateChain(SBCustomCertStorage.TElCustomCertStorage storage, DateTime moment)
	{
		validation.ce();
		if (storage == null || storage.Count == 0)
			return;
		validation.cf();
		SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
		try
		{
			validation.CertValidatorTuner.a(validator);
			validation.a(validator);
			SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvInvalid;
			int reason = 0;
			validator.Validate(storage[0], storage, validation.ForceCompleteChainValidation, moment, ref validity, ref reason);
			validation.ChainValidationResult = sbx200kj.a(validity);
			validation.ChainValidationDetails = sbx200kj.q(reason);
			validation.ValidationLog = validator.InternalLogger.Log.Text;
		}
		finally
		{
			validation.CertValidatorTuner.b(validator);
			Free(ref validator);
		}
		if (validation.ChainValidationResult != 0 && !validation.IgnoreChainValidationErrors)
			sbx200jo.b(ErrorInvalidValue, "Certificate chain validation failed");
	}

	// ---- operations ----

	/// <summary>Starts authenticating a user; 1 when no method is needed, else 0 and the state in AuthInfo.</summary>
	public int StartAuth(string userId)
	{
		if (SBStrUtils.__Global.StringIsEmpty(userId))
			sbx200jo.b(ErrorNoUserId, "The user ID is not set");
		int result = 1;
		string methods = "";
		SBUserStorage.sbx200hx user = FindUser(userId);
		if (user != null)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(user.e()))
				methods = "password";
			if (user.t() == 1)
				methods += (methods.Length > 0 ? ";" : "") + "otp-h";
			else if (user.t() == 2)
				methods += (methods.Length > 0 ? ";" : "") + "otp-t";
		}
		else
		{
			methods = defaultAuthMethods;
		}
		if (owner != null)
		{
			string[] cell = new string[] { methods };
			owner.FireAuthStart(userId, cell);
			methods = cell[0] ?? "";
		}
		if (!SBStrUtils.__Global.StringIsEmpty(methods))
			result = 0;
		authInfo.authMethod = FirstMethod(methods);
		AuthenticationState state = new AuthenticationState(userId, SBUtils.__Global.DateTimeUtcNow());
		try
		{
			state.AuthMethods = methods;
			if (result == 0)
			{
				state.AuthMethodData = InvokeAuthStart(userId, RemainingMethods(methods));
				state.StartAuthMethod(authInfo.authMethod, authInfo.authMethodPars, state.AuthMethodData);
			}
			authInfo.state = state.SaveToString();
		}
		finally
		{
			Free(ref state);
		}
		authInfo.userID = userId;
		authInfo.completedMethods = "";
		authInfo.remainingMethods = methods;
		authInfo.lastAuthResult = result;
		authInfo.lastAuthMessage = "";
		return result;
	}

	/// <summary>
	/// Checks the answer to the current method of the state; 1 all done, 0 the next method is started (its state in
	/// AuthInfo), 2 failed. The AuthAttemptResult handler may change the result and the remaining methods.
	/// </summary>
	public int ContinueAuth(string stateText, string token)
	{
		if (SBStrUtils.__Global.StringIsEmpty(token))
			sbx200jo.b(ErrorNoUserId, "No input data");
		if (SBStrUtils.__Global.StringIsEmpty(stateText))
			sbx200jo.b(ErrorInvalidValue, "Authentication state is not set");
		string method;
		string remaining;
		int result;
		AuthenticationState state = new AuthenticationState();
		try
		{
			state.LoadFromString(stateText);
			string methods = state.AuthMethods;
			method = FirstMethod(methods);
			if (SBStrUtils.__Global.StringEquals(method, "password", true))
				result = VerifyPassword(state.UserID, token);
			else if (SBStrUtils.__Global.StringEquals(method, "otp-h", true))
				result = VerifyOneTimePassword(state.UserID, "otp-h", false, token);
			else if (SBStrUtils.__Global.StringEquals(method, "otp-t", true))
				result = VerifyOneTimePassword(state.UserID, "otp-t", true, token);
			else if (SBStrUtils.__Global.StringEquals(method, "dcauth", true))
				result = VerifyDCAuth(token);
			else
				result = VerifyByHandler(state.UserID, method, token, state.AuthMethodData);
			state.FinishAuthMethod(token, result);
			// a method that asks for further steps stays at the head of the list
			remaining = result == 0 ? methods : RemainingMethods(methods);
			if (!SBStrUtils.__Global.StringIsEmpty(remaining) && result == 1)
				result = 0;
			if (owner != null)
			{
				int[] resultCell = new int[] { result };
				string[] remainingCell = new string[] { remaining };
				owner.FireAuthAttemptResult(state.UserID, method, resultCell, remainingCell);
				result = resultCell[0];
				remaining = remainingCell[0] ?? "";
				if (result == 0 && SBStrUtils.__Global.StringIsEmpty(remaining))
					sbx200jo.b(ErrorEmptyMethods, "Can't continue authentication with empty authentication methods list");
			}
			authInfo.authMethod = FirstMethod(remaining);
			state.AuthMethods = remaining;
			if (result == 0)
			{
				state.AuthMethodData = InvokeAuthStart(state.UserID, remaining);
				state.StartAuthMethod(authInfo.authMethod, authInfo.authMethodPars, state.AuthMethodData);
			}
			authInfo.state = state.SaveToString();
			authInfo.userID = state.UserID;
		}
		finally
		{
			Free(ref state);
		}
		authInfo.completedMethods = authInfo.completedMethods + ";" + method;
		authInfo.remainingMethods = remaining;
		authInfo.lastAuthResult = result;
		authInfo.lastAuthMessage = "";
		return result;
	}

	// ---- settings ----

	public sbx200ao GetAuthInfo() { return authInfo; }
	public sbx200ap GetUsers() { return usersRef; }

	/// <summary>The list is copied in; null clears the users (and the getter then gives null).</summary>
	public void SetUsers(sbx200ap value)
	{
		if (object.ReferenceEquals(value, usersRef))
			return;
		if (value != null)
		{
			users.c(value);
			usersRef = users;
		}
		else
		{
			users.Clear();
			usersRef = null;
		}
	}

	public string GetDefaultAuthMethods() { return defaultAuthMethods; }
	public void SetDefaultAuthMethods(string value) { defaultAuthMethods = value ?? ""; }
	public sbx200ab GetExternalCrypto() { return externalCrypto; }
	public sbx200w GetSigningCertificate() { return signingCertificate; }

	/// <summary>Keeps a copy (with its key); null removes it.</summary>
	public void SetSigningCertificate(sbx200w value)
	{
		if (object.ReferenceEquals(value, signingCertificate))
			return;
		Free(ref signingCertificate);
		if (value != null)
		{
			signingCertificate = new sbx200w();
			signingCertificate.j(value);
		}
	}

	public string GetValidationMoment() { return sbx200jo.d(validationMoment); }
	public void SetValidationMoment(string value) { validationMoment = sbx200jo.w(value ?? ""); }
	public sbx200u GetCertificates() { return certificates; }

	protected override string cb(string A_0)
	{
		if (validation.ck(A_0))
			return validation.cl(A_0);
		if (SBStrUtils.__Global.StringEquals(A_0, "Delta", true))
			return sbx200t.a((long)delta);
		if (SBStrUtils.__Global.StringEquals(A_0, "BaseTime", true))
			return sbx200jo.d(baseTime);
		return base.cb(A_0);
	}

	protected override void cc(string A_0, string A_1)
	{
		if (validation.ck(A_0))
			validation.cm(A_0, A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "Delta", true))
			delta = sbx200t.a(A_1, delta);
		else if (SBStrUtils.__Global.StringEquals(A_0, "BaseTime", true))
			baseTime = sbx200jo.w(A_1 ?? "");
		else
			base.cc(A_0, A_1);
	}

	// ---- the short names Authenticator calls ----

	public sbx200ao f() { return GetAuthInfo(); }
	public sbx200u t() { return validation.BlockedCertificates; }
	public void c(sbx200u value) { validation.BlockedCertificates = value; }
	public sbx200u ac() { return GetCertificates(); }
	public sbx200ab j() { return GetExternalCrypto(); }
	public sbx200u s() { return validation.KnownCertificates; }
	public void b(sbx200u value) { validation.KnownCertificates = value; }
	public sbx200ac u() { return validation.KnownCRLs; }
	public void a(sbx200ac value) { validation.KnownCRLs = value; }
	public sbx200ad v() { return validation.KnownOCSPs; }
	public void a(sbx200ad value) { validation.KnownOCSPs = value; }
	public sbx200ae z() { return validation.Proxy; }
	public sbx200w k() { return GetSigningCertificate(); }
	public void a(sbx200w value) { SetSigningCertificate(value); }
	public sbx200af aa() { return validation.SocketSettings; }
	public sbx200ag ab() { return validation.TLSSettings; }
	public sbx200u r() { return validation.TrustedCertificates; }
	public void a(sbx200u value) { validation.TrustedCertificates = value; }
	public sbx200ap g() { return GetUsers(); }
	public void a(sbx200ap value) { SetUsers(value); }
	public int y() { return validation.ChainValidationDetails; }
	public int x() { return validation.ChainValidationResult; }
	public string h() { return GetDefaultAuthMethods(); }
	public void f(string value) { SetDefaultAuthMethods(value); }
	public bool p() { return validation.IgnoreChainValidationErrors; }
	public void b(bool value) { validation.IgnoreChainValidationErrors = value; }
	public bool n() { return validation.OfflineMode; }
	public void a(bool value) { validation.OfflineMode = value; }
	public int o() { return validation.RevocationCheck; }
	public void a(int value) { validation.RevocationCheck = value; }
	public string w() { return validation.ValidationLog; }
	public string m() { return GetValidationMoment(); }
	public void g(string value) { SetValidationMoment(value); }
	public int e(string state, string token) { return ContinueAuth(state, token); }
	public int j(string userId) { return StartAuth(userId); }
}
