/*
 * Declares an exception type with the usual message and inner-exception constructors, each passing
 * its arguments straight to SecureBlackboxException.
 */
using System;

namespace nsoftware.SecureBlackbox  {

	[Serializable]
	public class SecureBlackboxAsicsignerException : SecureBlackboxException
	{
		public SecureBlackboxAsicsignerException() : base() { }

		public SecureBlackboxAsicsignerException(string msg) : base(msg) { }

		public SecureBlackboxAsicsignerException(string msg, Exception e) : base(msg, e)
		{
		}

		/// <summary>
		/// This constructor is internal, so only code in this assembly can build the exception from
		/// a sbx200n value.
		/// </summary>
		internal SecureBlackboxAsicsignerException(sbx200n e) : base(e)
		{
		}
	}
}
