// The AuthInfo wrapper's core is the glue's auth info object (sbx200ao, "AuthInfo" 9729), whose State is the saved
// user-authentication state (AuthenticationState's XML text).
global using AuthInfoCore = global::sbx200ao;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The names the AuthInfo wrapper calls that the glue object lacks.</summary>
	internal static class AuthInfoCoreNames
	{
		/// <summary>
		/// The log of the user's progress through the methods, read from the saved state on every call; "" when there
		/// is no state or it does not parse.
		/// </summary>
		public static string GetAuthLog(this global::sbx200ao info)
		{
			string state = info.GetState();
			if (SBStrUtils.__Global.StringIsEmpty(state))
				return "";
			AuthenticationState authState = new AuthenticationState();
			try
			{
				authState.LoadFromString(state);
				return authState.AuthLog;
			}
			catch (System.Exception)
			{
				return "";
			}
			finally
			{
				object p = authState;
				sbx200jo.a(ref p);
			}
		}

		public static sbx200hl CloneCore(this global::sbx200ao info)
		{
			return info.ex();
		}
	}
}
