/*
 * Exception type for the Samlidpserver component, built on SecureBlackboxException with the usual
 * three public constructors.
 */
using System;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	[SerializableAttribute]
	public class SecureBlackboxSamlidpserverException : SecureBlackboxException { 
		public SecureBlackboxSamlidpserverException() : base() { }
		public SecureBlackboxSamlidpserverException(string msg) : base(msg) { }
		public SecureBlackboxSamlidpserverException(string msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// Wraps a CoreException; because it is internal, only code inside the assembly can turn
		/// core errors into this type.
		/// </summary>
		internal SecureBlackboxSamlidpserverException(CoreException e) : base(e) { }
	}
}
