// Moved from XMLSig.cs (text unchanged): the components' common exception, which all component files use.
#region Exceptions
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The exception that is thrown when a SecureBlackbox component reports an Exception.
	/// </summary>
	public class SecureBlackboxException : System.Exception
	{
		/// <summary>
		/// Stays -1 unless the exception was built from a library exception.
		/// </summary>
		int code = -1;

		public SecureBlackboxException() {}
		public SecureBlackboxException(string msg) :
			this(msg, null) {}
		internal SecureBlackboxException(sbx200n e) :
			this(e.b(), e) {}
		/// <summary>
		/// When the cause is a library exception, its code is copied into this exception. The inner
		/// exception skips over every library wrapper.
		/// </summary>
		public SecureBlackboxException(string msg, System.Exception e) : base(msg, GetOriginalException(e))
		{
			if (e != null && e is sbx200n)
			{
				this.code = ((sbx200n)e).a();
			}
		}

		private static System.Exception GetOriginalException(System.Exception e)
		{
			// Walks down the InnerException chain past library exceptions to the first one that is
			// not. The result is null when the chain holds nothing else.
			while (e != null && e is sbx200n)
				e = e.InnerException;
			return e;
		}

		public int Code
		{
			get { return this.code; }
		}
	}
}
#endregion
