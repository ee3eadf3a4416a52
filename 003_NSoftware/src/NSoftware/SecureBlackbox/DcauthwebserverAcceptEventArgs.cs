namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireAccept"/>.</summary>
	public class DcauthwebserverAcceptEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		/// <summary>
		/// The value the handler leaves here after it returns decides whether the connection is
		/// accepted.
		/// </summary>
		internal bool _Accept;

		/// <summary>
		/// The IP address of the remote host (client).
		/// </summary>
		public string RemoteAddress { 
			get { return _RemoteAddress;  } 
		}

		/// <summary>
		/// The TCP port number of the remote host (client).
		/// </summary>
		public int RemotePort { 
			get { return _RemotePort;  } 
		}

		/// <summary>
		/// Indicates if the server should accept the connection.
		/// </summary>
		/// <remarks>
		/// This event can be used to implement custom authentication logic. Return True to this parameter to accept the connection, or False to reject it.
		/// </remarks>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		#endregion
	}
}
