namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireConnect"/>.</summary>
	public class DcauthwebserverConnectEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		/// <summary>
		/// Later events for this client carry the same connection ID, so handlers can use it to
		/// link them.
		/// </summary>
		internal long _ConnectionID;
		internal string _RemoteAddress;
		internal int _RemotePort;

		/// <summary>
		/// The ID of the new connection.
		/// </summary>
		public long ConnectionID { 
			get { return _ConnectionID;  } 
		}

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

		#endregion
	}
}
