namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireCustomParametersReceived"/>.</summary>
	public class DcauthwebserverCustomParametersReceivedEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal long _ConnectionId;
		/// <summary>
		/// JSON text; parsing is left to the handler.
		/// </summary>
		internal string _Value;

		/// <summary>
		/// The ID of the connection on which the event has occurred.
		/// </summary>
		public long ConnectionId { 
			get { return _ConnectionId;  } 
		}

		/// <summary>
		/// Contains custom parameters serialized as JSON.
		/// </summary>
		public string Value { 
			get { return _Value;  } 
		}

		#endregion
	}
}
