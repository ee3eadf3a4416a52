// The StringNameValuePair wrapper and its list: the core of one pair is the glue's name/value object (SBUserStorage.sbx200h4,
// carrying "StringNameValuePair" in its glue attribute); the wrapper names it StringNameValuePairImpl, its list NameValuePairCore.
global using StringNameValuePairImpl = global::SBUserStorage.sbx200h4;
global using NameValuePairCore = global::SBUserStorage.sbx200h4;
// The FTP listing entry wrapper's core: the glue's listing entry (carrying "FTPListEntry"), which has the GetXxx/SetXxx it calls.
global using FTPListEntryImpl = global::sbx200bw;
// The glue list under the StringNameValuePairList wrapper: sbx200b6 (the glue's "StringNameValuePairList" of
// sbx200h4 pairs; the HTTP client core hands its header lists to the wrapper as sbx200b6).
global using NameValuePairCoreList = global::sbx200b6;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The GetXxx/SetXxx/Duplicate the StringNameValuePair wrapper calls on its core (the glue pair's c/a/e/b and copy).</summary>
	internal static class NameValuePairCoreNames
	{
		public static string GetName(this SBUserStorage.sbx200h4 pair)
		{
			return pair.c();
		}

		public static void SetName(this SBUserStorage.sbx200h4 pair, string value)
		{
			pair.a(value);
		}

		public static string GetValue(this SBUserStorage.sbx200h4 pair)
		{
			return pair.e();
		}

		public static void SetValue(this SBUserStorage.sbx200h4 pair, string value)
		{
			pair.b(value);
		}

		public static sbx200hl Duplicate(this SBUserStorage.sbx200h4 pair)
		{
			return pair.ex();
		}
	}
}
