namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireCertificateValidate"/>.</summary>
	public class DcauthwebserverCertificateValidateEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Starts as the component's own validation verdict; the handler may reverse it in either
		/// direction.
		/// </summary>
		internal bool _Accept;

		/// <summary>
		/// The ID of the connection on which the event has occurred.
		/// </summary>
		public long ConnectionID { 
			get { return _ConnectionID;  } 
		}

		/// <summary>
		/// Determines if validation should be considered successful.
		/// </summary>
		/// <remarks>
		/// This parameter contains the validation verdict provided by the component. This verdict can be explicitly changed by the event handler. Return True to this parameter to proceed with the processing of the signature/message, or False to terminate it.
		/// </remarks>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		#endregion
	}
}
