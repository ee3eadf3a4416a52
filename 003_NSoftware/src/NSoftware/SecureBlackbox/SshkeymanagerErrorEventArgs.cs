using System;
#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {

	/// <summary>Information about errors during SSH key management.</summary>
	public class SshkeymanagerErrorEventArgs : EventArgs
	{

		/// <summary>
		/// Set by the component before the event is raised. It is not exposed to handlers.
		/// </summary>
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		/// <summary>
		/// The error code.
		/// </summary>		
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>
		/// An explanation of the error.
		/// </summary>		
		public string Description { get { return _Description; } }

		/// <summary>
		/// ErrorCode and Description stay 0 and null until the raising code fills them in.
		/// </summary>
		public SshkeymanagerErrorEventArgs() : base() {}

	}

#pragma warning restore 1591

}
