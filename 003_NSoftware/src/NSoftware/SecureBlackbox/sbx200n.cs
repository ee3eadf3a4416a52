using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The library's core exception (CoreException / InternalException in the component files): an error code and
	/// a message. a() gives the code, b() the message. Wrapping another exception keeps it as the inner one and
	/// takes over its code when it is a library error (ESecureBlackboxError), otherwise -1.
	/// </summary>
	public partial class sbx200n : Exception
	{
		readonly int code;

		public sbx200n(string A_0) : this(-1, A_0)
		{
		}

		public sbx200n(int A_0, string A_1) : base(A_1 ?? "")
		{
			code = A_0;
		}

		public sbx200n(Exception A_0) : this(A_0, CodeOf(A_0), A_0 != null ? A_0.Message : "")
		{
		}

		public sbx200n(Exception A_0, int A_1, string A_2) : base(A_2 ?? "", A_0)
		{
			code = A_1;
		}

		static int CodeOf(Exception e)
		{
			if (e is sbx200n n) return n.a();
			if (e is global::SBBaseClasses.ESecureBlackboxError se) return se.ErrorCode;
			return -1;
		}

		/// <summary>The error code.</summary>
		public int a()
		{
			return code;
		}

		/// <summary>The error message.</summary>
		public string b()
		{
			return Message;
		}
	}
}
