// The StringNameValuePair wrapper and its list: the core of one pair is the glue's name/value object (SBUserStorage.sbx200h4,
// carrying "StringNameValuePair" in its glue attribute); the wrapper names it StringNameValuePairImpl, its list NameValuePairCore.
global using StringNameValuePairImpl = global::SBUserStorage.sbx200h4;
global using NameValuePairCore = global::SBUserStorage.sbx200h4;
// The FTP listing entry wrapper's core: the glue's listing entry (carrying "FTPListEntry"), which has the GetXxx/SetXxx it calls.
global using FTPListEntryImpl = global::sbx200bw;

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

	/// <summary>
	/// The glue list under the StringNameValuePairList wrapper: a list of name/value pairs (SBUserStorage.sbx200h4) on the
	/// glue list base, made as the glue's other typed lists (new list and new item of its own type, copy only from its kind).
	/// </summary>
	public class NameValuePairCoreList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			return new NameValuePairCoreList();
		}

		public override sbx200hl b()
		{
			return new SBUserStorage.sbx200h4();
		}

		public override void c(sbx200jp source)
		{
			if (!(source is NameValuePairCoreList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}
}
