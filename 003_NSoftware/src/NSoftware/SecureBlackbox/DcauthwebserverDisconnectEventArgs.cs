namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireDisconnect"/>.</summary>
	public class DcauthwebserverDisconnectEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		/// <summary>
		/// After this event, the ID no longer refers to a live connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The ID of the closed connection.
		/// </summary>
		public long ConnectionID { 
			get { return _ConnectionID;  } 
		}

		#endregion
	}
}
