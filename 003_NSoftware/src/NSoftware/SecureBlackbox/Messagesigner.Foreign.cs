using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Its constructors only pass their arguments to the base exception.
	/// </summary>
	[Serializable]
	public class SecureBlackboxMessagetimestamperException : SecureBlackboxException
	{
		public SecureBlackboxMessagetimestamperException() : base() { }
		public SecureBlackboxMessagetimestamperException(string msg) : base(msg) { }
		public SecureBlackboxMessagetimestamperException(string msg, Exception e) : base(msg,e) { }
		internal SecureBlackboxMessagetimestamperException(CoreException e) : base(e) { }
	}
}
