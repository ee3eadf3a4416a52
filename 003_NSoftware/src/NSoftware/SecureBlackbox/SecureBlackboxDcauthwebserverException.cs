using System;

namespace nsoftware.SecureBlackbox {


	/// <summary>Thrown in case of SecureBlackbox errors. </summary>
	
	[Serializable]
	public class SecureBlackboxDcauthwebserverException : SecureBlackboxException  {

		/// <exclude/>
		public SecureBlackboxDcauthwebserverException() : base() {}

		/// <exclude/>
		public SecureBlackboxDcauthwebserverException(string msg) : base(msg) {}

		/// <exclude/>
		public SecureBlackboxDcauthwebserverException(string msg, Exception e) : base(msg, e) {}

		/// <exclude/>
		internal SecureBlackboxDcauthwebserverException(CoreException e) : base(e) {}

		
	}
}
