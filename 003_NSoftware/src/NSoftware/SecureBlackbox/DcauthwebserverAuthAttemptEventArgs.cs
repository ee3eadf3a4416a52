namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireAuthAttempt"/>.</summary>
	public class DcauthwebserverAuthAttemptEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal long _ConnectionID;
		internal string _Username;
		/// <summary>
		/// Holds the password as sent by the client, so handlers should not log it.
		/// </summary>
		internal string _Password;
		/// <summary>
		/// Settable so the handler can decide; the initial verdict is whatever the server supplied.
		/// </summary>
		internal bool _Allow;

		/// <summary>
		/// The ID of the connection where the authentication attempt was received.
		/// </summary>
		public long ConnectionID { 
			get { return _ConnectionID;  } 
		}

		/// <summary>
		/// The passed username for authentication.
		/// </summary>
		public string Username { 
			get { return _Username;  } 
		}

		/// <summary>
		/// The passed password for authentication.
		/// </summary>
		public string Password { 
			get { return _Password;  } 
		}

		/// <summary>
		/// Determines if the server will accept the authentication attempt.
		/// </summary>
		/// <remarks>
		/// This event can be used to implement custom authentication logic. Return True to this parameter to accept the connection, or False to reject it.
		/// </remarks>
		public bool Allow {
			get { return _Allow; }
			set { _Allow = value; }
		}
		#endregion
	}
}
