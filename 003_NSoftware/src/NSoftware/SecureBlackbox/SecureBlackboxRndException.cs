/*
 * Exception type for the Rnd component; Rnd's Alphabet property and its generating and seeding
 * methods wrap any CoreException in it.
 */
using System;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	[SerializableAttribute]
	public class SecureBlackboxRndException : SecureBlackboxException { 
		public SecureBlackboxRndException() : base() { }
		public SecureBlackboxRndException(string msg) : base(msg) { }
		public SecureBlackboxRndException(string msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// Internal, so only library code can wrap a CoreException.
		/// </summary>
		internal SecureBlackboxRndException(CoreException e) : base(e) { }
	}
}
