// The UserAccount wrapper's core is the glue's user account (SBUserStorage.sbx200hx, "UserAccount" 284): a
// TElUniversalUser plus associated data. The UserAccountList wrapper names the glue account unqualified.
global using UserAccountImpl = global::SBUserStorage.sbx200hx;
global using sbx200hx = global::SBUserStorage.sbx200hx;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The GetXxx/SetXxx/Duplicate the UserAccount wrapper calls, on the glue account's own accessors. Data is the
	/// user's free text (the universal user's Comment), SharedSecret the OTP key secret.
	/// </summary>
	internal static class UserAccountCoreNames
	{
		public static byte[] GetAssociatedData(this SBUserStorage.sbx200hx u) { return u.j(); }
		public static void SetAssociatedData(this SBUserStorage.sbx200hx u, byte[] value) { u.a(value); }
		public static string GetBasePath(this SBUserStorage.sbx200hx u) { return u.f(); }
		public static void SetBasePath(this SBUserStorage.sbx200hx u, string value) { u.c(value); }
		public static byte[] GetCert(this SBUserStorage.sbx200hx u) { return u.p(); }
		public static void SetCert(this SBUserStorage.sbx200hx u, byte[] value) { u.b(value); }
		public static string GetData(this SBUserStorage.sbx200hx u) { return u.k(); }
		public static void SetData(this SBUserStorage.sbx200hx u, string value) { u.d(value); }
		public static string GetHashAlgorithm(this SBUserStorage.sbx200hx u) { return u.m(); }
		public static void SetHashAlgorithm(this SBUserStorage.sbx200hx u, string value) { u.e(value); }
		public static int GetIncomingSpeedLimit(this SBUserStorage.sbx200hx u) { return u.h(); }
		public static void SetIncomingSpeedLimit(this SBUserStorage.sbx200hx u, int value) { u.b(value); }
		public static int GetOutgoingSpeedLimit(this SBUserStorage.sbx200hx u) { return u.g(); }
		public static void SetOutgoingSpeedLimit(this SBUserStorage.sbx200hx u, int value) { u.a(value); }
		public static int GetOtpAlgorithm(this SBUserStorage.sbx200hx u) { return u.t(); }
		public static void SetOtpAlgorithm(this SBUserStorage.sbx200hx u, int value) { u.e(value); }
		public static int GetOtpValue(this SBUserStorage.sbx200hx u) { return u.n(); }
		public static void SetOtpValue(this SBUserStorage.sbx200hx u, int value) { u.c(value); }
		public static string GetPassword(this SBUserStorage.sbx200hx u) { return u.e(); }
		public static void SetPassword(this SBUserStorage.sbx200hx u, string value) { u.b(value); }
		public static int GetPasswordLen(this SBUserStorage.sbx200hx u) { return u.o(); }
		public static void SetPasswordLen(this SBUserStorage.sbx200hx u, int value) { u.d(value); }
		public static byte[] GetSSHKey(this SBUserStorage.sbx200hx u) { return u.s(); }
		public static void SetSSHKey(this SBUserStorage.sbx200hx u, byte[] value) { u.d(value); }
		public static byte[] GetSharedSecret(this SBUserStorage.sbx200hx u) { return u.r(); }
		public static void SetSharedSecret(this SBUserStorage.sbx200hx u, byte[] value) { u.c(value); }
		public static string GetUsername(this SBUserStorage.sbx200hx u) { return u.c(); }
		public static void SetUsername(this SBUserStorage.sbx200hx u, string value) { u.a(value); }
		public static sbx200hl Duplicate(this SBUserStorage.sbx200hx u) { return u.ex(); }
	}
}
