namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireKeySecretNeeded"/>.</summary>
	public class DcauthwebserverKeySecretNeededEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal long _ConnectionId;
		internal string _KeyId;
		/// <summary>
		/// The handler fills this in for KeyId; leaving it unchanged keeps the value supplied by
		/// the component.
		/// </summary>
		internal string _KeySecret;

		/// <summary>
		/// The ID of the connection on which the event has occurred.
		/// </summary>
		public long ConnectionId { 
			get { return _ConnectionId;  } 
		}

		/// <summary>
		/// The KeyID of the pre-shared authentication key.
		/// </summary>
		public string KeyId { 
			get { return _KeyId;  } 
		}

		/// <summary>
		/// Contains the secret key value for the key identified by <see cref="P:nsoftware.SecureBlackbox.Dcauthwebserver.KeyId"/>.
		/// </summary>
		public string KeySecret {
			get { return _KeySecret; }
			set { _KeySecret = value; }
		}
		#endregion
	}
}
