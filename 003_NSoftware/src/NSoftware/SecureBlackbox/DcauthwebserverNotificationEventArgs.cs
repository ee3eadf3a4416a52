namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireNotification"/>.</summary>
	public class DcauthwebserverNotificationEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal string _EventID;
		/// <summary>
		/// How to read this depends on EventID.
		/// </summary>
		internal string _EventParam;

		/// <summary>
		/// Specifies the event for which notification occurred.
		/// </summary>
		public string EventID { 
			get { return _EventID;  } 
		}

		/// <summary>
		/// Specifies parameters useful in interpreting the condition.
		/// </summary>
		public string EventParam { 
			get { return _EventParam;  } 
		}

		#endregion
	}
}
