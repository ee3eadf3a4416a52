/*
 * Runs a server-side authentication exchange that can take several steps. BeginAuthentication
 * builds an ordered, semicolon-separated list of methods for a client. Each ContinueAuthentication
 * call checks the client's response against the method at the head of that list and then moves on.
 * Progress between calls travels in an opaque state string built by SBAuthenticatorSessionData and
 * exposed as AuthInfo.State, which the caller must pass back on the next step. Password and OTP
 * responses are checked against the internal user list when the client ID matches an entry;
 * otherwise, and for custom methods, the owner's event sink decides. The dcauth method round-trips
 * a signed state through a DC authenticator and then validates the server chain with the
 * revocation parameters that most public properties forward to; result codes follow
 * ConvertAuthResult: 1 success, 0 more steps needed, 2 failure.
 */
using SBStrUtils;
using SBUtils;
using System;
using System.Collections.Generic;
using System.IO;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The SBAuthenticator class implements a server-side authentication component.</summary>
	/// <remarks><p>The SBAuthenticator class implements a server-side authentication component. This component manages the authentication process by providing a framework common to all supported authentication methods, and relies on external event handlers to process the method-specific payloads. A custom component can then be defined to provide some or all of the required event handlers. Composite authentication (requiring more than one authentication steps or using more than one authentication method) is also supported.</p>
	/// <p>The component may use internal user collection or generate events to request the application to resolve user-related queries, such as validating user credentials.</p></remarks>
	[SBProvider("Authenticator", 9730, "")]
	public class SBAuthenticator : SBComponent
	{
		#region Protected members

		protected AuthenticatorStartEventHandler FOnAuthStart;
		protected AuthenticatorAuthAttemptStartEventHandler FOnAuthAttemptStart;
		protected AuthenticatorCustomAuthStartEventHandler FOnCustomAuthStart;
		protected AuthenticatorAuthAttemptResultEventHandler FOnAuthAttemptResult;
		protected AuthenticatorAuthVerifyEventHandler FOnAuthVerify;
		/// <summary>
		/// Set only when the owner passed to the constructor implements
		/// SBAuthenticatorEventHandler. While it is null every event-driven step below is skipped,
		/// so unknown users and custom methods end with result 2.
		/// </summary>
		protected SBAuthenticatorEventHandler FEventSink;
		/// <summary>
		/// Outcome of the latest Begin/ContinueAuthentication call, including the State string the
		/// caller must return on the next step; every call rewrites it.
		/// </summary>
		protected SBAuthenticatorAuthInfo FAuthInfo;
		/// <summary>
		/// FUsers is the owned list that every lookup searches. FAssignedUsers is what the Users
		/// getter returns and is either FUsers or null, so it is never freed on its own.
		/// </summary>
		protected AuthenticatorUsers FUsers;
		protected AuthenticatorUsers FAssignedUsers;
		/// <summary>
		/// Fallback list used by BeginAuthentication only when the client ID matches no user; it
		/// starts as "password".
		/// </summary>
		protected string FDefaultAuthMethods;
		/// <summary>
		/// Holds KeyID, KeySecret, Mode and Data for dcauth. Data is the input to GetDCAuthData and
		/// is also overwritten by the DC authenticator's OnAuthStart handler.
		/// </summary>
		protected SBAuthenticatorExternalCryptoSettings FExternalCrypto;
		/// <summary>
		/// Owned copy made by SetSigningCertificate; when set, it becomes index 0 of the DC
		/// authenticator's certificate storage.
		/// </summary>
		protected SBCertificate FSigningCertificate;
		/// <summary>
		/// A zero value makes chain validation in InvokeVerifyDCAuth use the current UTC time.
		/// </summary>
		protected DateTime FValidationMoment;
		protected SBRevocationProviderParameters FRevocationProviderParams;
		/// <summary>
		/// Receives the server certificates extracted after each dcauth verification.
		/// </summary>
		protected SBCertificateList FCertificates;
		/// <summary>
		/// Passed to each OTP verifier as its Delta setting; 0 by default.
		/// </summary>
		protected int FDelta;
		/// <summary>
		/// Passed only to the time-based OTP verifier, as its BaseTime setting.
		/// </summary>
		protected System.DateTime FBaseTime;

		/// <summary>
		/// Any name other than the four built-in ones counts as custom, including an empty string.
		/// The comparisons pass true as the case flag, the same as the dispatch in
		/// ContinueAuthentication.
		/// </summary>
		protected bool IsCustomAuthMethod(string method)
		{
			bool result = true;
			if (SBStrUtils.__Global.StringEquals(method, "password", true))
				result = false;
			else
				if (SBStrUtils.__Global.StringEquals(method, "otp-h", true))
					result = false;
				else
					if (SBStrUtils.__Global.StringEquals(method, "otp-t", true))
						result = false;
					else
						if (SBStrUtils.__Global.StringEquals(method, "dcauth", true))
							result = false;
			return result;
		}

		/// <summary>
		/// Commas are normalised to semicolons, so either separator works. For
		/// "password,otp-h;otp-t" the copy is "password;otp-h;otp-t" and the result is "password".
		/// A list with no separator is returned whole, and an empty list gives an empty method.
		/// </summary>
		protected string GetAdditionalAuthMethod(string authMethods)
		{
			// Extracts the first method from the list
			int p;
			string authMethodsCopy = SBStrUtils.__Global.StringReplace(authMethods, ",", ";");
			p = SBStrUtils.__Global.StringIndexOf(authMethodsCopy, ';');
			string result;
			if (p >= 0)
				result = SBStrUtils.__Global.StringSubstring(authMethodsCopy, 0, p - 0);
			else
				result = authMethodsCopy;
			
			return result;
		}

		/// <summary>
		/// Counterpart of GetAdditionalAuthMethod. "password,otp-h;otp-t" yields "otp-h;otp-t",
		/// with all remaining separators now semicolons; a single method or an empty list yields an
		/// empty string.
		/// </summary>
		protected string RemoveAdditionalAuthMethod(string authMethods)
		{
			// Removes the first method from the list
			int p;
			string authMethodsCopy = SBStrUtils.__Global.StringReplace(authMethods, ",", ";");
			p = SBStrUtils.__Global.StringIndexOf(authMethodsCopy, ';');
			string result;
			if (p >= 0)
				result = SBStrUtils.__Global.StringRemove(authMethodsCopy, 0, p + 1);
			else
				result = "";
			
			return result;
		}

		/// <summary>
		/// Prepares the client-facing data for the method already stored in
		/// FAuthInfo.AuthenticationMethod. The returned string becomes the session's
		/// AuthMethodData, which ContinueAuthentication later hands to AuthVerify for custom
		/// methods. For password and OTP methods both this and AuthenticationData stay empty.
		/// </summary>
		protected string InvokeAuthStart(string clientID, string remainingMethods)
		{
			SBAuthenticator authenticator = this;
			string[] authData;
			string[] authDataParam;
			string result = "";
			// Cleared first so data from the previous method is not encoded again when the new
			// method needs none.
			FAuthInfo.AuthenticationData = "";
			if ((FEventSink != null))
				FEventSink.FireAuthAttemptStart(clientID, FAuthInfo.AuthenticationMethod, remainingMethods);

			// For dcauth the client data is the serialized DC state built from
			// ExternalCrypto.Data; password and OTP methods fall through with nothing to send.
			if (FAuthInfo.AuthenticationMethod == "dcauth")
				FAuthInfo.AuthenticationData = authenticator.GetDCAuthData(FExternalCrypto.Data);
			else
				if (authenticator.IsCustomAuthMethod(FAuthInfo.AuthenticationMethod) && ((FEventSink != null)))
				{
					// One-element boxed arrays let the handler return both the data sent to the
					// client and a parameter kept in the session.
					authData = SBHelpers.BoxString("");
					authDataParam = SBHelpers.BoxString("");
					FEventSink.FireCustomAuthStart(clientID, FAuthInfo.AuthenticationMethod, authData, authDataParam);
					FAuthInfo.AuthenticationData = SBHelpers.UnboxString(authData);
					result = SBHelpers.UnboxString(authDataParam);
				}
			
			return result;
		}

		/// <summary>
		/// The first user whose name matches clientID (case flag false) decides alone, so a wrong
		/// password for a known user returns 2 without raising AuthVerify. Only when no user
		/// matches can the AuthVerify event accept the response; with no event sink the result
		/// stays 2.
		/// </summary>
		protected int InvokeVerifyAuthentication(string clientID, string authResponse)
		{
			int i;
			bool valid = false;
			bool[] serverResult;
			int result = 2;
			// MaxIndex is incremented inside so the do-while runs i from 0 to Count - 1: with
			// Count 3 it becomes 3 and the loop covers 0, 1 and 2. An empty list skips the loop.
			int MaxIndex = FUsers.Count - 1;
			i = 0;
			if (i <= MaxIndex)
			{
				MaxIndex++;
				do {
					if (SBStrUtils.__Global.StringEquals(clientID, FUsers.GetItem(i).Username, false))
					{
						if (FUsers.GetItem(i).NativeUser.IsValidPassword(authResponse))
							result = 1;
						valid = true;
						break;
					}
					i++;
				} while(!(i == MaxIndex));
			}
			
			if (!valid && (FEventSink != null))
			{
				serverResult = SBHelpers.BoxBool(false);
				FEventSink.FireAuthVerify(clientID, "password", authResponse, "", serverResult);
				if (SBHelpers.UnboxBool(serverResult))
					result = 1;
			}
			
			return result;
		}

		/// <summary>
		/// Follows the same lookup and fallback rule as InvokeVerifyAuthentication. The matched
		/// user's response is checked by a fresh SBOTPVerifier using that user's key, password
		/// length and hash algorithm, with the component's Delta configured first.
		/// </summary>
		protected int InvokeVerifyAuthenticationH(string clientID, string authResponse)
		{
			int i;
			SBOTPVerifier tfa;
			bool valid = false;
			bool[] serverResult;
			int result = 2;
			int MaxIndex = FUsers.Count - 1;
			i = 0;
			if (i <= MaxIndex)
			{
				MaxIndex++;
				do {
					if (SBStrUtils.__Global.StringEquals(clientID, FUsers.GetItem(i).Username, false))
					{
						tfa = new SBOTPVerifier(null, null);
						try
						{
							tfa.Config("Delta=" + SBHelpers.IntToStr(FDelta));
							if (tfa.Verify(FUsers.GetItem(i).GetKey(), FUsers.GetItem(i).GetPasswordLength(), FUsers.GetItem(i).GetHashAlgorithm(), authResponse))
								result = 1;
						}
						finally {
							// The verifier is freed even when Verify throws.
							object tmp = tfa;
							SBHelpers.FreeAndNil(ref tmp);
							tfa = (SBOTPVerifier)tmp;
						}
						valid = true;
						break;
					}
					i++;
				} while(!(i == MaxIndex));
			}
			
			if (!valid && (FEventSink != null))
			{
				serverResult = SBHelpers.BoxBool(false);
				FEventSink.FireAuthVerify(clientID, "otp-h", authResponse, "", serverResult);
				if (SBHelpers.UnboxBool(serverResult))
					result = 1;
			}
			
			return result;
		}

		/// <summary>
		/// Time-based variant of InvokeVerifyAuthenticationH. The verifier also receives BaseTime
		/// and the user's interval, so the same response can pass or fail depending on the clock
		/// and these settings.
		/// </summary>
		protected int InvokeVerifyAuthenticationT(string clientID, string authResponse)
		{
			int i;
			SBOTPVerifier tfa;
			bool valid = false;
			bool[] serverResult;
			int result = 2;
			int MaxIndex = FUsers.Count - 1;
			i = 0;
			if (i <= MaxIndex)
			{
				MaxIndex++;
				do {
					if (SBStrUtils.__Global.StringEquals(clientID, FUsers.GetItem(i).Username, false))
					{
						tfa = new SBOTPVerifier(null, null);
						try
						{
							tfa.Config("Delta=" + SBHelpers.IntToStr(FDelta));
							tfa.Config("BaseTime=" + SBHelpers.DateTimeToStr(FBaseTime));
							if (tfa.Verify(FUsers.GetItem(i).GetKey(), FUsers.GetItem(i).GetPasswordLength(), FUsers.GetItem(i).GetHashAlgorithm(), FUsers.GetItem(i).GetInterval(), authResponse))
								result = 1;
						}
						finally {
							object tmp = tfa;
							SBHelpers.FreeAndNil(ref tmp);
							tfa = (SBOTPVerifier)tmp;
						}
						valid = true;
						break;
					}
					i++;
				} while(!(i == MaxIndex));
			}
			
			if (!valid && (FEventSink != null))
			{
				serverResult = SBHelpers.BoxBool(false);
				FEventSink.FireAuthVerify(clientID, "otp-t", authResponse, "", serverResult);
				if (SBHelpers.UnboxBool(serverResult))
					result = 1;
			}
			
			return result;
		}

		/// <summary>
		/// Verification for custom methods. Only the AuthVerify handler decides, and it receives
		/// the AuthMethodData kept in the session since CustomAuthStart. Without an event sink
		/// every custom response fails with 2.
		/// </summary>
		protected int InvokeVerifyAuthentication1(string clientID, string authMethod, string authResponse, string authMethodData)
		{
			bool[] serverResult;
			int result = 2;
			if ((FEventSink != null))
			{
				serverResult = SBHelpers.BoxBool(false);
				FEventSink.FireAuthVerify(clientID, authMethod, authResponse, authMethodData, serverResult);
				if (SBHelpers.UnboxBool(serverResult))
					result = 1;
			}
			
			return result;
		}

		/// <summary>
		/// Starts a DC authentication over ExternalCrypto.Data and returns the resulting state
		/// serialized as UTF-8 text: JSON when ExternalCrypto.Mode is 4, XML otherwise.
		/// InvokeVerifyDCAuth must parse the client's reply with the same Mode.
		/// </summary>
		protected string GetDCAuthData(string data)
		{
			SBDCAuth.TElBasicDCAuthenticator dcAuthenticator;
			SBCustomCertStorage.TElMemoryCertStorage certStorage;
			byte[] data_utf8;
			byte[] resp = null;
			SBDC.TElDCAsyncState signedInfo;
			System.IO.MemoryStream strdata;
			string result = null;
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
			dcAuthenticator = new SBDCAuth.TElBasicDCAuthenticator();
			try
			{
				dcAuthenticator.KeyID = FExternalCrypto.KeyID;
				dcAuthenticator.KeySecret = FExternalCrypto.KeySecret;
				// The handler stores the message raised by the DC authenticator in
				// ExternalCrypto.Data and accepts it.
				dcAuthenticator.OnAuthStart += SBAuthenticator_OnDCAuthAuthStart;
				if ((FSigningCertificate != null))
					certStorage.Add((SBX509.TElX509Certificate)FSigningCertificate.NativeCertificate, false);
				
				dcAuthenticator.CertStorage = certStorage;
				// Index 0 is the signing certificate added just above, the only one this storage
				// can hold.
				dcAuthenticator.SigningCertIndex = 0;
				try
				{
					data_utf8 = SBStrUtils.__Global.StrToUTF8(data);
					signedInfo = dcAuthenticator.StartAuthentication(data_utf8);
					strdata = new System.IO.MemoryStream();
					try
					{
						if (FExternalCrypto.Mode == 4)
							signedInfo.SaveToStream(strdata, SBDCJSONEnc.__Global.DCJSONEncoding());
						else
							signedInfo.SaveToStream(strdata, SBDCXMLEnc.__Global.DCXMLEncoding());
						
						// Rewound before reading so the whole serialized state is copied into
						// resp.
						strdata.Position = 0;
						resp = SBHelpers.SetLength(resp, (int)strdata.Length);
						strdata.Read(resp, 0, (resp != null ? resp.Length : 0));
						result = SBStrUtils.__Global.UTF8ToStr(resp);
					}
					finally {
						object tmp = strdata;
						SBHelpers.FreeAndNil(ref tmp);
						strdata = (System.IO.MemoryStream)tmp;
						tmp = signedInfo;
						SBHelpers.FreeAndNil(ref tmp);
						signedInfo = (SBDC.TElDCAsyncState)tmp;
					}
				}
				catch (System.Exception ex)
				{
					// Any failure while encoding, starting or serializing is reported as one
					// wrapped error.
					SBErrorUtils.RaiseWrapped(ex, "Failed to process the request");
				}
			}
			finally {
				// The storage and the authenticator are freed even when the wrapped error
				// propagates.
				object tmp = certStorage;
				SBHelpers.FreeAndNil(ref tmp);
				certStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp;
				tmp = dcAuthenticator;
				SBHelpers.FreeAndNil(ref tmp);
				dcAuthenticator = (SBDCAuth.TElBasicDCAuthenticator)tmp;
			}
			
			return result;
		}

		/// <summary>
		/// Parses the client's dcauth reply as a DC state, continues the authentication and
		/// converts its outcome to 0, 1 or 2. It then copies the server certificates into
		/// Certificates and validates the chain in the authenticator's server storage. That is why
		/// validation runs before dcAuthenticator is freed in the outer finally.
		/// </summary>
		protected int InvokeVerifyDCAuth(string data)
		{
			SBAuthenticator authenticator = this;
			SBDCAuth.TElBasicDCAuthenticator dcAuthenticator;
			SBCustomCertStorage.TElMemoryCertStorage certStorage;
			byte[] data_utf8;
			SBDC.TElDCAsyncState signedInfo;
			System.IO.MemoryStream strdata;
			SBDC.TElDCAsyncState resInfo = null;
			SBDCAuth.TElDCAuthToken authToken = null;
			System.DateTime currTime;
			int result;
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
			dcAuthenticator = new SBDCAuth.TElBasicDCAuthenticator();
			try
			{
				dcAuthenticator.KeyID = FExternalCrypto.KeyID;
				dcAuthenticator.KeySecret = FExternalCrypto.KeySecret;
				dcAuthenticator.OnAuthStart += SBAuthenticator_OnDCAuthAuthStart;
				if ((FSigningCertificate != null))
					certStorage.Add((SBX509.TElX509Certificate)FSigningCertificate.NativeCertificate, false);
				
				dcAuthenticator.CertStorage = certStorage;
				dcAuthenticator.SigningCertIndex = 0;
				try
				{
					data_utf8 = SBStrUtils.__Global.StrToUTF8(data);
					signedInfo = new SBDC.TElDCAsyncState();
					strdata = new System.IO.MemoryStream();
					try
					{
						// Written and then rewound so LoadFromStream reads from the start.
						strdata.Write(data_utf8, 0, (data_utf8 != null ? data_utf8.Length : 0));
						strdata.Position = 0;
						// Must match the encoding chosen in GetDCAuthData for the same Mode.
						if (FExternalCrypto.Mode == 4)
							signedInfo.LoadFromStream(strdata, SBDCJSONEnc.__Global.DCJSONEncoding());
						else
							signedInfo.LoadFromStream(strdata, SBDCXMLEnc.__Global.DCXMLEncoding());
						
						result = authenticator.ConvertAuthResult(dcAuthenticator.ContinueAuthentication(signedInfo, ref resInfo, ref authToken));
						SBCertUtils.ExtractServerCertificates(dcAuthenticator.ServerCertStorage, FCertificates, true);
					}
					finally {
						object tmp = strdata;
						SBHelpers.FreeAndNil(ref tmp);
						strdata = (System.IO.MemoryStream)tmp;
						tmp = signedInfo;
						SBHelpers.FreeAndNil(ref tmp);
						signedInfo = (SBDC.TElDCAsyncState)tmp;
					}
					// A zero ValidationMoment means the chain is validated as of now in UTC.
					if (!SBHelpers.IsZeroDateTime(FValidationMoment))
						currTime = FValidationMoment;
					else
						currTime = SBUtils.__Global.UTCNow();
					
					FRevocationProviderParams.ValidateChainFromCertStorage(dcAuthenticator.ServerCertStorage, currTime);
				}
				catch (System.Exception ex)
				{
					// Set to 2 before the wrapped error is raised.
					result = 2;
					SBErrorUtils.RaiseWrapped(ex, "Failed to process the request");
				}
			}
			finally {
				object tmp = certStorage;
				SBHelpers.FreeAndNil(ref tmp);
				certStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp;
				tmp = dcAuthenticator;
				SBHelpers.FreeAndNil(ref tmp);
				dcAuthenticator = (SBDCAuth.TElBasicDCAuthenticator)tmp;
			}
			
			return result;
		}

		/// <summary>
		/// arSuccess maps to 1, arFurtherAuthNeeded to 0 and every other outcome to 2.
		/// ContinueAuthentication relies on 0 to keep dcauth at the head of the list for another
		/// round.
		/// </summary>
		protected int ConvertAuthResult(SBDCAuth.TSBAuthResult AResult)
		{
			int result;
			SBDCAuth.TSBAuthResult __selector = AResult;
			if (__selector == SBDCAuth.TSBAuthResult.arSuccess)
				result = 1;
			else
				if (__selector == SBDCAuth.TSBAuthResult.arFurtherAuthNeeded)
					result = 0;
				else
					result = 2;
			return result;
		}

		protected void SBAuthenticator_OnDCAuthAuthStart(object sender, byte[] message, System.DateTime timestamp, ref bool accept)
		{
			FExternalCrypto.Data = SBStrUtils.__Global.UTF8ToStr(message);
			accept = true;
		}

		/// <summary>
		/// The revocation parameters are asked first, so their names take precedence over Delta,
		/// BaseTime and the base component's properties.
		/// </summary>
		protected override string GetConfigProperty(string name)
		{
			SBAuthenticator authenticator = this;
			string result;
			if (FRevocationProviderParams.IsConfigProperty(name))
				result = FRevocationProviderParams.GetConfigProperty(name);
			else
				if (SBStrUtils.__Global.StringEquals(name, "Delta", true))
					result = AuthenticatorDescriptor.Instance.FormatConfigValue((long)authenticator.Delta);
				else
					if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
						result = AuthenticatorDescriptor.Instance.FormatConfigValue(authenticator.BaseTime);
					else
						result = base.GetConfigProperty(name);
			return result;
		}

		protected override void SetConfigProperty(string name, string value)
		{
			SBAuthenticator authenticator = this;
			if (FRevocationProviderParams.IsConfigProperty(name))
				FRevocationProviderParams.SetConfigProperty(name, value);
			else
				if (SBStrUtils.__Global.StringEquals(name, "Delta", true))
					authenticator.Delta = AuthenticatorDescriptor.Instance.ParseConfigInt(value, authenticator.Delta);
				else
					if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
						authenticator.BaseTime = AuthenticatorDescriptor.Instance.ParseConfigString(value);
					else
						base.SetConfigProperty(name, value);
		}

		/// <summary>
		/// These wrappers make the values reachable by name through Get/SetConfigProperty;
		/// GracePeriod and ForceCompleteChainValidation are stored in the revocation parameters.
		/// </summary>
		[SBConfigProperty]
		protected int Delta
		{
			get { return GetDelta(); }
			set { SetDelta(value); }
		}

		[SBConfigProperty]
		protected string BaseTime
		{
			get { return GetBaseTime(); }
			set { SetBaseTime(value); }
		}

		[SBConfigProperty]
		protected int GracePeriod
		{
			get { return GetGracePeriod(); }
			set { SetGracePeriod(value); }
		}

		[SBConfigProperty]
		protected bool ForceCompleteChainValidation
		{
			get { return GetForceCompleteChainValidation(); }
			set { SetForceCompleteChainValidation(value); }
		}

		#endregion

		#region Public members

		public SBAuthenticatorAuthInfo GetAuthInfo()
		{
			SBAuthenticatorAuthInfo result = FAuthInfo; 
			return result;
		}

		/// <summary>
		/// Returns FAssignedUsers, which is either the internal list or null after Users was set to
		/// null, and never the object passed to SetUsers.
		/// </summary>
		public AuthenticatorUsers GetUsers()
		{
			AuthenticatorUsers result = FAssignedUsers; 
			return result;
		}

		/// <summary>
		/// Copies the caller's list instead of keeping it: a non-null value is assigned into
		/// FUsers, so later changes to the caller's object do not affect lookups. Null empties
		/// FUsers, which makes every client ID unknown, so BeginAuthentication falls back to
		/// DefaultAuthMethods.
		/// </summary>
		public void SetUsers(AuthenticatorUsers value)
		{
			// Assigning the list returned by Users back to Users does nothing.
			if (!ReferenceEquals(value, FAssignedUsers))
			{
				if (value != null)
				{
					FUsers.Assign(value);
					FAssignedUsers = FUsers;
				}
				else
				{
					FUsers.Clear();
					FAssignedUsers = null;
				}
			}
		}

		public string GetDefaultAuthMethods()
		{
			string result = FDefaultAuthMethods; 
			return result;
		}

		public void SetDefaultAuthMethods(string value)
		{
			FDefaultAuthMethods = value;
		}

		public SBAuthenticatorExternalCryptoSettings GetExternalCrypto()
		{
			SBAuthenticatorExternalCryptoSettings result = FExternalCrypto; 
			return result;
		}

		public SBCertificate GetSigningCertificate()
		{
			SBCertificate result = FSigningCertificate; 
			return result;
		}

		/// <summary>
		/// Frees the current copy first, then clones the given certificate into a new SBCertificate
		/// owned by the component; null just clears it.
		/// </summary>
		public void SetSigningCertificate(SBCertificate value)
		{
			object tmp = FSigningCertificate;
			SBHelpers.FreeAndNil(ref tmp);
			FSigningCertificate = (SBCertificate)tmp;
			if ((value != null))
			{
				FSigningCertificate = new SBCertificate();
				value.NativeCertificate.Clone((SBX509.TElX509Certificate)FSigningCertificate.NativeCertificate, true);
			}
		}

		public string GetValidationMoment()
		{
			string result = SBHelpers.DateTimeToStr(FValidationMoment); 
			return result;
		}

		public void SetValidationMoment(string value)
		{
			// A zero moment means validation uses the current time.
			FValidationMoment = SBHelpers.StrToDateTime(value);
		}

		/// <summary>
		/// This and the following accessors forward to the revocation parameters, which
		/// InvokeVerifyDCAuth uses for chain validation.
		/// </summary>
		public bool GetOfflineMode()
		{
			return FRevocationProviderParams.OfflineMode;
		}

		public void SetOfflineMode(bool value)
		{
			FRevocationProviderParams.OfflineMode = value;
		}

		public int GetRevocationCheck()
		{
			return FRevocationProviderParams.RevocationCheck;
		}

		public void SetRevocationCheck(int value)
		{
			FRevocationProviderParams.RevocationCheck = value;
		}

		public bool GetIgnoreChainValidationErrors()
		{
			return FRevocationProviderParams.IgnoreChainValidationErrors;
		}

		public void SetIgnoreChainValidationErrors(bool value)
		{
			FRevocationProviderParams.IgnoreChainValidationErrors = value;
		}

		public SBCertificateList GetTrustedCertificates()
		{
			return FRevocationProviderParams.TrustedCertificates;
		}

		public void SetTrustedCertificates(SBCertificateList value)
		{
			FRevocationProviderParams.TrustedCertificates = value;
		}

		public SBCertificateList GetKnownCertificates()
		{
			return FRevocationProviderParams.KnownCertificates;
		}

		public void SetKnownCertificates(SBCertificateList value)
		{
			FRevocationProviderParams.KnownCertificates = value;
		}

		public SBCertificateList GetBlockedCertificates()
		{
			return FRevocationProviderParams.BlockedCertificates;
		}

		public void SetBlockedCertificates(SBCertificateList value)
		{
			FRevocationProviderParams.BlockedCertificates = value;
		}

		public SBCRLStorage GetKnownCRLs()
		{
			return FRevocationProviderParams.KnownCRLs;
		}

		public void SetKnownCRLs(SBCRLStorage value)
		{
			FRevocationProviderParams.KnownCRLs = value;
		}

		public SBOCSPStorage GetKnownOCSPs()
		{
			return FRevocationProviderParams.KnownOCSPs;
		}

		public void SetKnownOCSPs(SBOCSPStorage value)
		{
			FRevocationProviderParams.KnownOCSPs = value;
		}

		public string GetValidationLog()
		{
			return FRevocationProviderParams.ValidationLog;
		}

		/// <summary>
		/// Read after a dcauth step to inspect the chain validation done there.
		/// </summary>
		public int GetChainValidationResult()
		{
			return FRevocationProviderParams.ChainValidationResult;
		}

		public int GetChainValidationDetails()
		{
			return FRevocationProviderParams.ChainValidationDetails;
		}

		public SBProxySettings GetProxy()
		{
			return FRevocationProviderParams.Proxy;
		}

		public SBSocketSettings GetSocketSettings()
		{
			return FRevocationProviderParams.SocketSettings;
		}

		public SBSSLSettings GetTLSSettings()
		{
			return FRevocationProviderParams.TLSSettings;
		}

		/// <summary>
		/// Filled by InvokeVerifyDCAuth with the server's certificates.
		/// </summary>
		public SBCertificateList GetCertificates()
		{
			SBCertificateList result = FCertificates; 
			return result;
		}

		public int GetGracePeriod()
		{
			return FRevocationProviderParams.GracePeriod;
		}

		public void SetGracePeriod(int value)
		{
			FRevocationProviderParams.GracePeriod = value;
		}

		public bool GetForceCompleteChainValidation()
		{
			return FRevocationProviderParams.ForceCompleteChainValidation;
		}

		public void SetForceCompleteChainValidation(bool value)
		{
			FRevocationProviderParams.ForceCompleteChainValidation = value;
		}

		public int GetDelta()
		{
			int result = FDelta; 
			return result;
		}

		public void SetDelta(int value)
		{
			FDelta = value;
		}

		/// <summary>
		/// Stored as a DateTime and exposed as a string; it only affects time-based OTP checks.
		/// </summary>
		public string GetBaseTime()
		{
			string result = SBHelpers.DateTimeToStr(FBaseTime); 
			return result;
		}

		public void SetBaseTime(string value)
		{
			FBaseTime = SBHelpers.StrToDateTime(value);
		}

		public SBAuthenticatorAuthInfo AuthInfo
		{
			get { return GetAuthInfo(); }
		}

		public AuthenticatorUsers Users
		{
			get { return GetUsers(); }
			set { SetUsers(value); }
		}

		public string DefaultAuthMethods
		{
			get { return GetDefaultAuthMethods(); }
			set { SetDefaultAuthMethods(value); }
		}

		public SBAuthenticatorExternalCryptoSettings ExternalCrypto
		{
			get { return GetExternalCrypto(); }
		}

		public SBCertificate SigningCertificate
		{
			get { return GetSigningCertificate(); }
			set { SetSigningCertificate(value); }
		}

		public string ValidationMoment
		{
			get { return GetValidationMoment(); }
			set { SetValidationMoment(value); }
		}

		public bool OfflineMode
		{
			get { return GetOfflineMode(); }
			set { SetOfflineMode(value); }
		}

		public int RevocationCheck
		{
			get { return GetRevocationCheck(); }
			set { SetRevocationCheck(value); }
		}

		public bool IgnoreChainValidationErrors
		{
			get { return GetIgnoreChainValidationErrors(); }
			set { SetIgnoreChainValidationErrors(value); }
		}

		public SBCertificateList TrustedCertificates
		{
			get { return GetTrustedCertificates(); }
			set { SetTrustedCertificates(value); }
		}

		public SBCertificateList KnownCertificates
		{
			get { return GetKnownCertificates(); }
			set { SetKnownCertificates(value); }
		}

		public SBCertificateList BlockedCertificates
		{
			get { return GetBlockedCertificates(); }
			set { SetBlockedCertificates(value); }
		}

		public SBCRLStorage KnownCRLs
		{
			get { return GetKnownCRLs(); }
			set { SetKnownCRLs(value); }
		}

		public SBOCSPStorage KnownOCSPs
		{
			get { return GetKnownOCSPs(); }
			set { SetKnownOCSPs(value); }
		}

		public string ValidationLog
		{
			get { return GetValidationLog(); }
		}

		public int ChainValidationResult
		{
			get { return GetChainValidationResult(); }
		}

		public int ChainValidationDetails
		{
			get { return GetChainValidationDetails(); }
		}

		public SBProxySettings Proxy
		{
			get { return GetProxy(); }
		}

		public SBSocketSettings SocketSettings
		{
			get { return GetSocketSettings(); }
		}

		public SBSSLSettings TLSSettings
		{
			get { return GetTLSSettings(); }
		}

		public SBCertificateList Certificates
		{
			get { return GetCertificates(); }
		}

		[SBEventName("AuthStart")]
		public event AuthenticatorStartEventHandler OnAuthStart
		{
			add { FOnAuthStart = Delegate.Combine(FOnAuthStart, value) as AuthenticatorStartEventHandler; }
			remove { FOnAuthStart = Delegate.Remove(FOnAuthStart, value) as AuthenticatorStartEventHandler; }
		}

		[SBEventName("AuthAttemptStart")]
		public event AuthenticatorAuthAttemptStartEventHandler OnAuthAttemptStart
		{
			add { FOnAuthAttemptStart = Delegate.Combine(FOnAuthAttemptStart, value) as AuthenticatorAuthAttemptStartEventHandler; }
			remove { FOnAuthAttemptStart = Delegate.Remove(FOnAuthAttemptStart, value) as AuthenticatorAuthAttemptStartEventHandler; }
		}

		[SBEventName("CustomAuthStart")]
		public event AuthenticatorCustomAuthStartEventHandler OnCustomAuthStart
		{
			add { FOnCustomAuthStart = Delegate.Combine(FOnCustomAuthStart, value) as AuthenticatorCustomAuthStartEventHandler; }
			remove { FOnCustomAuthStart = Delegate.Remove(FOnCustomAuthStart, value) as AuthenticatorCustomAuthStartEventHandler; }
		}

		[SBEventName("AuthAttemptResult")]
		public event AuthenticatorAuthAttemptResultEventHandler OnAuthAttemptResult
		{
			add { FOnAuthAttemptResult = Delegate.Combine(FOnAuthAttemptResult, value) as AuthenticatorAuthAttemptResultEventHandler; }
			remove { FOnAuthAttemptResult = Delegate.Remove(FOnAuthAttemptResult, value) as AuthenticatorAuthAttemptResultEventHandler; }
		}

		[SBEventName("AuthVerify")]
		public event AuthenticatorAuthVerifyEventHandler OnAuthVerify
		{
			add { FOnAuthVerify = Delegate.Combine(FOnAuthVerify, value) as AuthenticatorAuthVerifyEventHandler; }
			remove { FOnAuthVerify = Delegate.Remove(FOnAuthVerify, value) as AuthenticatorAuthVerifyEventHandler; }
		}

		/// <summary>
		/// The owner also serves as the event sink when it implements SBAuthenticatorEventHandler.
		/// A new instance has an empty user list, "password" as default methods, Delta 0 and a zero
		/// ValidationMoment.
		/// </summary>
		public SBAuthenticator(object AOwner, object AIntfDummy) : base (AOwner, AIntfDummy)
		{
			if (AOwner is SBAuthenticatorEventHandler)
				FEventSink = (SBAuthenticatorEventHandler)AOwner;
			FAuthInfo = new SBAuthenticatorAuthInfo();
			FUsers = new AuthenticatorUsers();
			FAssignedUsers = FUsers;
			FDefaultAuthMethods = "password";
			FDelta = 0;
			FExternalCrypto = new SBAuthenticatorExternalCryptoSettings();
			FSigningCertificate = null;
			FRevocationProviderParams = new SBRevocationProviderParameters();
			FValidationMoment = SBHelpers.ZeroDateTime();
			FCertificates = new SBCertificateList();
		}

		/// <summary>
		/// Frees every owned object. FAssignedUsers is not freed separately because it points to
		/// FUsers or is null.
		/// </summary>
		public override void Dispose()
		{
			object tmp = FAuthInfo;
			SBHelpers.FreeAndNil(ref tmp);
			FAuthInfo = (SBAuthenticatorAuthInfo)tmp;
			tmp = FUsers;
			SBHelpers.FreeAndNil(ref tmp);
			FUsers = (AuthenticatorUsers)tmp;
			tmp = FExternalCrypto;
			SBHelpers.FreeAndNil(ref tmp);
			FExternalCrypto = (SBAuthenticatorExternalCryptoSettings)tmp;
			tmp = FSigningCertificate;
			SBHelpers.FreeAndNil(ref tmp);
			FSigningCertificate = (SBCertificate)tmp;
			tmp = FRevocationProviderParams;
			SBHelpers.FreeAndNil(ref tmp);
			FRevocationProviderParams = (SBRevocationProviderParameters)tmp;
			tmp = FCertificates;
			SBHelpers.FreeAndNil(ref tmp);
			FCertificates = (SBCertificateList)tmp;
			base.Dispose();
		}

		/// <summary>
		/// Registers the singleton descriptor so the registry can create this component.
		/// </summary>
		public static void RegisterClass()
		{
			SBClassRegistration(AuthenticatorDescriptor.Instance);
		}

		public static void UnregisterClass()
		{
			SBClassUnregistration(AuthenticatorDescriptor.Instance);
		}

		/// <summary>
		/// Builds the method list for clientID and prepares the first step. A matching user
		/// contributes "password" if it has a password, then "otp-h" or "otp-t" for OtpAlgorithm 1
		/// or 2. A user with a password and OtpAlgorithm 2 gets "password;otp-t": the first step is
		/// password, and AuthAttemptStart sees "otp-t" as remaining. The AuthStart handler may
		/// rewrite the list.
		/// </summary>
		public int BeginAuthentication(string clientID)
		{
			SBAuthenticator authenticator = this;
			if (SBStrUtils.__Global.StringIsEmpty(clientID))
				SBHelpers.RaiseError(50331649, "The user ID is not set");
			int i;
			int result;
			bool valid;
			string methods;
			string[] methodsData;
			SBAuthenticatorSessionData sessionData;
			result = 1;
			methods = "";
			valid = false;
			int MaxIndex = FUsers.Count - 1;
			i = 0;
			if (i <= MaxIndex)
			{
				MaxIndex++;
				do {
					if (SBStrUtils.__Global.StringEquals(clientID, FUsers.GetItem(i).Username, false))
					{
						if (!SBStrUtils.__Global.StringIsEmpty(FUsers.GetItem(i).Password))
							methods = "password";
						if (FUsers.GetItem(i).OtpAlgorithm == 1)
						{
							if (!SBStrUtils.__Global.StringIsEmpty(methods))
								methods += ";";
							methods += "otp-h";
						}
						else
							if (FUsers.GetItem(i).OtpAlgorithm == 2)
							{
								if (!SBStrUtils.__Global.StringIsEmpty(methods))
									methods += ";";
								methods += "otp-t";
							}
						
						valid = true;
						break;
					}
					i++;
				} while(!(i == MaxIndex));
			}
			
			// A matched user with neither a password nor OTP keeps an empty list, because the
			// defaults apply only when no user matched.
			if (SBStrUtils.__Global.StringIsEmpty(methods) && !valid)
				methods = FDefaultAuthMethods;
			
			if ((FEventSink != null))
			{
				methodsData = SBHelpers.BoxString(methods);
				FEventSink.FireAuthStart(clientID, methodsData);
				methods = SBHelpers.UnboxString(methodsData);
			}
			
			// A non-empty list means a step is pending (0); an empty list leaves the result at 1.
			if (!SBStrUtils.__Global.StringIsEmpty(methods))
				result = 0;
			
			// The head method must be set before InvokeAuthStart, which reads it from FAuthInfo.
			FAuthInfo.AuthenticationMethod = authenticator.GetAdditionalAuthMethod(methods);
			sessionData = new SBAuthenticatorSessionData(clientID, SBUtils.__Global.DateTimeUtcNow());
			try
			{
				sessionData.AuthMethods = methods;
				if (result == 0)
				{
					sessionData.AuthMethodData = authenticator.InvokeAuthStart(clientID, authenticator.RemoveAdditionalAuthMethod(methods));
					// The method, its client data and the kept parameter are packed into the
					// session so the state string carries them.
					sessionData.EncodeServerData(FAuthInfo.AuthenticationMethod, FAuthInfo.AuthenticationData, sessionData.AuthMethodData);
				}
				
				// Read before the session object is freed; this State is what the caller passes to
				// ContinueAuthentication.
				FAuthInfo.State = sessionData.GetAuthData();
			}
			finally {
				object tmp = sessionData;
				SBHelpers.FreeAndNil(ref tmp);
				sessionData = (SBAuthenticatorSessionData)tmp;
			}
			FAuthInfo.UserID = clientID;
			// The history is reset here; ContinueAuthentication appends ";" plus each method
			// tried.
			FAuthInfo.AuthenticationHistory = "";
			FAuthInfo.RemainingAuthMethods = methods;
			FAuthInfo.AuthenticationResult = result;
			FAuthInfo.AuthenticationError = "";
			return result;
		}

		/// <summary>
		/// Checks authenticationData against the method at the head of the list carried in state,
		/// then decides what remains. Example: for "password;otp-t" and a correct password the
		/// check gives 1 and leaves "otp-t", so the result drops to 0, the next step becomes otp-t
		/// and the history is ";password". A correct OTP on the next call empties the list and
		/// returns 1.
		/// </summary>
		public int ContinueAuthentication(string state, string authenticationData)
		{
			SBAuthenticator authenticator = this;
			if (SBStrUtils.__Global.StringIsEmpty(authenticationData))
				SBHelpers.RaiseError(50331649, "No input data");
			if (SBStrUtils.__Global.StringIsEmpty(state))
				SBHelpers.RaiseError(1048580, "Authentication state is not set");
			string authMethod;
			string methods;
			string remainingMethods;
			string[] methodsData;
			int[] methodResult;
			int result;
			var sessionData = new SBAuthenticatorSessionData();
			try
			{
				// The user ID comes from the decoded state, not from a parameter.
				sessionData.DecodeSessionData(state);
				methods = sessionData.AuthMethods;
				authMethod = authenticator.GetAdditionalAuthMethod(methods);
				if ((SBStrUtils.__Global.StringEquals(authMethod, "password", true)))
					result = authenticator.InvokeVerifyAuthentication(sessionData.UserID, authenticationData);
				else
					if ((SBStrUtils.__Global.StringEquals(authMethod, "otp-h", true)))
						result = authenticator.InvokeVerifyAuthenticationH(sessionData.UserID, authenticationData);
					else
						if ((SBStrUtils.__Global.StringEquals(authMethod, "otp-t", true)))
							result = authenticator.InvokeVerifyAuthenticationT(sessionData.UserID, authenticationData);
						else
							if ((SBStrUtils.__Global.StringEquals(authMethod, "dcauth", true)))
								result = authenticator.InvokeVerifyDCAuth(authenticationData);
							else
								result = authenticator.InvokeVerifyAuthentication1(sessionData.UserID, authMethod, authenticationData, sessionData.AuthMethodData);
				
				sessionData.RecordAuthAttempt(authenticationData, result);
				// Result 0 only comes from dcauth needing another round, which keeps the same
				// method at the head. Success and failure both drop the method, and after a
				// failure the result stays 2 even if methods remain.
				if (result == 0)
					remainingMethods = methods;
				else
					remainingMethods = authenticator.RemoveAdditionalAuthMethod(methods);
				
				// Success on one method is not final while other methods remain.
				if ((!SBStrUtils.__Global.StringIsEmpty(remainingMethods)) && (result == 1))
					result = 0;
				
				if ((FEventSink != null))
				{
					methodResult = SBHelpers.BoxInt(result);
					methodsData = SBHelpers.BoxString(remainingMethods);
					FEventSink.FireAuthAttemptResult(sessionData.UserID, authMethod, methodResult, methodsData);
					result = SBHelpers.UnboxInt(methodResult);
					remainingMethods = SBHelpers.UnboxString(methodsData);
					// A handler that asks for more steps must leave at least one method.
					if (result == 0 && (SBStrUtils.__Global.StringIsEmpty(remainingMethods)))
						SBHelpers.RaiseError(1048578, "Can't continue authentication with empty authentication methods list");
				}
				
				FAuthInfo.AuthenticationMethod = authenticator.GetAdditionalAuthMethod(remainingMethods);
				sessionData.AuthMethods = remainingMethods;
				// The next step is prepared only while steps remain, so a finished exchange
				// encodes no server data.
				if (result == 0)
				{
					sessionData.AuthMethodData = authenticator.InvokeAuthStart(sessionData.UserID, remainingMethods);
					sessionData.EncodeServerData(FAuthInfo.AuthenticationMethod, FAuthInfo.AuthenticationData, sessionData.AuthMethodData);
				}
				
				// Refreshed on every call, so the caller must always use the latest State.
				FAuthInfo.State = sessionData.GetAuthData();
			}
			finally {
				object tmp = sessionData;
				SBHelpers.FreeAndNil(ref tmp);
				sessionData = (SBAuthenticatorSessionData)tmp;
			}
			// The history always starts with a separator, for example ";password;otp-t" after two
			// steps.
			FAuthInfo.AuthenticationHistory = FAuthInfo.AuthenticationHistory + ";" + authMethod;
			FAuthInfo.RemainingAuthMethods = remainingMethods;
			FAuthInfo.AuthenticationResult = result;
			FAuthInfo.AuthenticationError = "";
			return result;
		}

		public override SBRegistry.ClassDescriptor GetClassDescriptor()
		{
			return AuthenticatorDescriptor.Instance;
		}

		public static void SBClassRegistration(SBRegistry.ClassDescriptor descriptor)
		{
			SBRegistry.Register(descriptor);
		}

		public static void SBClassUnregistration(SBRegistry.ClassDescriptor descriptor)
		{
			SBRegistry.Unregister(descriptor);
		}

		/// <summary>
		/// Singleton descriptor created in the static constructor. The registry uses it to learn
		/// the component type and to create instances through CreateComponent.
		/// </summary>
		public class AuthenticatorDescriptor : SBComponent.ComponentDescriptor
		{
			public static readonly AuthenticatorDescriptor Instance;

			protected AuthenticatorDescriptor()
			{
			}

			static AuthenticatorDescriptor()
			{
				Instance = new AuthenticatorDescriptor();
			}

			public override System.Type GetComponentType()
			{
				return typeof(SBAuthenticator);
			}

			public override object CreateComponent(object AOwner, object AIntfDummy)
			{
				return new SBAuthenticator(AOwner, AIntfDummy);
			}

			public override void Register()
			{
				SBAuthenticator.SBClassRegistration(this);
			}

			public override void Unregister()
			{
				SBAuthenticator.SBClassUnregistration(this);
			}
		}
		#endregion
	}
}
