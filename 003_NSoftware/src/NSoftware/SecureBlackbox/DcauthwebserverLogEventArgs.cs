namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireLog"/>.</summary>
	public class DcauthwebserverLogEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal long _ConnectionId;
		/// <summary>
		/// The meaning of the numeric value is not defined in this type.
		/// </summary>
		internal int _LogType;
		internal string _Details;

		/// <summary>
		/// The ID of the connection on which the event has occurred.
		/// </summary>
		public long ConnectionId { 
			get { return _ConnectionId;  } 
		}

		/// <summary>
		/// The type of information logged.
		/// </summary>
		public int LogType { 
			get { return _LogType;  } 
		}

		/// <summary>
		/// Details on the logged event.
		/// </summary>
		public string Details { 
			get { return _Details;  } 
		}

		#endregion
	}
}
