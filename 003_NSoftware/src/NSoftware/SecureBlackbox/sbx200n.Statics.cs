using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The code and text of any error, as the glue reports them (sbx200m6 hands them to the Error event).</summary>
	public partial class sbx200n
	{
		/// <summary>The error's code: a core exception's own, a library error's ErrorCode, else -1.</summary>
		public static int b(Exception A_0)
		{
			return CodeOf(A_0);
		}

		/// <summary>The error's message ("" for none).</summary>
		public static string a(Exception A_0)
		{
			return (A_0 != null) ? (A_0.Message ?? "") : "";
		}
	}
}
