namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireError"/>.</summary>
	public class DcauthwebserverErrorEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Error code from the signing layer; Description gives its text.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		/// <summary>
		/// The ID of the connection on which the event has occurred.
		/// </summary>
		public long ConnectionID { 
			get { return _ConnectionID;  } 
		}

		/// <summary>
		/// The code of the signing error which occurred.
		/// </summary>
		public int ErrorCode { 
			get { return _ErrorCode;  } 
		}

		/// <summary>
		/// A textual description of the signing error condition.
		/// </summary>
		public string Description { 
			get { return _Description;  } 
		}

		#endregion
	}
}
